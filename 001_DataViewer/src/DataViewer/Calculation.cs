/*
 * Turns an integer operation ID, plus the inputs given to whichever constructor is called, into
 * one concrete Op subclass: ImageOp, SelfOp, ConstantOp, ComplexOp, SingleOp, DixOp or DoubleOp,
 * each built with its own operation code. The constructor overload decides which IDs are accepted,
 * so the same ID can lead to different Op classes. Reading Result names the output series after
 * the first input for most IDs and then defers to the Op. OpName gives display labels for IDs,
 * including IDs defined on Calculations. Op is the shared base that holds inputs, a scalar, range
 * markers and the output series.
 */
using System.Drawing;

namespace DataViewer
{
	public class Calculation
	{
		/// <summary>
		/// Image constructor: object bounds, contrast and brightness each become an ImageOp over
		/// the bitmap region with the given sensitivity; any other ID leaves op null.
		/// </summary>
		public Calculation(int OpID, Bitmap Bmp , Rectangle Bounds , double Sensitivity)
		{
			this.OpID=OpID;
			switch(OpID)
			{
				case ID_OBJECT_BOUNDS:op=new ImageOp(ImageOp.SPHERE_DIAMETER_AND_CENTER , Bmp , Bounds,Sensitivity);break;
				case ID_ENCONTRAST:op=new ImageOp(ImageOp.ENCONTRAST , Bmp , Bounds,Sensitivity);break;
				case ID_BRIGHTNESS:op=new ImageOp(ImageOp.BRIGHTNESS , Bmp , Bounds,Sensitivity);break;
			}
		}
		/// <summary>
		/// Accepts only ID_ALL, which packs channel flags, contrast, two brightness values, the
		/// low/high pair and sensitivity into a single ImageOp.ALL.
		/// </summary>
		public Calculation(int OpId, Bitmap Bmp , Rectangle Bounds,bool r,bool g,bool b ,	double Contrast, 
						   double Brightness1, double Brightness2, double low,double high,double Sensitivity)
		{
			OpID=OpId;
			// OpID here is the field just copied from the parameter OpId, so the switch sees the
			// caller's ID.
			switch(OpID)
			{
				case ID_ALL: op=new ImageOp(ImageOp.ALL , Bmp , Bounds,r,g,b,Contrast,Brightness1,Brightness2,low,high,Sensitivity);break;
			}
		}

		/// <summary>
		/// Handles only ID_LAYER; ImageOp takes the channel flags before Bounds in this overload.
		/// </summary>
		public Calculation(int OpID,Bitmap bmp , Rectangle Bounds,bool R,bool G ,bool B)
		{
			this.OpID=OpID;
			switch(OpID)
			{
				case ID_LAYER:op=new ImageOp(ImageOp.LAYER, bmp , R,G,B, Bounds);break;
			}
		}
		/// <summary>
		/// Handles only ID_TRIPLIZE, passing the two thresholds Med and Low to ImageOp.
		/// </summary>
		public Calculation(int OpID,Bitmap bmp , Rectangle Bounds,double Med, double Low)
		{
			this.OpID=OpID;
			switch(OpID)
			{
				case ID_TRIPLIZE:op=new ImageOp( ImageOp.TRIPLIZE , bmp , Bounds , Med , Low);break;
			}
		}
		
