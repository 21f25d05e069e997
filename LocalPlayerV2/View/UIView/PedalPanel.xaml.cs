/*
 * Shows a single pedal curve with a visibility, a value range and a seek value as bindable
 * dependency properties. SetPedalItems pads the data extremes by 20, rounds outward to whole
 * numbers, and passes the points to the named PedalCurve element; SeekDateTime forwards the
 * pointer time to that element. Until data arrives, the range uses the registered defaults of -10
 * to 110. Visibility, Min and Max setters go through Dispath, which sets the value on the UI
 * thread and waits for it.
 */
using LocalPlayerV2.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace LocalPlayerV2.View.UIView
{
    /// <summary>
    /// PedalPanel.xaml 的交互逻辑
    /// </summary>
    public partial class PedalPanel : UserControl
    {
        public PedalPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 是否显示踏板曲线
        /// </summary>
        public System.Windows.Visibility PedalCurveVisibility
        {
            get
            {
                return (System.Windows.Visibility)this.GetValue(PedalCurveVisibilityProperty);
            }
            set
            {
                Dispath(PedalCurveVisibilityProperty, value);
            }
        }


        // 依赖属性
        public static readonly DependencyProperty PedalCurveVisibilityProperty =
            DependencyProperty.Register("PedalCurveVisibility", typeof(System.Windows.Visibility), typeof(PedalPanel),
                new PropertyMetadata(System.Windows.Visibility.Visible));


        #region 设置最大值和最小值

        /// <summary>
        /// 最小值
        /// </summary>
        public double Min
        {
            get
            {
                return (double)this.GetValue(MinProperty);
            }
            set
            {
                Dispath(MinProperty, value);
            }
        }


        // 依赖属性
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(double), typeof(PedalPanel),
                new PropertyMetadata(-10.0));



        /// <summary>
        /// 最大值
        /// </summary>
        public double Max
        {
            get
            {
                return (double)this.GetValue(MaxProperty);
            }
            set
            {
                Dispath(MaxProperty, value);
            }
        }


        // 依赖属性
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(double), typeof(PedalPanel),
                new PropertyMetadata(110.0));
        #endregion
        #region 踏板曲线部分

        /// <summary>
        /// 指针处的值
        /// </summary>
        public CurveItemViewModel SeekValue
        {
            get
            {
                return (CurveItemViewModel)this.GetValue(SeekValueProperty);
            }
            set
            {
                // No thread switch here, unlike Min and Max, so this must be assigned on the
                // thread that owns the control, or WPF throws InvalidOperationException.
                this.SetValue(SeekValueProperty, value);
            }
        }

        // 依赖属性
        public static readonly DependencyProperty SeekValueProperty =
            DependencyProperty.Register("SeekValue", typeof(CurveItemViewModel), typeof(PedalPanel),
              new PropertyMetadata(null));


        /// <summary>
        /// 设置踏板曲线数据
        /// </summary>
        /// <param name="curveItems"></param>
        public void SetPedalItems(List<CurveItemViewModel> curveItems)
        {
            // Fewer than two points cannot draw a line, so the curve is cleared, and Min and Max
            // are left as they were.
            if (curveItems == null || curveItems.Count < 2)
            {
                PedalCurve.CurvePoints = null;
            }
            else
            {
                // The padding here is 20 rather than the oil panel's 10, and Ceiling and Floor
                // widen the range outward to whole numbers. Example: values 0 to 100 give Max =
                // 120 and Min = -20. Values 12.5 to 47.3 give 67.3 and -7.5, so Max = 68 and Min =
                // -8.
                var max = curveItems.Max(p => p.Value) + 20;
                var min = curveItems.Min(p => p.Value) - 20;
                Max = Math.Ceiling(max);
                Min = Math.Floor(min);
                PedalCurve.CurvePoints = curveItems;
            }
        }


        /// <summary>
        /// 线程切换
        /// </summary>
        /// <param name="dependencyProperty"></param>
        /// <param name="value"></param>
        private void Dispath(DependencyProperty dependencyProperty, object value)
        {

            // Runs SetValue synchronously on the UI thread, so a caller on another thread waits
            // until the new range or visibility is in place.
            Dispatcher.Invoke(() =>
             {
                 this.SetValue(dependencyProperty, value);
             });

        }

        /// <summary>
        /// 滑动曲线指针
        /// </summary>
        /// <param name="dateTime"></param>
        public void SeekDateTime(DateTime dateTime)
        {
            // Only the pointer time is passed on; SeekValue is not changed here.
            PedalCurve.SeekDateTime = dateTime;
        }


        #endregion
    }
}
