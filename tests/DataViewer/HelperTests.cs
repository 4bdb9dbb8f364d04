/*
 * Checks standalone helpers: pixel calculations on a small two-square picture, TimeSync firing
 * rules, string parsing and text-file helpers, Student t significance, attraction between masses,
 * and Brarevel smoothing. Each image case builds a fresh picture, because the ID_ALL call changes
 * the bitmap it is given.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Threading;
using DataViewer;
using Xunit;

namespace Tests.DataViewerTests
{
	public class HelperTests
	{
		// white 40x40 picture with a gray 100 square (10..19) and a gray 200 square (25..34)
		static Bitmap Picture()
		{
			Bitmap b = new Bitmap(40, 40);
			using (Graphics g = Graphics.FromImage(b))
			{
				g.Clear(Color.White);
				g.FillRectangle(new SolidBrush(Color.FromArgb(100, 100, 100)), 10, 10, 10, 10);
				g.FillRectangle(new SolidBrush(Color.FromArgb(200, 200, 200)), 25, 25, 10, 10);
			}
			return b;
		}

		[Fact]
		public void ImageOperations()
		{
			Rectangle all = new Rectangle(0, 0, 40, 40);
			Bitmap bright = (Bitmap)new Calculation(Calculation.ID_BRIGHTNESS, Picture(), all, 30).Result;
			// Brightness adds 30, so gray 100 becomes 130, while white stays at 255, the channel's
			// top value.
			Assert.Equal(130, bright.GetPixel(15, 15).R);
			Assert.Equal(255, bright.GetPixel(1, 1).R);

			// The rectangle covers both squares. After contrast 2, the dark square stays mid-range
			// and the light square reaches 255.
			Bitmap contrast = (Bitmap)new Calculation(Calculation.ID_ENCONTRAST, Picture(), new Rectangle(10, 10, 25, 25), 2).Result;
			Assert.InRange(contrast.GetPixel(15, 15).R, 50, 150);
			Assert.Equal(255, contrast.GetPixel(30, 30).G);

			Rectangle wide = new Rectangle(5, 5, 50, 10);
			// Keeping only the red layer turns gray 100 into (100, 0, 0).
			Bitmap layer = (Bitmap)new Calculation(Calculation.ID_LAYER, Picture(), all, true, false, false).Result;
			Assert.Equal(Color.FromArgb(100, 0, 0).ToArgb(), layer.GetPixel(15, 15).ToArgb());
			// The wide rectangle runs past the 40-pixel picture, yet the covered part inside it is
			// still processed.
			Assert.Equal(Color.FromArgb(100, 0, 0).ToArgb(), ((Bitmap)new Calculation(Calculation.ID_LAYER, Picture(), wide, true, false, false).Result).GetPixel(15, 10).ToArgb());

			// With these two arguments, dark gray becomes black, light gray becomes Gray, and
			// white stays white.
			Bitmap three = (Bitmap)new Calculation(Calculation.ID_TRIPLIZE, Picture(), all, 0.5, 0.2).Result;
			Assert.Equal(Color.Black.ToArgb(), three.GetPixel(15, 15).ToArgb());
			Assert.Equal(Color.Gray.ToArgb(), three.GetPixel(30, 30).ToArgb());
			Assert.Equal(Color.White.ToArgb(), three.GetPixel(1, 1).ToArgb());
			Assert.Equal(Color.Black.ToArgb(), ((Bitmap)new Calculation(Calculation.ID_TRIPLIZE, Picture(), wide, 0.5, 0.2).Result).GetPixel(15, 10).ToArgb());

			Rectangle found = (Rectangle)new Calculation(Calculation.ID_OBJECT_BOUNDS, Picture(), all, 30).Result;
			Assert.True(found.IntersectsWith(new Rectangle(10, 10, 10, 10)));
			// With every step enabled, ID_ALL returns a Rectangle.
			object both = new Calculation(Calculation.ID_ALL, Picture(), all, true, true, true, 1, 0, 0, 0.2, 0.5, 30).Result;
			Assert.IsType<Rectangle>(both);
			Bitmap red = Picture();
			// The result is ignored here; the call changes the passed picture itself, and the
			// green of the dark square is then expected to be 85.
			new Calculation(Calculation.ID_ALL, red, all, true, false, false, 2, 0, 0, 0, 0, 30);
			Assert.Equal(85, red.GetPixel(15, 15).G);
		}

		static double Now() { return new Time().ToSecondUnits(DateTime.Now); }

		[Fact]
		public void TimeSyncFiresOnItsSchedule()
		{
			TimeSync once = new TimeSync();
			// A single point one unit in the past fires on the first check. With DURATION_ONCE it
			// never fires again.
			once.SetSinglePoint(Now() - 1, TimeSync.DURATION_ONCE);
			Assert.True(once.CheckForAction());
			Assert.False(once.CheckForAction());
			Assert.False(once.CheckForAction());

			TimeSync ever = new TimeSync();
			// DURATION_ETHERNAL keeps firing on every check once its time has passed.
			ever.SetSinglePoint(Now() - 1, TimeSync.DURATION_ETHERNAL);
			Assert.True(ever.CheckForAction());
			Assert.True(ever.CheckForAction());
			Assert.True(ever.CheckForAction());

			TimeSync later = new TimeSync();
			later.SetSinglePoint(Now() + 3600, TimeSync.DURATION_ONCE);
			Assert.False(later.CheckForAction());

			TimeSync period = new TimeSync();
			period.SetEveryPeriod(0.05, TimeSync.DURATION_ONCE);
			// The period timer starts with SetTimer. It must not fire at once, must fire after the
			// 120 ms sleep, and then must not fire again.
			period.SetTimer();
			Assert.False(period.CheckForAction());
			Thread.Sleep(120);
			Assert.True(period.CheckForAction());
			Assert.False(period.CheckForAction());
		}

		[Fact]
		public void TextHelpers()
		{
			Assert.Equal(new object[] { "a", "b" }, StringParser.ReturnBetweenTags("<i>", "</i>", "x<i>a</i>y<i>b</i>").ToArray());
			Assert.Equal("ace", StringParser.DeleteBetweenTags("<", ">", "a<b>c<d>e"));
			// Case, commas and word order are ignored when the words of the second text are
			// matched against the first.
			Assert.True(StringParser.StringEqualsWordByWord("Red, ripe apple", "apple red"));
			Assert.False(StringParser.StringEqualsWordByWord("apple", "orange"));
			Assert.Equal(-1, StringParser.ParseForWordEnd("zz", "abc", 0));
			// A match of "bc" starting at index 1 ends at index 3. No match gives -1.
			Assert.Equal(3, StringParser.ParseForWordEnd("bc", "abcd", 0));
			Assert.Equal(new DateTime(2008, 3, 3), StringParser.GetDateFromReuDataString("Mon, 3 Mar 2008 10:00"));
			// Punctuation is dropped and runs of spaces collapse to one.
			Assert.Equal("one two", StringParser.ClearSpaces("one,  two."));
			string file = Path.GetTempFileName();
			StringParser.SaveTextFile(file, "line1\nline2");
			// Saving under a path that treats a file as a folder throws an IOException.
			Assert.ThrowsAny<IOException>(() => StringParser.SaveTextFile(Path.Combine(file, "missing", "f"), "x"));
			// ClearHTML turns each line end into a space, which leaves a trailing space after the
			// last line.
			Assert.Equal("line1 line2 ", StringParser.ClearHTML(StringParser.OpenTextFile(file)));
			File.Delete(file);
		}

		[Fact]
		public void StudentTTable()
		{
			TTable t = new TTable();
			Assert.Equal(1, t.GetTValue(0, 1));
			Assert.True(t.IsSignificant(3.0, 5, 10));
			Assert.False(t.IsSignificant(1.0, 5, 10));
			SeriesCollection sc = new SeriesCollection();
			sc.AddSeriesNoTrim(new DataSeries(new double[] { 10, 11, 10, 11, 10, 11 }));
			sc.AddSeriesNoTrim(new DataSeries(new double[] { 20, 21, 20, 21, 20, 21 }));
			sc.AddSeriesNoTrim(new DataSeries(new double[] { 10, 12, 9, 11, 10, 12 }));
			// Against series 0, the series shifted by 10 is significant, and the noisy series with
			// about the same mean is not.
			TResult[] r = t.GetSignificance(sc, 0, 5);
			Assert.True(r[1].IsSignificant);
			Assert.False(r[2].IsSignificant);

			SeriesCollection bars = new SeriesCollection();
			foreach (double y in new double[] { 10, 0.5, 10.5, 0.5 }) bars.AddSeriesNoTrim(new DataSeries(new double[] { y, y }));
			ArrayList svo = new ArrayList();
			// Odd series give the stdev of the series before them: series 1 for series 0, and
			// series 3 for series 2. Even series get -1.
			for (int i = 0; i < 4; i++) svo.Add(new SeriesViewOptions { NumberInSeriesAverage = 10, _YStdevOfSeries = i % 2 == 1 ? i - 1 : -1 });
			TResult vertical = ((TResult[])t.GetSignificance(bars, svo, 0, 5)[0])[2];
			// Means 10 and 10.5 differ by 0.5, each with stdev 0.5 over 10 samples. The t value is
			// 0.5 / sqrt(0.25/10 + 0.25/10).
			Assert.Equal(0.5 / Math.Sqrt(0.025 + 0.025), vertical.TValue, 9);
		}

		[Fact]
		public void MassesAttractEachOther()
		{
			Mass a = new Mass(1, new Vector(), new Vector(0, 0));
			Mass b = new Mass(1, new Vector(), new Vector(10, 0));
			Force f = new Force(a, b);
			double r = 0;
			// For unit masses 10 apart, FCalc returns 0.1 and writes the distance 10 into r.
			Assert.Equal(0.1, f.FCalc(ref r), 9);
			Assert.Equal(10, r);
			// Act moves both masses toward each other along x only.
			f.Act();
			Assert.True(a.pos.x > 0 && b.pos.x < 10);
			Assert.Equal(0, a.pos.y, 9);
		}

		[Fact]
		public void SpringAndBrarevelSmoothing()
		{
			DataSeries noisy = new DataSeries(new double[] { 0, 10, 0, 10, 0, 10, 0, 10, 0, 10 });
			DataSeries s = (DataSeries)new Calculation(Calculation.ID_SM_BRAREVEL, noisy, 3).Result;
			// Smoothing the 0/10 alternation must narrow its spread below 10.
			Assert.True(s.BiggestValue() - s.SmallestValue() < 10);
			DataSeries spring = new BrarevelSmooth(new DataSeries(new double[] { 5, 5, 5, 5, 5, 5, 5, 5 }), BrarevelSmooth.ST_1).Result;
			Assert.Equal(5, spring.DataPoint(7).y, 3);
			DataSeries step = new BrarevelSmooth(new DataSeries(new double[] { 500, 500, 500, 500, 1500, 1500, 1500, 1500 }), BrarevelSmooth.ST_1).Result;
			Assert.InRange(step.DataPoint(4).y, 1000, 1600);
			DataSeries dip = new BrarevelSmooth(new DataSeries(new double[] { 500, 500, 0, 500, 500, 500 }), BrarevelSmooth.ST_1).Result;
			// The dip to 0 is kept exactly, and the values after it recover to between 400 and
			// 600.
			Assert.Equal(0, dip.DataPoint(2).y, 9);
			Assert.InRange(dip.DataPoint(5).y, 400, 600);
			// After the step from 500 to 1500, the last point settles at 1500.
			Assert.Equal(1500, step.DataPoint(7).y, 0);
		}
	}
}