		/// <summary>
		/// Constructor for operations that need only one series: most map to SelfOp, but ID_SUM and
		/// ID_AVERAGE map to ConstantOp.
		/// </summary>
		public Calculation(int OpID, DataSeries Series)
		{
			this.OpID=OpID;
			switch(OpID)
			{
				case ID_DIFF:op=new SelfOp( SelfOp.DIFF , Series);break;
				case ID_INT:op=new SelfOp( SelfOp.INT , Series);break;
				case ID_POW:op=new SelfOp( SelfOp.POW , Series);break;
					
				case ID_SUM_ALL:op=new SelfOp(SelfOp.SUM_ALL , Series);break;
				// ID_SUM and ID_AVERAGE are also on the list in Result that skips renaming;
				// ID_SUM_ALL goes to SelfOp instead and is renamed.
				case ID_SUM:op=new ConstantOp( ConstantOp.SUM , Series);break;
				case ID_AVERAGE:op=new ConstantOp( ConstantOp.AVERAGE , Series);break;
				case ID_PTDEV:op=new SelfOp(SelfOp.PTDEV, Series);break;
				case ID_FILTER_RAW_DATA:op=new SelfOp( SelfOp.FILTER_SPIKES , Series);break;
					
				case ID_REGRESSION_LINE:op=new SelfOp( SelfOp.REGRESSION_LINE , Series);break;
				case ID_DUPLICATE:op=new SelfOp( SelfOp.DUPLICATE , Series);break;
				case ID_TOBARCHART:op=new SelfOp( SelfOp.TOBARCHART , Series);break;
				case ID_BARTODATACHART:op=new SelfOp( SelfOp.BARTODATACHART , Series);break;
				case ID_COMPENSATIONPT:op=new SelfOp( SelfOp.COMPENSATIONPT , Series);break;
				case ID_PT_DELTA:op=new SelfOp( SelfOp.PTDELTA , Series);break;
				case ID_SQRT:op=new SelfOp( SelfOp.SQRT , Series);break;
				case ID_ABS:op=new SelfOp(SelfOp.ABS , Series);break;
				case ID_FREQUENCY:op=new SelfOp( SelfOp.FREQUENCY , Series);break;

				case ID_PEAKS:op=new SelfOp( SelfOp.ALL_PEAKS , Series);break;
				case ID_LOWER_PEAKS:op=new SelfOp( SelfOp.NEGATIVE_PEAKS , Series);break;
				case ID_HIGHER_PEAKS:op=new SelfOp( SelfOp.POSITIVE_PEAKS , Series);break;
				case ID_AVERAGE_PEAK_AMPLITUDE:op=new SelfOp( SelfOp.AVERAGE_PEAK_AMPLITUDE , Series);break;
				case ID_AVERAGE_PEAK_PHASE:op=new SelfOp( SelfOp.AVERAGE_PEAK_PHASE , Series);break;
				// The case label is Op's own constant (1500), passed unchanged as the SelfOp code,
				// so callers pass Op.SORT_INCREMENTAL_X_BUT_ASIS_Y_VALUE_SERIAL as the ID.
				case Op.SORT_INCREMENTAL_X_BUT_ASIS_Y_VALUE_SERIAL:op=new SelfOp( Op.SORT_INCREMENTAL_X_BUT_ASIS_Y_VALUE_SERIAL , Series);break;


			}
		}
		/// <summary>
		/// Handles only ID_EXPO_FIT, passing the division count Divs and the range markers Rgs to
		/// ComplexOp.
		/// </summary>
		public Calculation(int OpID , DataSeries Series , double Divs,  DiX[] Rgs)
		{
			this.OpID=OpID;
			switch(OpID)
			{
				case ID_EXPO_FIT:op=new ComplexOp(ComplexOp.EXPO_FIT , Series , Divs , Rgs);break;
			}
		}
		/// <summary>
		/// Series plus scalar constructor: Value is the operand, window or parameter of each
		/// SingleOp; ID_CI_MODEL instead builds a ComplexOp.
		/// </summary>
		public Calculation(int OpID, DataSeries Series,double Value)
		{
			this.OpID=OpID;
			switch(OpID)
			{
				// ID_ADD to ID_DIV also appear in the two-series constructor; a double argument
				// gives a SingleOp and a second series gives a DoubleOp.
				case ID_ADD: op=new SingleOp( SingleOp.ADD, Series, Value); break;
				case ID_SUB: op=new SingleOp( SingleOp.SUB, Series, Value); break;
				case ID_MUL: op=new SingleOp( SingleOp.MUL, Series, Value);break;
				case ID_DIV: op=new SingleOp( SingleOp.DIV,Series , Value);break;
					
				case ID_SM_AVERAGE:op=new SingleOp( SingleOp.SM_AVERAGE, Series, Value); break;
				case ID_SM_M_AVERAGE:op=new SingleOp( SingleOp.SM_M_AVERAGE, Series, Value); break;
				case ID_SM_BRAREVEL:op=new SingleOp( SingleOp.SM_BRAREVEL, Series, Value); break;
				case ID_SM_BRAREVEL_2:op=new SingleOp( SingleOp.SM_BRAREVEL_2, Series, Value); break;
				case ID_AVERAGE_KEEP_PTS:op=new SingleOp( SingleOp.SM_AVERAGE_KEEP_PTS, Series, Value); break;
				case ID_LIN_DIFF:op=new SingleOp( SingleOp.LIN_DIFF, Series, Value); break;
				case ID_AVERAGE_OF:op=new SingleOp( SingleOp.AVERAGE_OF, Series, Value); break;
				case ID_STDDEV_OF:op=new SingleOp( SingleOp.STDDEV_OF, Series, Value); break;
				case ID_SM_SG:op=new SingleOp( SingleOp.SM_SG, Series, Value); break;

				case ID_REGRESSIZE:op=new SingleOp( SingleOp.SM_REGRESSIZE , Series , Value);break;
				case ID_SG_DERIVATIVE:op=new SingleOp( SingleOp.SG_DERIVATIVE , Series , Value);break;
				case ID_ROUND_TO:op=new SingleOp( SingleOp.ROUND_TO , Series , Value);break;
				case ID_DECIMATE:op=new SingleOp( SingleOp.DECIMATE , Series, Value);break;
				case ID_BRAREVEL_NOISE_FILTER:op=new SingleOp( SingleOp.BRAREVEL_NOISE_FILTER , Series, Value);break;
				case ID_COV:op=new SingleOp( SingleOp.COV , Series , Value);break;

				case ID_CI_MODEL: op=new ComplexOp(ComplexOp.ACI_MODEL , Series , Value);break;

				// ID_POWER (520) reaches SingleOp.POW with a scalar, while ID_POW (30) reaches
				// SelfOp.POW through the series-only constructor.
				case ID_POWER:op=new SingleOp( SingleOp.POW , Series , Value);break;
				case ID_LOG:op=new SingleOp( SingleOp.LOG , Series , Value);break;

			}
		}
		/// <summary>
		/// This constructor never assigns OpID, so the field stays 0, which is not on Result's
		/// exclusion list; Result therefore always copies the first series' name for these DixOp
		/// operations.
		/// </summary>
		public Calculation(int OpID,DataSeries Series,DiX[] Dixes)
		{
			if(OpID==ID_DIX_DELTA)
			{
				op=new DixOp( DixOp.DELTA , Series , Dixes);
			}
			else if(OpID==ID_DELTA_SUM)
			{
				op=new DixOp( DixOp.DELTA_SUM , Series , Dixes);
			}

			else if(OpID==ID_DELTA_NO_AVG)
			{
				op=new DixOp(DixOp.DELTA_NO_AVG, Series,Dixes);
			}

			else if(OpID==ID_EXCLUDE_BETWEEN)
			{
				op=new DixOp( DixOp.EXCLUDE_BETWEEN , Series , Dixes);
			}
		}

