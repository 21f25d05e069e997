/*
 * Answers clip-related queries by reading state from the main window's VideoGrid: the current play
 * source, the play position, the blackbox time, the channel selection and the file tree.
 * GetClipSetting builds a default 300-second clip window around the current moment and clamps it
 * to what the source can supply. GetCurrentClipSource and GetFileTreePlaySource convert play
 * sources into ClipSource objects through PlaySourceTypeToClipSourcType. Play adds a path to the
 * file tree, selects it, and starts playback. Every method depends on StaticContext.MainWindow
 * holding a MainWindow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sylevex.Plugin.Contract;
using LocalPlayerV2.View;
using LocalPlayerV2.ViewModel;
using Sylevex.Frame.Interface.Enum;
using Sylevex.Frame.Interface;

namespace LocalPlayerV2.Service
{
    /// <summary>
    /// 录像剪辑服务
    /// </summary>
    public class ClipSourceService : IClipSourceService
    {
        /// <summary>
        /// The as cast yields null when StaticContext.MainWindow is not a MainWindow. The other
        /// methods use the result without checking.
        /// </summary>
        public MainWindow GetMainWindow()
        {
            return StaticContext.MainWindow as MainWindow;
        }

        public ClipSetting GetClipSetting()
        {
            // There are two distinct empty outcomes. With no main window, the setting comes back
            // with only TargetType set. With no current play source, the method returns null.
            var clipSetting = new ClipSetting();
            clipSetting.TargetType = ClipTargetType.Standard;
            var mainWindow = StaticContext.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                var source = mainWindow.VideoGrid.CurrentPlaySource;
                if (source == null)
                {
                    return null;
                }
                clipSetting.VideoSourceDisplayName = source.DisplayName;
                clipSetting.VideoSourcePath = source.Path;
                clipSetting.SaveDirectory = StaticContext.ApplicationContext.CommonSettingInfo.ClipPath;
                // The format is mapped by enum name, ignoring case. Enum.Parse throws if
                // ClipVideoFormat has no member with that name.
                clipSetting.VideoFormat = (ClipVideoFormat)Enum.Parse(typeof(ClipVideoFormat), source.VideoFormat.ToString(), true);
                if (source.SourceType == PlaySourceType.SingleFile)
                {
                    clipSetting.SourceType = ClipSourceType.File;
                    clipSetting.Channels = null;
                    var playControlGrid = mainWindow.VideoGrid.PlayWallsGrid.PlayControlGrid;
                    // This builds a 300-second window centred on the play position and clamped to
                    // the file. At 100 s of 1000 s the start becomes 0 and the end 300. At 900 s
                    // of 1000 s the end is capped at 1000 and the start moves back to 700. At 100
                    // s of 200 s the window becomes 0–200, because the start is already 0.
                    var second = playControlGrid.CurrentSecond - 150;
                    if (second < 0)
                    {
                        second = 0;
                    }
                    var toSecond = second + 300;
                    if (toSecond > playControlGrid.TotalSecond)
                    {
                        toSecond = playControlGrid.TotalSecond;
                        if (second > 0)
                        {
                            second = toSecond - 300;
                            if (second < 0)
                            {
                                second = 0;
                            }
                        }
                    }
                    // The second offsets are added to today's midnight, so only the time of day in
                    // StartTime and EndTime reflects the position in the file.
                    var date = DateTime.Now.Date;
                    clipSetting.StartTime = date.AddSeconds(second);
                    clipSetting.EndTime = date.AddSeconds(toSecond);
                }
                else
                {
                    // This repeats the mapping in PlaySourceTypeToClipSourcType.
                    if (source.SourceType == PlaySourceType.Disk)
                    {
                        clipSetting.SourceType = ClipSourceType.Disk;
                    }
                    else if (source.SourceType == PlaySourceType.DeviceDirectory)
                    {
                        clipSetting.SourceType = ClipSourceType.Dialog;
                    }
                    else
                    {
                        clipSetting.SourceType = ClipSourceType.Unknow;
                    }
                    var blackBoxGrid = mainWindow.VideoGrid.BlacBoxGrid;
                    var channelSelectGrid = mainWindow.VideoGrid.ChannelSelectGrid;
                    // All channels are copied, checked or not, with their IsCheck flags.
                    // VideoInfos is a lazy projection that is not turned into a list, so it reads
                    // the grid's list each time it is enumerated. A null list stays null.
                    clipSetting.Channels = channelSelectGrid.ChannelInfos.Select(p => new ChannelInfo()
                    {
                        Channel = p.Channel,
                        DisplayName = p.DisplayName,
                        IsCheck = p.IsCheck,
                        VideoInfos = p.VideoInfos?.Select(q => new VideoInfo()
                        {
                            Channel = q.Channel,
                            EndTime = q.EndTime,
                            StartTime = q.StartTime,
                            VideoPath = q.VideoPath
                        })
                    }).ToArray();
                    // This centres a 300-second window on the blackbox time. For example, 10:00:00
                    // gives 09:57:30–10:02:30.
                    var blackBoxTime = blackBoxGrid.DateTimeValue.Subtract(new TimeSpan(0, 0, 150));
                    var cameraTime = blackBoxTime.Add(new TimeSpan(0, 0, 300));
                    // When no channel is checked, the window is left unclamped.
                    var checkDatas = channelSelectGrid.ChannelInfos?.Where(p => p.IsCheck).ToList();
                    if (checkDatas != null && checkDatas.Count > 0)
                    {
                        //计算相交区间
                        var fileMinStartTime = checkDatas.Select(p => p.VideoInfos?.Min(q => q.StartTime)).Min();
                        var fileMaxEndTime = checkDatas.Select(eq => eq.VideoInfos?.Max(q => q.EndTime)).Max();
                        // If the earliest start is 09:59:00, the window moves to
                        // 09:59:00–10:04:00.
                        if (fileMinStartTime.HasValue && blackBoxTime < fileMinStartTime)
                        {
                            blackBoxTime = fileMinStartTime.Value;
                            cameraTime = blackBoxTime.Add(new TimeSpan(0, 0, 300));
                        }
                        // Continuing the example, a latest end of 10:03:00 caps the end there. The
                        // start is then pulled back to 09:58:00 and raised to 09:59:00 again.
                        // Because the inner check is strict, a start already pinned to the
                        // earliest start stays put.
                        if (fileMaxEndTime.HasValue && cameraTime > fileMaxEndTime)
                        {
                            cameraTime = fileMaxEndTime.Value;
                            //如果调整黑匣子时间小于资源开始时间，需要以摄像头的时间为准来调整黑匣子时间
                            if (fileMinStartTime.HasValue && blackBoxTime > fileMinStartTime)
                            {
                                blackBoxTime = cameraTime.Subtract(new TimeSpan(0, 0, 300));
                                if (blackBoxTime < fileMinStartTime.Value)
                                {
                                    blackBoxTime = fileMinStartTime.Value;
                                }
                            }
                        }
                    }
                    clipSetting.StartTime = blackBoxTime;
                    clipSetting.EndTime = cameraTime;
                }
            }
            return clipSetting;
        }

        /// <summary>
        /// Returns null when nothing is playing. Otherwise it returns the current source's name and
        /// path, plus its mapped type.
        /// </summary>
        public ClipSource GetCurrentClipSource()
        {
            var currentSource = this.GetMainWindow().VideoGrid.CurrentPlaySource;
            if (currentSource == null)
            {
                return null;
            }
            return new ClipSource()
            {
                DisplayName = currentSource.DisplayName,
                SourcePath = currentSource.Path,
                SourceType = PlaySourceTypeToClipSourcType(currentSource.SourceType)
            };
        }

        /// <summary>
        /// 获取默认的剪辑文件保存目录
        /// </summary>
        /// <returns></returns>
        public string GetDefaultClipSavePath()
        {
            return StaticContext.ApplicationContext.CommonSettingInfo.ClipPath;
        }

        /// <summary>
        /// 获取文件树的数据源
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ClipSource> GetFileTreePlaySource()
        {
            // File sources come first, then disk sources. Either list may be null, and a null list
            // is simply skipped.
            var fileTreeGrid = this.GetMainWindow().VideoGrid.FileTreeGrid;
            var DatasList = new List<ClipSource>();
            if (fileTreeGrid.FilePlaySources != null)
            {
                foreach (var item in fileTreeGrid.FilePlaySources)
                {
                    ClipSource data = new ClipSource();
                    data.DisplayName = item.DisplayName;
                    data.SourcePath = item.Path;
                    data.SourceType = PlaySourceTypeToClipSourcType(item.SourceType);
                    DatasList.Add(
                        data
                        );
                }
            }
            if (fileTreeGrid.DiskPlaySources != null)
            {
                foreach (var item in fileTreeGrid.DiskPlaySources)
                {
                    ClipSource data = new ClipSource();
                    data.DisplayName = item.DisplayName;
                    data.SourcePath = item.Path;
                    data.SourceType = PlaySourceTypeToClipSourcType(item.SourceType);
                    DatasList.Add(
                        data
                        );
                }
            }
            return DatasList;
        }

        /// <summary>
        /// PlaySourceType类型和ClipSourceType转换
        /// </summary>
        /// <param name="playSourceType"></param>
        /// <returns></returns>
        public ClipSourceType PlaySourceTypeToClipSourcType(PlaySourceType playSourceType)
        {
            // A device directory maps to Dialog. Any type without a case maps to Unknow.
            switch (playSourceType)
            {
                case PlaySourceType.DeviceDirectory:
                    return ClipSourceType.Dialog;
                case PlaySourceType.Disk:
                    return ClipSourceType.Disk;
                case PlaySourceType.SingleFile:
                    return ClipSourceType.File;
                default:
                    return ClipSourceType.Unknow;
            }
        }

        /// <summary>
        /// 外部通知录像文件配置的方法
        /// </summary>
        /// <param name="clipSetting"></param>
        /// <param name="propertyName"></param>
        public void NotifyClipSetting(ClipSetting clipSetting, string propertyName)
        {

        }

        /// <summary>
        /// 添加到播放源并播放
        /// </summary>
        /// <param name="clipSource"></param>
        public void Play(string clipSource)
        {
            // Either a file or a folder is accepted. If neither exists, a warning is shown using
            // resource keys and the file tree is left untouched.
            if(!(File.Exists(clipSource) || Directory.Exists(clipSource)))
            {
                MessageWindow.Show("MainWindow_DataNotExist_Warn", "MainWindow_Remind", MessageWindowButton.OK, MessageWindowIcon.Warning, false);
                return;
            }

            var mainWindow = this.GetMainWindow();
            var fileTreeGrid = mainWindow.VideoGrid.FileTreeGrid;
            var localPlayerMainView = mainWindow.VideoGrid;
            // The source is added first so that SetCurrentPlaySource can find it. When that call
            // returns false, nothing is played.
            fileTreeGrid.AddPlaySource(new List<string>() { clipSource });
            if (fileTreeGrid.SetCurrentPlaySource(clipSource))
            {
                // The lookup covers only FilePlaySources and uses an exact == string match, so a
                // path spelled differently is not found and nothing plays.
                var playSource = fileTreeGrid.FilePlaySources.FirstOrDefault(p => p.Path == clipSource);
                if (playSource == null)
                {
                    return;
                }
                switch (playSource.SourceType)
                {
                    case PlaySourceType.SingleFile:
                        localPlayerMainView.PlaySingleFile(playSource);
                        break;
                    case PlaySourceType.DeviceDirectory:
                        // A device directory plays its first entry in VideoDates, and an empty
                        // list plays nothing. Other types, such as Disk, are selected but not
                        // started here.
                        if (fileTreeGrid.VideoDates == null || fileTreeGrid.VideoDates.Count == 0)
                        {
                            return;
                        }
                        localPlayerMainView.PlayDevice(playSource, fileTreeGrid.VideoDates.First());
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
