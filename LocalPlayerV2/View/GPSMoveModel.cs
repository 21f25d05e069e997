/*
 * Holds a GMap.NET map point with an angle and a string index; the constructor sets all three, and
 * each stays publicly settable.
 */
using GMap.NET;
using System;

namespace LocalPlayerV2.View
{
    public class GPSMoveModel
    {
        public PointLatLng Point { get; set; }
        public double Angle { get; set; }

        public string Index { get; set; }

        /// <summary>
        /// The parameter order (index, angle, point) differs from the property order, so callers
        /// must pass the point last.
        /// </summary>
        public GPSMoveModel(string index, double angle, PointLatLng pointLatLng)
        {
            this.Point = pointLatLng;
            this.Angle = angle;
            this.Index = index;
        }
    }
}
