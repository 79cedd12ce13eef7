/*
 * Pairs a polygon's point list with a nested flag.
 */
using System.Collections.Generic;
using System.Drawing;

namespace h {
	internal class PolygonInfo
	{
		public List<Point> points_;
		public bool nested_;

		/// <summary>
		/// Valid only with two or more points.
		/// </summary>
		public bool IsValid() { return points_.Count > 1; }
	};
}
