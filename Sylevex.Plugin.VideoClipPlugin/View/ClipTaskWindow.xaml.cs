/*
 * Code-behind for the clip task list window. It forwards tab changes to the view model's command
 * and lets the window be dragged. ArrayConverter bundles several bound values into one command
 * parameter.
 */
using Sylevex.MVVM.Common;
using Sylevex.Plugin.Contract;
using Sylevex.Plugin.VideoClipPlugin.ViewModel;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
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

        /// <summary>
        /// When the window comes from VideoClipPlugin, its Closing handler cancels this close and
        /// hides the window instead.
        /// </summary>
        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// SelectionChanged bubbles up from selectors nested inside the tabs, so only events raised
        /// by tabFilter itself are forwarded.
        /// </summary>
        private void TabFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource == tabFilter)
            {
                // The selected TabItem's Tag is the command parameter; a non-TabItem selection
                // sends null.
                this.viewModel.TabSelectionChangedCommand.Execute((tabFilter.SelectedItem as TabItem)?.Tag);
            }
        }
    }

    /// <summary>
    /// 多个绑定值合成数组（播放命令的参数：行与窗口）
    /// </summary>
    public class ArrayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // ToArray hands back a copy, not the binding engine's own values array.
            return values.ToArray();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The converter works one way only; pushing a value back throws.
            throw new NotSupportedException();
        }
    }
}
