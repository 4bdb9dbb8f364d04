/*
 * Shared test helpers that read a series' coordinates in point order and compare bitmaps pixel by
 * pixel. SamePixels returns false on any size mismatch or at the first pixel that differs.
 */
using System.Drawing;
using DataViewer;

namespace Tests.DataViewerTests
{
	static class Helpers
	{
		public static double[] Ys(DataSeries s)
		{
			double[] r = new double[s.PointsCount];
			for (int i = 0; i < r.Length; i++) r[i] = s.DataPoint(i).y;
			return r;
		}

		public static double[] Xs(DataSeries s)
		{
			double[] r = new double[s.PointsCount];
			for (int i = 0; i < r.Length; i++) r[i] = s.DataPoint(i).x;
			return r;
		}

		public static bool SamePixels(Bitmap a, Bitmap b)
		{
			if (a.Width != b.Width || a.Height != b.Height) return false;
			for (int y = 0; y < a.Height; y++)
				for (int x = 0; x < a.Width; x++)
					if (a.GetPixel(x, y) != b.GetPixel(x, y)) return false;
			return true;
		}
	}
}
