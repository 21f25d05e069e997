// Stand-in for the Blend SDK's Microsoft.Expression.Controls (not served on NuGet): a PathListBox
// that places its items evenly along the geometry of the Path named by its first LayoutPath. LayoutPath is a Freezable
// held in a FreezableCollection behind a dependency property, so that its SourceElement binding finds ElementName.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/controls", "Microsoft.Expression.Controls")]

namespace Microsoft.Expression.Controls
{
    /// <summary>
    /// PathPanel places the items at even fractions of the length of the flattened geometry of the
    /// first LayoutPath's Path, the first at its start and the last at its end; without such a Path
    /// every item sits at the origin.
    /// </summary>
    public enum Distribution
    {
        Padded,
        Even
    }

    public enum Orientation
    {
        None,
        OrientToPath
    }

    public class LayoutPath : Freezable
    {
        public static readonly DependencyProperty SourceElementProperty =
            DependencyProperty.Register("SourceElement", typeof(FrameworkElement), typeof(LayoutPath), new PropertyMetadata(null));

        public FrameworkElement SourceElement
        {
            get { return (FrameworkElement)GetValue(SourceElementProperty); }
            set { SetValue(SourceElementProperty, value); }
        }

        /// <summary>
        /// Nothing here reads these, unlike the Blend SDK, where they shape spacing and rotation.
        /// </summary>
        public Distribution Distribution { get; set; }

        public Orientation Orientation { get; set; }

        protected override Freezable CreateInstanceCore()
        {
            return new LayoutPath();
        }
    }

    public class PathListBox : ListBox
    {
        public static readonly DependencyProperty LayoutPathsProperty =
            DependencyProperty.Register("LayoutPaths", typeof(FreezableCollection<LayoutPath>), typeof(PathListBox), new PropertyMetadata(null));

        public PathListBox()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(PathPanel)));
            Template = new ControlTemplate(typeof(PathListBox)) { VisualTree = new FrameworkElementFactory(typeof(ItemsPresenter)) };
            SetValue(LayoutPathsProperty, new FreezableCollection<LayoutPath>());
        }

        public FreezableCollection<LayoutPath> LayoutPaths
        {
            get { return (FreezableCollection<LayoutPath>)GetValue(LayoutPathsProperty); }
        }
    }

    /// <summary>
    /// Places the children evenly along the path geometry of the owner's first LayoutPath.
    /// </summary>
    public class PathPanel : Panel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var owner = ItemsControl.GetItemsOwner(this) as PathListBox;
            var path = owner != null && owner.LayoutPaths.Count > 0 ? owner.LayoutPaths[0].SourceElement as Path : null;
            var geometry = path?.Data?.GetFlattenedPathGeometry();
            int count = InternalChildren.Count;
            for (int i = 0; i < count; i++)
            {
                var child = InternalChildren[i];
                Point point = new Point();
                if (geometry != null)
                {
                    geometry.GetPointAtFractionLength(count > 1 ? (double)i / (count - 1) : 0, out point, out _);
                }
                child.Arrange(new Rect(point, child.DesiredSize));
            }
            return finalSize;
        }
    }
}
