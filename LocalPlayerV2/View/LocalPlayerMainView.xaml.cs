/*
 * Hosts local video playback by tying together a file tree, a channel selector, a play wall, a
 * black-box timeline panel and a map. Double-clicking a calendar day calls PlayDevice, which reads
 * the channels recorded on that date from a device directory or a disk and loads them into the
 * channel selector and the timeline. The selector's play command then calls Play, which builds a
 * play source for the play wall. Black-box data comes back through a callback that fills the
 * timeline and draws the GPS track, and every playback time change moves the timeline cursor and
 * the map marker. Full screen saves the panel visibilities in the m_ fields and restores them on
 * exit.
 */
#region using

using GMap.NET;
using LocalPlayerV2.Models;
using LocalPlayerV2.ViewModel;
using Sylevex.AvkernelCsharp;
using Sylevex.AvkernelCsharp.Implement;
using Sylevex.Frame.Interface;
using Sylevex.Frame.Interface.Enum;
using Sylevex.MVVM.Common;
using Steamax.Map;
using Steamax.Map.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace LocalPlayerV2.View
{
    /// <summary>
    /// LocalPlayerMainView.xaml 的交互逻辑
    /// </summary>
    public partial class LocalPlayerMainView : UserControl, IDisposable
    {
        /// <summary>
        /// Static lock shared by every instance, so overlapping BlackBoxComplete background tasks
        /// apply their timeline and map updates one at a time instead of interleaving.
        /// </summary>
        private static object m_blackBoxObj = new object();

        #region 私有变量

        /// <summary>
        /// Snapshot of FileTreeVisibility taken by RecordLastStatus and written back by
        /// ResetLastStatus when full screen ends; the next two fields hold the map and black-box
        /// panel states the same way.
        /// </summary>
        private Visibility m_fileVisible;
        private Visibility m_mapVisible;
        private Visibility m_blackVisible;
        /// <summary>
        /// GPS items from the most recent black-box result that produced a drawable point;
        /// PlayWallsGrid_CurrentTimeChanged searches them to move the map marker during playback.
        /// </summary>
        private List<GpsItem> m_gpsItems;
        #endregion


        /// <summary>
        /// Dependency properties give the XAML bindings change notification, because the control is
        /// its own DataContext; the file tree starts visible, and the map and black-box panel start
        /// collapsed.
        /// </summary>
        public static readonly DependencyProperty FileTreeVisibilityProperty =
                    DependencyProperty.Register("FileTreeVisibility", typeof(Visibility), typeof(LocalPlayerMainView), new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Although its default is Collapsed, the constructor sets this to Visible before the first
        /// status snapshot is taken.
        /// </summary>
        public static readonly DependencyProperty BlackBoxVisibilityProperty =
                             DependencyProperty.Register("BlackBoxVisibility", typeof(Visibility),
                                 typeof(LocalPlayerMainView), new PropertyMetadata(Visibility.Collapsed));

        public static readonly DependencyProperty MapVisibilityProperty =
                   DependencyProperty.Register("MapVisibility", typeof(Visibility), typeof(LocalPlayerMainView), new PropertyMetadata(Visibility.Collapsed));

        

        #region 绑定属性
        /// <summary>
        /// 全屏视图命令
        /// </summary>
        public ICommand FullScreenAction { get; set; }

        /// <summary>
        /// 停止播放命令
        /// </summary>
        public ICommand VideoStopedCommand { get; set; }
        
        public Visibility FileTreeVisibility
        {
            get { return (Visibility)GetValue(FileTreeVisibilityProperty); }
            set { SetValue(FileTreeVisibilityProperty, value); }
        }

        public Visibility BlackBoxVisibility
        {
            get { return (Visibility)GetValue(BlackBoxVisibilityProperty); }
            set { SetValue(BlackBoxVisibilityProperty, value); }
        }

        public Visibility MapVisibility
        {
            get { return (Visibility)GetValue(MapVisibilityProperty); }
            set { SetValue(MapVisibilityProperty, value); }
        }

        /// <summary>
        /// Set by PlaySingleFile and PlayDevice to the source that was loaded last.
        /// </summary>
        public PlaySourceViewModel CurrentPlaySource { get; private set; }
        #endregion


        #region ctor

        public LocalPlayerMainView()
        {
            // Must run first, since every named element used below (PlayWallsGrid,
            // ChannelSelectGrid, mincolumn, mapControl) is created here.
            InitializeComponent();

            BlackBoxVisibility = Visibility.Visible;


            // Makes the visibility properties above the binding source for this control's own
            // XAML.
            DataContext = this;

            //控件绑定
            PlayWallsGrid.FullScreenAction = new BaseCommand(FullScreen);
            // Pressing play in the channel selector leads to Play, which reads the selector's
            // checked channels and the timeline's cursor time.
            ChannelSelectGrid.PlayCommand = new BaseCommand(Play);
            PlayWallsGrid.VideoStopedCommand = new BaseCommand(VideoStoped);

            //记录最后一次界面状态
            RecordLastStatus();

            // Black-box data loaded by the play wall comes back through this callback; see
            // BlackBoxComplete.
            PlayWallsGrid.BlackBoxTaskCallback += BlackBoxComplete;
        }



        #endregion

        #region 方法函数

        /// <summary>
        /// 视频停止后
        /// </summary>
        /// <param name="obj"></param>
        private void VideoStoped(object obj)
        {
            //需要显示通道选择面板
            if (PlayWallsGrid.PlayFileType == PlayFileTypeEnum.Disk || PlayWallsGrid.PlayFileType == PlayFileTypeEnum.Dialog)
            {
                // Only disk and device-directory playback use the channel selector, so only they
                // show it again for a new channel choice; single-file playback leaves it hidden.
                ChannelSelectGrid.Visibility = Visibility.Visible;
            }
            //停止后 播放倍数重置为 1
            if (!KeepPlaySpeed())
            {
                // FirstOrDefault yields null when no entry has value 1, and that result is
                // assigned as it is.
                var item = PlayWallsGrid.PlayControlGrid.SpeedList.FirstOrDefault(p => p.Value == 1);
                PlayWallsGrid.PlayControlGrid.SpeedValue = item;
            }
            //黑匣子滚动面板定位到 开始时间
            var startTime =
                BlacBoxGrid?.ChannelInfos?.Where(p => p.IsCheck)?.Select(p => p.VideoInfos?.Min(q => q.StartTime))
                    ?.Min();
            // startTime is the earliest video start among the checked channels; it is null when
            // the timeline has no channels, none is checked or none has video info, and then the
            // timeline is left unchanged.
            if (startTime == null) return;
            BlacBoxGrid.SetTime(startTime.Value);
            // ruler.StartValue is compared in seconds since midnight: a start of 08:00 is 28800,
            // so with the ruler starting at 10:00 (36000) the view scrolls back to the start.
            if (startTime.Value.TimeOfDay.TotalSeconds < BlacBoxGrid.ruler.StartValue)
            {
                BlacBoxGrid.ScrollStartRegionToTime(startTime.Value);
            }

        }

        /// <summary>
        /// 是否保持播放速度
        /// </summary>
        /// <returns></returns>
        private bool KeepPlaySpeed()
        {
            // Re-reads setting.ini from the application base directory on every stop, so a change
            // to the file takes effect without a restart.
            var iniAccess = new IniAccess(AppDomain.CurrentDomain.BaseDirectory + @"\setting.ini");

            var flag = iniAccess.ReadValue("feature", "IsKeepPlaySpeed", false);

            return flag;
        }

        /// <summary>
        /// 全屏
        /// </summary>
        /// <param name="obj"></param>
        private void FullScreen(object obj)
        {
            // obj is the requested full-screen state; Convert.ToBoolean returns false for null, so
            // a null argument leaves full screen.
            if (Convert.ToBoolean(obj))
            {
                FullScreenStatus();
            }
            else
            {
                ResetLastStatus();
            }

            // The local layout changes first, and then the request goes on to whatever command the
            // host has set.
            FullScreenAction?.Execute(obj);
        }

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="obj"></param>
        private void Play(object obj)
        {
            // Does nothing unless at least one channel is checked in the selector.
            var checkedChannels = ChannelSelectGrid.ChannelInfos?.Where(p => p.IsCheck).ToList();
            if (checkedChannels == null || checkedChannels.Count == 0)
            {
                return;
            }
            var deviceDateInfo = ChannelSelectGrid.DeviceDateInfo;

            // The play window spans from the earliest start to the latest end over the checked
            // channels; a null min or max makes the .Value calls below throw.
            var minTime = checkedChannels.Select(p => p.VideoInfos?.Min(q => q.StartTime)).Min();
            var maxTime = checkedChannels.Select(p => p.VideoInfos?.Max(q => q.EndTime)).Max();
            var playTime = BlacBoxGrid.DateTimeValue;
            // A cursor outside that window falls back to its start: with recordings from 08:00 to
            // 09:30, a cursor at 10:00 plays from 08:00 and a cursor at 08:45 is kept.
            if (playTime > maxTime!.Value || playTime < minTime!.Value)
            {
                playTime = minTime!.Value;
            }

            var playSource = new PlayDataSourceBase();

            // Device directories map to Dialog playback and disks to Disk playback; single files
            // return here because they are started through PlaySingleFile.
            switch (ChannelSelectGrid.PlaySourceType)
            {
                case PlaySourceType.DeviceDirectory:
                    //本地设备
                    {
                        // StartTime uses the yyyyMMddHHmmss pattern, so a cursor at 08:45:10 gives
                        // a string ending in 084510.
                        playSource.SourceType = PlayFileTypeEnum.Dialog;
                        playSource.PlayModel = new PlayDialogModel(deviceDateInfo.DatePath)
                        {
                            Channels = checkedChannels?.Select(p => p.Channel).ToList(),
                            StartTime = playTime.ToString("yyyyMMddHHmmss"),
                            StreamType = 1,
                            BlackBoxList = deviceDateInfo.BlackBoxFileInfos?.Select(p => p.Path),
                        };
                        break;
                    }

                case PlaySourceType.Disk:
                    {
                        playSource.SourceType = PlayFileTypeEnum.Disk;

                        // The black-box temp folder is <base>\temp\<source display
                        // name>\<yyyyMMdd>; PlayDevice sets PlaySourceName before this point.
                        var tempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp",
                            ChannelSelectGrid.PlaySourceName, deviceDateInfo.Date.ToString("yyyyMMdd"));

                        playSource.PlayModel = new PlayDiskModel(deviceDateInfo.DatePath)
                        {
                            Channels = checkedChannels?.Select(p => p.Channel).ToList(),
                            StartTime = playTime.ToString("yyyyMMddHHmmss"),
                            StreamType = 1,
                            BlackBoxList = deviceDateInfo.BlackBoxFileInfos?.Select(p => p.Path),
                            Date = deviceDateInfo.Date,
                            BlackBoxFileTempPath = tempPath,
                        };

                        break;
                    }
                case PlaySourceType.SingleFile:
                    {
                        return;
                    }
            }

            // The play wall receives the assembled source.
            PlayWallsGrid.Play(playSource);
        }

        /// <summary>
        /// 设置当前窗口状态为全屏
        /// </summary>
        private void FullScreenStatus()
        {
            // The snapshot is taken before anything is collapsed so that ResetLastStatus brings
            // back the pre-full-screen layout; MinWidth is zeroed first because WPF clamps Width
            // to MinWidth, and a zero width would otherwise not take effect.
            RecordLastStatus();
            mincolumn.MinWidth = 0;
            mincolumn.Width = new GridLength(0);
            FileTreeVisibility = Visibility.Collapsed;
            MapVisibility = Visibility.Collapsed;

        }

        private void RecordLastStatus()
        {
            m_fileVisible = FileTreeVisibility;

            m_mapVisible = MapVisibility;
            m_blackVisible = BlackBoxVisibility;
        }

        /// <summary>
        /// 重置 窗口状态
        /// </summary>
        private void ResetLastStatus()
        {
            FileTreeVisibility = m_fileVisible;
            MapVisibility = m_mapVisible;

            // Setting MinWidth back to 240 makes WPF clamp the zero Width from full screen up to
            // at least 240 pixels again.
            mincolumn.MinWidth = 240;
        }

        private void MapButton_Click(object sender, RoutedEventArgs e)
        {
            // Any state other than Collapsed, Hidden included, counts as shown, so one click hides
            // it.
            if (MapVisibility != Visibility.Collapsed)
            {
                MapVisibility = Visibility.Collapsed;

            }
            else
            {
                MapVisibility = Visibility.Visible;

            }
        }

        /// <summary>
        /// 单文件播放
        /// </summary>
        /// <param name="playSource"></param>
        public void PlaySingleFile(PlaySourceViewModel playSource)
        {
            // A single file has no black-box timeline, so that panel, the map and the channel
            // selector are all hidden before playback starts.
            MainWindow.Instance.VideoGrid.BlacBoxGrid.Visibility = Visibility.Collapsed;
            var source = new PlayDataSourceBase();
            source.SourceType = PlayFileTypeEnum.File;
            source.PlayModel = new PlayFileModel(playSource.Path);
            // The file's video format goes along with the source so the play wall knows how to
            // open it.
            source.FileType = playSource.VideoFormat;

            MapVisibility = Visibility.Collapsed;
            ChannelSelectGrid.Visibility = Visibility.Collapsed;
            CurrentPlaySource = playSource;
            PlayWallsGrid.Play(source);
        }

        private void FileTreeGrid_ItemDoubleClick(object sender, PlaySourceViewModel e)
        {
            // Only single-file entries play on double-click; device directories and disks are
            // started through the calendar day double-click instead.
            if (e == null)
            {
                return;
            }

            switch (e.SourceType)
            {
                case PlaySourceType.SingleFile:
                    break;
                default:
                    return;
            }

            PlaySingleFile(e);
        }

        private void FileTreeButton_Click(object sender, RoutedEventArgs e)
        {
            if (FileTreeVisibility != Visibility.Collapsed)
            {
                FileTreeVisibility = Visibility.Collapsed;

            }
            else
            {
                FileTreeVisibility = Visibility.Visible;

            }
        }

        #region 播放设备
        /// <summary>
        /// 播放设备
        /// </summary>
        /// <param name="playSource"></param>
        /// <param name="dateTime"></param>
        public void PlayDevice(PlaySourceViewModel playSource, DateTime dateTime)
        {
            // Loads the channels of one source for the date part of dateTime into the selector and
            // the timeline, and resets playback; actual playback waits for Play.
            if (playSource == null)
            {
                return;
            }

            DeviceDateInfo deviceDateInfo = null;
            List<ChannelInfo> channelInfos = null;
            switch (playSource.SourceType)
            {
                case PlaySourceType.DeviceDirectory:
                    {
                        // The date info is matched on the calendar date alone, and channels are
                        // sorted by number; when no date matches, a warning appears and nothing in
                        // the view changes.
                        var devicePlaySource = DeviceDirectoryPlaySource.CreatFromPath(playSource.Path);
                        deviceDateInfo =
                            devicePlaySource?.DateInfos?.FirstOrDefault(p => p.Date.Date == dateTime.Date);
                        channelInfos = deviceDateInfo?.ChannelInfos?.OrderBy(p => p.Channel).ToList();

                        if (channelInfos == null)
                        {
                            MessageWindow.Show("MainWindow_NoVideo_Warn", "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Warning);
                            return;
                        }
                        break;
                    }

                case PlaySourceType.Disk:
                    {
                        // The disk is opened only long enough to list that date's channels; Item2
                        // of the returned tuple is the handle, and it is stopped once the list is
                        // read. For disks, DatePath holds the disk path and there are no black-box
                        // files.
                        var diskPlayback = new DiskPlaybackCSharpAvkernel();
                        var handle = (diskPlayback as IDiskPlaybackCsharpAvkernel)!.OpenN9MDisk2(playSource.Path)
                            .Item2;

                        channelInfos = DiskPlaySource.GetChannelInfos(handle, dateTime.Date, playSource.Path)?.OrderBy(p => p.Channel).ToList();
                        deviceDateInfo = new DeviceDateInfo() { ChannelInfos = channelInfos, Date = dateTime.Date, DatePath = playSource.Path, BlackBoxFileInfos = null };
                        (diskPlayback as ICsharpAvkernel)!.Stop(handle);
                        break;
                    }

                case PlaySourceType.SingleFile:
                    {
                        return;
                    }
                default:
                    return;

            }
            ObservableCollection<ChannelInfoViewModel> channelInfoViewModels = null;
            // Every channel starts checked, shows its number as its display name, and gets an
            // empty video list when it has no video info.
            var items = channelInfos?.Select(p => new ChannelInfoViewModel()
            {
                IsCheck = true,
                Channel = p.Channel,
                DisplayName = p.Channel.ToString(),
                VideoInfos = new ObservableCollection<VideoInfoViewModel>(p.VideoInfos?.Select(q => new VideoInfoViewModel()
                {
                    Channel = p.Channel,
                    StartTime = q.StartTime,
                    EndTime = q.EndTime,
                    VideoPath = q.Path
                }) ?? Enumerable.Empty<VideoInfoViewModel>()),
            });
            if (items != null) channelInfoViewModels = new ObservableCollection<ChannelInfoViewModel>(items);
            // The selector is only refilled when at least one channel exists; otherwise it keeps
            // what it showed before.
            if (channelInfoViewModels is { Count: > 0 })
            {
                ChannelSelectGrid.PlaySourceType = playSource.SourceType;
                ChannelSelectGrid.DeviceDateInfo = deviceDateInfo;
                ChannelSelectGrid.ChannelInfos = channelInfoViewModels;
                ChannelSelectGrid.Visibility = Visibility.Visible;
                ChannelSelectGrid.PlaySourceName = playSource.DisplayName;
            }

            //停止未关闭
            PlayWallsGrid.Reset();
            // The map is cleared and the timeline's ACC, alarm and vehicle data emptied, so
            // nothing from the previous source stays on screen until the next BlackBoxComplete.
            mapControl.Dispose(false);
            CurrentPlaySource = playSource;
            BlacBoxGrid.SetAccInfos(null);
            BlacBoxGrid.SetAlarmInfos(null);
            BlacBoxGrid.SetVehicleInfos(null, null);
            // Runs even with a null channel list, in which case the timeline's channels become
            // null and it returns early.
            SetBlackBoxChannelInfo(channelInfoViewModels);
        }

        #endregion

        /// <summary>
        /// 文件树 日历控件，日期双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileTreeGrid_CalendarDayButtonDoubleClick(object sender, DateTime e)
        {
            // The main window's timeline is made visible again in case a single file hid it;
            // PlayDevice ignores a null current source.
            MainWindow.Instance.VideoGrid.BlacBoxGrid.Visibility = Visibility.Visible;
            var playSource = FileTreeGrid.CurrentPlaySource;
            PlayDevice(playSource, e);
        }

        /// <summary>
        /// 黑匣子数据获取完成
        /// </summary>
        /// <param name="state">状态</param>
        /// <param name="blackBox">黑匣子数据项</param>
        private void BlackBoxComplete(int state, BlackBox blackBox)
        {
            //处理数据显示在画面上
            System.Threading.Tasks.Task.Run(() =>
            {
                // The work runs on a thread-pool thread; the lock keeps one result's timeline data
                // and GPS track from mixing with another's.
                lock (m_blackBoxObj) //如果发生当数据重新获取时需要刷新页面控件 需加此锁
                {
                    BlacBoxGrid.SetAlarmInfos(blackBox.Data.AlarmItems);
                    BlacBoxGrid.SetVehicleInfos(blackBox.Data.VehicleItems, blackBox.Data.CanItems);
                    BlacBoxGrid.SetAccInfos(blackBox.Data.AccItems);
                    //LoadGPSLine 会移动地图焦点到轨迹上第一个点位，需要稍后加载
                    LoadGPSLines(blackBox.Data.GpsItems);
                }
            });
        }

        /// <summary>
        /// 加载轨迹
        /// </summary>
        /// <param name="gpsItems"></param>
        private void LoadGPSLines(List<GpsItem> gpsItems)
        {
            // With no GPS data the map is left as it is and m_gpsItems keeps its previous value.
            if (gpsItems == null || gpsItems.Count == 0)
            {
                return;
            }

            IEnumerable<PointLatLng> points = null;
            // Map type 2 takes raw WGS-84 coordinates; other types get them converted to GCJ-02.
            // The converter returns (longitude, latitude), hence Item2 as latitude. Items with
            // zero latitude are dropped, and the lazy query runs again for both FirstOrDefault and
            // AddLine.
            if (StaticContext.ApplicationContext.MapSettingInfo.MapType == 2)
            {
                points = gpsItems.Where(i => i.Latitude.Value != 0).Select(i => new PointLatLng(i.Latitude.Value, i.Longitude.Value));
            }
            else
            {
                points = gpsItems.Where(i => i.Latitude.Value != 0)
                    .Select(i => new { i, data = CoorConvertUtil.Wgs84ToGcj02(i.Longitude.Value, i.Latitude.Value) })

                    .Select(a => new PointLatLng(a.data.Item2, a.data.Item1));
            }

            // PointLatLng is a struct, so when every item was filtered out FirstOrDefault returns
            // an empty point; then nothing is drawn and m_gpsItems is not replaced.
            PointLatLng point = points.FirstOrDefault();
            if (!point.IsEmpty)
            {
                // The map centres on the first point of the track and puts the marker there with
                // angle 0.
                mapControl.UpdateCenterPosition(point);
                mapControl.AddMoveMark(point, 0);
            }
            else
            {
                return;
            }

            mapControl.AddLine(points);
            m_gpsItems = gpsItems;
        }
        /// <summary>
        /// 获取录像后。更新黑匣子面板在播放时间点上的数据
        /// </summary>
        /// <param name="channelInfos"></param>
        private void SetBlackBoxChannelInfo(IEnumerable<ChannelInfoViewModel> channelInfos)
        {
            // The checked channels set both the cursor, at their earliest start, and the zoom,
            // from their total span; a null start or end stops before the scale is touched.
            BlacBoxGrid.ChannelInfos = channelInfos?.ToList();
            //取得 最小开始时间 与 最大结束时间
            //设置播放时分秒 和标尺 缩放尺寸
            var startTime = BlacBoxGrid.ChannelInfos?.Where(p => p.IsCheck)
                ?.Select(p => p.VideoInfos?.Min(q => q.StartTime))
                ?.Min();
            if (startTime == null) return;
            BlacBoxGrid.SetTime(startTime.Value);
            var endTime = BlacBoxGrid.ChannelInfos?.Where(p => p.IsCheck)
                ?.Select(p => p.VideoInfos?.Max(q => q.EndTime))
                ?.Max();
            if (endTime == null) return;
            // scalorStandard is the seconds in a day. The loop keeps the last index whose visible
            // span 86400 / Scalor still covers the recordings, stopping at the first that is too
            // narrow. With Scalors 1, 2, 4, 12, 24 and a 7200 s span, index 3 is chosen (7200 is
            // not below 7200, but 3600 is). If even the first one is too narrow, index 0 stays.
            var seconds = (endTime.Value - startTime.Value).TotalSeconds;
            var scalorIndex = 0;
            var scalorStandard = 24 * 60 * 60;
            for (int i = 0; i < BlacBoxGrid.Scalors.Count; i++)
            {
                var item = BlacBoxGrid.Scalors[i];
                if (scalorStandard / item.Scalor < seconds)
                    break;
                scalorIndex = i;
            }
            BlacBoxGrid.ScalorIndex = scalorIndex;
            // The new scale is applied before scrolling so the scroll position is worked out at
            // the new zoom.
            BlacBoxGrid.ScalorChange();
            BlacBoxGrid.ScrollStartRegionToTime(startTime.Value);
        }


        /// <summary>
        /// 隐藏黑匣子面板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BlackBoxButton_Click(object sender, RoutedEventArgs e)
        {
            // Both this control's binding property and the timeline on the main window's VideoGrid
            // are toggled together.
            if (BlackBoxVisibility != Visibility.Collapsed)
            {
                BlackBoxVisibility = Visibility.Collapsed;
                //避免黑匣子值更新
                MainWindow.Instance.VideoGrid.BlacBoxGrid.Visibility = Visibility.Collapsed;
            }
            else
            {
                BlackBoxVisibility = Visibility.Visible;
                MainWindow.Instance.VideoGrid.BlacBoxGrid.Visibility = Visibility.Visible;

            }
        }

        /// <summary>
        /// 当前播放时间改变时 的回调动作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayWallsGrid_CurrentTimeChanged(object sender, DateTime e)
        {
            // The timeline only follows playback for disk and device-directory sources, the ones
            // that load it.
            if (PlayWallsGrid.PlayFileType == PlayFileTypeEnum.Disk || PlayWallsGrid.PlayFileType == PlayFileTypeEnum.Dialog)
            {
                BlacBoxGrid.SetTime(e);
                BlacBoxGrid.ScrollCenterToTime(e);
            }
            // The marker goes to the first GPS item whose GenerateTime, parsed with DateTime.Parse
            // on every tick, has exactly the current time of day; the date is ignored. A tick at
            // 08:15:30.5 matches no whole-second timestamp, so the marker stays put. The branches
            // differ only in the coordinate conversion, the same one LoadGPSLines uses.
            if (m_gpsItems != null)
            {
                if (StaticContext.ApplicationContext.MapSettingInfo.MapType == 2)
                {
                    var marks = m_gpsItems.Where(i => i.Latitude.Value != 0)
                        .Where(i => i.Longitude.Value != 0)
                        .Where(i => DateTime.Parse(i.GenerateTime).TimeOfDay.TotalSeconds == e.TimeOfDay.TotalSeconds)
                        .Select(i => new { Point = new PointLatLng(i.Latitude.Value, i.Longitude.Value), Angle = i.Angle }).ToList();
                    if (marks.Count > 0)
                    {
                        mapControl.AddMoveMark(marks[0].Point, marks[0].Angle);
                        mapControl.UpdateCenterPosition(marks[0].Point);
                    }
                }
                else
                {
                    var marks = m_gpsItems.Where(i => i.Latitude.Value != 0)
                        .Where(i => i.Longitude.Value != 0)
                        .Where(i => DateTime.Parse(i.GenerateTime).TimeOfDay.TotalSeconds == e.TimeOfDay.TotalSeconds)
                        .Select(i => new { i, data = CoorConvertUtil.Wgs84ToGcj02(i.Longitude.Value, i.Latitude.Value) })
                        .Select(a => new { Point = new PointLatLng(a.data.Item2, a.data.Item1), Angle = a.i.Angle }).ToList();
                    if (marks.Count > 0)
                    {
                        mapControl.AddMoveMark(marks[0].Point, marks[0].Angle);
                        mapControl.UpdateCenterPosition(marks[0].Point);
                    }
                }
            }
        }


        /// <summary>
        /// 拖动到指定时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BlacBoxGrid_OnSeekTime(object sender, TimeSpan e)
        {
            // The cast truncates to whole seconds: 1:02:03.9 becomes 3723.
            PlayWallsGrid.SeekTime((long)e.TotalSeconds);
        }

        public void Dispose()
        {
            // Gives the map a final Dispose(true); PlayDevice uses Dispose(false) to clear it
            // between sources.
            mapControl.Dispose(true);
        }
        #endregion
    }
}
