/*
 * Core contract that exposes an OnEvent event, FireEvent taking ModuleEventArgs, shared Properties
 * and a Log. It also runs delegates synchronously or asynchronously, with or without arguments.
 */
using System;
using System.Collections.Generic;
using IScreen.Extension;
using IScreen.Event;

namespace IScreen
{
    /// <summary>
    /// IScreen平台内核的接口，内核应提供与平台交互的基本功能。
    /// </summary>
    public interface ICore : IModule
    {
        /// <summary>
        /// 事件发生时，calld调用
        /// </summary>
        event ModuleEventHandler OnEvent;
        /// <summary>
        /// 全局属性
        /// </summary>
        Dictionary<string, object> Properties { get; }
        /// <summary>
        /// 日志
        /// </summary>
        ILog Log { get; }
        void FireEvent(ModuleEventArgs args);
        /// <summary>
        /// The async overloads return an IAsyncResult for tracking completion, while the sync
        /// overloads return nothing.
        /// </summary>
        IAsyncResult RunAsync(Delegate d, params object[] args);
        IAsyncResult RunAsync(Delegate d);
        void RunSync(Delegate d);
        void RunSync(Delegate d, params object[] args);

    }

}
