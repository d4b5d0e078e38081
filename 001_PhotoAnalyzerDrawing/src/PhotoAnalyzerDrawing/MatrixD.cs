/*
 * Holds a 2D affine transform as six doubles and builds translation, rotation and scaling
 * transforms from the identity. The multiplication operator composes two transforms, and Rotate,
 * Translate and Scale multiply the current matrix on the right by a new one. TransformPoint
 * applies the result to single points or arrays.
 */
using System;

namespace PhotoAnalyzerDrawing
{
	internal struct MatrixD
	{
		/// <summary>
		/// Layout: x' = mV0*x + mV1*y + mV4 and y' = mV2*x + mV3*y + mV5, so mV4 and mV5 hold the
		/// translation.
		/// </summary>
		double mV0;
		double mV1;
		double mV2;
		double mV3;
		double mV4;
		double mV5;

		public static MatrixD Translation(PointD offset)
		{
			return Translation(offset.X, offset.Y);
		}
		public static MatrixD Translation(double dx, double dy)
		{
			MatrixD m = MatrixD.Identity;
			m.mV4 = dx;
			m.mV5 = dy;
			return m;
		}

		public static MatrixD Rotation(double angleInDegrees)
		{
			MatrixD result = MatrixD.Identity;
			double siny, cosy;
			// Angles of 360 or more in size are folded into [0, 360): 450 becomes 90, and -450
			// becomes -450 + 2*360 = 270.
			if (angleInDegrees >= 360 || angleInDegrees <= -360)
				angleInDegrees -= Math.Floor((angleInDegrees / 360.0)) * 360;
			// Zero and quarter turns use exact sine and cosine, because Math.Cos(Math.PI / 2) is
			// not exactly 0 and would leave tiny nonzero entries.
			if (angleInDegrees == 0)
			{
				siny = 0;
				cosy = 1;
			}
			else if (angleInDegrees > 0)
			{
				if (angleInDegrees == 90)
				{
					siny = 1;
					cosy = 0;
				}
				else if (angleInDegrees == 180)
				{
					siny = 0;
					cosy = -1;
				}
				else if (angleInDegrees == 270)
				{
					siny = -1;
					cosy = 0;
				}
				else
				{
					double angle = angleInDegrees / 180 * Math.PI;
					siny = Math.Sin(angle);
					cosy = Math.Cos(angle);
				}
			}
			else
			{
				if (angleInDegrees == -90)
				{
					siny = -1;
					cosy = 0;
				}
				else if (angleInDegrees == -180)
				{
					siny = 0;
					cosy = -1;
				}
				else if (angleInDegrees == -270)
				{
					siny = 1;
					cosy = 0;
				}
				else
				{
					double angle = angleInDegrees / 180 * Math.PI;
					siny = Math.Sin(angle);
					cosy = Math.Cos(angle);
				}
			}
			// With 90 degrees, cos is 0 and sin is 1, so the point (1, 0) maps to (0, -1).
			result.mV0 = cosy;
			result.mV1 = siny;
			result.mV2 = -siny;
			result.mV3 = cosy;
			return result;
		}

		public static MatrixD Scaling(double sx, double sy)
		{
			MatrixD m = Identity;
			m.mV0 = sx;
			m.mV3 = sy;
			return m;
		}

		/// <summary>
		/// Because of the operand order, the new rotation is applied to a point before the existing
		/// transform: Translation(10, 0).Rotate(90) maps (1, 0) to (0, -1) and then to (10, -1).
		/// </summary>
		public MatrixD Rotate(double angleInDegrees)
		{
			return this * MatrixD.Rotation(angleInDegrees);
		}
		public MatrixD Translate(double dx, double dy)
		{
			return this * MatrixD.Translation(dx, dy);
		}
		public MatrixD Scale(double sx, double sy)
		{
			return this * MatrixD.Scaling(sx, sy);
		}
		/// <summary>
		/// The product applies b first and then a: (a * b).TransformPoint(p) equals
		/// a.TransformPoint(b.TransformPoint(p)).
		/// </summary>
		public static MatrixD operator *(MatrixD a, MatrixD b)
		{
			MatrixD result = MatrixD.Identity;
			result.mV0 = a.mV0 * b.mV0 + a.mV1 * b.mV2;
			result.mV1 = a.mV0 * b.mV1 + a.mV1 * b.mV3;
			result.mV2 = a.mV2 * b.mV0 + a.mV3 * b.mV2;
			result.mV3 = a.mV2 * b.mV1 + a.mV3 * b.mV3;
			result.mV4 = a.mV0 * b.mV4 + a.mV1 * b.mV5 + a.mV4;
			result.mV5 = a.mV2 * b.mV4 + a.mV3 * b.mV5 + a.mV5;
			return result;
		}

		public PointD TransformPoint(PointD point)
		{
			return new PointD(mV0 * point.X + mV1 * point.Y + mV4, mV2 * point.X + mV3 * point.Y + mV5);
		}
		public PointD[] TransformPoints(PointD[] points)
		{
			if (points == null)
				throw new ArgumentNullException("points");
			PointD[] result = new PointD[points.Length];
			for (int i = 0; i < points.Length; i++)
				result[i] = TransformPoint(points[i]);
			return result;
		}

		public MatrixD(double v0, double v1, double v2, double v3, double v4, double v5)
		{
			mV0 = v0;
			mV1 = v1;
			mV2 = v2;
			mV3 = v3;
			mV4 = v4;
			mV5 = v5;
		}

		public bool IsIdentity
		{
			get
			{
				// Exact comparison, so a product that only rounds to the identity reports false.
				return mV0 == 1 && mV1 == 0 && mV2 == 0 && mV3 == 1 && mV4 == 0 && mV5 == 0;
			}
		}

		public static readonly MatrixD Identity = new MatrixD(1, 0, 0, 1, 0, 0);
	}
}
