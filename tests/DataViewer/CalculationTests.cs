/*
 * xUnit tests for DataViewer's Calculation operations on one series, two series, a constant or a
 * list of ranges, and for Calculations, which applies an operation to every series of a
 * collection. Inputs are small series with x equal to the point index, or samples of a known
 * function such as a line or an exponential curve, so each expected value can be worked out by
 * hand. Each test runs an operation by its ID constant, takes Result as a DataSeries or a model
 * object, and compares the x and y values read out by the Xs and Ys helpers.
 */
using System;
using System.Collections;
using DataViewer;
using Xunit;
using static Tests.DataViewerTests.Helpers;

namespace Tests.DataViewerTests
{
	public class CalculationTests
	{
		/// <summary>
		/// Builds a series named "s" whose x is the point index, so Series(5, 7) holds (0, 5) and
		/// (1, 7).
		/// </summary>
		static DataSeries Series(params double[] y)
		{
			DataPoint[] p = new DataPoint[y.Length];
			for (int i = 0; i < y.Length; i++) p[i] = new DataPoint(i, y[i]);
			return new DataSeries(p, "s");
		}

		/// <summary>
		/// Samples f at x = 0 to count - 1, e.g. a line, where any exact smoothing must give the
		/// same values back.
		/// </summary>
		static DataSeries Of(Func<double, double> f, int count)
		{
			DataPoint[] p = new DataPoint[count];
			for (int i = 0; i < count; i++) p[i] = new DataPoint(i, f(i));
			return new DataSeries(p, "f");
		}

		/// <summary>
		/// Runs one operation and casts Result to a series; the first overload passes a number such
		/// as a window size, bin size or constant.
		/// </summary>
		static DataSeries Run(int id, DataSeries s, double v) { return (DataSeries)new Calculation(id, s, v).Result; }
		static DataSeries Run(int id, DataSeries s) { return (DataSeries)new Calculation(id, s).Result; }

		[Fact]
		public void ArithmeticByAConstantAndBetweenSeries()
		{
			DataSeries s = Series(1, 2, 4);
			Assert.Equal(new double[] { 3, 4, 6 }, Ys(Run(Calculation.ID_ADD, s, 2)));
			Assert.Equal(new double[] { -1, 0, 2 }, Ys(Run(Calculation.ID_SUB, s, 2)));
			Assert.Equal(new double[] { 2, 4, 8 }, Ys(Run(Calculation.ID_MUL, s, 2)));
			Assert.Equal(new double[] { 0.5, 1, 2 }, Ys(Run(Calculation.ID_DIV, s, 2)));
			Assert.Equal(new double[] { 1, 4, 16 }, Ys(Run(Calculation.ID_POWER, s, 2)));
			// A log to base 2 of 1, 2 and 4 gives 0, 1 and 2.
			Assert.Equal(new double[] { 0, 1, 2 }, Ys(Run(Calculation.ID_LOG, s, 2)));
			DataSeries t = Series(1, 1, 2, 5);
			// With series of 3 and 4 points the result keeps only 3, the shorter length, and pairs
			// points by index: 1+1, 2+1, 4+2.
			Assert.Equal(new double[] { 2, 3, 6 }, Ys((DataSeries)new Calculation(Calculation.ID_ADD, s, t).Result));
			Assert.Equal(new double[] { 0, 1, 2 }, Ys((DataSeries)new Calculation(Calculation.ID_SUB, s, t).Result));
			Assert.Equal(new double[] { 1, 2, 8 }, Ys((DataSeries)new Calculation(Calculation.ID_MUL, s, t).Result));
			Assert.Equal(new double[] { 1, 2, 2 }, Ys((DataSeries)new Calculation(Calculation.ID_DIV, s, t).Result));
			Assert.Equal(7.0, (double)new Calculation(Calculation.ID_SUM, s).Result);
			// The sum is 1 + 2 + 4 = 7 and the average 7/3.
			Assert.Equal(7.0 / 3, (double)new Calculation(Calculation.ID_AVERAGE, s).Result, 9);
		}

