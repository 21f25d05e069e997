/*
 * Adds a horizontal position and a width to an alarm entry so it can be drawn as a span; both are
 * doubles stored through the inherited SetValue helper.
 */
namespace LocalPlayerV2.ViewModel
{
   public class AlarmInfoTagViewModel: AlarmInfoViewModel
    {
        private double rangeLeft;
        /// <summary>
        /// Left 位置
        /// </summary>
        public double RangeLeft
        {
            get { return rangeLeft; }
            set { SetValue(ref rangeLeft, value); }
        }

        private double rangeWidth;
        /// <summary>
        /// 范围长度
        /// </summary>
        public double RangeWidth
        {
            get { return rangeWidth; }
            set { SetValue(ref rangeWidth, value); }
        }
    }
}
