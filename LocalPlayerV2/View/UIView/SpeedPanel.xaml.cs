/*
 * Draws two time-based curves, one of speed values and one of Achometer values. Each curve has its
 * own visibility, value range and seek value, all held in dependency properties. SetSpeedItems and
 * SetAchometerItems take a list of points, widen the matching min/max range around the data, and
 * hand the list to the named curve element from the XAML. Most property setters go through
 * Dispath, which moves the write onto the control's dispatcher thread, so they can be called from
 * worker threads. SeekValue and SeekAchometerValue write directly instead. SeekDateTime moves the
 * seek time of both curves together.
 */
using LocalPlayerV2.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LocalPlayerV2.View.UIView
{
    /// <summary>
    /// SpeedPanel.xaml 的交互逻辑
    /// </summary>
    public partial class SpeedPanel
    {
        // 速度曲线显示隐藏
        public static readonly System.Windows.DependencyProperty SpeedCurveVisibilityProperty =
                    System.Windows.DependencyProperty.Register("SpeedCurveVisibility", typeof(System.Windows.Visibility), typeof(SpeedPanel), new System.Windows.PropertyMetadata(System.Windows.Visibility.Visible));
        // 最小速度
        public static readonly System.Windows.DependencyProperty MinSpeedProperty =
                    System.Windows.DependencyProperty.Register("MinSpeed", typeof(double), typeof(SpeedPanel), new System.Windows.PropertyMetadata(-10d));
        // 最大速度
        public static readonly System.Windows.DependencyProperty MaxSpeedProperty =
                    System.Windows.DependencyProperty.Register("MaxSpeed", typeof(double), typeof(SpeedPanel), new System.Windows.PropertyMetadata(200d));
        // 速度
        public static readonly System.Windows.DependencyProperty SeekValueProperty =
                    System.Windows.DependencyProperty.Register("SeekValue", typeof(CurveItemViewModel), typeof(SpeedPanel), new System.Windows.PropertyMetadata(null));

        // 转速曲线显示隐藏
        public static readonly System.Windows.DependencyProperty AchometerCurveVisibilityProperty =
                    System.Windows.DependencyProperty.Register("AchometerCurveVisibility", typeof(System.Windows.Visibility), typeof(SpeedPanel), new System.Windows.PropertyMetadata(System.Windows.Visibility.Visible));
        // 最小转速
        public static readonly System.Windows.DependencyProperty MinAchometerProperty =
                    System.Windows.DependencyProperty.Register("MinAchometer", typeof(double), typeof(SpeedPanel), new System.Windows.PropertyMetadata(-10d));
        // 最大转速
        public static readonly System.Windows.DependencyProperty MaxAchometerProperty =
                    System.Windows.DependencyProperty.Register("MaxAchometer", typeof(double), typeof(SpeedPanel), new System.Windows.PropertyMetadata(110d));
        /// <summary>
        /// Achometer counterpart of SeekValueProperty, defaulting to null; its CLR setter writes
        /// without the dispatcher, so assign it on the UI thread.
        /// </summary>
        public static readonly System.Windows.DependencyProperty SeekAchometerValueProperty =
                   System.Windows.DependencyProperty.Register("SeekAchometerValue", typeof(CurveItemViewModel), typeof(SpeedPanel), new System.Windows.PropertyMetadata(null));


        /// <summary>
        /// 初始化
        /// </summary>
        public SpeedPanel()
        {
            // Loads the XAML layout that creates speedCurve and AchometerCurve, which
            // SetSpeedItems, SetAchometerItems and SeekDateTime write to.
            InitializeComponent();
        }

        /// <summary>
        /// 速度曲线显示隐藏
        /// </summary>
        public System.Windows.Visibility SpeedCurveVisibility
        {
            // Bindings and styles read and write the dependency property directly, bypassing these
            // CLR wrappers, so logic placed in a setter would not run for them.
            get { return (System.Windows.Visibility)GetValue(SpeedCurveVisibilityProperty); }
            set
            {
                // Dispath blocks until the UI thread has applied the value, so the getter returns
                // the new value as soon as this setter returns.
                Dispath(SpeedCurveVisibilityProperty, value);
            }
        }

        /// <summary>
        /// 最小速度
        /// </summary>
        public double MinSpeed
        {
            // Stays at the registered default of -10 until SetSpeedItems derives a range from
            // data.
            get { return (double)GetValue(MinSpeedProperty); }
            set
            {
                Dispath(MinSpeedProperty, value);
            }
        }
        /// <summary>
        /// 最大速度
        /// </summary>
        public double MaxSpeed
        {
            get { return (double)GetValue(MaxSpeedProperty); }
            set
            {
                Dispath(MaxSpeedProperty, value);
            }
        }
        /// <summary>
        /// 速度Value
        /// </summary>
        public CurveItemViewModel SeekValue
        {
            get { return (CurveItemViewModel)GetValue(SeekValueProperty); }
            // Unlike the other setters this one writes without the dispatcher, so it must be
            // called on the UI thread; SetValue on a DependencyObject from another thread throws
            // InvalidOperationException.
            set { SetValue(SeekValueProperty, value); }
        }



        /// <summary>
        /// 转速曲线显示隐藏
        /// </summary>
        public System.Windows.Visibility AchometerCurveVisibility
        {
            get { return (System.Windows.Visibility)GetValue(AchometerCurveVisibilityProperty); }
            set
            {
                Dispath(AchometerCurveVisibilityProperty, value);
            }
        }

        /// <summary>
        /// 最小转速
        /// </summary>
        public double MinAchometer
        {
            get { return (double)GetValue(MinAchometerProperty); }
            set
            {
                Dispath(MinAchometerProperty, value);
            }
        }
        /// <summary>
        /// 最大转速
        /// </summary>
        public double MaxAchometer
        {
            get { return (double)GetValue(MaxAchometerProperty); }
            set
            {
                Dispath(MaxAchometerProperty, value);
            }
        }
        /// <summary>
        /// 转速Value
        /// </summary>
        public CurveItemViewModel SeekAchometerValue
        {
            get { return (CurveItemViewModel)GetValue(SeekAchometerValueProperty); }
            set { SetValue(SeekAchometerValueProperty, value); }
        }


        /// <summary>
        /// 设置速度曲线
        /// </summary>
        public void SetSpeedItems(List<CurveItemViewModel> curveItems)
        {
            // With null or fewer than two points the curve is cleared, and MinSpeed and MaxSpeed
            // keep whatever values they had before.
            if (curveItems == null || curveItems.Count < 2)
            {
                speedCurve.CurvePoints = null;
                return;
            }
            // Count is already at least two here, so Max and Min never see an empty sequence.
            double max = curveItems.Max(p => p.Value);
            double min = curveItems.Min(p => p.Value);
            // Pads the rounded data range by 10 on each side: values from 3.2 to 87.6 give
            // MaxSpeed = 88 + 10 = 98 and MinSpeed = 3 - 10 = -7.
            MaxSpeed = Math.Ceiling(max) + 10;
            MinSpeed = Math.Floor(min) - 10;
            speedCurve.CurvePoints = curveItems;
        }

        /// <summary>
        /// 设置转速曲线
        /// </summary>
        public void SetAchometerItems(List<CurveItemViewModel> curveItems)
        {
            // Same rule as for speed: null or a single point clears AchometerCurve without
            // touching MinAchometer or MaxAchometer.
            if (curveItems == null || curveItems.Count < 2)
            {
                AchometerCurve.CurvePoints = null;
                return;
            }

            double max = curveItems.Max(p => p.Value);
            double min = curveItems.Min(p => p.Value);
            // Same padding as the speed curve: values from 0 to 99.5 give MaxAchometer = 100 + 10
            // = 110 and MinAchometer = 0 - 10 = -10, which match the registered defaults.
            MaxAchometer = Math.Ceiling(max) + 10;
            MinAchometer = Math.Floor(min) - 10;
            AchometerCurve.CurvePoints = curveItems;
        }


        /// <summary>
        /// 主线程分配方法
        /// </summary>
        /// <param name="dependencyProperty"></param>
        /// <param name="value"></param>
        private void Dispath(System.Windows.DependencyProperty dependencyProperty, object value)
        {
            // Invoke is synchronous: a worker thread waits here until the UI thread has run
            // SetValue, and on the UI thread itself the delegate runs inline.
            this.Dispatcher.Invoke(() =>
            {
                this.SetValue(dependencyProperty, value);
            });
        }

        /// <summary>
        /// 拖动时间
        /// </summary>
        /// <param name="dateTime"></param>
        public void SeekDateTime(DateTime dateTime)
        {
            // Both curves receive the same DateTime, so their seek positions stay in step.
            speedCurve.SeekDateTime = dateTime;
            AchometerCurve.SeekDateTime = dateTime;
        }

    }
}
