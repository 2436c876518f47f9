using System;

namespace IScreen
{
    /// <summary>
    /// Ordered from most to least severe: ERROR is 0, INFO is 1 and DEBUG is 2.
    /// </summary>
    public enum LogSeverity
    {
        ERROR,
        INFO,
        DEBUG
    }
    /// <summary>
    /// 日志接口
    /// </summary>
    public interface ILog
    {
        void Log(LogSeverity severity, string message);
        void Log(LogSeverity severity, Exception exception);


    }
}