		//Used when there are two Series 
		public Calculation(int OpID ,DataSeries Series1,DataSeries Series2)
		{
			// OpID is also left at 0 here, so Result always names the DoubleOp output after
			// Series1.
			switch(OpID)
			{
					
				//DOUBLE
				case ID_ADD:op=new DoubleOp( DoubleOp.ADD, Series1, Series2); break;
				case ID_SUB:op=new DoubleOp( DoubleOp.SUB, Series1, Series2); break;
				case ID_MUL:op=new DoubleOp( DoubleOp.MUL, Series1, Series2); break;
				case ID_DIV:op=new DoubleOp( DoubleOp.DIV, Series1, Series2); break;
				case ID_CROSS_CO:op=new DoubleOp( DoubleOp.CROSSCO, Series1, Series2); break;
				case ID_LINFITX:op=new DoubleOp(DoubleOp.LINFITX,Series1,Series2);break;
			}
		}
		
		/// <summary>
		/// Delegates to the built Op; op is null if the constructor matched no case.
		/// </summary>
		public override string ToString()
		{
			return op.ToString();
		}

		/// <summary>
		/// Unmatched IDs, for example ID_PTDEV, return an empty string. ID_POW and ID_POWER both
		/// give "Power ", and ID_SUM and ID_SUM_ALL both give "Sum". Because the Calculations
		/// constants share this switch, their values must not equal any Calculation ID, or the
		/// switch has duplicate case labels and will not compile.
		/// </summary>
		public static string OpName(int OpID)
		{
			switch(OpID)
			{
				case ID_ADD:return "Add ";
				case ID_SUB:return "Substract ";
				case ID_MUL:return "Multiply ";
				case ID_DIV:return "Divide ";
				case ID_AVERAGE:return "Average";
				case ID_AVERAGE_OF:return "AverageOf ";
				case ID_DIFF:return "Differentiate ";
				case ID_DIX_DELTA:return "Delta/hour ";
				case ID_INT:return "Integrate ";
				case ID_POW:return "Power ";
				case ID_SM_AVERAGE:return "SmAverage ";
				case ID_SM_BRAREVEL:return "BrarevelSmooth ";
				case ID_SM_BRAREVEL_2:return "BrarevelLinearisation ";
				case ID_SM_M_AVERAGE:return "MovingAverage ";
				case ID_STDDEV_OF:return "StddevOf ";
				case ID_SM_SG:return "SavitskyGolaySmooth ";
				case ID_FILTER_RAW_DATA:return "FilterSpikesinRawData ";
				case ID_DELTA_SUM:return "DeltaSum/Hour";
				case ID_COV:return "%COV ";
				case ID_PT_DELTA:return "PointDelta ";
				case ID_ROUND_TO:return "RoundTo ";
				case ID_SG_DERIVATIVE:return "SGDerivative ";
				case ID_SQRT:return "Sqrt";
				case ID_FREQUENCY:return "Frequency (Points Count / DeltaX)";
				case ID_POWER:return "Power ";
				case ID_SUM:return "Sum";
				case ID_DECIMATE:return "DecimateBy ";
				case ID_CROSS_CO:return "CrossCorrelation ";
				case ID_EXCLUDE_BETWEEN:return "ExcludeRange ";
				case ID_LOG:return "Log";
				case ID_ABS:return "Absolute value";


				case ID_PEAKS:return "All Peaks";
				case ID_HIGHER_PEAKS:return "Maximum peaks";
				case ID_LOWER_PEAKS:return "Minimum peaks";
				case ID_AVERAGE_PEAK_AMPLITUDE:return "Average peak amplitude";
				case ID_AVERAGE_PEAK_PHASE:return "Average peak phase";
				
				case ID_SUM_ALL:return "Sum";
				
				case Calculations.ID_AVERAGE_AND_STDDEV:return "Average and StdDev";

				case Calculations.ID_CASCADE_ADD:return "Cascade Vertical +";
				case Calculations.ID_CASCADE_SUB:return "Cascade Vertical -";
				case Calculations.ID_CASCADE_MUL:return "Cascade Vertical *";
				case Calculations.ID_CASCADE_DIV:return "Cascade Vertical /";
				case Calculations.ID_CASCADE_AVERAGE:return "Cascade Vertical Average";
				case Calculations.ID_TANDEM_ADD:return "Cascade Horyzontal +";
				case Calculations.ID_TANDEM_SUB:return "Cascade Horyzontal -";
				case Calculations.ID_TANDEM_MUL:return "Cascade Horyzontal *";
				case Calculations.ID_TANDEM_DIV:return "Cascade Horyzontal /";
				case Calculations.ID_TANDEM_AVERAGE_BYPT:return "Cascade Horyzontal Average Y";
				case Calculations.ID_TANDEM_AVERAGE_BYRANGE:return "Cascade Horyzontal Average X and Y";
				default:return "";

			}
		}
		/// <summary>
		/// For IDs not on this list, op._Result must already be non-null when this is read, because
		/// its Name is set before op.Result() runs. The listed IDs return constants, models, fits
		/// or image results and keep whatever name their Op gives.
		/// </summary>
		public object Result
		{
			get
			{
				if(OpID!=ID_AVERAGE && 
					OpID!=ID_SUM &&
					OpID!=ID_REGRESSION_LINE && 
					OpID!=ID_CI_MODEL && 
					OpID!=ID_EXPO_FIT &&
					OpID!=ID_OBJECT_BOUNDS &&
					OpID!=ID_ENCONTRAST &&
					OpID!=ID_BRIGHTNESS &&
					OpID!=ID_LAYER &&
					OpID!=ID_TRIPLIZE &&
					OpID!=ID_ALL

					)
				{
					op._Result.Name=op._Series1.Name;
				}
				return op.Result();
			}
		}
		
