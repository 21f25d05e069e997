/*
 * Backs the clip settings window: it lists play sources from the host service, reads a chosen
 * source into checkable channels and a time range, checks the user's choices and turns them into a
 * queued clip task. Choosing a source through ClipSource rereads it, while SetClipSetting restores
 * a saved setting without rereading. Create builds the setting and the kernel's file list, queues
 * a task that clips and can convert to MP4, and closes the window.
 */
using Newtonsoft.Json;
using Sylevex.AvkernelCsharp;
using Sylevex.MVVM.Common;
using Sylevex.Plugin.Contract;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Sylevex.Plugin.VideoClipPlugin.ViewModel
{
    /// <summary>
    /// 剪辑设置窗口
    /// </summary>
    public class ClipSettingWindowViewModel : ViewModelBase
    {
        private ClipSource clipSource;
        private DateTime startTime;
        private DateTime endTime;
        private string saveDirectory;
        private ClipTargetType targetType;
        private bool isAllChecked;
        private string errorKey;
        /// <summary>
        /// Comes only from a restored setting and is passed on unchanged to new ones.
        /// </summary>
        private ClipVideoFormat videoFormat;

        /// <summary>
        /// Optional: with none set there are no sources and no default save path.
        /// </summary>
        public IClipSourceService ClipSourceService { get; set; }

        /// <summary>
        /// 创建任务后关闭窗口
        /// </summary>
        public Action CloseAction { get; set; }

        public ObservableCollection<ClipSource> ClipSources { get; } = new ObservableCollection<ClipSource>();

        public ObservableCollection<ChannelInfoViewModel> Channels { get; } = new ObservableCollection<ChannelInfoViewModel>();

        public IEnumerable<ClipTargetType> TargetTypes { get; } = (ClipTargetType[])Enum.GetValues(typeof(ClipTargetType));

        public ClipSource ClipSource
        {
            get => clipSource;
            set
            {
                SetValue(ref clipSource, value);
                // Null just clears the selection; any other source replaces the channels and, if
                // it has recordings, the time range.
                if (value != null)
                {
                    ReadSource(value);
                }
            }
        }

        public DateTime StartTime
        {
            get => startTime;
            set => SetValue(ref startTime, value);
        }

        public DateTime EndTime
        {
            get => endTime;
            set => SetValue(ref endTime, value);
        }

        public string SaveDirectory
        {
            get => saveDirectory;
            set => SetValue(ref saveDirectory, value);
        }

        public ClipTargetType TargetType
        {
            get => targetType;
            set => SetValue(ref targetType, value);
        }

        /// <summary>
        /// 全选
        /// </summary>
        public bool IsAllChecked
        {
            get => isAllChecked;
            set
            {
                SetValue(ref isAllChecked, value);
                // Applies to every channel; SetChannels writes the field directly so loading
                // channels does not overwrite their checks.
                foreach (var channel in Channels)
                {
                    channel.IsCheck = value;
                }
            }
        }

        /// <summary>
        /// 输入错误的语言资源键
        /// </summary>
        public string ErrorKey
        {
            get => errorKey;
            set => SetValue(ref errorKey, value);
        }

        public ICommand CreateCommand { get; }

        public ClipSettingWindowViewModel()
        {
            CreateCommand = new BaseCommand(Create);
        }

        public void SetClipSetting(ClipSetting clipSetting)
        {
            ClipSources.Clear();
            foreach (var source in ClipSourceService?.GetFileTreePlaySource() ?? new ClipSource[0])
            {
                ClipSources.Add(source);
            }
            SaveDirectory = clipSetting?.SaveDirectory ?? ClipSourceService?.GetDefaultClipSavePath();
            if (clipSetting == null)
            {
                var current = ClipSourceService?.GetCurrentClipSource();
                // With no saved setting the current player source is chosen, as the listed entry
                // with the same path when there is one, else as given, else the first listed
                // source.
                ClipSource = ClipSources.FirstOrDefault(p => p.SourcePath == current?.SourcePath) ?? current ?? ClipSources.FirstOrDefault();
                return;
            }
            // The field is set directly so ReadSource does not run and replace the saved channels
            // and times; a source not in the list is rebuilt from the saved values, and the
            // ClipSource notice comes last.
            clipSource = ClipSources.FirstOrDefault(p => p.SourcePath == clipSetting.VideoSourcePath)
                ?? new ClipSource { SourcePath = clipSetting.VideoSourcePath, DisplayName = clipSetting.VideoSourceDisplayName, SourceType = clipSetting.SourceType };
            clipSource.SourceType = clipSetting.SourceType;
            videoFormat = clipSetting.VideoFormat;
            SetChannels(clipSetting.Channels ?? new ChannelInfo[0]);
            StartTime = clipSetting.StartTime;
            EndTime = clipSetting.EndTime;
            TargetType = clipSetting.TargetType;
            SetValue(ref clipSource, clipSource, nameof(ClipSource));
        }

        /// <summary>
        /// 读取播放源的通道与时间：单个文件，或每个日期目录的 record（没有录像时 record-sub）
        /// </summary>
        private void ReadSource(ClipSource source)
        {
            var videoInfos = new List<VideoInfo>();
            if (File.Exists(source.SourcePath))
            {
                videoInfos.Add(PathResolver.GetVideoInfoFromFilePath(source.SourcePath));
            }
            else if (Directory.Exists(source.SourcePath))
            {
                // Only subfolders named yyyy-MM-dd are read as days; other folders are skipped.
                foreach (var dateDir in Directory.GetDirectories(source.SourcePath).Where(p => DateTime.TryParseExact(Path.GetFileName(p), "yyyy-MM-dd", null, DateTimeStyles.None, out _)))
                {
                    var dayInfos = ReadRecordFolder(Path.Combine(dateDir, "record"));
                    // A day's record-sub folder is used only when its record folder gives no
                    // recordings.
                    videoInfos.AddRange(dayInfos.Count > 0 ? dayInfos : ReadRecordFolder(Path.Combine(dateDir, "record-sub")));
                }
            }
            // Files the resolver cannot read give null and are dropped.
            videoInfos.RemoveAll(p => p == null);
            SetChannels(videoInfos.GroupBy(p => p.Channel).OrderBy(p => p.Key).Select(p => new ChannelInfo
            {
                Channel = p.Key,
                DisplayName = p.Key.ToString(),
                IsCheck = true,
                VideoInfos = p.ToList()
            }));
            if (videoInfos.Count > 0)
            {
                // The range runs from the earliest start to the latest end, gaps included: files
                // 08:00-09:00 and 10:00-11:00 give 08:00 to 11:00. With no recordings the old
                // times stay.
                StartTime = videoInfos.Min(p => p.StartTime);
                EndTime = videoInfos.Max(p => p.EndTime);
            }
        }

        private static List<VideoInfo> ReadRecordFolder(string recordPath)
        {
            return Directory.Exists(recordPath) ? Directory.GetFiles(recordPath).Select(PathResolver.GetVideoInfoFromFilePath).Where(p => p != null).ToList() : new List<VideoInfo>();
        }

        private void SetChannels(IEnumerable<ChannelInfo> channels)
        {
            Channels.Clear();
            foreach (var channel in channels)
            {
                Channels.Add(new ChannelInfoViewModel
                {
                    Channel = channel.Channel,
                    DisplayName = channel.DisplayName,
                    IsCheck = channel.IsCheck,
                    VideoInfos = channel.VideoInfos
                });
            }
            // The all box shows checked only if there is at least one channel and all are checked.
            SetValue(ref isAllChecked, Channels.Count > 0 && Channels.All(p => p.IsCheck), nameof(IsAllChecked));
        }

        private void Create(object obj)
        {
            var source = ClipSource;
            // A file source needs no channel. The first failing check sets the error in this
            // order: no source, end not after start (equal times fail), no channel, no save
            // directory.
            bool isFile = source?.SourceType == ClipSourceType.File;
            var channels = Channels.Where(p => p.IsCheck).ToList();
            if (source == null)
            {
                ErrorKey = "ClipSetting_NoSource";
            }
            else if (EndTime <= StartTime)
            {
                ErrorKey = "ClipSetting_TimeError";
            }
            else if (!isFile && channels.Count == 0)
            {
                ErrorKey = "ClipSetting_NoChannel";
            }
            else if (string.IsNullOrWhiteSpace(SaveDirectory))
            {
                ErrorKey = "ClipSetting_NoSaveDirectory";
            }
            else
            {
                ErrorKey = null;
            }
            if (ErrorKey != null)
            {
                return;
            }

            // Named from the source name without extension and the start time: cam.264 gives cam_
            // followed by the 14-digit start time.
            var clipFolder = Path.Combine(SaveDirectory, $"{Path.GetFileNameWithoutExtension(source.DisplayName ?? source.SourcePath)}_{StartTime:yyyyMMddHHmmss}");
            var setting = new ClipSetting
            {
                VideoSourcePath = source.SourcePath,
                VideoSourceDisplayName = source.DisplayName,
                Channels = channels.Select(p => new ChannelInfo { Channel = p.Channel, DisplayName = p.DisplayName, IsCheck = true, VideoInfos = p.VideoInfos }).ToArray(),
                SaveDirectory = isFile ? Path.Combine(clipFolder, TargetType == ClipTargetType.MP4 ? Path.ChangeExtension(Path.GetFileName(source.SourcePath), ".mp4") : Path.GetFileName(source.SourcePath))
                    : source.SourceType == ClipSourceType.Disk ? Path.Combine(clipFolder, $"{StartTime:yyyy-MM-dd}") : clipFolder,
                StartTime = StartTime,
                EndTime = EndTime,
                TargetType = TargetType,
                SourceType = source.SourceType,
                VideoFormat = videoFormat
            };
            // A file source sends its own path; other sources send every recording of the checked
            // channels.
            var fileJson = JsonConvert.SerializeObject(new VideoInfoJson
            {
                ChannelInfos = isFile ? new[] { new ChannelInfoJson { FileName = source.SourcePath } }
                    : channels.SelectMany(p => p.VideoInfos ?? new VideoInfo[0]).Select(p => new ChannelInfoJson { Channel = p.Channel, FileName = p.VideoPath }).ToArray()
            });
            // Clips go to the clip folder for a file and to a record subfolder of SaveDirectory
            // otherwise.
            var targetDirectory = isFile ? clipFolder : Path.Combine(setting.SaveDirectory, "record");

            // Created unstarted; a token cancelled before it starts keeps the delegate from
            // running.
            var clipTask = new ClipTask { ClipSetting = setting, Cancellation = new CancellationTokenSource(), ClipTaskStatus = ClipTaskStatus.Waiting, IsConvertToMP4 = TargetType == ClipTargetType.MP4 };
            clipTask.Task = new Task<bool>(() =>
            {
                bool result = false;
                try
                {
                    result = AvkernelInterport.ClipFiles(fileJson, setting.StartTime, setting.EndTime, targetDirectory,
                        json => clipTask.Progress = JsonConvert.DeserializeObject<ClipProgress>(json), clipTask.Cancellation.Token);
                    // Conversion runs only after a successful clip, and its result sets both the
                    // task result and HasConvertToMP4.
                    if (result && clipTask.IsConvertToMP4)
                    {
                        // 转换MP4作为最后一步
                        result = clipTask.HasConvertToMP4 = AvkernelInterport.ConvertToMP4(targetDirectory, clipTask.Cancellation.Token);
                        // Puts progress one past the file count, as 4 of 3, once conversion
                        // returns.
                        clipTask.Progress.CurrentFile = clipTask.Progress.TotalFile + 1;
                    }
                }
                catch (Exception ex)
                {
                    // An exception is logged and leaves the result false, so the task ends as Fail
                    // instead of faulting.
                    Sylevex.Frame.Interface.LogHelper.ErrorLog(ex);
                }
                clipTask.ClipTaskStatus = result ? ClipTaskStatus.Finish : ClipTaskStatus.Fail;
                return result;
            }, clipTask.Cancellation.Token);

            ClipTaskManager.TaskQueue.Enqueue(clipTask);
            ClipTaskManager.Start();
            // Runs only when a task was queued; a failed check returns earlier with ErrorKey set
            // and the window stays open.
            CloseAction?.Invoke();
        }
    }
}
