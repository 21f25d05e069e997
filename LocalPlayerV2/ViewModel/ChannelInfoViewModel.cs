/*
 * Represents one video channel: its number, display name, check state and the video entries that
 * belong to it.
 */
using Sylevex.MVVM.Common;
using System.Collections.Generic;

namespace LocalPlayerV2.ViewModel
{
    /// <summary>
    /// 当前通道信息
    /// </summary>
    public class ChannelInfoViewModel : ViewModelBase
    {
        private int channel;
        /// <summary>
        /// 视频通道
        /// </summary>
        public int Channel
        {
            get { return channel; }
            set { SetValue(ref channel, value); }
        }

        private string displayName;
        /// <summary>
        /// 显示名称
        /// </summary>
        public string DisplayName
        {
            get { return displayName; }
            set { SetValue(ref displayName, value); }
        }

        /// <summary>
        /// 是否选中
        /// </summary>
        private bool isCheck;

        public bool IsCheck
        {
            get { return isCheck; }
            set { SetValue(ref isCheck, value); }
        }

        /// <summary>
        /// 视频信息集合
        /// </summary>
        private IEnumerable<VideoInfoViewModel> videoInfos;

        /// <summary>
        /// The sequence is replaced as a whole through SetValue; nothing in this class watches for
        /// items added inside it.
        /// </summary>
        public IEnumerable<VideoInfoViewModel> VideoInfos
        {
            get { return videoInfos; }
            set { SetValue(ref videoInfos, value); }
        }

        /// <summary>
        /// Returning DisplayName lets controls that show this object without a template display the
        /// channel's name.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
