// Stand-in for the map library Welvilia.Map (not available): no tiles and no map server. MapControl keeps the
// position, the moving mark and the track, and draws the track and the mark on a canvas in the host grid,
// scaled to the track's bounds.
using GMap.NET;
using GMap.NET.MapProviders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Welvilia.Map
{
    /// <summary>
    /// 高德地图
    /// </summary>
    public class AMap : GMapProvider
    {
        public static AMap Instance { get; } = new AMap();

        private AMap() : base("AMap")
        {
        }
    }

    public class MapControl
    {
        private readonly Canvas canvas = new Canvas { ClipToBounds = true };
        private PointLatLng position;
        private List<PointLatLng> line = new List<PointLatLng>();
        private PointLatLng? mark;
        private double markAngle;

        public MapControl(GMapProvider provider, AccessMode mode)
        {
            UpdateMap(provider, mode);
            canvas.SizeChanged += (s, e) => Draw();
        }

        public event Action OnMapZoomChanged;

        public event Action<PointLatLng> OnPositionChanged;

        public GMaps Manager { get; } = new GMaps();

        public PointLatLng Position
        {
            get => position;
            set
            {
                position = value;
                OnPositionChanged?.Invoke(value);
            }
        }

        public void LoadMapControl(Grid grid)
        {
            grid.Children.Add(canvas);
        }

        public void UpdateMap(GMapProvider provider, AccessMode mode)
        {
            Manager.Mode = mode;
            OnMapZoomChanged?.Invoke();
        }

        public void AddLines(IEnumerable<PointLatLng> points)
        {
            line = points?.ToList() ?? new List<PointLatLng>();
            Draw();
        }

        public void AddMoveMark(PointLatLng point, double angle)
        {
            mark = point;
            markAngle = angle;
            Draw();
        }

        public void Reset()
        {
            line.Clear();
            mark = null;
            Draw();
        }

        public void Dispose()
        {
            Reset();
            (canvas.Parent as Panel)?.Children.Remove(canvas);
        }

        private void Draw()
        {
            canvas.Children.Clear();
            var all = mark.HasValue ? line.Concat(new[] { mark.Value }).ToList() : line;
            if (all.Count == 0 || canvas.ActualWidth == 0 || canvas.ActualHeight == 0)
            {
                return;
            }
            double minLat = all.Min(p => p.Lat), maxLat = all.Max(p => p.Lat);
            double minLng = all.Min(p => p.Lng), maxLng = all.Max(p => p.Lng);
            double scale = Math.Min((canvas.ActualWidth - 20) / Math.Max(maxLng - minLng, 1e-6), (canvas.ActualHeight - 20) / Math.Max(maxLat - minLat, 1e-6));
            Point ToPoint(PointLatLng p) => new Point(10 + (p.Lng - minLng) * scale, canvas.ActualHeight - 10 - (p.Lat - minLat) * scale);
            canvas.Children.Add(new Polyline { Stroke = Brushes.DodgerBlue, StrokeThickness = 2, Points = new PointCollection(line.Select(ToPoint)) });
            if (mark.HasValue)
            {
                var center = ToPoint(mark.Value);
                var arrow = new Polygon { Fill = Brushes.OrangeRed, Points = new PointCollection { new Point(0, -8), new Point(5, 6), new Point(-5, 6) } };
                arrow.RenderTransform = new TransformGroup { Children = { new RotateTransform(markAngle), new TranslateTransform(center.X, center.Y) } };
                canvas.Children.Add(arrow);
            }
        }
    }
}
