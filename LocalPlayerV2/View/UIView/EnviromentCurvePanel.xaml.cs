/*
 * Shows three curves (device temperature, environment temperature and voltage) and keeps a
 * visibility, a value range and a seek value for each as dependency properties the XAML can bind
 * to. The Set...Items methods take a list of points, derive a range that strictly encloses the
 * values, and hand the list to the named curve element. SeekDateTime moves the pointer on all
 * three curves at once. Range and visibility setters go through Dispath, so they can be assigned
 * from any thread. The temperature extremes are also kept in static fields shared by every
 * instance, and UpdateData replays them to force the temperature ranges to refresh.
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
    /// EnviromentCurvePanel.xaml 的交互逻辑
    /// </summary>
    public partial class EnviromentCurvePanel : UserControl
    {
        public EnviromentCurvePanel()
        {
            // Loads the XAML and creates the named curve elements (DeviceTemperatureCurve,
            // EnviromentTemperatureCurve, VoltageCurve), so it must run before any method below
            // touches them.
            InitializeComponent();
        }

        #region  是否显示曲线


        /// <summary>
        /// 是否显示设备温度曲线
        /// </summary>
        public System.Windows.Visibility DeviceTemperatureVisibility
        {
            get
            {
                return (System.Windows.Visibility)this.GetValue(DeviceTemperatureVisibilityProperty);
            }
            set
            {
                // Assignments from code are marshalled to the UI thread by Dispath. A XAML binding
                // writes the dependency property directly and never passes through this wrapper.
                Dispath(DeviceTemperatureVisibilityProperty, value);
            }
        }


        // 依赖属性
        public static readonly DependencyProperty DeviceTemperatureVisibilityProperty =
            DependencyProperty.Register("DeviceTemperatureVisibility", typeof(System.Windows.Visibility), typeof(EnviromentCurvePanel),
                new PropertyMetadata(System.Windows.Visibility.Visible));


        /// <summary>
        /// 是否显示环境温度曲线
        /// </summary>
        public System.Windows.Visibility EnviromentTemperatureVisibility
        {
            get
            {
                return (System.Windows.Visibility)this.GetValue(EnviromentTemperatureVisibilityProperty);
            }
            set
            {
                Dispath(EnviromentTemperatureVisibilityProperty, value);
            }
        }


        // 依赖属性
        public static readonly DependencyProperty EnviromentTemperatureVisibilityProperty =
            DependencyProperty.Register("EnviromentTemperatureVisibility", typeof(System.Windows.Visibility), typeof(EnviromentCurvePanel),
                new PropertyMetadata(System.Windows.Visibility.Visible));




        /// <summary>
        /// 是否显示电压曲线
        /// </summary>
        public System.Windows.Visibility VoltageVisibility
        {
            get
            {
                return (System.Windows.Visibility)this.GetValue(VoltageVisibilityProperty);
            }
            set
            {
                Dispath(VoltageVisibilityProperty, value);
            }
        }


        // 依赖属性
        public static readonly DependencyProperty VoltageVisibilityProperty =
            DependencyProperty.Register("VoltageVisibility", typeof(System.Windows.Visibility), typeof(EnviromentCurvePanel),
                new PropertyMetadata(System.Windows.Visibility.Visible));
        #endregion

        #region 温度

        /// <summary>
        /// These four statics are shared by every EnviromentCurvePanel instance and are overwritten
        /// with raw extremes by the Set...TemperatureItems methods. Their starting values (80, 0,
        /// 1, 0) also become the defaults of the registrations below. Those defaults are boxed once
        /// at type initialisation, so later writes to these fields do not change them.
        /// </summary>
        private static double maxDeviceTemperature = 80;
        private static double minDeviceTemperature = 0;
        private static double maxEnviromentTemperature = 1;
        private static double minEnviromentTemperature = 0;


        /// <summary>
        /// 最低温
        /// </summary>
        public double MinDeviceTemperature
        {
            get
            {
                return (double)this.GetValue(MinDeviceTemperatureProperty);
            }
            set
            {
                Dispath(MinDeviceTemperatureProperty, value);
            }
        }


        // 依赖属性
        public static readonly DependencyProperty MinDeviceTemperatureProperty =
            DependencyProperty.Register("MinDeviceTemperature", typeof(double), typeof(EnviromentCurvePanel),
                new PropertyMetadata(minDeviceTemperature));



        /// <summary>
        /// 最高温
        /// </summary>
        public double MaxDeviceTemperature
        {
            get
            {
                return (double)this.GetValue(MaxDeviceTemperatureProperty);
            }
            set
            {
                Dispath(MaxDeviceTemperatureProperty, value);
            }
        }


        // 依赖属性
        public static readonly DependencyProperty MaxDeviceTemperatureProperty =
            DependencyProperty.Register("MaxDeviceTemperature", typeof(double), typeof(EnviromentCurvePanel),
                new PropertyMetadata(maxDeviceTemperature));


        /// <summary>
        /// 最低温
        /// </summary>
        public double MinEnviromentTemperature
        {
            get
            {
                return (double)this.GetValue(MinEnviromentTemperatureProperty);
            }
            set
            {
                Dispath(MinEnviromentTemperatureProperty, value);
            }
        }


        // 依赖属性
        public static readonly DependencyProperty MinEnviromentTemperatureProperty =
            DependencyProperty.Register("MinEnviromentTemperature", typeof(double), typeof(EnviromentCurvePanel),
                new PropertyMetadata(minEnviromentTemperature));



        /// <summary>
        /// 最高温
        /// </summary>
        public double MaxEnviromentTemperature
        {
            get
            {
                return (double)this.GetValue(MaxEnviromentTemperatureProperty);
            }
            set
            {
                Dispath(MaxEnviromentTemperatureProperty, value);
            }
        }


        // 依赖属性
        public static readonly DependencyProperty MaxEnviromentTemperatureProperty =
            DependencyProperty.Register("MaxEnviromentTemperature", typeof(double), typeof(EnviromentCurvePanel),
                new PropertyMetadata(maxEnviromentTemperature));




        #endregion

        #region 电压

        /// <summary>
        /// 最低电压
        /// </summary>
        public double MinVoltage
        {
            get
            {
                return (double)this.GetValue(MinVoltageProperty);
            }
            set
            {
                Dispath(MinVoltageProperty, value);
            }
        }


        // 依赖属性
        public static readonly DependencyProperty MinVoltageProperty =
            DependencyProperty.Register("MinVoltage", typeof(double), typeof(EnviromentCurvePanel),
                new PropertyMetadata(0.0));



        /// <summary>
        /// 最高电压
        /// </summary>
        public double MaxVoltage
        {
            get
            {
                return (double)this.GetValue(MaxVoltageProperty);
            }
            set
            {
                Dispath(MaxVoltageProperty, value);
            }
        }


        // 依赖属性
        public static readonly DependencyProperty MaxVoltageProperty =
            DependencyProperty.Register("MaxVoltage", typeof(double), typeof(EnviromentCurvePanel),
                new PropertyMetadata(50.0));

        #endregion


        #region 指针处的值

        /// <summary>
        /// 设备温度指针处的值
        /// </summary>
        public CurveItemViewModel DeviceTemperatureSeekValue
        {
            get
            {
                return (CurveItemViewModel)this.GetValue(DeviceTemperatureSeekValueProperty);
            }
            set
            {
                // Unlike the range and visibility setters, this calls SetValue directly with no
                // thread switch. It must therefore be assigned on the thread that owns the
                // control, or WPF throws InvalidOperationException; the same holds for the other
                // two seek values.
                this.SetValue(DeviceTemperatureSeekValueProperty, value);
            }
        }

        // 依赖属性
        public static readonly DependencyProperty DeviceTemperatureSeekValueProperty =
            DependencyProperty.Register("DeviceTemperatureSeekValue", typeof(CurveItemViewModel), typeof(EnviromentCurvePanel),
              new PropertyMetadata(null));

        /// <summary>
        /// 环境温度指针处的值
        /// </summary>
        public CurveItemViewModel EnviromentTemperatureSeekValue
        {
            get
            {
                return (CurveItemViewModel)this.GetValue(EnviromentTemperatureSeekValueProperty);
            }
            set
            {
                this.SetValue(EnviromentTemperatureSeekValueProperty, value);
            }
        }

        // 依赖属性
        public static readonly DependencyProperty EnviromentTemperatureSeekValueProperty =
            DependencyProperty.Register("EnviromentTemperatureSeekValue", typeof(CurveItemViewModel), typeof(EnviromentCurvePanel),
              new PropertyMetadata(null));

        /// <summary>
        /// 电压指针处的值
        /// </summary>
        public CurveItemViewModel VoltageSeekValue
        {
            get
            {
                return (CurveItemViewModel)this.GetValue(VoltageSeekValueProperty);
            }
            set
            {
                this.SetValue(VoltageSeekValueProperty, value);
            }
        }

        // 依赖属性
        public static readonly DependencyProperty VoltageSeekValueProperty =
            DependencyProperty.Register("VoltageSeekValue", typeof(CurveItemViewModel), typeof(EnviromentCurvePanel),
              new PropertyMetadata(null));


        #endregion

        /// <summary>
        /// Reassigns all four temperature range properties from the static fields, each one twice
        /// with different values. The second assignment always differs from the first, so every
        /// property ends with a real change, and bindings update even if the final value equals the
        /// one already shown. Voltage is not touched because its extremes are not stored.
        /// </summary>
        public void UpdateData()
        {
            // Example: with a stored maximum of 41.7 the property becomes 40.7 and then 42.7. The
            // final value is the raw extreme plus or minus 1, without the rounding that
            // SetDeviceTemperatureItems applies.
            MaxDeviceTemperature = maxDeviceTemperature - 1;
            MaxDeviceTemperature = maxDeviceTemperature + 1;
            MinDeviceTemperature = minDeviceTemperature + 1;
            MinDeviceTemperature = minDeviceTemperature - 1;
            // Before any environment data arrives, the statics are 1 and 0. The maximum then ends
            // at 2 (after 0) and the minimum at -1 (after 1).
            MaxEnviromentTemperature = maxEnviromentTemperature - 1;
            MaxEnviromentTemperature = maxEnviromentTemperature + 1;
            MinEnviromentTemperature = minEnviromentTemperature + 1;
            MinEnviromentTemperature = minEnviromentTemperature - 1;
        }


        /// <summary>
        /// 设置设备温度曲线数据
        /// </summary>
        /// <param name="curveItems"></param>
        public void SetDeviceTemperatureItems(List<CurveItemViewModel> curveItems)
        {
            // A single point cannot form a curve, so null, empty or one-item lists clear the
            // curve. In that case the range properties and static fields keep their previous
            // values.
            if (curveItems == null || curveItems.Count < 2)
            {
                DeviceTemperatureCurve.CurvePoints = null;
            }
            else
            {
                // Raw extremes are stored in the shared statics so UpdateData can replay them
                // later. Another panel instance calling this overwrites them too.
                minDeviceTemperature = curveItems.Min(p => p.Value);
                maxDeviceTemperature = curveItems.Max(p => p.Value);
                // Floor(max + 1) is always strictly above max and Ceiling(min - 1) strictly below
                // min, each by less than 1. Example: values from 23.4 to 41.7 give Max =
                // Floor(42.7) = 42 and Min = Ceiling(22.4) = 23. A whole-number maximum of 40
                // gives 41.
                MaxDeviceTemperature = Math.Floor(maxDeviceTemperature + 1);
                MinDeviceTemperature = Math.Ceiling(minDeviceTemperature - 1);
                DeviceTemperatureCurve.CurvePoints = curveItems;
            }
        }

        /// <summary>
        /// 设置环境温度曲线数据
        /// </summary>
        /// <param name="curveItems"></param>
        public void SetEnviromentTemperatureItems(List<CurveItemViewModel> curveItems)
        {
            if (curveItems == null || curveItems.Count < 2)
            {
                EnviromentTemperatureCurve.CurvePoints = null;
            }
            else
            {
                // Same steps as the device temperature, but into the environment statics that
                // UpdateData reads.
                minEnviromentTemperature = curveItems.Min(p => p.Value);
                maxEnviromentTemperature = curveItems.Max(p => p.Value);
                MaxEnviromentTemperature = Math.Floor(maxEnviromentTemperature + 1);
                MinEnviromentTemperature = Math.Ceiling(minEnviromentTemperature - 1);
                EnviromentTemperatureCurve.CurvePoints = curveItems;
            }
        }

        /// <summary>
        /// 设置电压曲线数据
        /// </summary>
        /// <param name="curveItems"></param>
        public void SetVoltageItems(List<CurveItemViewModel> curveItems)
        {
            if (curveItems == null || curveItems.Count < 2)
            {
                VoltageCurve.CurvePoints = null;
            }
            else
            {
                // Voltage extremes stay in locals, so UpdateData has nothing to replay for this
                // curve. Example: 11.8 to 14.2 gives MaxVoltage = Floor(15.2) = 15 and MinVoltage
                // = Ceiling(10.8) = 11.
                var max = curveItems.Max(p => p.Value);
                var min = curveItems.Min(p => p.Value);
                MaxVoltage = Math.Floor(max + 1);
                MinVoltage = Math.Ceiling(min - 1);
                VoltageCurve.CurvePoints = curveItems;
            }
        }

        /// <summary>
        /// 滑动曲线指针
        /// </summary>
        /// <param name="dateTime"></param>
        public void SeekDateTime(DateTime dateTime)
        {
            // The same time goes to all three curves regardless of their visibility or whether
            // they currently hold points.
            DeviceTemperatureCurve.SeekDateTime = dateTime;
            EnviromentTemperatureCurve.SeekDateTime = dateTime;
            VoltageCurve.SeekDateTime = dateTime;
        }



        /// <summary>
        /// 线程切换
        /// </summary>
        /// <param name="dependencyProperty"></param>
        /// <param name="value"></param>
        private void Dispath(DependencyProperty dependencyProperty, object value)
        {
            // Dispatcher.Invoke is synchronous. On the UI thread it runs the delegate inline; from
            // another thread the caller waits until the value has been set, so a read right after
            // the setter sees the new value.
            Dispatcher.Invoke(() =>
            {
                this.SetValue(dependencyProperty, value);
            });
        }
    }
}
