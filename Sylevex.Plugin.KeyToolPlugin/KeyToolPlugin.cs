/*
 * Plugin entry for the key tool: it reports a fixed title, description and language plus its
 * assembly's version, and Run opens the key login window modally with the plugin as its data
 * context.
 */
using System;
using System.Reflection;
using Sylevex.Plugin.KeyToolPlugin.View;

namespace Sylevex.Plugin.KeyToolPlugin
{
    /// <summary>
    /// 密钥工具插件
    /// </summary>
    public class KeyToolPlugin : IPlugin
    {
        public string Title { get; private set; }

        public string Description { get; private set; }

        public string IconUrl { get; private set; }

        public string Language { get; private set; }

        public string Version { get; private set; }

        public event EventHandler MessageCallback;

        public KeyToolPlugin()
        {
            Title = "KeyTool";
            Description = "密钥工具";
            IconUrl = "";
            Language = "zh-cn";
            Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// 显示工具窗口，关闭后返回
        /// </summary>
        public void Run(params object[] param)
        {
            var window = new KeyLoginView();
            window.DataContext = this;
            window.ShowDialog();
        }

        public void SetLanguage(string language)
        {
            // These properties raise no change notice, so a window already bound to Language does
            // not update.
            Language = language;
        }
    }
}