		[Fact]
		public void SmoothingsKeepLinesAndAverage()
		{
			DataSeries line = Of(x => 3 + 2 * x, 60), flat = Of(x => 7, 60);
			for (int v = 3; v <= 12; v++)
			{
				DataSeries sl = Run(Calculation.ID_SM_SG, line, v), sf = Run(Calculation.ID_SM_SG, flat, v);
				// Points closer than v to either end are not checked, since the window there does
				// not fit inside the series.
				for (int i = v; i < 60 - v; i++)
				{
					Assert.Equal(3 + 2 * i, sl.DataPoint(i).y, 6);
					Assert.Equal(7, sf.DataPoint(i).y, 6);
				}
			}
			DataSeries moving = Run(Calculation.ID_SM_M_AVERAGE, line, 3);
			Assert.Equal(line.PointsCount, moving.PointsCount);
			// Bins of 3 over x 0 to 6 give (0,1,2) with mean 1, (3,4,5) with mean 4 and the
			// leftover (6) with 6, for both x and y.
			DataSeries bins = Run(Calculation.ID_SM_AVERAGE, Series(0, 1, 2, 3, 4, 5, 6), 3);
			Assert.Equal(new double[] { 1, 4, 6 }, Xs(bins));
			Assert.Equal(new double[] { 1, 4, 6 }, Ys(bins));
			// This averaging keeps all seven points instead of one a bin.
			Assert.Equal(7, Run(Calculation.ID_AVERAGE_KEEP_PTS, Series(0, 1, 2, 3, 4, 5, 6), 3).PointsCount);
		}

		[Fact]
		public void SavitzkyGolayDerivativeGivesTheSlope()
		{
			DataSeries line = Of(x => 3 + 2 * x, 60), flat = Of(x => 7, 60);
			for (int v = 2; v <= 12; v++)
			{
				DataSeries dl = Run(Calculation.ID_SG_DERIVATIVE, line, v), df = Run(Calculation.ID_SG_DERIVATIVE, flat, v);
				for (int i = v; i < 60 - v; i++)
				{
					Assert.Equal(2, dl.DataPoint(i).y, 6);
					Assert.Equal(0, df.DataPoint(i).y, 6);
				}
			}
		}

		[Fact]
		public void DifferentiateIntegrateAndPointOps()
		{
			DataSeries s = Series(0, 2, 6, 12);
			// The differences are 2, 4 and 6; the result keeps four points, with the first
			// difference given twice.
			Assert.Equal(new double[] { 2, 2, 4, 6 }, Ys(Run(Calculation.ID_DIFF, s)));
			// The expected values for integrating a constant 2 end with a 0 in the last place.
			Assert.Equal(new double[] { 2, 2, 2, 0 }, Ys(Run(Calculation.ID_INT, Series(2, 2, 2, 2))));
			Assert.Equal(new double[] { 2, 2, 4, 6 }, Ys(Run(Calculation.ID_PT_DELTA, s)));
			Assert.Equal(new double[] { 1, 2, 3 }, Ys(Run(Calculation.ID_ABS, Series(-1, 2, -3))));
			Assert.Equal(new double[] { 0, 1, 2 }, Ys(Run(Calculation.ID_SQRT, Series(0, 1, 4))));
			DataSeries rl = Run(Calculation.ID_REGRESSION_LINE, Series(1, 3, 5, 7));
			Assert.Equal(7, rl.DataPoint(rl.PointsCount - 1).y, 6);
		}

		[Fact]
		public void EmptyInputsGiveAnEmptySeries()
		{
			DataSeries one = Series(5);
			// A single point has no neighbour to take a difference from, so the result is empty
			// rather than an error.
			Assert.Equal(0, Run(Calculation.ID_DIFF, one).PointsCount);
			Assert.Equal(0, Run(Calculation.ID_PT_DELTA, one).PointsCount);
			// A window or count of 0 gives an empty series for each of these.
			Assert.Equal(0, Run(Calculation.ID_AVERAGE_OF, Series(1, 2), 0).PointsCount);
			Assert.Equal(0, Run(Calculation.ID_SM_AVERAGE, Series(1, 2), 0).PointsCount);
			Assert.Equal(0, Run(Calculation.ID_AVERAGE_KEEP_PTS, Series(1, 2), 0).PointsCount);
			Assert.Equal(0, Run(Calculation.ID_STDDEV_OF, Series(1, 2), 0).PointsCount);
			SeriesCollection sc = new SeriesCollection();
			sc.AddSeriesNoTrim(one);
			// A result with no points is not added to the output collection, so no series come
			// back.
			Assert.Equal(0, new Calculations().DoCalc(Calculation.ID_DIFF, sc).SeriesCount);
		}

