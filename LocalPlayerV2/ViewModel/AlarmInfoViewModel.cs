/*
 * Holds one alarm record: its name, start and end times, a description, a display string for the
 * time range and an integer type. Each value is stored through the SetValue helper inherited from
 * ViewModelBase.
 */
using Sylevex.MVVM.Common;
using System;

namespace LocalPlayerV2.ViewModel
{
    /// <summary>
    /// 报警信息
    /// </summary>
    public class AlarmInfoViewModel : ViewModelBase
    {
        private string alarmName;
        /// <summary>
        /// 报警名称
        /// </summary>
        public string AlarmName
        {
            get { return alarmName; }
            set { SetValue(ref alarmName, value); }
        }

        private DateTime startTime;
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartTime
        {
            get { return startTime; }
            set { SetValue(ref startTime, value); }
        }

        private DateTime endTime;
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndTime
        {
            get { return endTime; }
            set { SetValue(ref endTime, value); }
        }

        private string description;
        /// <summary>
        /// 描述
        /// </summary>
        public string Description
        {
            get { return description; }
            set { SetValue(ref description, value); }
        }

        /// <summary>
        /// TimeRange is stored on its own and is not derived from StartTime or EndTime here, so
        /// whoever sets the times must also set this text.
        /// </summary>
        private string timeRange;
        /// <summary>
        /// 时间范围
        /// </summary>
        public string TimeRange
        {
            get { return timeRange; }
            set { SetValue(ref timeRange, value); }
        }

        /// <summary>
        /// An integer code; this class defines no meaning for its values.
        /// </summary>
        private int alarmType;
        /// <summary>
        /// 报警类型
        /// </summary>
        public int AlarmType
        {
            get { return alarmType; }
            set { SetValue(ref alarmType, value); }
        }

    }
}
