/*
 * Tools window that gets a new TamperMainViewModel as DataContext each time it is constructed; its
 * path button closes it.
 */
using System.Windows;
using LocalPlayerV2.ViewModel;
using Sylevex.UI;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// ToolsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ToolsWindow : Window
    {
        public ToolsWindow()
        {
            InitializeComponent();
            TamperMainViewModel tamperMainViewModel = new TamperMainViewModel();
            DataContext = tamperMainViewModel;
        }

        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
