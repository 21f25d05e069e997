/*
 * Pairs one channel number with the VideoInfo records found for it. GetChannelInfos builds one of
 * these per distinct channel.
 */
using System.Collections.Generic;

namespace LocalPlayerV2.Models
{
    /// <summary>
    /// 文件路径下这天文件的所有通道信息
    /// </summary>
    public class ChannelInfo
    {
        /// <summary>
        /// 通道号
        /// </summary>
        public int Channel { get; set; }

        public IEnumerable<VideoInfo> VideoInfos { get; set; }
    }
}
