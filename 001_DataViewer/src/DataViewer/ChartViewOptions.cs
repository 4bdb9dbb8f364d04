/*
 * Holds the display settings for one chart: mode and style constants, many public fields, and
 * plain property wrappers over private backing fields. The constructor derives the zoom copies
 * (the N* fields) from the base fonts and rounding, and AdjustRoundToDecimals later recomputes the
 * rounding copy from a value range. Clone builds a fresh instance and copies most settings across.
 * SaveToStream and ReadFromStream write and read a purely positional binary record, so the two
 * methods must list the same fields with the same types in the same order. Fonts travel as strings
 * through FontConverter, and colours are stored either as separate byte channels or as one packed
 * ARGB integer.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;

namespace DataViewer
{
	public class ChartViewOptions
	{
		
		/// <summary>
		/// These values index the ViewModes array below, so they must stay 0 to 7 and in the same
		/// order as its strings.
		/// </summary>
		public const int VIEW_MODE_TIME_AND_DATE = 0;
		public const int VIEW_MODE_TIME = 1;
		public const int VIEW_MODE_SECONDS = 2;	
		public const int VIEW_MODE_MINUTES = 3;	
		public const int VIEW_MODE_HOURS = 4;
		public const int VIEW_MODE_DAYS = 5;
		public const int VIEW_MODE_VALUES = 6;
		public const int VIEW_MODE_RELATIVE_ALL = 7;
	
		/// <summary>
		/// Values for BarChartXScaleMode. They are stored and reloaded as a plain Int32.
		/// </summary>
		public const int BAR_CHART_XSCALE_MODE_VALUES_X1 = 0;
		public const int BAR_CHART_XSCALE_MODE_VALUES_X1_X2 = 1;
		public const int BAR_CHART_XSCALE_MODE_DTX1X2 = 2;
		public const int BAR_CHART_XSCALE_MODE_DTX1 = 3;
		public const int BAR_CHART_XSCALE_MODE_TX1X2 = 4;
		public const int BAR_CHART_XSCALE_MODE_TX1 = 5;
		public const int BAR_CHART_XSCALE_MODE_DATE = 6;

		public const int MAX_LIST_WIDTH = 250;
		public const int STATISTICS_MAX_SERIES = 300;

		public string Remarks="";


		/// <summary>
		/// Defaults to date/time with X1 and X2. ChartOps.ConvToBarChart overwrites it with
		/// VALUES_X1 or DTX1.
		/// </summary>
		public int BarChartXScaleMode = BAR_CHART_XSCALE_MODE_DTX1X2;

		/// <summary>
		/// Style ids accepted by SetColorStyle. Any other number matches no case and leaves the
		/// colours untouched.
		/// </summary>
		public const int ST_NOCTURNAL = 1;
		public const int ST_COLD_FLOURESCENT = 2;
		public const int ST_SPRING_BLOOM = 3;
		public const int ST_SUNRISE=4;
		public const int ST_GREY_VOID=5;

		public bool RearrangeSeries=true;

		/// <summary>
		/// Position i holds the label for view mode i; ViewModeString reads it directly.
		/// </summary>
		public string[] ViewModes = new string[]{"Time And Date","Time Only","Relative - Seconds","Relative - Minutes",
												 "Relative - Hours","Relative - Days","Values","Relative-All"};

		/// <summary>
		/// Values for XTagsMode and YTagsMode, which both default to a given number of tags.
		/// </summary>
		public const int TAGS_MODE_EVERY_PERIOD = 0;
		public const int TAGS_MODE_GIVEN_NUMBER = 1;
		public const int TAGS_MODE_REAL_POINTS =2;
		public const int TAGS_MODE_AUTO = 3;

		public char _Caption = '.';
		private bool _DrawLines = true;
		public int _XTagsCount = 5;
		public int _YTagsCount = 5;
		public int _TimeTagsEverySecs = 3600;
		public string ChartXUnits = "X Units";

		public int XTagsMode=TAGS_MODE_GIVEN_NUMBER;
		public int YTagsMode=TAGS_MODE_GIVEN_NUMBER;

		public bool DrawCircles=true;

		/// <summary>
		/// The private fields below are either exposed through properties or copied and serialized
		/// directly by Clone, SaveToStream and ReadFromStream.
		/// </summary>
		private double _LineWidth = 1;
		private Color _BackColor = Color.Black;
		private Color _LaddersColor = Color.White;
		private Color _UnitsBackground = Color.DarkGray;
		public int _XAxis = -1;
		private double _LaddersLineWidth = 2;
		public int XOffset = 50;
		public int YOffset = 50;
		public int TagWidth = 2;
		public bool _ShowViewFinder = true;
		private Color _GridColor = Color.DarkGray;
		public Color StatsLinesColor = Color.DimGray;

		private Font _TitleFont= new Font("Tahoma",12,FontStyle.Bold);
		public Font _StatsNamesFont = new Font("Verdana",7,FontStyle.Regular);
		public int _CollBlockCount = 7;
		public Font RemarksFont = new Font("Calibri", 14, FontStyle.Regular);

		public bool _DisplayLegendOutside = true;

		public double _GridWidth = 1; //-> Grid Width

		private Font _LaddersFont=new Font("Arial",10,FontStyle.Bold);
		private string _Title = "Chart";
		private bool _OneScaleForAll = false;
		private bool _DisplayAllLadders = false;
		
		private bool _DisplayDateOnly = false;

		private Color _SelectionColor = Color.Tomato;
		private int _RoundToDecimals = 3;

		private bool _Highlight = true;
		private string _ChartUnits = "units";

		public bool IsMinMaxChart;
		public bool AutoArrangeSeries;
		public bool ShowEventsLadder;
		public bool DrawLineAtNil;
		public bool MakeTTest;
		public int TTestRSeries;
		public int Alpha_P_index;
		public double ViewLastSeconds;
		public bool _DisplayEvents;
		public bool _StatsShowNames;
		public bool ShowLongTime;
		public bool _DisplayStValues;
		public bool AutoTags;

		/// <summary>
		/// The N* fields are working copies used after zooming. The constructor seeds them from the
		/// base fonts and rounding, and AdjustRoundToDecimals rewrites NRoundToDecimals.
		/// </summary>
		public Font NTitleFont; //-> New Title font after Zoom
		public Font NLaddersFont; //-> New ladders font after Zoom
		public Font NUnitsFont; //-> New Units Value font after Zoom
		public int NRoundToDecimals; //--> New rounding

		public int _ViewMode = VIEW_MODE_TIME;

		public bool DrawEventsSimpleStyle = false; //-> DrawSimpleStyleEvents
		public bool DrawEventsComplexStyle = false; //-> DrawComplexStyleEvents
		public bool _ShowHorizontalGrid = true;
		
		public bool _ShowVerticalGrid = true;
		public bool ShowSeriesNumbering = false;

		/// <summary>
		/// Field initializers have already run here, so TitleFont, LaddersFont and RoundToDecimals
		/// hold their defaults. Cloning gives the N fonts their own Font objects, and the units
		/// font also starts as a copy of the ladders font.
		/// </summary>
		public ChartViewOptions()
		{
			NTitleFont = (Font)this.TitleFont.Clone();
			NLaddersFont = (Font)this.LaddersFont.Clone();
			this.NUnitsFont = (Font)this.LaddersFont.Clone();
			this.NRoundToDecimals = this.RoundToDecimals;
		}

		public bool ShowVerticalGrid
		{
			get  
			{  
				return this._ShowVerticalGrid;  
			}
			set 
			{  
				
				_ShowVerticalGrid = value;
			}
		}

		public int ViewMode
		{
			get  
			{  
				return this._ViewMode;  
			}
			set 
			{  
				_ViewMode = value;
			}
		}

		/// <summary>
		/// ViewMode is stored without a range check, so a value outside 0 to 7 makes this getter
		/// throw IndexOutOfRangeException.
		/// </summary>
		public string ViewModeString
		{
			get 
			{
				return this.ViewModes[this.ViewMode];
			}
		}

		public string ChartUnits
		{
			get  
			{  
				return this._ChartUnits;  
			}
			set 
			{  
				_ChartUnits = value;
			}
		}

		/// <summary>
		/// ConvToBarChart sets this to true. It is also cloned and serialized.
		/// </summary>
		public bool IsSinglePointChart = false;


		/// <summary>
		/// Sets NRoundToDecimals from the magnitude of min alone, so smaller numbers get more
		/// decimals. For example, with RoundToDecimals 3, min -0.5 becomes 0.5, falls in [0.1, 1)
		/// and gives 5; min 250 gives 2; min 0.05 gives 8.
		/// </summary>
		public void AdjustRoundToDecimals(double min, double max)
		{
			min = Math.Abs(min);
			max = Math.Abs(max);
			// A zero minimum cannot be placed in any band below, so it gets a fixed three extra
			// decimals (6 with the default of 3).
			if (min == 0)
			{
				this.NRoundToDecimals = this.RoundToDecimals+3;
				return;
			}
			// The bands are tested from large to small, so each condition effectively covers one
			// range. A nonzero min below 1e-13 matches none of them and keeps whatever
			// NRoundToDecimals held before.
			if (min>=100) this.NRoundToDecimals = this.RoundToDecimals-1; else
			if (min<100 && min>=10) this.NRoundToDecimals = this.RoundToDecimals; else
			if (min<10 && min >=1) this.NRoundToDecimals = 1+this.RoundToDecimals; else
			if (min>=0.1 && min<1) this.NRoundToDecimals = 2+this.RoundToDecimals; else
			if (min<1 && min>=0.01) this.NRoundToDecimals = 5+this.RoundToDecimals; else
			if (min<0.01 && min>=0.0001) this.NRoundToDecimals = 7+this.RoundToDecimals; else
			if (min<0.0001 && min>=0.0000001) this.NRoundToDecimals = 7+this.RoundToDecimals; else
			if (min<0.0000001 && min>=0.000000001) this.NRoundToDecimals = 9+this.RoundToDecimals; else
			if (min<0.000000001 && min>=0.00000000001) this.NRoundToDecimals = 11+this.RoundToDecimals; else
			if (min<0.00000000001 && min>=0.0000000000001) this.NRoundToDecimals = 13+this.RoundToDecimals;
			// Caps the result. For example, min 1e-12 with RoundToDecimals 3 gives 3 + 13 = 16,
			// which becomes 15.
			if (this.NRoundToDecimals > 15) this.NRoundToDecimals = 15;
	}

		public bool DisplayLegendOutside
		{
			get  
			{  
				return this._DisplayLegendOutside;  
			}
			set 
			{  
				
				_DisplayLegendOutside = value;
			}
		}

		public Color UnitsBackGround
		{
			get  
			{  
				return this._UnitsBackground;  
			}
			set 
			{  				
				_UnitsBackground = value;
			}
		}

		public  bool Highlight
		{
			get  
			{  
				return this._Highlight;  
			}
			set 
			{  
				
				_Highlight = value;
			}
		}

		public  int RoundToDecimals
		{
			get  
			{  
				return this._RoundToDecimals;  
			}
			set 
			{  
				
				_RoundToDecimals = value;
			}
		}

		public  Color SelectionColor
		{
			get  
			{  
				return this._SelectionColor;  
			}
			set 
			{  
				
				_SelectionColor = value;
			}
		}

		public bool DisplayDateOnly
		{
			get  
			{  
				return this._DisplayDateOnly;  
			}
			set 
			{  
				
				_DisplayDateOnly = value;
			}
		}

		/// <summary>
		/// Replaces only the base ladders font with Arial bold at the given size. NLaddersFont and
		/// NUnitsFont keep their earlier copies.
		/// </summary>
		public void SetLaddersFontSize(int newsize)
		{
			this._LaddersFont = new Font("Arial",newsize,FontStyle.Bold);
		}

		public bool ShowHorizontalGrid
		{
			get  
			{  
				return this._ShowHorizontalGrid;  
			}
			set 
			{  
				
				_ShowHorizontalGrid = value;
			}
		}

		public Color GridColor
		{
			get  
			{  
				return this._GridColor;  
			}
			set 
			{  
				
				_GridColor = value;
			}
		}

		public double GridWidth
		{
			get  
			{  
				return this._GridWidth;  
			}
			set 
			{  
				
				_GridWidth = value;
			}
		}

		/// <summary>
		/// Starts from a new instance, so any field not copied keeps its constructor default. This
		/// includes the N* zoom fields, which are seeded from the default fonts and rounding rather
		/// than from this object.
		/// </summary>
		public ChartViewOptions Clone()
		{
			ChartViewOptions result = new ChartViewOptions();
			// Colours are rebuilt from their ARGB components, so the copy holds the same channels
			// as an unnamed Color.
			result._BackColor = Color.FromArgb(this._BackColor.A,this._BackColor.R,this._BackColor.G,this._BackColor.B);
			result._DrawLines = this._DrawLines;
			result._LaddersColor = Color.FromArgb(this._LaddersColor.A,this._LaddersColor.R,this._LaddersColor.G,this._LaddersColor.B);
			// The ladders and title fonts are shared with this instance by reference, while the
			// stats-names and remarks fonts below are cloned.
			result._LaddersFont = this._LaddersFont;
			result._LaddersLineWidth = this._LaddersLineWidth;
			result._LineWidth = this._LineWidth;
			result._OneScaleForAll = this._OneScaleForAll;
			result._ShowViewFinder = this._ShowViewFinder;
			result._XTagsCount = this._XTagsCount;
			result._YTagsCount = this._YTagsCount;
			result._TimeTagsEverySecs = this._TimeTagsEverySecs;
			result._Title = this._Title;
			result._TitleFont = this._TitleFont;
			result._XAxis = this._XAxis;
			result._ChartUnits =  this._ChartUnits;
			result._DisplayAllLadders = this._DisplayAllLadders;
			result._DisplayDateOnly = this._DisplayDateOnly;
			result._Highlight = this._Highlight;
			result._RoundToDecimals = this._RoundToDecimals;
			result._SelectionColor = Color.FromArgb(this._SelectionColor.A,this._SelectionColor.R,this._SelectionColor.G,this._SelectionColor.B);
			result._DisplayEvents = this._DisplayEvents;
			result._StatsShowNames = this._StatsShowNames;
			result._StatsNamesFont = (Font)this._StatsNamesFont.Clone();

			result.XTagsMode = this.XTagsMode;
			result.YTagsMode = this.YTagsMode;
			result.ShowLongTime = this.ShowLongTime;
			result.ChartXUnits = this.ChartXUnits;

			result.ViewMode = this.ViewMode;
			result.DrawCircles = this.DrawCircles;

			result.BarChartXScaleMode = this.BarChartXScaleMode;

			result.MakeTTest = this.MakeTTest;
			result.TTestRSeries = this.TTestRSeries;
			result.Alpha_P_index = this.Alpha_P_index;
			result.IsSinglePointChart = this.IsSinglePointChart;
			result._DisplayLegendOutside = this._DisplayLegendOutside;
			result.ShowHorizontalGrid = this.ShowHorizontalGrid;
			result.ShowVerticalGrid = this.ShowVerticalGrid;
			result.GridWidth = this.GridWidth;
			result.GridColor = Color.FromArgb(this.GridColor.A,this.GridColor.R,this.GridColor.G,this.GridColor.B);
			result.UnitsBackGround = Color.FromArgb(this.UnitsBackGround.A,this.UnitsBackGround.R,this.UnitsBackGround.G,this.UnitsBackGround.B);
			result._DisplayStValues = this._DisplayStValues;
			result.Remarks = this.Remarks;
			result.RemarksFont = (Font)this.RemarksFont.Clone();
			result.IsMinMaxChart = this.IsMinMaxChart;
			result.AutoArrangeSeries = this.AutoArrangeSeries;
			result.UnitsBackGround = Color.FromArgb(this._UnitsBackground.A,this._UnitsBackground.R,this._UnitsBackground.G,this._UnitsBackground.B);
			result.RearrangeSeries = this.RearrangeSeries;
			result.XOffset = this.XOffset;
			result.YOffset = this.YOffset;
			result.TagWidth = this.TagWidth;
			result.StatsLinesColor = this.StatsLinesColor;
			result.ShowSeriesNumbering = this.ShowSeriesNumbering;
			result.ViewLastSeconds = this.ViewLastSeconds;
			result.DrawEventsSimpleStyle = this.DrawEventsSimpleStyle;
			result.DrawEventsComplexStyle = this.DrawEventsComplexStyle;
			result.DrawLineAtNil = this.DrawLineAtNil;
			return result;
		}

		/// <summary>
		/// Each Write appends one value with its native BinaryWriter encoding and no field names or
		/// version marker. Any change here needs the matching read at the same position in
		/// ReadFromStream. The catch only rethrows, so writer errors still reach the caller.
		/// </summary>
		public void SaveToStream(BinaryWriter bwriter)
		{
			try
			{

				bwriter.Write(this._LineWidth);
				// Back and ladders colours are written as R, G, B only, so their alpha is lost and
				// they come back opaque.
				bwriter.Write(this._BackColor.R);
				bwriter.Write(this._BackColor.G);
				bwriter.Write(this._BackColor.B);
				bwriter.Write(this._LaddersColor.R);
				bwriter.Write(this._LaddersColor.G);
				bwriter.Write(this._LaddersColor.B);

				bwriter.Write(this._XTagsCount);
				bwriter.Write(this._YTagsCount);
				bwriter.Write(this._TimeTagsEverySecs);
				bwriter.Write(this._XAxis);
				bwriter.Write(this._LaddersLineWidth);
				bwriter.Write(this.XOffset);
				bwriter.Write(this.YOffset);
				bwriter.Write(this.TagWidth);
				bwriter.Write(this._ShowViewFinder);
				
				// SaveFont writes each font as one length-prefixed string.
				SaveFont(this._LaddersFont,bwriter);
				SaveFont(this._TitleFont,bwriter);

				bwriter.Write(this._Title);
				bwriter.Write(this._OneScaleForAll);
				bwriter.Write(this._RoundToDecimals);
				// Unlike the colours above, the selection colour keeps its alpha channel, written
				// first.
				bwriter.Write(this._SelectionColor.A);
				bwriter.Write(this._SelectionColor.R);
				bwriter.Write(this._SelectionColor.G);
				bwriter.Write(this._SelectionColor.B);
				
				bwriter.Write(this._DisplayEvents);
		
				bwriter.Write(this._StatsShowNames);
				SaveFont(this._StatsNamesFont,bwriter);

				bwriter.Write(this.XTagsMode);
				bwriter.Write(this.YTagsMode);

				bwriter.Write(this.ShowLongTime);
				bwriter.Write(this.ChartXUnits);

				bwriter.Write(this.DrawCircles);

				bwriter.Write(this.BarChartXScaleMode);
				bwriter.Write(this.MakeTTest);
				bwriter.Write(this.TTestRSeries);
				bwriter.Write(this.Alpha_P_index);
			
				bwriter.Write(this.IsSinglePointChart);
			
				bwriter.Write(this._DisplayAllLadders);
				bwriter.Write(this._ShowHorizontalGrid);
				bwriter.Write(this._ShowVerticalGrid);

				bwriter.Write(this.Remarks);
				SaveFont(this.RemarksFont,bwriter);

				bwriter.Write(this.IsMinMaxChart);
				bwriter.Write(this.AutoArrangeSeries);

				bwriter.Write(this.ViewMode);

				// The units background keeps RGB only, like the back colour.
				bwriter.Write(this._UnitsBackground.R);
				bwriter.Write(this._UnitsBackground.G);
				bwriter.Write(this._UnitsBackground.B);

				bwriter.Write(this.RearrangeSeries);

				bwriter.Write(this._ChartUnits);
				// ToArgb packs all four channels into one Int32, which ReadFromStream turns back
				// with Color.FromArgb(int).
				bwriter.Write(this._GridColor.ToArgb());
				bwriter.Write(this._GridWidth);
				bwriter.Write(this.ShowSeriesNumbering);
				bwriter.Write(this._DisplayStValues);
				bwriter.Write(this._DisplayLegendOutside);
				bwriter.Write(this.StatsLinesColor.ToArgb());
				bwriter.Write(this.DrawLineAtNil);
				bwriter.Write(this.DrawEventsSimpleStyle);
				bwriter.Write(this.DrawEventsComplexStyle);

				// Pushes buffered bytes to the underlying stream before returning.
				bwriter.Flush();
			}
			catch(Exception)
			{
				throw;
			}
		}

		public string Title
		{
			get  
			{  
				return this._Title;  
			}
			set 
			{  
				
				_Title = value;
			}
		}

		public bool DisplayAllLadders
		{
			get  
			{  
				return this._DisplayAllLadders;  
			}
			set 
			{  
				
				_DisplayAllLadders = value;
			}
		}

		public bool OneScaleForAll
		{
			get  
			{  
				return this._OneScaleForAll;  
			}
			set 
			{  
				
				_OneScaleForAll = value;
			}
		}

		public bool DrawLines
		{
			get  
			{  
				return this._DrawLines;  
			}
			set 
			{  
				
				_DrawLines = value;
			}
		}

		/// <summary>
		/// Turns the font into the text form of FontConverter, which ReadFont parses back into a
		/// Font.
		/// </summary>
		public void SaveFont(Font font, BinaryWriter writer)
		{
			FontConverter fcnv = new FontConverter();
			writer.Write(fcnv.ConvertToString(font));
		}

		/// <summary>
		/// Reads exactly one string, the counterpart of one SaveFont call.
		/// </summary>
		public Font ReadFont(BinaryReader breader)
		{
			FontConverter fcnv = new FontConverter();
			string data = breader.ReadString();
			return (Font)fcnv.ConvertFromString(data);
		}

		/// <summary>
		/// Reads the fields in the exact order and types that SaveToStream writes them. Any
		/// exception is swallowed, so a stream that ends early or holds bad data leaves the fields
		/// read so far updated and all later ones at their current values, and the caller gets no
		/// signal.
		/// </summary>
		public void ReadFromStream(BinaryReader breader)
		{
			try
			{
				this._LineWidth = breader.ReadDouble();
				byte R = breader.ReadByte();
				byte G = breader.ReadByte();
				byte B = breader.ReadByte();
				// The three-argument FromArgb fills in alpha 255, which restores the opacity
				// dropped when saving.
				this._BackColor = Color.FromArgb(R,G,B);
				R = breader.ReadByte();
				G = breader.ReadByte();
				B = breader.ReadByte();
				this._LaddersColor = Color.FromArgb(R,G,B);
				
				this._XTagsCount = breader.ReadInt32();
				this._YTagsCount = breader.ReadInt32();
				this._TimeTagsEverySecs = breader.ReadInt32();
				this._XAxis = breader.ReadInt32();
				this._LaddersLineWidth = breader.ReadDouble();
				this.XOffset = breader.ReadInt32();
				this.YOffset = breader.ReadInt32();
				this.TagWidth = breader.ReadInt32();
				this._ShowViewFinder = breader.ReadBoolean();
				this._LaddersFont  = ReadFont(breader);
				this._TitleFont  = ReadFont(breader);
				this._Title = breader.ReadString();
				this._OneScaleForAll = breader.ReadBoolean();
				this._RoundToDecimals = breader.ReadInt32();
				// Alpha comes first here, matching the A, R, G, B order written for the selection
				// colour.
				byte A = breader.ReadByte();	
				R = breader.ReadByte();
				G = breader.ReadByte();
				B = breader.ReadByte();

				this.SelectionColor = Color.FromArgb(A,R,G,B);
				
				this._DisplayEvents = breader.ReadBoolean();
				
				this._StatsShowNames = breader.ReadBoolean();
				this._StatsNamesFont = this.ReadFont(breader);

				this.XTagsMode = breader.ReadInt32();
				this.YTagsMode = breader.ReadInt32();

				this.ShowLongTime = breader.ReadBoolean();
				this.ChartXUnits = breader.ReadString();

				this.DrawCircles = breader.ReadBoolean();

				this.BarChartXScaleMode = breader.ReadInt32();
				this.MakeTTest = breader.ReadBoolean();
				this.TTestRSeries = breader.ReadInt32();
				this.Alpha_P_index = breader.ReadInt32();
			
				this.IsSinglePointChart = breader.ReadBoolean();
				
				this._DisplayAllLadders = breader.ReadBoolean();
				this.ShowHorizontalGrid = breader.ReadBoolean();
				this.ShowVerticalGrid = breader.ReadBoolean();

				this.Remarks = breader.ReadString();
				this.RemarksFont = ReadFont(breader);

				this.IsMinMaxChart = breader.ReadBoolean();
				this.AutoArrangeSeries = breader.ReadBoolean();
				this.ViewMode = breader.ReadInt32();

				R = breader.ReadByte();
				G = breader.ReadByte();
				B = breader.ReadByte();
				this._UnitsBackground = Color.FromArgb(R,G,B);

				this.RearrangeSeries = breader.ReadBoolean();

				this._ChartUnits = breader.ReadString();
				// Grid and stats-line colours come back as packed ARGB integers, alpha included.
				this._GridColor = Color.FromArgb(breader.ReadInt32());
				this._GridWidth = breader.ReadDouble();
				this.ShowSeriesNumbering = breader.ReadBoolean();
				this._DisplayStValues = breader.ReadBoolean();
				this._DisplayLegendOutside = breader.ReadBoolean();
				this.StatsLinesColor = Color.FromArgb(breader.ReadInt32());
				this.DrawLineAtNil = breader.ReadBoolean();
				this.DrawEventsSimpleStyle = breader.ReadBoolean();
				this.DrawEventsComplexStyle = breader.ReadBoolean();
			}
			catch(Exception)
			{
			}
		}

		public bool ShowViewFinder
		{
			get  
			{  
				return this._ShowViewFinder;  
			}
			set 
			{  
				
				_ShowViewFinder = value;
			}
		}

		public Font TitleFont
		{
			get  
			{  
				return this._TitleFont;  
			}
			set 
			{  
			 
				_TitleFont = value;
			}
		}

		public Font LaddersFont
		{
			get  
			{  
				return this._LaddersFont;  
			}
			set 
			{  
				
				_LaddersFont = value;
			}
		}

		public double LaddersLineWidth
		{
			get  
			{  
				return this._LaddersLineWidth;  
			}
			set 
			{  
				
				_LaddersLineWidth = value;
			}
		}

		public Color LaddersColor
		{
			get  
			{  
				return this._LaddersColor;  
			}
			set 
			{  
				
				_LaddersColor = value;
			}
		}

		public double LineWidth
		{
			get  
			{  
				return this._LineWidth;  
			}
			set 
			{  
				
				_LineWidth = value;
			}
		}

		public Color BackColor
		{
			get  
			{  
				return this._BackColor;  
			}
			set 
			{  
				
				_BackColor = value;
			}
		}
		#region COLORS

		/// <summary>
		/// Sets the back, units background, ladders and selection colours together for one preset.
		/// Grid and stats-line colours are left as they are.
		/// </summary>
		public void SetColorStyle(int style)
		{
			switch(style)
			{
				case ChartViewOptions.ST_NOCTURNAL:
					BackColor = Color.Black;
					this.UnitsBackGround = Color.DarkGray;
					this.LaddersColor = Color.White;
					SelectionColor = Color.Tomato;
					break;
				case ST_COLD_FLOURESCENT:
					BackColor = System.Drawing.Color.White;
					this.UnitsBackGround = Color.Gray;
					LaddersColor = Color.Black;
					SelectionColor = Color.Cyan;
					break;
				case ST_SPRING_BLOOM:
					BackColor = Color.DarkSeaGreen;
					this.UnitsBackGround = Color.Khaki;
					LaddersColor = Color.LightGoldenrodYellow;
					SelectionColor = Color.DarkSalmon;
					break;
				case ST_SUNRISE:
					BackColor = Color.LightYellow;
					this.UnitsBackGround = Color.RosyBrown;
					LaddersColor = Color.DimGray;
					SelectionColor = Color.Cyan;
					break;
				case ST_GREY_VOID:
					BackColor = Color.DarkGray;
					this.UnitsBackGround = Color.DarkKhaki;
					LaddersColor = Color.White;
					SelectionColor = Color.Turquoise;
					break;
			}
		}
		#endregion
	}
}