		/// <summary>
		/// Operation IDs, mostly in steps of 10 but not in numeric order (ID_FREQUENCY is 192,
		/// ID_LINFITX is 820). They have to stay distinct from each other and from
		/// Op.SORT_INCREMENTAL_X_BUT_ASIS_Y_VALUE_SERIAL, since they are case labels in the same
		/// switches.
		/// </summary>
		public const int ID_DIFF=10;
		public const int ID_INT=20;
		public const int ID_POW=30;
		public const int ID_ADD=40;
		public const int ID_SUB=50;
		public const int ID_MUL=60;
		public const int ID_DIV=70;
		public const int ID_PTDEV=80;
		public const int ID_SUM=90;
		public const int ID_AVERAGE=100;
		public const int ID_SM_AVERAGE=110;
		public const int ID_SM_M_AVERAGE=120;
		public const int ID_SM_BRAREVEL=130;
		public const int ID_LIN_DIFF=140;
		public const int ID_DIX_DELTA=150;
		public const int ID_AVERAGE_OF=160;
		//frequency
		public const int ID_FREQUENCY=192;
		public const int ID_LINFITX=820;
		public const int ID_STDDEV_OF=170;
		public const int ID_SM_BRAREVEL_2=180;
		public const int ID_AVERAGE_KEEP_PTS=190;
		public const int ID_FILTER_RAW_DATA=200;
		public const int ID_DELTA_SUM=210;
		
