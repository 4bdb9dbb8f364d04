/*
 * Renders a series collection as a bar chart into GDI+ bitmaps and holds the per-series and
 * chart-wide view options that control it. Points are read in pairs: for each even index i, points
 * i and i+1 give a bar's left and right x, and point i's y gives its height. The span is shared
 * out among the shown value series. Redraw fits the fonts, paints the legend into ListBmp and the
 * chart into Bmp through Draw, then composes both into FullBmp. sviewoptions is kept index-aligned
 * with Data's series, and Save and Open share one binary layout in which the averaged data is
 * recomputed rather than stored.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


namespace DataViewer
{
	/// <summary>
	/// Bar chart of a series collection, drawn to bitmaps.
	/// </summary>
	public class BarChart
	{
		/// <summary>
		/// Sentinel for SetAverageMode meaning one averaging window over every point of the first
		/// series instead of a fixed window length.
		/// </summary>
		public const int AV_ALL_PTS = -2;
		/// <summary>
		/// Chart-area image, recreated by CreateBitmap at Width by Height; Draw paints into it and
		/// Redraw copies it into the left part of FullBmp.
		/// </summary>
		public Bitmap Bmp;
		/// <summary>
		/// Legend image rebuilt by DrawListBmp with one colored row per shown value series; Redraw
		/// subtracts its width from the width handed to Draw.
		/// </summary>
		public Bitmap ListBmp = new Bitmap(100,100);
		/// <summary>
		/// Composite of Bmp and ListBmp built by Redraw; its size is also the reference for the
		/// legend font fitting and for the single-point bar width, and SaveAsImage writes it out.
		/// </summary>
		public Bitmap FullBmp = new Bitmap(100,100);
		/// <summary>
		/// Index into sviewoptions of the highlighted series; ApproveSelection moves it to the
		/// first shown series when it points at a hidden one.
		/// </summary>
		public int Selected;
		
		/// <summary>
		/// Pixel size of the chart area; most of the layout math in Draw uses these values rather
		/// than the bitmap's own size, so they must be set before CreateBitmap and Draw.
		/// </summary>
		int Width, Height;

		/// <summary>
		/// for Average calculations
		/// </summary>
		public bool OnAverageMode;
		/// <summary>
		/// Averaging window in points for CalcAverage; while OnAverageMode is set it also divides
		/// the x-tag count in AdjustChartOptions and AdjustLaddersFontSizeX.
		/// </summary>
		public int AveragePts;

		/// <summary>
		/// One shared generator, so successive RandomColor calls give different colors.
		/// </summary>
		Random rnd = new Random();

		/// <summary>
		/// if bar chart is vertical, series are represented as subsequent rectangles, not side by side
		/// </summary>
		public bool IsVertical=false;
		/// <summary>
		/// Formats x values as time and date strings for the x-axis labels in Draw.
		/// </summary>
		Time _Time = new Time();
		/// <summary>
		/// YScreenPt = YDataPt * YScrMult
		/// </summary>
		public double YScrMult;
		/// <summary>
		/// Field copies of the ladder's screen bounds, written only in the tag loop at the end of
		/// Draw; Draw's locals with the same names shadow them during the bar pass. YValue measures
		/// from MinScreenY.
		/// </summary>
		public int MinScreenY;
		public int MaxScreenY;
		/// <summary>
		/// Value range shown by the ladder after padding by SigDiff; YValue starts from MaxYVal, or
		/// from MinYVal when MaxYVal is zero.
		/// </summary>
		public double MaxYVal;
		public double MinYVal;
		/// <summary>
		/// One SeriesViewOptions per series, in Data's order; nearly every lookup indexes it by
		/// series index, so any addition or reordering must change Data and this list together.
		/// </summary>
		public ArrayList sviewoptions = new ArrayList();
		public ChartViewOptions cviewoptions = new ChartViewOptions();
		/// <summary>
		/// Source series; in average mode the bars are drawn from AvData, while Data still drives
		/// offsets, scaling and the y stddev lookups.
		/// </summary>
		public SeriesCollection Data;
		/// <summary>
		/// Averages produced by CalcAverage with a window of twice AveragePts points; Draw reads
		/// them in point pairs, like Data.
		/// </summary>
		public SeriesCollection AvData;
		/// <summary>
		/// Standard deviations from the same window; Draw reads entry i/2 for the bar that starts
		/// at point i, so it holds one value per bar.
		/// </summary>
		public SeriesCollection StddevData;

		/// <summary>
		/// Constructors
		/// </summary>
		/// <param name="Data"></param>
		/// <param name="Width"></param>
		/// <param name="Height"></param>
		public BarChart(SeriesCollection Data, int Width, int Height)
		{
			// Width and Height must be set before CreateBitmap, which creates Bmp only when both
			// are positive.
			this.Width = Width;
			this.Height = Height;
			this.Data = Data;
			cviewoptions.LineWidth = 2.0;
			CreateBitmap();

			int temp = 0;
			GetMaxPoints(Data, ref temp);
			for(int i=0; i < Data.SeriesCount; i++)
			{
				// Options are added before the empty-collection return, so sviewoptions always has
				// one entry per series, each with a light random color and the series name.
				SeriesViewOptions svo = new SeriesViewOptions();
				svo.ViewColor = RandomColor();
				svo.Name = Data.Series(i).Name;
				this.sviewoptions.Add(svo);
			}

			if (Data.SeriesCount == 0)
				return;
			// Initial tag spacing from the first series' point count, e.g. 5 points give 1 and 15
			// give 2; AdjustChartOptions below recomputes _XTagsCount from the point count
			// whenever that series has points.
			if (Data.Series(0).PointsCount < 10)
				cviewoptions._XTagsCount = 1;
			else if (Data.Series(0).PointsCount>10 && Data.Series(0).PointsCount<20)
				cviewoptions._XTagsCount = 2;
			else 
				cviewoptions._XTagsCount = 4;
			cviewoptions.SetLaddersFontSize(8);
			cviewoptions.YOffset += 10;
			cviewoptions.LineWidth = 3;
			AdjustChartOptions();

			// Copies series 0's x values and StartTime onto every other series for the indices
			// both have, so all series share the same bar edges; points beyond series 0's length
			// keep their own x values.
			for(int i=1;i<Data.SeriesCount;i++)
			{
				for(int j=0;j<Data.Series(0).PointsCount && j<Data.Series(i).PointsCount;j++)
				{
					Data.Series(i)._XData[j] = Data.Series(0)._XData[j];
					Data.Series(i).StartTime = Data.Series(0).StartTime;
				}
			}
		}


		/// <summary>
		/// Open loads Data before CreateBitmap and AdjustChartOptions, which both need the loaded
		/// state.
		/// </summary>
		public BarChart(string FileName, int Width, int Height)
		{
			this.Width = Width;
			this.Height = Height;
			Open(FileName);
			CreateBitmap();
			AdjustChartOptions();
		}

		/// <summary>
		/// Same sequence as the file constructor, reading from a reader already positioned at a
		/// saved chart.
		/// </summary>
		public BarChart(BinaryReader breader, int Width, int Height)
		{
			this.Width = Width;
			this.Height = Height;
			Open(breader);
			CreateBitmap();
			AdjustChartOptions();
		}





		/// <summary>
		/// Each channel is drawn from 130 to 254, since Next's upper bound is exclusive, so every
		/// generated color is light.
		/// </summary>
		private Color RandomColor()
		{
			int R = rnd.Next(130,255);
			int G = rnd.Next(130,255);
			int B = rnd.Next(130,255);
			return Color.FromArgb(R,G,B);
		}

		/// <summary>
		/// Leaves Bmp as it was when either dimension is zero or negative.
		/// </summary>
		private void CreateBitmap()
		{
			if (Width>0 && Height>0)
			{
				Bmp = new Bitmap(Width, Height);
			}
		}

		/// <summary>
		/// Sets XTagsCount
		/// Sets to not point if necc
		/// </summary>
		private void AdjustChartOptions()
		{
			// Empty data leaves the options untouched. A chart counts as single-point when it has
			// one point or its first two points share an x, i.e. the first bar would have zero
			// width.
			if (Data.SeriesCount == 0 || Data.Series(0).PointsCount == 0)
				return;
			// it was a blank file
			if (Data.Series(0).PointsCount == 1 || Data.Series(0).DataPoint(0).x == Data.Series(0).DataPoint(1).x)
				cviewoptions.IsSinglePointChart = true;
			else 
				cviewoptions.IsSinglePointChart = false;
			// Label every n-th bar group, with n = points / 12 / window: 60 points give 5, while
			// 60 points in average mode with AveragePts 10 give 0.5, which truncates to 0 and is
			// raised to 1.
			double AVP = 1.0;
			if (OnAverageMode)
				AVP = AveragePts;
			cviewoptions._XTagsCount = (int)(Data.Series(0).PointsCount/12.0/AVP);
			if (cviewoptions._XTagsCount < 1)
				cviewoptions._XTagsCount = 1;
		}

		/// <summary>
		/// Just sets fonts only
		/// </summary>
		/// <param name="g"></param>
		public void AdjustTitleFont(Graphics g)
		{
			// NTitleFont is the working copy actually drawn; it is cloned from TitleFont on first
			// use.
			if (cviewoptions.NTitleFont == null)
				cviewoptions.NTitleFont = (Font)cviewoptions.TitleFont.Clone();
			SizeF szTest = g.MeasureString(Data.Name, cviewoptions.TitleFont);
			SizeF NCheck = g.MeasureString(Data.Name, cviewoptions.NTitleFont);
			// Test and NTest are the spare pixels across the chart width for the base and the
			// working font; a negative value means the title overflows.
			int Test = Width-(int)szTest.Width;
			int NTest = Width - (int)NCheck.Width;

			//TitleFont fits, and is not zero difference
			if (Test > 0)
			{
				// Whenever the base font fits, the working font is reset to it.
				cviewoptions.NTitleFont = (Font)cviewoptions.TitleFont.Clone();
				return;
			}


			//TitleFont doesnt fit
			else if (Test<0 && NTest>0)
			{
				// The base font overflows but the working font fits: grow it one point per
				// recursive call while more than 200 px remain, stopping once the size passes 30.
				if (NTest > 200 )
				{
					// something wrong 
					if (cviewoptions.NTitleFont.Size > 30)
						return;

					cviewoptions.NTitleFont = new Font(cviewoptions.TitleFont.Name, cviewoptions.NTitleFont.Size + 1);
					AdjustTitleFont(g);
				}
				
				return;
			}
				// Both sizes are wrong
			else if (NTest<0 && Test<0)
			{

				//something is Wrong
				if (cviewoptions.NTitleFont.Size < 4)
					return;
				// Neither font fits: shrink by 1.5 points and recurse until it fits or the size
				// drops below 4. A difference of exactly zero matches no branch and keeps the
				// current font.
				Font ff = new Font(cviewoptions.TitleFont.Name, cviewoptions.NTitleFont.Size-1.5f);
				cviewoptions.NTitleFont = ff;
				AdjustTitleFont(g);
			}
		}

		/// <summary>
		/// Shrinks NLaddersFont one point at a time while _YTagsCount stacked labels are taller
		/// than the span Height - 2.8*YOffset, e.g. 10 tags of 15 px need 150 px and shrink when
		/// only 140 px are available; stops below size 4.
		/// </summary>
		public void AdjustLaddersFontSizeY(Graphics g)
		{
			int _yTags = cviewoptions._YTagsCount;
			int TMin = (int)(Height - 2*cviewoptions.YOffset*1.4);

			SizeF sTest1 = g.MeasureString("L",cviewoptions.NLaddersFont);

			if (_yTags*sTest1.Height > TMin)
			{
				if (cviewoptions.NLaddersFont.Size < 4)
					return;
				cviewoptions.NLaddersFont = new Font(cviewoptions.LaddersFont.Name, cviewoptions.NLaddersFont.Size-1);
				AdjustLaddersFontSizeY(g);
			}
		}
		/// <summary>
		/// Returns the options of the first series whose name matches; when no name matches, index
		/// stays 0 and the first series' options come back.
		/// </summary>
		public SeriesViewOptions SVO(string SeriesName)
		{
			int index = 0;
			
			for(int i=0;i<Data.SeriesCount;i++)
			{
				if (Data.Series(i).Name == SeriesName)
				{
					index=i;
					break;
				}
			}
			return (SeriesViewOptions)sviewoptions[index];
		}
		/// <summary>
		/// Adjusts cviewoptions.NLaddersFont
		/// </summary>
		/// <param name="g"></param>
		public void AdjustLaddersFontSizeX(Graphics g)
		{
			// AVP scales how many points share one label: the window length in average mode,
			// doubled for XTagsMode 2 and 4, whose labels hold two times.
			double AVP = 1.0;
			if (Data.SeriesCount == 0 || Data.Series(0).PointsCount < 2)
				return;
			if (OnAverageMode)
				AVP = AveragePts;
			if (cviewoptions.XTagsMode == 4 || cviewoptions.XTagsMode == 2)
				AVP *= 2;
		
			// number of pts in a width
			int pts = (int)(Data.Series(0).PointsCount/(cviewoptions._XTagsCount*AVP));

			if (cviewoptions.NLaddersFont == null)
				cviewoptions.NLaddersFont = (Font)cviewoptions.LaddersFont.Clone();
			
			// For time modes the current date or time only serves as a template for the typical
			// label length; its value is never drawn.
			string maxString = "";
			if (cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_DTX1 || cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_TX1 || cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_VALUES_X1)
				pts /= 2;
				
			if (cviewoptions.XTagsMode != 0 && Data.Imprinted == false)
			{
				if (cviewoptions.XTagsMode == 6)
					maxString = DateTime.Now.ToShortDateString();
				else if (cviewoptions.XTagsMode == 2 || cviewoptions.XTagsMode == 4)
				{
					if (cviewoptions.ShowLongTime)
						maxString = DateTime.Now.ToLongTimeString() + " " + DateTime.Now.ToLongTimeString();
					else maxString = DateTime.Now.ToShortTimeString() + " " + DateTime.Now.ToShortTimeString();
				}
				else if (cviewoptions.XTagsMode == 5 || cviewoptions.XTagsMode == 3)
				{
					maxString = DateTime.Now.ToShortTimeString();
				}
			}
			SizeF LSizeBig = g.MeasureString(maxString, cviewoptions.NLaddersFont);
			float width = LSizeBig.Width;
			SizeF LSizeNormal = g.MeasureString(maxString, cviewoptions.LaddersFont);
			float Nwidth = LSizeNormal.Width;
			
			// Numeric x labels are measured with the rounded largest time followed by one "L" per
			// rounding decimal, to reserve room for the fractional digits.
			if (cviewoptions.XTagsMode == 0 || Data.Imprinted == true || cviewoptions.XTagsMode == 1)
			{
				double LargestTime = Data.LargestTime();
				LargestTime = Math.Round(LargestTime, 0);
				string fill = "";
				for(int i=0; i< cviewoptions.NRoundToDecimals;i++)
					fill += "L";
				SizeF x = g.MeasureString(LargestTime.ToString() + fill, cviewoptions.NLaddersFont);
				width =  x.Width;
				SizeF y = g.MeasureString(LargestTime.ToString() + fill, cviewoptions.LaddersFont);
				Nwidth =  y.Width;
			}
			
			// Compares the label run with the plot width: the base font is used when it fits; the
			// working font grows by 1.4 up to about size 21 while it leaves over 100 px; when both
			// overflow it restarts from the base if that is narrower and shrinks by 1 down to size
			// 4. Example: 12 labels of 40 px need 480 px, which fits a 500 px area.
			double Width1Biggest = pts*width;
			double Width1Normal = pts*Nwidth;
			double Area = Width-2*cviewoptions.XOffset;
			if (Width1Normal < Area)
				cviewoptions.NLaddersFont = (Font)cviewoptions.LaddersFont.Clone();
			else if (Width1Biggest < Area-100)
			{
				if (cviewoptions.NLaddersFont.Size <= 20)
				{
					cviewoptions.NLaddersFont = new Font(cviewoptions.LaddersFont.Name, cviewoptions.NLaddersFont.Size + 1.4f);
					AdjustLaddersFontSizeX(g);
				}
			}
			else if (Width1Biggest > Area && Width1Normal > Area)
			{
				if (Width1Biggest>Width1Normal)
					 cviewoptions.NLaddersFont = (Font)cviewoptions.LaddersFont.Clone();

				if (cviewoptions.NLaddersFont.Size >= 4)
				{
					cviewoptions.NLaddersFont = new Font(cviewoptions.LaddersFont.Name, cviewoptions.NLaddersFont.Size - 1);
					AdjustLaddersFontSizeX(g);
				}
			}
			// The vertical fit runs last and only shrinks, so the result satisfies both axes.
			AdjustLaddersFontSizeY(g);
		}

		/// <summary>
		/// A hidden selection moves to the first shown series; with nothing shown, Selected keeps
		/// its old, hidden index.
		/// </summary>
		private void ApproveSelection()
		{
			if(((SeriesViewOptions)sviewoptions[Selected]).Show == true)
				return;
			for(int i=0;i<sviewoptions.Count;i++)
			{
				if (((SeriesViewOptions)sviewoptions[i]).Show == true)
				{
					Selected = i;
					return;
				}
			}
		}

		/// <summary>
		/// Gives the last Top entries the Show value and the rest its opposite, e.g. 5 series with
		/// Top 2 and Show true show indices 3 and 4 and hide 0 to 2; a Top beyond the count sets
		/// every entry.
		/// </summary>
		public void ShowTopSeries(int Top, bool Show)
		{
			for(int i=0;i<sviewoptions.Count;i++)
				if (i >= sviewoptions.Count-Top)
					((SeriesViewOptions)sviewoptions[i]).Show = Show;
				else
					((SeriesViewOptions)sviewoptions[i]).Show = !Show;

		}
		/// <summary>
		/// Mirror of ShowTopSeries counted from the front: indices below Top get Show and the rest
		/// get its opposite.
		/// </summary>
		public void ShowBottomSeries(int Top, bool Show)
		{
			for(int i=0;i<sviewoptions.Count;i++)
				if (i < Top)
					((SeriesViewOptions)sviewoptions[i]).Show = Show;
				else
					((SeriesViewOptions)sviewoptions[i]).Show = !Show;
		}
		/// <summary>
		/// Adds the series and its options together so the index alignment with Data holds.
		/// </summary>
		public void AddSeries(DataSeries newseries)
		{
			Data.AddSeries(newseries);
			SeriesViewOptions svo = new SeriesViewOptions();
			svo.ViewColor = RandomColor();
			svo.Name = newseries.Name;
			sviewoptions.Add(svo);
		}

		/// <summary>
		/// Does nothing unless the first series has more than two points; AV_ALL_PTS is replaced by
		/// that series' point count, so a single window covers everything.
		/// </summary>
		public void SetAverageMode(int numpoints)
		{
			if (Data.Series(0).PointsCount>2)
			{
				OnAverageMode = true;
				AveragePts = numpoints;
				if (numpoints == AV_ALL_PTS)
					AveragePts = Data.Series(0).PointsCount;

				CalcAverage(AveragePts);
			}
		}

		public void CalcAverage(int av)
		{
			// Min-max charts switch average mode off and leave AvData and StddevData as they were.
			if (cviewoptions.IsMinMaxChart)
			{
				OnAverageMode = false;
				return;
			}

			// Just to be safe, clone it
			ArrayList asv = new ArrayList();
			foreach(SeriesViewOptions sv in sviewoptions)
			{
				SeriesViewOptions _sv = sv.Clone();
				if (_sv._YStdevOfSeries != -1 || _sv._XStdevOfSeries != -1)
					_sv.Show = false;
				asv.Add(_sv);
			}
			SeriesCollection sc;
			ArrayList realind = new ArrayList();

			if (cviewoptions.IsMinMaxChart)
			{
				sc = new SeriesCollection();
				for(int i = 0; i<Data.SeriesCount; i++)
				{
					// not taking into account if sobody had 0!!!!
					ArrayList arrp = new ArrayList();
					ArrayList arrn = new ArrayList();
					int n = 0;

					for(int j=0;j<Data.Series(i).PointsCount;j++)
					{
						if (Data.Series(i).DataPoint(j).y != 0)
						{
							arrp.Add(Data.Series(i).DataPoint(j));
							if (n==2)
								realind.Add(j-1);
							n++;
						}
						else if (arrn.Count<2)
						{
							if (n==2)
								realind.Add(j-1);
							arrn.Add(Data.Series(i).DataPoint(j));
							n++;
						}
					}
					DataSeries ds;
					if (arrp.Count!=0)
						ds = new DataSeries((DataPoint[])arrp.ToArray(typeof(DataPoint)), Data.Series(i).Name);
					else 
						ds = new DataSeries((DataPoint[])arrn.ToArray(typeof(DataPoint)), Data.Series(i).Name);
					sc.AddSeriesNoTrim(ds);
				}
			}
			else sc = Data;

			// The window is doubled to av*2.0 to match the two points each bar consumes; Draw then
			// indexes StddevData at i/2.
			Calculations c1 = new Calculations();
			AvData = c1.DoCalc(Calculation.ID_AVERAGE_OF, sc, av*2.0);
			StddevData = c1.DoCalc(Calculation.ID_STDDEV_OF, sc, av*2.0);
			for(int k=0;k<AvData.Series(0).PointsCount;k+=2)
			{
				double max = 0, min = 0;
				for(int i=0;i<AvData.SeriesCount;i++)
				{
			
					double tmp = AvData.Series(i).DataPoint(k).x, tmp1 = AvData.Series(i).DataPoint(k+1).x;
					if (i==0 || tmp<min)
						min = tmp;
					if (i==0 || tmp1>max)
						max = tmp1;
				}
				if (cviewoptions.IsMinMaxChart)
					for(int i = 0; i<AvData.SeriesCount; i++)
					{
						AvData.Series(i)._XData[k] =  min;
						AvData.Series(i)._XData[k+1] = max;
					}
			}
		}





		/// <summary>
		/// Layout: OnAverageMode, AveragePts as Int32, the series collection, one view-options
		/// record per series in order, then the chart options; Open reads exactly this order, so
		/// both must change together.
		/// </summary>
		public void Save(BinaryWriter bwriter)
		{
			try
			{
				bwriter.Write(OnAverageMode);
				bwriter.Write(AveragePts);

				Data.SaveToFileStream(bwriter);
				
				foreach(SeriesViewOptions svo in sviewoptions)
					svo.SaveToStream(bwriter);

				cviewoptions.SaveToStream(bwriter);
			}
						
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// FileMode.Create truncates an existing file; closing the writer inside the using block
		/// also closes the stream, and errors propagate to the caller.
		/// </summary>
		public void Save(string FileName)
		{
			try 
			{
                using (FileStream fs = File.Open(FileName, FileMode.Create))
				{
					BinaryWriter bwriter = new BinaryWriter(fs);
					Save(bwriter);
					bwriter.Flush();
					bwriter.Close();
				}
			}
			catch (Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// Replaces Data and all options wholesale; option names are taken from the loaded series,
		/// overriding the stored ones. Averages are recomputed here, because Save does not write
		/// them.
		/// </summary>
		public void Open(BinaryReader breader)
		{
			try 
			{
				Data = new SeriesCollection();
				sviewoptions.Clear();
				OnAverageMode = breader.ReadBoolean();
				AveragePts = breader.ReadInt32();

				Data.ReadFromFileStream(breader);

				for(int i=0;i < Data.SeriesCount; i++)
				{
					SeriesViewOptions svo = new SeriesViewOptions();
					svo.ReadFromStream(breader);
					svo.Name = Data.Series(i).Name;
					sviewoptions.Add(svo);
				}
				cviewoptions = new ChartViewOptions();
				cviewoptions.ReadFromStream(breader);
				if (OnAverageMode)
					CalcAverage(AveragePts);
			}
			catch (Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// FileMode.Open requires an existing file; errors propagate to the caller.
		/// </summary>
		public void Open(string FileName)
		{
			try 
			{
                using (FileStream fs = File.Open(FileName, FileMode.Open))
				{
					BinaryReader breader = new BinaryReader(fs);
					Open(breader);
					breader.Close();
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Stores the new size and rebuilds Bmp before Draw, which reads Width and Height.
		/// </summary>
		public void Draw(int Width, int Height)
		{
			this.Width = Width;
			this.Height = Height;
			CreateBitmap();
			Draw();
		}

		/// <summary>
		/// Draws the plot frame inside the offsets, the title centered TagWidth below the top, the
		/// x-axis caption at the bottom right, and an outer border in the legend background color.
		/// </summary>
		private void DrawLaddersNoLegend(Graphics g)
		{
			Brush b = new SolidBrush(cviewoptions.LaddersColor);
			
			Pen p = new Pen(b, (float)cviewoptions.LaddersLineWidth);
			g.DrawRectangle(p, cviewoptions.XOffset, cviewoptions.YOffset, Bmp.Width-cviewoptions.XOffset*2, Bmp.Height-cviewoptions.YOffset*2);

			SizeF size = g.MeasureString(Data.Name, cviewoptions.NTitleFont);

			g.DrawString(Data.Name, cviewoptions.NTitleFont, b, Bmp.Width/2-size.Width/2, cviewoptions.TagWidth);

			string s = "";


			// The caption is "[ time ]" for time-based x and for non-value scale modes; otherwise
			// it names the series used as x (DataXMode is its index) with its units, or uses
			// ChartXUnits when the data is imprinted.
			if (cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_VALUES_X1)
				if (Data.DataXMode == SeriesCollection.TIME_AS_X && Data.Imprinted == false)
					s = "[ time ]";
				else if (Data.Imprinted == false)
					s = ((SeriesViewOptions)sviewoptions[Data.DataXMode]).Name + " [ "+ ((SeriesViewOptions)sviewoptions[Data.DataXMode]).Units + " ] ";
				else s = cviewoptions.ChartXUnits;
			else s = "[ time ]";
				

			size = g.MeasureString(s, cviewoptions.NLaddersFont);
			g.DrawString(s, cviewoptions.NLaddersFont, b, Bmp.Width-cviewoptions.XOffset/2-size.Width, Bmp.Height-size.Height-cviewoptions.TagWidth*2);

			Pen p2 = new Pen(new SolidBrush(cviewoptions.UnitsBackGround), (float)cviewoptions.LaddersLineWidth);
			g.DrawRectangle(p2, 0, 0, Bmp.Width, Bmp.Height );


		}


		/// <summary>
		/// Picks the longest name among shown series that are not Y stddev series and fits ret so
		/// that name stays within MAX_LIST_WIDTH.
		/// </summary>
		private void AdjustUnitsFontX(Graphics g, ref Font ret)
		{
			string MLengthString = "";
			for(int i=0;i<Data.SeriesCount;i++)
				if (((SeriesViewOptions)sviewoptions[i]).Show && ((SeriesViewOptions)sviewoptions[i]).YStdevOfSeries==-1)
					if (Data.Series(i).Name.Length>MLengthString.Length)
						MLengthString = Data.Series(i).Name;

			SizeF sCheck = g.MeasureString(MLengthString, cviewoptions.LaddersFont);
			SizeF sCheck2 = g.MeasureString(MLengthString, ret);

			// The base font is used when it fits. Otherwise ret grows one point while the name is
			// under 230 px and NUnitsFont is under 20; it is kept when it already fits; when too
			// wide it shrinks by 1.1 down to about size 2, recursing only while still too wide.
			if (sCheck.Width < ChartViewOptions.MAX_LIST_WIDTH )
			{
					ret = (Font)cviewoptions.LaddersFont.Clone();
					return;
			}
			else if (sCheck2.Width < 230)
			{
				if (cviewoptions.NUnitsFont.Size < 20)
				{
					ret = new Font(cviewoptions.LaddersFont.Name, ret.Size + 1);
					AdjustUnitsFontX(g, ref ret);
					return;
				}
			}
			else if (sCheck.Width > ChartViewOptions.MAX_LIST_WIDTH && sCheck2.Width < ChartViewOptions.MAX_LIST_WIDTH)
				return;
			else if (sCheck2.Width>ChartViewOptions.MAX_LIST_WIDTH)
			{
				if (sCheck.Width<ChartViewOptions.MAX_LIST_WIDTH)
				{
					ret = (Font)cviewoptions.LaddersFont.Clone();
					return;
				}
				if (ret.Size > 2)
				{
					ret = new Font(cviewoptions.LaddersFont.Name, ret.Size - 1.1f);
					if (g.MeasureString(MLengthString, ret).Width > ChartViewOptions.MAX_LIST_WIDTH) AdjustUnitsFontX(g,ref ret);
				}
			}
		}

		/// <summary>
		/// Fits the legend font separately for width and for height, both starting from
		/// LaddersFont, and keeps the smaller, so the legend satisfies both limits.
		/// </summary>
		private void AdjustUnitsFont(Graphics g)
		{
			Font Ylimit = (Font)cviewoptions.LaddersFont.Clone();
			Font Xlimit = (Font)cviewoptions.LaddersFont.Clone();
			AdjustUnitsFontX(g, ref Xlimit);
			AdjustUnitsFontY(g, ref Ylimit);
			if (Xlimit.Size < Ylimit.Size)
				cviewoptions.NUnitsFont = (Font)Xlimit.Clone();
			else cviewoptions.NUnitsFont = (Font)Ylimit.Clone();

		}

		/// <summary>
		/// Height check: _n rows of "L" against FullBmp's height. The base font is used when it
		/// fits; when both fonts are too tall, shrink by 1.3 while above size 2; otherwise grow by
		/// 1.1 while over 10 px remain and the size is under 10. Example: 30 rows of 15 px need 450
		/// px and shrink in a 400 px image.
		/// </summary>
		private void AdjustUnitsFontY(Graphics g,ref Font ret)
		{
			int _n = this.ShowingCount();
			SizeF sCheck = g.MeasureString("L", cviewoptions.LaddersFont);
			SizeF sCheck2 = g.MeasureString("L", ret);
			float normalsize = _n*sCheck.Height;
			float respectivesize = _n*sCheck2.Height;

			// All is well
			if (normalsize<this.FullBmp.Height)
			{
				ret = (Font)cviewoptions.LaddersFont.Clone();
				return;
			}
		
			// All is well
			if (normalsize<this.FullBmp.Height && respectivesize > FullBmp.Height)
			{
				ret = (Font)cviewoptions.LaddersFont.Clone();
				return;
			} 
			// treat as invalid (all is well, but LaddersFont is vewy big
			else if (respectivesize > FullBmp.Height && normalsize>FullBmp.Height)
			{
				if (ret.Size > 2)
				{
					ret = new Font(cviewoptions.LaddersFont.Name, ret.Size -1.3f);
					this.AdjustUnitsFontY(g, ref ret);
				}				
			}
			else if (respectivesize < FullBmp.Height - 10 && ret.Size<10)
			{
				ret = new Font(cviewoptions.LaddersFont.Name, ret.Size +1.1f);
				this.AdjustUnitsFontY(g, ref ret);
			}
		}

		/// <summary>
		/// Builds the copy through the data constructor at 500x500, then replaces its random colors
		/// and options with clones of these and copies mode and selection; averages are recomputed
		/// for the copy.
		/// </summary>
		public BarChart Clone()
		{
			BarChart bc = new BarChart(Data.Clone(), 500, 500);
			bc.sviewoptions.Clear();
			foreach(SeriesViewOptions svo in this.sviewoptions)
				bc.sviewoptions.Add(svo.Clone());
			bc.cviewoptions = this.cviewoptions.Clone();
			bc.OnAverageMode = OnAverageMode;
			bc.AveragePts = AveragePts;
			bc.IsVertical = IsVertical;
			bc.Selected = Selected;
			if (OnAverageMode)
				bc.CalcAverage(AveragePts);
			return bc;
		}

		/// <summary>
		/// Single-point bars are sized from LineWidth: shown series × max points × LineWidth must
		/// fit in 80% of FullBmp's width less both offsets and the legend. When over, LineWidth
		/// drops by 0.5 while above 1; when more than 150 px spare, it rises by 0.6 while under 5.
		/// Example: 4 series, 2 points, width 3 give 24 px.
		/// </summary>
		private void AdjustSingleBarWidth()
		{
			if (cviewoptions.IsSinglePointChart)
			{
				int n = ShowingCount();
				int pts = Data.MaxPoints();
				int sum = (int)((double)n*pts*cviewoptions.LineWidth);
				if (sum > FullBmp.Width*0.8-cviewoptions.XOffset*2-this.ListBmp.Width)
				{
					if (cviewoptions.LineWidth>1)
					{
						cviewoptions.LineWidth -= 0.5;
						AdjustSingleBarWidth();
					}
				}
				else if (sum < FullBmp.Width*0.8-cviewoptions.XOffset*2-this.ListBmp.Width-150)
				{
					if (cviewoptions.LineWidth < 5)
					{
						cviewoptions.LineWidth += .6;
						AdjustSingleBarWidth();
					}
				}
			}
		}

		/// <summary>
		/// Returns the first shown index, and also 0 when nothing is shown.
		/// </summary>
		private int FirstShowingIndex()
		{
			for(int i=0;i<Data.SeriesCount;i++)
			{
				if (((SeriesViewOptions)sviewoptions[i]).Show)
					return i;
			}
			return 0;
		}

		/// <summary>
		/// Longest text form of an x value in the first series; an empty string when it has no
		/// points.
		/// </summary>
		private string MaxDigitsString()
		{
			string sMax = "";
			for(int i=0;i<Data.Series(0).PointsCount;i++)
			{
				string val = Data.Series(0).DataPoint(i).x.ToString();
				if (sMax.Length<val.Length)
					sMax = val;
			}
			return sMax;
		}
		/// <summary>
		/// Redraws at the composite's current size.
		/// </summary>
		public  void Redraw()
		{
			Redraw(FullBmp.Width, FullBmp.Height);
		}

		/// <summary>
		/// Averages each series over all its points, sorts those averages, and rebuilds Data and
		/// the options from clones in the order given by Positions, which holds original series
		/// indices; both lists are rebuilt together, so they stay aligned, and the collection name
		/// is kept.
		/// </summary>
		public void RearrangeSeriesOrder()
		{
				double [] d = new double[Data.SeriesCount];
				for(int i=0;i<Data.SeriesCount;i++)
				{
					Calculation average = new Calculation(Calculation.ID_AVERAGE_OF, Data.Series(i), Data.Series(i).PointsCount);
					d[i] = ((DataSeries)average.Result).DataPoint(0).y;
				}
				DataSeries ds = new DataSeries(d);
				ds.SortByY();
				ArrayList Home = new ArrayList();
				ArrayList HomeSV = new ArrayList();
		
				for(int i=0;i<ds.Positions.Count;i++)
				{
					Home.Add(Data.Series((int)ds.Positions[i]).Clone());
					HomeSV.Add(((SeriesViewOptions)sviewoptions[(int)ds.Positions[i]]).Clone());
				}

				SeriesCollection NewSC = new SeriesCollection();
				NewSC.Name = Data.Name;
				sviewoptions.Clear();
				for(int i=0;i<Home.Count;i++)
				{
					NewSC.AddSeriesNoTrim((DataSeries)Home[i]);
					sviewoptions.Add(HomeSV[i]);
				}

				Data = NewSC;
		}

		public void Redraw(int width, int height)
		{
			Redraw(width, height, false);
		}

		/// <summary>
		/// With a zero width or height only the x-label font fitting runs and FullBmp keeps its
		/// previous image.
		/// </summary>
		public void Redraw(int width, int height, bool ShowLastValue)
		{
			if (width != 0 && height != 0)
				FullBmp = new Bitmap(width, height);
			Graphics g = Graphics.FromImage(FullBmp);
			AdjustLaddersFontSizeX(g);

			if (width == 0 || height == 0)
				return;
			// The legend is built first, because the chart gets whatever width remains after
			// ListBmp.
			DrawListBmp(ShowLastValue, height);
			Draw(width-ListBmp.Width, height);

			// Composes the chart at the left and the legend flush with the right edge, then
			// replaces FullBmp.
			Bitmap _NewBmp = new Bitmap(width, height);
			Graphics _Gtmp = Graphics.FromImage(_NewBmp);
			_Gtmp.DrawImage(Bmp, 0,0);
			_Gtmp.DrawImage(ListBmp, width-ListBmp.Width, 0);
			_Gtmp.Dispose();
			g.Dispose();
			FullBmp = _NewBmp;
		}

		/// <summary>
		/// The 5x5 bitmap only provides a Graphics for measuring before the real legend width is
		/// known.
		/// </summary>
		private void DrawListBmp(bool ShowLastValue, int Height)
		{
			ListBmp = new Bitmap(5, 5);
			Graphics g = Graphics.FromImage(ListBmp);
			AdjustUnitsFont(g);
			int Width = this.CalcListBoxWidth(g, ShowLastValue);
			if (Width == 0)
				return;
			ListBmp = new Bitmap(Width, Height);
			g = Graphics.FromImage(ListBmp);
			g.Clear(cviewoptions.UnitsBackGround);
			int n = 0, index = 0;
			// Rows skip hidden and stddev series; row n is drawn at n font heights, and the row of
			// the selected series is remembered for the highlight frame.
			for(int i=0;i<Data.SeriesCount;i++)
			{

				if (i<this.sviewoptions.Count && ((SeriesViewOptions)sviewoptions[i]).Show && ((SeriesViewOptions)sviewoptions[i])._XStdevOfSeries==-1 && ((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries==-1)
				{
					string s =  Data.Series(i).Name;
					if (Data.Series(i).PointsCount > 0)
					{
					if (ShowLastValue)
						s += " "  + Math.Round(Data.Series(i).DataPoint(Data.Series(i).PointsCount-1).y, this.cviewoptions.NRoundToDecimals);
					}
					g.FillRectangle(new SolidBrush(((SeriesViewOptions)sviewoptions[i]).ViewColor), 1, n*cviewoptions.NUnitsFont.Height, ListBmp.Width-1, cviewoptions.NUnitsFont.Height);
					g.DrawString(s, cviewoptions.NUnitsFont, new SolidBrush(cviewoptions.LaddersColor), 1, n*cviewoptions.NUnitsFont.Height);
					if (i==Selected)
						index = n;
					n++;
				}
			}
			if (cviewoptions.Highlight == true)
				g.DrawRectangle(new Pen(new SolidBrush(cviewoptions.SelectionColor), 2.0f), 1, index*cviewoptions.NUnitsFont.Height, ListBmp.Width-1, cviewoptions.NUnitsFont.Height);

			
			// A fixed owner string is drawn vertically in the chart background color along the
			// legend's right edge, ending at the bottom.
			string owner = "Data-Lightning 0.1 (c) Demo";
			
			SizeF sizeowner = g.MeasureString(owner, cviewoptions.NUnitsFont);
			g.DrawString(owner, cviewoptions.NUnitsFont, new SolidBrush(cviewoptions.BackColor), ListBmp.Width-sizeowner.Height, ListBmp.Height-sizeowner.Width, new StringFormat(StringFormatFlags.DirectionVertical));
			
		}
		/// <summary>
		/// Widest entry in NUnitsFont among all shown series, including the stddev series that the
		/// legend does not draw. It is raised to 200 when last values are shown, capped at
		/// MAX_LIST_WIDTH, and padded by TagWidth on each side, e.g. 150 px with last values
		/// becomes 200 + 2×TagWidth.
		/// </summary>
		private int CalcListBoxWidth(Graphics g, bool ShowLastValue)
		{			
			int max = 0;
			for(int i=0;i<Data.SeriesCount;i++)
				if (((SeriesViewOptions)sviewoptions[i]).Show)
				{
					
					string s = Data.Series(i).Name;
					if (Data.Series(i).PointsCount > 0)
					{
					if (ShowLastValue)
						s += " "  + Math.Round(Data.Series(i).DataPoint(Data.Series(i).PointsCount-1).y, this.cviewoptions.NRoundToDecimals);
					}
					SizeF s1 =  g.MeasureString(s, cviewoptions.NUnitsFont);
					if (s1.Width > max)
						max = (int)s1.Width;
				}
			if (ShowLastValue && max<200)
				max = 200;
			if (max > ChartViewOptions.MAX_LIST_WIDTH)
				max = ChartViewOptions.MAX_LIST_WIDTH;
			return max += cviewoptions.TagWidth*2;
		}

		/// <summary>
		/// Returns the largest point count and, through the ref, the index of the first series that
		/// reaches it.
		/// </summary>
		private int GetMaxPoints(SeriesCollection FromData, ref int SeriesIndex)
		{
			int max = 0;
			int ind = 0;
			for(int i=0; i < Data.SeriesCount; i++)
				if (Data.Series(i).PointsCount > max)
				{
					max = Data.Series(i).PointsCount;
					ind = i;
				}
			SeriesIndex = ind;
			return max;
		}

		/// <summary>
		/// Sequence: fix the scale mode, rounding, selection, tag count and bar width; compute
		/// offsets from the current fonts; clear; fit the title. With no shown value series it
		/// returns after clearing.
		/// </summary>
		public void Draw()
		{
			int NullLineDist = 1;
			if (Data.SeriesCount == 0 || Data.Series(0).PointsCount == 0)
				return;
			// Single-point charts drop second-edge labels: DTX1X2 and TX1X2 move to the adjacent
			// mode constant, and VALUES_X1_X2 becomes VALUES_X1.
			if (cviewoptions.IsSinglePointChart && OnAverageMode == false)
			{
				if (cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_DTX1X2 || cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_TX1X2)
					cviewoptions.BarChartXScaleMode += 1;
				if (cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_VALUES_X1_X2)
					cviewoptions.BarChartXScaleMode = ChartViewOptions.BAR_CHART_XSCALE_MODE_VALUES_X1;
			}
			cviewoptions.AdjustRoundToDecimals(Data.MaxValue(), Data.MinValue());
			ApproveSelection();
			Graphics g = Graphics.FromImage(Bmp);
			AdjustChartOptions();
			AdjustSingleBarWidth();
			int _XTags = cviewoptions._XTagsCount;
			cviewoptions.XOffset = CalcChartXOffset(g);
			cviewoptions.YOffset = CalcChartYOffset(g);
			g.Clear(cviewoptions.BackColor);

			AdjustTitleFont(g);
			int BarCount = this.ShowingCount();

			if (BarCount == 0)
				return;
			// ScaleConst is the midpoint of the padded data range and yMult the pixels per unit,
			// so a value y is drawn at Height/2 - yMult*(y - ScaleConst).
			double ScaleConst = OneScaleConst();
			
			double yMult = OneYMult(ScaleConst);

			int index = 0;
			int MaxPointsCount = GetMaxPoints(Data, ref index);
			double XScreenMult = XMult(index);
      		// These locals shadow the fields and track the highest and lowest bar pixels during
      		// the bar pass; the fields are written only in the tag loop.
      		int MinScreenY = Height - cviewoptions.YOffset, MaxScreenY = cviewoptions.YOffset;
			double TMax = 0, TMin=0, SigDiff = 0;
			TResult[] tr = null;
			ArrayList StatRange = new ArrayList();
			// The horizontal layout yields one TResult per series; the vertical layout yields a
			// list with one TResult array per bar group, read at i/2 below.
			if (cviewoptions.MakeTTest && this.IsVertical == false)
			{
				TTable tt = new TTable();
				tr = tt.GetSignificance(Data, cviewoptions.TTestRSeries, cviewoptions.Alpha_P_index);
			}
			else if (cviewoptions.MakeTTest && this.IsVertical == true)
			{
				TTable tt = new TTable();
				StatRange = tt.GetSignificance(Data, this.sviewoptions, cviewoptions.TTestRSeries, cviewoptions.Alpha_P_index);
			}


			Pen LinePen = new Pen(new SolidBrush(cviewoptions.LaddersColor), (float)cviewoptions.LaddersLineWidth);
			// index2 starts equal to _XTags, so the first bar group always gets a label.
			int index2 = _XTags;
			ArrayList DrawPoints = new ArrayList();

			SeriesCollection SC2;
			//	Just a matter of choice, if show
			if (OnAverageMode)
				SC2 = AvData;
			else
				SC2 = Data;

			// Drawing of Pt ladders  - DrawPoints
			ArrayList [] StdevScreenPts = new ArrayList[Data.SeriesCount];
			// Precomputes Y stddev whisker heights in pixels for shown series with _YStdevOfSeries
			// set; the Point's X only carries the series index. The lists exist only outside
			// average mode.
			if (OnAverageMode == false)
			for(int i=0;i<Data.SeriesCount;i++)
			{
				StdevScreenPts[i] = new ArrayList();
				if (((SeriesViewOptions)sviewoptions[i]).Show && ((SeriesViewOptions)sviewoptions[i]).YStdevOfSeries != -1)
					for(int j=0;j<Data.Series(i).PointsCount;j++)
					{
						StdevScreenPts[i].Add(new Point(i, (int)(Data.Series(i).DataPoint(j).y*yMult)));
					}
			}



			// NOW calculate ordering!!!!!!!!!!!!!!
			if (OnAverageMode == true)
				MaxPointsCount = SC2.Series(0).PointsCount;
			// For each point index, Positions gives the order in which series are drawn, sorted by
			// value only when RearrangeSeries is set; DrawPoints[j] stores that order.
			for(int j=0;j<MaxPointsCount;j++)
			{
				try
				{
					double[] d1 = new double[SC2.SeriesCount];
					for(int i=0;i<SC2.SeriesCount;i++)
					{
							// Series shorter than j contribute 0 to the ordering.
							d1[i] = j < SC2.Series(i).PointsCount ? SC2.Series(i).DataPoint(j).y : 0;
					}
					DataSeries ds = new DataSeries(d1);
					if (cviewoptions.RearrangeSeries == true)
						ds.SortByY();
					DrawPoints.Add(ds.Positions);
				} catch (Exception) {}
			}

			// Drawing
            for(int i = 0; i < MaxPointsCount; i += 2)
			{
				
				// Per bar group, LBarIndex counts the bars already placed, which sets each slot's
				// offset, and XIndex makes the group's edges come from the first series drawn.
				int LBarIndex = 0;
				double BarX = 0;
                double EndX = 0;
				int XIndex = 0;
				for(int j =0; j < SC2.SeriesCount; j++)
				{
					// CurrIndex is the series drawn in slot j of this group's order.
					int CurrIndex = (int)((ArrayList)DrawPoints[i])[j];
					if (i < SC2.Series(CurrIndex).PointsCount)
					{

						// Skips hidden series, stddev series, and series that lack the closing
						// point i+1.
						if (((SeriesViewOptions)sviewoptions[CurrIndex]).Show==false || ((SeriesViewOptions)sviewoptions[CurrIndex]).YStdevOfSeries!=-1 || ((SeriesViewOptions)sviewoptions[CurrIndex]).XStdevOfSeries!=-1 || i+1 >= SC2.Series(CurrIndex).PointsCount)
							continue;
        				DataPoint dp1 = SC2.Series(CurrIndex).DataPoint(i);
						DataPoint dp2 = SC2.Series(CurrIndex).DataPoint(i+1);
        				DataPoint StDev = new DataPoint(0,0);
						// In average mode the group's stddev comes from entry i/2.
						if (OnAverageMode)
							StDev = StddevData.Series(CurrIndex).DataPoint(i/2);
						int LArea = 0;
						int RArea = 0;
						double SinglePtMult2 = 0.0;

						// bar without st deviations
						if (XIndex == 0 )
						{
							// Single-point bars: x comes from SinglePtXMult and is shifted by
							// LArea/2 to clear the left margin, measured from StartTime or, in
							// VALUES_X1 mode, from the series' first x.
							if (cviewoptions.IsSinglePointChart && OnAverageMode == false)
							{
								SinglePtMult2 = SinglePtXMult(CurrIndex, ref LArea, ref RArea);
								XScreenMult = SinglePtMult2;
								if (cviewoptions.BarChartXScaleMode != ChartViewOptions.BAR_CHART_XSCALE_MODE_VALUES_X1)
								{
									BarX = LArea/2 + (int)(XScreenMult*(dp1.x-SC2.Series(CurrIndex).StartTime)+cviewoptions.XOffset);
									EndX = LArea/2 + (int)(XScreenMult*(dp2.x-SC2.Series(CurrIndex).StartTime)+cviewoptions.XOffset);
								}
								else 
								{
									BarX = LArea/2 + (int)(XScreenMult*(dp1.x-SC2.Series(CurrIndex).DataPoint(0).x)+cviewoptions.XOffset);
									EndX = LArea/2 + (int)(XScreenMult*(dp2.x-SC2.Series(CurrIndex).DataPoint(0).x)+cviewoptions.XOffset);
								}
							}
							else 
							{
								// Otherwise x is measured from the series' first point: with
								// XScreenMult 5, a first x of 0, dp1.x 20, dp2.x 32 and XOffset
								// 50, BarX is 150 and EndX is 210.
								if (cviewoptions.BarChartXScaleMode != ChartViewOptions.BAR_CHART_XSCALE_MODE_VALUES_X1 && Data.Imprinted==false)
								{
									BarX = XScreenMult*(dp1.x-SC2.Series(CurrIndex).DataPoint(0).x)+cviewoptions.XOffset;
									EndX = XScreenMult*(dp2.x-SC2.Series(CurrIndex).DataPoint(0).x)+cviewoptions.XOffset;
								}
								else 
								{
									BarX = XScreenMult*(dp1.x-SC2.Series(CurrIndex).DataPoint(0).x)+cviewoptions.XOffset;
									EndX = XScreenMult*(dp2.x-SC2.Series(CurrIndex).DataPoint(0).x)+cviewoptions.XOffset;
								}
							}
						}

						XIndex++;
						// The group width is split equally among shown value series: 60 px over 3
						// series gives 20 px, and slot k covers BarX+20k to BarX+20k+19.
						double BarWidth = EndX - BarX;
						double LittleBarWidth = (double)(BarWidth/BarCount);
						int StartingPoint = 0;
						// Single-point bars have a fixed width of LineWidth*2 and are centered on
						// BarX: LineWidth 3 with 4 series gives a 24 px group, 6 px per bar,
						// starting 12 px left.
						if (cviewoptions.IsSinglePointChart && OnAverageMode == false)
						{
							BarWidth = (int)(cviewoptions.LineWidth*BarCount*2.0);
							LittleBarWidth = cviewoptions.LineWidth*2;
							StartingPoint = (int)(-BarWidth/2.0);
						}

						int stdev = 0;

						// P1Y is the bar top and NullLineDist the zero line; the bar fills between
						// them. With Height 400, yMult 6.32 and ScaleConst 25, y 50 maps to 42 and
						// y 0 maps to 358.
						int P1Y = (int)(Height/2 - yMult*(dp1.y - ScaleConst));
						NullLineDist = (int)(Height/2 - yMult*(0 - ScaleConst));
						double BBMax = dp1.y;
						double BBMin = dp1.y;
						int BBCent = P1Y;
						int P2Y = P1Y;
						// Average mode widens TMax and TMin by the stddev so the ladder covers the
						// whiskers; otherwise the extremes are taken from the highest and lowest
						// screen positions seen.
						if (OnAverageMode == true)
						{
							P2Y = (int)(Height/2 - yMult*(StDev.y+dp1.y-ScaleConst));
							BBCent = (int)(Height/2 - yMult*(dp1.y-StDev.y-ScaleConst));
							BBMax = dp1.y + StDev.y;
							BBMin = dp1.y - StDev.y;
							if (BBMax>TMax)
								TMax = BBMax;
							if (BBMin<TMin)
								TMin = BBMin;
						}
						else
						{
							// P2Y equals P1Y here; a smaller screen y means a higher bar.
							if (P2Y<MinScreenY)
							{
								MinScreenY = P2Y;
								TMax = BBMax;
							}
							if (BBCent>MaxScreenY)
							{
								MaxScreenY = BBCent;
								TMin = BBMin;
							}
						}
						if (dp1.y+SigDiff < TMin)
									TMin = dp1.y+SigDiff;

						// FillRightRect accepts either vertical order, so negative bars hang below
						// the zero line.
						FillRightRect(g, ((SeriesViewOptions)sviewoptions[CurrIndex]).ViewColor, (int)(StartingPoint+BarX+LBarIndex*LittleBarWidth), P1Y, (int)(StartingPoint+BarX+LittleBarWidth-1+LBarIndex*LittleBarWidth), NullLineDist);


						// The zero line is drawn when the last slot of the group is reached.
						if (j==SC2.SeriesCount-1)
							g.DrawLine(LinePen, cviewoptions.XOffset,NullLineDist,Width-cviewoptions.XOffset, NullLineDist);

						// Optional series numbers are drawn 13 px above the zero line, centered on
						// the slot.
						if (cviewoptions.ShowSeriesNumbering)
						{
							int TagY = NullLineDist-13;
							Brush b = new SolidBrush(cviewoptions.LaddersColor);
							SizeF stagst = g.MeasureString(CurrIndex.ToString(), this.cviewoptions.NLaddersFont);
							g.DrawString(CurrIndex.ToString(), this.cviewoptions.NLaddersFont, b, (float)(BarX+LBarIndex*LittleBarWidth+LittleBarWidth/2.0-stagst.Width/2.0-cviewoptions.TagWidth/2), TagY, StringFormat.GenericDefault);
						}

						// To check symbols (* and ^ size), in case TagWidth is too small - or some other reason
						SizeF StarSize = g.MeasureString("*", this.cviewoptions.NLaddersFont);
						SizeF CapSSize = g.MeasureString("^", this.cviewoptions.NLaddersFont);
						int StarHalfWidth = (int)StarSize.Width/2;
						int HatHalfWidth = (int)CapSSize.Width/2;

						Point CBarCenter = new Point((int)(StartingPoint+BarX+LBarIndex*LittleBarWidth+(StartingPoint+BarX+LittleBarWidth-1+LBarIndex*LittleBarWidth))/2,0);
						//	Vertical t-tests
						int _XCenter = CBarCenter.X;
						// Horizontal t-test: "*" above significant bars of non-reference series
						// and "^" above the reference series, lifted by the stddev in pixels; the
						// glyph's width serves as the vertical gap.
						if (cviewoptions.MakeTTest && this.IsVertical == false)
						{
							
							stdev = (int)(yMult*StDev.y);
							if (tr[CurrIndex].IsSignificant && cviewoptions.TTestRSeries!=CurrIndex)
							{
								string s = "*";
								SizeF sz = g.MeasureString(s, this.cviewoptions.NLaddersFont);
								g.DrawString(s, this.cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), _XCenter-(int)StarHalfWidth, P1Y-sz.Width - stdev);
							}
							else if (cviewoptions.TTestRSeries==CurrIndex)
							{
								string s = "^";
								SizeF sz = g.MeasureString(s, this.cviewoptions.NLaddersFont);
								g.DrawString(s, this.cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), _XCenter-(int)HatHalfWidth, P1Y-sz.Width - stdev);
							}
						}
						// Horizontal t-tests
						else if (cviewoptions.MakeTTest && this.IsVertical == true)
						{
							// Vertical t-test: the lift comes from the matching Y stddev series'
							// value at point i, and significance from the group's array at i/2.
							int Stdev = this.FindYStddev(CurrIndex);
							int e1 = 0;
							if (Stdev!=-1)
							{
								e1 = (int)(yMult*this.Data.Series(Stdev).DataPoint(i).y);
							}
							if (cviewoptions.TTestRSeries != CurrIndex && Stdev!=-1 && ((TResult[])StatRange[i/2])[CurrIndex].IsSignificant)
							{
								string s = "*";
								SizeF sz = g.MeasureString(s, this.cviewoptions.NLaddersFont);
								g.DrawString(s, this.cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), _XCenter-(int)StarHalfWidth, P1Y-sz.Width-e1);
							}
							else if (cviewoptions.TTestRSeries == CurrIndex)
							{
								string s = "^";
								SizeF sz = g.MeasureString(s, this.cviewoptions.NLaddersFont);
								g.DrawString(s, this.cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), _XCenter-(int)HatHalfWidth, P1Y-sz.Width-e1);
							}
						}
							// Error bar from the precomputed height: a vertical line at the slot
							// center spanning P1Y±pttemp, with caps 2×TagWidth wide; the range is
							// widened to the bar value ± stddev.
							int SerIndex = this.FindYStddev(CurrIndex);
						// Ysigma
						if (SerIndex != - 1 && OnAverageMode == false)
						{
							int pttemp = ((Point)StdevScreenPts[SerIndex][i]).Y;
						Point LBarStart = new Point((int)(StartingPoint+BarX+LBarIndex*LittleBarWidth+(StartingPoint+BarX+LittleBarWidth-1+LBarIndex*LittleBarWidth))/2, P1Y-pttemp);
						Point RBarStart = new Point((int)(BarX)/2, P1Y+pttemp);
						g.DrawLine(LinePen, LBarStart.X, LBarStart.Y, LBarStart.X, RBarStart.Y);
						g.DrawLine(LinePen, LBarStart.X-cviewoptions.TagWidth, LBarStart.Y, LBarStart.X+cviewoptions.TagWidth, LBarStart.Y);
						g.DrawLine(LinePen, LBarStart.X-cviewoptions.TagWidth, RBarStart.Y, LBarStart.X+cviewoptions.TagWidth, RBarStart.Y);
							
							double sum1 = System.Math.Abs(this.Data.Series(SerIndex).DataPoint(i).y);
								
							if (sum1>SigDiff)
								SigDiff = sum1;
							double newTop = this.Data.Series(CurrIndex).DataPoint(i).y + System.Math.Abs(sum1);
							double newBottom = this.Data.Series(CurrIndex).DataPoint(i).y - System.Math.Abs(sum1);
							if (newTop>TMax)
								TMax = newTop;
							if (newBottom<TMin)
								TMin = newBottom;
							SigDiff = 0;
						}

							// x - axis labels
						if (LBarIndex == 0)
						{
							// Labels are drawn once per group, from the first bar's edges; time
							// modes format through _Time, value modes round to NRoundToDecimals.
							string CurrMinStr, CurrYearStr, NextMinStr, NextYearStr;
							if (cviewoptions.BarChartXScaleMode != ChartViewOptions.BAR_CHART_XSCALE_MODE_VALUES_X1 && cviewoptions.BarChartXScaleMode != ChartViewOptions.BAR_CHART_XSCALE_MODE_VALUES_X1_X2)
							{
								if (cviewoptions.ShowLongTime)
									CurrMinStr = _Time.ToLongTimeString(dp1.x);
								else CurrMinStr = _Time.ToTimeString(dp1.x);

								CurrYearStr = _Time.ToDateString(dp1.x);
								if (cviewoptions.ShowLongTime)
									NextMinStr = _Time.ToLongTimeString(dp2.x);
								else NextMinStr = _Time.ToTimeString(dp2.x);

								NextYearStr = _Time.ToDateString(dp2.x);
							}
							else
							{
								CurrMinStr = Math.Round(dp1.x, cviewoptions.NRoundToDecimals).ToString();
								CurrYearStr = "";
								NextMinStr = Math.Round(dp2.x, cviewoptions.NRoundToDecimals).ToString();
								NextYearStr = "";
							}
							SizeF sizeCurrMin = g.MeasureString(CurrMinStr, cviewoptions.NLaddersFont);
							SizeF sizeCurrYr = g.MeasureString(CurrYearStr, cviewoptions.NLaddersFont);
							SizeF sizeNextMin = g.MeasureString(NextMinStr, cviewoptions.NLaddersFont);
							SizeF sizeNextYr = g.MeasureString(NextYearStr, cviewoptions.NLaddersFont);
							// Modes other than DATE and VALUES_X1 label every _XTags-th group at
							// its start tick; X1X2 modes also label and tick the end, and DTX1 and
							// DTX1X2 add a date row below. With _XTags 3, groups 0, 3 and 6 are
							// labeled.
							if (cviewoptions.BarChartXScaleMode != ChartViewOptions.BAR_CHART_XSCALE_MODE_DATE && cviewoptions.BarChartXScaleMode != ChartViewOptions.BAR_CHART_XSCALE_MODE_VALUES_X1)
							{
								if (index2 == _XTags)
								{
									if (cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_DTX1 || cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_TX1)
									{
										g.DrawString(CurrMinStr, cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), (int)(BarX-cviewoptions.TagWidth-sizeCurrMin.Width/2), Height-cviewoptions.YOffset+1);
									}
									else 
										g.DrawString(CurrMinStr, cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), (int)(BarX-cviewoptions.TagWidth), Height-cviewoptions.YOffset+1);

							
									if (cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_DTX1X2 || cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_TX1X2 || cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_VALUES_X1_X2)
									{
										g.DrawString(NextMinStr, cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), (int)(EndX-sizeNextMin.Width+2*cviewoptions.TagWidth), Height-cviewoptions.YOffset+1);
										// x ticks, 2nd graduation scale
										g.DrawLine(LinePen, (int)EndX, Height-cviewoptions.YOffset-cviewoptions.TagWidth, (int)EndX, Height-cviewoptions.YOffset+cviewoptions.TagWidth);
									}
									
									// x ticks
									g.DrawLine(LinePen,(int)BarX,Height-cviewoptions.YOffset-cviewoptions.TagWidth,(int)BarX, Height-cviewoptions.YOffset+cviewoptions.TagWidth);


									if (cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_DTX1)
									{
										g.DrawString(CurrYearStr, cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), (int)(BarX-cviewoptions.TagWidth-sizeCurrYr.Width/2), Height-cviewoptions.YOffset+1+sizeCurrMin.Height+1);
									}
									else if (cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_DTX1X2)
									{
										g.DrawString(CurrYearStr, cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), (int)(BarX-cviewoptions.TagWidth), Height-cviewoptions.YOffset+1+sizeCurrMin.Height+1);
										g.DrawString(NextYearStr, cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), (int)(EndX-sizeNextYr.Width), (int)(Height-cviewoptions.YOffset+1+sizeNextMin.Height+1));
									}

									index2 = 0;
								}
								index2++;
							}
							else if (cviewoptions.BarChartXScaleMode == ChartViewOptions.BAR_CHART_XSCALE_MODE_DATE)
							{
								// DATE mode centers the date under the group.
								if (index2 == _XTags)
								{
									g.DrawString(CurrYearStr, cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), (int)((BarX+EndX)/2-sizeCurrYr.Width/2), Height-cviewoptions.YOffset+1);
									index2 = 0;
								}
								index2++;
							}
							// ALl three must be different
							else 
							{
								// VALUES_X1 centers the value on the start tick; the group
								// starting at the first series' second-to-last point also labels
								// its end, closing the axis.
								if (index2 == _XTags)
								{
									if (i==SC2.Series(0).PointsCount-2)
									{
										g.DrawString(NextMinStr, cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), (int)(EndX-sizeNextMin.Width/2), Height-cviewoptions.YOffset+1);
										g.DrawLine(LinePen, (int)EndX, Height-cviewoptions.YOffset+1-cviewoptions.TagWidth, (int)EndX, Height-cviewoptions.YOffset+1+cviewoptions.TagWidth);
									}
									g.DrawString(CurrMinStr, cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), (int)(BarX-sizeCurrMin.Width/2), Height-cviewoptions.YOffset+1);
									g.DrawLine(LinePen,(int)BarX,Height-cviewoptions.YOffset-cviewoptions.TagWidth,(int)BarX, Height-cviewoptions.YOffset+cviewoptions.TagWidth);

									index2 = 0;
								}
								index2++;
							}
						}
					
				
						// The selection outline is inset by TagWidth inside the selected bar.
						if (CurrIndex == Selected && cviewoptions.Highlight)
							this.DrawRightRect(g, cviewoptions.SelectionColor, (float)cviewoptions.LaddersLineWidth, (int)(StartingPoint+BarX+(int)(LBarIndex*LittleBarWidth))+cviewoptions.TagWidth, (int)(P1Y+cviewoptions.TagWidth), (int)(StartingPoint+BarX+LittleBarWidth-cviewoptions.TagWidth+LBarIndex*LittleBarWidth), (int)(NullLineDist-cviewoptions.TagWidth));

						int AvStdevLine = 0;
						// On AVerage Mode 

						if (this.OnAverageMode == true)
						{
							// Average-mode whisker of ±stddev pixels at the slot center, plus
							// optional vertical text with the rounded stddev and average.
							AvStdevLine = (int)(yMult*StddevData.Series(CurrIndex).DataPoint(i/2).y);
							LittleBarWidth = Math.Round(LittleBarWidth, 0);
							int LineX = (int)(BarX+(int)(LBarIndex*LittleBarWidth+LittleBarWidth/2.0));
							g.DrawLine(LinePen, LineX , P1Y-AvStdevLine, LineX, P1Y+AvStdevLine);
							g.DrawLine(LinePen, LineX-cviewoptions.TagWidth, P1Y-AvStdevLine, LineX+cviewoptions.TagWidth, P1Y-AvStdevLine);
							g.DrawLine(LinePen, LineX-cviewoptions.TagWidth, P1Y+AvStdevLine, LineX+cviewoptions.TagWidth, P1Y+AvStdevLine);
							if (cviewoptions._DisplayStValues == true)
							{

								// fontheight is at least 8
								string value = "Stddev = " + Math.Round(StddevData.Series(CurrIndex).DataPoint(i/2).y, cviewoptions.NRoundToDecimals).ToString();
								SizeF sz = g.MeasureString(value, cviewoptions.NLaddersFont);
								g.DrawString(value, cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), (int)(StartingPoint+BarX+LBarIndex*LittleBarWidth+(LittleBarWidth/2.0 - sz.Height - cviewoptions.LineWidth)), P1Y, new StringFormat(StringFormatFlags.DirectionVertical));
								value = "value = " + Math.Round(AvData.Series(CurrIndex).DataPoint(i/2).y, cviewoptions.NRoundToDecimals).ToString();
								g.DrawString(value, cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), (int)(StartingPoint+BarX+LBarIndex*LittleBarWidth+(LittleBarWidth/2.0)), P1Y, new StringFormat(StringFormatFlags.DirectionVertical));
							}
						}
                        LBarIndex++;
					}
				}
            }
			
			// Readjust, so bars wont be cut off
			if (TMax == TMin)
			{
				// A flat range pins the far end to zero so the ladder still runs from the zero
				// line.
				if (TMin<0)
				{
					TMax = 0;
					MinScreenY = NullLineDist;
				}
				else 
				{
					MaxScreenY = NullLineDist;
					TMin=0;
				}
			}
			// First estimate only; YScrMult is recomputed in the tag loop below.
			YScrMult = (TMax-TMin)/((double)MaxScreenY-MinScreenY);
			bool TagsFromTop = false;
			MaxYVal = TMax + SigDiff;
			MinYVal = TMin - SigDiff;
			TMin = MinYVal; TMax = MaxYVal;
			// A range spanning zero fills the plot between 1.4×YOffset margins, with tags counted
			// from the top.
			if (TMin < 0 && TMax >= 0)
			{
				MinScreenY = (int)(Height - cviewoptions.YOffset*1.4);
				MaxScreenY = (int)((cviewoptions.YOffset*1.4));
				TagsFromTop = true;
			}

			// null line is above the plot
			else if (TMin <0 && TMax<0)
			{
				// All-negative data puts zero at the top, at NullLineDist.
				TMax = 0;
				MinScreenY = NullLineDist;
				MaxScreenY = Height - (int)(cviewoptions.YOffset*1.4);
			}
			// null line is below the plot
			else if (TMin >=0 && TMax >= 0)
			{
				// Non-negative data puts zero at the bottom, at NullLineDist.
				TMin = 0;
				MaxScreenY = (int)((cviewoptions.YOffset*1.4));
				MinScreenY = NullLineDist;
				TagsFromTop = true;
			}
		
			// Pixel step and value step per tag: a range of 0 to 50 with 5 tags gives 10 per tag,
			// read from the top as 50, 40, …, 0.
			double YDistBetween = (double)(MaxScreenY - MinScreenY) / cviewoptions._YTagsCount;
			double YBTagVal = (TMax - TMin)/cviewoptions._YTagsCount;

			for(int i=0;i<=cviewoptions._YTagsCount; i++)
			{
				string YTagVal = "";
				// Bottom-up labels; the fields receive swapped copies of the locals, and YScrMult
				// becomes range over pixel span, which YValue later uses.
				if (TagsFromTop == false)
				{
					MaxYVal = TMax;
					this.MinScreenY = MaxScreenY;
					this.MaxScreenY = MinScreenY;
					YScrMult = -(TMin - MaxYVal)/((double)MinScreenY - MaxScreenY);
					YTagVal = Math.Round((TMin + i*YBTagVal), cviewoptions.NRoundToDecimals).ToString();
				}
				else
				{
					MinYVal = TMin;
					this.MinScreenY = MaxScreenY;
					this.MaxScreenY = MinScreenY;
					YDistBetween = (double)(MaxScreenY - MinScreenY) / cviewoptions._YTagsCount;
					YScrMult = (TMax - MinYVal)/((double)MinScreenY - MaxScreenY);
					YTagVal = Math.Round((TMax - i*YBTagVal), cviewoptions.NRoundToDecimals).ToString();
				}
				SizeF size = g.MeasureString(YTagVal, cviewoptions.NLaddersFont);

				// Each label is right-aligned left of the axis and vertically centered on its
				// tick; the tick reaches TagWidth to each side, and the optional grid line crosses
				// the plot.
				g.DrawString(YTagVal, cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor),cviewoptions.XOffset-cviewoptions.TagWidth-(int)size.Width,(int)(MaxScreenY-i*YDistBetween-cviewoptions.NLaddersFont.Height/2));
				g.DrawLine(LinePen, cviewoptions.XOffset-cviewoptions.TagWidth, (int)(MaxScreenY-i*YDistBetween), cviewoptions.XOffset+cviewoptions.TagWidth, (int)(MaxScreenY-i*YDistBetween));
				if (cviewoptions.ShowHorizontalGrid)
				{
					Pen TemPen = new Pen(new SolidBrush(cviewoptions.GridColor), (float)cviewoptions.GridWidth);
					g.DrawLine(TemPen, cviewoptions.XOffset+cviewoptions.TagWidth, (int)(MaxScreenY-i*YDistBetween), Width-cviewoptions.XOffset-cviewoptions.TagWidth, (int)(MaxScreenY-i*YDistBetween));
				}
			}
			string sUnits = "";

			// The units caption is drawn above the top-left corner of the ladder.
			sUnits = cviewoptions.ChartUnits;
			SizeF sunits = g.MeasureString(sUnits, cviewoptions.NLaddersFont);

			g.DrawString(sUnits, cviewoptions.NLaddersFont, new SolidBrush(cviewoptions.LaddersColor), cviewoptions.XOffset-cviewoptions.TagWidth*2, cviewoptions.YOffset-sunits.Height-cviewoptions.TagWidth*2);
			
			// Restores the highlight so SaveAsImage's temporary false affects only one render.
			if (cviewoptions.Highlight==false)
				cviewoptions.Highlight = true;
			DrawLaddersNoLegend(g);
        }

		/// <summary>
		/// MouseY -> YValue
		/// </summary>
		/// <param name="mouseY"></param>
		/// <returns></returns>
		public double YValue(int mouseY)
		{

			// Inverts the ladder mapping: value = MaxYVal - (mouseY - MinScreenY) × YScrMult,
			// rounded to 6 decimals. With MaxYVal 100, MinScreenY 20, YScrMult 0.5 and mouseY 60
			// the result is 80. When MaxYVal is zero it measures from MinYVal with the sign
			// flipped.
			double max = MaxYVal;
			double Mult = 1;
			if (this.MaxYVal == 0)
			{
				max = MinYVal;
				Mult = -1;
			}
			double x = Math.Round(max-(Mult*(mouseY-MinScreenY)*YScrMult), 6);
			return x;
		}

		/// <summary>
		/// Finds Stdev of series, -1 if theres no
		/// Stdev series,
		/// assumes only 1 Stdev of every series
		/// </summary>
		/// <param name="sindex"> -1 if theres no Stdev of sindex series</param>
		/// <returns></returns>
		/// 
		public int FindYStddev(int sindex)
		{
			// Returns the first shown option whose _YStdevOfSeries equals sindex; hidden stddev
			// series are ignored.
			for(int i=0;i<sviewoptions.Count;i++)
				if (((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries == sindex && ((SeriesViewOptions)sviewoptions[i]).Show)
					return i;
			
			return -1;
		}

		/// <summary>
		/// Counts shown series that are neither X nor Y stddev series, which is the number of bar
		/// slots per group.
		/// </summary>
		private int ShowingCount()
		{
			int n=0;
			for(int i=0;i<Data.SeriesCount;i++)
			{
				if (((SeriesViewOptions)sviewoptions[i]).Show && ((SeriesViewOptions)sviewoptions[i])._XStdevOfSeries==-1 && ((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries==-1)
					n++;
			}
			return n;
		}

		public void SaveAsImage(string filename)
		{
			try
			{
				// Highlight off, so the image has no selection frame; Draw switches it back on.
				cviewoptions.Highlight = false;
				this.Redraw();
                using (FileStream fs_Open = File.Open(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
				{
					// The format is chosen by the lowercased extension (.bmp, .jpg or .gif); any
					// other extension writes no image into the created file.
					string ext = Path.GetExtension(filename).ToLower();
					if (ext.Equals(".bmp"))
						FullBmp.Save(fs_Open, ImageFormat.Bmp);
					else if (ext.Equals(".jpg"))
						FullBmp.Save(fs_Open, ImageFormat.Jpeg);
					else if (ext.Equals(".gif"))
						FullBmp.Save(fs_Open, ImageFormat.Gif);
					fs_Open.Close();
				}
			}
			catch (Exception) { throw; }


		}

		/// <summary>
		/// The left margin must hold the widest of: a template of NRoundToDecimals+3 "L"s and a
		/// ".", the rounded extreme values of shown series, and half the date and time labels of
		/// the selected series' first x. It then adds 2×TagWidth and one "L"; when the legend is
		/// not outside, only the half labels count.
		/// </summary>
		private int CalcChartXOffset(System.Drawing.Graphics g)
		{
			string largest="";
			

			// Both extremes start at 0, so the measured range always includes zero.
			double LargestY = 0;
			double SmallestY = 0;
			for(int i=0;i<this.Data.SeriesCount;i++)
			{
				if (((SeriesViewOptions)sviewoptions[i]).Show)
				{
					double BYVal = Data.Series(i).BiggestValue();
					double SYVal = Data.Series(i).SmallestValue();

					if (BYVal > LargestY) 
						LargestY = BYVal;
					if (SYVal < SmallestY)
						SmallestY = SYVal;
				}
			}
			Time _RealTime = new Time();
			for(int i=0;i<cviewoptions.NRoundToDecimals+3;i++)
				largest+="L";
			largest+=".";

			// T2
			SizeF size6 = g.MeasureString(largest, cviewoptions.NLaddersFont);

			// Y2
			SizeF sizey11 = g.MeasureString(Math.Round(LargestY, cviewoptions.NRoundToDecimals).ToString(), cviewoptions.NLaddersFont);
			SizeF sizey12 = g.MeasureString(Math.Round(SmallestY, cviewoptions.NRoundToDecimals).ToString(), cviewoptions.NLaddersFont);
			double LargestXSeriesMarginal = Data.Series(this.Selected).DataPoint(0).x;
			
			// X1
			SizeF LargDateSz = g.MeasureString(_RealTime.ToDateString(LargestXSeriesMarginal), cviewoptions.NLaddersFont);
			SizeF LargTimeSz = g.MeasureString(_RealTime.ToTimeString(LargestXSeriesMarginal), cviewoptions.NLaddersFont);

			int offsetdist = 0;
			SizeF TXt = g.MeasureString("L", cviewoptions.NLaddersFont);

			if (cviewoptions._DisplayLegendOutside == false)
			{
				DataSeries t = new DataSeries(new double[] {LargDateSz.Width/2,LargTimeSz.Width/2});
				offsetdist = (int)(t.BiggestValue()+cviewoptions.TagWidth*2+TXt.Width);
			}
			else 
			{
				DataSeries m = new DataSeries(new double[] {size6.Width, sizey11.Width, sizey12.Width, LargDateSz.Width/2,LargTimeSz.Width/2});
				offsetdist = (int)(m.BiggestValue()+cviewoptions.TagWidth*2+TXt.Width);
			}


			return offsetdist;
		}

		/// <summary>
		/// Accepts the two y values in either order; x1 is taken as the left edge, with width |x2 -
		/// x1|.
		/// </summary>
		private void FillRightRect(Graphics g, Color c, int x1, int y1, int x2, int y2)
		{
			try
			{
				int xDist = Math.Abs(x2-x1);
				int yDist = Math.Abs(y2-y1);
				if (y2>y1)
					g.FillRectangle(new SolidBrush(c), x1, y1, xDist, yDist);
				else
					g.FillRectangle(new SolidBrush(c), x1, y2, xDist, yDist);
			}
			catch (Exception) {}
		}

		/// <summary>
		/// Draws the outline as four lines with the given pen width.
		/// </summary>
		private void DrawRightRect(Graphics g, Color c, float linewidth, int x1, int y1, int x2, int y2)
		{
			Pen p = new Pen(new SolidBrush(c), linewidth);
			g.DrawLine(p, x1, y1, x2, y1);
			g.DrawLine(p, x2, y1, x2, y2);
			g.DrawLine(p, x2, y2, x1, y2);			
			g.DrawLine(p, x1, y2, x1, y1);
		}



		/// <summary>
		/// Plot width per bar pair in integer pixels: a 500 px area with 10 points (5 pairs) gives
		/// 100.
		/// </summary>
		private int BarWidth(int SeriesIndex)
		{
			return (this.Width-2*cviewoptions.XOffset)/(Data.Series(SeriesIndex).PointsCount/2);
		}

		/// <summary>
		/// One title line plus two ladder lines.
		/// </summary>
		private int CalcChartYOffset(Graphics g)
		{
			string s = "L";
			SizeF sz = g.MeasureString(s, cviewoptions.NTitleFont);
			SizeF sz1 = g.MeasureString(s, cviewoptions.NLaddersFont);

			return (int)(sz.Height+sz1.Height*2);
		}

		/// <summary>
		/// Midpoint of the padded range, where both ends include zero: values from 10 to 50 give
		/// max 50 and min 0, so 25. Stddev padding adds the largest stddev value to each end.
		/// </summary>
		private double OneScaleConst()
		{
			double max = 0, min=0, MaxS, MinS;

			// for YStdevs
			
			for(int i=0;i<Data.SeriesCount;i++)
			{
				if (((SeriesViewOptions)sviewoptions[i]).Show)
				{
					double ddraw = 0;
					int stdev = FindYStddev(i);
					if (stdev != -1)
						ddraw = Math.Abs(Data.Series(stdev).BiggestValue());

					if (OnAverageMode==false)
					{
						MaxS=Data.Series(i).BiggestValue()+ddraw; 
						MinS = Data.Series(i).SmallestValue()-ddraw; 
					}
					else 
					{
						MaxS=StddevData.Series(i).BiggestValue()+AvData.Series(i).BiggestValue();
						MinS = AvData.Series(i).SmallestValue()-StddevData.Series(i).BiggestValue();
					}
					if (MaxS > max)
						max = MaxS;
					if (MinS < min)
						min = MinS;
				}
			}
			return (max+min)/2.0;
		}

		/// <summary>
		/// Pixels per unit so that the largest value sits half the usable height above center:
		/// (Height - 2.8×YOffset)/2/(max - ScaleConst). Height 400, YOffset 30, max 50 and
		/// ScaleConst 25 give 158/25 = 6.32; a zero range uses 1.
		/// </summary>
		private double OneYMult(double ScaleConst)
		{
			double max = 0, h;
			for(int i=0;i<Data.SeriesCount;i++)
			{
				if (((SeriesViewOptions)sviewoptions[i]).Show)
				{
					double ddraw = 0;
					int stdev = FindYStddev(i);
					if (stdev != -1)
						ddraw = Math.Abs(Data.Series(stdev).BiggestValue());

					if (OnAverageMode==false)
					{
						h=Data.Series(i).BiggestValue();
						h += ddraw;
					}
					else h = AvData.Series(i).BiggestValue()+StddevData.Series(i).BiggestValue();
					if (h > max)
						max = h;
				}
			}
			double Area = max-ScaleConst;
			if (Area == 0)
				Area = 1;
			return (this.Height-this.cviewoptions.YOffset*2.8)/2.0/Area;
		}

		/// <summary>
		/// With exactly two points, LArea spans the plot so LArea/2 centers the single bar, and the
		/// 0 multiplier puts every series at that x. With more than four points, the margins are
		/// the first and last point-pair gaps in pixels plus room for the bars; otherwise each side
		/// gets a third of the plot.
		/// </summary>
		private double SinglePtXMult(int seriesindex, ref int LArea, ref int RArea)
		{
			if (Data.Series(seriesindex).PointsCount == 2)
			{
				LArea = Width - 2*cviewoptions.XOffset;
				RArea = Width - 2*cviewoptions.XOffset;
				return 0;
			}
			if (Data.Series(seriesindex).PointsCount > 4)
			{
				double Start2 = Data.Series(seriesindex).DataPoint(2).x - Data.Series(seriesindex).DataPoint(0).x;
				double End2 = Data.Series(seriesindex).DataPoint(Data.Series(seriesindex).PointsCount-1).x - Data.Series(seriesindex).DataPoint(Data.Series(seriesindex).PointsCount-3).x;
				double YP = this.XMult(seriesindex);
				int StartInXP = (int)(Start2*YP);
				int EndInXP = (int)(End2*YP);
				int ss = this.ShowingCount();
				LArea = StartInXP + (int)(ss*cviewoptions.LineWidth) + ss;
				RArea = EndInXP + (int)(ss*cviewoptions.LineWidth) + ss;
			}
			else 
			{
				LArea = (Width - cviewoptions.XOffset*2)/3;
				RArea = (Width - cviewoptions.XOffset*2)/3;			
			}

			double EndX;
			double StartX;
			// The span is the series' first-to-last x for time-based data, otherwise the range of
			// the x series; the multiplier spreads the remaining width over that span.
			if (Data.DataXMode == SeriesCollection.TIME_AS_X)
			{
				EndX = Data.Series(seriesindex).DataPoint(Data.Series(seriesindex).PointsCount-1).x;
				StartX = Data.Series(seriesindex).DataPoint(0).x;
			}
			else 
			{
				EndX = Data.Series(Data.DataXMode).BiggestValue();
				StartX = Data.Series(Data.DataXMode).SmallestValue();
			}
			if (EndX != StartX)
				return (Width-(cviewoptions.XOffset*2+LArea/2+RArea/2))/(EndX-StartX);
			else return (Width-(cviewoptions.XOffset+LArea/2+RArea/2))/2;
			
		}

		/// <summary>
		/// Pixels per x unit across shown series (AvData in average mode), from the earliest start
		/// to the latest end for time-based or imprinted data, else over the x series' range. A 600
		/// px width with offset 50 over 0 to 100 gives 5; an empty range returns half the area.
		/// </summary>
		private double XMult(int SeriesIndex)
		{
			double max = 0, min = 0;
			ArrayList Starts = new ArrayList();
			ArrayList Ends = new ArrayList();
			if (OnAverageMode == false)
			{
				for(int i=0;i<Data.SeriesCount;i++)
					if (((SeriesViewOptions)sviewoptions[i]).Show)
					{
						Starts.Add(Data.Series(i).DataPoint(0).x);
						Ends.Add(Data.Series(i).DataPoint(Data.Series(i).PointsCount-1).x);
					}
			}
			else 
			{
				for(int i=0;i<this.AvData.SeriesCount;i++)
					if (((SeriesViewOptions)sviewoptions[i]).Show)
					{
						Starts.Add(AvData.Series(i).DataPoint(0).x);
						Ends.Add(AvData.Series(i).DataPoint(AvData.Series(i).PointsCount-1).x);
					}
			}

			DataSeries EndsSeries = new DataSeries((double[])Ends.ToArray(typeof(double)));
			DataSeries StartsSeries = new DataSeries((double[])Starts.ToArray(typeof(double)));
			EndsSeries.SortByY();
			StartsSeries.SortByY();
			if (Data.DataXMode == SeriesCollection.TIME_AS_X || Data.Imprinted == true)
			{
				max = EndsSeries.BiggestValue();
				min = StartsSeries.SmallestValue();
			}
			else 
			{
				max = Data.Series(Data.DataXMode).BiggestValue();
				min = Data.Series(Data.DataXMode).SmallestValue();
			}
			if (max != min)
				return (double)(Width-2.0*cviewoptions.XOffset)/(max-min);
			else return (Width-2.0*cviewoptions.XOffset)/2;
		}

	}
}
