using Sylevex.MVVM.Common;
using Sylevex.Plugin.Contract;
using Sylevex.Plugin.VideoClipPlugin.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace Sylevex.Plugin.VideoClipPlugin.View
{
    /// <summary>
    /// ClipTaskWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ClipTaskWindow : Window
    {
        public ClipTaskWindow(IClipSourceService clipSourceService = null)
        {
            InitializeComponent();
            this.viewModel.ClipSourceService = clipSourceService;
        }

        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
