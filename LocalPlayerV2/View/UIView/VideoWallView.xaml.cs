/*
 * Shows a page of video channels as a grid of VideoWall tiles and handles tile interaction:
 * selection, full-screen toggling, drag-and-drop reordering, status messages and opening the
 * folder of a captured image. LoadChannel builds the tiles for one page after Dispose has released
 * the previous set, and sizes the grid close to a square. The constructor creates the commands,
 * which the control's own XAML binds because DataContext is the control itself. File opening is
 * forwarded to the main window's file tree commands, and the members that touch VideoWalls from
 * outside run their work on the UI thread.
 */
using Sylevex.MVVM.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// VideoWallView.xaml 的交互逻辑
    /// </summary>
    public partial class VideoWallView : UserControl
    {
        public VideoWallView()
        {
            InitializeComponent();

            this.DataContext = this;
            WallDoubleClickCommand = new BaseCommand(FullScreen);
            VideoClipCommand = new BaseCommand(VideoClip);
            OpenFileCommand = new BaseCommand(OpenFile);
            OpenFileDialogCommand = new BaseCommand(OpenFileDialog);
            CutImageClickCommand = new BaseCommand(OpenCuttedImage);
            CutImageCloseCommand = new BaseCommand(CutImageClose);
        }

        /// <summary>
        /// Defaults to 1 by 1 until LoadChannel sizes the grid.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(VideoWallView),
            new PropertyMetadata(1));

        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register("Rows", typeof(int), typeof(VideoWallView),
            new PropertyMetadata(1));

        public static readonly DependencyProperty VideoWallsProperty = DependencyProperty.Register("VideoWalls", typeof(ObservableCollection<VideoWall>), typeof(VideoWallView),
            new PropertyMetadata());

        public static readonly DependencyProperty SelectedVideoWallProperty = DependencyProperty.Register("SelectedVideoWall", typeof(VideoWall), typeof(VideoWallView),
            new PropertyMetadata());

        public static readonly DependencyProperty FullScreenWallProperty = DependencyProperty.Register("FullScreenWall", typeof(VideoWall), typeof(VideoWallView),
            new PropertyMetadata());

        public ICommand WallDoubleClickCommand { get; set; }
        public ICommand VideoClipCommand { get; set; }
        public ICommand OpenFileCommand { get; set; }
        public ICommand OpenFileDialogCommand { get; set; }
        public ICommand CutImageClickCommand { get; set; }
        public ICommand CutImageCloseCommand { get; set; }

        public ICommand DropCommand { get; set; }

        public int Columns
        {
            get { return (int)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value); }
        }

        public int Rows
        {
            get { return (int)GetValue(RowsProperty); }
            set { SetValue(RowsProperty, value); }
        }

        public ObservableCollection<VideoWall> VideoWalls
        {
            get { return (ObservableCollection<VideoWall>)GetValue(VideoWallsProperty); }
            set { SetValue(VideoWallsProperty, value); }
        }
        public VideoWall SelectedVideoWall
        {
            get { return (VideoWall)GetValue(SelectedVideoWallProperty); }
            set
            {
                SetValue(SelectedVideoWallProperty, value);
            }
        }

        public VideoWall FullScreenWall
        {
            get { return (VideoWall)GetValue(FullScreenWallProperty); }
            set
            {
                SetValue(FullScreenWallProperty, value);
            }
        }

        /// <summary>
        /// 播放句柄
        /// </summary>
        public IntPtr HPlay { get; set; }

        /// <summary>
        /// 按当前页加载画面
        /// </summary>
        public void LoadChannel(int pageChannels, int currentPage)
        {
            // Disposes the current tiles synchronously before they are replaced.
            Dispose();
            // Columns is the ceiling of the square root, and Rows covers the rest. For example, 6
            // channels give 3 columns (sqrt 6 ≈ 2.45) and 2 rows, 9 give 3 by 3, and 0 gives 0
            // columns and 0 rows, with Max guarding the division.
            Columns = (int)Math.Ceiling(Math.Sqrt(pageChannels));
            Rows = (int)Math.Ceiling(pageChannels * 1.0 / Math.Max(Columns, 1));
            // Tile numbers continue across pages, so page 2 with 4 channels yields 8 to 11, and
            // each number is also used as the WindowsIndex. A negative pageChannels makes
            // Enumerable.Range throw.
            VideoWalls = new ObservableCollection<VideoWall>(Enumerable.Range(currentPage * pageChannels, pageChannels)
                .Select(p => new VideoWall(p) { WindowsIndex = p }));
            // Selects the first tile, or null when the page is empty.
            SelectedVideoWall = VideoWalls.FirstOrDefault();
        }

        /// <summary>
        /// 每个通道的播放窗口
        /// </summary>
        public IntPtr[] GetHwds(List<int> channels)
        {
            // Every entry is the same top-level window handle, one per requested channel, or
            // IntPtr.Zero when the control is not yet in a window.
            var window = Window.GetWindow(this);
            var hwnd = window == null ? IntPtr.Zero : new WindowInteropHelper(window).Handle;
            return channels.Select(p => hwnd).ToArray();
        }

        /// <summary>
        /// 在通道画面上显示信息
        /// </summary>
        public void SetMessage(int windowsIndex, string message)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Looks a tile up by WindowsIndex rather than list position, so it still finds the
                // tile after drag reordering. Unknown indexes and a missing list are ignored.
                var wall = VideoWalls?.FirstOrDefault(p => p.WindowsIndex == windowsIndex);
                if (wall != null)
                {
                    wall.Message = message;
                }
            }));
        }

        public void Dispose()
        {
            // Uses Invoke rather than BeginInvoke, so callers such as LoadChannel continue only
            // after the tiles are disposed and cleared.
            Dispatcher.Invoke(new Action(() =>
            {
                if (VideoWalls != null)
                {
                    foreach (var wall in VideoWalls)
                    {
                        wall.Dispose();
                    }
                }
                FullScreenWall = null;
                VideoWalls = null;
            }));
        }

        private void FullScreen(object obj)
        {
            VideoWall videoWall = obj as VideoWall;
            // Given a tile, shows only that tile; given null, shows every tile again.
            // FullScreenWall records which state is active.
            if (videoWall != null)
            {
                foreach (var wall in VideoWalls)
                {
                    wall.IsShow = false;
                }
                videoWall.IsShow = true;
            }
            else
            {
                foreach (var wall in VideoWalls)
                {
                    wall.IsShow = true;
                }
            }
            FullScreenWall = videoWall;
        }

        private void VideoClip(object obj)
        {
        }

        private void OpenFile(object obj)
        {
            // Forwarded to the main window's file tree, which handles opening files.
            MainWindow.Instance.VideoGrid.FileTreeGrid.OpenFileCommand?.Execute(obj);
        }

        private void OpenFileDialog(object obj)
        {
            MainWindow.Instance.VideoGrid.FileTreeGrid.OpenFolderCommand?.Execute(obj);
        }

        private void OpenCuttedImage(object obj)
        {
            if (!(obj is VideoWall videoWall))
                return;
            var filepath = videoWall.CuttedImagePath;
            // Does nothing if the capture file no longer exists. Otherwise the shell opens the
            // folder that contains the image, not the image itself.
            if (!File.Exists(filepath))
                return;
            Process process = new Process
            {
                StartInfo =
                {
                    UseShellExecute = true,
                    FileName = Path.GetDirectoryName(filepath)
                }
            };
            process.Start();
        }

        private void CutImageClose(object obj)
        {
            if (!(obj is VideoWall videoWall))
                return;
            // Only hides the capture overlay; the file itself is untouched.
            videoWall.ShowCuttedImage = false;
        }

        private void ContentControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Clears the full-screen tile but leaves each tile's IsShow as it was. The event is
            // left unhandled so it keeps routing.
            FullScreenWall = null;
            e.Handled = false;
        }

        private void VideoWallItem_Drop(object sender, DragEventArgs e)
        {
            e.Handled = false;
            // other is the tile under the drop point, and videoWall is the dragged tile packed by
            // VideoWallItem_PreviewMouseLeftButtonDown.
            if (!(sender is ListBoxItem listBoxItem && listBoxItem.DataContext is VideoWall other))
                return;
            if (!(e.Data.GetData(typeof(VideoWall)) is VideoWall videoWall))
                return;
            SelectedVideoWall = videoWall;
            if (videoWall == other)
                return;
            //交换
            int otherIndex = VideoWalls.IndexOf(other);
            int videoWallIndex = VideoWalls.IndexOf(videoWall);
            VideoWalls.Remove(other); VideoWalls.Remove(videoWall);
            if (otherIndex < videoWallIndex)
            {
                VideoWalls.Insert(otherIndex, videoWall);
                VideoWalls.Insert(videoWallIndex, other);
            }
            else
            {
                VideoWalls.Insert(videoWallIndex, other);
                VideoWalls.Insert(otherIndex, videoWall);
            }
            // Selects the dragged tile again after the list has changed.
            SelectedVideoWall = videoWall;
        }

        private void VideoWallItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = false;
            if (!(sender is ListBoxItem listBoxItem && listBoxItem.DataContext is VideoWall videoWall))
                return;
            // A double click goes full screen instead of starting a drag.
            if (e.ClickCount == 2)
            {
                FullScreen(videoWall); return;
            }
            DataObject data = new DataObject(videoWall);
            // DoDragDrop blocks until the drop ends. The tile is packed under its own type, which
            // VideoWallItem_Drop reads back.
            DragDrop.DoDragDrop(listBoxItem, data, DragDropEffects.Move);
        }

        private void ListBoxItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = false;
            if (!(sender is ListBoxItem listBoxItem && listBoxItem.DataContext is VideoWall videoWall))
                return;
        }

        private void Storyboard_Completed(object sender, System.EventArgs e)
        {

        }

        private void ContentControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click on the full-screen view restores the whole grid, and a single click
            // passes through unhandled.
            if (e.ClickCount == 2)
            {
                FullScreen(null);
            }
            else
                e.Handled = false;
        }
    }
}
