using System.Collections.Generic;

namespace PhotoAnalyzerDrawing
{
	/// <summary>
	/// Allows to sequentially accumulate bounds of points and rectangles.
	/// </summary>
	internal class BoundsCalculator
	{
		private bool mFirst = true;
		private double mMinX;
		private double mMinY;
		private double mMaxX;
		private double mMaxY;


		/// <summary>
		/// Result bounds of all processed geometry.
		/// </summary>
		public RectangleD Result
		{
			get
			{
				// Before any Add all fields are zero, so the result is an empty rectangle at the
				// origin.
				return new RectangleD(mMinX, mMinY, mMaxX - mMinX, mMaxY - mMinY);
			}
		}


		/// <summary>
		/// Include <paramref name="pt"/> to bounds accumulator.
		/// Only points are relevant, bounds accumulator is always created after at least 1 point added.
		/// </summary>
		public void Add(PointD pt)
		{
			if(mFirst)
			{
				// The first point seeds both the min and max values, so the initial zeros never
				// get into the result.
				mMinX = mMaxX = pt.X;
				mMinY = mMaxY = pt.Y;
				mFirst = false;
				return;
			}

			mMinX = System.Math.Min(mMinX, pt.X);
			mMaxX = System.Math.Max(mMaxX, pt.X);
			mMinY = System.Math.Min(mMinY, pt.Y);
			mMaxY = System.Math.Max(mMaxY, pt.Y);
		}


		/// <summary>
		/// Include <paramref name="rect"/> to bounds accumulator.
		/// </summary>
		public void Add(RectangleD rect)
		{
			Add(rect.Location);
			// Only the two opposite corners are needed: location (1,2) with size (3,4) adds (1,2)
			// and (4,6).
			Add(rect.Location + rect.Size);
		}


		/// <summary>
		/// Include all <code>IEnumerable<PointD></code> items to bounds accumulator.
		/// </summary>
		public void Add(IEnumerable<PointD> points)
		{
			foreach(var pt in points)
			{
				Add(pt);
			}
		}


		/// <summary>
		/// Include all <code>IEnumerable<RectangleD></code> items to bounds accumulator.
		/// </summary>
		public void Add(IEnumerable<RectangleD> rects)
		{
			foreach(var rect in rects)
			{
				Add(rect);
			}
		}
	}
}
