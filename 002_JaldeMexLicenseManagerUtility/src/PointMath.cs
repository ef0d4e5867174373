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

		/// <summary>
		/// Rotates the point about (0, 0).
		/// </summary>
		public static PointF RotatePoint(PointF centerPoint, double degreeAngle)
		{
			return RotatePoint(centerPoint, new PointF(0f, 0f), degreeAngle);
		}

		public static PointF RotatePoint(PointF centerPoint, PointF origin, double degreeAngle)
		{
			double radians = DegreeToRadian(degreeAngle);
			PointF result = new PointF();
			double x0 = centerPoint.X - origin.X;
			double y0 = centerPoint.Y - origin.Y;

			// With y growing downward, as on screen, a positive angle turns clockwise: (1, 0) at
			// 90 degrees gives about (0, 1).
			result.X = (float) (origin.X + (Math.Cos(radians) * x0 - Math.Sin(radians) * y0));
			result.Y = (float) (origin.Y + (Math.Sin(radians) * x0 + Math.Cos(radians) * y0));

			return result;
		}

		public static void RotatePoints(PointF[] centerPoints, double degreeAngle)
		{
			for (int i = 0; i < centerPoints.Length; i++)
			{
				centerPoints[i] = RotatePoint(centerPoints[i], degreeAngle);
			}
		}

		/// <summary>
		/// Overwrites each point of the array in place.
		/// </summary>
		public static void RotatePoints(PointF[] centerPoints, PointF origin, double degreeAngle)
		{
			for (int i = 0; i < centerPoints.Length; i++)
			{
				centerPoints[i] = RotatePoint(centerPoints[i], origin, degreeAngle);
			}
		}

		/// <summary>
		/// Each value is rounded on its own, with halves going to even: left -20.5 gives -20, and
		/// width 141.4 gives 141.
		/// </summary>
		public static Rectangle GetBounds(PointF[] centerPoints)
		{
			RectangleF bounds = GetBoundsF(centerPoints);
			return new Rectangle(
				(int) Math.Round(bounds.Left),
				(int) Math.Round(bounds.Top),
				(int) Math.Round(bounds.Width),
				(int) Math.Round(bounds.Height));
		}

		/// <summary>
		/// Needs at least one point, since an empty array throws on the first element.
		/// </summary>
		public static RectangleF GetBoundsF(PointF[] centerPoints)
		{
			float minX = centerPoints[0].X;
			float maxX = centerPoints[0].X;
			float minY = centerPoints[0].Y;
			float maxY = centerPoints[0].Y;

			for (int i = 1; i < centerPoints.Length; i++)
			{
				if (centerPoints[i].X < minX)
				{
					minX = centerPoints[i].X;
				}
				else if (centerPoints[i].X > maxX)
				{
					maxX = centerPoints[i].X;
				}

				if (centerPoints[i].Y < minY)
				{
					minY = centerPoints[i].Y;
				}
				else if (centerPoints[i].Y > maxY)
				{
					maxY = centerPoints[i].Y;
				}
			}

			return new RectangleF(minX, minY, (float) Math.Abs(maxX - minX), (float) Math.Abs(maxY - minY));
		}
	}
}
