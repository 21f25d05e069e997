/*
 * Code-behind for the modal clip-settings dialog. It passes the source service and the window's
 * Close to the view model before applying the given setting.
 */
using Sylevex.Plugin.Contract;
using Sylevex.Plugin.VideoClipPlugin.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace Sylevex.Plugin.VideoClipPlugin.View
{
    /// <summary>
    /// ClipSettingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClipSettingWindow : Window
    { 
        public ClipSettingWindow(ClipSetting clipSetting=null,IClipSourceService clipSourceService=null)
        {
            InitializeComponent();
            ViewModel.ClipSourceService = clipSourceService;
            // Lets the view model close the dialog without holding a reference to the window.
            ViewModel.CloseAction = Close;
            // Runs after ClipSourceService is assigned, so applying the setting can already use
            // the service.
            ViewModel.SetClipSetting(clipSetting);
        }

        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is down, which this handler guarantees.
            this.DragMove();
        }
    }
}
