/*
 * Drives DataChart end to end on two series, red and green, of 50 points each at one-minute steps.
 * Most checks redraw the chart and use RowsOf to find where a curve's exact colour lands in
 * FullBmp or Bmp. The width passed to RowsOf leaves out the legend list on the right. Further
 * checks cover hit-testing of series events and saving to or opening from a stream. They also
 * cover cloning, deleting, moving, averaging, unifying and splitting series, with EventsData
 * expected to keep one entry per data series throughout.
 */
using System;
using System.Drawing;
using System.IO;
using DataViewer;
using Xunit;
using static Tests.DataViewerTests.Helpers;

namespace Tests.DataViewerTests
{
	public class DataChartTests
	{
		/// <summary>
		/// Fixed start instant; every x value is this time in Time's second units plus whole
		/// minutes.
		/// </summary>
		static readonly DateTime Start = new DateTime(2020, 3, 1, 8, 0, 0);

		// two series of 50 points at one-minute steps; first from 10 to 30, second from 5 to 15
		static SeriesCollection TwoSeries()
		{
			// The start is converted to second units, so a step of 60 is one minute on the x axis.
			double t0 = new Time().ToSecondUnits(Start);
			DataPoint[] a = new DataPoint[50], b = new DataPoint[50];
			for (int i = 0; i < 50; i++)
			{
				a[i] = new DataPoint(t0 + 60 * i, 10 + 20.0 * i / 49);
				// The absolute sine keeps the second series between 5 and 15, which is below most
				// of the first series' 10 to 30.
				b[i] = new DataPoint(t0 + 60 * i, 5 + 10.0 * Math.Abs(Math.Sin(i / 7.0)));
			}
			SeriesCollection sc = new SeriesCollection("two");
			sc.AddSeries(new DataSeries(a, "rising"));
			sc.AddSeries(new DataSeries(b, "waving"));
			return sc;
		}

		static DataChart Chart()
		{
			DataChart c = new DataChart(TwoSeries(), 600, 400);
			// The zero line is switched off, and the pure red and green colours let RowsOf find
			// each curve by exact ARGB equality.
			c.cviewoptions.DrawLineAtNil = false;
			((SeriesViewOptions)c.sviewoptions[0]).ViewColor = Color.FromArgb(255, 0, 0);
			((SeriesViewOptions)c.sviewoptions[1]).ViewColor = Color.FromArgb(0, 255, 0);
			return c;
		}

		// rows of the plot where a colour is drawn: {first, last}, or null
		static int[] RowsOf(Bitmap bmp, Color c, int width)
		{
			// The scan stops at the first match in a row, so the cost depends on rows, not on how
			// many pixels match. It returns null when the colour never appears.
			int first = -1, last = -1;
			for (int y = 0; y < bmp.Height; y++)
				for (int x = 0; x < width; x++)
					if (bmp.GetPixel(x, y).ToArgb() == c.ToArgb())
					{
						if (first < 0) first = y;
						last = y;
						break;
					}
			return first < 0 ? null : new[] { first, last };
		}

		[Fact]
		public void NewChartHasItsSizeAndTheFirstDrawEqualsTheNext()
		{
			DataChart c = Chart();
			// A ".bmp" suffix is added to the temporary name before the image is saved there.
			string file = Path.GetTempFileName() + ".bmp";
			c.SaveAsImage(file);
			using (Bitmap saved = new Bitmap(file))
			{
				Assert.Equal(600, saved.Width);
				Assert.Equal(400, saved.Height);
			}
			File.Delete(file);
			// The first drawing is cloned so it stays a separate bitmap to compare against the
			// drawing Redraw produces.
			Bitmap first = (Bitmap)c.FullBmp.Clone();
			c.Redraw();
			Assert.True(SamePixels(first, c.FullBmp));
			Assert.NotNull(RowsOf(c.FullBmp, Color.FromArgb(255, 0, 0), 600 - c.ListBmp.Width));
			Assert.True(c.GetScreenXFromDataValue(Start.AddMinutes(25)) > 0);
		}

