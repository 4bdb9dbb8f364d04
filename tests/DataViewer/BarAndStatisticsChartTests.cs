/*
 * xUnit tests that drive DataViewer's bar, statistics and line charts through redraws, binary save
 * and load, cloning and error paths, and judge the drawing by counting pixels of exact colours in
 * the bitmaps. The builders give each series a pure red, green, blue or yellow colour, so Count
 * and BarsOf can find one series' pixels without any other colour matching. A chart is redrawn
 * before its FullBmp or Bmp is read, and round trips are judged by comparing two redraws with
 * SamePixels from the shared helpers.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using DataViewer;
using Xunit;
using static Tests.DataViewerTests.Helpers;

namespace Tests.DataViewerTests
{
	public class BarAndStatisticsChartTests
	{
		/// <summary>
		/// Three six-point series; c (9 to 11) lies above a and b, which makes it the top series
		/// for ShowTopSeries.
		/// </summary>
		static SeriesCollection ThreeSeries()
		{
			SeriesCollection sc = new SeriesCollection("bars");
			sc.AddSeriesNoTrim(new DataSeries(new double[] { 1, 2, 3, 4, 5, 6 }, 1, 0) { Name = "a" });
			sc.AddSeriesNoTrim(new DataSeries(new double[] { 2, 3, 4, 5, 6, 7 }, 1, 0) { Name = "b" });
			sc.AddSeriesNoTrim(new DataSeries(new double[] { 9, 9, 10, 10, 11, 11 }, 1, 0) { Name = "c" });
			return sc;
		}

		static BarChart Bars()
		{
			BarChart bc = new BarChart(ThreeSeries(), 500, 400);
			// Pure primary colours, since Count and BarsOf match ARGB exactly and a blended edge
			// pixel would not count.
			Color[] colors = { Color.FromArgb(255, 0, 0), Color.FromArgb(0, 255, 0), Color.FromArgb(0, 0, 255) };
			for (int i = 0; i < 3; i++) ((SeriesViewOptions)bc.sviewoptions[i]).ViewColor = colors[i];
			return bc;
		}

		/// <summary>
		/// Counts pixels whose ARGB equals the colour exactly, so antialiased shades of the colour
		/// are left out.
		/// </summary>
		static int Count(Bitmap b, Color c)
		{
			int n = 0;
			for (int y = 0; y < b.Height; y++)
				for (int x = 0; x < b.Width; x++)
					if (b.GetPixel(x, y).ToArgb() == c.ToArgb()) n++;
			return n;
		}

		// separate runs of columns holding a colour
		static int BarsOf(Bitmap b, Color c)
		{
			// A run is counted when a column holding the colour follows one that does not, e.g.
			// colour in columns 10 to 20 and 30 to 40 gives 2.
			int n = 0;
			bool before = false;
			for (int x = 0; x < b.Width; x++)
			{
				bool has = false;
				for (int y = 0; y < b.Height && !has; y++) has = b.GetPixel(x, y).ToArgb() == c.ToArgb();
				if (has && !before) n++;
				before = has;
			}
			return n;
		}

		static StatisticsChart FromValues()
		{
			// Values are given unsorted (3, 1, 2, 5) with names in the same order, so the tests
			// can see how the chart reorders them by value.
			DataSeries values = new DataSeries(new double[] { 3, 1, 2, 5 });
			ArrayList svo = new ArrayList();
			Color[] colors = { Color.FromArgb(255, 0, 0), Color.FromArgb(0, 255, 0), Color.FromArgb(0, 0, 255), Color.FromArgb(255, 255, 0) };
			foreach (Color c in colors) svo.Add(new SeriesViewOptions(c));
			// The group names items 0 and 3 by their given order, which are "three" and "five".
			ArrayList groups = new ArrayList { new StatisticsGroup(new[] { 0, 3 }, "high", Color.White) };
			return new StatisticsChart(values, svo, groups, new ArrayList { "three", "one", "two", "five" }, "values");
		}

		[Fact]
		public void BarChartDrawsAveragesAndTTestMarks()
		{
			BarChart bc = Bars();
			bc.Redraw(500, 400);
			Assert.True(Count(bc.FullBmp, Color.FromArgb(0, 0, 255)) > 100);
			bc.cviewoptions.MakeTTest = true;
			bc.Redraw(500, 400);
			Assert.True(Count(bc.FullBmp, Color.FromArgb(255, 0, 0)) > 100);
			bc.SetAverageMode(BarChart.AV_ALL_PTS);
			// The average over all points of series c is (9+9+10+10+11+11)/6 = 10.
			Assert.Equal(10, bc.AvData.Series(2).DataPoint(0).y, 9);
			Assert.True(bc.StddevData.Series(2).DataPoint(0).y > 0);
			bc.Redraw(500, 400);
			Assert.True(Count(bc.FullBmp, Color.FromArgb(0, 255, 0)) > 100);

			// Only c, the series with the highest values, stays shown; the two others are hidden.
			bc.ShowTopSeries(1, true);
			Assert.Equal(new[] { false, false, true }, new[] { ((SeriesViewOptions)bc.sviewoptions[0]).Show, ((SeriesViewOptions)bc.sviewoptions[1]).Show, ((SeriesViewOptions)bc.sviewoptions[2]).Show });
			// The upper-case extension checks that the image format is still found from it.
			string file = Path.GetTempFileName() + ".BMP";
			bc.SaveAsImage(file);
			using (Bitmap saved = new Bitmap(file)) Assert.Equal(500, saved.Width);
			File.Delete(file);

			SeriesCollection uneven = new SeriesCollection("uneven");
			uneven.AddSeriesNoTrim(new DataSeries(new double[] { 3, 3, 5, 5, 4, 4 }, 1, 0) { Name = "a" });
			uneven.AddSeriesNoTrim(new DataSeries(new double[] { 6, 6, 2, 2 }, 1, 0) { Name = "b" });
			BarChart ub = new BarChart(uneven, 400, 300);
			((SeriesViewOptions)ub.sviewoptions[0]).ViewColor = Color.FromArgb(255, 0, 0);
			((SeriesViewOptions)ub.sviewoptions[1]).ViewColor = Color.FromArgb(0, 255, 0);
			ub.Redraw(400, 300);
			// The six points of a give three separate red bars and the four points of b two green
			// ones.
			Assert.Equal(3, BarsOf(ub.Bmp, Color.FromArgb(255, 0, 0)));
			Assert.Equal(2, BarsOf(ub.Bmp, Color.FromArgb(0, 255, 0)));
			SeriesCollection single = new SeriesCollection("single");
			single.AddSeriesNoTrim(new DataSeries(new double[] { 7 }) { Name = "one" });
			BarChart sb = new BarChart(single, 400, 300);
			sb.Redraw(400, 300);
			Assert.True(sb.cviewoptions.IsSinglePointChart);
		}

		[Fact]
		public void ChartsOpenDrawingTheSamePixels()
		{
			BarChart bc = Bars();
			((SeriesViewOptions)bc.sviewoptions[1]).Show = false;
			bc.cviewoptions.ChartUnits = "kg";
			bc.Redraw(500, 400);
			MemoryStream ms = new MemoryStream();
			bc.Save(new BinaryWriter(ms));
			ms.Position = 0;
			BarChart bback = new BarChart(new BinaryReader(ms), 500, 400);
			// The hidden series is saved and read back, so all three options come back, not just
			// the two shown.
			Assert.Equal(3, bback.sviewoptions.Count);
			Assert.Equal("kg", bback.cviewoptions.ChartUnits);
			bback.Redraw(500, 400);
			Assert.True(SamePixels(bc.FullBmp, bback.FullBmp));
			ms.Position = 0;
			// Open on a chart that already holds data reads the same stream again and does not add
			// to its series options.
			bback.Open(new BinaryReader(ms));
			Assert.Equal(3, bback.sviewoptions.Count);

			StatisticsChart st = FromValues();
			st.Redraw(500, 400);
			ms = new MemoryStream();
			st.SaveAs(new BinaryWriter(ms));
			ms.Position = 0;
			StatisticsChart sback = new StatisticsChart(new BinaryReader(ms), 500, 400);
			sback.Redraw(500, 400);
			Assert.True(SamePixels(st.FullBmp, sback.FullBmp));

			SeriesCollection sc = ThreeSeries();
			DataChart dc = new DataChart(sc, 500, 400);
			((SeriesViewOptions)dc.sviewoptions[0]).AlwaysSoleScaled = true;
			dc.cviewoptions.GridColor = Color.Orange;
			dc.Redraw();
			ms = new MemoryStream();
			dc.Save(new BinaryWriter(ms));
			ms.Position = 0;
			DataChart dback = new DataChart(new BinaryReader(ms), 500, 400);
			Assert.True(((SeriesViewOptions)dback.sviewoptions[0]).AlwaysSoleScaled);
			dback.Redraw();
			Assert.True(SamePixels(dc.FullBmp, dback.FullBmp));

			// The folder is a fresh GUID that is never created, so each path-based save and open
			// must fail with an IOException.
			string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "chart");
			Assert.ThrowsAny<IOException>(() => bc.Save(missing));
			Assert.ThrowsAny<IOException>(() => st.SaveAs(missing));
			Assert.ThrowsAny<IOException>(() => dc.Save(missing));
			Assert.ThrowsAny<IOException>(() => new StatisticsChart(missing, 500, 400));
			// A MemoryStream over a fixed 40-byte array cannot grow, so writing more than 40 bytes
			// throws NotSupportedException.
			Assert.Throws<NotSupportedException>(() => bc.Save(new BinaryWriter(new MemoryStream(new byte[40]))));
			Assert.Throws<NotSupportedException>(() => dc.Save(new BinaryWriter(new MemoryStream(new byte[40]))));
			ms = new MemoryStream();
			bc.Save(new BinaryWriter(ms));
			// Only the first 40 bytes of a full save are given, so reading runs past the end and
			// the BinaryReader throws EndOfStreamException.
			Assert.Throws<EndOfStreamException>(() => new BarChart(new BinaryReader(new MemoryStream(ms.ToArray(), 0, 40)), 500, 400));
			ms = new MemoryStream();
			st.SaveAs(new BinaryWriter(ms));
			Assert.Throws<EndOfStreamException>(() => new StatisticsChart(new BinaryReader(new MemoryStream(ms.ToArray(), 0, 40)), 500, 400));
		}

		[Fact]
		public void StatisticsChartFromBarChartsAndValues()
		{
			// Statistics chart built from two bar charts; the 18 points of its data come from
			// those two charts.
			StatisticsChart fromBars = new StatisticsChart(new ArrayList { Bars(), Bars() }, 500, 400);
			Assert.Equal(18, fromBars.AllSeriesData.PointsCount);
			fromBars.Average = true;
			fromBars.TTestGroup = 0;
			fromBars.Redraw(500, 400);

			StatisticsChart st = FromValues();
			// Names come back sorted by value: one (1), two (2), three (3), five (5).
			Assert.Equal(new object[] { "one", "two", "three", "five" }, st.AllSeriesNames.ToArray());
			// Groups[1] is the "high" group; its indices follow "three" and "five" to their sorted
			// places 2 and 3.
			Assert.Equal(new[] { 2, 3 }, ((StatisticsGroup)st.Groups[1]).Indices);
			// Value 4 is inserted between three and five at index 3, so "five" and the high
			// group's last index move from 3 to 4.
			st.AddItem("four", 4);
			Assert.Equal(new object[] { "one", "two", "three", "four", "five" }, st.AllSeriesNames.ToArray());
			Assert.Equal(5, st.sviewoptions.Count);
			Assert.Equal("four", ((SeriesViewOptions)st.sviewoptions[3]).Name);
			Assert.Equal(new[] { 2, 4 }, ((StatisticsGroup)st.Groups[1]).Indices);
			Assert.Equal(4, st.AllSeriesData.DataPoint(3).y);
			st.Redraw(600, 400);
			Assert.True(st.cviewoptions.NLaddersFont.Size > 5);
		}

		[Fact]
		public void StatisticsValueAtMouse()
		{
			StatisticsChart st = FromValues();
			st.Redraw(600, 400);
			// First and last columns holding green, the colour of "one"; the break leaves the row
			// loop at the first green pixel of a column.
			int first = -1, last = -1;
			for (int x = 0; x < st.Bmp.Width; x++)
				for (int y = 0; y < st.Bmp.Height; y++)
					if (st.Bmp.GetPixel(x, y).ToArgb() == Color.FromArgb(0, 255, 0).ToArgb())
					{
						if (first < 0) first = x;
						last = x;
						break;
					}
			// The middle column of the green bar is asked for, which must read back the value 1 to
			// one decimal.
			Assert.Equal(1, st.ValueAtMouseX((first + last + 1) / 2), 1); // green is the item of value 1
		}

		[Fact]
		public void ClonesAreIndependent()
		{
			StatisticsChart st = FromValues();
			// Changes to the clone's groups and options must leave the original untouched, so
			// these lists are not shared.
			StatisticsChart sclone = st.Clone();
			((StatisticsGroup)sclone.Groups[1]).Name = "renamed";
			((SeriesViewOptions)sclone.sviewoptions[0]).Show = false;
			Assert.Equal("high", ((StatisticsGroup)st.Groups[1]).Name);
			Assert.True(((SeriesViewOptions)st.sviewoptions[0]).Show);

			BarChart bc = Bars();
			bc.SetAverageMode(3);
			bc.Redraw(500, 400);
			BarChart bclone = bc.Clone();
			bclone.Redraw(500, 400);
			Assert.True(SamePixels(bc.FullBmp, bclone.FullBmp));
			((SeriesViewOptions)bclone.sviewoptions[0]).Show = false;
			Assert.True(((SeriesViewOptions)bc.sviewoptions[0]).Show);
		}

		[Fact]
		public void CollectionBecomesABarChart()
		{
			// Converting the three-series collection keeps all three series and gives a
			// single-point chart.
			BarChart bc = new ChartOps().ConvToBarChart(ThreeSeries());
			Assert.Equal(3, bc.Data.SeriesCount);
			Assert.True(bc.cviewoptions.IsSinglePointChart);
			bc.Redraw(400, 300);
		}

		[Fact]
		public void SmallValuesGetEnoughDecimals()
		{
			ChartViewOptions o = new ChartViewOptions();
			// For 0.5 the number of decimals to round to ends two above RoundToDecimals.
			o.AdjustRoundToDecimals(0.5, 0.5);
			Assert.Equal(2 + o.RoundToDecimals, o.NRoundToDecimals);
			// With 2e-6 the decimals must be enough that rounding does not give zero, and for 3e-5
			// it must keep the value exactly.
			o.AdjustRoundToDecimals(2e-6, 2e-6);
			Assert.NotEqual(0, Math.Round(2e-6, o.NRoundToDecimals));
			o.AdjustRoundToDecimals(3e-5, 3e-5);
			Assert.Equal(3e-5, Math.Round(3e-5, o.NRoundToDecimals));

			SeriesCollection tiny = new SeriesCollection();
			// Values near 1e-12 must still be scaled to fill the plot, which the count of more
			// than 50 red pixels shows.
			tiny.AddSeriesNoTrim(new DataSeries(new double[] { 3e-12, 4e-12, 2e-12, 3.5e-12 }));
			DataChart dc = new DataChart(tiny, 400, 300);
			((SeriesViewOptions)dc.sviewoptions[0]).ViewColor = Color.FromArgb(255, 0, 0);
			dc.Redraw();
			Assert.True(Count(dc.Bmp, Color.FromArgb(255, 0, 0)) > 50);
		}

		[Fact]
		public void GroupExcludesAnIndexByValue()
		{
			StatisticsGroup g = new StatisticsGroup(new[] { 0, 2, 4, 6 }, "g", Color.Red);
			g.ExcludeIndex(4);
			// Removing 4 from {0, 2, 4, 6} drops it and moves each larger index down by one, so 6
			// becomes 5.
			Assert.Equal(new[] { 0, 2, 5 }, g.Indices);
		}
	}
}