		[Fact]
		public void PeaksAreTakenFromTheSignal()
		{
			DataSeries s = Series(0, 1, 2, 1, 0, 1, 2, 1, 0);
			DataSeries all = Run(Calculation.ID_PEAKS, s);
			// The peaks are the top at x 2, the trough at x 4 and the top at x 6.
			Assert.Equal(new double[] { 2, 4, 6 }, Xs(all));
			Assert.Equal(new double[] { 2, 0, 2 }, Ys(all));
			Assert.Equal(new double[] { 2, 2 }, Ys(Run(Calculation.ID_HIGHER_PEAKS, s)));
			Assert.Equal(new double[] { 0 }, Ys(Run(Calculation.ID_LOWER_PEAKS, s)));
			Assert.Equal(new double[] { -2, -2, 2 }, Ys(Run(Calculation.ID_AVERAGE_PEAK_AMPLITUDE, s)));
		}

		[Fact]
		public void RangeOperations()
		{
			DataPoint[] p = new DataPoint[10];
			// Points one hour apart with y = 10 × index; each DiX below is a range of x in
			// seconds.
			for (int i = 0; i < 10; i++) p[i] = new DataPoint(i * 3600, i * 10);
			DataSeries s = new DataSeries(p, "h");
			DiX[] r = { new DiX(0, 4 * 3600) };
			Assert.Equal(new double[] { 10, 10 }, Ys((DataSeries)new Calculation(Calculation.ID_DIX_DELTA, s, r).Result));
			Assert.Equal(new double[] { 20, 20 }, Ys((DataSeries)new Calculation(Calculation.ID_DELTA_SUM, s, new[] { r[0], new DiX(5 * 3600, 9 * 3600) }).Result));
			// A range from 0 to 2 hours gives no result points.
			Assert.Equal(0, ((DataSeries)new Calculation(Calculation.ID_DELTA_SUM, s, new[] { new DiX(0, 2 * 3600) }).Result).PointsCount);
			Assert.Equal(new double[] { 20, 20 }, Ys((DataSeries)new Calculation(Calculation.ID_DELTA_NO_AVG, s, r).Result));
			// The range from 0 to 4 hours removes three of the ten points.
			Assert.Equal(7, ((DataSeries)new Calculation(Calculation.ID_EXCLUDE_BETWEEN, s, r).Result).PointsCount);
		}

		[Fact]
		public void CollectionOperations()
		{
			SeriesCollection sc = new SeriesCollection("c");
			sc.AddSeriesNoTrim(Series(10, 10, 10));
			sc.AddSeriesNoTrim(Series(40, 40, 40));
			sc.AddSeriesNoTrim(Series(70, 70, 70));
			// The first series is hidden, so the cascade operations of this Calculations leave it
			// out.
			ArrayList opts = new ArrayList { new SeriesViewOptions(), new SeriesViewOptions(), new SeriesViewOptions() };
			((SeriesViewOptions)opts[0]).Show = false;
			Calculations calc = new Calculations(opts);
			// Only 40 and 70 are used: their sum is 110, their average 55 and 40 − 70 = −30.
			Assert.Equal(110, calc.DoCalc(Calculations.ID_CASCADE_ADD, sc).Series(0).DataPoint(0).y);
			Assert.Equal(55, calc.DoCalc(Calculations.ID_CASCADE_AVERAGE, sc).Series(0).DataPoint(0).y);
			Assert.Equal(-30, calc.DoCalc(Calculations.ID_CASCADE_SUB, sc).Series(0).DataPoint(0).y);

			// Without view options every series takes part.
			Calculations all = new Calculations();
			SeriesCollection tandem = all.DoCalc(Calculations.ID_TANDEM_ADD, sc);
			// Each expected value is three times the series' value: 30, 120 and 210.
			Assert.Equal(new double[] { 30, 120, 210 }, new[] { tandem.Series(0).DataPoint(0).y, tandem.Series(1).DataPoint(0).y, tandem.Series(2).DataPoint(1).y });
			SeriesCollection avg = all.DoCalc(Calculations.ID_AVERAGE_AND_STDDEV, sc);
			// Six series come back from the three given.
			Assert.Equal(6, avg.SeriesCount);
			// 40 is the mean of 10, 40 and 70.
			Assert.Equal(40, avg.Series(3).DataPoint(1).y, 9);
			Assert.Equal(40, all.DoCalc(Calculations.ID_AVERAGE_AND_STDDEV_BCHART, sc).Series(3).DataPoint(1).y, 9);
			SeriesCollection trends = all.DoCalc(Calculations.ID_ADD_TRENDLINES, sc);
			Assert.Equal(6, trends.SeriesCount);
			// The first constant in the array goes with the first series: 10 + 6 = 16.
			Assert.Equal(new double[] { 16, 16, 16 }, Ys(all.DoCalc(Calculation.ID_ADD, sc, new double[] { 6, 4 }).Series(0)));
			// Adding the collection to itself adds matching series: 40 + 40 = 80.
			Assert.Equal(new double[] { 80, 80, 80 }, Ys(all.DoCalc(Calculation.ID_ADD, sc, sc).Series(1)));
			Assert.Equal(new double[] { 15, 15, 15 }, Ys(all.DoCalc(Calculation.ID_ADD, sc, 5.0).Series(0)));
		}

