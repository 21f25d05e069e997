/*
 * Plain data holder for a channel's time span, channel index and stream-type code, without any
 * file path or name. Start and end times are plain strings, and no property validates or converts
 * what is assigned.
 */
namespace LocalPlayerV2.Models
{
    public class ChannelInfoEntity
    {
        private string _startTime;

        /// <summary>
        /// 文件开始时间
        /// </summary>
        public string StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        private string _endTime;

        /// <summary>
        /// 文件结束时间
        /// </summary>
        public string EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }

        private int _chnannelIndex;

        /// <summary>
        /// 通道从0开始
        /// </summary>
        public int ChnannelIndex
        {
            get { return _chnannelIndex; }
            set { _chnannelIndex = value; }
        }

        /// <summary>
        /// Any integer is accepted. Nothing here limits the value to the codes listed in the
        /// comment.
        /// </summary>
        private int _streamType;

        /// <summary>
        /// 流媒体类型，99 视频和音频 20 视频
        /// </summary>
        public int StreamType
        {
            get { return _streamType; }
            set { _streamType = value; }
        }
    }
}
