/*
 * Applies one transform, chosen by a numeric operation id and tuned by one double parameter, to a
 * single DataSeries and keeps the outcome for Result(). The constructor stores the series,
 * parameter and id in the inherited fields and at once runs DoOp, which sends the id to one worker
 * method. Each worker reads _Series1 and _Value and assigns a new series to _Result. The workers
 * cover pointwise arithmetic, power, log and rounding; binned averages and deviations; windowed
 * smoothing and derivative filters; and decimation and trimming. Several workers clamp _Value
 * before use, and that change stays in the field, so a later ToString shows the clamped parameter.
 */
using System;
using System.Collections;

namespace DataViewer
{
	/// <summary>
	/// Each instance is a one-shot computation whose output is fixed once the constructor returns;
	/// calling DoOp again reruns the operation on the same stored series with the possibly clamped
	/// _Value.
	/// </summary>
	public class SingleOp: Op
	{
		
		/// <summary>
		/// Operation ids passed as OpID; DoOp and ToString match on these exact values.
		/// </summary>
		public const int ADD=40,SUB=50,MUL=60,DIV=70,STDDEV=80,
						 SM_AVERAGE=90,SM_M_AVERAGE=100,SM_S_V=110,SM_BRAREVEL=120,LIN_DIFF=130,
						 AVERAGE_OF=140, STDDEV_OF=150, SM_BRAREVEL_2=180,SM_AVERAGE_KEEP_PTS=190,SM_SG=220,
						 SM_REGRESSIZE=230, SG_DERIVATIVE=240, ROUND_TO=250, DECIMATE=290, BRAREVEL_NOISE_FILTER=300,
						 COV=310, POW=320, LOG=330, CLEAR_PATTERN=340;
		/// <summary>
		/// The fields must be set before DoOp because every worker reads _Series1, _Value and
		/// _OpId; if the id matches no branch, no worker runs and _Result is not assigned here.
		/// </summary>
		public SingleOp(int OpID,DataSeries series,double Value)
		{
			_Series1=series;
			_Value=Value;
			_OpId=OpID;			
			DoOp();
		}
		/// <summary>
		/// Builds the bracketed label used by ToString from only the first extra argument, so
		/// CombineString("Add","5") gives "[Add 5]" and any later arguments are ignored.
		/// </summary>
		private string CombineString(string a,params string[]b)
		{
			if(b.Length==0)return "["+a+"]";
			else return "["+a+" "+b[0]+"]";
		}
		public override void DoOp()
		{
			// The four arithmetic ids share one worker, which switches on _OpId again to pick the
			// operator.
			if(_OpId == ADD || _OpId == SUB || _OpId==MUL || _OpId == DIV)Arithmetic();
			if(_OpId == SM_AVERAGE)SmAverage();
			if(_OpId == SM_M_AVERAGE)SmMAverage();
			if(_OpId == SM_BRAREVEL)SmBrarevel();
			if(_OpId == AVERAGE_OF)AverageOf();
			if(_OpId == STDDEV_OF)StdDevOf();
			if(_OpId == SM_BRAREVEL_2)SmBrarevel2();
			if(_OpId == SM_AVERAGE_KEEP_PTS)SmAverageKeepPts();
			if(_OpId == SM_SG)SmSG();
			if(_OpId == LIN_DIFF)LinDiff();
			if(_OpId == SM_REGRESSIZE)Regressize();
			if(_OpId == SG_DERIVATIVE)SGDerivative();
			if(_OpId == ROUND_TO)RoundTo();
			if(_OpId == DECIMATE)Decimate();
			if(_OpId == BRAREVEL_NOISE_FILTER)BrarevelNoiseFilter();
			if(_OpId == COV)CoV();
			if(_OpId == POW)Pow();
			if(_OpId == LOG)Log();
			if(_OpId == CLEAR_PATTERN)ClearPattern();
			if(_OpId == TRIM_ABSENT_ELEMENTS)TrimAbsentElements();
		}
		/// <summary>
		/// The label uses the current _Value, which the worker may already have clamped; several
		/// ids, and any id not listed, yield an empty string.
		/// </summary>
		public override string ToString()
		{
			if(_OpId==ADD)return CombineString("Add",_Value.ToString());
			if(_OpId==SUB)return CombineString("Substract",_Value.ToString());
			if(_OpId==MUL)return CombineString("Multiply",_Value.ToString());
			if(_OpId==DIV)return CombineString("Divide",_Value.ToString());
			if(_OpId==SM_AVERAGE)return CombineString("SmAverage",_Value.ToString());
			if(_OpId==SM_M_AVERAGE)return CombineString("SmMovingAverage",_Value.ToString());
			if(_OpId==SM_BRAREVEL)return CombineString("BrarevelSmooth",_Value.ToString());
			if(_OpId==AVERAGE_OF)return CombineString("AverageOf",_Value.ToString());
			if(_OpId==STDDEV_OF)return CombineString("StddevOf",_Value.ToString());
			if(_OpId==SM_BRAREVEL_2)return "";
			if(_OpId==SM_AVERAGE_KEEP_PTS)return "";
			if(_OpId==SM_SG)return CombineString("smS.Gol ",_Value.ToString());
			if(_OpId==LIN_DIFF)		return "";
			if(_OpId==SM_REGRESSIZE)return "";
			if(_OpId==SG_DERIVATIVE)return CombineString("S.Gol derivative" , _Value.ToString());
			if(_OpId==ROUND_TO)	return CombineString("RoundTo " , _Value.ToString());
			if(_OpId==DECIMATE)	return CombineString("Decimate " , _Value.ToString());
			if(_OpId==BRAREVEL_NOISE_FILTER)return CombineString("BrarevelNoiseFilter " , _Value.ToString());
			if(_OpId==COV)return CombineString("COV" , _Value.ToString());
			if(_OpId==POW)return CombineString("Power" , _Value.ToString());
			if(_OpId==LOG)return CombineString("Log" , _Value.ToString());
			if(_OpId==CLEAR_PATTERN)return CombineString("Clear Pattern" , _Value.ToString());
			return "";
		}
		/// <summary>
		/// Keeps the non-NaN points among the first (int)_Value points; for example, y = [1, NaN,
		/// 2, 3, 4] with _Value 3 checks indexes 0 to 2 and keeps indexes 0 and 2, so points past
		/// the limit are dropped even when they are valid.
		/// </summary>
		public void TrimAbsentElements()
		{
			ArrayList arr = new ArrayList();
			// Both bounds are needed: _Value limits the scan and PointsCount stops it at the end
			// of a shorter series; a _Value of zero or below gives an empty result.
			for(int i=0;i<_Series1.PointsCount && i<(int)_Value;i++)
				if(!double.IsNaN((double)_Series1._YData[i]))
					arr.Add(_Series1.DataPoint(i));
			// ArrayList.ToArray(typeof(DataPoint)) returns a typed array that can be cast to
			// DataPoint[]; the other list-based workers build their results the same way, and an
			// empty list becomes a zero-length series.
			_Result = new DataSeries((DataPoint[])arr.ToArray(typeof(DataPoint)));
		}
		public void ClearPattern()
		{
			//Not implemented here
		}
		/// <summary>
		/// Math.Log(y, _Value) takes the logarithm of y in base _Value, so y = 100 with _Value 10
		/// gives 2; a y of zero gives negative infinity and a negative y gives NaN, with no
		/// exception.
		/// </summary>
		public void Log()
		{
			DataPoint[] p= new DataPoint[_Series1.PointsCount];
			for(int i=0;i<_Series1.PointsCount;i++)
				p[i]=new DataPoint(_Series1.DataPoint(i).x , Math.Log(_Series1.DataPoint(i).y , _Value));
			_Result=new DataSeries(p);
		}
		/// <summary>
		/// Raises each y to the power _Value and keeps x; with _Value 0.5, for example, negative y
		/// values become NaN.
		/// </summary>
		public void Pow()
		{
			DataPoint[] p=new DataPoint[_Series1.PointsCount];
			for(int i=0;i<_Series1.PointsCount;i++)
				p[i]=new DataPoint(_Series1.DataPoint(i).x , Math.Pow(_Series1.DataPoint(i).y , _Value));
			_Result=new DataSeries(p);
		}
		/// <summary>
		/// Slides a window of _Value points and emits one point per window: the mean x, and the
		/// window's coefficient of variation in percent, scaled by 60 and divided by the window's x
		/// span.
		/// </summary>
		public void CoV()
		{
			// The window advances by _Value-1, so a _Value of 1 would give a step of zero and the
			// loop would never end; raising it to 2 keeps the step at least 1.
			if(_Value<2)_Value=2;
			ArrayList arr = new ArrayList();
			// Neighbouring windows share one endpoint; with 7 points and _Value 3, the step is 2,
			// the windows cover indexes 0–2 and 2–4, and i = 4 fails i < 4, so indexes 5 and 6
			// never start a window.
			for(int i=0;i< _Series1.PointsCount-_Value;i+=(int)(_Value-1))
			{
				double Sum=0 , SecondSum=0 , XSum=0 , DeltaX;
				for(int k=i; k< i+_Value; k++)
				{
					Sum+=_Series1.DataPoint(k).y;
					XSum+=_Series1.DataPoint(k).x;
				}
				// DeltaX is the x distance from the window's first point to its last point; equal
				// x values make it zero, and the output then becomes infinite or NaN.
				DeltaX = _Series1.DataPoint((int)(i+_Value-1)).x - _Series1.DataPoint(i).x;
				Sum/=_Value;
				for(int k=i; k< i+_Value; k++)
				{
					SecondSum+=Math.Pow(_Series1.DataPoint(k).y-Sum,2);
				}
				// Divides by the window size rather than size minus one, which gives the
				// population standard deviation around the window mean Sum.
				SecondSum= Math.Sqrt(SecondSum/_Value);
				// A window whose mean y is zero makes SecondSum/Sum infinite or NaN instead of
				// throwing, because all the arithmetic is in double.
				arr.Add(new DataPoint(XSum/_Value , 60*((SecondSum/Sum)*100)/(DeltaX)));
			}
			_Result = new DataSeries((DataPoint[])arr.ToArray(typeof(DataPoint)));
		}
		/// <summary>
		/// Cuts the series into whole blocks of _Value points and, in each block, drops the point
		/// with the lowest y and the point with the highest y. With 10 points and _Value 3, there
		/// are 3 blocks, each keeping its middle point, plus 1 leftover point, for 4 points in all.
		/// </summary>
		public void BrarevelNoiseFilter()
		{
			// Below 4 points the input series object itself becomes the result, not a copy.
			if(_Series1.PointsCount<4)
			{
				_Result = _Series1;
				return;
			}
			if(_Value<3)_Value=3;
			ArrayList arr = new ArrayList();
			// NCropIndex counts the whole blocks and Rest holds the leftover tail points, which
			// are not filtered.
			int NCropIndex = (int)(_Series1.PointsCount / _Value);
			int Rest = (int)(_Series1.PointsCount - NCropIndex*_Value);
			for(int i=0;i<NCropIndex;i++)
			{
				DataPoint[] p =new DataPoint[(int)_Value];
				int j;
				for(j=0; j< _Value; j++)
				{
					p[j]=_Series1.DataPoint((int)(i*_Value + j));
				}
				DataSeries ser = new DataSeries(p);
				ser.SortByY();
				// Removing index 0 first shifts the rest down, so the next line reads PointsCount
				// again to find the new last index.
				ser.RemovePoint(0);
				ser.RemovePoint(ser.PointsCount-1);
				// After the sort by y, the block goes back into x order so that the appended
				// points stay in sequence.
				ser.SortByX();
				for(int k=0;k<ser.PointsCount;k++)
				{
					arr.Add(ser.DataPoint(k));
				}
			}
			// The Rest tail points are appended unchanged after all the filtered blocks.
			for(int i= _Series1.PointsCount-Rest ; i < _Series1.PointsCount ;i++)
			{
				arr.Add(_Series1.DataPoint(i));
			}
			_Result = new DataSeries((DataPoint[])arr.ToArray(typeof(DataPoint)));
		}
		/// <summary>
		/// Keeps every (int)_Value-th point, starting at index 0; 10 points with _Value 3 keep
		/// indexes 0, 3, 6 and 9.
		/// </summary>
		public void Decimate()
		{
			// If _Value truncates to zero, this integer division throws DivideByZeroException
			// before any point is read.
			int PointsPerBin=_Series1.PointsCount / (int)_Value;
			int Remainder = _Series1.PointsCount % (int)_Value;
			ArrayList arr = new ArrayList();
			for(int i=0;i<_Series1.PointsCount;i++)
			{
				if(i%(int)_Value==0)
					arr.Add(_Series1.DataPoint(i).Clone());
			}
			_Result = new DataSeries((DataPoint[])arr.ToArray(typeof(DataPoint)));
		}
		/// <summary>
		/// Math.Round(y, digits) rounds each y to (int)_Value decimal places, with midpoints
		/// rounded to even; a digit count outside 0 to 15 throws ArgumentOutOfRangeException.
		/// </summary>
		public void RoundTo()
		{
			DataPoint[] p = new DataPoint[_Series1.PointsCount];
			for(int i=0; i < _Series1.PointsCount; i++)
			{
				p[i] = new DataPoint(_Series1.DataPoint(i).x , Math.Round(_Series1.DataPoint(i).y , (int)_Value));
			}
			_Result = new DataSeries(p);
		}
		/// <summary>
		/// Estimates dy/dx with a symmetric filter of half-width _Value in the interior and simple
		/// backward differences near both ends. The spacing dx comes from the first two x values
		/// only, so unevenly spaced x values give scaled results.
		/// </summary>
		public void SGDerivative()
		{
			DataPoint[] p = new DataPoint[_Series1.PointsCount];
			// The half-width is held to 2 to 12 because the interior formulas below exist only for
			// those values; the clamped value stays in _Value.
			if(_Value < 2) _Value=2;
			else if (_Value > 12) _Value = 12;
			double dx = _Series1.DataPoint(1).x - _Series1.DataPoint(0).x;
			// Indexes 1 to _Value-1 get the backward difference (y[i]-y[i-1])/dx.
			for(int i=1;i<_Value;i++)
			{
				p[i] = new DataPoint(_Series1.DataPoint(i).x , (_Series1.DataPoint(i).y - _Series1.DataPoint(i-1).y)/dx);
			}
			// Index 0 has no predecessor, so it copies the slope computed for index 1.
			p[0] = new DataPoint(_Series1.DataPoint(0).x , p[1].y);
			// For the interior, each branch applies antisymmetric weights w over i-V to i+V with
			// no weight on i itself. In every branch the sum of k·w_k equals the divisor; for V =
			// 2 that is 2·(1·8 − 2·1) = 12. A straight line of slope m therefore gives exactly m.
			for(int i=(int)_Value;i<_Series1.PointsCount-(int)_Value;i++)
			{
				// With V = 2 this is the classic five-point central difference (y[i-2] − 8y[i-1] +
				// 8y[i+1] − y[i+2]) / 12dx.
				if(_Value == 2)
					p[i] = new DataPoint(_Series1.DataPoint(i).x , (1*_Series1.DataPoint(i-2).y -8*_Series1.DataPoint(i-1).y +8*_Series1.DataPoint(i+1).y -1*_Series1.DataPoint(i+2).y)
						/(12 * dx));
				else if(_Value == 3)
					p[i] = new DataPoint(_Series1.DataPoint(i).x , (22*_Series1.DataPoint(i-3).y -67*_Series1.DataPoint(i-2).y -58*_Series1.DataPoint(i-1).y 
						+58*_Series1.DataPoint(i+1).y + 67*_Series1.DataPoint(i+2).y -22*_Series1.DataPoint(i+3).y)
						/(252 * dx));
				else if(_Value == 4)
					p[i] = new DataPoint(_Series1.DataPoint(i).x , (86*_Series1.DataPoint(i-4).y -142*_Series1.DataPoint(i-3).y-193*_Series1.DataPoint(i-2).y - 126*_Series1.DataPoint(i-1).y 
						+126*_Series1.DataPoint(i+1).y + 193*_Series1.DataPoint(i+2).y + 142*_Series1.DataPoint(i+3).y -86*_Series1.DataPoint(i+4).y)
						/(1188 * dx));
				else if(_Value == 5)
					p[i] = new DataPoint(_Series1.DataPoint(i).x , (300*_Series1.DataPoint(i-5).y -294*_Series1.DataPoint(i-4).y - 532*_Series1.DataPoint(i-3).y 
						-503*_Series1.DataPoint(i-2).y - 296*_Series1.DataPoint(i-1).y
						+296*_Series1.DataPoint(i+1).y + 503*_Series1.DataPoint(i+2).y + 532*_Series1.DataPoint(i+3).y 
						+ 294*_Series1.DataPoint(i+4).y -300*_Series1.DataPoint(i+5).y)
						/(5148 * dx));
				else if(_Value == 6)
					p[i] = new DataPoint(_Series1.DataPoint(i).x , (1133*_Series1.DataPoint(i-6).y -660*_Series1.DataPoint(i-5).y - 1578*_Series1.DataPoint(i-4).y - 1796*_Series1.DataPoint(i-3).y - 1489*_Series1.DataPoint(i-2).y - 832*_Series1.DataPoint(i-1).y 
						+ 832*_Series1.DataPoint(i+1).y + 1489*_Series1.DataPoint(i+2).y + 1796*_Series1.DataPoint(i+3).y + 1578*_Series1.DataPoint(i+4).y + 660*_Series1.DataPoint(i+5).y -1133*_Series1.DataPoint(i+6).y)
						/(24024 * dx));
				else if(_Value == 7)
					p[i] = new DataPoint(_Series1.DataPoint(i).x , (12922*_Series1.DataPoint(i-7).y - 4121*_Series1.DataPoint(i-6).y 
						- 14150*_Series1.DataPoint(i-5).y - 18334*_Series1.DataPoint(i-4).y - 17842*_Series1.DataPoint(i-3).y - 13843 *_Series1.DataPoint(i-2).y
						- 7506*_Series1.DataPoint(i-1).y + 7506*_Series1.DataPoint(i+1).y + 13843*_Series1.DataPoint(i+2).y + 17842*_Series1.DataPoint(i+3).y
						+ 18334*_Series1.DataPoint(i+4).y + 14150 * _Series1.DataPoint(i+5).y + 4121*_Series1.DataPoint(i+6).y - 12922*_Series1.DataPoint(i+7).y)
						/(334152*dx));
				else if(_Value == 8)
					p[i] = new DataPoint(_Series1.DataPoint(i).x , (748*_Series1.DataPoint(i-8).y - 98 * _Series1.DataPoint(i-7).y - 643 * _Series1.DataPoint(i-6).y - 930 * _Series1.DataPoint(i-5).y - 1002 * _Series1.DataPoint(i-4).y - 902 * _Series1.DataPoint(i-3).y - 673*_Series1.DataPoint(i-2).y
						- 358*_Series1.DataPoint(i-1).y + 358*_Series1.DataPoint(i+1).y + 673*_Series1.DataPoint(i+2).y + 902 * _Series1.DataPoint(i+3).y + 1002 * _Series1.DataPoint(i+4).y + 930 * _Series1.DataPoint(i+5).y + 643 * _Series1.DataPoint(i+6).y + 98 * _Series1.DataPoint(i+7).y - 748 * _Series1.DataPoint(i+8).y)
						/(23256 * dx));
				else if(_Value == 9)
					p[i] = new DataPoint(_Series1.DataPoint(i).x , (6936*_Series1.DataPoint(i-9).y + 68 *_Series1.DataPoint(i-8).y - 4648*_Series1.DataPoint(i-7).y - 7481*_Series1.DataPoint(i-6).y - 8700*_Series1.DataPoint(i-5).y - 8574 * _Series1.DataPoint(i-4).y - 7372*_Series1.DataPoint(i-3).y - 5363 * _Series1.DataPoint(i-2).y
						- 2816*_Series1.DataPoint(i-1).y + 2816*_Series1.DataPoint(i+1).y + 5363*_Series1.DataPoint(i+2).y + 7372*_Series1.DataPoint(i+3).y + 8574*_Series1.DataPoint(i+4).y + 8700*_Series1.DataPoint(i+5).y + 7481*_Series1.DataPoint(i+6).y + 4648*_Series1.DataPoint(i+7).y - 68*_Series1.DataPoint(i+8).y - 6936 * _Series1.DataPoint(i+9).y)
						/(255816 * dx));
				else if(_Value == 10)
					p[i] = new DataPoint(_Series1.DataPoint(i).x , (84075 * _Series1.DataPoint(i-10).y +10032 * _Series1.DataPoint(i-9).y - 43284* _Series1.DataPoint(i-8).y -78176 * _Series1.DataPoint(i-7).y - 96947*_Series1.DataPoint(i-6).y - 101900 * _Series1.DataPoint(i-5).y - 95338* _Series1.DataPoint(i-4).y - 79564 * _Series1.DataPoint(i-3).y - 56881*_Series1.DataPoint(i-2).y
						- 29592*_Series1.DataPoint(i-1).y + 29592*_Series1.DataPoint(i+1).y + 56881*_Series1.DataPoint(i+2).y + 79564*_Series1.DataPoint(i+3).y + 95338*_Series1.DataPoint(i+4).y + 101900*_Series1.DataPoint(i+5).y + 96947*_Series1.DataPoint(i+6).y + 78176*_Series1.DataPoint(i+7).y + 43284*_Series1.DataPoint(i+8).y -10032*_Series1.DataPoint(i+9).y - 84075*_Series1.DataPoint(i+10).y )
						/(3634092 * dx));
				else if(_Value == 11)
					p[i] = new DataPoint(_Series1.DataPoint(i).x , (3938*_Series1.DataPoint(i-11).y +815 * _Series1.DataPoint(i-10).y - 1518* _Series1.DataPoint(i-9).y -3140 * _Series1.DataPoint(i-8).y - 4130*_Series1.DataPoint(i-7).y - 4567 * _Series1.DataPoint(i-6).y - 4530* _Series1.DataPoint(i-5).y - 4098 * _Series1.DataPoint(i-4).y - 3350 * _Series1.DataPoint(i-3).y - 2365*_Series1.DataPoint(i-2).y
						- 1222*_Series1.DataPoint(i-1).y + 1222*_Series1.DataPoint(i+1).y + 2365*_Series1.DataPoint(i+2).y + 3350*_Series1.DataPoint(i+3).y + 4098*_Series1.DataPoint(i+4).y + 4530*_Series1.DataPoint(i+5).y + 4567*_Series1.DataPoint(i+6).y + 4130*_Series1.DataPoint(i+7).y + 3140*_Series1.DataPoint(i+8).y + 1518*_Series1.DataPoint(i+9).y - 815*_Series1.DataPoint(i+10).y - 3938*_Series1.DataPoint(i+11).y)
						/(197340 * dx));
				else if(_Value == 12)
					p[i] = new DataPoint(_Series1.DataPoint(i).x , (30866*_Series1.DataPoint(i-12).y +8602 *_Series1.DataPoint(i-11).y - 8525*_Series1.DataPoint(i-10).y -20982 * _Series1.DataPoint(i-9).y
						- 29236*_Series1.DataPoint(i-8).y - 33754*_Series1.DataPoint(i-7).y - 35003 * _Series1.DataPoint(i-6).y - 33450* _Series1.DataPoint(i-5).y - 29562 * _Series1.DataPoint(i-4).y - 23806 * _Series1.DataPoint(i-3).y - 16649*_Series1.DataPoint(i-2).y
						- 8558*_Series1.DataPoint(i-1).y + 8558*_Series1.DataPoint(i+1).y + 16649*_Series1.DataPoint(i+2).y + 23806*_Series1.DataPoint(i+3).y + 29562*_Series1.DataPoint(i+4).y + 33450*_Series1.DataPoint(i+5).y + 35003*_Series1.DataPoint(i+6).y + 33754*_Series1.DataPoint(i+7).y + 29236*_Series1.DataPoint(i+8).y + 20982*_Series1.DataPoint(i+9).y  + 8525 * _Series1.DataPoint(i+10).y - 8602*_Series1.DataPoint(i+11).y - 30866*_Series1.DataPoint(i+12).y)
						/(1776060 * dx));
			}
			// The last _Value points also use backward differences, so the series needs at least
			// 2·_Value points to cover every index.
			for(int i=_Series1.PointsCount - (int)_Value;i<_Series1.PointsCount;i++)
			{
				p[i] = new DataPoint(_Series1.DataPoint(i).x , (_Series1.DataPoint(i).y - _Series1.DataPoint(i-1).y)/dx);
			}
			_Result = new DataSeries(p);
		}
		/// <summary>
		/// Hands the series and the truncated window size to Regressize and takes its Result as
		/// this operation's output.
		/// </summary>
		public void Regressize()
		{
			Regressize reg = new Regressize(_Series1, (int)_Value);
			_Result = reg.Result;
		}
		/// <summary>
		/// Splits the series into bins of _Value points and emits, per bin, (last y − first
		/// y)/_Value at the x of the bin's point _Value/2. With 10 points and _Value 4, the bins
		/// are 0–3 and 4–7, at the x of indexes 2 and 6, and PointsPerBin here is the number of
		/// bins.
		/// </summary>
		public void LinDiff()
		{
			int PointsPerBin=_Series1.PointsCount / (int)_Value;
			int Remainder = _Series1.PointsCount % (int)_Value;
			ArrayList arr = new ArrayList();
			for(int i=0;i<PointsPerBin;i++)
			{
				double Diff=(_Series1.Points[i*(int)_Value+(int)_Value-1].y-_Series1.Points[i*(int)_Value].y)/(int)_Value;
				arr.Add(new DataPoint(_Series1.Points[(int)(i*(int)_Value + _Value/2)].x , Diff));
			}
			// A leftover of 2 or more points gets its own entry: with Remainder 2, the entry is
			// (y[9] − y[8])/2 placed at index 9 − 1 = 8; a single leftover point is dropped.
			if(Remainder > 1)
			{
				double Diff = (_Series1.Points[_Series1.PointsCount-1].y - _Series1.Points[_Series1.PointsCount - Remainder].y)/Remainder;
				arr.Add(new DataPoint(_Series1.Points[ _Series1.PointsCount - 1 - Remainder/2].x, Diff));
			}
			_Result = new DataSeries((DataPoint[])arr.ToArray(typeof(DataPoint)));
		}
		/// <summary>
		/// Smooths with a symmetric convolution of half-width _Value (window 2V+1) in the interior
		/// and replaces the first and last _Value points with the mean of those points.
		/// </summary>
		private void SmSG()
		{
			DataPoint[] p = new DataPoint[_Series1.PointsCount];
			// The half-width is held to 2 to 12 to match the coefficient sets below, and the
			// change persists in _Value.
			if(_Value < 2)_Value = 2;
			else if(_Value >12)_Value=12;
			// Head block: the first _Value points all take the average y of those same points,
			// which flattens that stretch.
			double s=0;
			for(int i=0; i < _Value; i++)
				s+= _Series1.DataPoint(i).y;
			s/=_Value;
			for(int i=0;i<_Value;i++)
				p[i] = new DataPoint(_Series1.DataPoint(i).x , s);
			// In every branch the weights sum to the divisor, so a constant signal passes through
			// unchanged; for V = 3, 5 − 30 + 75 + 131 + 75 − 30 + 5 = 231.
			for(int i=(int)_Value;i<_Series1.PointsCount-(int)_Value;i++)
			{
				// For V = 2 the weights −3, 12, 17, 12, −3 over 35 are the standard Savitzky–Golay
				// quadratic five-point smoothing set.
				if(_Value==2)p[i]	= new DataPoint(_Series1.DataPoint(i).x , (-3 *_Series1.DataPoint(i-2).y + 	12 * _Series1.DataPoint(i-1).y +
					17 * _Series1.DataPoint(i).y + 12 * _Series1.DataPoint(i+1).y -3 * _Series1.DataPoint(i+2).y)/35);
				else if(_Value==3)p[i] = new DataPoint(_Series1.DataPoint(i).x , (5 * _Series1.DataPoint(i-3).y - 30 * _Series1.DataPoint(i-2).y +
					75 * _Series1.DataPoint(i-1).y + 131 * _Series1.DataPoint(i).y + 75 * _Series1.DataPoint(i+1).y - 30 * _Series1.DataPoint(i+2).y
					+ 5 * _Series1.DataPoint(i+3).y)/231);
				else if(_Value==4)p[i] = new DataPoint(_Series1.DataPoint(i).x , (15 * _Series1.DataPoint(i-4).y - 55 * _Series1.DataPoint(i-3).y +
					30 *_Series1.DataPoint(i-2).y +135 * _Series1.DataPoint(i-1).y + 179 * _Series1.DataPoint(i).y + 135 * _Series1.DataPoint(i+1).y +
					30 * _Series1.DataPoint(i+2).y - 55 * _Series1.DataPoint(i+3).y + 15 * _Series1.DataPoint(i+4).y)/429);
				else if(_Value==5)p[i] = new DataPoint(_Series1.DataPoint(i).x , (18 * _Series1.DataPoint(i-5).y -45 *_Series1.DataPoint(i-4).y
					-10 * _Series1.DataPoint(i-3).y + 60 * _Series1.DataPoint(i-2).y + 120 * _Series1.DataPoint(i-1).y + 143 * _Series1.DataPoint(i).y + 
					120 * _Series1.DataPoint(i+1).y + 60 * _Series1.DataPoint(i+2).y - 10 * _Series1.DataPoint(i+3).y -45 * _Series1.DataPoint(i+4).y + 18 * 
					_Series1.DataPoint(i+5).y)/429);
				else if(_Value==6)p[i] = new DataPoint(_Series1.DataPoint(i).x , (110*_Series1.DataPoint(i-6).y + -198*_Series1.DataPoint(i-5).y
					-135*_Series1.DataPoint(i-4).y+ 110* _Series1.DataPoint(i-3).y + 390* _Series1.DataPoint(i-2).y + 600 * _Series1.DataPoint(i-1).y +
					677 * _Series1.DataPoint(i).y + 600*_Series1.DataPoint(i+1).y +390*_Series1.DataPoint(i+2).y + 110* _Series1.DataPoint(i+3).y -135 *
					_Series1.DataPoint(i+4).y-198*_Series1.DataPoint(i+5).y + 110 * _Series1.DataPoint(i+6).y)/2431);
				else if(_Value==7)p[i] = new DataPoint(_Series1.DataPoint(i).x,(2145 * _Series1.DataPoint(i-7).y - 2860*_Series1.DataPoint(i-6).y
					-2937*_Series1.DataPoint(i-5).y - 165 *_Series1.DataPoint(i-4).y + 3755 * _Series1.DataPoint(i-3).y + 7500 *_Series1.DataPoint(i-2).y +
					10125 *_Series1.DataPoint(i-1).y + 11063*_Series1.DataPoint(i).y + 10125 * _Series1.DataPoint(i+1).y + 7500 *_Series1.DataPoint(i+2).y+
					3755 *_Series1.DataPoint(i+3).y - 165 * _Series1.DataPoint(i+4).y -2937 * _Series1.DataPoint(i+5).y - 2860*_Series1.DataPoint(i+6).y +
					2145* _Series1.DataPoint(i+7).y)/46189);
				else if(_Value==8)p[i] = new DataPoint(_Series1.DataPoint(i).x , (195 *_Series1.DataPoint(i-8).y - 195* _Series1.DataPoint(i-7).y -
					260* _Series1.DataPoint(i-6).y - 117* _Series1.DataPoint(i-5).y + 135* _Series1.DataPoint(i-4).y + 415* _Series1.DataPoint(i-3).y +
					660 * _Series1.DataPoint(i-2).y + 825 *_Series1.DataPoint(i-1).y + 883* _Series1.DataPoint(i).y + 825* _Series1.DataPoint(i+1).y +
					660 * _Series1.DataPoint(i+2).y + 415 *_Series1.DataPoint(i+3).y + 135 *_Series1.DataPoint(i+4).y - 117 * _Series1.DataPoint(i+5).y -
					260 * _Series1.DataPoint(i+6).y - 195*_Series1.DataPoint(i+7).y +195 *_Series1.DataPoint(i+8).y)/4199);
				else if(_Value==9)p[i] = new DataPoint(_Series1.DataPoint(i).x , (340*_Series1.DataPoint(i-9).y -255*_Series1.DataPoint(i-8).y
					-420*_Series1.DataPoint(i-7).y - 290*_Series1.DataPoint(i-6).y + 18*_Series1.DataPoint(i-5).y + 405 *_Series1.DataPoint(i-4).y + 790 *
					_Series1.DataPoint(i-3).y +1110 *_Series1.DataPoint(i-2).y+1320 *_Series1.DataPoint(i-1).y +1393 *_Series1.DataPoint(i).y +1320 *
					_Series1.DataPoint(i+1).y +1110 *_Series1.DataPoint(i+2).y+790 *_Series1.DataPoint(i+3).y+405 *_Series1.DataPoint(i+4).y+18 *
					_Series1.DataPoint(i+5).y-290 *_Series1.DataPoint(i+6).y-420 *_Series1.DataPoint(i+7).y-255 *_Series1.DataPoint(i+8).y+340 * _Series1.DataPoint(i+9).y)/7429);
				else if(_Value==10)p[i] = new DataPoint(_Series1.DataPoint(i).x , (11628*_Series1.DataPoint(i-10).y - 6460*_Series1.DataPoint(i-9).y
					- 13005*_Series1.DataPoint(i-8).y - 11220 * _Series1.DataPoint(i-7).y - 3940 * _Series1.DataPoint(i-6).y + 6378 *_Series1.DataPoint(i-5).y +
					17655 * _Series1.DataPoint(i-4).y + 28190*_Series1.DataPoint(i-3).y + 36660* _Series1.DataPoint(i-2).y + 42120 * _Series1.DataPoint(i-1).y +
					44003 * _Series1.DataPoint(i).y + 42120* _Series1.DataPoint(i+1).y + 36660* _Series1.DataPoint(i+2).y + 28190 * _Series1.DataPoint(i+3).y + 
					17655* _Series1.DataPoint(i+4).y+6378*_Series1.DataPoint(i+5).y - 3940*_Series1.DataPoint(i+6).y - 11220 * _Series1.DataPoint(i+7).y -
					13005* _Series1.DataPoint(i+8).y-6460*_Series1.DataPoint(i+9).y+11628*_Series1.DataPoint(i+10).y)/260015);
				else if(_Value==11)p[i] = new DataPoint(_Series1.DataPoint(i).x , (285*_Series1.DataPoint(i-11).y-114*_Series1.DataPoint(i-10).y
					-285*_Series1.DataPoint(i-9).y-285*_Series1.DataPoint(i-8).y-165*_Series1.DataPoint(i-7).y+30*_Series1.DataPoint(i-6).y+261*_Series1.DataPoint(i-5).y
					+495*_Series1.DataPoint(i-4).y+705*_Series1.DataPoint(i-3).y+870*_Series1.DataPoint(i-2).y+975*_Series1.DataPoint(i-1).y+1011*_Series1.DataPoint(i).y
					+975*_Series1.DataPoint(i+1).y+870*_Series1.DataPoint(i+2).y+705*_Series1.DataPoint(i+3).y+495*_Series1.DataPoint(i+4).y+261*_Series1.DataPoint(i+5).y
					+30*_Series1.DataPoint(i+6).y-165*_Series1.DataPoint(i+7).y-285*_Series1.DataPoint(i+8).y-285*_Series1.DataPoint(i+9).y-114*_Series1.DataPoint(i+10).y
					+285*_Series1.DataPoint(i+11).y)/6555);
				else if(_Value==12)p[i] = new DataPoint(_Series1.DataPoint(i).x , (1265 * _Series1.DataPoint(i-12).y -345*_Series1.DataPoint(i-11).y
					- 1122 * _Series1.DataPoint(i-10).y - 1255* _Series1.DataPoint(i-9).y - 915 * _Series1.DataPoint(i-8).y - 255 * _Series1.DataPoint(i-7).y + 590 *_Series1.DataPoint(i-6).y +
					1503* _Series1.DataPoint(i-5).y + 2385 *_Series1.DataPoint(i-4).y + 3155 *_Series1.DataPoint(i-3).y + 3750 *_Series1.DataPoint(i-2).y + 
					4125 *_Series1.DataPoint(i-1).y + 4253 *_Series1.DataPoint(i).y + 4125 *_Series1.DataPoint(i+1).y + 3750 *_Series1.DataPoint(i+2).y +
					3155 *_Series1.DataPoint(i+3).y + 2385 *_Series1.DataPoint(i+4).y + 1503 *_Series1.DataPoint(i+5).y + 590 *_Series1.DataPoint(i+6).y -
					255 *_Series1.DataPoint(i+7).y - 915 * _Series1.DataPoint(i+8).y - 1255 *_Series1.DataPoint(i+9).y - 1122 *_Series1.DataPoint(i+10).y -
					345* _Series1.DataPoint(i+11).y + 1265 * _Series1.DataPoint(i+12).y)/30015);
			}
			// Tail block: the last _Value points all take the mean of their own y values, just as
			// the head block does.
			s=0;
			for(int i=_Series1.PointsCount - (int)_Value; i < _Series1.PointsCount; i++)
				s+= _Series1.DataPoint(i).y;
			s/=_Value;
			for(int i=_Series1.PointsCount - (int)_Value;i<_Series1.PointsCount;i++)
				p[i] = new DataPoint(_Series1.DataPoint(i).x , s);
			_Result = new DataSeries(p);
		}
		public void SG_smooth()
		{
			DataPoint[] p = new DataPoint[_Series1.PointsCount];
			if(_Value < 3)_Value = 3;
			else if(_Value >12)_Value=12;
			double s=0;
			for(int i=0; i < _Value; i++)
				s+= _Series1.DataPoint(i).y;
			s/=_Value;
			for(int i=0;i<_Value;i++)
				p[i] = new DataPoint(_Series1.DataPoint(i).x , s);
			for(int i=0;i<_Series1.PointsCount - (int)_Value*2;i++)
			{
				for(int j=0;j<_Value*2;j++)
				{
				}
			}
		}
		/// <summary>
		/// Gives, per bin of _Value points, the root-mean-square deviation of y from that bin's
		/// mean, placed at the bin's first x. For a bin with y = 1, 2, 3, the mean is 2 and the
		/// result is sqrt(2/3) ≈ 0.816.
		/// </summary>
		public void StdDevOf()
		{
			// A bin at least as long as the series is reduced to the series length, so the whole
			// series forms one bin.
			if(_Value >= _Series1.PointsCount)
			{
				_Value = _Series1.PointsCount;
				SelfOp ave = new SelfOp(SelfOp.AVERAGE_ALL , _Series1);
				double Ave = ((DataSeries)(ave.Result())).DataPoint(0).y;
				ArrayList arr = new ArrayList();
				for(int i=0;i<_Series1.PointsCount;i++)
				{
					arr.Add(new DataPoint((double)i , Ave));
				}
				_Result = new DataSeries((DataPoint[])arr.ToArray(typeof(DataPoint)));
			}
			// SmAverageKeepPts fills _Result with each point's bin mean, which the deviation loop
			// below reads index by index; this replaces any series assigned above.
			SmAverageKeepPts();
			ArrayList arr2 = new ArrayList();
			// A _Value of zero leaves the empty series that SmAverageKeepPts set.
			if(_Value==0) return;
			int PointsPerBin = _Series1.PointsCount/(int)_Value;
			int Remainder = _Series1.PointsCount % (int)_Value;
			for(int i=0;i<PointsPerBin;i++)
			{
				double s=0;
				int extra =0;
				// Leftover points join the last full bin, which matches how SmAverageKeepPts forms
				// its bins, so each point is compared with the mean of its own bin.
				if(i==PointsPerBin - 1) extra=Remainder;
				for(int j=0;j < (int)_Value + extra;j++)
				{
					s+=Math.Pow(_Series1.DataPoint(i*(int)_Value + j).y - _Result.DataPoint(i*(int)_Value + j).y , 2);
				}				
				s/=(int)_Value + extra;
				s=Math.Sqrt(s);
				arr2.Add(new DataPoint(_Series1.DataPoint(i*(int)_Value).x , s));
			}
			// Runs only when the series is shorter than one bin, which the clamp above normally
			// rules out.
			if(PointsPerBin==0 && Remainder>0)
			{
				double s=0;
				for(int j=0;j<Remainder;j++)
					s+=Math.Pow(_Series1.DataPoint(_Series1.PointsCount-j - 1).y - _Result.DataPoint(_Series1.PointsCount - j - 1).y , 2);
				s/=Remainder;
				s=Math.Sqrt(s);
				arr2.Add(new DataPoint(_Series1.DataPoint(_Series1.PointsCount - Remainder).x , s));
			}
			_Result = new DataSeries((DataPoint[])arr2.ToArray(typeof(DataPoint)));
		}
		/// <summary>
		/// Replaces each y with the mean of its bin and keeps every x, so the output has as many
		/// points as the input. With 10 points and _Value 3, the bins are 0–2, 3–5 and 6–9, and the
		/// leftover point joins the last bin.
		/// </summary>
		public void SmAverageKeepPts()
		{
			DataPoint[] p = new DataPoint[_Series1.PointsCount];
			// A _Value of zero would divide by zero, so it returns an empty series instead.
			if(_Value==0) {_Result=new DataSeries(); return;}
			int PointsPerBin = p.Length/(int)_Value;
			int Remainder = p.Length % (int)_Value;
			for(int i=0;i<PointsPerBin;i++)
			{
				double s=0;
				int extra =0;
				// Only the last bin takes the Remainder points, so that bin's mean and write loop
				// run over _Value + Remainder indexes.
				if(i==PointsPerBin - 1) extra=Remainder;
				for(int j=0;j < (int)_Value + extra;j++)
				{
					s+=_Series1.DataPoint(i*(int)_Value + j).y;
				}
				s/=(int)_Value + extra;
				for(int k=0; k < (int)_Value + extra;k++)
				{
					p[i*(int)_Value + k]=new DataPoint(_Series1.DataPoint(i*(int)_Value + k).x , s);
				}
			}
			// If the series is shorter than one bin, no bin loop runs, and this branch averages
			// all the points into a single level.
			if(Remainder>0 && PointsPerBin==0)
			{
				double s=0;
				for(int j=0;j<Remainder;j++)
					s+=_Series1.DataPoint(_Series1.PointsCount-j - 1).y;
				s/=Remainder;
				for(int y=_Series1.PointsCount - Remainder;y<_Series1.PointsCount;y++)
				{
					p[y]=new DataPoint(_Series1.DataPoint(y).x , s);
				}
			}
			_Result=new DataSeries(p);
		}
		/// <summary>
		/// Turns each bin into a flat step drawn by two points at the bin's first x and last x,
		/// both at the bin mean. With 10 points and _Value 3, this gives 6 points, and the last bin
		/// covers indexes 6 to 9.
		/// </summary>
		public void AverageOf()
		{
			ArrayList arr = new ArrayList();
			if(_Value==0) {_Result=new DataSeries(); return;}
			int PointsPerBin = _Series1.PointsCount/(int)_Value;
			int Remainder = _Series1.PointsCount % (int)_Value;
			for(int i=0;i<PointsPerBin;i++)
			{
				double s=0;
				int extra =0;
				if(i==PointsPerBin - 1) extra=Remainder;
				for(int j=0;j < (int)_Value + extra;j++)
				{
					s+=_Series1.DataPoint(i*(int)_Value + j).y;
				}
				s/=(int)_Value + extra;
				arr.Add(new DataPoint(_Series1.DataPoint(i*(int)_Value).x , s));
				// The step's right edge uses index (i+1)·_Value − 1 + extra, so the widened last
				// bin ends on the final point.
				arr.Add(new DataPoint(_Series1.DataPoint((i+1)*(int)_Value - 1 + extra).x , s));
			}
			if(PointsPerBin==0 && Remainder>0)
			{
				double s=0;
				for(int j=0;j<Remainder;j++)
					s+=_Series1.DataPoint(_Series1.PointsCount-j - 1).y;
				s/=Remainder;
				arr.Add(new DataPoint(_Series1.DataPoint(_Series1.PointsCount - Remainder).x , s));
				arr.Add(new DataPoint(_Series1.DataPoint(_Series1.PointsCount - 1).x , s));
			}
			_Result=new DataSeries((DataPoint[])arr.ToArray(typeof(DataPoint)));
		}
		/// <summary>
		/// Applies ADD, SUB, MUL or DIV with the constant _Value to every y and keeps the x values.
		/// </summary>
		public void Arithmetic()
		{
			DataPoint[] p = new DataPoint[_Series1.PointsCount];
			for(int i=0;i<p.Length;i++)
			{
				switch(_OpId)
				{
					case ADD:
						p[i]=new DataPoint(_Series1.DataPoint(i).x , _Series1.DataPoint(i).y + _Value);
						break;
					case SUB:
						p[i]=new DataPoint(_Series1.DataPoint(i).x , _Series1.DataPoint(i).y - _Value);
						break;
					case MUL:
						p[i]=new DataPoint(_Series1.DataPoint(i).x , _Series1.DataPoint(i).y * _Value);
						break;
					case DIV:
						// Dividing by a _Value of zero gives infinity or NaN rather than an
						// exception, since the values are double.
						p[i]=new DataPoint(_Series1.DataPoint(i).x , _Series1.DataPoint(i).y / _Value);
						break;
				} 
			}
			_Result=new DataSeries(p);
		}
		/// <summary>
		/// For each point, l is the mean of midpoints (y[j]+y[i])/2 over the _Value points before
		/// it, and r is the same over the _Value points after it; the output is (l+r)/2. With
		/// _Value 1, y = [0, 3, 6] and i = 1: l = 2.25, r = 3.75, result 3.
		/// </summary>
		public void SmBrarevel()
		{
			DataPoint[] p = new DataPoint[_Series1.PointsCount];
			for(int i=0;i<_Series1.PointsCount;i++)
			{
				double l=0;
				int counter=0;
				for(int j=i-(int)_Value ; j<=i ; j++ )
				{
					// Near the start, j jumps to 0 and then counts up normally, so the left window
					// simply shortens to indexes 0 to i.
					if(j<0)j=0;
					// This updates a running mean: multiplying by counter rebuilds the previous
					// sum before the new term is added and the total divided by counter+1.
					l= counter*l  + (_Series1.DataPoint(j).y + _Series1.DataPoint(i).y)/2  ;
					l/=(counter+1);
					counter++;
				}
				double r=0;
				counter=0;
				bool f=false;
				for(int j=i ; j<=i+(int)_Value ; j++ )
				{
					// Past the end, j is pinned to the last index, which is included once more
					// before the loop stops.
					if(j>=p.Length) {j=p.Length-1;f=true;}
					r= counter*r  + (_Series1.DataPoint(j).y + _Series1.DataPoint(i).y)/2  ;
					r/=(counter+1);
					counter++;
					if(f)break;
				}
				p[i]=new DataPoint(_Series1.DataPoint(i).x ,(l+r)/2 ) ;
			}
			_Result=new DataSeries(p); 
		}
		/// <summary>
		/// Runs SmBrarevel, then replaces each block of _Value smoothed points with a straight line
		/// through the block's first and last smoothed points.
		/// </summary>
		public void SmBrarevel2()
		{
			DataPoint[] p = new DataPoint[_Series1.PointsCount];
			SmBrarevel();
			DataSeries mid_res = _Result.Clone();
			bool flag = false;
			for(int i=0;i<_Series1.PointsCount;)
			{ 
				// The final block is pulled back so that it ends on the last point and overlaps
				// the block before it; with 10 points and _Value 4, the blocks start at 0, 4 and
				// then 6 instead of 8.
				if(i>_Series1.PointsCount-_Value)
				{
					i=_Series1.PointsCount-(int)_Value;
					flag=true;
				}
				// The slope comes from the block's two end points, so each block's line passes
				// exactly through both of them.
				double slope =	(mid_res.DataPoint(i+(int)_Value-1).y - mid_res.DataPoint(i).y)/(mid_res.DataPoint(i+(int)_Value-1).x - mid_res.DataPoint(i).x);
				for(int j=0;j<_Value;j++)
					p[i+j]=new DataPoint(mid_res.DataPoint(i+j).x,(mid_res.DataPoint(i).y+(mid_res.DataPoint(i+j).x-mid_res.DataPoint(i).x)*slope));
				
				if(flag)break;
				i+=(int)_Value;
			}
			_Result= new DataSeries(p);
		}
		/// <summary>
		/// Centred moving average over 2·_Value+1 points, with the first and last _Value points
		/// each set to the flat mean of their own group.
		/// </summary>
		public void SmMAverage()
		{
			DataPoint[] p = new DataPoint[_Series1.PointsCount];
			double s=0;
			for(int i=0;i<(int)_Value;i++)
				s+=_Series1.DataPoint(i).y;
			s/=(int)_Value;
			for(int i=0;i<(int)_Value;i++)
				p[i]=new DataPoint(_Series1.DataPoint(i).x,s);
			// Only indexes whose full window fits inside the series are averaged here; the ends
			// are handled by the flat blocks.
			for(int i=(int)_Value ; i < p.Length - (int) _Value ; i++)
			{
				double average=0;
				for(int j=i-(int)_Value;j<=i+(int)_Value;j++ )
				{
					average+=_Series1.DataPoint(j).y;
				}
				// With _Value 2, each interior point becomes the mean of y[i-2] to y[i+2], so the
				// sum is divided by 5.
				average/=((int)_Value*2+1);
				p[i]=new DataPoint(_Series1.DataPoint(i).x,average);
			}
			s=0;
			for(int i = p.Length-(int)_Value ; i < p.Length ; i++)
				s+=_Series1.DataPoint(i).y;
			s/=(int)_Value;
			for(int i = p.Length-(int)_Value ; i < p.Length ; i++)
				p[i]=new DataPoint(_Series1.DataPoint(i).x , s);								
			_Result=new DataSeries(p);
		}
		/// <summary>
		/// Reduces the series to one point per bin of _Value points, placed at the bin's mean x
		/// with its mean y; the leftover points form one extra point. With 10 points and _Value 3,
		/// this gives 4 points.
		/// </summary>
		public void SmAverage()
		{
			if(_Value==0) {_Result=new DataSeries(); return;}
			int PointsPerBin = _Series1.PointsCount/(int)_Value;
			int Remainder = _Series1.PointsCount % (int)_Value;
			DataPoint[] p;
			// The array has room for the extra leftover point only when Remainder is nonzero.
			if(Remainder>0)
				p = new DataPoint[PointsPerBin + 1];
			else
				p = new DataPoint[PointsPerBin ];

			for(int i=0;i<PointsPerBin;i++)
			{
				double s=0;
				double sd=0;
				for(int j=0;j < (int)_Value;j++)
				{
					s+=_Series1.DataPoint(i*(int)_Value + j).y;
					sd+=_Series1.DataPoint(i*(int)_Value + j).x;
				}
				s/=(int)_Value;
				sd/=(int)_Value;
				p[i]=new DataPoint(sd , s);
			}
			// The leftover point takes the mean y of the last Remainder points but the x of the
			// first of them, not their mean x.
			if(Remainder>0)
			{
				double s=0;
				for(int j=0;j<Remainder;j++)
					s+=_Series1.DataPoint(_Series1.PointsCount-j - 1).y;
				s/=Remainder;
				p[p.Length-1]=new DataPoint(_Series1.DataPoint(_Series1.PointsCount-Remainder).x , s);
			}
			_Result=new DataSeries(p);
		}
	
		/// <summary>
		/// Returns the series the last worker produced, typed as object, so callers cast it to
		/// DataSeries.
		/// </summary>
		public override object Result()
		{
			return _Result;
		}
	}
}
