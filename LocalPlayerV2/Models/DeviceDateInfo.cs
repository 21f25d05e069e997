using System;
using System.Collections.Generic;

namespace LocalPlayerV2.Models
{
    /// <summary>
    /// 单套设备下的指定日期的文件信息
    /// </summary>
    public class DeviceDateInfo
    {
        /// <summary>
        /// 日期录像文件夹
        /// </summary>
        public string DatePath { get; set; }

        /// <summary>
        /// 录像文件的日期，yyyy-MM-dd
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// 录像文件中存在的所有通道信息,已经按照，通道从小到大排列
        /// </summary>
        public IEnumerable<ChannelInfo> ChannelInfos { get; set; }

        /// <summary>
        /// 日志文件夹下的文件全路径，
        /// 不包括子目录下的
        /// </summary>
        public IEnumerable<BlackBoxFileInfo> BlackBoxFileInfos { get; set; }
    }
}
