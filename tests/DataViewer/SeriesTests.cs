/*
 * Covers DataSeries and SeriesCollection. DataSeries checks look points up by x, time and y,
 * interpolate, sort and add or remove points. SeriesCollection checks round-trip through binary
 * streams and files and trim series to a shared x range. Other collection checks cover merging, x
 * modes that borrow another series' values, resampling to common time units and phase, and overall
 * statistics. Series built from a bare value array get point indexes as x unless a step and start
 * are given.
 */
using System;
using System.IO;
using DataViewer;
using Xunit;
using static Tests.DataViewerTests.Helpers;

namespace Tests.DataViewerTests
{
	public class SeriesTests
	{
		static DataSeries Line(double x0, double step, int count, string name)
		{
			DataPoint[] p = new DataPoint[count];
			// The y value equals the x value, so trimming and merging can be read off either
			// coordinate.
			for (int i = 0; i < count; i++) p[i] = new DataPoint(x0 + i * step, x0 + i * step);
			return new DataSeries(p, name);
		}

		[Fact]
		public void SeriesIsBuiltSortedAndSearched()
		{
			DataSeries s = new DataSeries(new DataPoint[] { new DataPoint(10, 3), new DataPoint(12, 1), new DataPoint(14, 2), new DataPoint(16, 0) });
			s.TimeUnit = 1;
			Assert.Equal(12, s.DataPointByX(2).x);
			// Time 15 lies halfway between 14 and 16, and the point at 14 is returned.
			Assert.Equal(14, s.DataPointByTime(15).x);
			Assert.Equal(16, s.DataPointByY(0).x);
			// Halfway between (12, 1) and (14, 2), interpolation gives 1.5.
			Assert.Equal(1.5, s.GetApproximateDataValue(13));
			s.SortByY();
			Assert.Equal(new double[] { 0, 1, 2, 3 }, Ys(s));
			// Sorting by y carries each point's x along with it.
			Assert.Equal(new double[] { 16, 12, 14, 10 }, Xs(s));
			s.SortByX();
			Assert.Equal(new double[] { 10, 12, 14, 16 }, Xs(s));
			Assert.True(s.Clone().Equals(s));

			// Values with step 2 and start 100 get x 100, 102 and 104.
			DataSeries t = new DataSeries(new double[] { 5, 6, 7 }, 2, 100);
			Assert.Equal(102, t.DataPointByX(2).x);
			Assert.Equal(new double[] { 100, 102, 104 }, Xs(t));
			// With step 3 from 100, x 104 falls between 103 and 106, and the point at 103 is
			// expected.
			Assert.Equal(103, new DataSeries(new double[] { 5, 6, 7, 8 }, 3, 100).DataPointByXNotSpec(104).x);
		}

		[Fact]
		public void PointsAreAddedAndRemovedWithTheirText()
		{
			DataSeries s = new DataSeries(new double[] { 1, 2, 3 }, 10, 100);
			DataPoint p = new DataPoint(130, 4, false);
			p.Text = "event";
			p.Text2 = "link";
			s.AddPoint(p);
			DataPoint back = s.DataPoint(3);
			Assert.Equal(130, back.x);
			// The false third argument is kept as Original false.
			Assert.False(back.Original);
			Assert.Equal("event", back.Text);
			Assert.Equal("link", back.Text2);
			s.RemovePoint(1);
			// Removing index 1 drops the value 2, and the event text moves along with its point.
			Assert.Equal(new double[] { 1, 3, 4 }, Ys(s));
			Assert.Equal("event", s.DataPoint(2).Text);
			s.SortByY();
			s.AddPoint(new DataPoint(140, 0));
			// After SortByY, AddPoint still appends at the end.
			Assert.Equal(140, s.DataPoint(3).x);

			DataPoint one = new DataPoint(5, 6);
			one.Text2 = "t2";
			one.Obj = "o";
			DataSeries single = new DataSeries(new DataPoint[] { one });
			Assert.Equal("t2", single.DataPoint(0).Text2);
			Assert.Equal("o", single.DataPoint(0).Obj);
			Assert.Equal("t2", one.Clone().Text2);
			Assert.Equal("o", one.Clone().Obj);
			DataSeries gap = new DataSeries(new[] { new DataPoint(0, 0), new DataPoint(1, 1), new DataPoint(3, 3), new DataPoint(4, 4) });
			Assert.Equal(new double[] { 1, 3 }, Xs(gap.CreateFromOffsets(1, 3)));
		}

