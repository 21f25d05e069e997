/*
 * Holds the display state of one clip task row: its name, progress, target and source type, time
 * range, status and save path, plus the commands that the row's buttons run. Each mutable property
 * stores its value through SetValue with its own name. ClipTaskWindowViewModel creates these rows
 * from the task queue, wires the three commands to its handlers, and after that only refreshes
 * Progress and Status.
 */
using System;
using Sylevex.MVVM.Common;
using Sylevex.Plugin.Contract;
using System.Windows.Input;

namespace Sylevex.Plugin.VideoClipPlugin.ViewModel
{
    public class ClipTaskViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields for the properties below; each is written only through SetValue in its
        /// setter.
        /// </summary>
        private string taskName;
        private double progress;
        private ClipTargetType fileType;
        private ClipSourceType sourceType;
        private DateTime startTime;
        private DateTime endTime;
        private ClipTaskStatus status;
        private string filePath;

        /// <summary>
        /// 唯一标识
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 剪辑任务名称
        /// </summary>
        public string TaskName
        {
            get { return taskName; }
            set
            {
                // Set once, when the row is created, from the task's video source display name.
                SetValue(ref taskName, value, nameof(TaskName));
            }
        }

        /// <summary>
        /// 剪辑进度
        /// </summary>
        public double Progress
        {
            get { return progress; }
            set
            {
                // Kept within 0 to 100 by the window view model, which clamps the percentage
                // before assigning it here.
                SetValue(ref progress, value, nameof(Progress));
            }
        }

        /// <summary>
        /// 生成的剪辑文件类型
        /// </summary>
        public ClipTargetType FileType
        {
            get { return fileType; }
            set
            {
                SetValue(ref fileType, value, nameof(FileType));
            }
        }

        /// <summary>
        /// 剪辑源类型
        /// </summary>
        public ClipSourceType SourceType
        {
            get { return sourceType; }
            set
            {
                SetValue(ref sourceType, value, nameof(SourceType));
            }
        }

        /// <summary>
        /// 剪辑开始时间
        /// </summary>
        public DateTime StartTime
        {
            get { return startTime; }
            set
            {
                SetValue(ref startTime, value, nameof(StartTime));
            }
        }

        /// <summary>
        /// 剪辑结束时间
        /// </summary>
        public DateTime EndTime
        {
            get { return endTime; }
            set
            {
                SetValue(ref endTime, value, nameof(EndTime));
            }
        }

        /// <summary>
        /// 当前状态
        /// </summary>
        public ClipTaskStatus Status
        {
            get { return status; }
            set
            {
                // The task list's live filtering watches this property, so a status change can
                // move the row between tabs without a manual refresh.
                SetValue(ref status, value, nameof(Status));
            }
        }

        /// <summary>
        /// Filled from the task's save directory. OpenLocation opens the parent folder of this
        /// path, and Play derives the file to play from it according to SourceType.
        /// </summary>
        public string FilePath {
            get { return filePath; }
            set
            {
                SetValue(ref filePath, value, nameof(FilePath));
            }
        }

        /// <summary>
        /// 播放命令
        /// </summary>
        public ICommand PlayCommand { get; set; }

        /// <summary>
        /// 取消命令
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// 打开文件位置命令
        /// </summary>
        public ICommand OpenLocationCommand { get; set; }
    }
}
