/*
 * Describes one alarm type with a key, a name, a count, count text and an integer type code.
 * AlarmKey is a plain auto-property, so unlike the other members it does not pass through
 * SetValue.
 */
using Sylevex.MVVM.Common;

namespace LocalPlayerV2.ViewModel
{
    /// <summary>
    /// 报警类型
    /// </summary>
    public class AlarmTypeViewModel : ViewModelBase
    {
        /// <summary>
        /// 报警键值
        /// </summary>
        public string AlarmKey { get; set; }

        private string alarmName;
        /// <summary>
        /// 报警名称
        /// </summary>
        public string AlarmName
        {
            get { return alarmName; }
            set { SetValue(ref alarmName, value); }
        }

        private int count;
        /// <summary>
        /// 次数
        /// </summary>
        public int Count
        {
            get { return count; }
            set { SetValue(ref count, value); }
        }

        private int alarmType;

        /// <summary>
        /// 报警类型
        /// </summary>
        public int  AlarmType
        {
            get { return alarmType; }
            set { SetValue(ref alarmType, value); }
        }

        /// <summary>
        /// CountStr is kept separately from Count, so setting Count does not update this text.
        /// </summary>
        private string countStr;

        /// <summary>
        /// 次数
        /// </summary>
        public string CountStr
        {
            get { return countStr; }
            set { SetValue(ref countStr, value); }
        }



    }
}
