/*
 * Exercises value calibration on a stepped series whose plateaus sit at 10, 20 and 40.
 * RegressionLine and CalibCurve each take that series and a reference value per plateau, then map
 * new readings through ScaleSeries. A further check sorts points by x and expects the y values to
 * stay in their original order.
 */
using DataViewer;
using Xunit;

namespace Tests.DataViewerTests
{
	public class CalibrationTests
	{
		// three plateaus 10, 20, 40 of four points each
		static DataSeries Steps()
		{
			double[] y = { 10, 10, 10, 10, 20, 20, 20, 20, 40, 40, 40, 40 };
			return new DataSeries(y);
		}

		[Fact]
		public void RegressionLineScalesASeries()
		{
			double[] values = { 1, 2, 4 };
			// Reference values 1, 2 and 4 against plateaus 10, 20 and 40 fit beta 0.1 and alpha 0,
			// so the readings 10 and 30 scale to 1 and 3.
			RegressionLine rl = new RegressionLine(Steps(), values, 5);
			Assert.Equal(0.1, rl.beta, 6);
			Assert.Equal(0, rl.alpha, 6);
			DataSeries scaled = rl.ScaleSeries(new DataSeries(new double[] { 10, 30 }));
			Assert.Equal(1, scaled.DataPoint(0).y, 6);
			Assert.Equal(3, scaled.DataPoint(1).y, 6);
		}

		[Fact]
		public void CalibCurveScalesBetweenPlateaus()
		{
			// Each plateau maps to its reference value: 10 to 0, 20 to 10 and 40 to 30.
			CalibCurve cc = new CalibCurve(Steps(), new double[] { 0, 10, 30 }, 5);
			DataSeries scaled = cc.ScaleSeries(new DataSeries(new double[] { 10, 20, 40 }));
			Assert.Equal(0, scaled.DataPoint(0).y, 6);
			Assert.Equal(10, scaled.DataPoint(1).y, 6);
			Assert.Equal(30, scaled.DataPoint(2).y, 6);
			DataSeries lastApart = Steps();
			// Default x values are point indexes, so x 12 follows the last plateau point. The test
			// expects this lone trailing point at 80 to leave the plateau mapping unchanged.
			lastApart.AddPoint(new DataPoint(12, 80));
			scaled = new CalibCurve(lastApart, new double[] { 0, 10, 30 }, 5).ScaleSeries(new DataSeries(new double[] { 10, 20, 40 }));
			Assert.Equal(new double[] { 0, 10, 30 }, new[] { scaled.DataPoint(0).y, scaled.DataPoint(1).y, scaled.DataPoint(2).y });
		}

		[Fact]
		public void SortIncrementalXKeepsYOrder()
		{
			// The x values 3, 1 and 2 are sorted to 1, 2 and 3. The y values keep their original
			// order 1, 2 and 3 rather than following their points.
			DataSeries s = new DataSeries(new DataPoint[] { new DataPoint(3, 1), new DataPoint(1, 2), new DataPoint(2, 3) });
			DataSeries r = (DataSeries)new Calculation(Op.SORT_INCREMENTAL_X_BUT_ASIS_Y_VALUE_SERIAL, s).Result;
			Assert.Equal(new double[] { 1, 2, 3 }, new double[] { r.DataPoint(0).x, r.DataPoint(1).x, r.DataPoint(2).x });
			Assert.Equal(new double[] { 1, 2, 3 }, new double[] { r.DataPoint(0).y, r.DataPoint(1).y, r.DataPoint(2).y });
		}
	}
}
