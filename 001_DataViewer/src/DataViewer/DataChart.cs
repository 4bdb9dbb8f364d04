/*
 * Renders several data series onto one GDI+ chart. The output is a plot bitmap (Bmp) with a boxed
 * plot area, tick ladders, event markers and standard-deviation bars, plus a legend strip
 * (ListBmp) and a composite of both (FullBmp). Data, sviewoptions and EventsData are parallel
 * lists indexed by series, and every method here that adds, removes or filters series updates all
 * three together. Redraw builds the legend first, because its width fixes the plot width, then
 * Draw resizes Bmp through CreateBitmap and paints it, and finally both images are copied into
 * FullBmp. While ladders are drawn they record a reference pixel, its data value and the data
 * units per pixel; MouseXValue, MouseYValue and GetScreenXFromDataValue use these to convert
 * between screen and data, and Save and Open stream data, per-series options, chart options and
 * events in one fixed order.
 */
using System;
using System.Drawing;
using System.IO;

namespace DataViewer
{
	/// <summary>
	/// Provides time-log data of several time series on the same chart.
	/// The time-log data types should be of type DataPoint, also each time-log data should be added 
	/// to chart individually, within DataSeries.
	/// </summary>
	public class DataChart
	{
		/// <summary>
		/// Set to true by Draw(int, int) once it has found data to paint, and set back to false
		/// when that method ends, so a caller can poll it to see whether a render is in progress.
		/// </summary>
		public bool Locked = false;

		public const int ST_NOCTURNAL = 1;
		public const int ST_COLD_FLOURESCENT = 2;
		public const int ST_SPRING_BLOOM = 3;
		public const int ST_SUNRISE = 4;
		public const int ST_GREY_VOID = 5;

		/// <summary>
		/// Side length in pixels of each event marker, and the height of each event row. Rows stack
		/// downward from YOffset, one for each shown series that has ShowEventsForSeries set.
		/// </summary>
		public const int EventsLadderHeight=7;

		/// <summary>
		/// Legend strip, rebuilt by DrawListBmp on every Redraw. Its width is subtracted from the
		/// requested width to get the plot width.
		/// </summary>
		public Bitmap ListBmp = new Bitmap(50,50); //Initial Size
		/// <summary>
		/// Composite image handed to callers. SetSize replaces it with a blank bitmap and Redraw
		/// replaces it with the legend-plus-plot composite. Its Width and Height also drive the
		/// font fitting and the default Redraw size.
		/// </summary>
		public Bitmap FullBmp = new Bitmap(50,50);  //Initial Size
		/// <summary>
		/// Series being charted. Index i here matches sviewoptions[i] and EventsData.Series(i), and
		/// every method that changes the series count keeps the three in step.
		/// </summary>
		public SeriesCollection Data; //Raw Data set
		/// <summary>
		/// One series per data series, holding event points whose x is the event time in second
		/// units, whose Text is the description and whose Text2 is the link. These are drawn by
		/// DrawEventsComplexStyle and hit-tested by GetLinkAtPosition.
		/// </summary>
		public SeriesCollection EventsData; //Events Series

		/// <summary>
		/// ExpEvent objects drawn by DrawEvents and DrawEventsSimpleStyle and written and read by
		/// Save and Open. This list is separate from EventsData, which is not saved.
		/// </summary>
		public System.Collections.ArrayList Events = new System.Collections.ArrayList(); //Events
						
		/// <remarks> Bmp: this variable contains the original bitmap with the data charted without the tags of time sizes </remarks>
		public Bitmap Bmp;

		/// <summary>
		/// Wraps cviewoptions. Open and Clone replace the instance behind it.
		/// </summary>
		public ChartViewOptions ChartOptions{
			get{return cviewoptions;} 
			set{cviewoptions = value;} 
		}

        /// <summary>
        /// When true, Draw and Draw2 call AutoTagsCalc before painting so that the time-tag spacing
        /// follows the data span.
        /// </summary>
        private bool AutoTags = false;
		/// <summary>
		/// Converter shared by the ladder and event code between DateTime, the second units used
		/// for x values, and date and time strings.
		/// </summary>
		private Time _time = new Time();

		/// <summary>
		/// Graphics bound to Bmp. Draw, Draw2, Draw3 and CalculateFonts dispose it and create a new
		/// one each time, because CreateBitmap may have replaced Bmp in the meantime.
		/// </summary>
		private Graphics g; //Graphics Object for Bmp

		/// <summary>
		/// A single Random instance, so that successive RandomColor calls give different colours.
		/// </summary>
		private System.Random rnd = new Random();

		/// <summary>
		/// Collection that is actually scaled during Draw. It is Data itself unless ViewLastSeconds
		/// trims it to the most recent seconds. ScaleConst, YMult and XMult read from it, so they
		/// give meaningful results only after a draw method has assigned it.
		/// </summary>
		private SeriesCollection DataSc;

		//Variables that are changing during the mouse move event.
		private int MouseX, MouseY;
		/// <summary>
		/// Last value computed by MouseXValue. It is kept only as a cache of that getter's result.
		/// </summary>
		private double _MouseXValue;
		/// <summary>
		/// Screen pixel of the X reference point in the view finder. Zero means no ladder has
		/// calibrated it yet, and GetScreenXFromDataValue treats that case as a signal to redraw
		/// first.
		/// </summary>
		private int _SmDrawedPtX =0; 
		private int _SmDrawedPtY =0; 
		/// <summary>
		/// Data value found at the reference pixels _SmDrawedPtX and _SmDrawedPtY.
		/// </summary>
		private double _SmPtValX =0d;
		private double _SmPtValY =0d;
		/// <summary>
		/// Data units per pixel on each axis. For example, 3600 seconds spread over 360 pixels
		/// gives 10.
		/// </summary>
		private double _UtsToPtX =0d;
		private double _UtsToPtY =0d;

		//tepmorary "Save the State of the ViewFinder" control variables
		private int s_SmDrawedPtX;
		/// <summary>
		/// Snapshot of the six view-finder fields. SaveViewFinder fills it and RestoreViewFinder
		/// copies it back.
		/// </summary>
		private int s_SmDrawedPtY;
		private double s_SmPtValX;
		private double s_SmPtValY;
		private double s_UtsToPtX;
		private double s_UtsToPtY;

		/// <summary>
		/// Horizontal zoom factor. It multiplies the plot width in CreateBitmap and MaxWidth and
		/// the divisor of the point-thinning step in the draw methods. AutoArrangeSeries and
		/// Normalize reset it to 1.
		/// </summary>
		public double ChartXScale = 1.0f;

		/// <summary>
		/// Chart-wide view options, covering offsets, fonts, colours, tag modes and scaling mode.
		/// The draw methods write YOffset, XOffset and the fitted fonts back into it.
		/// </summary>
		public ChartViewOptions cviewoptions;
		/// <summary>
		/// One SeriesViewOptions per series, stored boxed in an ArrayList and cast at every use. It
		/// must stay the same length as Data, because most loops index both lists with the same i.
		/// </summary>
		public System.Collections.ArrayList sviewoptions = new System.Collections.ArrayList();
		/// <summary>
		/// Legend row numbers to outline in DrawListBmp. These count drawn rows only, so they
		/// differ from series indices when some series are hidden.
		/// </summary>
		public System.Collections.ArrayList Selections = new System.Collections.ArrayList();

		/// <summary>
		/// Chart Contructor
		/// </summary>
		/// <param name="Data">The time-log data type of series</param>
		/// <param name="Width">Chart Bitmap's Width</param>
		/// <param name="Height">Chart Bitmap's Height</param>
		public DataChart(SeriesCollection Data,int Width, int Height)
		{
			// Data must be assigned before anything else, because CreateBitmap and FillEventsData
			// both read it. SetSize runs before CreateBitmap so that WindowWidth and WindowHeight
			// exist when the bitmap is allocated.
			this.Data = Data;
			SetSize(Width, Height);
			cviewoptions = new ChartViewOptions();
			cviewoptions.Highlight = true;
			cviewoptions.DrawCircles = false;

			//Create Common SeriesViewOptions
			for(int i=0; i<Data.SeriesCount; i++)
			{
				// Each series gets a light random colour and its own name, which keeps
				// sviewoptions index-aligned with Data from the start.
				SeriesViewOptions sviewop = new SeriesViewOptions();
				sviewop.ViewColor = RandomColor();
				sviewop.Name = Data.Series(i).Name;
				sviewoptions.Add(sviewop);
			}

			// The view options must exist before this call, because CreateBitmap reads _YScale and
			// Show from them. FillEventsData then creates one empty event series per data series.
			CreateBitmap();
			FillEventsData();			
		}

		/// <summary>
		/// Converts the time into the same second units used for data x values and stores the event
		/// as a point with y 0 in the event series at SeriesIndex. That index must exist in
		/// EventsData, which holds one series per data series.
		/// </summary>
		public void AddSeriesEvent(int SeriesIndex, System.DateTime AtTime, string Description, string Link)
		{
			Time ti = new Time();
			double xtime = ti.ToSecondUnits(AtTime);
			DataPoint ev = new DataPoint(xtime,0d, true);
			ev.Text = Description;
			ev.Text2 = Link;
			EventsData.Series(SeriesIndex).AddPoint(ev);
		}

		private void FillEventsData()
		{
			// Discards any existing event points and rebuilds EventsData with one empty series,
			// named after its data series, for each series in Data.
			EventsData = new SeriesCollection();
			for(int i=0; i<Data.SeriesCount; i++)
			{
				DataSeries ds = new DataSeries(); //Empty series
				ds.Name = Data.Series(i).Name;
				EventsData.AddSeriesNoTrim(ds);
			}
		}

		/// <summary>
		/// Replaces Data with the collection that Data.TrimTo returns for the span Time1 to Time2,
		/// both converted to second units. sviewoptions and EventsData are left as they are.
		/// </summary>
		public void SplitTo(System.DateTime Time1, System.DateTime Time2)
		{
			Time ti = new Time();
			double x1 = ti.ToSecondUnits(Time1);
			double x2 = ti.ToSecondUnits(Time2);

			SeriesCollection n = Data.TrimTo(new DiX(x1,x2));
			Data = n;
		}

		public void SetSeriesVisible(int Index, bool Visible)
		{
			// Indices outside the option list are ignored. ApproveSelection then moves Selected to
			// the first visible series when the one being hidden was selected.
			if((Index>=0)&&(Index<sviewoptions.Count))
			{
				((SeriesViewOptions)sviewoptions[Index]).Show = Visible;
				ApproveSelection();
			}
		}

		public void Redraw()
		{
			// Redraws at FullBmp's current size, which is the size of the last SetSize call or of
			// the last composite.
			Redraw(FullBmp.Width, FullBmp.Height);
		}

		public void SetSelections(System.Collections.ArrayList Selections)
		{
			this.Selections = Selections;
		}

		public void Redraw(int width, int height, int xscr, int yscr, bool ShowLastValue)
		{
			// A zero width or height leaves FullBmp unchanged. The legend is drawn first, because
			// its width decides how much width is left for the plot.
			if(width ==0 || height == 0)
			{
				return;
			}
			this.DrawListBmp(ShowLastValue, height);
			// The plot is drawn with the scroll offsets subtracted from every point. For example,
			// a width of 800 with a 150-pixel legend gives a 650-pixel plot at x 0, and the legend
			// is then pasted at x 650.
			Draw(xscr,yscr, width - ListBmp.Width, height);
			
			// A fresh bitmap of the full size receives both parts, and it replaces FullBmp only
			// after both have been copied.
			Bitmap bmp = new Bitmap(width, height);
			Graphics g = Graphics.FromImage(bmp);
			g.DrawImage(Bmp,0,0);
			g.DrawImage(ListBmp, width - ListBmp.Width, 0);
			g.Dispose();
			FullBmp = bmp;
		}

		public void Redraw(int width, int height)
		{
			// Same as the five-argument Redraw, but with no scroll offset and without the last
			// values in the legend.
			if(width ==0 || height == 0)
			{
				return;
			}
			this.DrawListBmp(false, height);
			Draw(0,0, width - ListBmp.Width, height);
			
			Bitmap bmp = new Bitmap(width, height);
			Graphics g = Graphics.FromImage(bmp);
			g.DrawImage(Bmp,0,0);
			g.DrawImage(ListBmp, width - ListBmp.Width, 0);
			g.Dispose();
			FullBmp = bmp;
		}

		public DateTime[] DataRange()
		{
			Time ti = new Time();
			// Returns null when there are no series. Otherwise only series 0 is consulted, and its
			// first and last points are taken as the range, which assumes its points are ordered
			// by x.
			if(Data.SeriesCount<1)
			{
				return null;
			}
			double d1 = Data.Series(0).DataPoint(0).x;
			double d2 = Data.Series(0).DataPoint(Data.Series(0).PointsCount-1).x;
			
			DateTime[] dr = new DateTime[2];
			dr[0] = ti.ToDateTime(d1);
			dr[1] = ti.ToDateTime(d2);
			return dr;
		}

