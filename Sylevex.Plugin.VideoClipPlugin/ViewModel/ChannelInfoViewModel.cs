/*
 * A bindable row for one channel: its number, display text, check state, check command, and the
 * videos recorded on it.
 */
using Sylevex.MVVM.Common;
using Sylevex.Plugin.Contract;
using System.Collections.Generic;

namespace Sylevex.Plugin.VideoClipPlugin.ViewModel
{
    public class ChannelInfoViewModel : ViewModelBase
    {
        private int channel;
        private string displayName;
        private bool isCheck;
        private IEnumerable<VideoInfo> videoInfos;

        public int Channel
        {
            get => channel;
            set => SetValue(ref channel, value);
        }

        public string DisplayName
        {
            get => displayName;
            set => SetValue(ref displayName, value);
        }

        public bool IsCheck
        {
            get => isCheck;
            set => SetValue(ref isCheck, value);
        }

        /// <summary>
        /// Assigned from outside; this class never sets or runs it.
        /// </summary>
        public System.Windows.Input.ICommand CheckCommand { get; set; }

        public IEnumerable<VideoInfo> VideoInfos
        {
            get => videoInfos;
            set => SetValue(ref videoInfos, value);
        }

        /// <summary>
        /// Controls that show the object as text display DisplayName.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
