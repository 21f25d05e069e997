/*
 * Code-behind for the key login window; its path button closes the window.
 */
using System.Windows;

namespace Sylevex.Plugin.KeyToolPlugin.View
{
    /// <summary>
    /// KeyLoginView.xaml 的交互逻辑
    /// </summary>
    public partial class KeyLoginView : Window
    {
        public KeyLoginView()
        {
            InitializeComponent();
        }

        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