		private void AdjustUnitsFontX(Graphics g, ref System.Drawing.Font ret)
		{
			// Finds the longest name among the series that are shown and are not a Y-deviation
			// series. That name is the string the legend font has to fit.
			string largest = "";
			int i;
			for(i = 0; i<Data.SeriesCount; i++)
			{
				if(((SeriesViewOptions)sviewoptions[i]).Show && ((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries==-1 && Data.Series(i).Name.Length > largest.Length)
				{
					largest = Data.Series(i).Name;
				}
			}

			// s0 is the width of that name at the base font and s1 its width at the candidate font
			// ret. The branches below compare both against MAX_LIST_WIDTH.
			SizeF s0 = g.MeasureString(largest, cviewoptions.LaddersFont);
			SizeF s1 = g.MeasureString(largest, ret);

			// If the name already fits at the base font, the base font is used unchanged and no
			// search is needed.
			if(s0.Width < ChartViewOptions.MAX_LIST_WIDTH)
			{					
				ret = (Font)cviewoptions.LaddersFont.Clone();
				return;
			}

			// A candidate narrower than 230 pixels grows by one point and the method recurses, as
			// long as NUnitsFont is still under 20 points.
			if(s1.Width<230)
			{
				if(cviewoptions.NUnitsFont.Size<20)
				{
					ret = new Font(cviewoptions.LaddersFont.Name, ret.Size+1);
					AdjustUnitsFontX(g, ref ret);
				}
			}
			else if(s0.Width > ChartViewOptions.MAX_LIST_WIDTH && s1.Width<ChartViewOptions.MAX_LIST_WIDTH)
			{
				return;
			}
			else if(s1.Width>ChartViewOptions.MAX_LIST_WIDTH)
			{
				if(s0.Width<ChartViewOptions.MAX_LIST_WIDTH)
				{
					ret = (Font)cviewoptions.LaddersFont.Clone();															
					return;
				}

				if(ret.Size>2)
				{					
				 	ret = new Font(cviewoptions.LaddersFont.Name, ret.Size-1.1f);
					if(g.MeasureString(largest, ret).Width>ChartViewOptions.MAX_LIST_WIDTH) AdjustUnitsFontX(g, ref ret);
				}
			}
		}


		private void AdjustUnitsFont(Graphics g)		
		{
			// The width fit and the height fit each start from a clone of LaddersFont, so the
			// shared base font object is never handed out or replaced.
			System.Drawing.Font ret0 = (Font)cviewoptions.LaddersFont.Clone();
			System.Drawing.Font ret1 = (Font)cviewoptions.LaddersFont.Clone();

			AdjustUnitsFontX(g,ref ret1);
			AdjustUnitsFontY(g,ref ret0);

            // The smaller of the two candidates wins, so the legend satisfies both limits. For
            // example, a 9-point width fit and an 11-point height fit give a 9-point NUnitsFont.
            if (ret1.Size < ret0.Size)
            {
                cviewoptions.NUnitsFont = (Font)ret1.Clone();
            }
            else
            {
                cviewoptions.NUnitsFont = (Font)ret0.Clone();
            }
		}

		private void AdjustUnitsFontY(Graphics g, ref System.Drawing.Font ret)
		{
			// Every shown series except Y-deviation series takes one legend row. If all rows fit
			// at the base font height within FullBmp, the base font is kept.
			int _n = ShowingCount();
			if(_n*cviewoptions.LaddersFont.Height<FullBmp.Height)
			{
				ret = (Font)cviewoptions.LaddersFont.Clone();
				return;
			}
			// Otherwise the font shrinks by 1.3 points and the method recurses until the rows fit
			// or the size reaches 2 points. For example, 30 rows at 16 pixels need 480, which
			// exceeds a height of 400, so it shrinks.
			if(_n*ret.Height>FullBmp.Height && ret.Size>2)
			{
				ret = new Font(cviewoptions.LaddersFont.Name, ret.Size-1.3f);
				AdjustUnitsFontY(g, ref ret);
			}
		}

		/// <summary>
		/// Creates a part of image displayed for series
		/// </summary>
		/// <param name="g"></param>
		/// <returns>Returns the width of the bitmap</returns>
		private int CalcListBoxWidth(Graphics g, bool ShowLastValue)
		{
			// Measures each shown series label, with the rounded last y value appended when
			// ShowLastValue is set, in the fitted NUnitsFont, and keeps the widest.
			int ret = 0;
			for(int i = 0; i<Data.SeriesCount; i++)
			{
				if(((SeriesViewOptions)sviewoptions[i]).Show)
				{
					string n = Data.Series(i).Name;

					if(Data.Series(i).PointsCount>0)
					{
						if(ShowLastValue)
						{
							n += " " + System.Math.Round(Data.Series(i).DataPoint(Data.Series(i).PointsCount-1).y, cviewoptions.NRoundToDecimals);
						}
					}

					SizeF s = g.MeasureString(n, cviewoptions.NUnitsFont);
					
					if(s.Width>ret)
					{
						ret = (int)s.Width;
					}
				}
			}

			// With last values shown the strip is at least 200 pixels wide, and it is always
			// capped at MAX_LIST_WIDTH. Two TagWidth margins are then added, so a widest label of
			// 120 with ShowLastValue gives 200 plus 2*TagWidth.
			if(ShowLastValue && ret < 200)
			{
				ret = 200;
			}

			if(ret>ChartViewOptions.MAX_LIST_WIDTH)
			{
				ret = ChartViewOptions.MAX_LIST_WIDTH;
			}

			ret = ret + cviewoptions.TagWidth*2;
			return ret;
		}

		/// <summary>
		/// Sets Bitmap size of chart
		/// </summary>
		/// <param name="Width"></param>
		/// <param name="Height"></param>
		public void SetSize(int Width, int Height)
		{
			// Non-positive sizes are ignored. Otherwise FullBmp becomes a blank bitmap of the new
			// size and the window size is recorded, but Bmp and ChartBounds are not rebuilt until
			// CreateBitmap runs.
			if(Width>0 && Height>0)
			{
				FullBmp = new Bitmap(Width,Height);
				WindowWidth= Width;
				WindowHeight = Height;
			}
		}

		/// <summary>
		/// Creates a part of image displayed for series
		/// </summary>
		/// <returns></returns>
		private void DrawListBmp(bool ShowLastValue, int Height)
		{		
			// A tiny placeholder bitmap only provides a Graphics for measuring. The real strip can
			// be allocated only after its width is known.
			ListBmp  = new Bitmap(5,5);
			
			Graphics g = Graphics.FromImage(ListBmp);
			AdjustUnitsFont(g);
			// The fonts are fitted before the width is measured, because CalcListBoxWidth measures
			// with NUnitsFont.
			int bitwidth = CalcListBoxWidth(g, ShowLastValue);
			
			if(bitwidth==0)
			{
				return;
			}
			
			int listheight = Height;
			ListBmp = new Bitmap(bitwidth,listheight);
			g = Graphics.FromImage(ListBmp);
			g.Clear(cviewoptions.UnitsBackGround);
			// curheight counts drawn rows. Row positions therefore skip hidden and deviation
			// series, and Selected has to be translated into its row through selectedIndex.
			int curheight =0;

			int selectedIndex = 0; 
			for(int i = 0; i<Data.SeriesCount; i++)
			{
				// Deviation series are drawn as bars on their target series, not as lines, so they
				// get no legend row. The i < Count check guards against an option list shorter
				// than Data.
				if((i < sviewoptions.Count) && ((SeriesViewOptions)sviewoptions[i]).Show && ((SeriesViewOptions)sviewoptions[i])._XStdevOfSeries == -1 && ((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries == -1)
				{
					string n0 = Data.Series(i).Name;

					if(Data.Series(i).PointsCount>0)
					{
						if(ShowLastValue)
						{
							n0 += " " + System.Math.Round(Data.Series(i).DataPoint(Data.Series(i).PointsCount-1).y, cviewoptions.NRoundToDecimals);
						}
					}

					g.FillRectangle(new SolidBrush(((SeriesViewOptions)sviewoptions[i]).ViewColor), 1, curheight*cviewoptions.NUnitsFont.Height, ListBmp.Width-1, cviewoptions.NUnitsFont.Height);
					g.DrawString(n0,cviewoptions.NUnitsFont, new SolidBrush(cviewoptions.LaddersColor), 1f, curheight*cviewoptions.NUnitsFont.Height);
					
					if(i==Selected)
					{
						// selectedIndex stays 0 when the selected series has no row, so the
						// highlight then falls on the first row.
						selectedIndex = curheight;
					}
					curheight++;
				}
			}
	

			// Selections holds row numbers, so each outline lands at row times font height.
			foreach(int selection in Selections)
			{
				g.DrawRectangle(new Pen(new SolidBrush(cviewoptions.SelectionColor),2f) , 1, selection*cviewoptions.NUnitsFont.Height, ListBmp.Width-1, cviewoptions.NUnitsFont.Height);
			}

			if(cviewoptions.Highlight)
			{
				g.DrawRectangle(new Pen(new SolidBrush(cviewoptions.SelectionColor),2f) , 1, selectedIndex*cviewoptions.NUnitsFont.Height, ListBmp.Width-1, cviewoptions.NUnitsFont.Height);
			}
			
			// A fixed caption drawn vertically in BackColor at the strip's bottom-right corner.
			string p="Data-Lightning 0.1 (c) Demo";
			SizeF ss = g.MeasureString(p, cviewoptions.NUnitsFont );
			
			// Because the text runs vertically, its measured height serves as the x extent and its
			// width as the y extent when it is placed against the corner.
			g.DrawString(p, cviewoptions.NUnitsFont, new SolidBrush(cviewoptions.BackColor), ListBmp.Width-ss.Height,ListBmp.Height-ss.Width, new StringFormat(StringFormatFlags.DirectionVertical) );
		}


		private void ApproveSelection()
		{
            // Keeps the selection when the selected series is visible. Otherwise it moves to the
            // first visible one, and it stays unchanged when none is visible. Selected must
            // already be a valid index.
            if (((SeriesViewOptions)sviewoptions[Selected]).Show)
            {
                return;
            }
            for (int i = 0; i < sviewoptions.Count; i++)
            {
                if (((SeriesViewOptions)sviewoptions[i]).Show)
                {
                    Selected = i;
                    break;
                }
            }
		}

		/// <summary>
		/// Returns X-position relative to data
		/// </summary>
		/// <param name="value">Value in X-dimension</param>
		/// <returns>Returns screen position of value</returns>
		public int GetScreenXFromDataValue(double value)
		{
			// This is the inverse of MouseXValue. If no ladder has ever calibrated the view
			// finder, the mouse is parked at the bitmap centre before a redraw, because the
			// ladders record the reference only when MouseX lies between the leftmost and
			// rightmost drawn points.
			if(_SmDrawedPtX==0)
			{
				UpdateMousePos(Bmp.Width/2,Bmp.Height/2);
				Redraw();
			}
			
			// For example, a reference pixel of 100 at value 1000 with 10 units per pixel maps a
			// value of 1500 to pixel 150.
			int recall = (int)(_SmDrawedPtX+((value-_SmPtValX)/_UtsToPtX));
		
			// Negative results, and the Int32 extremes that an out-of-range conversion can yield,
			// are returned as 0.
			if(recall<0 || recall.Equals(Int32.MinValue) || recall.Equals(Int32.MaxValue))
			{
				recall=0;
			}
		
			return recall;
		}

		public int GetScreenXFromDataValue(DateTime date)
		{
			Time ti = new Time();
			// Converts the date into the chart's second units before mapping it.
			return GetScreenXFromDataValue(ti.ToSecondUnits(date));
		}

		public void SetAutoTags(bool AutoTagsOn)
		{
			// Also forces the every-period tag mode, whose tick spacing comes from the
			// _TimeTagsEverySecs value that AutoTagsCalc sets.
			AutoTags = AutoTagsOn;
			cviewoptions.XTagsMode = ChartViewOptions.TAGS_MODE_EVERY_PERIOD;
		}

		public void UpdateMousePos(int x, int y)
		{
			// Only stores the position. The view finder recalibrates against it on the next draw,
			// and only where it falls inside a drawn range.
			MouseX = x;
			MouseY = y;
		}

		private void NormalizeViewFinder()
		{
			// Centres the mouse within the chart bounds, so that the next draw calibrates both
			// axes.
			UpdateMousePos(this.ChartWidth/2, this.ChartHeight/2);
		}

		private void AutoTagsCalc()
		{
			   //Estimating...
			   double datasize = Data.Series(0).DataPoint(Data.Series(0).PointsCount-1).x-Data.Series(0).StartTime;
				

			   int rndsecsin=0;

			   // The span picks a rounding step: more than 5 hours gives 30 minutes, 1 to 5 hours
			   // 5 minutes, half an hour to an hour 1 minute, 5 to 30 minutes 10 seconds, 1 to 5
			   // minutes 5 seconds, and below a minute 1 second.
			   if(datasize > 5.0*3600.0)
			   {
					rndsecsin = 30*60;				
			   }
			   else if(datasize>1.0*3600.0 && datasize<5.0*3600.0)
			   {
					rndsecsin = 5*60;
			   }

			   else if(datasize<1.0*3600.0 && datasize>0.5*3600.0)
			   {
					rndsecsin=1*60;
			   }
				
			   else if(datasize<0.5*3600.0 && datasize>5*60)
			   {
					rndsecsin=10;
			   }

			   else if(datasize<5*60 && datasize>1*60)
			   {
					rndsecsin = 5;
			   }
			   
			   else if(datasize<1*60 && datasize>10)
			   {
					rndsecsin=1;
			   }

			   else if(datasize<10)
			   {
					rndsecsin=1;
			   }

			// Tries multiples of the step and takes the first that yields a tag count strictly
			// within two of _XTagsCount. For example, a 3-hour span of 10800 seconds with a
			// 300-second step and 10 tags gives 36, 18 and 12 tags, then 9 tags at 1200 seconds,
			// which is accepted.
			for(int j=0; j<10000; j++)
			{
				int seccount = j*rndsecsin;
				int tags = (int)((double)datasize/(double)seccount);
				if(tags > cviewoptions._XTagsCount-2 && tags< cviewoptions._XTagsCount+2)
				{
					cviewoptions._TimeTagsEverySecs = seccount;
					return ;
				}
			}

			// Falls back to one tag every 5 hours when no multiple among the first 10000 gives a
			// suitable count.
			cviewoptions._TimeTagsEverySecs = 5*60*60;
		}

		/// <summary>
		/// Redraws the image and puts timeline on it.
		/// </summary>
		public void RedrawWithTimeLine(DateTime attime, ref Bitmap bitmap)
		{	
			try
			{	
				// The line position comes from the calibrated view finder. Any exception, such as
				// one from a missing bitmap or an unconvertible time, is swallowed and nothing is
				// drawn.
				double time = _time.ToSecondUnits(attime);	
				int x_pos = GetScreenXFromDataValue(time);		

				Graphics gra = Graphics.FromImage(bitmap);
				Pen pen = new Pen(new SolidBrush(cviewoptions.LaddersColor));

				// The line spans the plot area vertically, inset by YOffset at the top and bottom
				// of FullBmp.
				gra.DrawLine(pen,x_pos, cviewoptions.YOffset,x_pos, FullBmp.Height-cviewoptions.YOffset);				
			}
			catch (Exception)
			{
			}
		}

		public void RedrawWithTimeRange(DateTime T1, DateTime T2, ref Bitmap bitmap)
		{
			try
			{		
				// Both times are mapped through the view finder. T1 is expected to precede T2 so
				// that the rectangle width x_pos2 - x_pos1 is positive.
				double time = _time.ToSecondUnits(T1);	
				double time1 = _time.ToSecondUnits(T2);

				int x_pos1 = GetScreenXFromDataValue(time);	
				int x_pos2 = GetScreenXFromDataValue(time1);	

				Graphics gra = Graphics.FromImage(bitmap);
				Pen pen = new Pen(new SolidBrush(cviewoptions.LaddersColor));

				gra.DrawRectangle(pen,x_pos1, cviewoptions.YOffset, x_pos2-x_pos1, FullBmp.Height-cviewoptions.YOffset-cviewoptions.YOffset);				
			}
			catch (Exception) {}
		}

		public DataChart(string FileName, int Width, int Height)
		{
			// Open supplies Data, the series options and the chart options. The FillEventsData
			// call below runs again after Open's own call, so the chart still starts with empty
			// event series.
			Open(FileName);		
			SetSize(Width, Height);
			CreateBitmap();
			FillEventsData();
		}

		public DataChart(BinaryReader breader, int Width, int Height)
		{
			// Same sequence as the file constructor, but it reads from a reader the caller already
			// holds.
			Open(breader);
			SetSize(Width, Height);
			CreateBitmap();
			FillEventsData();
		}

		/// <summary>
		/// Adds series to chart
		/// </summary>
		/// <param name="newseries"></param>
		public void AddSeries(DataSeries newseries)
		{			
			// Appends to all three parallel lists, so the new series gets index SeriesCount-1
			// everywhere.
			Data.AddSeriesNoTrim(newseries);

			//Create Common SeriesViewOptions			
				SeriesViewOptions sviewop = new SeriesViewOptions();
				sviewop.ViewColor = RandomColor();
				sviewop.Name = newseries.Name;
				sviewoptions.Add(sviewop);		
			//End Add Common View Option 
			EventsData.AddSeriesNoTrim(new DataSeries());
		}
				
		public void RemoveSeries(int index)
		{
			// Removes the same index from all three lists, and the selection falls back to 0 when
			// it would point past the end.
			Data.RemoveSeries(index);
			sviewoptions.RemoveAt(index);
			EventsData.RemoveSeries(index);
			if(Selected >= sviewoptions.Count) Selected = 0;
		}

		/// <summary>
		/// Creates a bitmap based on the window (chart output) size
		/// </summary>
		public void CreateBitmap()
		{
			try
			{							
				//Calculate Normalizing Scale
				System.Collections.ArrayList sy = new System.Collections.ArrayList();
				for(int i=0; i<Data.SeriesCount; i++)
				{
					if(((SeriesViewOptions)sviewoptions[i]).Show && !((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled)
					{
						sy.Add(((SeriesViewOptions)sviewoptions[i])._YScale);
					}
				}
				double[] yscales = (double[])sy.ToArray(typeof(double));
				DataSeries ys = new DataSeries(yscales);

				Bmp = new Bitmap(WindowWidth, WindowHeight);
                // For example, a window height of 600 with a YOffset of 40 and a largest scale of
                // 0.8 gives a height of 0.8*(600-80) = 416. The width is the inset window width
                // times ChartXScale. Exceptions are swallowed, leaving whatever Bmp and
                // ChartBounds the code had not yet replaced.
                ChartBounds = new Rectangle(cviewoptions.XOffset, cviewoptions.YOffset, (int)(ChartXScale*((double)WindowWidth - (double)cviewoptions.XOffset*2)), (int)(ys.BiggestValue()*((double)WindowHeight - (double)cviewoptions.YOffset*2)));
			}
			catch (Exception)
			{
			}
		}

		private void SaveViewFinder()
		{
			// Copies all six view-finder fields. RestoreViewFinder puts back exactly these values.
			s_SmDrawedPtX = _SmDrawedPtX;
			s_SmDrawedPtY = _SmDrawedPtY;
			s_SmPtValX = _SmPtValX;
			s_SmPtValY = _SmPtValY;
			s_UtsToPtX = _UtsToPtX;
			s_UtsToPtY = _UtsToPtY;
		}

		private void RestoreViewFinder()
		{
			_SmDrawedPtX = s_SmDrawedPtX;
			_SmDrawedPtY = s_SmDrawedPtY;
			_SmPtValX = s_SmPtValX;
			_SmPtValY = s_SmPtValY;
			_UtsToPtX = s_UtsToPtX;
			_UtsToPtY = s_UtsToPtY;
		}

		private bool EventInRange(ExpEvent evt)
		{
			// Both bounds are taken from series 0 and both are inclusive: its StartTime and the x
			// of its last point.
			if(evt.AtTime>=Data.Series(0).StartTime && evt.AtTime<=Data.Series(0).DataPoint(Data.Series(0).PointsCount-1).x)
			{
				return true;
			}
			return false;
		}

		public System.Collections.ArrayList GetListOfEventsRectangles()
		{
			// Produces one list per qualifying series, in series order, holding ExpEvent copies
			// with hit rectangles. GetLinkAtPosition and GetEventAtPosition search these lists.
			System.Collections.ArrayList ladders = new System.Collections.ArrayList();

			int ladincrement=0;

			for(int i = 0; i<EventsData.SeriesCount; i++)
			{
				if(((SeriesViewOptions)sviewoptions[i]).Show && ((SeriesViewOptions)sviewoptions[i]).ShowEventsForSeries)
				{
					System.Collections.ArrayList ladderEvents = new System.Collections.ArrayList();
                    // XMult spans all shown plain series whatever index it is given. It reads
                    // DataSc, so this method needs a prior draw.
                    double k = XMult(0);

                    for (int p = 0; p < EventsData.Series(i).PointsCount; p++)
                    {
                        DataPoint dp = EventsData.Series(i).DataPoint(p);
                        // Each x is measured from the smallest StartTime across all series, plus
                        // XOffset and one pixel, which matches how the event markers are placed.
                        int x = (int)(k*(dp.x - GetSmallestX()) + cviewoptions.XOffset + 1);
                        ExpEvent evinf = new ExpEvent();
                        evinf.Desc = dp.Text;
                        evinf.Link = dp.Text2;
                        evinf.AtTime = dp.x;
                        // The rectangle is a square EventsLadderHeight wide, and the row moves
                        // down by that height for each qualifying series.
                        evinf.Bounds = new Rectangle(x, cviewoptions.YOffset + EventsLadderHeight * ladincrement, EventsLadderHeight, EventsLadderHeight);
                        ladderEvents.Add(evinf);
                    }
                    ladders.Add(ladderEvents);
                    ladincrement++;
                }
			}
			return ladders;
		}

		public void DrawEventsComplexStyle(Graphics g)
		{
			// Draws a coloured band per qualifying series, then one round marker for each event
			// inside that series' x range.
			double k = XMult(0);
			int ladincrement = 0;
			for(int i =0; i<EventsData.SeriesCount; i++)
			{
				if(((SeriesViewOptions)sviewoptions[i]).Show && ((SeriesViewOptions)sviewoptions[i]).ShowEventsForSeries)
				{
					System.Drawing.Brush d = new SolidBrush(((SeriesViewOptions)sviewoptions[i]).ViewColor);
                    System.Drawing.Brush back = new SolidBrush(cviewoptions.UnitsBackGround);

					// Each band spans the plot width at its own row, offset 2 pixels below
					// YOffset.
					g.FillRectangle(
						   d,
						   cviewoptions.XOffset,
						   cviewoptions.YOffset + 2 + ladincrement*EventsLadderHeight,
						   Bmp.Width - cviewoptions.XOffset*2,
						   EventsLadderHeight
						   );

					for(int p = 0; p < EventsData.Series(i).PointsCount; p++)
					{
						DataPoint dp = EventsData.Series(i).DataPoint(p);
						// InRange uses this series' own first and last x, so events outside its
						// data are skipped.
						if(InRange(dp.x, i))
						{						
							double x = (dp.x-GetSmallestX())*k+cviewoptions.XOffset+1;
							// Events with empty text get no marker.
							if(dp.Text!="")
							{									
								int topOffset = cviewoptions.YOffset+cviewoptions.TagWidth;

								// The marker colour depends on the text: text containing "News",
								// "Press" or "Developement" gets the UnitsBackGround colour,
								// "Approval" gets green, and anything else blue.
								if(dp.Text.Contains("News") || dp.Text.Contains("Press") || dp.Text.Contains("Developement"))
								{
                                    g.FillEllipse(back, (int)x, topOffset + EventsLadderHeight * ladincrement, EventsLadderHeight, EventsLadderHeight);
								}
								else if (dp.Text.Contains("Approval"))
								{
									g.FillEllipse(new SolidBrush(Color.Green), (int)x, topOffset + EventsLadderHeight * ladincrement, EventsLadderHeight, EventsLadderHeight);
								}
								else
								{
									g.FillEllipse(new SolidBrush(Color.Blue), (int)x, topOffset + EventsLadderHeight * ladincrement, EventsLadderHeight, EventsLadderHeight);
								}
							}
						}
					}			
					ladincrement++;
				}
			}
		}

		private bool InRange(double x, int SeriesIndex)
		{
			// The range is half-open: the first x is included and the last x is excluded.
			double b0 = Data.Series(SeriesIndex).DataPoint(0).x;
			double b1 = Data.Series(SeriesIndex).DataPoint(Data.Series(SeriesIndex).PointsCount-1).x;
			if(x>=b0 && x<b1)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public void AutoArrangeSeries()
		{
			int midline=0;
			int init=0;

			// The mode is switched to per-series scaling before anything else. That is why the
			// bands below set individual scales and offsets.
			cviewoptions.OneScaleForAll = false;

			// A zero-sized chart, or one with no shown plain series, is left unchanged.
			if(this.ChartWidth==0 || this.ChartHeight==0)
			{
				return;
			}

			System.Collections.ArrayList vl = new System.Collections.ArrayList();
			
			foreach(SeriesViewOptions svo in sviewoptions)
			{	
				// Only shown series that are not deviation series get a band. vl keeps them in
				// series order, from the top band to the bottom one.
				if(svo.Show && svo._YStdevOfSeries==-1 && svo._XStdevOfSeries==-1)
				{
					init++;
					vl.Add(svo);
				}
			}


			if(init==0)
			{
				return;
			}
			
			// The usable height is 95% of the window height minus both Y offsets. For example, 600
			// - 80 gives 520, and 95% of that is 494.
			int height = (int)((WindowHeight - cviewoptions.YOffset*2)*0.95);
			Graphics g = Graphics.FromImage(FullBmp);
			SizeF mtest = g.MeasureString("A", cviewoptions.NLaddersFont);
			// div is one ladder-font line height as a fraction of that height, and it is added to
			// each band's height.
			double div = (double)mtest.Height/(double)height;

			// Each band is 494/4 + div, about 123 pixels, for 4 series.
			height = (int)((double)height/init + div);

			// Each series is scaled to 75% of its share. For example, 4 series get 0.1875 each.
			double yscale = (double)0.75/(double)init;
			
			if(cviewoptions.OneScaleForAll)
			{
				for(int i =0; i<sviewoptions.Count; i++)
				{
					((SeriesViewOptions)sviewoptions[i])._YScale = 1.0;
					((SeriesViewOptions)sviewoptions[i])._YOffset = 0;
				}
			}
			else
			{
			// The k-th of n series is offset by (k - (n-1)/2) band heights, so the stack is
			// centred. With 4 series and bands of 123 this gives -184, -61, 61 and 184, and an odd
			// count puts the middle series at 0. Counts above 11 leave the options unchanged.
			switch(init)
			{
				case 1:
					((SeriesViewOptions)vl[0])._YScale = yscale;
					((SeriesViewOptions)vl[0])._YOffset=0;					
					break;
				case 2:
					((SeriesViewOptions)vl[0])._YScale = yscale;
					((SeriesViewOptions)vl[0])._YOffset=(int)(-height*0.5);					

					((SeriesViewOptions)vl[1])._YScale = yscale;
					((SeriesViewOptions)vl[1])._YOffset=(int)(height*0.5);					
					break;
				case 3:
					((SeriesViewOptions)vl[0])._YScale = yscale;
					((SeriesViewOptions)vl[0])._YOffset=(int)(-height);					

					((SeriesViewOptions)vl[1])._YScale = yscale;					
					((SeriesViewOptions)vl[1])._YOffset=midline;					
					
					((SeriesViewOptions)vl[2])._YScale = yscale;					
					((SeriesViewOptions)vl[2])._YOffset=(int)(height);					
					break;
				case 4:
					((SeriesViewOptions)vl[0])._YScale = yscale;
					((SeriesViewOptions)vl[0])._YOffset=(int)(-height*1.5);					

					((SeriesViewOptions)vl[1])._YScale = yscale;					
					((SeriesViewOptions)vl[1])._YOffset=(int)(-height*0.5);					
					
					((SeriesViewOptions)vl[2])._YScale = yscale;					
					((SeriesViewOptions)vl[2])._YOffset=(int)(height*0.5);					
					
					((SeriesViewOptions)vl[3])._YScale = yscale;
					((SeriesViewOptions)vl[3])._YOffset=(int)(height*1.5);					
					break;
				case 5:					
					((SeriesViewOptions)vl[0])._YScale = yscale;
					((SeriesViewOptions)vl[0])._YOffset=(int)(-height*2);					

					((SeriesViewOptions)vl[1])._YScale = yscale;					
					((SeriesViewOptions)vl[1])._YOffset=(int)(-height*1);					
					
					((SeriesViewOptions)vl[2])._YScale = yscale;					
					((SeriesViewOptions)vl[2])._YOffset=(int)midline;					
					
					((SeriesViewOptions)vl[3])._YScale = yscale;					
					((SeriesViewOptions)vl[3])._YOffset=(int)(height);					
					
					((SeriesViewOptions)vl[4])._YScale = yscale;					
					((SeriesViewOptions)vl[4])._YOffset=(int)(height*2.0);					
					break;
				case 6:
					((SeriesViewOptions)vl[0])._YScale = yscale;
					((SeriesViewOptions)vl[0])._YOffset=(int)(-height*2.5);					

					((SeriesViewOptions)vl[1])._YScale = yscale;					
					((SeriesViewOptions)vl[1])._YOffset=(int)(-height*1.5);					
					
					((SeriesViewOptions)vl[2])._YScale = yscale;					
					((SeriesViewOptions)vl[2])._YOffset=(int)(-height*0.5);					
					
					((SeriesViewOptions)vl[3])._YScale = yscale;					
					((SeriesViewOptions)vl[3])._YOffset=(int)(height*0.5);					
					
					((SeriesViewOptions)vl[4])._YScale = yscale;					
					((SeriesViewOptions)vl[4])._YOffset=(int)(height*1.5);					
					
					((SeriesViewOptions)vl[5])._YScale = yscale;					
					((SeriesViewOptions)vl[5])._YOffset=(int)(height*2.5);					
					break;
				case 7:
					((SeriesViewOptions)vl[0])._YScale = yscale;
					((SeriesViewOptions)vl[0])._YOffset=(int)(-height*3);					

					((SeriesViewOptions)vl[1])._YScale = yscale;					
					((SeriesViewOptions)vl[1])._YOffset=(int)(-height*2);					
					
					((SeriesViewOptions)vl[2])._YScale = yscale;					
					((SeriesViewOptions)vl[2])._YOffset=(int)(-height*1);					
					
					((SeriesViewOptions)vl[3])._YScale = yscale;					
					((SeriesViewOptions)vl[3])._YOffset=(int)midline;					
					
					((SeriesViewOptions)vl[4])._YScale = yscale;					
					((SeriesViewOptions)vl[4])._YOffset=(int)(height);					
					
					((SeriesViewOptions)vl[5])._YScale = yscale;					
					((SeriesViewOptions)vl[5])._YOffset=(int)(height*2);					
					
					((SeriesViewOptions)vl[6])._YScale = yscale;					
					((SeriesViewOptions)vl[6])._YOffset=(int)(height*3);					
					break;
				case 8:
					((SeriesViewOptions)vl[0])._YScale = yscale;
					((SeriesViewOptions)vl[0])._YOffset=(int)(-height*3.5);					

					((SeriesViewOptions)vl[1])._YScale = yscale;					
					((SeriesViewOptions)vl[1])._YOffset=(int)(-height*2.5);					
					
					((SeriesViewOptions)vl[2])._YScale = yscale;					
					((SeriesViewOptions)vl[2])._YOffset=(int)(-height*1.5);					
					
					((SeriesViewOptions)vl[3])._YScale = yscale;					
					((SeriesViewOptions)vl[3])._YOffset=(int)(-height*0.5);					
					
					((SeriesViewOptions)vl[4])._YScale = yscale;					
					((SeriesViewOptions)vl[4])._YOffset=(int)(height*0.5);					
					
					((SeriesViewOptions)vl[5])._YScale = yscale;					
					((SeriesViewOptions)vl[5])._YOffset=(int)(height*1.5);					
					
					((SeriesViewOptions)vl[6])._YScale = yscale;					
					((SeriesViewOptions)vl[6])._YOffset=(int)(height*2.5);					
					
					((SeriesViewOptions)vl[7])._YScale = yscale;					
					((SeriesViewOptions)vl[7])._YOffset=(int)(height*3.5);					
					break;
				case 9:
					((SeriesViewOptions)vl[0])._YScale = yscale;
					((SeriesViewOptions)vl[0])._YOffset=(int)(-height*4);					

					((SeriesViewOptions)vl[1])._YScale = yscale;					
					((SeriesViewOptions)vl[1])._YOffset=(int)(-height*3);					
					
					((SeriesViewOptions)vl[2])._YScale = yscale;					
					((SeriesViewOptions)vl[2])._YOffset=(int)(-height*2);					
					
					((SeriesViewOptions)vl[3])._YScale = yscale;					
					((SeriesViewOptions)vl[3])._YOffset=(int)(-height*1);					
					
					((SeriesViewOptions)vl[4])._YScale = yscale;					
					((SeriesViewOptions)vl[4])._YOffset=(int)midline;					
					
					((SeriesViewOptions)vl[5])._YScale = yscale;					
					((SeriesViewOptions)vl[5])._YOffset=(int)(height);					
					
					((SeriesViewOptions)vl[6])._YScale = yscale;					
					((SeriesViewOptions)vl[6])._YOffset=(int)(height*2);					
					
					((SeriesViewOptions)vl[7])._YScale = yscale;					
					((SeriesViewOptions)vl[7])._YOffset=(int)(height*3);					
					
					((SeriesViewOptions)vl[8])._YScale = yscale;					
					((SeriesViewOptions)vl[8])._YOffset=(int)(height*4);					
					break;
				case 10:
					((SeriesViewOptions)vl[0])._YScale = yscale;					
					((SeriesViewOptions)vl[0])._YOffset=(int)(-height*4.5);					

					((SeriesViewOptions)vl[1])._YScale = yscale;					
					((SeriesViewOptions)vl[1])._YOffset=(int)(-height*3.5);					
					
					((SeriesViewOptions)vl[2])._YScale = yscale;					
					((SeriesViewOptions)vl[2])._YOffset=(int)(-height*2.5);					
					
					((SeriesViewOptions)vl[3])._YScale = yscale;					
					((SeriesViewOptions)vl[3])._YOffset=(int)(-height*1.5);					
					
					((SeriesViewOptions)vl[4])._YScale = yscale;					
					((SeriesViewOptions)vl[4])._YOffset=(int)(-height*0.5);					
					
					((SeriesViewOptions)vl[5])._YScale = yscale;					
					((SeriesViewOptions)vl[5])._YOffset=(int)(height*0.5);					
					
					((SeriesViewOptions)vl[6])._YScale = yscale;					
					((SeriesViewOptions)vl[6])._YOffset=(int)(height*1.5);					
					
					((SeriesViewOptions)vl[7])._YScale = yscale;					
					((SeriesViewOptions)vl[7])._YOffset=(int)(height*2.5);					
					
					((SeriesViewOptions)vl[8])._YScale = yscale;					
					((SeriesViewOptions)vl[8])._YOffset=(int)(height*3.5);					
					
					((SeriesViewOptions)vl[9])._YScale = yscale;					
					((SeriesViewOptions)vl[9])._YOffset=(int)(height*4.5);					
					break;
				case 11:
					((SeriesViewOptions)vl[0])._YScale = yscale;
					((SeriesViewOptions)vl[0])._YOffset=(int)(-height*5);					

					((SeriesViewOptions)vl[1])._YScale = yscale;					
					((SeriesViewOptions)vl[1])._YOffset=(int)(-height*4);					
					
					((SeriesViewOptions)vl[2])._YScale = yscale;					
					((SeriesViewOptions)vl[2])._YOffset=(int)(-height*3);					
					
					((SeriesViewOptions)vl[3])._YScale = yscale;					
					((SeriesViewOptions)vl[3])._YOffset=(int)(-height*2);					
					
					((SeriesViewOptions)vl[4])._YScale = yscale;					
					((SeriesViewOptions)vl[4])._YOffset=(int)(-height);					
					
					((SeriesViewOptions)vl[5])._YScale = yscale;					
					((SeriesViewOptions)vl[5])._YOffset=(int)midline;					
					
					((SeriesViewOptions)vl[6])._YScale = yscale;					
					((SeriesViewOptions)vl[6])._YOffset=(int)(height);					
					
					((SeriesViewOptions)vl[7])._YScale = yscale;					
					((SeriesViewOptions)vl[7])._YOffset=(int)(height*2);					
					
					((SeriesViewOptions)vl[8])._YScale = yscale;					
					((SeriesViewOptions)vl[8])._YOffset=(int)(height*3);					
					
					((SeriesViewOptions)vl[9])._YScale = yscale;					
					((SeriesViewOptions)vl[9])._YOffset=(int)(height*4);					
					
					((SeriesViewOptions)vl[10])._YScale = yscale;					
					((SeriesViewOptions)vl[10])._YOffset=(int)(height*5);					
					break;
			}
			}
					
			// Every band gets its own Y ladder, and the horizontal zoom is reset.
			cviewoptions.DisplayAllLadders = true;
			this.ChartXScale = 1.0;
		}

		public void DrawEventsSimpleStyle(Graphics g)
		{
			// Draws only the events inside series 0's range, each as a full-height line with its
			// text written vertically.
			double k = XMult(0);
			
			foreach(ExpEvent evt in Events)
			{
				if(this.EventInRange(evt))
				{
				// The x position uses the same origin as the complex style: the smallest StartTime
				// plus XOffset and one pixel.
				int x = (int)(k*(evt.AtTime - GetSmallestX())+cviewoptions.XOffset+1);
				System.Drawing.Brush b = new SolidBrush(cviewoptions.LaddersColor);
				System.Drawing.Pen pen = new Pen(b,2);
				Pen drwpen = new Pen(b, 3);

				SizeF size = g.MeasureString(evt.Desc, cviewoptions.NLaddersFont);
					
				g.DrawLine(pen, x, cviewoptions.YOffset, x, Bmp.Height-cviewoptions.YOffset);

				// Events marked IsNorth start their text at the top of the plot. The others end
				// theirs at the bottom, which is why the measured width, the vertical length of
				// the text, is subtracted.
				if(evt.IsNorth)
				{			
					g.DrawString(evt.Desc,cviewoptions.NLaddersFont, b, x, cviewoptions.YOffset, new StringFormat(StringFormatFlags.DirectionVertical));
				}
				else
				{		
					g.DrawString(evt.Desc,cviewoptions.NLaddersFont, b, x, Bmp.Height-cviewoptions.YOffset-size.Width, new StringFormat(StringFormatFlags.DirectionVertical));
				}
				}
			}
		}

		public string GetLinkAtPosition(int x, int y)
		{
			// The rectangles are rebuilt on every call, so they follow the current layout. Both
			// edges count as hits, the first match in series order wins, and an empty string means
			// no hit.
			System.Collections.ArrayList evl = GetListOfEventsRectangles();
			foreach(System.Collections.ArrayList evli in evl)			
			{
				foreach(ExpEvent srch in evli)			
				{
					if(x>=srch.Bounds.Left && x<=srch.Bounds.Right && y>=srch.Bounds.Top && y<=srch.Bounds.Bottom)
					{
						return srch.Link;
					}
				}
			}
			return "";
		}

		public string GetEventAtPosition(int x, int y)
		{			
			// Same search as GetLinkAtPosition, but it returns the event description.
			System.Collections.ArrayList evl = GetListOfEventsRectangles();
			foreach(System.Collections.ArrayList evli in evl)			
			{
				foreach(ExpEvent srch in evli)			
				{
					if(x>=srch.Bounds.Left && x<=srch.Bounds.Right && y>=srch.Bounds.Top && y<=srch.Bounds.Bottom)
					{
						return srch.Desc;
					}
				}
			}
			return "";
		}

		public void SelectTopNumber(int Top, bool Show)
		{
			// The first Top series get Show and all others get the opposite. For example, Top 3
			// with Show true on 5 series shows series 0 to 2 and hides 3 and 4.
			for(int i = 0; i<this.sviewoptions.Count; i++)
			{
				if(i<Top)
				{
					((SeriesViewOptions)sviewoptions[i]).Show = Show;
				}
				else
				{
					((SeriesViewOptions)sviewoptions[i]).Show = !Show;
				}
			}
		}
				
		public void SelectBottomNumber(int Bottom, bool Show)
		{
			// The last Bottom series get Show and the others the opposite. For example, Bottom 2
			// on 5 series sets indices 3 and 4 to Show.
			for(int i = 0; i<this.sviewoptions.Count; i++)
			{
				if(i<sviewoptions.Count - Bottom)
				{
					((SeriesViewOptions)sviewoptions[i]).Show = !Show;
				}
				else
				{
					((SeriesViewOptions)sviewoptions[i]).Show = Show;
				}
			}
		}
				
		public void DrawEvents(Graphics g)
		{
			// Draws each Events entry as an arrow at its own YPos, with x measured from series 0's
			// StartTime.
			double k = XMult(0);
			
			foreach(ExpEvent evt in Events)
			{
				int x = (int)((evt.AtTime - Data.Series(0).StartTime)*k)+1+cviewoptions.XOffset;
				System.Drawing.Brush b = new SolidBrush(cviewoptions.LaddersColor);
				System.Drawing.Pen pen = new Pen(b,2);
				Pen drwpen = new Pen(b, 3);

				SizeF size = g.MeasureString(evt.Desc, cviewoptions.NLaddersFont);
					
				// North events get a caret pointing up with the label below it. The others get a
				// caret pointing down at YPos+22 with the label above.
				if(evt.IsNorth)
				{			
					g.DrawLine(drwpen, x,evt.YPos+cviewoptions.YOffset, x, evt.YPos+cviewoptions.YOffset+20);
					g.DrawLine(pen, x, evt.YPos+cviewoptions.YOffset-2, x-2*cviewoptions.TagWidth, evt.YPos+cviewoptions.YOffset+2*cviewoptions.TagWidth);
					g.DrawLine(pen, x, evt.YPos+cviewoptions.YOffset-2, x+2*cviewoptions.TagWidth, evt.YPos+cviewoptions.YOffset+2*cviewoptions.TagWidth);
					
					
					g.DrawString(evt.Desc,cviewoptions.NLaddersFont, b, x-size.Width/2, evt.YPos+cviewoptions.YOffset+20+cviewoptions.TagWidth);
				}
				else
				{		
					g.DrawLine(drwpen, x,evt.YPos+cviewoptions.YOffset, x, evt.YPos+cviewoptions.YOffset+20);
					g.DrawLine(pen, x, evt.YPos+cviewoptions.YOffset+22, x-2*cviewoptions.TagWidth, evt.YPos+cviewoptions.YOffset+20-2*cviewoptions.TagWidth);
					g.DrawLine(pen, x, evt.YPos+cviewoptions.YOffset+22, x+2*cviewoptions.TagWidth, evt.YPos+cviewoptions.YOffset+20-2*cviewoptions.TagWidth);
					
					g.DrawString(evt.Desc,cviewoptions.NLaddersFont, b, x-size.Width/2, evt.YPos+cviewoptions.YOffset-size.Height-cviewoptions.TagWidth);
				}
			}
		}

		public void GetBitmapWithTimeLine(DateTime attime, ref Bitmap img)
		{
			try
			{
				// Copies the current plot into img and then draws the time line over it at half
				// the line width. Any exception is swallowed.
				double time = _time.ToSecondUnits(attime);	
				int x_pos = GetScreenXFromDataValue(time);
				Graphics gra = Graphics.FromImage(img);

				gra.DrawImage(Bmp, 0,0 , Bmp.Width,Bmp.Height);
				Pen pen = new Pen(new SolidBrush(cviewoptions.LaddersColor), (float)cviewoptions.LineWidth/2);

				gra.DrawLine(pen,x_pos, cviewoptions.YOffset,x_pos, img.Height-cviewoptions.YOffset);			
			}
			catch (Exception){}
		}

		/// <summary>
		/// Averages Given Series. 
		/// </summary>
		/// <param name="Indices">Indices of the series to average</param>
		public void AverageSeries(System.Collections.ArrayList Indices)
		{
			////Copy SeriesViewOption List
			System.Collections.ArrayList svocopy = new System.Collections.ArrayList();
			// The current options are cloned so that the Show flags can be restored afterwards.
			// Meanwhile only the requested indices are shown, so the calculation sees just those
			// series. The list must hold boxed ints, because ArrayList.Contains compares with
			// Equals.
			for(int i = 0; i<sviewoptions.Count; i++)
			{
				svocopy.Add(((SeriesViewOptions)sviewoptions[i]).Clone());
				if(Indices.Contains(i))
				{
					((SeriesViewOptions)sviewoptions[i]).Show = true;
				}
				else
				{
					((SeriesViewOptions)sviewoptions[i]).Show = false;
				}
			}

			Calculations calc = new Calculations(sviewoptions);
			SeriesCollection sc = calc.DoCalc(Calculations.ID_AVERAGE_AND_STDDEV, Data);
			
			// The calculation result replaces Data. The code treats its last three series as the
			// average, its X deviation and its Y deviation.
			Data = sc;
			for(int i = 0; i<svocopy.Count; i++)
				((SeriesViewOptions)sviewoptions[i]).Show = ((SeriesViewOptions)svocopy[i]).Show;
		
			// The three new options share one colour. The X and Y deviation options point at the
			// average's index through XStdevOfSeries and YStdevOfSeries, so they are drawn as bars
			// on it.
			SeriesViewOptions resultsvo = new SeriesViewOptions(RandomColor());
			resultsvo.Name = Data.Series(Data.SeriesCount-3).Name;

			SeriesViewOptions overnesvo = new SeriesViewOptions(resultsvo.ViewColor);
			overnesvo.Name = Data.Series(Data.SeriesCount-2).Name;
			
			SeriesViewOptions stdesvo = new SeriesViewOptions(resultsvo.ViewColor);
			stdesvo.Name = Data.Series(Data.SeriesCount-1).Name;

			overnesvo.XStdevOfSeries = Data.SeriesCount-3;
			stdesvo.YStdevOfSeries = Data.SeriesCount-3;


			sviewoptions.Add(resultsvo);
			sviewoptions.Add(overnesvo);
			sviewoptions.Add(stdesvo);
			// EventsData is padded with empty series until its count matches Data again.
			for(int i = EventsData.SeriesCount; i<Data.SeriesCount; i++)
			{
				EventsData.AddSeriesNoTrim(new DataSeries());
			}

			// Resets every scale to 0.8 and every offset to 0, so the enlarged set starts from a
			// common layout.
			Normalize();
		}

		public void Save(BinaryWriter bwriter)
		{
			try
			{
				// The stream order is data, one option record per series, chart options, an event
				// count and then the events. Open reads in exactly this order, so any change must
				// be made on both sides.
				Data.SaveToFileStream(bwriter);
			
				// One record per entry in sviewoptions. Open reads Data.SeriesCount records, so
				// the two counts must agree when saving.
				foreach(SeriesViewOptions svo in sviewoptions)
				{
					svo.SaveToStream(bwriter);
				}
			
				cviewoptions.SaveToStream(bwriter);
				bwriter.Write(Events.Count);

				foreach(ExpEvent evt in Events)
				{
					evt.SaveToStream(bwriter);
				}
			
			}
			catch (Exception){ throw; }
		}
		
		public void Save(string FileName)
		{
			try
			{
				// FileMode.Create truncates an existing file, so a failed save can leave it partly
				// written.
				using(FileStream ffile = File.Open(FileName, FileMode.Create))
				{
					BinaryWriter bw = new BinaryWriter(ffile);
					Save(bw);
					bw.Close();
				}
  			}
			catch (Exception){ throw; }
		}

		public void Open(BinaryReader breader)
		{

			// Data is read first, because its series count tells how many option records follow.
			Data = new SeriesCollection();
			Data.ReadFromFileStream(breader);
			sviewoptions.Clear();
			Events.Clear();
			
			for(int i =0; i<Data.SeriesCount; i++)
			{
				SeriesViewOptions svo = new SeriesViewOptions();
				svo.ReadFromStream(breader);
				// The stored option name is overwritten with the series name, so names always
				// follow the data.
				svo.Name = Data.Series(i).Name;
				sviewoptions.Add(svo);
			}
			cviewoptions = new ChartViewOptions();
			cviewoptions.ReadFromStream(breader);

			// The event count is a 32-bit int written by Save just before the events.
			int evts = breader.ReadInt32();

			for(int i = 0; i<evts; i++)
			{
				this.Events.Add(new ExpEvent(breader));
			}
			// Event points are not part of the file, so EventsData is rebuilt empty, one series
			// per data series.
			FillEventsData();
		}
		
		public void Open(string FileName)
		{
			// Opens with read-write access and read-write sharing, so a file another process has
			// open can still be read. Write permission on the file is required.
			using(FileStream ffile = File.Open(FileName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
			{
				BinaryReader breader = new BinaryReader(ffile);
				Open(breader);
				breader.Close();
			}
		}

		public void SetYScale(int index, double value)
		{
			((SeriesViewOptions)sviewoptions[index])._YScale = value;
			// The bitmap is rebuilt because the ChartBounds height depends on the largest scale.
			this.CreateBitmap();
		}

		public double GetYScale(int index)
		{
			return ((SeriesViewOptions)sviewoptions[index])._YScale;
		}

		public Color SeriesColor(int index)
		{
			return ((SeriesViewOptions)sviewoptions[index]).ViewColor;
		}

		public void DelUnchecked()
		{
			// Builds new parallel lists holding only the shown series. Deviation links store
			// series indices, so they have to be shifted down for each removed series that sits
			// before their target.
			SeriesCollection n = new SeriesCollection();
			SeriesCollection nev = new SeriesCollection();
			System.Collections.ArrayList nsvo = new System.Collections.ArrayList();
			
			int[] moved = new int[this.sviewoptions.Count];
			int[] moved1 = new int[this.sviewoptions.Count];
			for(int i =0; i<moved.Length; i++)
			{
				moved[i]=0;
			}
			
			for(int i =0; i<moved.Length; i++)
			{

				moved1[i]=0;
			}
			
			
			// A hidden series is dropped from all three lists at once, which keeps the new lists
			// aligned.
			for(int i =0; i<Data.SeriesCount; i++)
			{
				if(((SeriesViewOptions)sviewoptions[i]).Show)
				{
					n.AddSeriesNoTrim(Data.Series(i));
					nev.AddSeriesNoTrim(EventsData.Series(i));
					nsvo.Add(sviewoptions[i]);
				}
				else
				{
					for(int j = 0; j<sviewoptions.Count; j++)
					{
						// Each dropped index below a link's target lowers that link by one. For
						// example, hiding series 1 turns a YStdevOfSeries of 3 into 2.
						if(((SeriesViewOptions)sviewoptions[j]).XStdevOfSeries!=-1 && ((SeriesViewOptions)sviewoptions[j]).XStdevOfSeries>i)
						{
							moved[j]--;
						}
						
						if(((SeriesViewOptions)sviewoptions[j]).YStdevOfSeries!=-1 && ((SeriesViewOptions)sviewoptions[j]).YStdevOfSeries>i)
						{
							moved1[j]--;
						}
					}
				}
			}//end-for

			// The shifts are applied to the option objects in place. The same objects are the ones
			// copied into nsvo, so the kept options carry the corrected links.
			for(int i = 0; i<moved1.Length; i++)
			{
				((SeriesViewOptions)sviewoptions[i]).YStdevOfSeries+= moved1[i];
			}
			for(int i = 0; i<moved.Length; i++)
			{
				((SeriesViewOptions)sviewoptions[i]).XStdevOfSeries+= moved[i];
			}

			n.Name = Data.Name;
			// When x is taken from a series rather than time, the new index of that series is
			// located by comparing series objects, and the X mode is rebound to it.
			if(Data.DataXMode != SeriesCollection.TIME_AS_X && !Data.Imprinted)
			{
				for(int i =0; i<n.SeriesCount; i++)
				{
					if(Data.Series(Data.DataXMode).Equals(n.Series(i)))
					{
						n.SetXMode(i);
					}
				}
			}
			n.Imprinted = Data.Imprinted;
			Data = n;
			EventsData = nev;
			sviewoptions = nsvo;
			// The selection falls back to 0 when it points past the shortened list.
			if(Selected >= sviewoptions.Count) Selected = 0;
		}

		public void Draw(int x, int y, int Width, int Height)
		{
			// A zero size does nothing. Otherwise the plot window size is recorded and the bitmap
			// and ChartBounds are rebuilt before painting.
			if(Width==0 || Height==0)
				return;
			WindowWidth = Width;
			WindowHeight = Height;
			CreateBitmap();
			Draw(x,y);
		}

		private int CalcChartYOffset(Graphics g)
		{
			// The top inset is one title line plus two ladder-font lines. For example, a 24-pixel
			// title with 14-pixel ladders gives 52.
			string val = "L";
			SizeF s = g.MeasureString(val, cviewoptions.NTitleFont);
			SizeF s1 = g.MeasureString(val, cviewoptions.NLaddersFont);
			
			return (int)(s.Height+s1.Height*2);
		}
		
		private int CalcChartXOffset(Graphics g)
		{	
			string val = "";
			
			// large and small both start at 0, so the measured range always includes zero.
			double large=0;
			double small=0;
			for(int i = 0; i<Data.SeriesCount; i++)
			{
				if(((SeriesViewOptions)sviewoptions[i]).Show)
				{   
					double largetest = Data.Series(i).BiggestValue();
					double smalltest = Data.Series(i).SmallestValue();
					if(largetest>large)
					{
						large = largetest;
					}

					if(smalltest<small)
					{
						small = smalltest;
					}
				}
			}
			
			// A template of one "L" per decimal place plus a point estimates the width of the
			// decimal part. With 2 decimals it is "LL.".
			for(int i =0; i<cviewoptions.NRoundToDecimals; i++) val+="L";
			val+=".";


			SizeF delimiter = g.MeasureString(val, cviewoptions.LaddersFont);		
			SizeF vall = g.MeasureString(System.Math.Round(large, cviewoptions.NRoundToDecimals).ToString(), cviewoptions.LaddersFont);
			SizeF vals = g.MeasureString(System.Math.Round(small, cviewoptions.NRoundToDecimals).ToString(), cviewoptions.LaddersFont);

			// The date and time labels of the earliest time are measured, and half of each counts,
			// because tick labels are centred on their tick.
			double start = Data.SmallestTime();

			SizeF stdat = g.MeasureString(this._time.ToDateString(start), cviewoptions.LaddersFont);
			SizeF sttime = g.MeasureString(this._time.ToTimeString(start), cviewoptions.LaddersFont);
	
			int ret=0;

			SizeF onel = g.MeasureString("L", cviewoptions.LaddersFont);

			// With the legend inside the box only the half date and time widths matter. With it
			// outside, the value labels also have to fit to the left of the box. Both cases add
			// two TagWidth margins and one "L" width.
			if(!cviewoptions._DisplayLegendOutside)
			{	
				ret = (int)(new DataSeries(new double[]{stdat.Width/2, sttime.Width/2}).BiggestValue()+cviewoptions.TagWidth*2+onel.Width);
			}
			else
			{
				ret = (int)(new DataSeries(new double[]{delimiter.Width, vall.Width, vals.Width, stdat.Width/2,sttime.Width/2}).BiggestValue()+cviewoptions.TagWidth*2+onel.Width);
			}
			return ret;
		}
		
		public int FindXStddev(int sindex)
		{
			// Returns the first shown option whose X-deviation target is sindex, or -1 when there
			// is none. Hidden deviation options are ignored.
			for(int i =0; i<this.sviewoptions.Count; i++)
			{
				SeriesViewOptions cur = (SeriesViewOptions)sviewoptions[i];
				if(cur._XStdevOfSeries==sindex && cur.Show)
				{
					return i;
				}
			}
			return -1;
		}
		public int FindYStddev(int sindex)
		{
			// Same search as FindXStddev, but over Y-deviation targets.
			for(int i =0; i<this.sviewoptions.Count; i++)
			{
				SeriesViewOptions cur = (SeriesViewOptions)sviewoptions[i];
				if(cur._YStdevOfSeries==sindex && cur.Show)
				{
					return i;
				}
			}
			return -1;
		}

		public void SaveAsImage(string filename)
		{
			// Redraws first, so the file matches the current state. The extension is lowercased
			// and only .bmp, .jpg and .gif are written; any other extension writes nothing.
			this.Redraw();
			string ext = System.IO.Path.GetExtension(filename).ToLower();

			if(ext.Equals(".bmp"))
			{
				this.FullBmp.Save(filename,System.Drawing.Imaging.ImageFormat.Bmp);				
			}
			if(ext.Equals(".jpg"))
			{
				this.FullBmp.Save(filename,System.Drawing.Imaging.ImageFormat.Jpeg);				
			}
			if(ext.Equals(".gif"))
			{
				this.FullBmp.Save(filename,System.Drawing.Imaging.ImageFormat.Gif);				
			}

		}

		public bool NothingToShow()
		{
			// True when no option is shown, which includes an empty option list.
			foreach(SeriesViewOptions svo in sviewoptions)
			{
				if(svo.Show)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Generates bitmap based on the data
		/// </summary>
		public void Draw(int ScrX, int ScrY)
		{
			// Main renderer. It fits fonts and offsets, scales each shown plain series into pixels
			// while tracking its on-screen extremes, draws lines and ladders, and adds deviation
			// bars last. Every exception inside is swallowed, so a failed render leaves a partly
			// drawn Bmp.
			try
			{
                // Empty data returns before Locked is set.
                if(Data.IsEmpty())
                {
                    return;
                }
                Locked = true;

				if(AutoTags)
				{
					AutoTagsCalc();
				}

				// The Graphics is recreated because CreateBitmap may have replaced Bmp since the
				// last draw.
				if(g != null) g.Dispose();
				g = Graphics.FromImage(Bmp);
				
				// The fonts are fitted before the offsets are computed, because both offsets are
				// measured with those fonts.
				AdjustTitleFont(g);

				cviewoptions.YOffset = CalcChartYOffset(g);
				cviewoptions.XOffset = CalcChartXOffset(g);

				// The bitmap is cleared only after the offsets are known. The clear covers the
				// whole image either way.
				g.Clear(cviewoptions.BackColor);
			
				// The decimal count depends on the data magnitudes and must be set before the
				// ladder font is fitted, because the sample label includes one character per
				// decimal.
				cviewoptions.AdjustRoundToDecimals(Data.MaxAbsValue(), Data.MinAbsValue());
				AdjustLaddersFontSizeX(g);

				// One-scale mode and automatic arrangement exclude each other. Otherwise
				// AutoArrangeSeries stacks the series into bands before scaling.
				if(cviewoptions.OneScaleForAll)
				{
					cviewoptions.AutoArrangeSeries = false;
				}
				else
				{
					if(cviewoptions.AutoArrangeSeries)
					{
						AutoArrangeSeries();
					}
				}
						
				System.Collections.ArrayList [] scaledpts = new System.Collections.ArrayList[Data.SeriesCount];
				System.Collections.ArrayList [] xscaled = new System.Collections.ArrayList[Data.SeriesCount];

				System.Collections.ArrayList xdat = new System.Collections.ArrayList();
				System.Collections.ArrayList xmax = new System.Collections.ArrayList();
				System.Collections.ArrayList xmin = new System.Collections.ArrayList();

				// A ViewLastSeconds of zero draws everything. Otherwise DataSc is trimmed to the
				// last ViewLastSeconds before series 0's final point.
				if(cviewoptions.ViewLastSeconds ==0)
				{
					DataSc = Data;
				}
				else
				{
					DiX hor = new DiX(Data.Series(0).DataPoint(Data.Series(0).PointsCount-1).x-cviewoptions.ViewLastSeconds, Data.Series(0).DataPoint(Data.Series(0).PointsCount-1).x);					

					SeriesCollection n = Data.TrimTo(hor);
					n.Name = Data.Name;
					DataSc = n;
				}


				int oynum=0;
				double ysca=0;
				double oysca=0;

				// In per-series mode the box and title are drawn before the series. In one-scale
				// mode they are drawn after the loop, together with the shared ladders.
				if(!cviewoptions.OneScaleForAll)
				{
					this.DrawBoxAndTitle(g);
				}

				// In one-scale mode, the shared midrange and pixels-per-unit are computed once for
				// every series that does not override them.
				if(this.cviewoptions.OneScaleForAll)
				{
					oysca = OneScaleConst();
					ysca = OneYMult(oysca);
				}

				// Events are drawn before the series, so the lines paint over them.
				if(cviewoptions._DisplayEvents)
				{
					if(cviewoptions.DrawEventsSimpleStyle)
					{
						DrawEventsSimpleStyle(g);
					}

					if(cviewoptions.DrawEventsComplexStyle)
					{
						DrawEventsComplexStyle(g);
					}
				}

				// Running extremes of the drawn points. Their pairs are handed to the ladder
				// methods, which use them both to draw ticks and to calibrate the view finder.
				System.Drawing.Point smallPointY = new System.Drawing.Point(0,0);
				DataPoint smallYData = null;

				System.Drawing.Point bigPointY = new System.Drawing.Point(this.WindowHeight-cviewoptions.YOffset,0);
				DataPoint bigYData = null;

				System.Drawing.Point smallPointX = new System.Drawing.Point(cviewoptions.XOffset, 0);
				DataPoint smallXData = null;

				System.Drawing.Point bigPointX = new System.Drawing.Point(this.WindowWidth - cviewoptions.XOffset,0);
				DataPoint bigXData = null;


				// Copies used to set the shared extremes aside while an AlwaysSoleScaled series
				// collects its own, and to restore them afterwards.
				System.Drawing.Point smallPointYCopy = new System.Drawing.Point(0,0);
				DataPoint smallYDataCopy = null;

				System.Drawing.Point bigPointYCopy = new System.Drawing.Point(0 , WindowHeight-cviewoptions.YOffset);
				DataPoint bigYDataCopy = null;

				System.Drawing.Point smallPointXCopy = new System.Drawing.Point(cviewoptions.XOffset,0);
				DataPoint smallXDataCopy = null;

				System.Drawing.Point bigPointXCopy = new System.Drawing.Point(WindowWidth - cviewoptions.XOffset,0);
				DataPoint bigXDataCopy = null;

				// Every series gets a point list, because deviation series receive their bar
				// lengths through scaledpts even though they are not drawn as lines.
				for(int i =0; i<Data.SeriesCount; i++)
					scaledpts[i] = new System.Collections.ArrayList();
				
				for(int i=0; i<Data.SeriesCount; i++)
				{					
					xscaled[i] = new System.Collections.ArrayList();
					System.Collections.ArrayList XV = new System.Collections.ArrayList();

					// Only shown, non-deviation series with at least one point are drawn.
					// Deviation series are drawn as bars in the final loop.
					if(((SeriesViewOptions)sviewoptions[i]).Show && ((SeriesViewOptions)sviewoptions[i])._XStdevOfSeries==-1 && ((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries==-1 && Data.Series(i).PointsCount!=0)
					{	
						//Fill ViewFinder values
						if(cviewoptions.DisplayAllLadders || !cviewoptions.OneScaleForAll)
						{   //Find Small X and Big X
							// In per-series mode, or when every ladder is displayed, each series
							// starts with fresh extremes. In one-scale mode without all ladders
							// they keep accumulating across series.
							smallPointY = new System.Drawing.Point(0,0);
							smallYData = null;

							bigPointY = new System.Drawing.Point(0, WindowHeight-cviewoptions.YOffset);
							bigYData = null;

							smallPointX = new System.Drawing.Point(cviewoptions.XOffset + 1 ,0);
							smallXData = null;

							bigPointX = new System.Drawing.Point(WindowWidth - cviewoptions.XOffset - 1,0);
							bigXData = null;
						}

						// A series gets its own midrange and pixels-per-unit unless it shares the
						// one-scale values.
						if(!cviewoptions.OneScaleForAll || ((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled)
						{
							ysca = this.YMult(i);
							oysca = this.ScaleConst(i);
						}

						double xsca = this.XMult(i);

						System.Collections.ArrayList Scr = new System.Collections.ArrayList();

						// Thins the points so that roughly two remain per horizontal pixel. For
						// example, 20000 points in a 1000-pixel window with an XOffset of 50 gives
						// 20000/1900, which truncates to 10, minus 2 gives a step of 8. The step
						// is never below 1.
						int pt_freq = (int)((double)DataSc.Series(i).PointsCount/((double)(WindowWidth-cviewoptions.XOffset)*(double)(2) * ChartXScale));
						
						pt_freq-=2;
						if(pt_freq<=1)
						{
							pt_freq = 1;
						}

						// The loop stops pt_freq points before the end, so the trailing points
						// that do not fill a whole step are skipped.
						for(int j=0; j<=DataSc.Series(i).PointsCount-pt_freq; j+=pt_freq)
						{
							// ydevindex holds the horizontal-deviation option for this series and
							// xdevindex the vertical one.
							int ydevindex = this.FindXStddev(i);
							int xdevindex = this.FindYStddev(i);

							System.Drawing.Point prP = new System.Drawing.Point();
							System.Drawing.Point prN = new System.Drawing.Point();						

							
							// A vertical deviation's length is scaled with this series' y
							// pixels-per-unit, taken from the deviation option's target, so the
							// bar matches the line's scale.
							if(xdevindex!=-1)
							{
								if(!cviewoptions.OneScaleForAll || ((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled)
								{
									ysca = this.YMult(((SeriesViewOptions)sviewoptions[xdevindex])._YStdevOfSeries);
									oysca = this.ScaleConst(((SeriesViewOptions)sviewoptions[xdevindex])._YStdevOfSeries);
								}
								System.Drawing.Point p = new System.Drawing.Point(j, (int)(DataSc.Series(xdevindex).DataPoint(j).y*ysca));
								prN = p;
							}									

							// A horizontal deviation's length is scaled with the x pixels-per-unit
							// instead.
							if(ydevindex!=-1)
							{
								System.Drawing.Point p = new System.Drawing.Point(j, (int)(DataSc.Series(ydevindex).DataPoint(j).y*xsca));
								prP = p;
							}							

							
							DataPoint ps = DataSc.Series(i).DataPoint(j);

							// When another series provides x, its y value at the same index
							// replaces this point's x.
							if(DataSc.DataXMode != SeriesCollection.TIME_AS_X)
							{
								ps.x = DataSc.Series(DataSc.DataXMode).DataPoint(j).y;
							}

							// Only points with Original set are plotted.
							if(ps.Original)
							{
								// Pixel y is the usable-height centre minus (y - midrange)*scale,
								// plus the series offset and the top inset. For example, a height
								// of 600 with a YOffset of 50 gives a centre of 250, and y 20 with
								// midrange 10 and scale 5 lands at 250 - 50 + 50 = 250.
								int yoffset = (int)((ps.y-oysca)*ysca);

								// When zoomed taller than the bitmap, the centre comes from
								// ChartBounds instead, so the zoom stays anchored.
								if(this.ChartBounds.Height > this.Bmp.Height)
								{
									yoffset = this.ChartBounds.Height/2-yoffset+((SeriesViewOptions)sviewoptions[i])._YOffset+cviewoptions.YOffset;
								}
								else
								{
									yoffset = (this.Bmp.Height - cviewoptions.YOffset*2)/2-yoffset+((SeriesViewOptions)sviewoptions[i])._YOffset+cviewoptions.YOffset;
								}

								int xoffset = 0;

								// In time mode, pixel x is (x - ImpMinXVal)*xsca + 1 + XOffset,
								// and ImpMinXVal was just set by XMult. With a separate x series,
								// its own minimum is the origin instead.
								if(DataSc.DataXMode == SeriesCollection.TIME_AS_X && !DataSc.Imprinted)
									xoffset = (int)((double)(ps.x - this.ImpMinXVal)*xsca)+1+cviewoptions.XOffset;
								else if (DataSc.DataXMode != SeriesCollection.TIME_AS_X)
									xoffset = (int)((double)((ps.x - DataSc.Series(DataSc.DataXMode).SmallestValue())*xsca)+1+cviewoptions.XOffset);
								else if (DataSc.Imprinted)
									xoffset = (int)((double)((ps.x - this.ImpMinXVal)*xsca)+1+cviewoptions.XOffset);

								// The scroll offsets shift every point, which is how Redraw pans
								// the chart.
								System.Drawing.Point point = new System.Drawing.Point(xoffset-ScrX, yoffset-ScrY);

								
								// Consecutive points that land on the same pixel are dropped,
								// which keeps dense data cheap to draw.
								if(Scr.Count==0 || !point.Equals((System.Drawing.Point)Scr[Scr.Count-1]))
								{//Skip duplicates, they happen too often
								// At the first point of a sole-scaled series, the running extremes
								// are set aside and reset, so this series gets its own ladder
								// range without disturbing the shared one.
								if(((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled && j==0)
								{
									if(bigXData != null)
									bigXDataCopy = bigXData.Clone();

									if(smallXData != null)
									smallXDataCopy = smallXData.Clone();

									bigPointXCopy = new System.Drawing.Point(bigPointX.X,bigPointX.Y);									
									smallPointXCopy = new System.Drawing.Point(smallPointX.X, smallPointX.Y);
									
									if(bigYData != null)									
									bigYDataCopy= bigYData.Clone();

									if(smallYData != null)
									smallYDataCopy = smallYData.Clone();

									bigPointYCopy = new System.Drawing.Point(bigPointY.X, bigPointY.Y);
									smallPointYCopy = new System.Drawing.Point(smallPointY.X, smallPointY.Y);

									smallPointY = new System.Drawing.Point(0,0);
									smallYData = null;

									bigPointY = new System.Drawing.Point(0, 0);
									bigYData = null;

									smallPointX = new System.Drawing.Point(cviewoptions.XOffset + 1,0);
									smallXData = null;

									bigPointX = new System.Drawing.Point(this.WindowWidth - cviewoptions.XOffset - 1,0);
									bigXData = null;
								}
								// Only on-screen points count as extremes, so the ladders label
								// only the visible part.
								if(this.IsPointInBounds(point))
								{//Fill min max
									// Once a series has points, each in-bounds point widens the
									// extremes, and in one-scale mode they keep widening across
									// series. Despite the names, smallPointY ends as the lowest
									// pixel row paired with bigYData, bigPointY as the highest
									// paired with smallYData, smallPointX as the rightmost paired
									// with smallXData, and bigPointX as the leftmost paired with
									// bigXData.
									if(cviewoptions.OneScaleForAll && oynum!=0 || Scr.Count>0 && !point.Equals((System.Drawing.Point)Scr[Scr.Count-1]))
									{					
										if(point.Y>smallPointY.Y || bigYData == null)
										{
											smallPointY = point;
											bigYData = ps;
										}

										if(point.Y<bigPointY.Y || smallYData == null)
										{
											bigPointY = point;
											smallYData = ps;
										}

										if(point.X>smallPointX.X || smallXData == null)
										{
											smallPointX = point;
											smallXData = ps;
										}

										if(point.X<bigPointX.X || bigXData == null)
										{
											bigPointX = point;
											bigXData = ps;
										}
									}
									else if(Scr.Count==0 && !cviewoptions.OneScaleForAll || cviewoptions.OneScaleForAll && Scr.Count==0 && oynum==0)
									{
										// The very first accepted point seeds all four extremes.
										// If that point was off-screen, the null checks above seed
										// them from the first in-bounds point instead.
										bigPointX = point;
										smallPointX = point;
										
										bigPointY = point;
										smallPointY = point;

										bigXData = ps;
										smallXData = ps;

										bigYData = ps;
										smallYData = ps;
									}
								}	
								// Scr, scaledpts and XV grow together, so index j refers to the
								// same point in each list.
								Scr.Add(new System.Drawing.Point(xoffset-ScrX, yoffset-ScrY));
								
								xdat.Add(ps);
								scaledpts[i].Add(point);
								XV.Add(ps);
								
								// Each deviation length is stored at the matching X in the
								// deviation series' list, which keeps scaledpts[dev][l] aligned
								// with scaledpts[i][l] for the bar pass.
								if(ydevindex!=-1)
								{
									prP.X = point.X;
									scaledpts[ydevindex].Add(prP);
								}

								if(xdevindex!=-1)
								{
									prN.X = point.X;
									scaledpts[xdevindex].Add(prN);
								}
								}
							}				
						}

						// After a sole-scaled series, the shared one-scale constants are restored
						// for the series that follow.
						if(((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled)
						{
							oysca = this.OneScaleConst();
							ysca = this.OneYMult(oysca);
						}

						double width = cviewoptions.LineWidth;
						if(cviewoptions.Highlight)
						{
							width += 1;
						}
						System.Drawing.Pen pen = null;

						// The selected series is drawn one pixel thicker when highlighting is on.
						if(i!=Selected)
						{
							 pen = new System.Drawing.Pen(
							new SolidBrush(((SeriesViewOptions)sviewoptions[i]).ViewColor), 
							(float)cviewoptions.LineWidth);						
						}
						else
						{
							 pen = new System.Drawing.Pen(
							new SolidBrush(((SeriesViewOptions)sviewoptions[i]).ViewColor), 
							(float)width);	
						}
						System.Drawing.Brush brush = new SolidBrush(
							((SeriesViewOptions)sviewoptions[i]).ViewColor);
						
						System.Drawing.Pen ladderp = null;

						// Circle outlines use the selection colour only for the highlighted
						// selected series.
						if(i!=Selected || !cviewoptions.Highlight)
						{
							ladderp = new System.Drawing.Pen(new SolidBrush(cviewoptions.LaddersColor));
						}
						else
						{							
							ladderp = new System.Drawing.Pen(new SolidBrush(cviewoptions.SelectionColor));
						}
					

						System.Collections.ArrayList XDiLadder = new System.Collections.ArrayList();
						System.Collections.ArrayList XScLadder = new System.Collections.ArrayList();

						if(((SeriesViewOptions)sviewoptions[i])._XStdevOfSeries==-1 && ((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries==-1)
						{
							// Walks consecutive pairs of drawn points. In real-points tag mode the
							// selected series also collects every point for its X ladder,
							// including the final one.
							for(int j = 0; j<Scr.Count-1; j++)
							{
								if(Selected == i && cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_REAL_POINTS)
								{
									XScLadder.Add((System.Drawing.Point)Scr[j]);									
									XDiLadder.Add((DataPoint)XV[j]);									
															
									if(j==Scr.Count-2)
									{
										XScLadder.Add((System.Drawing.Point)Scr[j+1]);									
										XDiLadder.Add((DataPoint)XV[j+1]);
									}							
								}

								if(cviewoptions.DrawLines)
								{
									// Segments with both ends on-screen are drawn whole. Segments
									// with one end on-screen are cut where they leave the plot,
									// and segments with neither end on-screen are skipped.
									if(Scr.Count == 1)
									{
										g.DrawLine(
											pen, 
											((System.Drawing.Point)(Scr[j])).X,
											((System.Drawing.Point)(Scr[j])).Y,
											((System.Drawing.Point)(Scr[j])).X,
											((System.Drawing.Point)(Scr[j])).Y+1);

										if(cviewoptions.DrawCircles)
										{
											g.FillEllipse(brush, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
											g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);								
										}
									}
									else if(IsPointInBounds((System.Drawing.Point)(Scr[j])) && IsPointInBounds((System.Drawing.Point)(Scr[j+1])))
									{								
										g.DrawLine(
											pen, 
											(System.Drawing.Point)(Scr[j]), 
											(System.Drawing.Point)(Scr[j+1]));
									
										if(cviewoptions.DrawCircles)
										{
											g.FillEllipse(brush, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
											g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);							
										}

										if(cviewoptions.DrawCircles && j==Scr.Count-2)
										{
											g.FillEllipse(brush, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
											g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);								
										}
									}
									else if(IsPointInBounds((System.Drawing.Point)(Scr[j])) || IsPointInBounds((System.Drawing.Point)(Scr[j+1])))
									{
										// GetInBoundReplacement walks from the off-screen end
										// toward the on-screen one until it is inside the plot, so
										// the line stops at the box edge.
										System.Drawing.Point point = new System.Drawing.Point();

										if(IsPointInBounds((System.Drawing.Point)(Scr[j])))
										{ //draw line from j																						
											point = GetInBoundReplacement((System.Drawing.Point)(Scr[j]), (System.Drawing.Point)(Scr[j+1]));									
										
											g.DrawLine(pen,(System.Drawing.Point)(Scr[j]), point);
											
											if(cviewoptions.DrawCircles)
											{
												g.FillEllipse(brush, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
												g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);											
											}
										}
										else
										{ //draw line from j+1
											point = GetInBoundReplacement((System.Drawing.Point)(Scr[j+1]), (System.Drawing.Point)(Scr[j]));									
										
											g.DrawLine(pen,(System.Drawing.Point)(Scr[j+1]), point);
											if(cviewoptions.DrawCircles)
											{												
												g.FillEllipse(brush, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
												g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);											
											}
										}
									}
								}
								else if(IsPointInBounds((System.Drawing.Point)(Scr[j])))
								{ //draw single dot			
									// Without lines, each on-screen point becomes a 1-pixel
									// stroke, and the last point is handled on the last pair.
									g.DrawLine(pen, ((System.Drawing.Point)(Scr[j])).X, ((System.Drawing.Point)(Scr[j])).Y, ((System.Drawing.Point)(Scr[j])).X, ((System.Drawing.Point)(Scr[j])).Y+1);								
									
									if(j==Scr.Count-2)
									{
										g.DrawLine(pen, ((System.Drawing.Point)(Scr[j+1])).X, ((System.Drawing.Point)(Scr[j+1])).Y, ((System.Drawing.Point)(Scr[j+1])).X, ((System.Drawing.Point)(Scr[j+1])).Y+1);								
										if(cviewoptions.DrawCircles)
										{
											g.FillEllipse(brush, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
											g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);												
										}
									}

									if(cviewoptions.DrawCircles)
									{
										g.FillEllipse(brush, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
										g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);											
									}
								}								
							}

							// In real-points tag mode, the X ladder labels the selected series'
							// actual points, and the view finder is calibrated from the leftmost
							// and rightmost points.
							if(Selected == i && cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_REAL_POINTS)
							{
								this.DrawXLadderRealValuesMode(g, XDiLadder, XScLadder, i);
								this.CalcViewFinder(new DuPoint(bigPointX, bigXData),new DuPoint(smallPointX, smallXData),i);
							}
						

							// oynum counts finished plain series. One-scale mode uses it to tell
							// the first series, which seeds the extremes, from the later ones,
							// which extend them.
							oynum++;
						}
						
						// In per-series mode only the selected series draws the X ladder, using
						// its leftmost point as min and its rightmost as max.
						if(!cviewoptions.OneScaleForAll && i==Selected)
						{
							if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_EVERY_PERIOD)
							{
								DrawXLadderAndCalcViewFinder(g, new DuPoint(bigPointX, bigXData),new DuPoint(smallPointX, smallXData), i);
							}
							else if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_GIVEN_NUMBER)
							{
								DrawXLadderNumberTagsMode(g, new DuPoint(bigPointX, bigXData),new DuPoint(smallPointX, smallXData), i);
							}
						}									

						// A Y ladder is drawn for the selected series in per-series mode, for any
						// sole-scaled series in one-scale mode, and for every shown series when
						// all ladders are displayed.
						if(i==Selected && !cviewoptions.OneScaleForAll || 
							(((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled && cviewoptions.OneScaleForAll) || 
							(cviewoptions.DisplayAllLadders && ((SeriesViewOptions)sviewoptions[i]).Show)
							)
						{
							int ydevind = this.FindYStddev(i);
							int smallp = 0;
							int bigp = 0;

							// With a shown Y deviation, the ladder range is widened to value plus
							// and minus deviation, so the bars fit within the labelled span.
							if(ydevind!=-1 && ((SeriesViewOptions)sviewoptions[ydevind]).Show)
							{						
								DataPoint smDev = Data.Series(ydevind).DataPointByTime(smallYData.x);
															
								DataPoint bigDev = Data.Series(ydevind).DataPointByTime(bigYData.x);
								Calculations calc = new Calculations();
								SeriesCollection sc = new SeriesCollection();

								sc.AddSeriesNoTrim(Data.Series(i));
								sc.AddSeriesNoTrim(Data.Series(ydevind));

								SeriesCollection rsc = calc.DoCalc(Calculation.ID_ADD, sc, Data.Series(ydevind));
								SeriesCollection rscm = calc.DoCalc(Calculation.ID_SUB, sc, Data.Series(ydevind));

								// The largest point of the ID_ADD result becomes the top value and
								// the smallest point of the ID_SUB result the bottom value.
								smallYData = rsc.Series(0).DataPoint(rsc.Series(0).Biggest());
								bigYData = rscm.Series(0).DataPoint(rscm.Series(0).Smallest());

								
								// Both values go through the same pixel formula as the plotted
								// points, with this series' offset applied.
								smallp = (int)((smallYData.y-oysca)*ysca);
								this.YMult(i);
									
								if(this.ChartBounds.Height > this.Bmp.Height)
								{
									smallp = this.ChartBounds.Height/2-smallp+((SeriesViewOptions)sviewoptions[i])._YOffset+cviewoptions.YOffset;
								}
								else
								{
									smallp = (this.Bmp.Height - cviewoptions.YOffset*2)/2-smallp+((SeriesViewOptions)sviewoptions[i])._YOffset+cviewoptions.YOffset;
								}
								

								bigp = (int)((bigYData.y-oysca)*ysca);

								if(this.ChartBounds.Height > this.Bmp.Height)
								{
									bigp = this.ChartBounds.Height/2-bigp+((SeriesViewOptions)sviewoptions[i])._YOffset+cviewoptions.YOffset;
								}
								else
								{
									bigp = (this.Bmp.Height - cviewoptions.YOffset*2)/2-bigp+((SeriesViewOptions)sviewoptions[i])._YOffset+cviewoptions.YOffset;
								}
								
								
								// The widened pixels replace the bottom row and top row of the
								// ladder range.
								smallPointY.Y = bigp;
								bigPointY.Y = smallp;
							}
							// The topmost pixel with its value is passed as min and the
							// bottom-most with its value as max. The ladder labels upward from
							// max.
							DrawYLadderAndCalcViewFinder(g, new DuPoint(bigPointY, smallYData), new DuPoint(smallPointY, bigYData),i);
						}

						// After a sole-scaled series in one-scale mode, the shared extremes set
						// aside at its first point are put back.
						if(((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled && cviewoptions.OneScaleForAll)
						{
							bigXData = bigXDataCopy;
							smallXData = smallXDataCopy;

							bigPointX = bigPointXCopy;
							smallPointX = smallPointXCopy;

							bigYData = bigYDataCopy;
							smallYData = smallYDataCopy;

							bigPointY = bigPointYCopy;
							smallPointY = smallPointYCopy;
						}
					}
				}
				
				// In one-scale mode, the box, the shared X ladder and the single Y ladder are
				// drawn after every series, so they span the accumulated extremes.
				if(cviewoptions.OneScaleForAll)
				{
					this.DrawBoxAndTitle(g);
					// The ladders belong to the first shown series that is not sole-scaled, or to
					// series 0 when there is none.
					int index = this.FindNotSoleIndex();
					if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_EVERY_PERIOD)
					{
						this.DrawXLadderAndCalcViewFinder(g, new DuPoint(bigPointX, bigXData),new DuPoint(smallPointX, smallXData), index);
					}
					else if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_GIVEN_NUMBER)
					{
						DrawXLadderNumberTagsMode(g, new DuPoint(bigPointX, bigXData), new DuPoint(smallPointX, smallXData), index);
					}
					this.DrawYLadderAndCalcViewFinder(g, new DuPoint(bigPointY, smallYData), new DuPoint(smallPointY, bigYData), index);
				}
				
				// Deviation bars are drawn last, over the lines. Each deviation option's lengths
				// are paired by position with its target's pixels.
				for(int k = 0; k<Data.SeriesCount; k++)
				{
					System.Collections.ArrayList qws = new System.Collections.ArrayList();

					
					System.Drawing.Brush brush = new SolidBrush(
						((SeriesViewOptions)sviewoptions[k]).ViewColor);
						
					System.Drawing.Pen pen = new System.Drawing.Pen(
						brush,
						(float)cviewoptions.LineWidth);
					
					if(((SeriesViewOptions)sviewoptions[k])._XStdevOfSeries!=-1)
					{
						for(int l = 0; l<scaledpts[k].Count; l++)
						{
							// The centre comes from the target series' l-th drawn pixel, and the
							// length is the Y of the deviation's l-th entry.
							int centerX = ((System.Drawing.Point)(scaledpts[((SeriesViewOptions)sviewoptions[k])._XStdevOfSeries])[l]).X;
							int deviation = ((System.Drawing.Point)(scaledpts[k])[l]).Y;
							int centerY = ((System.Drawing.Point)(scaledpts[((SeriesViewOptions)sviewoptions[k])._XStdevOfSeries])[l]).Y;	
							System.Drawing.Point lp = new System.Drawing.Point(centerX-deviation, centerY);
							System.Drawing.Point rp = new System.Drawing.Point(centerX+deviation, centerY);
							
							// A left end beyond the left inset is pulled to the plot edge. A bar
							// whose left end lies past the right inset is skipped.
							if(lp.X < cviewoptions.XOffset )
							{
								lp.X = cviewoptions.XOffset+1;
							}
							else if(lp.X > Bmp.Width-cviewoptions.XOffset)
							{
								continue;
							}

							if(!this.IsPointInBounds(lp))
							{
								lp.X = cviewoptions.XOffset+1;
							}

							// A right end that is off-screen is clamped to the right inset, so the
							// bar is cut at the box rather than dropped.
							if(this.IsPointInBounds(lp))
							{
								if(!this.IsPointInBounds(rp))
								{
									rp.X = this.Bmp.Width-cviewoptions.XOffset-1;
								}
								
								if(this.IsPointInBounds(rp))
								{
									g.DrawLine(pen, lp.X, centerY, rp.X, centerY);
									g.DrawLine(pen, lp.X, centerY-cviewoptions.TagWidth, lp.X, centerY+cviewoptions.TagWidth);
									g.DrawLine(pen, rp.X, centerY-cviewoptions.TagWidth, rp.X, centerY+cviewoptions.TagWidth);
								}
							}
						}
					}
					else if(((SeriesViewOptions)sviewoptions[k])._YStdevOfSeries!=-1)
					{
						
						// Vertical bars are drawn only when both ends are on-screen, each with
						// horizontal caps TagWidth wide.
						for(int l = 0; l<scaledpts[k].Count; l++)
						{
							int centerX = ((System.Drawing.Point)(scaledpts[((SeriesViewOptions)sviewoptions[k])._YStdevOfSeries])[l]).X;
							int deviation = ((System.Drawing.Point)(scaledpts[k])[l]).Y;
							int centerY = ((System.Drawing.Point)(scaledpts[((SeriesViewOptions)sviewoptions[k])._YStdevOfSeries])[l]).Y;	
							
							System.Drawing.Point lp = new System.Drawing.Point(centerX, centerY-deviation);
							System.Drawing.Point rp = new System.Drawing.Point(centerX, centerY+deviation);
							if(this.IsPointInBounds(lp) && this.IsPointInBounds(rp))
							{
								g.DrawLine(pen, centerX, centerY-deviation, centerX, centerY+deviation);
								g.DrawLine(pen, centerX-cviewoptions.TagWidth, centerY-deviation, centerX+cviewoptions.TagWidth, centerY-deviation);
								g.DrawLine(pen, centerX-cviewoptions.TagWidth, centerY+deviation, centerX+cviewoptions.TagWidth, centerY+deviation);
							}
						}					
					}
				}//end for tagging standard deviation
			}
			catch (Exception){}
            // Reached after the body completes or after a swallowed exception, so Locked does not
            // stay set after a failed render.
            Locked = false;
		}
		
		/// <summary>
		/// Leaner variant of Draw(int, int). It has no auto tags, no font fitting, no events, no
		/// ViewLastSeconds trim, no empty-series filter and no deviation widening of the Y ladder,
		/// and it leaves Locked alone. It still recomputes offsets, scales every shown plain
		/// series, and draws lines, ladders and deviation bars.
		/// </summary>
		public void Draw3(int ScrX, int ScrY)
		{
			try
			{
                if(Data.IsEmpty())
                {
                    return;
                }
				// DataSc is always the full data here, so the scaling helpers see every point.
				DataSc = Data;
				if(g != null) g.Dispose();
				g = Graphics.FromImage(Bmp);

				cviewoptions.YOffset = CalcChartYOffset(g);
				cviewoptions.XOffset = CalcChartXOffset(g);
			
				g.Clear(cviewoptions.BackColor);
			
				System.Collections.ArrayList [] scaledpts = new System.Collections.ArrayList[Data.SeriesCount];
				System.Collections.ArrayList [] xscaled = new System.Collections.ArrayList[Data.SeriesCount];

				System.Collections.ArrayList xdat = new System.Collections.ArrayList();
				System.Collections.ArrayList xmax = new System.Collections.ArrayList();
				System.Collections.ArrayList xmin = new System.Collections.ArrayList();

				int oynum=0;
				double ysca=0;
				double oysca=0;


				if(!cviewoptions.OneScaleForAll)
				{
					this.DrawBoxAndTitle(g);
				}

				if(this.cviewoptions.OneScaleForAll)
				{
					oysca = OneScaleConst();
					ysca = OneYMult(oysca);
				}

				System.Drawing.Point smallPointY = new System.Drawing.Point(0,0);
				DataPoint smallYData = null;

				System.Drawing.Point bigPointY = new System.Drawing.Point(this.WindowHeight-cviewoptions.YOffset,0);
				DataPoint bigYData = null;

				System.Drawing.Point smallPointX = new System.Drawing.Point(cviewoptions.XOffset, 0);
				DataPoint smallXData = null;

				System.Drawing.Point bigPointX = new System.Drawing.Point(this.WindowWidth - cviewoptions.XOffset,0);
				DataPoint bigXData = null;




				System.Drawing.Point smallPointYCopy = new System.Drawing.Point(0,0);
				DataPoint smallYDataCopy = null;

				System.Drawing.Point bigPointYCopy = new System.Drawing.Point(0 , WindowHeight-cviewoptions.YOffset);
				DataPoint bigYDataCopy = null;

				System.Drawing.Point smallPointXCopy = new System.Drawing.Point(cviewoptions.XOffset, 0);
				DataPoint smallXDataCopy = null;

				System.Drawing.Point bigPointXCopy = new System.Drawing.Point(WindowWidth - cviewoptions.XOffset,0);
				DataPoint bigXDataCopy = null;



				for(int i =0; i<Data.SeriesCount; i++)
					scaledpts[i] = new System.Collections.ArrayList();
				
				for(int i=0; i<Data.SeriesCount; i++)
				{					
					xscaled[i] = new System.Collections.ArrayList();
					System.Collections.ArrayList XV = new System.Collections.ArrayList();

					if(((SeriesViewOptions)sviewoptions[i]).Show && ((SeriesViewOptions)sviewoptions[i])._XStdevOfSeries==-1 && ((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries==-1)
					{	
						//Fill ViewFinder values
						if(cviewoptions.DisplayAllLadders || !cviewoptions.OneScaleForAll)
						{									
							smallPointY = new System.Drawing.Point(0,0);
							smallYData = null;

							bigPointY = new System.Drawing.Point(0, WindowHeight-cviewoptions.YOffset);
							bigYData = null;

							smallPointX = new System.Drawing.Point(cviewoptions.XOffset + 1 ,0);
							smallXData = null;

							bigPointX = new System.Drawing.Point(WindowWidth - cviewoptions.XOffset - 1,0);
							bigXData = null;
						}

						if(!cviewoptions.OneScaleForAll || ((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled)
						{
							ysca = this.YMult(i);
							oysca = this.ScaleConst(i);
						}

						double xsca = this.XMult(i);

						System.Collections.ArrayList Scr = new System.Collections.ArrayList();

						// Same thinning rule as Draw: about two points per horizontal pixel, and
						// never a step below 1.
						int pt_freq = (int)((double)Data.Series(i).PointsCount/((double)(WindowWidth-cviewoptions.XOffset)*(double)(2) * ChartXScale));
						
						pt_freq-=2;
						if(pt_freq<=1)
						{
							pt_freq = 1;
						}

						for(int j=0; j<=Data.Series(i).PointsCount-pt_freq; j+=pt_freq)
						{
							// Here xdevindex holds the horizontal-deviation option and ydevindex
							// the vertical one, the reverse of the naming in Draw. The y-scaled
							// length still goes to the vertical deviation.
							int xdevindex = this.FindXStddev(i);
							int ydevindex = this.FindYStddev(i);

							System.Drawing.Point prP = new System.Drawing.Point();
							System.Drawing.Point prN = new System.Drawing.Point();						

							
							if(ydevindex!=-1)
							{
								if(!cviewoptions.OneScaleForAll || ((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled)
								{
									ysca = this.YMult(((SeriesViewOptions)sviewoptions[ydevindex])._YStdevOfSeries);
									oysca = this.ScaleConst(((SeriesViewOptions)sviewoptions[ydevindex])._YStdevOfSeries);
								}
								System.Drawing.Point p = new System.Drawing.Point(j, (int)(Data.Series(ydevindex).DataPoint(j).y*ysca));
								prN = p;
							}									

							if(xdevindex!=-1)
							{
								System.Drawing.Point p = new System.Drawing.Point(j, (int)(Data.Series(xdevindex).DataPoint(j).y*xsca));
								prP = p;
							}							
					
							DataPoint ps = Data.Series(i).DataPoint(j);

							if(Data.DataXMode != SeriesCollection.TIME_AS_X)
							{
								ps.x = Data.Series(Data.DataXMode).DataPoint(j).y;
							}

							if(ps.Original)
							{
								// Uses the same y pixel formula as Draw: the usable-height centre
								// minus the scaled distance from the midrange, plus the offsets.
								int yoffset = (int)((ps.y-oysca)*ysca);
							
								if(this.ChartBounds.Height > this.Bmp.Height)
								{
									yoffset = this.ChartBounds.Height/2-yoffset+((SeriesViewOptions)sviewoptions[i])._YOffset+cviewoptions.YOffset;
								}
								else
								{
									yoffset = (this.Bmp.Height - cviewoptions.YOffset*2)/2-yoffset+((SeriesViewOptions)sviewoptions[i])._YOffset+cviewoptions.YOffset;
								}

								int xoffset = 0;

								if(Data.DataXMode == SeriesCollection.TIME_AS_X && !Data.Imprinted)
									xoffset = (int)((double)(ps.x - this.ImpMinXVal)*xsca)+1+cviewoptions.XOffset;
								else if (Data.DataXMode != SeriesCollection.TIME_AS_X)
									xoffset = (int)((double)((ps.x - Data.Series(Data.DataXMode).SmallestValue())*xsca)+1+cviewoptions.XOffset);
								else if (Data.Imprinted)
									xoffset = (int)((double)((ps.x - this.ImpMinXVal)*xsca)+1+cviewoptions.XOffset);

								System.Drawing.Point point = new System.Drawing.Point(xoffset-ScrX, yoffset-ScrY);
								
								
								if(Scr.Count==0 || !point.Equals((System.Drawing.Point)Scr[Scr.Count-1]))
								{//Skip duplicates, they happen too often
								if(((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled && j==0)
								{
									if(bigXData != null)
										bigXDataCopy = bigXData.Clone();

									if(smallXData != null)
										smallXDataCopy = smallXData.Clone();

									bigPointXCopy = new System.Drawing.Point(bigPointX.X,bigPointX.Y);									
									smallPointXCopy = new System.Drawing.Point(smallPointX.X, smallPointX.Y);
									
									if(bigYData != null)									
										bigYDataCopy= bigYData.Clone();

									if(smallYData != null)
										smallYDataCopy = smallYData.Clone();

									bigPointYCopy = new System.Drawing.Point(bigPointY.X, bigPointY.Y);
									smallPointYCopy = new System.Drawing.Point(smallPointY.X, smallPointY.Y);

									smallPointY = new System.Drawing.Point(0,0);
									smallYData = null;

									bigPointY = new System.Drawing.Point(0, 0);
									bigYData = null;

									smallPointX = new System.Drawing.Point(cviewoptions.XOffset + 1,0);
									smallXData = null;

									bigPointX = new System.Drawing.Point(this.WindowWidth - cviewoptions.XOffset - 1,0);
									bigXData = null;
								}
								if(this.IsPointInBounds(point))
								{//Fill min max
									if(cviewoptions.OneScaleForAll && oynum!=0 || Scr.Count>0 && !point.Equals((System.Drawing.Point)Scr[Scr.Count-1]))
									{					
										if(point.Y>smallPointY.Y || bigYData == null)
										{
											smallPointY = point;
											bigYData = ps;
										}

										if(point.Y<bigPointY.Y || smallYData == null)
										{
											bigPointY = point;
											smallYData = ps;
										}

										if(point.X>smallPointX.X || smallXData == null)
										{
											smallPointX = point;
											smallXData = ps;
										}

										if(point.X<bigPointX.X || bigXData == null)
										{
											bigPointX = point;
											bigXData = ps;
										}
									}
									else if(Scr.Count==0 && !cviewoptions.OneScaleForAll || cviewoptions.OneScaleForAll && Scr.Count==0 && oynum==0)
									{
										bigPointX = point;
										smallPointX = point;
										
										bigPointY = point;
										smallPointY = point;

										bigXData = ps;
										smallXData = ps;

										bigYData = ps;
										smallYData = ps;
									}
								}	
								Scr.Add(new System.Drawing.Point(xoffset-ScrX, yoffset-ScrY));
								
								xdat.Add(ps);
								scaledpts[i].Add(point);
								XV.Add(ps);
								
								if(xdevindex!=-1)
								{
									prP.X = point.X;
									scaledpts[xdevindex].Add(prP);
								}

								if(ydevindex!=-1)
								{
									prN.X = point.X;
									scaledpts[ydevindex].Add(prN);
								}
								}
							}				
						}

						if(((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled)
						{
							oysca = this.OneScaleConst();
							ysca = this.OneYMult(oysca);
						}

						double width = cviewoptions.LineWidth;
						if(cviewoptions.Highlight)
						{
							width += 1;
						}
						System.Drawing.Pen pen = null;

						if(i!=Selected)
						{
							pen = new System.Drawing.Pen(
								new SolidBrush(((SeriesViewOptions)sviewoptions[i]).ViewColor), 
								(float)cviewoptions.LineWidth);						
						}
						else
						{
							pen = new System.Drawing.Pen(
								new SolidBrush(((SeriesViewOptions)sviewoptions[i]).ViewColor), 
								(float)width);	
						}

						System.Drawing.Brush brush = new SolidBrush(
							((SeriesViewOptions)sviewoptions[i]).ViewColor);
						
						System.Drawing.Pen ladderp = null;

						if(i!=Selected || !cviewoptions.Highlight)
						{
							ladderp = new System.Drawing.Pen(new SolidBrush(cviewoptions.LaddersColor));
						}
						else
						{							
							ladderp = new System.Drawing.Pen(new SolidBrush(cviewoptions.SelectionColor));
						}
					

						System.Collections.ArrayList XDiLadder = new System.Collections.ArrayList();
						System.Collections.ArrayList XScLadder = new System.Collections.ArrayList();

						if(((SeriesViewOptions)sviewoptions[i])._XStdevOfSeries==-1 && ((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries==-1)
						{
							for(int j = 0; j<Scr.Count-1; j++)
							{
								if(Selected == i && cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_REAL_POINTS)
								{
									XScLadder.Add((System.Drawing.Point)Scr[j]);									
									XDiLadder.Add((DataPoint)XV[j]);									
															
									if(j==Scr.Count-2)
									{
										XScLadder.Add((System.Drawing.Point)Scr[j+1]);									
										XDiLadder.Add((DataPoint)XV[j+1]);
									}							
								}


								if(cviewoptions.DrawLines)
								{
									if(Scr.Count == 1)
									{
										g.DrawLine(
											pen, 
											((System.Drawing.Point)(Scr[j])).X,
											((System.Drawing.Point)(Scr[j])).Y,
											((System.Drawing.Point)(Scr[j])).X,
											((System.Drawing.Point)(Scr[j])).Y+1);

										if(cviewoptions.DrawCircles)
										{
											g.FillEllipse(brush, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
											g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);								
										}
									}
									else if(IsPointInBounds((System.Drawing.Point)(Scr[j])) && IsPointInBounds((System.Drawing.Point)(Scr[j+1])))
									{								
										g.DrawLine(
											pen, 
											(System.Drawing.Point)(Scr[j]), 
											(System.Drawing.Point)(Scr[j+1]));
									
										if(cviewoptions.DrawCircles)
										{
											g.FillEllipse(brush, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
											g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);							
										}

										if(cviewoptions.DrawCircles && j==Scr.Count-2)
										{
											g.FillEllipse(brush, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
											g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);								
										}
									}
									else if(IsPointInBounds((System.Drawing.Point)(Scr[j])) || IsPointInBounds((System.Drawing.Point)(Scr[j+1])))
									{
										System.Drawing.Point point = new System.Drawing.Point();

										if(IsPointInBounds((System.Drawing.Point)(Scr[j])))
										{ //draw line from j																						
											point = GetInBoundReplacement((System.Drawing.Point)(Scr[j]), (System.Drawing.Point)(Scr[j+1]));									
										
											g.DrawLine(pen,(System.Drawing.Point)(Scr[j]), point);
											
											if(cviewoptions.DrawCircles)
											{
												g.FillEllipse(brush, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
												g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);											
											}
										}
										else
										{ //draw line from j+1
											point = GetInBoundReplacement((System.Drawing.Point)(Scr[j+1]), (System.Drawing.Point)(Scr[j]));									
										
											g.DrawLine(pen,(System.Drawing.Point)(Scr[j+1]), point);
											if(cviewoptions.DrawCircles)
											{												
												g.FillEllipse(brush, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
												g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);											
											}
										}
									}
								}
								else if(IsPointInBounds((System.Drawing.Point)(Scr[j])))
								{ //draw single dot			
									g.DrawLine(pen, ((System.Drawing.Point)(Scr[j])).X, ((System.Drawing.Point)(Scr[j])).Y, ((System.Drawing.Point)(Scr[j])).X, ((System.Drawing.Point)(Scr[j])).Y+1);								
									
									if(j==Scr.Count-2)
									{
										g.DrawLine(pen, ((System.Drawing.Point)(Scr[j+1])).X, ((System.Drawing.Point)(Scr[j+1])).Y, ((System.Drawing.Point)(Scr[j+1])).X, ((System.Drawing.Point)(Scr[j+1])).Y+1);								
										if(cviewoptions.DrawCircles)
										{
											g.FillEllipse(brush, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
											g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);												
										}
									}

									if(cviewoptions.DrawCircles)
									{
										g.FillEllipse(brush, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
										g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);											
									}
								}								
							}

							if(Selected == i && cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_REAL_POINTS)
							{
								this.DrawXLadderRealValuesMode(g, XDiLadder, XScLadder, i);
								this.CalcViewFinder(new DuPoint(bigPointX, bigXData),new DuPoint(smallPointX, smallXData),i);
							}
						

							oynum++;
						}
						
						if(!cviewoptions.OneScaleForAll && i==Selected)
						{
							if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_EVERY_PERIOD)
							{
								DrawXLadderAndCalcViewFinder(g, new DuPoint(bigPointX, bigXData),new DuPoint(smallPointX, smallXData), i);
							}
							else if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_GIVEN_NUMBER)
							{
								DrawXLadderNumberTagsMode(g, new DuPoint(bigPointX, bigXData),new DuPoint(smallPointX, smallXData), i);
							}
						}									

						if(i==Selected && !cviewoptions.OneScaleForAll || 
							(((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled && cviewoptions.OneScaleForAll) || 
							(cviewoptions.DisplayAllLadders && ((SeriesViewOptions)sviewoptions[i]).Show)
							)
						{
							// The Y ladder uses the raw extremes, without widening them by a
							// deviation.
							this.DrawYLadderAndCalcViewFinder(g, new DuPoint(bigPointY, smallYData), new DuPoint(smallPointY, bigYData),i);
						}

						if(((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled && cviewoptions.OneScaleForAll)
						{
							bigXData = bigXDataCopy;
							smallXData = smallXDataCopy;

							bigPointX = bigPointXCopy;
							smallPointX = smallPointXCopy;

							bigYData = bigYDataCopy;
							smallYData = smallYDataCopy;

							bigPointY = bigPointYCopy;
							smallPointY = smallPointYCopy;
						}
					}					
				}
				
				if(cviewoptions.OneScaleForAll)
				{
					this.DrawBoxAndTitle(g);
					int index = this.FindNotSoleIndex();
					if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_EVERY_PERIOD)
					{
						this.DrawXLadderAndCalcViewFinder(g, new DuPoint(bigPointX, bigXData),new DuPoint(smallPointX, smallXData), index);
					}
					else if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_GIVEN_NUMBER)
					{
						DrawXLadderNumberTagsMode(g, new DuPoint(bigPointX, bigXData), new DuPoint(smallPointX, smallXData), index);
					}
					this.DrawYLadderAndCalcViewFinder(g, new DuPoint(bigPointY, smallYData), new DuPoint(smallPointY, bigYData), index);
				}
				
				// Deviation bars are drawn last, from the same position-aligned point lists as in
				// Draw.
				for(int k = 0; k<Data.SeriesCount; k++)
				{
					System.Collections.ArrayList qws = new System.Collections.ArrayList();

					
					System.Drawing.Brush brush = new SolidBrush(
						((SeriesViewOptions)sviewoptions[k]).ViewColor);
						
					System.Drawing.Pen pen = new System.Drawing.Pen(
						brush,
						(float)cviewoptions.LineWidth);
					
					if(((SeriesViewOptions)sviewoptions[k])._XStdevOfSeries!=-1)
					{
						for(int l = 0; l<scaledpts[k].Count; l++)
						{
							int centerX = ((System.Drawing.Point)(scaledpts[((SeriesViewOptions)sviewoptions[k])._XStdevOfSeries])[l]).X;
							int deviation = ((System.Drawing.Point)(scaledpts[k])[l]).Y;
							int centerY = ((System.Drawing.Point)(scaledpts[((SeriesViewOptions)sviewoptions[k])._XStdevOfSeries])[l]).Y;	
							System.Drawing.Point lp = new System.Drawing.Point(centerX-deviation, centerY);
							System.Drawing.Point rp = new System.Drawing.Point(centerX+deviation, centerY);
							
							if(lp.X < cviewoptions.XOffset )
							{
								lp.X = cviewoptions.XOffset+1;
							}
							else if(lp.X > Bmp.Width-cviewoptions.XOffset)
							{
								continue;
							}

							if(!this.IsPointInBounds(lp))
							{
								lp.X = cviewoptions.XOffset+1;
							}

							if(this.IsPointInBounds(lp))
							{
								if(!this.IsPointInBounds(rp))
								{
									rp.X = this.Bmp.Width-cviewoptions.XOffset-1;
								}
								
								if(this.IsPointInBounds(rp))
								{
									g.DrawLine(pen, lp.X, centerY, rp.X, centerY);
									g.DrawLine(pen, lp.X, centerY-cviewoptions.TagWidth, lp.X, centerY+cviewoptions.TagWidth);
									g.DrawLine(pen, rp.X, centerY-cviewoptions.TagWidth, rp.X, centerY+cviewoptions.TagWidth);
								}
							}
						}
					}
					else if(((SeriesViewOptions)sviewoptions[k])._YStdevOfSeries!=-1)
					{						
						for(int l = 0; l<scaledpts[k].Count; l++)
						{
							int centerX = ((System.Drawing.Point)(scaledpts[((SeriesViewOptions)sviewoptions[k])._YStdevOfSeries])[l]).X;
							int deviation = ((System.Drawing.Point)(scaledpts[k])[l]).Y;
							int centerY = ((System.Drawing.Point)(scaledpts[((SeriesViewOptions)sviewoptions[k])._YStdevOfSeries])[l]).Y;	
							
							System.Drawing.Point lp = new System.Drawing.Point(centerX, centerY-deviation);
							System.Drawing.Point rp = new System.Drawing.Point(centerX, centerY+deviation);
							if(this.IsPointInBounds(lp) && this.IsPointInBounds(rp))
							{
								g.DrawLine(pen, centerX, centerY-deviation, centerX, centerY+deviation);
								g.DrawLine(pen, centerX-cviewoptions.TagWidth, centerY-deviation, centerX+cviewoptions.TagWidth, centerY-deviation);
								g.DrawLine(pen, centerX-cviewoptions.TagWidth, centerY+deviation, centerX+cviewoptions.TagWidth, centerY+deviation);
							}
						}					
					}
				}//end for tagging standard deviation
			}
			catch (Exception)
			{
			}
		}
		
		public void AdjustLaddersFont(Graphics g)
		{
						
		}

		public void AdjustTitleFont(Graphics g)
		{
			// The fitted title font starts as a copy of TitleFont the first time and is then
			// adjusted on each draw.
			if(cviewoptions.NTitleFont == null)
			{
				cviewoptions.NTitleFont = (Font)cviewoptions.TitleFont.Clone();
			}

			SizeF ss = g.MeasureString(Data.Name, cviewoptions.TitleFont);
			SizeF nSize = g.MeasureString(Data.Name, cviewoptions.NTitleFont);
			
			// diff is the spare width at the base font, and diff1 the spare width at the fitted
			// font.
			int diff = this.WindowWidth-(int)ss.Width;
			int diff1 = this.WindowWidth-(int)nSize.Width;

	
			// If the title fits at the base font, the base font is used.
			if(diff > 0)
			{
				cviewoptions.NTitleFont = (Font)cviewoptions.TitleFont.Clone();
				return;
			}
			// If only the fitted font fits and more than 100 pixels are spare, it grows by one
			// point and the check repeats, stopping above 30 points.
			if(diff<0 && diff1>0)
			{
				if(diff1>100)
				{
					if(cviewoptions.NTitleFont.Size>30.0f)
					{   //Limit for upside
						return;
					}
					cviewoptions.NTitleFont = new Font(cviewoptions.TitleFont.Name, cviewoptions.NTitleFont.Size+1.0f);
					AdjustTitleFont(g);
				}
				return;
			}

			// If neither fits, the font shrinks by 1.5 points per step until it fits or drops
			// below 4. For example, a 500-pixel window with the title 560 pixels wide at 14 points
			// retries at 12.5.
			if(diff1<0 && diff<0)
			{
				if(cviewoptions.NTitleFont.Size<4.0f)
				{
					return;
				}

				cviewoptions.NTitleFont = new Font(cviewoptions.TitleFont.Name, cviewoptions.NTitleFont.Size-1.5f);
				AdjustTitleFont(g);
			}
		}

		public void AdjustLaddersFontSizeX(Graphics g)
		{
			
			// frequency estimates how many X labels will be drawn in the current tag mode.
			int frequency = 0;

			if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_GIVEN_NUMBER)
			{
				frequency = cviewoptions._XTagsCount;
			}
			else if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_EVERY_PERIOD)
			{	//Time Mode
				double large = Data.LargestTime();
				double small = Data.SmallestTime();

				// In every-period mode it is span divided by period, plus one. For example, 3600
				// seconds every 600 gives 7.
				frequency = (int)((large-small)/(double)cviewoptions._TimeTagsEverySecs)+1;
			}
			else if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_REAL_POINTS)
			{
				int maxpts = Data.MaxPoints();				
				frequency = (int)((double)maxpts/(double)cviewoptions._XTagsCount);
			}


			if(cviewoptions.NLaddersFont==null)
			{
				cviewoptions.NLaddersFont = (Font)cviewoptions.LaddersFont.Clone();
			}

			
			string largest="";
			// For value modes the sample label is the rounded largest value, a point and one "L"
			// per decimal.
			if(cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_VALUES || cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_SECONDS || cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_DAYS || cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_MINUTES || cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_HOURS || Data.Imprinted)
			{
				largest = Math.Round(Data.LargestValue(),0).ToString() + ".";
				for(int i = 0; i<cviewoptions.NRoundToDecimals; i++)
				{
					largest+= "L";
				}

			}
			else if(cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_TIME_AND_DATE || cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_TIME || cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_RELATIVE_ALL)
			{
				// For clock modes the current time formatted the same way serves as a sample,
				// since only its width matters.
				if(cviewoptions.ShowLongTime)
				{
					DateTime now = DateTime.Now;
					largest = now.ToLongTimeString();
				}
				else
				{
					largest = DateTime.Now.ToShortTimeString();
				}
			}

			SizeF test = g.MeasureString(largest, cviewoptions.NLaddersFont);
			float l_max_width_a = test.Width;
			test = g.MeasureString(largest, cviewoptions.LaddersFont);
			float l_max_width_b = test.Width;
			
			// Total label width at the fitted font and at the base font.
			double width_a = frequency*l_max_width_a;
			double width_b = frequency*l_max_width_b;

			CalcChartXOffset(g);
			
			// The room available is the full width minus both insets and the legend strip.
			double maxwidth = this.FullBmp.Width - cviewoptions.XOffset*2 - this.ListBmp.Width;
			// If the base font fits, it is used. If the fitted font fits with 100 pixels to spare,
			// it grows by 1.2 points toward the base size. If both are too wide, it shrinks by one
			// point, not below 4, and the check recurses.
			if(width_b<maxwidth)
			{
				cviewoptions.NLaddersFont = (Font)cviewoptions.LaddersFont.Clone();
			}
			else if(width_a<(maxwidth-100))
			{
				if(cviewoptions.NLaddersFont.Size>=cviewoptions.LaddersFont.Size)
				{
					return;
				}
				cviewoptions.NLaddersFont = new Font(cviewoptions.LaddersFont.Name, cviewoptions.NLaddersFont.Size+1.2f);
				AdjustLaddersFontSizeX(g);
			}
			else if(width_a > maxwidth && width_b>maxwidth)
			{
				if(cviewoptions.NLaddersFont.Size>=4f)
				{
					cviewoptions.NLaddersFont = new Font(cviewoptions.LaddersFont.Name, cviewoptions.NLaddersFont.Size-1.0f);
					AdjustLaddersFontSizeX(g);
				}
				
			}
			// The vertical check runs after the horizontal one and can only shrink the font
			// further.
			AdjustLaddersFontSizeY(g);
		}

		public int ShowingCount()
		{
			int ShowingCount = 0;
			// Counts shown series except Y-deviation series. X-deviation series are counted.
			foreach(SeriesViewOptions ol in sviewoptions)
			{
				if(ol.Show && ol.YStdevOfSeries==-1)
				ShowingCount++;
			}
			return ShowingCount;
		}
		public void AdjustLaddersFontSizeY(Graphics g)
		{			
			int frequency=0;
			
			// One-scale mode needs the tag count divided by the first series' scale. Per-series
			// mode needs one set of tags per shown series.
			if(cviewoptions.OneScaleForAll)
			{
				frequency = (int)((double)cviewoptions._YTagsCount/((SeriesViewOptions)sviewoptions[0])._YScale);
			}
			else
			{
				frequency = ShowingCount()*cviewoptions._YTagsCount;
			}

			int maxsize= (int)(this.FullBmp.Height-(cviewoptions.YOffset*2));

			SizeF tsize = g.MeasureString("L",cviewoptions.NLaddersFont);

			// If the tags overflow the usable height, the font shrinks by one point and the check
			// recurses, stopping below 4 points. For example, 3 series with 10 tags at 14 pixels
			// need 420 pixels.
			if(frequency*tsize.Height>maxsize)
			{
				if(cviewoptions.NLaddersFont.Size<4.0f)
				{
					return;
				}

				cviewoptions.NLaddersFont = new Font(cviewoptions.LaddersFont.Name, cviewoptions.NLaddersFont.Size-1.0f);
				AdjustLaddersFontSizeY(g);
			}
		}

		public void UnifySeries()
		{
			System.Collections.ArrayList Points = new System.Collections.ArrayList();
			int i = 0;
			// i advances for every option, shown or not, so it stays aligned with the series
			// index.
			foreach(SeriesViewOptions svo in this.sviewoptions)
			{
				if(svo.Show)
				{
					for(int j = 0; j<Data.Series(i).PointsCount; j++)
					{
						Points.Add(Data.Series(i).DataPoint(j));
					}
				}
				i++;
			}

			// All points of the shown series are merged into one series named "Unified" and sorted
			// by x.
			DataSeries ds = new DataSeries((DataPoint[])Points.ToArray(typeof(DataPoint)), "Unified");
			ds.SortByX();
			Data.AddSeriesNoTrim(ds);
			
			// The new series gets its own option and an empty event series, which keeps the three
			// lists aligned.
			SeriesViewOptions sop = new SeriesViewOptions(SeriesViewOptions.RandomColor());
			sop.Name = ds.Name;
			sviewoptions.Add(sop);
			EventsData.AddSeriesNoTrim(new DataSeries());
		}

		public SeriesViewOptions SVO(string SeriesName)
		{
			int index = -1;
			// Returns the options of the first series with that exact name. With no match the
			// index stays -1, and the ArrayList indexer throws ArgumentOutOfRangeException.
			for(int i = 0 ; i<Data.SeriesCount; i++)
			{
				if(Data.Series(i).Name==SeriesName)
				{
					index = i;
					break;
				}
			}
			return (SeriesViewOptions)sviewoptions[index];
		}

		/// <summary>
		/// Generates bitmap based on the data
		/// </summary>
		public void Draw2(int ScrX, int ScrY)
		{
			// Variant of Draw(int, int). It returns when no series is shown and moves Selected to
			// a visible series first, but skips the title and ladder font fitting, the decimal
			// adjustment, auto arrangement, the ViewLastSeconds trim and the deviation widening of
			// the Y ladder, and it leaves Locked alone.
			try
			{
                if (Data.IsEmpty())
                {
                    return;
                }

				if(NothingToShow())
				{
					return;
				}
				
				// Runs before drawing so that the selected-series ladders and the box colour
				// belong to a visible series.
				ApproveSelection();
				
				if(AutoTags)
				{
					AutoTagsCalc();
				}
				
				// No trimming here: the scaling helpers always see all the data.
				DataSc = Data;
				if(g != null) g.Dispose();
				g = Graphics.FromImage(Bmp);

				cviewoptions.YOffset = CalcChartYOffset(g);
				cviewoptions.XOffset = CalcChartXOffset(g);
			
				g.Clear(cviewoptions.BackColor);
			
				System.Collections.ArrayList [] scaledpts = new System.Collections.ArrayList[Data.SeriesCount];
				System.Collections.ArrayList [] xscaled = new System.Collections.ArrayList[Data.SeriesCount];
				
				System.Collections.ArrayList xdat = new System.Collections.ArrayList();
				System.Collections.ArrayList xmax = new System.Collections.ArrayList();
				System.Collections.ArrayList xmin = new System.Collections.ArrayList();
				
				int oynum=0;
				double ysca=0;
				double oysca=0;

				
				if(!cviewoptions.OneScaleForAll)
				{
					this.DrawBoxAndTitle(g);
				}

				if(this.cviewoptions.OneScaleForAll)
				{
					oysca = OneScaleConst();
					ysca = OneYMult(oysca);
				}

				if(cviewoptions._DisplayEvents)
				{
					if(cviewoptions.DrawEventsSimpleStyle)
					{
						DrawEventsSimpleStyle(g);
					}

					if(cviewoptions.DrawEventsComplexStyle)
					{
						DrawEventsComplexStyle(g);
					}
				}

				System.Drawing.Point smallPointY = new System.Drawing.Point(0,0);
				DataPoint smallYData = null;

				System.Drawing.Point bigPointY = new System.Drawing.Point(this.WindowHeight-cviewoptions.YOffset,0);
				DataPoint bigYData = null;

				System.Drawing.Point smallPointX = new System.Drawing.Point(cviewoptions.XOffset,0);
				DataPoint smallXData = null;
				
				System.Drawing.Point bigPointX = new System.Drawing.Point(this.WindowWidth - cviewoptions.XOffset,0);
				DataPoint bigXData = null;


				System.Drawing.Point smallPointYCopy = new System.Drawing.Point(0,0);
				DataPoint smallYDataCopy = null;

				System.Drawing.Point bigPointYCopy = new System.Drawing.Point(0 , WindowHeight-cviewoptions.YOffset);
				DataPoint bigYDataCopy = null;

				System.Drawing.Point smallPointXCopy = new System.Drawing.Point(cviewoptions.XOffset, 0);
				DataPoint smallXDataCopy = null;

				System.Drawing.Point bigPointXCopy = new System.Drawing.Point(WindowWidth - cviewoptions.XOffset,0);
				DataPoint bigXDataCopy = null;



				for(int i =0; i<Data.SeriesCount; i++)
					scaledpts[i] = new System.Collections.ArrayList();
				
				for(int i=0; i<Data.SeriesCount; i++)
				{					
					xscaled[i] = new System.Collections.ArrayList();
					System.Collections.ArrayList XV = new System.Collections.ArrayList();

					if(((SeriesViewOptions)sviewoptions[i]).Show && ((SeriesViewOptions)sviewoptions[i])._XStdevOfSeries==-1 && ((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries==-1)
					{	
						//Fill ViewFinder values
						if(cviewoptions.DisplayAllLadders || !cviewoptions.OneScaleForAll)
						{									
							smallPointY = new System.Drawing.Point(0,0);
							smallYData = null;

							bigPointY = new System.Drawing.Point(0, WindowHeight-cviewoptions.YOffset);
							bigYData = null;

							smallPointX = new System.Drawing.Point(cviewoptions.XOffset + 1,0);
							smallXData = null;

							bigPointX = new System.Drawing.Point(WindowWidth - cviewoptions.XOffset - 1,0);
							bigXData = null;
						}

						if(!cviewoptions.OneScaleForAll || ((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled)
						{
							ysca = this.YMult(i);
							oysca = this.ScaleConst(i);
						}

						double xsca = this.XMult(i);

						System.Collections.ArrayList Scr = new System.Collections.ArrayList();

						// Same thinning step as Draw, computed from the series' full point count.
						int pt_freq = (int)((double)Data.Series(i).PointsCount/((double)(WindowWidth-cviewoptions.XOffset)*(double)(2) * ChartXScale));
						
						pt_freq-=2;
						if(pt_freq<=1)
						{
							pt_freq = 1;
						}

						for(int j=0; j<=Data.Series(i).PointsCount-pt_freq; j+=pt_freq)
						{
							int ydevindex = this.FindXStddev(i);
							int xdevindex = this.FindYStddev(i);

							System.Drawing.Point prP = new System.Drawing.Point();
							System.Drawing.Point prN = new System.Drawing.Point();						

							
							if(xdevindex!=-1)
							{
								if(!cviewoptions.OneScaleForAll || ((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled)
								{
									ysca = this.YMult(((SeriesViewOptions)sviewoptions[xdevindex])._YStdevOfSeries);
									oysca = this.ScaleConst(((SeriesViewOptions)sviewoptions[xdevindex])._YStdevOfSeries);
								}
								System.Drawing.Point p = new System.Drawing.Point(j, (int)(Data.Series(xdevindex).DataPoint(j).y*ysca));
								prN = p;
							}									

							if(ydevindex!=-1)
							{
								System.Drawing.Point p = new System.Drawing.Point(j, (int)(Data.Series(ydevindex).DataPoint(j).y*xsca));
								prP = p;
							}							
							
							DataPoint ps = Data.Series(i).DataPoint(j);

							if(Data.DataXMode != SeriesCollection.TIME_AS_X)
							{
								ps.x = Data.Series(Data.DataXMode).DataPoint(j).y;
							}

							if(ps.Original)
							{
								// Same pixel mapping as Draw: centre minus the scaled distance
								// from the midrange, plus the series offset and the top inset.
								int yoffset = (int)((ps.y-oysca)*ysca);

								if(this.ChartBounds.Height > this.Bmp.Height)
								{
									yoffset = this.ChartBounds.Height/2-yoffset+((SeriesViewOptions)sviewoptions[i])._YOffset+cviewoptions.YOffset;
								}
								else
								{
									yoffset = (this.Bmp.Height - cviewoptions.YOffset*2)/2-yoffset+((SeriesViewOptions)sviewoptions[i])._YOffset+cviewoptions.YOffset;
								}

								int xoffset = 0;

								if(Data.DataXMode == SeriesCollection.TIME_AS_X && !Data.Imprinted)
									xoffset = (int)((double)(ps.x - this.ImpMinXVal)*xsca)+1+cviewoptions.XOffset;
								else if (Data.DataXMode != SeriesCollection.TIME_AS_X)
									xoffset = (int)((double)((ps.x - Data.Series(Data.DataXMode).SmallestValue())*xsca)+1+cviewoptions.XOffset);
								else if (Data.Imprinted)
									xoffset = (int)((double)((ps.x - this.ImpMinXVal)*xsca)+1+cviewoptions.XOffset);

								System.Drawing.Point point = new System.Drawing.Point(xoffset-ScrX, yoffset-ScrY);

								
								// Consecutive points on the same pixel are dropped here too.
								if(Scr.Count==0 || !point.Equals((System.Drawing.Point)Scr[Scr.Count-1]))
								{//Skip duplicates, they happen too often
								if(((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled && j==0)
								{
									if(bigXData != null)
									bigXDataCopy = bigXData.Clone();

									if(smallXData != null)
									smallXDataCopy = smallXData.Clone();

									bigPointXCopy = new System.Drawing.Point(bigPointX.X,bigPointX.Y);									
									smallPointXCopy = new System.Drawing.Point(smallPointX.X, smallPointX.Y);
									
									if(bigYData != null)									
									bigYDataCopy= bigYData.Clone();

									if(smallYData != null)
									smallYDataCopy = smallYData.Clone();

									bigPointYCopy = new System.Drawing.Point(bigPointY.X, bigPointY.Y);
									smallPointYCopy = new System.Drawing.Point(smallPointY.X, smallPointY.Y);

									smallPointY = new System.Drawing.Point(0,0);
									smallYData = null;

									bigPointY = new System.Drawing.Point(0, 0);
									bigYData = null;

									smallPointX = new System.Drawing.Point(cviewoptions.XOffset + 1,0);
									smallXData = null;

									bigPointX = new System.Drawing.Point(this.WindowWidth - cviewoptions.XOffset - 1,0);
									bigXData = null;
								}
								if(this.IsPointInBounds(point))
								{//Fill min max
									if(cviewoptions.OneScaleForAll && oynum!=0 || Scr.Count>0 && !point.Equals((System.Drawing.Point)Scr[Scr.Count-1]))
									{					
										if(point.Y>smallPointY.Y || bigYData == null)
										{
											smallPointY = point;
											bigYData = ps;
										}

										if(point.Y<bigPointY.Y || smallYData == null)
										{
											bigPointY = point;
											smallYData = ps;
										}

										if(point.X>smallPointX.X || smallXData == null)
										{
											smallPointX = point;
											smallXData = ps;
										}

										if(point.X<bigPointX.X || bigXData == null)
										{
											bigPointX = point;
											bigXData = ps;
										}
									}
									else if(Scr.Count==0 && !cviewoptions.OneScaleForAll || cviewoptions.OneScaleForAll && Scr.Count==0 && oynum==0)
									{
										bigPointX = point;
										smallPointX = point;
										
										bigPointY = point;
										smallPointY = point;

										bigXData = ps;
										smallXData = ps;

										bigYData = ps;
										smallYData = ps;
									}
								}
								Scr.Add(new System.Drawing.Point(xoffset-ScrX, yoffset-ScrY));
								
								xdat.Add(ps);
								scaledpts[i].Add(point);
								XV.Add(ps);
								
								if(ydevindex!=-1)
								{
									prP.X = point.X;
									scaledpts[ydevindex].Add(prP);
								}

								if(xdevindex!=-1)
								{
									prN.X = point.X;
									scaledpts[xdevindex].Add(prN);
								}
								}
							}				
						}

						if(((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled)
						{
							oysca = this.OneScaleConst();
							ysca = this.OneYMult(oysca);
						}

						double width = cviewoptions.LineWidth;
						if(cviewoptions.Highlight)
						{
							width += 1;
						}
						System.Drawing.Pen pen = null;

						if(i!=Selected)
						{
							 pen = new System.Drawing.Pen(
							new SolidBrush(((SeriesViewOptions)sviewoptions[i]).ViewColor), 
							(float)cviewoptions.LineWidth);						
						}
						else
						{
							 pen = new System.Drawing.Pen(
							new SolidBrush(((SeriesViewOptions)sviewoptions[i]).ViewColor), 
							(float)width);	
						}

						System.Drawing.Brush brush = new SolidBrush(
							((SeriesViewOptions)sviewoptions[i]).ViewColor);
						
						System.Drawing.Pen ladderp = null;

						if(i!=Selected || !cviewoptions.Highlight)
						{
							ladderp = new System.Drawing.Pen(new SolidBrush(cviewoptions.LaddersColor));
						}
						else
						{							
							ladderp = new System.Drawing.Pen(new SolidBrush(cviewoptions.SelectionColor));
						}
					

						System.Collections.ArrayList XDiLadder = new System.Collections.ArrayList();
						System.Collections.ArrayList XScLadder = new System.Collections.ArrayList();

						if(((SeriesViewOptions)sviewoptions[i])._XStdevOfSeries==-1 && ((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries==-1)
						{
							for(int j = 0; j<Scr.Count-1; j++)
							{
								if(Selected == i && cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_REAL_POINTS)
								{
									XScLadder.Add((System.Drawing.Point)Scr[j]);									
									XDiLadder.Add((DataPoint)XV[j]);									
															
									if(j==Scr.Count-2)
									{
										XScLadder.Add((System.Drawing.Point)Scr[j+1]);									
										XDiLadder.Add((DataPoint)XV[j+1]);
									}							
								}


								if(cviewoptions.DrawLines)
								{
									if(Scr.Count == 1)
									{
										g.DrawLine(
											pen, 
											((System.Drawing.Point)(Scr[j])).X,
											((System.Drawing.Point)(Scr[j])).Y,
											((System.Drawing.Point)(Scr[j])).X,
											((System.Drawing.Point)(Scr[j])).Y+1);

										if(cviewoptions.DrawCircles)
										{
											g.FillEllipse(brush, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
											g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);								
										}
									}
									else if(IsPointInBounds((System.Drawing.Point)(Scr[j])) && IsPointInBounds((System.Drawing.Point)(Scr[j+1])))
									{								
										g.DrawLine(
											pen, 
											(System.Drawing.Point)(Scr[j]), 
											(System.Drawing.Point)(Scr[j+1]));
									
										if(cviewoptions.DrawCircles)
										{
											g.FillEllipse(brush, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
											g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);							
										}

										if(cviewoptions.DrawCircles && j==Scr.Count-2)
										{
											g.FillEllipse(brush, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
											g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);								
										}
									}
									else if(IsPointInBounds((System.Drawing.Point)(Scr[j])) || IsPointInBounds((System.Drawing.Point)(Scr[j+1])))
									{
										System.Drawing.Point point = new System.Drawing.Point();

										if(IsPointInBounds((System.Drawing.Point)(Scr[j])))
										{ //draw line from j																						
											point = GetInBoundReplacement((System.Drawing.Point)(Scr[j]), (System.Drawing.Point)(Scr[j+1]));									
										
											g.DrawLine(pen,(System.Drawing.Point)(Scr[j]), point);
											
											if(cviewoptions.DrawCircles)
											{
												g.FillEllipse(brush, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
												g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);											
											}
										}
										else
										{ //draw line from j+1
											point = GetInBoundReplacement((System.Drawing.Point)(Scr[j+1]), (System.Drawing.Point)(Scr[j]));									
										
											g.DrawLine(pen,(System.Drawing.Point)(Scr[j+1]), point);
											if(cviewoptions.DrawCircles)
											{												
												g.FillEllipse(brush, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
												g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);											
											}
										}
									}
								}
								else if(IsPointInBounds((System.Drawing.Point)(Scr[j])))
								{ //draw single dot			
									g.DrawLine(pen, ((System.Drawing.Point)(Scr[j])).X, ((System.Drawing.Point)(Scr[j])).Y, ((System.Drawing.Point)(Scr[j])).X, ((System.Drawing.Point)(Scr[j])).Y+1);								
									
									if(j==Scr.Count-2)
									{
										g.DrawLine(pen, ((System.Drawing.Point)(Scr[j+1])).X, ((System.Drawing.Point)(Scr[j+1])).Y, ((System.Drawing.Point)(Scr[j+1])).X, ((System.Drawing.Point)(Scr[j+1])).Y+1);								
										if(cviewoptions.DrawCircles)
										{
											g.FillEllipse(brush, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
											g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j+1]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j+1]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);												
										}
									}

									if(cviewoptions.DrawCircles)
									{
										g.FillEllipse(brush, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);
										g.DrawEllipse(ladderp, ((System.Drawing.Point)Scr[j]).X - (int)cviewoptions.LineWidth, ((System.Drawing.Point)Scr[j]).Y - (int)cviewoptions.LineWidth, (int)cviewoptions.LineWidth*2, (int)cviewoptions.LineWidth*2);											
									}
								}								
							}
							
							if(Selected == i && cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_REAL_POINTS)
							{
								this.DrawXLadderRealValuesMode(g, XDiLadder, XScLadder, i);
								this.CalcViewFinder(new DuPoint(bigPointX, bigXData),new DuPoint(smallPointX, smallXData),i);
							}
						

							oynum++;
						}
						
						if(!cviewoptions.OneScaleForAll && i==Selected)
						{
							if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_EVERY_PERIOD)
							{
								DrawXLadderAndCalcViewFinder(g, new DuPoint(bigPointX, bigXData),new DuPoint(smallPointX, smallXData), i);
							}
							else if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_GIVEN_NUMBER)
							{
								DrawXLadderNumberTagsMode(g, new DuPoint(bigPointX, bigXData),new DuPoint(smallPointX, smallXData), i);
							}
						}									

						if(i==Selected && !cviewoptions.OneScaleForAll || 
							(((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled && cviewoptions.OneScaleForAll) || 
							(cviewoptions.DisplayAllLadders && ((SeriesViewOptions)sviewoptions[i]).Show)
							)
						{
							// Ladder pairs follow the same convention as in Draw: topmost pixel
							// with its value as min, bottom-most as max.
							this.DrawYLadderAndCalcViewFinder(g, new DuPoint(bigPointY, smallYData), new DuPoint(smallPointY, bigYData),i);
						}

						if(((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled && cviewoptions.OneScaleForAll)
						{
							bigXData = bigXDataCopy;
							smallXData = smallXDataCopy;

							bigPointX = bigPointXCopy;
							smallPointX = smallPointXCopy;

							bigYData = bigYDataCopy;
							smallYData = smallYDataCopy;

							bigPointY = bigPointYCopy;
							smallPointY = smallPointYCopy;
						}
					}
				}
				
				if(cviewoptions.OneScaleForAll)
				{
					this.DrawBoxAndTitle(g);
					int index = this.FindNotSoleIndex();
					if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_EVERY_PERIOD)
					{
						this.DrawXLadderAndCalcViewFinder(g, new DuPoint(bigPointX, bigXData),new DuPoint(smallPointX, smallXData), index);
					}
					else if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_GIVEN_NUMBER)
					{
						DrawXLadderNumberTagsMode(g, new DuPoint(bigPointX, bigXData), new DuPoint(smallPointX, smallXData), index);
					}
					this.DrawYLadderAndCalcViewFinder(g, new DuPoint(bigPointY, smallYData), new DuPoint(smallPointY, bigYData), index);
				}
				
				// Bars for deviation options are drawn last, paired by index with their target's
				// drawn points.
				for(int k = 0; k<Data.SeriesCount; k++)
				{
					System.Collections.ArrayList qws = new System.Collections.ArrayList();

					
					System.Drawing.Brush brush = new SolidBrush(
						((SeriesViewOptions)sviewoptions[k]).ViewColor);
						
					System.Drawing.Pen pen = new System.Drawing.Pen(
						brush,
						(float)cviewoptions.LineWidth);
					
					if(((SeriesViewOptions)sviewoptions[k])._XStdevOfSeries!=-1)
					{
						for(int l = 0; l<scaledpts[k].Count; l++)
						{
							int centerX = ((System.Drawing.Point)(scaledpts[((SeriesViewOptions)sviewoptions[k])._XStdevOfSeries])[l]).X;
							int deviation = ((System.Drawing.Point)(scaledpts[k])[l]).Y;
							int centerY = ((System.Drawing.Point)(scaledpts[((SeriesViewOptions)sviewoptions[k])._XStdevOfSeries])[l]).Y;	
							System.Drawing.Point lp = new System.Drawing.Point(centerX-deviation, centerY);
							System.Drawing.Point rp = new System.Drawing.Point(centerX+deviation, centerY);
							
							if(lp.X < cviewoptions.XOffset )
							{
								lp.X = cviewoptions.XOffset+1;
							}
							else if(lp.X > Bmp.Width-cviewoptions.XOffset)
							{
								continue;
							}

							if(!this.IsPointInBounds(lp))
							{
								lp.X = cviewoptions.XOffset+1;
							}

							if(this.IsPointInBounds(lp))
							{
								if(!this.IsPointInBounds(rp))
								{
									rp.X = this.Bmp.Width-cviewoptions.XOffset-1;
								}
								
								if(this.IsPointInBounds(rp))
								{
									g.DrawLine(pen, lp.X, centerY, rp.X, centerY);
									g.DrawLine(pen, lp.X, centerY-cviewoptions.TagWidth, lp.X, centerY+cviewoptions.TagWidth);
									g.DrawLine(pen, rp.X, centerY-cviewoptions.TagWidth, rp.X, centerY+cviewoptions.TagWidth);
								}
							}
						}
					}
					else if(((SeriesViewOptions)sviewoptions[k])._YStdevOfSeries!=-1)
					{
						
						for(int l = 0; l<scaledpts[k].Count; l++)
						{
							int centerX = ((System.Drawing.Point)(scaledpts[((SeriesViewOptions)sviewoptions[k])._YStdevOfSeries])[l]).X;
							int deviation = ((System.Drawing.Point)(scaledpts[k])[l]).Y;
							int centerY = ((System.Drawing.Point)(scaledpts[((SeriesViewOptions)sviewoptions[k])._YStdevOfSeries])[l]).Y;	
							
							System.Drawing.Point lp = new System.Drawing.Point(centerX, centerY-deviation);
							System.Drawing.Point rp = new System.Drawing.Point(centerX, centerY+deviation);
							if(this.IsPointInBounds(lp) && this.IsPointInBounds(rp))
							{
								g.DrawLine(pen, centerX, centerY-deviation, centerX, centerY+deviation);
								g.DrawLine(pen, centerX-cviewoptions.TagWidth, centerY-deviation, centerX+cviewoptions.TagWidth, centerY-deviation);
								g.DrawLine(pen, centerX-cviewoptions.TagWidth, centerY+deviation, centerX+cviewoptions.TagWidth, centerY+deviation);
							}
						}					
					}
				}//end for tagging standard deviation
			}
			catch (Exception)
			{
			}
		}
		
		private int FindNotSoleIndex()
		{
			// Picks the series that owns the shared ladders in one-scale mode: the first shown one
			// that is not sole-scaled, or 0 when none qualifies.
			for(int i =0; i<Data.SeriesCount; i++)
			{
				if(!((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled && ((SeriesViewOptions)sviewoptions[i]).Show)
				{
					return i;
				}				
			}
			return 0;
		}
		
		private void DrawBoxAndTitle(Graphics g)
		{
			Brush brush;
			// In per-series mode the box takes the selected series' colour, so the frame shows
			// which series the ladders belong to.
			if(!cviewoptions.OneScaleForAll)
			{
				brush = new SolidBrush(((SeriesViewOptions)sviewoptions[Selected]).ViewColor);
			}
			else
			{
				brush = new SolidBrush(cviewoptions.LaddersColor);
			}

			Pen pen = new Pen(brush, (float)cviewoptions.LaddersLineWidth);
			
			// The box is inset by XOffset and YOffset on all sides, and IsPointInBounds tests
			// against these same edges.
			g.DrawRectangle(pen, cviewoptions.XOffset, cviewoptions.YOffset, (Bmp.Width - cviewoptions.XOffset*2), (Bmp.Height-cviewoptions.YOffset*2)  );
			
			SizeF ss = g.MeasureString(Data.Name, cviewoptions.NTitleFont);
			
			// The title is centred horizontally and placed TagWidth pixels from the top.
			g.DrawString(
				Data.Name, 
				cviewoptions.NTitleFont,
				new SolidBrush(cviewoptions.LaddersColor),
				(this.Bmp.Width) / 2 - ss.Width/2,
				cviewoptions.TagWidth);

			// An outer border in the legend background colour frames the whole bitmap.
			Pen pen0 = new Pen(new SolidBrush(cviewoptions.UnitsBackGround), (float)cviewoptions.LaddersLineWidth);
			g.DrawRectangle(pen0, 0, 0, Bmp.Width, Bmp.Height );
		}

		private void DrawYLadderAndCalcViewFinder(Graphics g, DuPoint min, DuPoint max, int index)
		{
			try
			{
				// Returns without drawing when either extreme has no data or the top pixel lies
				// outside the plot.
				if(min.dataP==null || max.dataP == null)
				{
					return;
				}
				if(min.scrP.Y < cviewoptions.YOffset || min.scrP.Y>Bmp.Height-cviewoptions.YOffset)
				{
					return;
				}
				System.Drawing.Brush brush = new SolidBrush(cviewoptions.LaddersColor);
				System.Drawing.Pen pen = new Pen(brush, (float)cviewoptions.TagWidth);
				// sc is the value step per tag and scr_inc the pixel step. min is the top point
				// and max the bottom one, so both steps are positive.
				double sc = (min.dataP.y - max.dataP.y)/(cviewoptions._YTagsCount);
				double scr_inc = (max.scrP.Y - min.scrP.Y)/(double)(cviewoptions._YTagsCount);
				
				// When the range crosses zero, a horizontal line is drawn at the interpolated
				// zero. For example, 10 at pixel 100 and -10 at pixel 300 gives 100 + 10*200/20 =
				// 200.
				if(max.dataP.y<0 && min.dataP.y>0 && cviewoptions.DrawLineAtNil)
				{
					double ss = System.Math.Abs(min.dataP.y);
					int interp = min.scrP.Y + (int)((double)(ss*(max.scrP.Y - min.scrP.Y))/(min.dataP.y - max.dataP.y));
					g.DrawLine(pen, cviewoptions.XOffset, interp, this.Bmp.Width - cviewoptions.XOffset, interp);
				}
				
				// The Y view finder is calibrated from this ladder only for the selected series,
				// or for the shared one. For example, the bottom at pixel 400 with value 0 and the
				// top at 100 with value 300 gives 1 unit per pixel.
				if(cviewoptions.OneScaleForAll || index == Selected)
				{
					if(MouseY>min.scrP.Y && MouseY<max.scrP.Y)
					{
						_UtsToPtY = (double)(min.dataP.y - max.dataP.y)/(double)(max.scrP.Y - min.scrP.Y);
						_SmDrawedPtY = max.scrP.Y;
						_SmPtValY = max.dataP.y;
					}
				}

				int ladderShift = 0;
				int tagX = 0;
				bool forward = false;



				// Alternate shown series, and sole-scaled ones, put their ladder on the right
				// edge. ladderShift moves the ticks across the plot width.
				if(this.IsOpposite(index) & cviewoptions.DisplayAllLadders || ((SeriesViewOptions)sviewoptions[index]).AlwaysSoleScaled)
				{
					ladderShift = this.WindowWidth - cviewoptions.XOffset*2;
					forward = true;
				}

				// Labels start at the bottom value and climb by sc, each placed scr_inc pixels
				// higher, for _YTagsCount+1 tags.
				for(double i = 0; i<=cviewoptions._YTagsCount; i++)
				{
					double ysc = max.dataP.y + (i)*sc;
					ysc = System.Math.Round(ysc, cviewoptions.NRoundToDecimals);
					double scr = min.scrP.Y - i*scr_inc;

					if(scr > this.Bmp.Height-cviewoptions.YOffset )
					{
						break;
					}

					string units = ysc.ToString();						
					SizeF s = g.MeasureString(units, cviewoptions.NLaddersFont);

					if(forward)
					{
						tagX = (int)(ladderShift-s.Width);
					}

					// With the legend inside, labels sit just right of the axis. Outside, they sit
					// left of the box or right of it for right-side ladders.
					if(!cviewoptions._DisplayLegendOutside)
					{
						g.DrawString(
							units, 
							cviewoptions.NLaddersFont,
							brush,
							tagX+cviewoptions.XOffset + cviewoptions.TagWidth,
							(int)(max.scrP.Y - i*scr_inc - (int)(s.Height/2)) );
					}
					else
					{
						if(!forward)
						{ //left

						g.DrawString(
							units, 
							cviewoptions.NLaddersFont,
							brush,
							(int)(tagX+cviewoptions.XOffset-s.Width-cviewoptions.TagWidth),
							(int)(max.scrP.Y - i*scr_inc - (int)(s.Height/2)) );
						}
						else
						{
						g.DrawString(
							units, 
							cviewoptions.NLaddersFont,
							brush,
							(int)(this.WindowWidth-cviewoptions.XOffset+cviewoptions.TagWidth),
							(int)(max.scrP.Y - i*scr_inc - (int)(s.Height/2)) );
						}
					}					
					g.DrawLine(
						pen, 
						(int)(ladderShift+cviewoptions.XOffset-cviewoptions.TagWidth), (int)(max.scrP.Y - i*scr_inc),
						cviewoptions.XOffset+cviewoptions.TagWidth+ladderShift, (int)(max.scrP.Y - i*scr_inc));

					// The horizontal grid line for each tag spans the plot between the TagWidth
					// insets.
					if(cviewoptions.ShowHorizontalGrid)
					{
						Pen gridp = new Pen(new SolidBrush(cviewoptions.GridColor), (float)cviewoptions.GridWidth);
					g.DrawLine(
						gridp,
						(int)(cviewoptions.XOffset+cviewoptions.TagWidth), (int)(max.scrP.Y - i*scr_inc),
							(int)(WindowWidth-cviewoptions.XOffset-cviewoptions.TagWidth), (int)(max.scrP.Y - i*scr_inc));

					}
				}
				
				string name = "";

				// Per-series and sole-scaled ladders are titled "name [ units ]".
				if(!cviewoptions.OneScaleForAll || (cviewoptions.OneScaleForAll && ((SeriesViewOptions)sviewoptions[index]).AlwaysSoleScaled))
				{
					name = Data.Series(index).Name + " [ " + ((SeriesViewOptions)sviewoptions[index]).Units + " ]";
				}

				SizeF ss0 = g.MeasureString(name, cviewoptions.NLaddersFont);
				
				if(forward)
				{
					tagX = (int)(ladderShift-ss0.Width);
				}

				// The shared ladder's title lists each distinct unit once, with ChartUnits placed
				// before the first unit.
				if(cviewoptions.OneScaleForAll && !((SeriesViewOptions)sviewoptions[index]).AlwaysSoleScaled)
				{					
					System.Collections.ArrayList wd = new System.Collections.ArrayList();
					
					for(int j = 0; j<Data.SeriesCount; j++)
					{
						if(((SeriesViewOptions)sviewoptions[j]).Show && !((SeriesViewOptions)sviewoptions[j]).AlwaysSoleScaled)
						{
							if(wd.Count==0)
							{
								wd.Add(((SeriesViewOptions)sviewoptions[j]).Units);
								name = name + cviewoptions.ChartUnits+" [ " + ((SeriesViewOptions)sviewoptions[j]).Units + " ] ";							
							}
							
							bool found = false;
							for(int p1= 0; p1<wd.Count; p1++)
							{
								if(((string)(wd[p1])).Equals(((SeriesViewOptions)sviewoptions[j]).Units))
								{
									found = true;
									break;
								}
							}

							if(!found)
							{
								wd.Add(((SeriesViewOptions)sviewoptions[j]).Units);
								name = name + " [ " + ((SeriesViewOptions)sviewoptions[j]).Units + " ] ";
							}
						}
					}

					ss0 = g.MeasureString(name, cviewoptions.NLaddersFont);
					
					g.DrawString(
						name, 
						cviewoptions.NLaddersFont,
						brush,
						cviewoptions.XOffset+cviewoptions.TagWidth,
						cviewoptions.YOffset - ss0.Height - cviewoptions.TagWidth);
				}
				else if(cviewoptions.DisplayAllLadders || ((SeriesViewOptions)sviewoptions[index]).AlwaysSoleScaled)
				{
					g.DrawString(
						name, 
						cviewoptions.NLaddersFont,
						brush,
						cviewoptions.XOffset+tagX + cviewoptions.TagWidth,
						min.scrP.Y-ss0.Height);
				}
				else					
				{						
					g.DrawString(
					name, 
					cviewoptions.NLaddersFont,
					brush,
					cviewoptions.XOffset/2,
					cviewoptions.YOffset/2);
				}
			}
			catch(Exception)
			{
			}
		}

		public static Font CreateFontFromSize(Font Template, float newsize)
		{
			// Keeps the template's family and style and changes only the size.
			Font ret = new Font(Template.FontFamily, newsize, Template.Style);
			return ret;
		}

		public void RearrangeEvents()
		{
			// Sorts the points of every data series by x.
			for(int i =0; i<Data.SeriesCount; i++)
			{
				Data.Series(i).SortByX();
			}
		}
		
		private void CalculateFonts(string Example)
		{
			if(g != null) g.Dispose();
			g = Graphics.FromImage(Bmp);

			// Only the given-number tag mode is fitted here. The other modes return without
			// changing the font.
			switch(cviewoptions.XTagsMode)
			{
				case ChartViewOptions.TAGS_MODE_EVERY_PERIOD: case ChartViewOptions.TAGS_MODE_REAL_POINTS:
					return;
				case ChartViewOptions.TAGS_MODE_GIVEN_NUMBER:
					SizeF s = g.MeasureString(Example, cviewoptions.NLaddersFont);
					// Shrinks the font one point at a time until the tag count times the sample
					// label width fits the plot width.
					while((float)(s.Width*(double)cviewoptions._XTagsCount)>(float)(Bmp.Width-cviewoptions.XOffset*2))
					{
						cviewoptions.NLaddersFont = CreateFontFromSize(cviewoptions.NLaddersFont,cviewoptions.NLaddersFont.Size-1);
						s = g.MeasureString(Example, cviewoptions.NLaddersFont);
					}
				break;
				default:return;
			}
		}
		
		private bool IsOpposite(int index)
		{
			// Counts the shown series up to and including index, and an even count means the right
			// side. For example, with series 0, 1 and 3 shown, index 3 gives 3, so the ladder goes
			// on the left.
			int count=0;
			for(int i =0; i<=index; i++)
			{
				if(((SeriesViewOptions)sviewoptions[i]).Show)
				{
					count++;
				}
			}

			if(count%2==0)
			{
				return true;
			}
			else
			{
				return false;
			}

		}

		private void CalcViewFinder(DuPoint min, DuPoint max, int index)
		{
			// The X reference is calibrated only for the selected or shared ladder, and only when
			// the mouse lies between the two points. For example, 0 at pixel 60 and 3000 at 660
			// gives 5 units per pixel.
			if(cviewoptions.OneScaleForAll || index == Selected)
			{
				if(MouseX > min.scrP.X  && MouseX<max.scrP.X )
				{
					_UtsToPtX = (double)(max.dataP.x - min.dataP.x)/(double)(max.scrP.X - min.scrP.X );
					_SmDrawedPtX = min.scrP.X;
					_SmPtValX = min.dataP.x;
				}
			}
		}

		private void DrawXLadderAndCalcViewFinder(Graphics g, DuPoint min, DuPoint max, int index)
		{
			try
			{
				// Returns without drawing when the leftmost point's pixel row lies outside the
				// plot.
				if(min.scrP.Y < cviewoptions.YOffset || min.scrP.Y>Bmp.Height-cviewoptions.YOffset)
				{
					return;
				}

				System.Drawing.Brush brush;
				if(!cviewoptions.OneScaleForAll)
				{
					brush = new SolidBrush(((SeriesViewOptions)sviewoptions[index]).ViewColor);
				}
				else
				{
					brush = new SolidBrush(cviewoptions.LaddersColor);
				}
				System.Drawing.Pen pen = new Pen(brush, (float)cviewoptions.TagWidth);

				double sc = max.dataP.x - min.dataP.x;
				double scr_inc = max.scrP.X - min.scrP.X;
				
				// scl is pixels per data unit across the drawn span.
				double scl = scr_inc/sc;
				
				// With time as x in every-period mode, the step becomes the period in seconds and
				// scr_inc pixels per second. Otherwise the span is split into _XTagsCount parts.
				if(Data.DataXMode == SeriesCollection.TIME_AS_X)
				{
					if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_EVERY_PERIOD)
					{
						scr_inc = scl;
						sc = cviewoptions._TimeTagsEverySecs;	
					}
					else
					{
						scr_inc/=cviewoptions._XTagsCount;
						sc/=(cviewoptions._XTagsCount);						
					}
				}
				else if(cviewoptions.XTagsMode != ChartViewOptions.TAGS_MODE_REAL_POINTS)
				{
					sc/=cviewoptions._XTagsCount;
					scr_inc/=(cviewoptions._XTagsCount);	
				}

					
				string xden = "time";
				

				if(cviewoptions.OneScaleForAll || index == Selected)
				{
					if(MouseX>min.scrP.X && MouseX<max.scrP.X)
					{
						_UtsToPtX = (double)(max.dataP.x - min.dataP.x)/(double)(max.scrP.X - min.scrP.X);
						_SmDrawedPtX = min.scrP.X;
						_SmPtValX = min.dataP.x;
					}
				}
				
				// Ticks start at the first rounded time at or after the leftmost value, so labels
				// fall on whole periods.
				double start = FindRoundTime((double)min.dataP.x);
				
				System.Drawing.Brush c = new SolidBrush(cviewoptions.LaddersColor);
				
				double scrin = 0;
				double valin = 0;
				// y is the pixel x of that first tick. For example, 1000 at pixel 60 with the
				// first tick at 1200 and 0.1 pixels per second gives 60 + 20 + 1 = 81, and the
				// next tick 600 seconds later is at 141.
				int y = (int)(min.scrP.X+(start-(double)(min.dataP.x))*scr_inc)+1;

				if(Data.DataXMode == SeriesCollection.TIME_AS_X)
				{
					scrin = cviewoptions._TimeTagsEverySecs;
					valin = start;
				}
				else
				{
					scrin = (double)sc;
					valin = (double)(min.dataP.x);
				}

				if(cviewoptions.XTagsMode == ChartViewOptions.TAGS_MODE_GIVEN_NUMBER)
				{
					scrin = sc;
					valin = (double)(min.dataP.x);
				}
				
				string long_t = "";
				// Steps from the start value by scrin until the rightmost value is reached.
				for(double i = (double)valin; i<max.dataP.x; i+= scrin)
				{
					string test = "";					
					string test1 = "";
					if(Data.DataXMode == SeriesCollection.TIME_AS_X && !Data.Imprinted)
					{
						if(cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_TIME_AND_DATE) 
						{
							if(!cviewoptions.ShowLongTime)
							{
								test = _time.ToTimeString(i);
							}
							else
							{
								test = _time.ToLongTimeString(i);
							}
							
							test1 = _time.ToDateString(i);
						}                                        
						if(cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_TIME)
						{
							if(!cviewoptions.ShowLongTime)
							{
								test = _time.ToTimeString(i);
							}
							else
							{
								test = _time.ToLongTimeString(i);
							}
							
							test1 = "";
						}
						if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_SECONDS )
						{
							xden = "Seconds";
							// Relative modes label the elapsed time since the leftmost value,
							// converted to seconds, minutes, hours or days.
							double chk = System.Math.Round(i-(double)min.dataP.x, cviewoptions.NRoundToDecimals);
							test = chk.ToString();
							test1 = "";
						}
						if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_MINUTES ) 
						{
							xden = "Minutes";
							double chk = System.Math.Round((double)((i-(double)min.dataP.x)/(double)60), cviewoptions.NRoundToDecimals);
							test = chk.ToString();
							test1 = "";
						}
						if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_HOURS ) 
						{
							xden = "Hours";
							double chk = System.Math.Round((double)((i-(double)min.dataP.x)/(double)3600), cviewoptions.NRoundToDecimals);
							test = chk.ToString();
							test1 = "";
						}
						if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_DAYS ) 
						{
							xden = "Days";
							double chk = System.Math.Round((double)((i-(double)min.dataP.x)/(double)86400), cviewoptions.NRoundToDecimals);
							test = chk.ToString();
							test1 = "";
						}
						if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_VALUES ) 
						{
							double chk = System.Math.Round(i, cviewoptions.NRoundToDecimals);
							test = chk.ToString();
						}
                        if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_RELATIVE_ALL)
                        {
                            double chk = (double)((i - (double)min.dataP.x));
                            double dbl = System.Math.Round(chk, cviewoptions.NRoundToDecimals);
                            test = _time.GetTimeString(dbl);
                            xden = "Time (dd:hh:mm:ss)";
                        }
					}
					else
					{
						test = System.Math.Round((double)i, cviewoptions.NRoundToDecimals).ToString();
					}	
					
					SizeF s = g.MeasureString(test, cviewoptions.NLaddersFont);				
					
					if(Data.DataXMode == SeriesCollection.TIME_AS_X)
					{
						g.DrawLine(
							pen, 
							(int)((((i))-start)*scr_inc)+y,
							Bmp.Height-cviewoptions.YOffset-cviewoptions.TagWidth,
							(int)((((i))-start)*scr_inc)+y,
							Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth);

						g.DrawString(
							test, 
							cviewoptions.NLaddersFont,
							c,
							(float)(y+(int)(((i)-start)*scr_inc-(int)(s.Width/2))),
							(float)(Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth*2));

						SizeF ss = g.MeasureString(test1, cviewoptions.NLaddersFont);
					
						// The date line is written only when it differs from the previous one, so
						// it appears where the date changes.
						if(!test1.Equals(long_t))
						{
							g.DrawString(
								test1,
								cviewoptions.NLaddersFont,
								c,
								(float)(y+(int)(((i)-start)*scr_inc-(int)(ss.Width/2))),
								Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth*2+ss.Height);

							long_t = (string)test1.Clone();
						}
					}
					else
					{
						g.DrawLine(
							pen, 
							(int)((((i))-(double)(min.dataP.x))*scl)+min.scrP.X,
							Bmp.Height-cviewoptions.YOffset-cviewoptions.TagWidth,
							(int)((((i))-(double)(min.dataP.x))*scl)+min.scrP.X,
							Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth);

						g.DrawString(
							test, 
							cviewoptions.NLaddersFont,
							c,
							(float)(min.scrP.X+(int)(((i)-(double)(min.dataP.x))*scl-(int)(s.Width/2))),
							(float)(Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth*2));
	
					}

					// The vertical grid uses scl from the leftmost point, not the period tick
					// origin.
					if(cviewoptions.ShowVerticalGrid)
					{
						Pen gridp = new Pen(new SolidBrush(cviewoptions.GridColor), (float)cviewoptions.GridWidth);
						g.DrawLine(
							gridp,
							(int)((((i))-(double)(min.dataP.x))*scl)+min.scrP.X,
							(int)(cviewoptions.YOffset+cviewoptions.TagWidth),
							(int)((((i))-(double)(min.dataP.x))*scl)+min.scrP.X,
							(int)(Bmp.Height-cviewoptions.YOffset-cviewoptions.TagWidth)
							);
					}
				}
									
				string name = "";
				SizeF namesize;
				// Time charts name the axis by its unit word. Otherwise the axis is named after
				// the x series or ChartXUnits, at the bottom-right.
				if(Data.DataXMode == SeriesCollection.TIME_AS_X && !Data.Imprinted && cviewoptions.ViewMode != ChartViewOptions.VIEW_MODE_VALUES )
				{
					name =  "[ " + xden + " ]"; 
					namesize = g.MeasureString(name, cviewoptions.NLaddersFont);			
				}
				else if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_VALUES )
				{
					name = cviewoptions.ChartXUnits;
					namesize = g.MeasureString(name, cviewoptions.NLaddersFont);			
				}
				else
				{
					if(!Data.Imprinted)
					{
						name = ((SeriesViewOptions)sviewoptions[Data.DataXMode]).Name + " [ " + ((SeriesViewOptions)sviewoptions[Data.DataXMode]).Units + " ] ";
					}
					else
					{
						name = cviewoptions.ChartXUnits;
					}

					namesize = g.MeasureString(name, cviewoptions.NLaddersFont);
				}
				g.DrawString(name, cviewoptions.NLaddersFont, brush, 
					Bmp.Width-(int)(cviewoptions.XOffset/2) - namesize.Width, Bmp.Height-namesize.Height-cviewoptions.TagWidth);
			}
			catch(Exception){}
		}

		private void DrawXLadderRealValuesMode(Graphics g, System.Collections.ArrayList XData, System.Collections.ArrayList Scr, int index)
		{
			try
			{
				System.Drawing.Brush brush;
				if(!cviewoptions.OneScaleForAll)
				{
					brush = new SolidBrush(((SeriesViewOptions)sviewoptions[index]).ViewColor);
				}
				else
				{
					brush = new SolidBrush(cviewoptions.LaddersColor);
				}

				System.Drawing.Pen pen = new Pen(brush, (float)cviewoptions.TagWidth);
				
				string xden = "time";
				System.Drawing.Brush c = new SolidBrush(cviewoptions.LaddersColor);

				string long_t = "";

				int count= 0;

				int start = 0;
				// start ends as the last drawn point whose x is exactly 0.
				for(int i = 0; i<XData.Count; i++)
				{
					if(((DataPoint)XData[i]).x == 0)
					{
						start = i;
					}
				}


				// The tag phase is start modulo _XTagsCount. For example, a count of 5 with start
				// 12 tags points 2, 7, 12 and so on, so the zero point is always labelled.
				int totals = start/cviewoptions._XTagsCount;
				totals = start - totals*cviewoptions._XTagsCount;
				// The counter starts full, so the first point examined is tagged at once.
				count = cviewoptions._XTagsCount;
				for(int i = totals; i<XData.Count; i++)
				{
					count++;

					if(count >= cviewoptions._XTagsCount)
					{
						count = 0;
						string test = "";
						string test1 = "";
						double xval = ((DataPoint)XData[i]).x;
						int svl = ((System.Drawing.Point)Scr[i]).X;

						if(Data.DataXMode == SeriesCollection.TIME_AS_X && !Data.Imprinted)
						{							
							if(cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_TIME_AND_DATE) 
							{
								if(cviewoptions.ShowLongTime)
								{
									test = _time.ToLongTimeString(xval);
								}
								else
								{
									test = _time.ToTimeString(xval);
								}
								
								test1 = _time.ToDateString(xval);
							}                                        
							if(cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_TIME)
							{
								if(cviewoptions.ShowLongTime)
								{
									test = _time.ToLongTimeString(xval);
								}
								else
								{
									test = _time.ToTimeString(xval);
								}
								test1 = "";
							}
							if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_SECONDS )
							{
								xden = "Seconds";
								// Relative labels measure from the first drawn point.
								double chk = (xval-((DataPoint)XData[0]).x);
								test = chk.ToString();
								test1 = "";
							}
							if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_MINUTES ) 
							{
								xden = "Minutes";
								double chk = System.Math.Round((double)((xval-((DataPoint)XData[0]).x)/(double)60), cviewoptions.NRoundToDecimals);
								test = chk.ToString();
								test1 = "";
							}
							if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_HOURS ) 
							{
								xden = "Hours";
								double chk = System.Math.Round((double)((xval-((DataPoint)XData[0]).x)/(double)3600), cviewoptions.NRoundToDecimals);
								test = chk.ToString();
								test1 = "";
							}
							if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_DAYS ) 
							{
								xden = "Days";
								double chk = System.Math.Round((double)((xval-((DataPoint)XData[0]).x)/(double)86400), cviewoptions.NRoundToDecimals);
								test = chk.ToString();
								test1 = "";
							}
							if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_VALUES ) 
							{
								double chk = System.Math.Round(xval, cviewoptions.NRoundToDecimals);
								test = chk.ToString();
							}
                            if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_RELATIVE_ALL)
                            {
                                double chk = System.Math.Round(xval, cviewoptions.NRoundToDecimals);
                                test = _time.GetTimeString(chk-((DataPoint)XData[0]).x);
                            }
						}
						else
						{	
							test = System.Math.Round((double)(xval), cviewoptions.NRoundToDecimals).ToString();
							xden = cviewoptions.ChartXUnits;
						}
						
						SizeF s = g.MeasureString(test, cviewoptions.NLaddersFont);				

						// Ticks sit on the actual pixel of each tagged point.
						if(Data.DataXMode == SeriesCollection.TIME_AS_X && !Data.Imprinted)
						{
							g.DrawLine(
								pen, 
								svl,
								Bmp.Height-cviewoptions.YOffset-cviewoptions.TagWidth,
								svl,
								Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth);

							g.DrawString(
								test, 
								cviewoptions.NLaddersFont,
								c,
								(float)(svl-(int)(s.Width/2)),
								(float)(Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth*2));

							SizeF ss = g.MeasureString(test1, cviewoptions.NLaddersFont);
					
							if(!test1.Equals(long_t))
							{
								g.DrawString(
									test1,
									cviewoptions.NLaddersFont,
									c,
									(float)(svl-(int)(ss.Width/2)),
									Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth*2+ss.Height);

								long_t = (string)test1.Clone();
							}
						}
						else
						{
							g.DrawLine(
								pen, 
								svl,
								Bmp.Height-cviewoptions.YOffset-cviewoptions.TagWidth,
								svl,
								Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth);

							g.DrawString(
								test, 
								cviewoptions.NLaddersFont,
								c,
								(float)(svl-(int)(s.Width/2)),
								(float)(Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth*2));
						}

						if(cviewoptions.ShowVerticalGrid)
						{
							Pen gridp = new Pen(new SolidBrush(cviewoptions.GridColor), (float)cviewoptions.GridWidth);
							g.DrawLine(
								gridp,
								svl,
								(int)(cviewoptions.YOffset+cviewoptions.TagWidth),
								svl,
								(int)(Bmp.Height-cviewoptions.YOffset-cviewoptions.TagWidth)
								);
						}
					}
				}
									
				string name = "";
				SizeF namesize;
				if(Data.DataXMode == SeriesCollection.TIME_AS_X && !Data.Imprinted && cviewoptions.ViewMode != ChartViewOptions.VIEW_MODE_VALUES )
				{
					name =  "[ " + xden + " ]"; 
					namesize = g.MeasureString(name, cviewoptions.NLaddersFont);			
				}
				else if ( cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_VALUES )
				{
					name = cviewoptions.ChartXUnits;
					namesize = g.MeasureString(name, cviewoptions.NLaddersFont);			
				}
				else
				{
					if(!Data.Imprinted)
					{
						name = ((SeriesViewOptions)sviewoptions[Data.DataXMode]).Name + " [ " + ((SeriesViewOptions)sviewoptions[Data.DataXMode]).Units + " ] ";
					}
					else
					{
						name = cviewoptions.ChartXUnits;
					}
					namesize = g.MeasureString(name, cviewoptions.NLaddersFont);
				}
				g.DrawString(name, cviewoptions.NLaddersFont, brush, 
					Bmp.Width-(int)(cviewoptions.XOffset/2) - namesize.Width, Bmp.Height-namesize.Height-cviewoptions.TagWidth);
			}
			catch(Exception){}
		}

		private void DrawEventsLadder(Graphics g, DuPoint min, DuPoint max)
		{
			for(int i =0; i<Data.SeriesCount; i++)
			{
				SeriesViewOptions s = (SeriesViewOptions)sviewoptions[i];
				if(s.Show)
				{
					System.Drawing.Brush c = new SolidBrush(s.ViewColor);
					string name = i.ToString();
					SizeF ss = g.MeasureString(name, cviewoptions.NLaddersFont);
					// Each shown series fills the same rectangle along the bottom inset, so the
					// last shown series' colour is the one that remains.
					g.FillRectangle(c, cviewoptions.XOffset, FullBmp.Height-cviewoptions.YOffset, FullBmp.Width-cviewoptions.YOffset*2, ss.Height);
				}				
			}	
		}

		private void DrawXLadderNumberTagsMode(Graphics g, DuPoint min, DuPoint max, int index)
		{
			try
			{
				// Returns without drawing when the leftmost point's pixel row is outside the plot.
				if(min.scrP.Y < cviewoptions.YOffset || min.scrP.Y>Bmp.Height-cviewoptions.YOffset)
				{
					return;
				}
				
				System.Drawing.Brush brush;
				if(!cviewoptions.OneScaleForAll)
				{
					brush = new SolidBrush(((SeriesViewOptions)sviewoptions[index]).ViewColor);
				}
				else
				{
					brush = new SolidBrush(cviewoptions.LaddersColor);
				}
				System.Drawing.Pen pen = new Pen(brush, (float)cviewoptions.TagWidth);

				// Places _XTagsCount+1 evenly spaced ticks from the leftmost to the rightmost
				// point. The pixel step is truncated to a whole number, so 600 pixels over 7 tags
				// gives 85.
				double sc = (max.dataP.x - min.dataP.x)/(cviewoptions._XTagsCount);
				double scr_inc = (max.scrP.X - min.scrP.X)/(cviewoptions._XTagsCount);
				
				string xden = "time";

				if(Data.Imprinted)
				{
					xden = cviewoptions.ChartXUnits;
				}

				// Same view-finder calibration rule as CalcViewFinder.
				if(cviewoptions.OneScaleForAll || index == Selected)
				{
					if(MouseX>min.scrP.X && MouseX<max.scrP.X)
					{
						_UtsToPtX = (double)(max.dataP.x - min.dataP.x)/(double)(max.scrP.X - min.scrP.X);
						_SmDrawedPtX = min.scrP.X;
						_SmPtValX = min.dataP.x;
					}
				}

				System.Drawing.Brush c = new SolidBrush(cviewoptions.LaddersColor);
				string long_t = "";
				for(double i = 0; i<=cviewoptions._XTagsCount; i++)
				{
					string test = "";
					string test1 = "";
					// xval and svl interpolate the value and pixel linearly for tag i. For
					// example, 0 to 1000 over pixels 60 to 660 with 4 tags gives every 250 units,
					// 150 pixels apart.
					double xval = i*sc+min.dataP.x;
					int svl = (int)(i*scr_inc+min.scrP.X);

					if(Data.DataXMode == SeriesCollection.TIME_AS_X && !Data.Imprinted)
					{
						if(cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_TIME_AND_DATE) 
						{
							if(!cviewoptions.ShowLongTime)
							{
								test = _time.ToTimeString(xval);
							}
							else
							{
								test = _time.ToLongTimeString(xval);
							}
							
							test1 = _time.ToDateString(xval);
						}                                        
						if(cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_TIME)
						{
							if(!cviewoptions.ShowLongTime)
							{
								test = _time.ToTimeString(xval);
							}
							else
							{
								test = _time.ToLongTimeString(xval);
							}
							test1 = "";
						}
						if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_SECONDS )
						{
							xden = "Seconds";
							double chk = System.Math.Round(xval-min.dataP.x, cviewoptions.NRoundToDecimals);
							test = chk.ToString();
							test1 = "";
						}
						if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_MINUTES ) 
						{
							xden = "Minutes";
							double chk = System.Math.Round((double)((xval-min.dataP.x)/(double)60), cviewoptions.NRoundToDecimals);
							test = chk.ToString();
							test1 = "";
						}
						if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_HOURS ) 
						{
							xden = "Hours";
							double chk = System.Math.Round((double)((xval-min.dataP.x)/(double)3600), cviewoptions.NRoundToDecimals);
							test = chk.ToString();
							test1 = "";
						}
						if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_DAYS ) 
						{
							xden = "Days";
							double chk = System.Math.Round((double)((xval-min.dataP.x)/(double)86400), cviewoptions.NRoundToDecimals);
							test = chk.ToString();
							test1 = "";
						}
						if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_VALUES ) 
						{
							double chk = System.Math.Round(xval, cviewoptions.NRoundToDecimals);
							test = chk.ToString();
						}
                        if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_RELATIVE_ALL)
                        {
                            Time tme = new Time();

                            double chk = xval - min.dataP.x;

                            test = tme.GetTimeString(chk);
                        }
					}
					else
					{
						test = System.Math.Round((double)(xval), cviewoptions.NRoundToDecimals).ToString();
						xden = cviewoptions.ChartXUnits;
					}
						
					SizeF s = g.MeasureString(test, cviewoptions.NLaddersFont);				
					if(Data.DataXMode == SeriesCollection.TIME_AS_X)
					{
						g.DrawLine(
							pen, 
							svl,
							Bmp.Height-cviewoptions.YOffset-cviewoptions.TagWidth,
							svl,
							Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth);

						g.DrawString(
							test, 
							cviewoptions.NLaddersFont,
							c,
							(float)(svl-(int)(s.Width/2)),
							(float)(Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth*2));

						SizeF ss = g.MeasureString(test1, cviewoptions.NLaddersFont);
					
						// The date line repeats only when it changes.
						if(!test1.Equals(long_t))
						{
							g.DrawString(
								test1,
								cviewoptions.NLaddersFont,
								c,
								(float)(svl-(int)(ss.Width/2)),
								Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth*2+ss.Height);

							long_t = (string)test1.Clone();
						}
					}
					else
					{
						g.DrawLine(
							pen, 
							svl,
							Bmp.Height-cviewoptions.YOffset-cviewoptions.TagWidth,
							svl,
							Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth);

						g.DrawString(
							test, 
							cviewoptions.NLaddersFont,
							c,
							(float)(svl-(int)(s.Width/2)),
							(float)(Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth*2));
					}

					if(cviewoptions.ShowVerticalGrid)
					{
						Pen gridp = new Pen(new SolidBrush(cviewoptions.GridColor), (float)cviewoptions.GridWidth);
						g.DrawLine(
							gridp,
							svl,
							(int)(cviewoptions.YOffset+cviewoptions.TagWidth),
							svl,
							(int)(Bmp.Height-cviewoptions.YOffset-cviewoptions.TagWidth)
							);
					}
				}
									
				string name = "";
				SizeF namesize;
				if(Data.DataXMode == SeriesCollection.TIME_AS_X && !Data.Imprinted && cviewoptions.ViewMode != ChartViewOptions.VIEW_MODE_VALUES)
				{
					name =  "[ " + xden + " ]"; 
					namesize = g.MeasureString(name, cviewoptions.NLaddersFont);			
				}
				else if(cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_VALUES )
				{
					name = cviewoptions.ChartXUnits;
					namesize = g.MeasureString(name, cviewoptions.NLaddersFont);			
				}
				else
				{					
					if(!Data.Imprinted)
					{
						name = ((SeriesViewOptions)sviewoptions[Data.DataXMode]).Name + " [ " + ((SeriesViewOptions)sviewoptions[Data.DataXMode]).Units + " ]";
					}
					else
					{
						name = cviewoptions.ChartXUnits;
					}

					namesize = g.MeasureString(name, cviewoptions.NLaddersFont);
				}

				g.DrawString(name, cviewoptions.NLaddersFont, brush, 
					Bmp.Width-(int)(cviewoptions.XOffset/2) - namesize.Width, Bmp.Height-namesize.Height-cviewoptions.TagWidth);
			}
			catch(Exception){}
		}
		
		public void MoveSeries(int index, int increment)
		{
			// In one-scale mode all shared series move together. Otherwise only this series moves.
			// A positive increment moves it down, since the offset is added to pixel y.
			if(cviewoptions.OneScaleForAll && !((SeriesViewOptions)sviewoptions[index]).AlwaysSoleScaled)
			{
				for(int i =0; i<sviewoptions.Count; i++)
				{
					if(!((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled)
					{
						((SeriesViewOptions)sviewoptions[i])._YOffset+=increment;
					}
				}
			}
			else
			{
				((SeriesViewOptions)sviewoptions[index])._YOffset+=increment;
			}			
		}
		
		private double FindRoundTime(double time)
		{
			//Most Popular times 1(s)      5(s)     10(s)  20(s)  30(s)   60(s)  120(s or 2 minues) 
			//                 180(s)      300(s)   600(s) 900(s) 1200(s) 1800(s) 3600(s or 1 hour)
			//                 5400(s)
		
			int [] RetMin=null;
			int [] RetSec=null;

			double count=0;
			// The tick period selects which clock minutes or seconds count as round. For example,
			// 600 seconds allows minutes 0, 5, 10 and so on, and periods of 5 seconds or less
			// allow every second.
			if(cviewoptions._TimeTagsEverySecs > 3600*5)
			{ 
				RetMin = new int[]{0};
			}
			else if(cviewoptions._TimeTagsEverySecs <= 3600*5 && cviewoptions._TimeTagsEverySecs>3600)
			{
				RetMin = new int[]{0,30};
			}
			else if(cviewoptions._TimeTagsEverySecs <= 3600 && cviewoptions._TimeTagsEverySecs > 1800)
			{
				RetMin = new int[]{0, 15, 30, 45};
			}
			else if(cviewoptions._TimeTagsEverySecs <= 1800 && cviewoptions._TimeTagsEverySecs > 300)
			{
				RetMin = new int[]{0,5,10,15,20,25,30,35,40,45,50,55};
			}
			else if(cviewoptions._TimeTagsEverySecs <= 300 && cviewoptions._TimeTagsEverySecs > 60)
			{
				RetMin = new int[60];
				for(int i = 0; i<RetMin.Length; i++)
				{
					RetMin[i] = i;
				}
			}
			else if(cviewoptions._TimeTagsEverySecs <= 60 && cviewoptions._TimeTagsEverySecs > 30)
			{
				RetSec = new int[]{0,15,30,45};
			}
			else if(cviewoptions._TimeTagsEverySecs <= 30 && cviewoptions._TimeTagsEverySecs > (5))
			{
				RetSec = new int[]{0,5,10,15,20,25,30,35,40,45,50,55};
			}
			else if(cviewoptions._TimeTagsEverySecs <= 5 && cviewoptions._TimeTagsEverySecs > 0)
			{
				RetSec = new int[60];
				for(int i =0; i<RetSec.Length; i++)
				{
					RetSec[i] = i;
				}
			}
			else
			{
				// A zero or negative period leaves the time unchanged.
				return time;
			}
		
			// Moves forward one second at a time until the clock time matches an allowed mark. For
			// example, 10:02:30 with a 600-second period reaches 10:05:00 after 150 steps. The
			// search ends at series 0's last point.
			while(time<Data.Series(0).DataPoint(Data.Series(0).PointsCount-1).x)
			{
				DateTime dt = this._time.ToDateTime(time+count);
				if(RetMin!=null)
				{
					// Minute marks require second zero, so a tick lands exactly on the minute.
					if(dt.Second!=0)
					{
						count+=1; 
						continue;
					}
					for(int i = 0 ; i<RetMin.Length; i++)
					{
						if(dt.Minute == RetMin[i])
						{
							return time+count;
						}                        
					}                    
				}
				else if(RetSec!=null)
				{
					for(int i = 0 ; i<RetSec.Length; i++)
					{
						if(dt.Second == RetSec[i])
						{
							return time+count;
						}
					}
				}
				else
				{
					return time; //If no right tag set.
				}
				count+=1;
			}
			return time;
		}

		private void DrawLadders(Graphics g, System.Collections.ArrayList InScrPts, System.Collections.ArrayList Drawed, int StartSecs)
		{
			try
			{
				// Draws the box, title and both ladders from a list of data points and a list of
				// their screen points.
				if(Drawed.Count ==0 && InScrPts.Count==0)
				{
					return;
				}
				Time ti = new Time();
				System.Drawing.Brush brush = new SolidBrush(((SeriesViewOptions)sviewoptions[Selected]).ViewColor);
				System.Drawing.Pen pen = new Pen(brush, (float)cviewoptions.LaddersLineWidth);

				System.Drawing.Brush b = new SolidBrush(cviewoptions.LaddersColor);
				System.Drawing.Pen c = new Pen(b, (float)cviewoptions.LaddersLineWidth);


				if(cviewoptions.OneScaleForAll)
				{
					g.DrawRectangle(c,cviewoptions.XOffset,cviewoptions.YOffset,Bmp.Width-cviewoptions.XOffset*2,Bmp.Height-cviewoptions.YOffset*2);
				}
				else
				{
					g.DrawRectangle(pen,cviewoptions.XOffset,cviewoptions.YOffset,Bmp.Width-cviewoptions.XOffset*2,Bmp.Height-cviewoptions.YOffset*2);
				}
				
				
				SizeF ss = g.MeasureString(Data.Name, cviewoptions.NTitleFont);
				
				g.DrawString(
					Data.Name, 
					cviewoptions.NTitleFont,
					b,
					(this.Bmp.Width) / 2 - ss.Width/2,
					cviewoptions.TagWidth);
			
				// The data range comes from the sorted data points and the pixel range from the
				// screen points.
				DataSeries ds = new DataSeries((DataPoint[])InScrPts.ToArray(typeof(DataPoint)));
				ds.SortByX();
				double minx = ds.DataPoint(0).x;
				double maxx = ds.DataPoint(ds.PointsCount-1).x;

				double[] ts = new double[Drawed.Count];
				for(int i = 0; i<Drawed.Count; i++)
				{
					ts[i] = ((System.Drawing.Point)Drawed[i]).X;
				}

				DataSeries ds01 = new DataSeries(ts);
				ds01.SortByX();

				int minxs = (int)ds01.SmallestValue();
				int maxxs = (int)ds01.BiggestValue();
				double xinc = (maxx-minx)/cviewoptions._XTagsCount;
				double xincs = (maxxs-minxs)/cviewoptions._XTagsCount;


				// Calibrates the X view finder from these ranges when the mouse lies within them.
				if(MouseX>minxs && MouseX<maxxs)
				{
					_UtsToPtX = (double)(ds.DataPoint(ds.PointsCount-1).x - ds.DataPoint(0).x)/(double)(maxxs - minxs);
					_SmDrawedPtX = minxs;
					_SmPtValX = ds.DataPoint(0).x;
				}
				
				////Determine X Axis
				string xden = "Time";

				//Draw X Axis
				for(int i = 0; i<cviewoptions._XTagsCount; i++)
				{
					string t1 = "";
					string t2 = "";
					if(Data.DataXMode == SeriesCollection.TIME_AS_X )
					{					
						if(cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_TIME_AND_DATE) 
						{                                        
							// The time is truncated to whole seconds before formatting.
							int day = (int)(minx+i*xinc);
							t1 = _time.ToTimeString(day);
							t2 = _time.ToDateString(day);
						}
						if(cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_TIME) 
						{                                        
							int day = (int)(minx+i*xinc);
							t1 = _time.ToTimeString(day);
							t2 = "";
						}
						if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_SECONDS) 
						{                                        
							xden = "Seconds";
							double ch = System.Math.Round(i*xinc, cviewoptions.NRoundToDecimals);
							t1 = ch.ToString();
							t2 = "";
						}
						if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_MINUTES) 
						{
							xden = "Minutes";
							double ch = System.Math.Round((double)((i*xinc)/60), cviewoptions.NRoundToDecimals);
							t1 = ch.ToString();
							t2 = "";
						}
						if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_HOURS) 
						{
							xden = "Hours";
							double ch = System.Math.Round((double)((i*xinc)/3600), cviewoptions.NRoundToDecimals);
							t1 = ch.ToString();
							t2 = "";
						}
						if (cviewoptions.ViewMode == ChartViewOptions.VIEW_MODE_DAYS) 
						{
							xden = "Days";
							double ch = System.Math.Round((double)((i*xinc)/86400), cviewoptions.NRoundToDecimals);
							t1 = ch.ToString();
							t2 = "";
						}
					}
					else
					{
						t1 = System.Math.Round((minx+i*xinc), cviewoptions.NRoundToDecimals).ToString();
					}
				
					SizeF s = g.MeasureString(t1, cviewoptions.NLaddersFont);				
					
					g.DrawLine(
						c, 
						minxs+i*(int)xincs,
						Bmp.Height-cviewoptions.YOffset-cviewoptions.TagWidth,
						minxs+i*(int)xincs,
						Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth);

					g.DrawString(
						t1, 
						cviewoptions.NLaddersFont,
						b,
						minxs+i*(int)xincs-(int)(s.Width/2),
						Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth*2);
					if(Data.DataXMode == SeriesCollection.TIME_AS_X)
					{
						SizeF s1 = g.MeasureString(t2, cviewoptions.NLaddersFont);
						
						g.DrawString(
							t2,
							cviewoptions.NLaddersFont,
							b,
							minxs+i*(int)xincs-(int)(s1.Width/2),
							Bmp.Height-cviewoptions.YOffset+cviewoptions.TagWidth*2+s1.Height);
					}
				}
				
				//Y INFO
				int maxid = ds.Biggest();
				// Indices of the largest and smallest y values among the data points.
				int minid = ds.Smallest();
			
				double[] sy = new double[Drawed.Count];
				for(int i= 0; i<sy.Length; i++)
				{
					sy[i] = ((System.Drawing.Point)Drawed[i]).Y;
				}

				DataSeries ds01a = new DataSeries(sy);
				
				double miny = ds.DataPoint(minid).y;
				double maxy = ds.DataPoint(maxid).y;

				double yinc = (maxy-miny)/cviewoptions._YTagsCount;
				
				int miny1 = (int)ds01a.SmallestValue();
				int maxy1 = (int)ds01a.BiggestValue();
				int yinc1 = (maxy1-miny1)/cviewoptions._XTagsCount;
				
				// Calibrates the Y view finder from the smallest value at the lowest pixel.
				if(MouseY>miny1 && MouseY<maxy1)
				{
					_UtsToPtY = (double)(maxy - miny)/(double)(maxy1 - miny1);
					_SmDrawedPtY = maxy1;
					_SmPtValY = miny;
				}
			
				//Draw Y Axis 
				for(int i =0; i<=cviewoptions._YTagsCount; i++)
				{
					double ysc = miny + i*yinc;
					ysc = System.Math.Round(ysc, cviewoptions.NRoundToDecimals);
					int scr = maxy1 - i*yinc1;
					
					if(scr > this.Bmp.Height-cviewoptions.YOffset )
					{
						break;
					}

					string units = ysc.ToString();
						
					SizeF s = g.MeasureString(units, cviewoptions.NLaddersFont);

					g.DrawString(
						units, 
						cviewoptions.NLaddersFont,
						b,
						cviewoptions.XOffset+cviewoptions.TagWidth,
						maxy1 - i*yinc1 - (int)(s.Height/2));
						
					if(!cviewoptions.OneScaleForAll)
					{
						g.DrawLine(
							pen, 
							cviewoptions.XOffset-cviewoptions.TagWidth, maxy1 - i*yinc1,
							cviewoptions.XOffset+cviewoptions.TagWidth, maxy1 - i*yinc1);
					}
					else
					{
						g.DrawLine(
							c, 
							cviewoptions.XOffset-cviewoptions.TagWidth, maxy1 - i*yinc1,
							cviewoptions.XOffset+cviewoptions.TagWidth, maxy1 - i*yinc1);				
					}
				}

				////Determine Y Axis
				string units1 = "";
				// The units title names the selected series in per-series mode, or lists the units
				// of the shared series.
				if(!cviewoptions.OneScaleForAll)
				{
					units1 = Data.Series(Selected).Name + " [ " + ((SeriesViewOptions)sviewoptions[Selected]).Units + " ]";
					SizeF ss0 = g.MeasureString(units1, cviewoptions.NLaddersFont);
					g.DrawString(
						units1, 
						cviewoptions.NLaddersFont,
						brush,
						cviewoptions.XOffset/2,
						cviewoptions.YOffset/2);
				}
				else
				{
					System.Collections.ArrayList names = new System.Collections.ArrayList();
					for(int i = 0; i<Data.SeriesCount; i++)
					{
						if(((SeriesViewOptions)sviewoptions[i]).Show && !((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled)
						{
							if(names.Count==0)
							{
								names.Add(((SeriesViewOptions)sviewoptions[i]).Units);
								units1 = units1 + "[ " + ((SeriesViewOptions)sviewoptions[i]).Units + " ] ";							
							}
							
							for(int j = 0; j<names.Count; j++)
							{
								if(!((string)(names[j])).Equals(((SeriesViewOptions)sviewoptions[i]).Units))
								{
									names.Add(((SeriesViewOptions)sviewoptions[i]).Units);
									units1 = units1 + "[ " + ((SeriesViewOptions)sviewoptions[i]).Units + " ] ";
								}
							}
						}
					}

					SizeF ss0 = g.MeasureString(units1, cviewoptions.NLaddersFont);
					
					g.DrawString(
						units1, 
						cviewoptions.NLaddersFont,
						b,
						cviewoptions.XOffset+cviewoptions.TagWidth,
						miny1 - (int)(ss0.Height*1.8));
				}

				string xden1 = "";

				if(Data.DataXMode == SeriesCollection.TIME_AS_X)
				{
					xden1 = "[ " + xden + " ]";
					ss = g.MeasureString(xden1, cviewoptions.NLaddersFont);			
				}
				else
				{
					xden1 = ((SeriesViewOptions)sviewoptions[Data.DataXMode]).Name + "[ " + ((SeriesViewOptions)sviewoptions[Data.DataXMode]).Units + " ]";
					ss = g.MeasureString(xden1, cviewoptions.NLaddersFont);
				}

				g.DrawString(
					xden1, 
					cviewoptions.NLaddersFont,
					b,
					Bmp.Width-(int)(cviewoptions.XOffset/2) - ss.Width, Bmp.Height-ss.Height-cviewoptions.TagWidth*2);
			}
			catch(Exception){}
		}

		private double OneScaleConst()
		{
			double max = 0;
			double min = 0;
			double sc1;
			double sc0;
			// The first qualifying series seeds both bounds, and later series widen them. The
			// result is the midrange, for example 15 for series spanning 0 to 10 and 5 to 30. It
			// is 0 when no series qualifies.
			bool first = true;

			for(int i = 0; i<Data.SeriesCount; i++)
			{
				if(((SeriesViewOptions)sviewoptions[i]).Show && !((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled && ((SeriesViewOptions)sviewoptions[i])._XStdevOfSeries==-1 && ((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries == -1)
				{ 
					if(first)
					{
						max = Data.Series(i).SmallestValue();
						min = Data.Series(i).BiggestValue();
						first = false;
					}

					sc0 = Data.Series(i).BiggestValue();
					sc1 = Data.Series(i).SmallestValue();
					if(sc0 > max)
					{
						max = sc0;
					}
					if(sc1 < min)
					{
						min = sc1;
					}
				}
			}

			return (max+min)/2;
		}

		private double OneYMult(double ScaleConst)
		{
			double max = 0;
			double min = 0;
			double top = 0;
			double sc4;
			double devMargin=0;
			bool first = true;

			for(int i = 0; i<Data.SeriesCount; i++)
			{				
				// Only shown, shared, non-deviation series count toward the shared scale.
				if(((SeriesViewOptions)sviewoptions[i]).Show && !((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled && ((SeriesViewOptions)sviewoptions[i])._XStdevOfSeries==-1 && ((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries == -1)
				{
					// A Y deviation adds its largest value above the series maximum, so the bars
					// fit.
					int ydevindex = FindYStddev(i);
					devMargin = 0;
					if(ydevindex!=-1)
					{
						devMargin+= Data.Series(ydevindex).BiggestValue();
					}
					
					if(first)
					{
						min = Data.Series(i).SmallestValue();
						max = Data.Series(i).BiggestValue();
						first = false;
					}

					// Despite the names, min ends as the overall top, including margins, and max
					// as the overall bottom.
					top = Data.Series(i).BiggestValue()+devMargin;
					if(top>min)
					{
						min = top;
					}

					sc4 = Data.Series(i).SmallestValue();
					if(sc4 < max)
					{
						max = sc4;
					}
				}
			}
			// Pixels per unit come from the chart height minus half the top inset over that span.
			// For example, 416 - 20 over 30 gives 13.2. A zero span counts as 1, which avoids
			// division by zero.
			double faz = min-max;
			if(faz==0) faz=1;
			return (double)(this.ChartBounds.Height- cviewoptions.YOffset*0.5f) /faz;
		}

		private System.Drawing.Point GetInBoundReplacement(System.Drawing.Point pIn, System.Drawing.Point pOut)
		{
			// Steps from the off-screen point toward the on-screen one, one pixel at a time along
			// the longer axis, deriving the other coordinate from the slope, until the point is
			// inside the plot.
			double X = pIn.X-pOut.X;
			double Y = pIn.Y-pOut.Y;
			
			System.Drawing.Point recall = new System.Drawing.Point(pOut.X, pOut.Y);

			int count = 0;
			while(!IsPointInBounds(recall))
			{
				count++;
				if(System.Math.Abs(X)>System.Math.Abs(Y))
				{
					
					// A purely horizontal or vertical direction moves along one coordinate only,
					// avoiding a zero slope.
					if(Y==0)
					{
						if(X>0)
						{
							recall.X = pOut.X + count;
						}
						else
						{
							recall.X = pOut.X - count;
						}
					}
					else										
					{	
						double k = X/Y;
						if(X>0)
						{
							recall.X = pOut.X + count;
							recall.Y = pOut.Y + (int)(count/k);
						}
						
						else
						{
							recall.X = pOut.X - count;
							recall.Y = pOut.Y - (int)(count/k);
						}
					}
				}
				else
				{
					if(X==0)
					{
						if(Y>0)
						{
							recall.Y = pOut.Y + count;
						}
						else
						{
							recall.Y = pOut.Y - count;
						}
					}
					else
					{
						double k = Y/X;
						if(Y>0)
						{
							recall.Y = pOut.Y + count;
							recall.X = pOut.X + (int)(count/k);
						}
						else
						{
							recall.Y = pOut.Y - count;
							recall.X = pOut.X - (int)(count/k);
						}
					}
				}
			}			
			return recall;
		}

		public DataChart Clone()
		{
			// The new chart is built from cloned data, so it gets fresh random colours and bitmaps
			// of the current size. The options are then replaced with clones of this chart's.
			DataChart dc = new DataChart(Data.Clone(), FullBmp.Width, FullBmp.Height);

			dc.sviewoptions.Clear();

			foreach(SeriesViewOptions svop in this.sviewoptions)
			{
				dc.sviewoptions.Add(svop.Clone());
			}

			dc.cviewoptions = this.cviewoptions.Clone();
			for(int i = 0; i<this.Events.Count; i++)
			{
				dc.Events.Add(((ExpEvent)Events[i]).Clone());
			}
			// The event data, selection and zoom are copied, so the clone draws the same way.
			dc.EventsData = EventsData.Clone();
			dc.Selected = Selected;
			dc.ChartXScale = ChartXScale;

			return dc;
		}

		public void Normalize()
		{
			// Every series returns to a scale of 0.8 and no offset, and the zoom returns to 1.
			foreach(SeriesViewOptions svo in sviewoptions)
			{
				svo._YScale = 0.8; //Normalize
				svo._YOffset = 0;
			}
			this.ChartXScale = 1.0;
		}

		public void SetOneScale(bool OneScale)
		{
			// Turning one scale on shows one shared ladder, resets each series' scale and offset,
			// and clears the sole-scaled flags. Turning it off only flips the flags.
			cviewoptions.DisplayAllLadders = !OneScale;
			cviewoptions.OneScaleForAll = OneScale;
			if(OneScale)
			{
				for(int i = 0; i<Data.SeriesCount; i++)
				{
					// SetYScale rebuilds the bitmap for each series it resets.
					SetYScale(i,1.0);
					((SeriesViewOptions)sviewoptions[i])._YOffset = 0;
					((SeriesViewOptions)sviewoptions[i]).AlwaysSoleScaled = false;
				}
			}
		}

		private double MinXValue()
		{
			// Returns the smallest last x among all series.
			double min = Data.Series(0).DataPoint(Data.Series(0).PointsCount-1).x;
			for(int i =0; i<sviewoptions.Count; i++)
			{
				if(Data.Series(i).DataPoint(Data.Series(i).PointsCount-1).x<min)
				{
					min = Data.Series(i).DataPoint(Data.Series(i).PointsCount-1).x;
				}
			}
			return min;
		}

		private bool IsPointInBounds(System.Drawing.Point p)
		{
			// The inequalities are strict, so points on the box edges count as out of bounds.
			if(p.X>cviewoptions.XOffset && p.X<Bmp.Width-cviewoptions.XOffset && p.Y>cviewoptions.YOffset && p.Y<Bmp.Height-cviewoptions.YOffset)
			{
				return true;
			}
			return false;
		}

		public Color RandomColor()
		{
			// Next's upper bound is exclusive, so each channel falls between 130 and 254, giving
			// light colours.
			int R = rnd.Next(130,255);
			int G = rnd.Next(130,255);
			int B = rnd.Next(130,255);

			return Color.FromArgb(R,G,B);
		}


		private double ScaleConst(int SeriesIndex)
		{
			// The midrange of the series in DataSc. For example, 10 to 50 gives 30.
			double max = DataSc.Series(SeriesIndex).BiggestValue();
			double min = DataSc.Series(SeriesIndex).SmallestValue();
			double ret = (max+min)/2;
			return ret;
		}
		
		private double YMult(int SeriesIndex)
		{
			double max;
			System.Collections.ArrayList x = new System.Collections.ArrayList();
			System.Collections.ArrayList x1 = new System.Collections.ArrayList();
			// Pixels per unit place the series maximum, plus its largest Y deviation, at half the
			// series height above the midrange.
			double ScaleConst = this.ScaleConst(SeriesIndex);
			int ydevindex = this.FindYStddev(SeriesIndex);
			double devMargin = 0;
			if(ydevindex!=-1)
			{
				devMargin+= Data.Series(ydevindex).BiggestValue();
			}
			max = DataSc.Series(SeriesIndex).BiggestValue()-ScaleConst+devMargin;
			
			// A flat series counts as a span of 1, which avoids division by zero.
			if(max==0)
			{
				max = 1.0;
			}

			// For example, a height of 402 over a span of 20 gives 402/2/20 = 10.05.
			return this.MaxHeight(SeriesIndex)/2.0f/max;
		}

		private int MaxHeight(int SeriesIndex)
		{
			// The usable height is scaled by the series' _YScale. For example, (600 - 40*2.35)*0.8
			// truncates to 404, minus 2 gives 402.
			return (int)((double)(WindowHeight-cviewoptions.YOffset*2.35)*((SeriesViewOptions)sviewoptions[SeriesIndex])._YScale)-2;
		}

		private int MaxWidth()
		{
			// The plot width times the zoom, minus 2. For example, 800 with an XOffset of 60 gives
			// 678.
			return (int)(((double)WindowWidth-(double)(cviewoptions.XOffset*2))*ChartXScale)-2;
		}

		private void ApproveLargestSelection()
		{
			// Selects the shown series whose last point is latest, or 0 when none is shown.
			double d1 = 0;
			int index = 0;
			for(int i=0; i<Data.SeriesCount; i++)
			{
				if(((SeriesViewOptions)sviewoptions[i]).Show && Data.Series(i).DataPoint(Data.Series(i).PointsCount-1).x>d1)
				{
					d1 = Data.Series(i).DataPoint(Data.Series(i).PointsCount-1).x;
					index = i;
				}
			}
			Selected = index;
		}

		private double GetSmallestX()
		{
			// Returns the earliest StartTime across all series. Event positions are measured from
			// it.
			double ret = Data.Series(0).StartTime;
			for(int i=0; i<Data.SeriesCount; i++)
			{
				if(Data.Series(i).StartTime < ret)
				{
					ret = Data.Series(i).StartTime;
				}
			}
			return ret;
		}

		private double XMult(int SeriesIndex)
		{
			double max;
			double min;
			System.Collections.ArrayList smallest = new System.Collections.ArrayList();
			System.Collections.ArrayList largest = new System.Collections.ArrayList();
		
			// Collects the first and last x of every shown plain series.
			for(int i = 0; i<Data.SeriesCount; i++)
			{
				if(((SeriesViewOptions)sviewoptions[i]).Show && ((SeriesViewOptions)sviewoptions[i])._XStdevOfSeries == -1 && ((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries == -1)
				{
					smallest.Add(DataSc.Series(i).DataPoint(0).x);
					largest.Add(DataSc.Series(i).DataPoint(DataSc.Series(i).PointsCount-1).x);
				}
			}
			
			DataSeries bigs = new DataSeries((double[])largest.ToArray(typeof(double)));
			DataSeries smalls = new DataSeries((double[])smallest.ToArray(typeof(double)));
			bigs.SortByY();
			smalls.SortByY();
    			
			// In time or imprinted mode the overall span sets the scale, and its bounds are stored
			// as the x origin the draw methods use.
			if(Data.DataXMode == SeriesCollection.TIME_AS_X || Data.Imprinted)
			{
				max = bigs.BiggestValue();
				min = smalls.SmallestValue();

				ImpMaxXVal = max;
				ImpMinXVal = min;
			}
			else
			{
				max = Data.Series(Data.DataXMode).BiggestValue();
				min = Data.Series(Data.DataXMode).SmallestValue();
			}
			// For example, 0 to 3000 over 678 pixels gives 0.226 pixels per unit. Equal bounds
			// fall back to half the width.
			if(max!=min)
			{
				return MaxWidth()/(max-min);
			}
			else
			{
				return MaxWidth()/2; //Some Random
			}
		}

		//Accessors
		public double MouseXValue
		{
			get
			{
				// Maps the mouse pixel through the X reference: (MouseX - reference pixel)*units
				// per pixel + reference value.
				_MouseXValue = (double)((MouseX-_SmDrawedPtX)*_UtsToPtX+_SmPtValX);
				return _MouseXValue;
			}
		}

		public double MouseYValue
		{
			get
			{
				// Pixel rows grow downward, so the offset is taken from the reference row. For
				// example, the bottom at 400 with value 0 and 1 unit per pixel maps a mouse at 250
				// to 150.
				return (double)((_SmDrawedPtY-MouseY)*_UtsToPtY+_SmPtValY);
			}
		}

		public int ChartHeight
		{
			// Height of ChartBounds as last set by CreateBitmap.
			get {return ChartBounds.Height;}
		}

		public int ChartWidth
		{
			get {return ChartBounds.Width;}
		}

		public int OnScrWidth
		{
			get
			{
				// Plot width between the insets. 50 is returned when Bmp or the options are not
				// yet set.
				try
				{
					return Bmp.Width-cviewoptions.XOffset*2;
				}
				catch(Exception){return 50;}
			}
		}

		public int OnScrHeight
		{
			get
			{
				// Plot height between the insets. 50 is returned when Bmp or the options are not
				// yet set.
				try
				{
					return Bmp.Height-cviewoptions.YOffset*2;
				}
				catch (Exception){return 50;}
			}
		}
		
		public int Selected
		{
			// Index into Data and sviewoptions. RemoveSeries and DelUnchecked reset it to 0 when
			// it falls off the end.
			get{ return _Selected; }			
			set{ _Selected = value; }
		}

		private int _Selected; 

		/// <summary>
		/// Plot rectangle set by CreateBitmap. Its height includes the largest series scale and its
		/// width includes ChartXScale.
		/// </summary>
		public Rectangle ChartBounds;
		/// <summary>
		/// Plot bitmap size. SetSize sets the full size, and Draw(x, y, w, h) narrows it to the
		/// plot width.
		/// </summary>
		int WindowWidth;
		int WindowHeight;
		/// <summary>
		/// X origin and end stored by XMult in time or imprinted mode. Every point's pixel x is
		/// measured from ImpMinXVal.
		/// </summary>
		double ImpMinXVal;
		double ImpMaxXVal;
	}
}
