using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using Sylevex.MVVM.Common;
using Sylevex.Plugin.Contract;
using Sylevex.Plugin.VideoClipPlugin.View;

namespace Sylevex.Plugin.VideoClipPlugin
{
    /// <summary>
    /// Exported to MEF as an IPlugin under the given Id. The plugin owns one lazily created task
    /// window and reuses it. It reads its version from setting.ini. It opens a new modal settings
    /// window on each request and exposes the shared task queue to the host.
    /// </summary>
    [Export(typeof(IPlugin))]
    [ExportMetadata("Id", "Sylevex.Plugin.VideoClipPlugin")]
    public class VideoClipPlugin : ViewModelBase, IVideoClip
    {
        private string title;
        private string description;
        public string Title
        {
            get => title;
            private set => SetValue(ref title, value);
        }

        public string Description
        {
            get => description;
            private set => SetValue(ref description, value);
        }

        public string IconUrl { get; private set; }

        public string Language { get; private set; }

        public string Version { get; private set; }

        private ClipTaskWindow taskWindow;
        
        /// <summary>
        /// Creates the window on first access. Closing is cancelled and the window hidden, so every
        /// later call shows the same instance with its state intact.
        /// </summary>
        public ClipTaskWindow ClipTaskWindow
        {
            get
            {
                if (taskWindow == null)
                {
                    taskWindow = new ClipTaskWindow();
                    taskWindow.Closing += TaskWindow_Closing;
                }
                return taskWindow;
            }
        }

        private void TaskWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            ClipTaskWindow.Visibility = Visibility.Hidden;
        }

        public VideoClipPlugin()
        {    
            Title = "VideoClipTool";
            Description = "支持对设备文件和磁盘进行视频剪辑,视频格式支持H265/H264";
            IconUrl = $"Resource\\svg\\icon_clip_fill.svg";
            Language = "zh-cn";

            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins", "VideoClip") + @"\setting.ini";
            m_iniAccess = new IniAccess(path);
            Version = m_iniAccess.ReadValue("system", "version", "1.0.0.0");
        }

        private IniAccess m_iniAccess;
        public event EventHandler MessageCallback;

        /// <summary>
        /// 由插件管理
        /// </summary>
        public void Run(params object[] param)
        {
            // Run ignores its parameters and opens the task window owned by the application's main
            // window.
            var window = Application.Current.MainWindow;
            ShowClipTaskWindow(window);
        }

        public void SetLanguage(string language)
        {
            Language = language;
            // The task window gets created here if it does not exist yet, because FindResource
            // below needs its resources.
            Sylevex.Plugin.LanguageManager.LoadLanguage(Language, typeof(VideoClipPlugin), ClipTaskWindow);
            // FindResource throws when a key is missing. The exception is swallowed, which leaves
            // the earlier Title (and Description) in place.
            try
            {
                Title = ClipTaskWindow.FindResource("Plugin_Title")?.ToString();
                Description = ClipTaskWindow.FindResource("Plugin_Description")?.ToString();
            }
            catch (Exception)
            {
            }
        }

        public void ShowClipSettingWindow(Window owner, ClipSetting clipSetting, IClipSourceService clipSourceService = null)
        {
            // A new window is built for each call, and ShowDialog blocks until the user closes it.
            var window = new ClipSettingWindow(clipSetting, clipSourceService);
            Sylevex.Plugin.LanguageManager.LoadLanguage(Language, typeof(VideoClipPlugin), window);
            if (owner != null)
                window.Owner = owner;
            window.ShowDialog();
        }

        public void ShowClipTaskWindow(Window owner, IClipSourceService clipSourceService = null)
        {
            if (owner != null)
                ClipTaskWindow.Owner = owner;
            // Overwritten on every call, so calling without a service clears the one set before.
            ClipTaskWindow.viewModel.ClipSourceService = clipSourceService;
            ClipTaskWindow.viewModel.Language = Language;
            ClipTaskWindow.Show();
        }

        /// <summary>
        /// 由主应用接口调用
        /// </summary>
        public IEnumerable<IClipTask> GetAllClipTasks()
        {
            // A copy of the queue, so callers cannot change it and later enqueues do not show up
            // in it.
            return ClipTaskManager.TaskQueue.ToArray();
        }
    }
}
