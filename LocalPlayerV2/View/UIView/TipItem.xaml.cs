/*
 * Defines a small row control with a title on the left, a value on the right and a flag brush.
 * Each of the three is a dependency property so XAML can bind to it. The wrappers call GetValue
 * and SetValue directly, with no thread marshalling.
 */
namespace LocalPlayerV2.View.UIView
{
    /// <summary>
    /// TipItem.xaml 的交互逻辑
    /// </summary>
    public partial class TipItem
    {
        public TipItem()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 标题，显示在左边
        /// </summary>
        public static readonly System.Windows.DependencyProperty TitleProperty =
              System.Windows.DependencyProperty.Register("Title", typeof(string), typeof(TipItem), new System.Windows.PropertyMetadata(null));

        /// <summary>
        /// 标题，显示在左边
        /// </summary>
        public string Title
        {
            get
            {
                // Null until assigned, because the property is registered with a null default.
                return (string)GetValue(TitleProperty);
            }
            set
            {
                // Writes without a dispatcher, so Title must be set on the UI thread, unlike the
                // Dispath-based setters in SpeedPanel.
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// 显示 的值，显示在右边
        /// </summary>
        public static readonly System.Windows.DependencyProperty TipValueProperty =
              System.Windows.DependencyProperty.Register("TipValue", typeof(string), typeof(TipItem), new System.Windows.PropertyMetadata(null));

        /// <summary>
        /// 显示 的值，显示在右边
        /// </summary>
        public string TipValue
        {
            get
            {
                return (string)GetValue(TipValueProperty);
            }
            set
            {
                SetValue(TipValueProperty, value);
            }
        }

        /// <summary>
        /// 标志颜色
        /// </summary>
        public static readonly System.Windows.DependencyProperty FlagBrushProperty =
              System.Windows.DependencyProperty.Register("FlagBrush", typeof(System.Windows.Media.Brush), typeof(TipItem), new System.Windows.PropertyMetadata(System.Windows.Media.Brushes.Red));

        /// <summary>
        /// 标志颜色
        /// </summary>
        public System.Windows.Media.Brush FlagBrush
        {
            get
            {
                // Unless set, this returns the shared Brushes.Red default, which is frozen; assign
                // a new brush rather than modifying the returned one.
                return (System.Windows.Media.Brush)GetValue(FlagBrushProperty);
            }
            set
            {
                SetValue(FlagBrushProperty, value);
            }
        }
    }
}
