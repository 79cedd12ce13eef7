/*
 * Stores a polygon's points and a nested flag; IsValid accepts two or more points.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
namespace h {
    internal class PolygonInfo {
        public List<Point> points_;
        public bool nested_;
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsValid() {
            return points_.Count > 1;
        }
    }
}
