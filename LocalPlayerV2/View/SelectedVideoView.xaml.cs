/*
 * Dialog that lists play sources from StaticContext.PlaySorceList that can still be played: device
 * directories that exist, and single files that exist and are H264 or H265. The chosen item is
 * held in SelectedPlaySource. Setting DialogResult to true ends ShowDialog with success. OK does
 * this only when a source is selected, and double-clicking an item always does. The close and
 * cancel buttons, and OK with nothing selected, just close the window.
 */
using LocalPlayerV2.ViewModel;
using Sylevex.Frame.Interface.Enum;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// SelectedVideoView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectedVideoView : Window
    {
        /// <summary>
        /// Defaults to null; the constructor fills it once.
        /// </summary>
        public static readonly DependencyProperty FilePlaySourcesProperty =
            DependencyProperty.Register(
            nameof(FilePlaySources),
            typeof(IList<PlaySourceViewModel>),
            typeof(SelectedVideoView),
            new PropertyMetadata(null));

        public IList<PlaySourceViewModel> FilePlaySources
        {
            get { return (IList<PlaySourceViewModel>)GetValue(FilePlaySourcesProperty); }
            set { SetValue(FilePlaySourcesProperty, value); }
        }

        public static readonly DependencyProperty SelectedPlaySourceProperty =
            DependencyProperty.Register(
            nameof(SelectedPlaySource),
            typeof(PlaySourceViewModel),
            typeof(SelectedVideoView),
            new PropertyMetadata(null));

        public PlaySourceViewModel SelectedPlaySource
        {
            get { return (PlaySourceViewModel)GetValue(SelectedPlaySourceProperty); }
            set { SetValue(SelectedPlaySourceProperty, value); }
        }

        public SelectedVideoView()
        {
            InitializeComponent();
            // && binds tighter than ||, so the directory test and the file test are each grouped
            // on their own. A null source list leaves FilePlaySources null, because ?. skips Where
            // and ToList.
            FilePlaySources = StaticContext.PlaySorceList?.Where(p => p.SourceType == PlaySourceType.DeviceDirectory && Directory.Exists(p.Path) || 
            p.SourceType == PlaySourceType.SingleFile && File.Exists(p.Path) && (p.VideoFormat == FileTypeEnum.H264 ||p.VideoFormat== FileTypeEnum.H265) ).ToList();
        }

        private void PathButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// DragMove moves the window while the left button is held, which WPF only allows from a
        /// left-button-down handler.
        /// </summary>
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// With nothing selected, the window closes without setting DialogResult, so the caller
        /// does not get a true result.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedPlaySource == null)
            {
                Close();
                return;
            }
            DialogResult = true;
        }

        private void FileTreeView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            
        }

        private void ListBoxItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            
        }

        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Accepts without the null check that OkButton_Click makes.
            DialogResult = true;
        }

        private void ListBoxItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            
        }
    }
}
