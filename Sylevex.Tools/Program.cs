using System;
using Sylevex.Plugin;
using Sylevex.Plugin.KeyToolPlugin;

namespace Sylevex.Tools
{
    static class Program
    {
        /// <summary>
        /// 主应用程序入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            new App();
            IPlugin plugin = new KeyToolPlugin();
            plugin.Run(new object[] { });
        }

    }
}
