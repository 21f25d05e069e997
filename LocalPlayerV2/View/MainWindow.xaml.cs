/*
 * The main window: it publishes itself as the shared window, switches a borderless full-screen
 * mode on request from the video grid, and on closing saves the open play sources before resetting
 * and disposing the grid.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Sylevex.MVVM.Common;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public static MainWindow Instance { get; private set; }

        private WindowState m_lastWindowState;

        public MainWindow()
        {
            Instance = this;
            StaticContext.MainWindow = this;
            InitializeComponent();

            VideoGrid.FullScreenAction = new BaseCommand(FullScreen);
            // Escape runs the play wall's ExistScreenAction from anywhere in the window.
            InputBindings.Add(new KeyBinding(VideoGrid.PlayWallsGrid.ExistScreenAction, Key.Escape, ModifierKeys.None));
        }

        /// <summary>
        /// 进入或退出全屏
        /// </summary>
        private void FullScreen(object obj)
        {
            if (Convert.ToBoolean(obj))
            {
                m_lastWindowState = WindowState;
                TitleMenu.Visibility = Visibility.Collapsed;
                WindowStyle = WindowStyle.None;
                // Passing through Normal makes Maximized apply again when the window was already
                // maximized, so it takes the new borderless size.
                WindowState = WindowState.Normal;
                WindowState = WindowState.Maximized;
            }
            else
            {
                TitleMenu.Visibility = Visibility.Visible;
                WindowStyle = WindowStyle.SingleBorderWindow;
                WindowState = m_lastWindowState;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var context = StaticContext.ApplicationContext;
            var fileTree = VideoGrid.FileTreeGrid;
            // The saved source list is replaced by the paths now in the file tree, and saving
            // happens before the grid is torn down.
            context.CommonSettingInfo.PlaySourceList = fileTree.FilePlaySources.Select(p => p.Path).ToList();
            context.Save();
            VideoGrid.PlayWallsGrid.Reset();
            VideoGrid.Dispose();
        }
    }
}
