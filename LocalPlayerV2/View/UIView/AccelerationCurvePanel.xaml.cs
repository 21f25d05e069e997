/*
 * Hosts three CurvePanel controls, XCurve, YCurve and ZCurve, each showing one axis of an
 * acceleration signal. It exposes dependency properties for per-axis visibility, a shared value
 * range (default -1 to 1) and per-axis seek values. Callers push a point list for each axis
 * through the three Set*CurveItems methods, which all go through one helper that rejects lists too
 * short to draw. SeekDateTime moves all three cursors together. The visibility and range setters
 * marshal onto the UI thread, but the seek-value setters, the point methods and SeekDateTime touch
 * the controls directly, so they must run on the UI thread.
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
    /// AccelerationCurvePanel.xaml 的交互逻辑
    /// </summary>
    public partial class AccelerationCurvePanel : UserControl
    {
        public AccelerationCurvePanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// X曲线面板是否可见
        /// </summary>
        public static readonly DependencyProperty XCurveVisibilityProperty =
            DependencyProperty.Register("XCurveVisibility", typeof(Visibility), typeof(AccelerationCurvePanel), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Y曲线面板是否可见
        /// </summary>
        public static readonly DependencyProperty YCurveVisibilityProperty =
            DependencyProperty.Register("YCurveVisibility", typeof(Visibility), typeof(AccelerationCurvePanel), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Z曲线面板是否可见
        /// </summary>
        public static readonly DependencyProperty ZCurveVisibilityProperty =
            DependencyProperty.Register("ZCurveVisibility", typeof(Visibility), typeof(AccelerationCurvePanel), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// 最小值
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(double), typeof(AccelerationCurvePanel), new PropertyMetadata(-1d));

        /// <summary>
        /// 最大值
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(double), typeof(AccelerationCurvePanel), new PropertyMetadata(1d));

        /// <summary>
        /// X轴当前坐标值
        /// </summary>
        public static readonly DependencyProperty XCurveSeekValueProperty =
            DependencyProperty.Register("XCurveSeekValue", typeof(CurveItemViewModel), typeof(AccelerationCurvePanel));


        /// <summary>
        /// Y轴当前坐标值
        /// </summary>
        public static readonly DependencyProperty YCurveSeekValueProperty =
            DependencyProperty.Register("YCurveSeekValue", typeof(CurveItemViewModel), typeof(AccelerationCurvePanel));

        /// <summary>
        /// Z轴当前坐标值
        /// </summary>
        public static readonly DependencyProperty ZCurveSeekValueProperty =
            DependencyProperty.Register("ZCurveSeekValue", typeof(CurveItemViewModel), typeof(AccelerationCurvePanel));


        /// <summary>
        /// X曲线面板是否可见
        /// </summary>
        public Visibility XCurveVisibility
        {
            get { return (Visibility)GetValue(XCurveVisibilityProperty); }
            // Goes through Dispath so code on a worker thread can set it; bindings and XAML write
            // the dependency property directly and skip this setter.
            set { Dispath(XCurveVisibilityProperty, value); }
        }

        /// <summary>
        /// Y曲线面板是否可见
        /// </summary>
        public Visibility YCurveVisibility
        {
            get { return (Visibility)GetValue(YCurveVisibilityProperty); }
            set { Dispath(YCurveVisibilityProperty, value); }
        }

        /// <summary>
        /// Z曲线面板是否可见
        /// </summary>
        public Visibility ZCurveVisibility
        {
            get { return (Visibility)GetValue(ZCurveVisibilityProperty); }
            set { Dispath(ZCurveVisibilityProperty, value); }
        }

        /// <summary>
        /// 最小值
        /// </summary>
        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            // MinValue and MaxValue default to -1 and 1; nothing here checks that MinValue stays
            // below MaxValue.
            set { Dispath(MinValueProperty, value); }
        }

        /// <summary>
        /// 加速度信号最大值
        /// </summary>
        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { Dispath(MaxValueProperty, value); }
        }

        /// <summary>
        /// X轴当前坐标值
        /// </summary>
        public CurveItemViewModel XCurveSeekValue
        {
            get { return (CurveItemViewModel)GetValue(XCurveSeekValueProperty); }
            // Unlike the visibility and range setters, this calls SetValue directly, so it must be
            // called on the UI thread or WPF throws InvalidOperationException.
            set { SetValue(XCurveSeekValueProperty, value); }
        }

        /// <summary>
        /// Y轴当前坐标值
        /// </summary>
        public CurveItemViewModel YCurveSeekValue
        {
            get { return (CurveItemViewModel)GetValue(YCurveSeekValueProperty); }
            set { SetValue(YCurveSeekValueProperty, value); }
        }

        /// <summary>
        /// Z轴当前坐标值
        /// </summary>
        public CurveItemViewModel ZCurveSeekValue
        {
            get { return (CurveItemViewModel)GetValue(ZCurveSeekValueProperty); }
            set { SetValue(ZCurveSeekValueProperty, value); }
        }

        /// <summary>
        /// 设置X信号的数据
        /// </summary>
        public void SetXCurveItems(List<CurveItemViewModel> curveItems)
        {
            SetCurveItems(curveItems, XCurve);
        }

        /// <summary>
        /// 设置Y信号的数据
        /// </summary>
        public void SetYCurveItems(List<CurveItemViewModel> curveItems)
        {
            // Each Set*CurveItems call replaces only that axis's points; the other two axes keep
            // what they had.
            SetCurveItems(curveItems, YCurve);
        }

        /// <summary>
        /// 设置Z信号的数据
        /// </summary>
        public void SetZCurveItems(List<CurveItemViewModel> curveItems)
        {
            SetCurveItems(curveItems, ZCurve);
        }

        private void Dispath(DependencyProperty dependencyProperty, object value)
        {
            // Dispatcher.Invoke blocks the caller until SetValue has run on the control's UI
            // thread; when already on that thread the delegate runs at once.
            Dispatcher.Invoke(() => SetValue(dependencyProperty, value));
        }

        private void SetCurveItems(List<CurveItemViewModel> curveItems, CurvePanel curve)
        {
            // Lists of fewer than two items count as no data: null, empty or a one-item list all
            // set CurvePoints to null, so that axis shows nothing. Two or more items are handed
            // over as they are.
            if (curveItems == null || curveItems.Count < 2)
            {
                curve.CurvePoints = null;
                return;
            }

            curve.CurvePoints = curveItems;
        }

        /// <summary>
        /// 时间控件
        /// </summary>
        /// <param name="dateTime"></param>
        public void SeekDateTime(DateTime dateTime)
        {
            // The same instant goes to all three axes so their cursors stay aligned; each
            // CurvePanel decides where to place it.
            XCurve.SeekDateTime = dateTime;
            YCurve.SeekDateTime = dateTime;
            ZCurve.SeekDateTime = dateTime;
        }
    }
}
