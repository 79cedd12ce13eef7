/*
 * Describes a polygon as a list of points plus a nested flag.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using EventsRouterUtils;
using System.Drawing;
using System.Reflection.Emit;
using devDraw;

namespace h
{
	internal class PolygonInfo
	{
		public List<Point> points_;
		public bool nested_;

		/// <summary>
		/// Valid means at least two points; one point gives false.
		/// </summary>
		public bool IsValid()
		{
			return points_.Count > 1 ? true : false;
		}
	};
}
