/*
 * Holds a sequence of TurnBrakeAndLeftRight items behind one property that uses SetValue. Each
 * item holds an id, a value, a start and end time, and four double measures: a range left, a range
 * width, a left width and a right width. Replacing the whole sequence goes through the outer
 * setter, while changing one item goes through that item's own setters.
 */
using System;
using System.Collections.Generic;

namespace LocalPlayerV2.ViewModel
{
    public class TurnBrakeViewModel: Sylevex.MVVM.Common.ViewModelBase
    {
        private IEnumerable<TurnBrakeAndLeftRight> turnBrakeAndLeftRights;

        public IEnumerable<TurnBrakeAndLeftRight> TurnBrakeAndLeftRights
        {
            get { return turnBrakeAndLeftRights; }
            set { SetValue(ref turnBrakeAndLeftRights, value); }
        }
        public TurnBrakeViewModel()
        {
        }
    }

    public class TurnBrakeAndLeftRight: Sylevex.MVVM.Common.ViewModelBase
    {

        private double id;
        private double _value;

        private DateTime startTime;

        private DateTime endTime;

        private double rangeLeft;

        private double rangeWidth;

        private double leftWidth;

        private double rightWidth;



        /// <summary>
        /// All eight properties are assigned through SetValue. Id is a double, and nothing checks
        /// that EndTime is after StartTime or that the widths are non-negative.
        /// </summary>
        public double Id { get => id; set {SetValue(ref id,value); } }
        public double Value { get => _value; set { SetValue(ref _value, value); } }
        public DateTime StartTime { get => startTime; set { SetValue(ref startTime, value); } }
        public DateTime EndTime { get => endTime; set { SetValue(ref endTime, value); } }
        public double RangeLeft { get => rangeLeft; set { SetValue(ref rangeLeft, value); } }
        public double RangeWidth { get => rangeWidth; set { SetValue(ref rangeWidth, value); } }
        public double LeftWidth { get => leftWidth; set { SetValue(ref leftWidth, value); } }
        public double RightWidth { get => rightWidth; set { SetValue(ref rightWidth, value); } }

    }
}