		[Fact]
		public void Draw2AndDraw3DrawTheCurves()
		{
			DataChart c = Chart();
			// Draw2 and Draw3 paint the plot area Bmp, and the test expects red after the first
			// call and green after the second.
			c.Draw2(0, 0);
			Assert.NotNull(RowsOf(c.Bmp, Color.FromArgb(255, 0, 0), c.Bmp.Width));
			c.Draw3(0, 0);
			Assert.NotNull(RowsOf(c.Bmp, Color.FromArgb(0, 255, 0), c.Bmp.Width));
		}

		[Fact]
		public void EveryViewAndTagModeDraws()
		{
			DataChart c = Chart();
			// All 24 pairs of the 8 view modes and 3 x-tag modes are tried. The red curve must
			// appear in every one.
			for (int view = 0; view < 8; view++)
				for (int tags = 0; tags < 3; tags++)
				{
					c.cviewoptions.ViewMode = view;
					c.cviewoptions.XTagsMode = tags;
					c.Redraw();
					Assert.NotNull(RowsOf(c.FullBmp, Color.FromArgb(255, 0, 0), 600 - c.ListBmp.Width));
				}
			c.SetAutoTags(true);
			c.Redraw();
			Assert.NotNull(RowsOf(c.FullBmp, Color.FromArgb(0, 255, 0), 600 - c.ListBmp.Width));
		}

		[Fact]
		public void SavedChartOpensTheSame()
		{
			DataChart c = Chart();
			ExpEvent ev = new ExpEvent();
			ev.Desc = "start";
			ev.AtTime = new Time().ToSecondUnits(Start.AddMinutes(10));
			c.Events.Add(ev);
			MemoryStream ms = new MemoryStream();
			c.Save(new BinaryWriter(ms));
			ms.Position = 0;
			// The reading constructor rebuilds series, per-series view options, colours and events
			// from what Save wrote.
			DataChart back = new DataChart(new BinaryReader(ms), 600, 400);
			Assert.Equal(2, back.Data.SeriesCount);
			Assert.True(back.Data.Series(1).Equals(c.Data.Series(1)));
			Assert.Equal(2, back.sviewoptions.Count);
			Assert.Equal(c.SeriesColor(1).ToArgb(), back.SeriesColor(1).ToArgb());
			Assert.Single(back.Events);
			Assert.Equal("start", ((ExpEvent)back.Events[0]).Desc);

			ms.Position = 0;
			// Opening the same stream into a chart that already holds data leaves two view options
			// and one event, so Open replaces the chart's content rather than appending to it.
			back.Open(new BinaryReader(ms));
			Assert.Equal(2, back.sviewoptions.Count);
			Assert.Single(back.Events);

			DataChart three = Chart();
			// A chart with three series opens a two-series stream and must still redraw. A hit
			// test at the corner with no event returns an empty string.
			three.AddSeries(new DataSeries(new double[] { 1, 2 }));
			ms.Position = 0;
			three.Open(new BinaryReader(ms));
			three.Redraw();
			Assert.Equal("", three.GetEventAtPosition(0, 0));
		}

		[Fact]
		public void SeriesEventsAreHitAndFollowTheSeries()
		{
			DataChart c = Chart();
			c.cviewoptions._DisplayEvents = true;
			c.cviewoptions.DrawEventsComplexStyle = true;
			c.AddSeriesEvent(1, Start.AddMinutes(20), "harvest", "http://example/harvest");
			c.Redraw();
			// GetListOfEventsRectangles holds one list per series. The event's Bounds are known
			// only after Redraw, and hitting their centre returns both its description and its
			// link.
			Rectangle r = ((ExpEvent)((System.Collections.ArrayList)c.GetListOfEventsRectangles()[1])[0]).Bounds;
			int cx = r.Left + r.Width / 2, cy = r.Top + r.Height / 2;
			Assert.Equal("harvest", c.GetEventAtPosition(cx, cy));
			Assert.Equal("http://example/harvest", c.GetLinkAtPosition(cx, cy));
			// The test expects blue one TagWidth below the event box's centre.
			Assert.Equal(Color.Blue.ToArgb(), c.Bmp.GetPixel(cx, cy + c.cviewoptions.TagWidth).ToArgb());

			c.AddSeries(new DataSeries(new double[] { 1, 2 }));
			c.AddSeriesEvent(2, Start, "third", "");
			// Removing series 0 drops its entry in EventsData as well. The event added on series 1
			// therefore moves to index 0.
			c.RemoveSeries(0);
			Assert.Equal(2, c.EventsData.SeriesCount);
			Assert.Equal("harvest", c.EventsData.Series(0).DataPoint(0).Text);
		}

