using System;

namespace IScreen
{
    /// <summary>
    /// Ordered from most to least severe: Error is 0, Info is 1 and Debug is 2.
    /// </summary>
    public enum LogSeverity
    {
        Error,
        Info,
        Debug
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