		public const int ID_SM_SG=220;
		public const int ID_DELTA_NO_AVG=230;
		public const int ID_REGRESSIZE=240;
		public const int ID_SG_DERIVATIVE=250;
		public const int ID_ROUND_TO=260;
		public const int ID_REGRESSION_LINE=270;
		public const int ID_DUPLICATE=280;
		
		public const int ID_DECIMATE=300;
		public const int ID_EXCLUDE_BETWEEN=400;
		public const int ID_TOBARCHART=410;
		public const int ID_BARTODATACHART=420;
		public const int ID_COMPENSATIONPT=430;
		public const int ID_BRAREVEL_NOISE_FILTER=440;
		public const int ID_COV=450;
		public const int ID_PT_DELTA=460;
		public const int ID_CROSS_CO=470;
		public const int ID_CI_MODEL=480;
		public const int ID_SMLEO2=490;
		public const int ID_EXPO_FIT=500;
		public const int ID_SQRT=510;
		public const int ID_POWER=520;
		
		public const int ID_OBJECT_BOUNDS=530;

		public const int ID_ENCONTRAST=540;
		public const int ID_BRIGHTNESS=550;
		public const int ID_LAYER=560;
		public const int ID_TRIPLIZE=570;
		public const int ID_LOG=590;
		public const int ID_ALL=600;
		
	


		public const int ID_ABS=580;
		public const int ID_SUM_ALL=700;
		public const int ID_EQUALIZE=800;

		public const int ID_PEAKS=900;
		public const int ID_LOWER_PEAKS=910;
		public const int ID_HIGHER_PEAKS=920;
		public const int ID_AVERAGE_PEAK_AMPLITUDE=930;
		public const int ID_AVERAGE_PEAK_PHASE=940;

		/// <summary>
		/// Read only by Result to decide whether to rename; the DixOp and two-series constructors
		/// do not set it.
		/// </summary>
		private int OpID;
		/// <summary>
		/// Built by the constructor's switch; stays null when the ID does not match the overload
		/// used.
		/// </summary>
		Op op;


	}
	/// <summary>
	/// Base for every operation. Subclasses implement DoOp and Result, and Calculation reads
	/// _Series1 and writes _Result.Name directly through the public fields.
	/// </summary>
	public abstract class Op
	{
		protected Op()
		{
		}

		public abstract void DoOp();
		public abstract object Result();

		public DataSeries _Series1;
		public DataSeries _Series2;
		public DataSeries _Result;
		public double _Value;
		public int _OpId;
		public DiX[] _Dixes;

		/// <summary>
		/// These codes share the integer space with Calculation IDs;
		/// SORT_INCREMENTAL_X_BUT_ASIS_Y_VALUE_SERIAL is used directly as an ID in Calculation's
		/// series-only constructor.
		/// </summary>
		public const int TRIM_ABSENT_ELEMENTS=350;
		public const int SORT_INCREMENTAL_X_BUT_ASIS_Y_VALUE_SERIAL=1500;

		/// <summary>
		/// Write-only setters for the public fields; reads go through the underscore fields.
		/// </summary>
		public DataSeries Series1
		{
			set{_Series1=value;}
		}
		public DataSeries Series2
		{
			set{_Series2=value;}
		}
		public double Value
		{
			set{_Value=value;}
		}
	}
}
