/*
 * Rotates points about an origin by an angle in degrees and finds the axis-aligned bounding box of
 * a point set. Entertainer's RotateImage rotates an image's four corners with RotatePoints, then
 * sizes its new bitmap from GetBounds.
 */
using System;
using System.Drawing;

namespace JaldeMex.LicenseManager.Utility
{
	/// <summary>
	/// http://stackoverflow.com/questions/2163829/how-do-i-rotate-a-picture-in-winforms
	/// </summary>
	public static class PointMath
	{
		static double DegreeToRadian(double angle)
		{
			return Math.PI * angle / 180.0;
		}

		public static PointF RotatePoint(PointF point, double degreeAngle)
		{
			// Rotates about the coordinate origin (0, 0).
			return RotatePoint(point, new PointF(0f, 0f), degreeAngle);
		}

		public static PointF RotatePoint(PointF point, PointF origin, double degreeAngle)
		{
			double radians = DegreeToRadian(degreeAngle);
			PointF result = new PointF();
			double x0 = point.X - origin.X;
			double y0 = point.Y - origin.Y;

			// Applies the rotation matrix to the offset from origin; e.g. 90 degrees turns offset
			// (1, 0) into about (0, 1).
			result.X = (float) (origin.X + (Math.Cos(radians) * x0 - Math.Sin(radians) * y0));
			result.Y = (float) (origin.Y + (Math.Sin(radians) * x0 + Math.Cos(radians) * y0));

			return result;
		}

		public static void RotatePoints(PointF[] points, double degreeAngle)
		{
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = RotatePoint(points[i], degreeAngle);
			}
		}

		public static void RotatePoints(PointF[] points, PointF origin, double degreeAngle)
		{
			for (int i = 0; i < points.Length; i++)
			{
				// Rotates in place, overwriting each element of the caller's array.
				points[i] = RotatePoint(points[i], origin, degreeAngle);
			}
		}

		public static Rectangle GetBounds(PointF[] points)
		{
			RectangleF bounds = GetBoundsF(points);
			// Rounds each value on its own; e.g. left 0.4 and width 10.6 give left 0 and width 11.
			return new Rectangle(
				(int) Math.Round(bounds.Left),
				(int) Math.Round(bounds.Top),
				(int) Math.Round(bounds.Width),
				(int) Math.Round(bounds.Height));
		}

		public static RectangleF GetBoundsF(PointF[] points)
		{
			// Seeds min and max from the first point, so the array needs at least one element.
			float minX = points[0].X;
			float maxX = points[0].X;
			float minY = points[0].Y;
			float maxY = points[0].Y;

			for (int i = 1; i < points.Length; i++)
			{
				if (points[i].X < minX)
				{
					minX = points[i].X;
				}
				else if (points[i].X > maxX)
				{
					maxX = points[i].X;
				}

				if (points[i].Y < minY)
				{
					minY = points[i].Y;
				}
				else if (points[i].Y > maxY)
				{
					maxY = points[i].Y;
				}
			}

			return new RectangleF(minX, minY, (float) Math.Abs(maxX - minX), (float) Math.Abs(maxY - minY));
		}
	}
}