		[Fact]
		public void CollectionIsSavedAndReadBack()
		{
			SeriesCollection sc = new SeriesCollection("c");
			sc.AddSeriesNoTrim(Line(0, 1, 5, "a"));
			sc.AddSeriesNoTrim(Line(2, 2, 3, "b"));
			MemoryStream ms = new MemoryStream();
			sc.SaveToFileStream(new BinaryWriter(ms));
			ms.Position = 0;
			SeriesCollection back = new SeriesCollection();
			back.ReadFromFileStream(new BinaryReader(ms));
			Assert.Equal("c", back.Name);
			Assert.Equal(2, back.SeriesCount);
			Assert.True(back.Series(0).Equals(sc.Series(0)));
			Assert.True(back.Series(1).Equals(sc.Series(1)));
			back.Series(1).RemovePoint(0);
			// A series read back from a stream can still have points removed.
			Assert.Equal(2, back.Series(1).PointsCount);

			string file = Path.GetTempFileName();
			sc.SaveToFile(file);
			SeriesCollection fromFile = new SeriesCollection();
			using (BinaryReader br = new BinaryReader(File.OpenRead(file)))
				fromFile.ReadFromFileStream(br);
			File.Delete(file);
			Assert.True(fromFile.Series(1).Equals(sc.Series(1)));
			Assert.ThrowsAny<IOException>(() => sc.SaveToFile(Path.Combine(file, "missing", "c")));
			// A MemoryStream wrapped around a fixed 10-byte array can't grow, so writing the
			// series throws NotSupportedException.
			Assert.Throws<NotSupportedException>(() => sc.Series(0).SaveToFileStream(new BinaryWriter(new MemoryStream(new byte[10]))));
			ms = new MemoryStream();
			sc.Series(0).SaveToFileStream(new BinaryWriter(ms));
			// Only the first 20 bytes are offered, so reading the series runs past the end and
			// throws EndOfStreamException.
			Assert.Throws<EndOfStreamException>(() => new DataSeries(true).ReadFromFileStream(new BinaryReader(new MemoryStream(ms.ToArray(), 0, 20))));
		}

		[Fact]
		public void CollectionsAreTrimmedMergedAndCombined()
		{
			SeriesCollection sc = new SeriesCollection("c");
			sc.AddSeries(Line(0, 1, 10, "a"));
			sc.AddSeries(Line(3, 1, 10, "b"));
			// AddSeries trims every series to the x range they share. Here 0..9 and 3..12 overlap
			// on 3..9, leaving 7 points in each.
			Assert.Equal(new double[] { 3, 4, 5, 6, 7, 8, 9 }, Xs(sc.Series(0)));
			Assert.Equal(7, sc.Series(1).PointsCount);

			// TrimTo returns a new collection; the original keeps its 7 points.
			SeriesCollection cut = sc.TrimTo(new DiX(4, 6));
			Assert.Equal(new double[] { 4, 5, 6 }, Xs(cut.Series(1)));
			Assert.Equal(7, sc.MaxPoints());

			SeriesCollection other = new SeriesCollection("d");
			other.AddSeriesNoTrim(Line(0, 1, 2, "x"));
			System.Collections.ArrayList both = new System.Collections.ArrayList { sc, other };
			SeriesCollection merged = SeriesCollection.MergeWithCollections(false, both);
			Assert.Equal(3, merged.SeriesCount);
			Assert.Equal(2, merged.MinPoints());
			// TrimByPointsNumber cuts every series to the smallest count, which is 2.
			Assert.Equal(2, merged.TrimByPointsNumber().Series(0).PointsCount);

			SeriesCollection combined = SeriesCollection.CombineCollections(both);
			Assert.Equal(1, combined.SeriesCount);
			// Combining keeps the x values of all the series in one sorted series. The x value 2
			// is absent because no series holds it.
			Assert.Equal(new double[] { 0, 1, 3, 4, 5, 6, 7, 8, 9 }, Xs(combined.Series(0)));
		}

