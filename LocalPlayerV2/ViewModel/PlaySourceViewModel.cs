/*
 * Describes one playback source: its path, whether it is a single file or a device directory, its
 * video format, a display name and the dates that have video. FileTreeViewModel fills in the first
 * four when it adds a source; it does not set VideoDays.
 */
using Sylevex.Frame.Interface.Enum;
using Sylevex.MVVM.Common;
using System;
using System.Collections.Generic;

namespace LocalPlayerV2.ViewModel
{
    /// <summary>
    /// 播放源信息
    /// </summary>
    public class PlaySourceViewModel : ViewModelBase
    {
        private string path;
        /// <summary>
        /// 路径
        /// </summary>
        public string Path
        {
            get { return path; }
            set { SetValue(ref path, value); }
        }

        /// <summary>
        /// 视频类型
        /// </summary>
        private Sylevex.Frame.Interface.Enum.PlaySourceType sourceType;

        /// <summary>
        /// 视频类型
        /// </summary>
        public Sylevex.Frame.Interface.Enum.PlaySourceType SourceType
        {
            // FileTreeViewModel pairs SingleFile with a file path and DeviceDirectory with a
            // folder path, so SourceType tells readers which kind of path Path holds.
            get { return sourceType; }
            set { SetValue(ref sourceType, value); }
        }

        /// <summary>
        /// 视频格式
        /// </summary>
        private Sylevex.Frame.Interface.Enum.FileTypeEnum videoFormat;

        /// <summary>
        /// 视频格式
        /// </summary>
        public Sylevex.Frame.Interface.Enum.FileTypeEnum VideoFormat
        {
           get { return videoFormat; }
            set { SetValue(ref videoFormat, value); }
        }

        /// <summary>
        /// 名称
        /// </summary>
        private string displayName;

         /// <summary>
        /// 名称
        /// </summary>
         public string DisplayName
        {
            get { return displayName; }
            set { SetValue(ref displayName, value); }
        }


        /// <summary>
        /// VideoDays stays null until it is assigned, so readers must allow for a missing list.
        /// </summary>
        private IList<DateTime> videoDays;
        /// <summary>
        /// 有视频的日期
        /// </summary>
        public IList<DateTime> VideoDays
        {
            get { return videoDays; }
            set { SetValue(ref videoDays, value); }
        }
    }
}
