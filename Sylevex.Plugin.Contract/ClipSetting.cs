using System;

namespace Sylevex.Plugin.Contract
{
    /// <summary>
    /// A mutable settings holder made only of auto-properties, so every value is stored exactly as
    /// given, with no range or order checks.
    /// </summary>
    public class ClipSetting
    {
        /// <summary>
        /// 视频源路径
        /// </summary>
        public string VideoSourcePath
        {
            get;
            set;
        }

        /// <summary>
        /// 视频源显示名称
        /// </summary>
        public string VideoSourceDisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// 通道
        /// </summary>
        public ChannelInfo[] Channels
        {
            // Holds the array reference itself, so element changes are seen by every holder of
            // this setting.
            get;
            set;
        }

        /// <summary>
        /// 保存目录
        /// </summary>
        public string SaveDirectory
        {
            get;
            set;
        }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime
        {
            // Unset, StartTime and EndTime both hold DateTime.MinValue, and nothing here requires
            // StartTime to come before EndTime.
            get;
            set;
        }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime
        {
            get;
            set;
        }

        /// <summary>
        /// 目标类型
        /// </summary>
        public ClipTargetType TargetType
        {
            get;
            set;
        }

        /// <summary>
        /// 视频来源类型
        /// </summary>
        public ClipSourceType SourceType
        {
            get;
            set;
        }

        /// <summary>
        /// 视频格式
        /// </summary>
        public ClipVideoFormat VideoFormat
        {
            get;
            set;
        }
    }
}