		[Fact]
		public void OneScaleDrawsBothSeriesOnOneAxis()
		{
			DataChart c = Chart();
			c.Redraw();
			int w = 600 - c.ListBmp.Width;
			int[] own = RowsOf(c.FullBmp, Color.FromArgb(0, 255, 0), w);
			c.SetOneScale(true);
			c.Redraw();
			int[] shared = RowsOf(c.FullBmp, Color.FromArgb(0, 255, 0), w);
			// Green covers 5 to 15 and red covers 10 to 30. On a shared axis, green's 10 units sit
			// in a 5 to 30 span, about 0.4 of the height they filled alone, which is under the 0.7
			// bound.
			Assert.True(shared[1] - shared[0] < (own[1] - own[0]) * 0.7);
		}

		[Fact]
		public void CloneDrawsTheSamePixels()
		{
			DataChart c = Chart();
			// The x scale, the selection and an event are set before cloning, so the clone has to
			// carry all three to draw the same pixels.
			c.ChartXScale = 0.8;
			c.Selected = 1;
			c.AddSeriesEvent(0, Start.AddMinutes(5), "e", "");
			c.Redraw();
			DataChart d = c.Clone();
			d.Redraw();
			Assert.True(SamePixels(c.FullBmp, d.FullBmp));
		}

		[Fact]
		public void DeletingUncheckedSeriesKeepsTheChartDrawing()
		{
			DataChart c = Chart();
			c.Selected = 1;
			c.SetSeriesVisible(1, false);
			// Series 1 is selected and hidden, then deleted. The test expects the selection to
			// fall back to 0 and EventsData to shrink to one series.
			c.DelUnchecked();
			c.Redraw();
			Assert.Equal(0, c.Selected);
			Assert.Equal(1, c.EventsData.SeriesCount);
			Assert.NotNull(RowsOf(c.FullBmp, Color.FromArgb(255, 0, 0), 600 - c.ListBmp.Width));
		}

		[Fact]
		public void ZeroLineAndLongListsFit()
		{
			SeriesCollection sc = new SeriesCollection();
			for (int i = 0; i < 40; i++)
				sc.AddSeriesNoTrim(new DataSeries(new double[] { -5 - i, 5, -2, 8 }));
			DataChart c = new DataChart(sc, 600, 300);
			c.Redraw();
			// Forty legend rows must fit the 300-pixel height, so the chart's units font has to be
			// small enough for that.
			Assert.True(40 * c.cviewoptions.NUnitsFont.Height <= 300);
			Bitmap without = (Bitmap)c.FullBmp.Clone();
			c.cviewoptions.DrawLineAtNil = true;
			c.Redraw();
			Assert.False(SamePixels(without, c.FullBmp));

			SeriesCollection one = new SeriesCollection();
			one.AddSeriesNoTrim(new DataSeries(new double[] { -5, 5, -2, 8 }));
			DataChart z = new DataChart(one, 600, 300);
			z.Redraw();
			without = (Bitmap)z.Bmp.Clone();
			z.cviewoptions.DrawLineAtNil = true;
			z.Redraw();
			int right = 0;
			for (int y = 0; y < without.Height; y++)
				for (int x = 0; x < without.Width; x++)
					if (without.GetPixel(x, y) != z.Bmp.GetPixel(x, y)) right = Math.Max(right, x);
			// The zero line must change pixels up to the last column of the plot, which is the
			// bitmap width less XOffset.
			Assert.True(right >= z.Bmp.Width - z.cviewoptions.XOffset - 1);

			z.cviewoptions._DisplayEvents = true;
			z.cviewoptions.DrawEventsSimpleStyle = true;
			// An event is added before cloning and saving, so both copies have to redraw it
			// identically.
			z.Events.Add(new ExpEvent(2, 7, "rain", false));
			z.Redraw();
			DataChart clone = z.Clone();
			clone.Redraw();
			Assert.True(SamePixels(z.FullBmp, clone.FullBmp));
			MemoryStream ms = new MemoryStream();
			z.Save(new BinaryWriter(ms));
			ms.Position = 0;
			DataChart back = new DataChart(new BinaryReader(ms), 600, 300);
			back.Redraw();
			Assert.True(SamePixels(z.FullBmp, back.FullBmp));
		}

