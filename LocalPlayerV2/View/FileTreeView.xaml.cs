/*
 * A WPF user control that keeps two lists of play sources. One holds single video files and device
 * folders, which come from saved settings, the open-file and open-folder dialogs, or
 * drag-and-drop. The other holds disks, found by polling the system drives every two seconds.
 * Clicking an item makes it the current source; for device folders and disks this also fills the
 * calendar's video and black-box date lists and shows the calendar, and double-clicking a day that
 * has data raises an event. The private selection list is rebuilt from the per-item check boxes
 * and is what RemovePlaySource acts on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using LocalPlayerV2.Models;
using LocalPlayerV2.ViewModel;
using Microsoft.WindowsAPICodePack.Dialogs;
using Sylevex.AvkernelCsharp;
using Sylevex.Frame.Interface.Enum;
using Sylevex.MVVM.Common;

namespace LocalPlayerV2.View
{
    /// <summary>
    /// FileTreeView.xaml 的交互逻辑
    /// </summary>
    public partial class FileTreeView : UserControl
    {

        /// <summary>
        /// Items of fileListBox whose "chk" check box is ticked. chk_Click and chkall_Click rebuild
        /// it from scratch, RemovePlaySource prunes it, and SelectedPlaySources hands out a copy.
        /// </summary>
        IList<PlaySourceViewModel> selectedPlaySources;
        #region 依赖属性
        /// <summary>
        /// Every property registered here defaults to null. InitalData then assigns the collection
        /// properties and the open-file, open-folder and remove commands right after
        /// InitializeComponent.
        /// </summary>
        public static readonly DependencyProperty FilePlaySourcesProperty =
            DependencyProperty.Register("FilePlaySources", typeof(IList<PlaySourceViewModel>), typeof(FileTreeView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty DiskPlaySourcesProperty =
            DependencyProperty.Register("DiskPlaySources", typeof(IList<PlaySourceViewModel>), typeof(FileTreeView),
                new PropertyMetadata(null));
        /// <summary>
        /// Set by SetCurrentPlaySource and by item double-click, and set back to null when
        /// RemovePlaySource removes that source.
        /// </summary>
        public static readonly DependencyProperty CurrentPlaySourceProperty =
            DependencyProperty.Register("CurrentPlaySource", typeof(PlaySourceViewModel), typeof(FileTreeView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty OpenFileCommandProperty =
    DependencyProperty.Register("OpenFileCommand", typeof(ICommand), typeof(FileTreeView),
        new PropertyMetadata(null));

        public static readonly DependencyProperty OpenFolderCommandProperty =
            DependencyProperty.Register("OpenFolderCommand", typeof(ICommand), typeof(FileTreeView),
                new PropertyMetadata(null));
        public static readonly DependencyProperty RemoveCommandProperty =
DependencyProperty.Register("RemoveCommand", typeof(ICommand), typeof(FileTreeView),
    new PropertyMetadata(null));
        /// <summary>
        /// Not assigned in this class; when bound, it is executed with the double-clicked item's
        /// DataContext after ItemDoubleClick fires.
        /// </summary>
        public static readonly DependencyProperty ItemDoubleClickCommandProperty =
            DependencyProperty.Register("ItemDoubleClickCommand", typeof(ICommand), typeof(FileTreeView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(FileTreeView),
                new PropertyMetadata(null));
        /// <summary>
        /// AnalyzeDevice and AnalyzeDisk replace these two properties with fresh lists or null
        /// rather than editing them, so anything bound sees a property change, not a collection
        /// change.
        /// </summary>
        public static readonly DependencyProperty VideoDatesProperty =
            DependencyProperty.Register("VideoDates", typeof(IList<DateTime>), typeof(FileTreeView),
                new PropertyMetadata(null));

        public static readonly DependencyProperty BlackBoxDatesProperty =
            DependencyProperty.Register("BlackBoxDates", typeof(IList<DateTime>), typeof(FileTreeView),
                new PropertyMetadata(null));
        #endregion

        #region 属性
        /// <summary>
        /// 本地文件播放源
        /// (继承自DependencyObject，类型为ObservableCollection<PlaySourceViewModel>)
        /// </summary>
        public IList<PlaySourceViewModel> FilePlaySources
        {
            get => (IList<PlaySourceViewModel>)GetValue(FilePlaySourcesProperty);
            set => SetValue(FilePlaySourcesProperty, value);
        }
        /// <summary>
        /// 磁盘播放源
        /// (继承自DependencyObject，类型为ObservableCollection<PlaySourceViewModel>)
        /// </summary>
        public IList<PlaySourceViewModel> DiskPlaySources
        {
            get => (IList<PlaySourceViewModel>)GetValue(DiskPlaySourcesProperty);
            set => SetValue(DiskPlaySourcesProperty, value);
        }
        /// <summary>
        /// 选中的播放源
        /// (未继承自DependencyObject)
        /// </summary>
        public IEnumerable<PlaySourceViewModel> SelectedPlaySources => selectedPlaySources?.ToList();


        /// <summary>
        /// 最近操作的播放源
        /// (继承自DependencyObject，类型为PlaySourceViewModel)
        /// </summary>
        public PlaySourceViewModel CurrentPlaySource
        {
            get => (PlaySourceViewModel)GetValue(CurrentPlaySourceProperty);
            set => SetValue(CurrentPlaySourceProperty, value);
        }

        public ICommand OpenFileCommand
        {
            get => (ICommand)GetValue(OpenFileCommandProperty);
            set => SetValue(OpenFileCommandProperty, value);
        }

        public ICommand OpenFolderCommand
        {
            get => (ICommand)GetValue(OpenFolderCommandProperty);
            set => SetValue(OpenFolderCommandProperty, value);
        }
        public ICommand RemoveCommand
        {
            get => (ICommand)GetValue(RemoveCommandProperty);
            set => SetValue(RemoveCommandProperty, value);
        }

        public ICommand ItemDoubleClickCommand
        {
            get => (ICommand)GetValue(ItemDoubleClickCommandProperty);
            set => SetValue(ItemDoubleClickCommandProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }
        public IList<DateTime> VideoDates
        {
            get => (IList<DateTime>)GetValue(VideoDatesProperty);
            set => SetValue(VideoDatesProperty, value);
        }
        public IList<DateTime> BlackBoxDates
        {
            get => (IList<DateTime>)GetValue(BlackBoxDatesProperty);
            set => SetValue(BlackBoxDatesProperty, value);
        }

        #endregion

        #region 事件
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Raised by ListBoxItem_MouseDoubleClick after CurrentPlaySource and the calendar have
        /// been updated, and before ItemDoubleClickCommand runs.
        /// </summary>
        public event EventHandler<PlaySourceViewModel> ItemDoubleClick;

        /// <summary>
        /// Raised only for a day found in VideoDates or BlackBoxDates; any other day shows a
        /// warning instead.
        /// </summary>
        public event System.EventHandler<System.DateTime> CalendarDayButtonDoubleClick;
        #endregion

        #region 方法
        public FileTreeView()
        {
            // Must run first, because InitalData reads and writes named elements such as chkall.
            InitializeComponent();

            InitalData();
        }
        private void InitalData()
        {

            // Each command wraps a method of this control, so bindings in the markup reach the
            // dialogs and removal through these properties.
            OpenFileCommand = new BaseCommand(OpenFile);
            OpenFolderCommand = new BaseCommand(OpenFolder);
            RemoveCommand = new BaseCommand(RemovePlaySource);

            // The collections must exist before AddPlaySource runs below, since it adds into
            // FilePlaySources.
            FilePlaySources = new ObservableCollection<PlaySourceViewModel>();
            DiskPlaySources = new ObservableCollection<PlaySourceViewModel>();
            selectedPlaySources = new List<PlaySourceViewModel>();

            VideoDates = new ObservableCollection<DateTime>();
            BlackBoxDates = new ObservableCollection<DateTime>();
            // Paths saved in the settings; a null list is tolerated both by AddPlaySource and by
            // the emptiness check further down.
            var playSourceList = StaticContext.ApplicationContext.CommonSettingInfo.PlaySourceList;
            AddPlaySource(playSourceList);

            // The drive scan runs every 2 seconds. Setting IsEnabled starts the timer at once, and
            // UserControl_Loaded calls Start again, which restarts the interval.
            timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 2);
            timer.Tick += Timer_Tick;

            timer.IsEnabled = true;


            // Stores a reference to the same collection instance, so sources added or removed here
            // are seen through StaticContext.PlaySorceList too.
            StaticContext.PlaySorceList = FilePlaySources;

            // With no saved paths there is nothing to tick, so check-all is cleared and disabled
            // until an add method re-enables it.
            if (playSourceList==null||playSourceList.ToList().Count<=0)
            {
                selectedPlaySources.Clear();
                chkall.IsChecked = false;
                chkall.IsEnabled = false;
                
            }
        }

        /// <summary>
        /// 添加播放源
        /// </summary>
        /// <param name="playSourceList"></param>
        public void AddPlaySource(IEnumerable<String> playSourceList)
        {
            // A null list adds nothing.
            if (playSourceList==null)
            {
                return;
            }
            // An existing directory becomes a device folder and an existing file becomes a
            // single-file source; paths that are neither are skipped without a message.
            foreach (string path in playSourceList)
            {
                if (Directory.Exists(path))
                {
                    AddDevice(path);
                }
                else if (File.Exists(path))
                {
                    if (File.Exists(path))
                    {
                        AddSingleFile(path);
                    }
                }
               
            }
        }

        /// <summary>
        /// Polls the drives, adding newly usable ones to DiskPlaySources and dropping ones that are
        /// gone.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped for the whole scan and restarted at the end, so the next scan
            // starts a full interval after this one finishes.
            timer.Stop();
            DriveInfo[] allDrives = DriveInfo.GetDrives();
            List<string> newDriverPath = new List<string>();
            foreach (DriveInfo d in allDrives)
            {
                // Keeps only drives that are ready and whose root directory does not have the
                // System attribute set; the int cast and "<= 0" test that this bit is clear.
                if (d.IsReady && ((int)d.RootDirectory.Attributes & (int)FileAttributes.System) <= 0)
                {
                    if (d.DriveType == DriveType.Removable||d.DriveType==DriveType.Fixed)
                    {
                        // Drive names end in a backslash, for example "E:\" becomes "E:"; this
                        // trimmed form is the Path key compared against existing disk entries.
                        var name = d.Name.TrimEnd('\\');

                        var deviceSource = DiskPlaySources.FirstOrDefault(p => p.Path == name);
                        if (deviceSource == null)
                        {
                            // A drive that AddDisk rejects is not recorded, so it is tried again
                            // on every tick for as long as it stays attached.
                            if (AddDisk(name))
                            {
                                newDriverPath.Add(name);
                            }
                        }
                        else
                        {
                            //原来已经有了，这里要忽略
                            newDriverPath.Add(name);
                        }
                    }
                
                }
            }

            // Any disk entry whose path was not confirmed in this scan (unplugged, not ready, or
            // no longer accepted) is removed. ToList takes a snapshot first so the collection is
            // not changed while it is being enumerated.
            var existsPlaySources = DiskPlaySources.Where(p => !newDriverPath.Contains(p.Path)).ToList();
            foreach (var s in existsPlaySources)
            {
                DiskPlaySources.Remove(s);
            }


            timer.Start();
        }

     
        
        DispatcherTimer timer;
        private void chk_Checked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 移除播放源
        /// </summary>
        private void RemovePlaySource(object obj)
        {
            // With nothing ticked, a reminder is shown and nothing else happens.
            if (SelectedPlaySources.ToList().Count <= 0)
            {
                MessageWindow.Show("MainWindow_List", "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Question);
                return;
            }
            // Removal continues only when the user confirms with OK.
            if (MessageWindow.Show("FileTreeFileDeleteTip", "MainWindow_Remind", MessageWindowButton.OKCancel, MessageWindowIcon.Question) != MessageWindowResult.OK)
                return;
            // Removal is deferred to the second loop, so the early return below, for a source that
            // is playing, leaves both lists unchanged.
            List<PlaySourceViewModel> ps = new List<PlaySourceViewModel>();
            foreach (PlaySourceViewModel p in SelectedPlaySources)
            {
                ps.Add(p);
                //判断下当前删除的文件是否正在播放
                var currentLocalComponent = MainWindow.Instance.VideoGrid;
                // When the player has no source, removing a device folder hides the calendar that
                // may be showing its dates.
                if (currentLocalComponent.CurrentPlaySource == null && p.SourceType == PlaySourceType.DeviceDirectory)
                {
                    VideoCalendar.Visibility = Visibility.Collapsed;
                }
                if (currentLocalComponent.CurrentPlaySource == p)
                {
                    // A source that is playing or being played back stops the whole removal with a
                    // warning.
                    if (currentLocalComponent.PlayWallsGrid.PlayState == PlayStateEnum.Playing || currentLocalComponent.PlayWallsGrid.PlayState == PlayStateEnum.Backing)
                    {
                        MessageWindow.Show("FileTreeFilePlayingTip", "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Warning);
                        return;
                    }
                    // Clears the path on the player's current source before the entry leaves the
                    // list. For a device folder the calendar, channel grid and black-box grid are
                    // also hidden.
                    currentLocalComponent.CurrentPlaySource.Path = "";
                    if (currentLocalComponent.CurrentPlaySource.SourceType == PlaySourceType.DeviceDirectory)
                    {
                        VideoCalendar.Visibility = Visibility.Collapsed;
                        currentLocalComponent.ChannelSelectGrid.Visibility = Visibility.Collapsed;
                        currentLocalComponent.BlacBoxGrid.Visibility = Visibility.Collapsed;
                    }
                }
                else if (p.SourceType == PlaySourceType.DeviceDirectory)
                {
                    VideoCalendar.Visibility = Visibility.Collapsed;
                }
                // Stops CurrentPlaySource from pointing at a source that is about to be removed.
                if (CurrentPlaySource == p)
                    CurrentPlaySource = null;
            }
            foreach (var buf in ps)
            {
                // Only FilePlaySources is edited, because the selection is built from
                // fileListBox's items and check boxes.
                FilePlaySources.Remove(buf);
                selectedPlaySources.Remove(buf);
            }
            // Once the file list is empty, check-all is cleared and disabled, as at start-up.
            if (fileListBox.Items.Count <= 0)
            {
                selectedPlaySources.Clear();
                chkall.IsChecked = false;
                chkall.IsEnabled = false;
            }
        }
        /// <summary>
        /// 打开文件夹
        /// </summary>
        public void OpenFolder(object parameter = null)
        {
            // A single-folder picker; a cancelled dialog or a null result adds nothing.
            CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog();
            openFileDialog.IsFolderPicker = true;
            openFileDialog.Multiselect = false;

            if (openFileDialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }
            if (openFileDialog.FileNames==null)
            {
                return;
            }
            // IsDevice returns true for any path, so each chosen folder is added whole as a device
            // folder. The other branch would add the folder's top-level files and stop after the
            // first folder.
            foreach (var directoryName in openFileDialog.FileNames)
            {
                //判断选择的文件夹是不是设备
                if (!IsDevice(directoryName))
                {
                    var files = Directory.GetFiles(directoryName);
                    AddSingleFiles(files);
                    return;
                }
                else
                {
                    AddDevice(directoryName);
                }
            }
            
        }


        /// <summary>
        /// 打开文件
        /// </summary>
        public void OpenFile(object parameter = null)
        {
            CommonOpenFileDialog openFileDialog = new CommonOpenFileDialog();
            openFileDialog.IsFolderPicker = false;
            openFileDialog.Multiselect = true;
            // The first filter lists exactly the extensions that ConverToVideoFormat recognises.
            // Files picked under "All Files" with other extensions are dropped by AddSingleFile
            // without a message.
            openFileDialog.Filters.Add(new CommonFileDialogFilter("Files", "*.mp4;*.avi;*.264;*.265"));
            openFileDialog.Filters.Add(new CommonFileDialogFilter("All Files", "*.*"));
            if (openFileDialog.ShowDialog() != CommonFileDialogResult.Ok)
            {
                return;
            }
            AddSingleFiles(openFileDialog.FileNames);
        }
  

        /// <summary>
        /// Returns false for an unrecognised extension (silently) or a path already in the list
        /// (with a warning). For example, "clip.MP4" is accepted as Mp4, while "notes.txt" maps to
        /// Other and is refused.
        /// </summary>
        private bool AddSingleFile(string fileName)
        {
            if (!IsVideo(fileName))
            {
                return false;
            }
            var fileExtension = Path.GetExtension(fileName);
            FileTypeEnum fileTypeEnum = ConverToVideoFormat(fileExtension);
            if (fileTypeEnum == FileTypeEnum.Other)
            {
                return false;
            }
            var playsourceItem = new PlaySourceViewModel
            {
                Path = fileName,
                SourceType = PlaySourceType.SingleFile,
                VideoFormat = fileTypeEnum,
                DisplayName = Path.GetFileNameWithoutExtension(fileName)
            };
            //如果已有直接返回
            if (FilePlaySources.FirstOrDefault(p=>p.Path==fileName)!=null)
            {
                // The duplicate test is exact string equality, so "C:\a.mp4" and "c:\A.mp4" count
                // as two different sources.
                MessageWindow.Show(string.Format(StaticContext.GetShowName("MainWindow_AddFile_Warn"), fileName), "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Warning, true);
                return false;
            }
            FilePlaySources.Add(playsourceItem);

            // With at least one item present, check-all becomes usable.
            chkall.IsEnabled = true;
            
            return true;
        }
        /// <summary>
        /// Null input adds nothing. Each name goes through AddSingleFile, whose result is not used
        /// here.
        /// </summary>
        public void AddSingleFiles(IEnumerable<string> fileNames)
        {
            if (fileNames == null)
            {
                return;
            }
            //目前认为处理时同样方式处理文件和文件夹
            foreach (var fileName in fileNames)
            {

                AddSingleFile(fileName);
                chkall.IsEnabled = true;

            }
        }

        /// <summary>
        /// Wraps any path as a device-folder source marked H264. The display name drops the last
        /// extension, so "D:\Rec\cam.01" is shown as "cam".
        /// </summary>
        private bool AddDevice(string path)
        {
            var playsourceItem = new PlaySourceViewModel
            {
                Path = path,
                SourceType = PlaySourceType.DeviceDirectory,
                VideoFormat = FileTypeEnum.H264,
                DisplayName = Path.GetFileNameWithoutExtension(path)
            };
            //如果已有直接返回
            if (FilePlaySources.FirstOrDefault(p => p.Path == path) != null)
            {
                // Duplicates are looked for only in FilePlaySources, by exact path string, and
                // produce the same warning as for single files.
                MessageWindow.Show(string.Format(StaticContext.GetShowName("MainWindow_AddFile_Warn"), path), "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Warning, true);
                return false;
            }
            FilePlaySources.Add(playsourceItem);
            chkall.IsEnabled = true;

            return true;
        }

        /// <summary>
        /// Null input adds nothing; duplicates are reported one by one by AddDevice.
        /// </summary>
        public void AddDevices(IEnumerable<string> directoryNames)
        {
            if (directoryNames == null)
            {
                return;
            }
            foreach (var directoryName in directoryNames)
            {
                AddDevice(directoryName);
          
            }
        }

        /// <summary>
        /// Returns true only when the drive opens as a disk, reports a non-empty device name, and
        /// is not already listed.
        /// </summary>
        private bool AddDisk(string path)
        {
            var diskPlaySource = DiskPlaySource.CreatFromPath(path);
            if (diskPlaySource==null)
            {
                return false;
            }
            // The device name is read through the handle opened by CreatFromPath.
            var deviceName = DiskPlaySource.GetDeviceInfo(diskPlaySource.HPlay);

            DiskPlaybackCSharpAvkernel diskPlaybackCSharpAvkernel = new DiskPlaybackCSharpAvkernel();
            // Stop is called on that handle before the name is checked, so it runs whether or not
            // the disk is accepted.
            diskPlaybackCSharpAvkernel.Stop(diskPlaySource.HPlay);

            if (string.IsNullOrEmpty(deviceName))
            {
                return false;
            }
            // The device name is trimmed of NUL characters. VideoDays holds the date of each
            // DateInfos entry, or null when there are none.
            var playsourceItem = new PlaySourceViewModel
            {
                Path = path,
                SourceType = PlaySourceType.Disk,
                VideoFormat = FileTypeEnum.H264,
                DisplayName = deviceName.Trim('\0'),
                VideoDays = diskPlaySource.DateInfos?.Select(p => p.Date).ToList()
            };
            // Timer_Tick already filters known paths; this check also covers any other caller.
            if (DiskPlaySources.FirstOrDefault(p => p.Path == path) != null)
            {
                return false;
            }
            DiskPlaySources.Add(playsourceItem);

            chkall.IsEnabled = true;

            return true;

        }

        /// <summary>
        /// Accepts every name; the real filtering happens in ConverToVideoFormat.
        /// </summary>
        private bool IsVideo(string fileName)
        {
            return true;
        }

        /// <summary>
        /// Case-insensitive ordinal match on the extension including its dot, so ".MP4" gives Mp4.
        /// An empty or unknown extension gives Other.
        /// </summary>
        private FileTypeEnum ConverToVideoFormat(string fileExtension)
        {
            if (String.Compare(fileExtension, ".mp4", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return FileTypeEnum.Mp4;
            }
            else if (String.Compare(fileExtension, ".avi", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return FileTypeEnum.Avi;
            }
            else if (String.Compare(fileExtension, ".264", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return FileTypeEnum.H264;
            }
            else if (String.Compare(fileExtension, ".265", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return FileTypeEnum.H265;
            }
            return FileTypeEnum.Other;
        }

        /// <summary>
        /// Treats every path as a device folder, which OpenFolder relies on.
        /// </summary>
        private bool IsDevice(string path)
        {
            return true;
        }

        /// <summary>
        /// Clearing the selection and the today highlight keeps a previous source's marks off the
        /// calendar.
        /// </summary>
        private bool AnalyzeDevice(string path)
        {
            VideoCalendar.SelectedDate = null;
            VideoCalendar.IsTodayHighlighted = false;

            var device = DeviceDirectoryPlaySource.CreatFromPath(path);

            //如果可以播放
            VideoDates = device.DateInfos?.Where(p => p.ChannelInfos?.Count() > 0).Select(p => p.Date).ToList();
            // Video days are dates with at least one channel; black-box days are dates with
            // black-box files. Both become null when DateInfos is null.
            BlackBoxDates = device.DateInfos?.Where(p => p.BlackBoxFileInfos?.Count() > 0).Select(p => p.Date).ToList();
            // The calendar jumps to the latest dated entry. With dates of 3 March and 20 April, it
            // opens on April. Callers ignore the bool returned.
            if (device.DateInfos?.Count() > 0)
            {
                var latestDate = device.DateInfos.Max(p => p.Date);
                VideoCalendar.DisplayDate = latestDate;
                return true;
            }
            return false;
        }

        /// <summary>
        /// For a disk, the stored VideoDays feed both date lists.
        /// </summary>
        private bool AnalyzeDisk(PlaySourceViewModel playSource)
        {
            VideoCalendar.SelectedDate = null;
            VideoCalendar.IsTodayHighlighted = false;



            // An empty or missing day list gives VideoDates null.
            if (playSource?.VideoDays?.Count > 0)
            {
                VideoDates = playSource.VideoDays?.ToList();
            }
            else
            {
                VideoDates = null;
            }
            // Unlike VideoDates, an empty day list here gives an empty list, not null.
            BlackBoxDates = playSource.VideoDays?.ToList();

            if (playSource.VideoDays?.Count > 0)
            {
                // Opens the calendar on the newest recorded day, as AnalyzeDevice does.
                var latestDate = playSource.VideoDays.Max();
                VideoCalendar.DisplayDate = latestDate;
                return true;
            }
            return false;
        }

        #endregion

        



        public void FileTreeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void ListBoxItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // ItemsControlFromItemContainer finds which list box owns the clicked item, and the
            // other list's selection is cleared so only one list shows a selection.
            if (ItemsControl.ItemsControlFromItemContainer((DependencyObject)sender) == diskListBox)
            {
                fileListBox.SelectedItem = null;
            }
            else
            {
                diskListBox.SelectedItem = null;
            }

        }

        /// <summary>
        /// mouse down时的selection不是最终设置, mouse up之后会导致Selection发生改变，这里需要做一个转化
        /// </summary>
        private void ListBoxItem_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a single click is handled here; the first click of a double-click also passes,
            // and the second is left to ListBoxItem_MouseDoubleClick.
            if (e.ClickCount == 1)
            {
                var playSource = (sender as ListBoxItem)?.DataContext as PlaySourceViewModel;
                // A file or folder that no longer exists is dropped from the file list after
                // CheckSelectedPath's warning.
                if (!CheckSelectedPath(playSource.Path, playSource.SourceType))
                {
                    FilePlaySources.Remove(playSource);
                    return;
                }
                SetCurrentPlaySource(playSource);

            }

        }
        /// <summary>
        /// Returns false for null or for a source that is in neither list. Otherwise it makes the
        /// source current and shows the calendar only for device folders and disks.
        /// </summary>
        public bool SetCurrentPlaySource(PlaySourceViewModel playSourceViewModel)
        {
            if (playSourceViewModel == null)
            {
                return false;
            }
            // Membership is checked in both collections, so disk entries can be made current too.
            if ((!FilePlaySources.Contains(playSourceViewModel)) && !(DiskPlaySources.Contains(playSourceViewModel)))
            {
                return false;
            }
            CurrentPlaySource = playSourceViewModel;
            if (playSourceViewModel.SourceType == PlaySourceType.DeviceDirectory)
            {
                AnalyzeDevice(playSourceViewModel.Path);
                VideoCalendar.Visibility = Visibility.Visible;
            }
            else if (playSourceViewModel.SourceType == PlaySourceType.Disk)
            {
                AnalyzeDisk(playSourceViewModel);
                VideoCalendar.Visibility = Visibility.Visible;
            }
            else
            {
                VideoCalendar.Visibility = Visibility.Collapsed;
            }
            return true;
        }

        /// <summary>
        /// Looks the path up by exact string, in the file list first and then the disk list; no
        /// match reaches the overload as null and returns false.
        /// </summary>
        public bool SetCurrentPlaySource(string path)
        {
            var playsourceViewModel = FilePlaySources.FirstOrDefault(p => p.Path == path);
            if (playsourceViewModel == null)
            {
                playsourceViewModel = DiskPlaySources.FirstOrDefault(p => p.Path == path);
            }
            return SetCurrentPlaySource(playsourceViewModel);
        }


        /// <summary>
        /// 检查播放源的有效性
        /// </summary>
        /// <param name="path"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool CheckSelectedPath(string path, PlaySourceType type)
        {
            // Only device folders and single files are checked on disk. A disk, or any other type,
            // always passes.
            switch (type)
            {
                case PlaySourceType.DeviceDirectory:
                    if (!Directory.Exists(path))
                    {
                        MessageWindow.Show("MainWindow_DataNotExist_Warn", "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Warning);
                        return false;
                    }
                    break;

                case PlaySourceType.SingleFile:
                    if (!File.Exists(path))
                    {
                        MessageWindow.Show("MainWindow_DataNotExist_Warn", "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Warning);
                        return false;
                    }
                    break;
            }
            return true;
        }
        private void ListBoxItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Mirrors SetCurrentPlaySource but skips the membership check.
            object dataContext = (sender as ListBoxItem)?.DataContext;
            var playSource = dataContext as PlaySourceViewModel;
            CurrentPlaySource = playSource;
            if (playSource.SourceType == PlaySourceType.DeviceDirectory)
            {
                AnalyzeDevice(playSource.Path);
                VideoCalendar.Visibility = Visibility.Visible;
            }
            else if (playSource.SourceType == PlaySourceType.Disk)
            {
                // For a disk the calendar is shown without recomputing dates; the first click of
                // the pair has already run AnalyzeDisk through SetCurrentPlaySource.
                VideoCalendar.Visibility = Visibility.Visible;
            }
            else
            {
                VideoCalendar.Visibility = Visibility.Collapsed;
            }
            ItemDoubleClick?.Invoke(this, playSource);

            // The command receives the raw DataContext, while the event gets it cast to
            // PlaySourceViewModel.
            ItemDoubleClickCommand?.Execute(dataContext);

        }


        private void CalendarDayButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Each calendar day button's DataContext is the DateTime it represents.
            DateTime date = (DateTime)(sender as System.Windows.Controls.Primitives.CalendarDayButton).DataContext;

            //判断是否有视频
            if (VideoDates?.Contains(date) == true || BlackBoxDates?.Contains(date) == true)
            {
                // Listeners receive only days that have video or black-box data.
                CalendarDayButtonDoubleClick?.Invoke(this, date);
            }
            else
            {
                MessageWindow.Show("MainWindow_NoVideo_Warn", "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Warning);
            }
        }

        /// <summary>
        /// 拖动触发打开文件事件(兼容打开文件和文件夹)
        /// </summary>
        private void StackPanel_Drop(object sender, DragEventArgs e)
        {
            // Dropped paths arrive as a string array; anything else, or an empty drop, is ignored.
            string[] files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null || files.Length == 0)
                return;
            foreach (string file in files)
            {
                FileInfo fileInfo = new FileInfo(file);
                // A dropped directory is added as a device folder and anything else as a single
                // file, with the same duplicate and extension rules as the dialogs.
                if ((fileInfo.Attributes & FileAttributes.Directory) != 0)
                {
                    //认为拖进来一个文件夹，应该是设备
                    AddDevice(file);
                }
                else
                {
                    AddSingleFile(file);
                }
            }
        }

        private void Calendar_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The calendar item keeps the mouse captured after a click; releasing capture here
            // lets the next click on another control take effect at once.
            if (Mouse.Captured is System.Windows.Controls.Primitives.CalendarItem)
            {
                Mouse.Capture(null);

            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts the drive polling once the control is loaded.
            timer.Start();
        }
        /// <summary>
        /// 父容器无法监听里面listitem发出的鼠标滚动事件,需要添加
        /// </summary>
        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Raises a new MouseWheel event with the same delta from the list box, so the wheel
            // input bubbles up to the containers above it. The original event is not marked
            // handled.
            UIElement el = sender as UIElement;
            MouseWheelEventArgs arg =
                   new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            arg.RoutedEvent = MouseWheelEvent;
            arg.Source = sender;
            el.RaiseEvent(arg);
        }

        private void chkall_Click(object sender,RoutedEventArgs e)
        {
            // Applies check-all's state to every "chk" check box found under fileListBox, then
            // rebuilds the selection from all of fileListBox's items, or empties it.
            var isAll = chkall.IsChecked;
            this.GetChildObjects<CheckBox>(fileListBox, "chk").ForEach(p =>
            {
                p.IsChecked = isAll;
            });
            if (isAll.Value)
            {
                selectedPlaySources.Clear();
                foreach (var item in fileListBox.Items)
                {
                    PlaySourceViewModel playSourceView = item as PlaySourceViewModel;
                    if (playSourceView!=null)
                    {
                        selectedPlaySources.Add(playSourceView);
                    }
                }
            }
            else
            {
                selectedPlaySources.Clear();
            }
 
        }
        /// <summary>
        /// 找容器任意子控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parentObj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<T> GetChildObjects<T>(DependencyObject parentObj, string name) where T : FrameworkElement
        {
            // Depth-first search of the visual tree; matches found deeper are appended after their
            // parent's match.
            DependencyObject child = null;
            List<T> childList = new List<T>();
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(parentObj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(parentObj, i);
                // "|" binds tighter than "&&", so this reads as "child is T && (name matches |
                // name is empty)". An empty name therefore collects every T.
                if (child is T && ((T)child).Name == name | string.IsNullOrEmpty(name))
                {
                    childList.Add((T)child);
                }
                childList.AddRange(GetChildObjects<T>(child, name));
            }

            return childList;
        }

        private void chk_Click(object sender, RoutedEventArgs e)
        {
            
            // Rebuilds the selection by position: the i-th item is paired with the i-th "chk"
            // check box. Items beyond the number of check boxes found count as unchecked.
            selectedPlaySources.Clear();
            var lst = this.GetChildObjects<CheckBox>(fileListBox, "chk");
            int i = 0;
            foreach (var item in fileListBox.Items)
            {
                PlaySourceViewModel playSourceView = item as PlaySourceViewModel;
                if (playSourceView != null)
                {
                    if (i<lst.Count)
                    {
                        if (lst[i].IsChecked.Value==true)
                        {
                            selectedPlaySources.Add(playSourceView);
                        }
                        
                    }
                    i += 1;
                }
            }
        }
    }

    /// <summary>
    /// 日期是否在日期列表中（日历上标出有录像或黑匣子数据的日期）
    /// </summary>
    public class DateInListConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True only when the first value is a DateTime and the second is a date list
            // containing it; any other combination, unset values included, gives false.
            return values[0] is DateTime date && values[1] is IList<DateTime> dates && dates.Contains(date);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way; converting back throws.
            throw new NotSupportedException();
        }
    }
}
