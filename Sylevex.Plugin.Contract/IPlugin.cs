using System;

namespace Sylevex.Plugin
{
    /// <summary>
    /// 插件接口
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// 标题
        /// </summary>
        string Title { get; }

        /// <summary>
        /// 简介
        /// </summary>
        string Description { get; }

        /// <summary>
        /// API图标
        /// </summary>
        string IconUrl { get; }

        /// <summary>
        /// 语言
        /// </summary>
        string Language { get; }

        /// <summary>
        /// 版本号
        /// </summary>
        string Version { get; }

        /// <summary>
        /// 插件消息事件
        /// </summary>
        event EventHandler MessageCallback;

        /// <summary>
        /// 运行插件
        /// </summary>
        /// <param name="param">插件参数</param>
        void Run(params object[] param);

        /// <summary>
        /// 设置语言
        /// </summary>
        /// <param name="language">语言</param>
        void SetLanguage(string language);
    }
}