		[Fact]
		public void XModeTakesXFromAnotherSeries()
		{
			SeriesCollection sc = new SeriesCollection();
			sc.AddSeriesNoTrim(new DataSeries(new double[] { 1, 2, 3 }));
			sc.AddSeriesNoTrim(new DataSeries(new double[] { 30, 10, 20 }));
			sc.AddSeriesNoTrim(new DataSeries(new double[] { 7, 8, 9 }));
			// Mode 1 uses series 1's values 30, 10 and 20 as x. Series 0 is then reported sorted
			// by that x: (10, 2), (20, 3), (30, 1).
			sc.SetXMode(1);
			Assert.Equal(new double[] { 10, 20, 30 }, Xs(sc.GetModeXSeries(0)));
			Assert.Equal(new double[] { 2, 3, 1 }, Ys(sc.GetModeXSeries(0)));
			sc.RemoveSeries(0);
			// Removing series 0 moves the x-mode index from 1 to 0, so it still follows the same
			// series.
			Assert.Equal(0, sc.DataXMode);
			Assert.Equal(new double[] { 8, 9, 7 }, Ys(sc.GetModeXSeries(1)));
			sc.SetXMode(SeriesCollection.TIME_AS_X);
			// TIME_AS_X restores the original point order.
			Assert.Equal(new double[] { 7, 8, 9 }, Ys(sc.Series(1)));

			SeriesCollection xs = sc.CreateXCollection();
			SeriesCollection shifted = new Calculations().DoCalcOnX(Calculation.ID_ADD, sc, 100);
			Assert.Equal(new double[] { 100, 101, 102 }, Xs(shifted.Series(1)));
			Assert.Equal(3, xs.Series(0).PointsCount);

			sc.SetXMode(0);
			// Imprint writes series 0's values into the other series as their x values, so they
			// stay after the mode changes.
			sc.Imprint();
			Assert.True(sc.Imprinted);
			Assert.Equal(new double[] { 10, 20, 30 }, Xs(sc.Series(1)));
			sc.ToRelativeTime();
			Assert.Equal(0, sc.Series(1).StartTime);
			sc.ToPointsOrder();
			// ToPointsOrder replaces x with point indexes. That holds even for a series whose time
			// unit is 3.
			Assert.Equal(new double[] { 0, 1, 2 }, Xs(sc.Series(1)));
			SeriesCollection units = new SeriesCollection();
			units.AddSeriesNoTrim(new DataSeries(new double[] { 5, 6, 7 }, 3, 100));
			units.ToPointsOrder();
			Assert.Equal(new double[] { 0, 1, 2 }, Xs(units.Series(0)));

			DataPoint[] p = new DataPoint[4];
			for (int i = 0; i < 4; i++) p[i] = new DataPoint(i, i) { Text = "abcd".Substring(i, 1) };
			SeriesCollection texts = new SeriesCollection();
			texts.AddSeriesNoTrim(new DataSeries(new double[] { 30, 10, 40, 20 }));
			texts.AddSeriesNoTrim(new DataSeries(p, "t"));
			texts.SetXMode(0);
			texts.SetXMode(SeriesCollection.TIME_AS_X);
			// Text labels stay with their points through an x-mode switch and back.
			for (int i = 0; i < 4; i++) Assert.Equal("abcd".Substring(i, 1), texts.Series(1).DataPoint(i).Text);
		}

		[Fact]
		public void SeriesAreResampledToCommonTimeUnitsAndPhase()
		{
			SeriesCollection sc = new SeriesCollection();
			DataSeries coarse = new DataSeries(new double[] { 0, 4, 8 }, 4, 0);
			DataSeries fine = new DataSeries(new double[] { 0, 1, 2, 3, 4 }, 2, 0);
			// The coarse series is resampled to time unit 2. Its new points at x 2 and 6 get y 2
			// and 6 and are marked as not original.
			sc.AdjustTimeUnitsM(coarse, fine);
			Assert.Equal(2, coarse.TimeUnit);
			Assert.Equal(new double[] { 0, 2, 4, 6, 8 }, Xs(coarse));
			Assert.Equal(new double[] { 0, 2, 4, 6, 8 }, Ys(coarse));
			Assert.False(coarse.DataPoint(1).Original);
			coarse.SortByY();

			DataSeries a = Line(100, 1, 6, "a");
			DataSeries b = Line(102, 1, 4, "b");
			// Series already on the same grid keep their point counts.
			sc.AdjustPhaseM(a, b);
			Assert.Equal(6, a.PointsCount);
			Assert.Equal(4, b.PointsCount);
			// The second series starts at 11, which is off the first series' even grid.
			DataSeries early = new DataSeries(new double[] { 0, 2, 4 }, 2, 0), late = new DataSeries(new double[] { 1, 2 }, 2, 11);
			// The call must return within five seconds, and the first series' time unit is then
			// expected to be 1.
			Assert.True(System.Threading.Tasks.Task.Run(() => sc.AdjustPhaseM(early, late)).Wait(5000));
			Assert.Equal(1, early.TimeUnit);
		}

		[Fact]
		public void CollectionStatistics()
		{
			SeriesCollection sc = new SeriesCollection();
			sc.AddSeriesNoTrim(new DataSeries(new DataPoint[] { new DataPoint(5, 1), new DataPoint(6, 2), new DataPoint(7, 3) }));
			sc.AddSeriesNoTrim(new DataSeries(new DataPoint[] { new DataPoint(2, -5), new DataPoint(9, 20) }));
			Assert.Equal(-5, sc.MinValue());
			Assert.Equal(20, sc.MaxValue());
			// Among 1, 2, 3, -5 and 20, the smallest absolute value is 1.
			Assert.Equal(1, sc.MinAbsValue());
			Assert.Equal(20, sc.MaxAbsValue());
			Assert.Equal(2, sc.SmallestTime());
			Assert.Equal(9, sc.LargestTime());
			Assert.Equal(3, sc.MaxPoints());
			Assert.Equal(2, sc.MinPoints());
		}
	}
}