		[Fact]
		public void RegressizeFitsEachBlock()
		{
			DataSeries s = Of(x => 10 + 2 * x, 10);
			// Blocks of 5 over an exact line must give back each point, and all ten points are
			// kept.
			DataSeries r = Run(Calculation.ID_REGRESSIZE, s, 5);
			for (int i = 0; i < 10; i++)
				Assert.Equal(s.DataPoint(i).y, r.DataPoint(i).y, 6);
			Assert.Equal(10, new Regressize(s, 5).Result.PointsCount);
		}

		[Fact]
		public void LinearXFitShiftsAndScalesX()
		{
			// s1 gives the y values; the x values of s2 are mapped onto the x range of s1.
			DataSeries s1 = new DataSeries(new DataPoint[] { new DataPoint(0, 1), new DataPoint(10, 2), new DataPoint(20, 3), new DataPoint(30, 4) });
			DataSeries s2 = new DataSeries(new DataPoint[] { new DataPoint(100, 9), new DataPoint(110, 9), new DataPoint(130, 9), new DataPoint(160, 9) });
			DataSeries r = (DataSeries)new Calculation(Calculation.ID_LINFITX, s1, s2).Result;
			// The x values of s2 from their first point are 0, 10, 30, 60; scaled by 30/60 to the
			// span of s1 they are 0, 5, 15, 30.
			Assert.Equal(new double[] { 0, 5, 15, 30 }, Xs(r));
			Assert.Equal(new double[] { 1, 2, 3, 4 }, Ys(r));
		}

		[Fact]
		public void ExponentialFitAndACiModel()
		{
			double a = 30, b = 36, c = 0.004;
			DataPoint[] p = new DataPoint[25];
			// Exact samples of y = a − b·e^(−c·x) at x = 0, 50, …, 1200, so the fit should find a,
			// b and c again.
			for (int i = 0; i < 25; i++) p[i] = new DataPoint(i * 50, a - b * Math.Exp(-c * i * 50));
			DataSeries s = new DataSeries(p, "aci");
			ACiCurveModelData m = (ACiCurveModelData)new Calculation(Calculation.ID_CI_MODEL, s, 10).Result;
			Assert.Equal(a, m.ABC[0], 2);
			Assert.Equal(b, m.ABC[1], 2);
			Assert.Equal(c, m.ABC[2], 5);
			Assert.Equal(a, m.Amax, 2);
			// y is 0 where e^(−c·x) = a/b, that is at x = ln(b/a)/c.
			Assert.Equal(Math.Log(b / a) / c, m.CompensationCO2, 1);
			// The slope b·c·e^(−c·x) at that zero point is b·c·a/b = a·c.
			Assert.Equal(a * c, m.Ce, 4);
			Assert.Equal(-1, m.StomatalLimitation);
			// The fitted curve has 11 points, one more than the 10 that was passed.
			Assert.Equal(11, m.Fitted.PointsCount);

			SeriesCollection sc = new SeriesCollection();
			sc.AddSeriesNoTrim(s);
			// Fitting with 4 over the range 0 to 600 gives steps of 600/4 = 150, so five points at
			// x 0, 150, 300, 450 and 600.
			SeriesCollection fit = new Calculations().DoCalc(Calculation.ID_EXPO_FIT, sc, 4, new[] { new DiX(0, 600) });
			DataSeries f = fit.Series(0);
			Assert.Equal(new double[] { 0, 150, 300, 450, 600 }, Xs(f));
			Assert.Equal(a - b * Math.Exp(-c * 300), f.DataPoint(2).y, 3);
		}

		[Fact]
		public void TimeFromAFullDate()
		{
			// The expected 60 is the one minute after midnight in the string.
			Assert.Equal(60, new Time().ToSecondUnits("Sat Jan 1 2000 00:01:00"));
		}