		[Fact]
		public void SeriesAreAddedMovedAveragedAndUnified()
		{
			DataChart c = Chart();
			c.Redraw();
			int[] before = RowsOf(c.FullBmp, Color.FromArgb(0, 255, 0), 600 - c.ListBmp.Width);
			// Moving the green series shifts where its first drawn row lands.
			c.MoveSeries(1, 40);
			c.Redraw();
			Assert.NotEqual(before[0], RowsOf(c.FullBmp, Color.FromArgb(0, 255, 0), 600 - c.ListBmp.Width)[0]);
			c.Normalize();
			c.SetYScale(0, 0.5);
			Assert.Equal(0.5, c.GetYScale(0));

			// The mouse sits near the chart's middle. Its data values must fall inside the first
			// series' y range and the 49-minute x span.
			c.UpdateMousePos(300, 200);
			c.Redraw();
			Assert.InRange(c.MouseYValue, 10, 30);
			Assert.InRange(c.MouseXValue, new Time().ToSecondUnits(Start), new Time().ToSecondUnits(Start.AddMinutes(49)));

			c.AddSeries(new DataSeries(c.Data.Series(0).Points, "copy"));
			// Series 2 is a copy of series 0, so an averaged value equals the original one. The
			// test expects the collection to grow from three series to six, with EventsData kept
			// in step.
			c.AverageSeries(new System.Collections.ArrayList { 0, 2 });
			Assert.Equal(6, c.Data.SeriesCount);
			Assert.Equal(6, c.EventsData.SeriesCount);
			Assert.Equal(c.Data.Series(0).DataPoint(3).y, c.Data.Series(3).DataPoint(3).y, 6);
			c.SelectTopNumber(2, true);
			// Two series of 50 points are unified into a new series holding all 100 points.
			c.UnifySeries();
			Assert.Equal(100, c.Data.Series(6).PointsCount);
			c.cviewoptions.AutoArrangeSeries = true;
			c.Redraw();

			Bitmap line = new Bitmap(600, 400);
			c.RedrawWithTimeLine(Start.AddMinutes(25), ref line);
			Assert.NotEqual(0, c.GetScreenXFromDataValue(Start.AddMinutes(25)));
			// Splitting from minute 10 to minute 19 inclusive keeps 10 one-minute points, and the
			// data range then starts at minute 10.
			c.SplitTo(Start.AddMinutes(10), Start.AddMinutes(19));
			Assert.Equal(10, c.Data.Series(0).PointsCount);
			Assert.Equal(Start.AddMinutes(10), c.DataRange()[0]);
		}

		[Fact]
		public void ViewOptionsAndEventsAreSavedAndCloned()
		{
			ChartViewOptions o = new ChartViewOptions();
			o.SetColorStyle(ChartViewOptions.ST_COLD_FLOURESCENT);
			Assert.Equal(Color.White.ToArgb(), o.BackColor.ToArgb());
			o.ChartUnits = "kg";
			o.RoundToDecimals = 5;
			MemoryStream ms = new MemoryStream();
			o.SaveToStream(new BinaryWriter(ms));
			// Options and an event are written back to back into one stream. They must be read
			// from one reader in that same order.
			new ExpEvent(1234, 7, "rain", false).SaveToStream(new BinaryWriter(ms));
			ms.Position = 0;
			ChartViewOptions back = new ChartViewOptions();
			BinaryReader br = new BinaryReader(ms);
			back.ReadFromStream(br);
			Assert.Equal("kg", back.ChartUnits);
			Assert.Equal(5, back.RoundToDecimals);
			Assert.Equal(Color.White.ToArgb(), back.BackColor.ToArgb());
			// The event constructor reads its description, time and flag, so 1234 comes back as
			// AtTime.
			ExpEvent ev = new ExpEvent(br);
			Assert.Equal("rain", ev.Desc);
			Assert.Equal(1234, ev.AtTime);
			Assert.False(ev.IsNorth);
			Assert.Equal("kg", o.Clone().ChartUnits);
		}
	}
}