		[Fact]
		public void OtherOperationsWithAValue()
		{
			DataSeries s = Series(1.26, 2.71, 3.14, 4.5, 5.2, 6.7, 7.1, 8.9, 9.4, 10.2, 11.8, 12.3);
			// Rounding 1.26 to one decimal gives 1.3.
			Assert.Equal(1.3, Run(Calculation.ID_ROUND_TO, s, 1).DataPoint(0).y, 9);
			Assert.Equal(6, Run(Calculation.ID_DECIMATE, s, 2).PointsCount);
			DataSeries av = Run(Calculation.ID_AVERAGE_OF, Series(1, 2, 3, 4), 4);
			Assert.Equal(2.5, av.DataPoint(0).y, 9);
			// The mean of these eight values is 5 and the squared deviations sum to 32, so 32/8 =
			// 4 and the deviation is 2.
			DataSeries sd = Run(Calculation.ID_STDDEV_OF, Series(2, 4, 4, 4, 5, 5, 7, 9), 8);
			Assert.Equal(2, sd.DataPoint(0).y, 9);
			Assert.Equal(2.0 / 3, Run(Calculation.ID_LIN_DIFF, Series(0, 1, 2, 3, 4, 5), 3).DataPoint(0).y, 9);
			// For these operations only a non-empty result is checked.
			foreach (int id in new[] { Calculation.ID_SM_BRAREVEL_2, Calculation.ID_BRAREVEL_NOISE_FILTER, Calculation.ID_COV })
				Assert.True(Run(id, s, 4).PointsCount > 0);
		}

		[Fact]
		public void OtherOneSeriesOperations()
		{
			DataSeries s = Series(1, 3, 2, 40, 3, 5);
			// Duplicating gives twice the six points.
			Assert.Equal(12, Run(Calculation.ID_DUPLICATE, s).PointsCount);
			// The outlier −50 is replaced by 4, the mean of its neighbours 3 and 5.
			Assert.Equal(new double[] { 1, 3, 4, 5 }, Ys(Run(Calculation.ID_FILTER_RAW_DATA, Series(1, 3, -50, 5))));
			// 1 + 3 + 2 + 40 + 3 + 5 = 54.
			Assert.Equal(54, Run(Calculation.ID_SUM_ALL, s).DataPoint(0).y, 9);
			Assert.Equal(6, Run(Calculation.ID_PTDEV, s).PointsCount);
			DataSeries bars = Run(Calculation.ID_TOBARCHART, s);
			// The six values become ten bar points, and going back gives five values, so the last
			// value, 5, is not recovered.
			Assert.Equal(10, bars.PointsCount);
			Assert.Equal(new double[] { 1, 3, 2, 40, 3 }, Ys(Run(Calculation.ID_BARTODATACHART, bars)));
			// The sign changes between x 1 (−1) and x 2 (1), and a straight line between them is
			// zero at x 1.5.
			Assert.Equal(1.5, Run(Calculation.ID_COMPENSATIONPT, Series(-3, -1, 1, 3)).DataPoint(0).y, 9);
			// Between x 1 (−1) and x 2 (3) the zero lies a quarter of the way along, at x 1.25.
			Assert.Equal(1.25, Run(Calculation.ID_COMPENSATIONPT, Series(-3, -1, 3)).DataPoint(0).y, 9);
			// With no change of sign the result is −1.
			Assert.Equal(-1, Run(Calculation.ID_COMPENSATIONPT, Series(1, 2)).DataPoint(0).y);
			Assert.True(Run(Calculation.ID_FREQUENCY, s).PointsCount > 0);

			DataSeries a = Series(0, 1, 0, 1, 0, 1, 0, 1), b = Series(0, 1, 0, 1, 0, 1, 0, 1);
			DataSeries cc = (DataSeries)new Calculation(Calculation.ID_CROSS_CO, a, b).Result;
			// The two series are the same, so the middle point, taken as the zero-lag value, is 1.
			Assert.Equal(1, cc.DataPoint(cc.PointsCount / 2).y, 9);

			SeriesCollection sc = new SeriesCollection();
			sc.AddSeriesNoTrim(Series(1, 2, 3));
			// The one series is added to each series of the collection: 1+1, 2+2, 3+3.
			Assert.Equal(new double[] { 2, 4, 6 }, Ys(new Calculations().DoCalc(Calculation.ID_ADD, sc, Series(1, 2, 3)).Series(0)));
		}
	}
}
