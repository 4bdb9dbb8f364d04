/*
 * Single-series transforms and statistics on DataSeries. The constructor stores one input series
 * and an integer operation id, then runs DoOp at once. DoOp matches the id against the constants
 * and calls one method, which builds a new DataSeries in _Result that callers read back through
 * Result. Several operations build on others by constructing nested SelfOp instances: peak
 * detection takes the DIFF of the input, then AVERAGE_ALL or PTDELTA of the peaks. Most point-wise
 * transforms keep the input x values, while sum, average, stddev and frequency return a two-point
 * horizontal line spanning the first and last x.
 */
using System;
using System.Collections;

namespace DataViewer
{
	public class SelfOp:Op
	{
		/// <summary>
		/// Operation ids passed to the constructor and matched by the if-chain in DoOp.
		/// </summary>
		public const int DIFF=10;
		public const int INT=20;
		public const int POW=30;
		public const int PTDEV=31;
		public const int FILTER_SPIKES=200;
		public const int REGRESSION_LINE=220;
		public const int DUPLICATE=230;
		public const int TOBARCHART=240;
		public const int BARTODATACHART=250;
		public const int COMPENSATIONPT=260;
		public const int PTDELTA=270;
		public const int SQRT=280;
		public const int ABS=290;
		public const int TOFREQUENCY=300;
		public const int FROMFREQUENCY=400;
		public const int FREQUENCY=500;
		public const int AVERAGE_ALL=600;
		public const int STDDEV_ALL=700;
		public const int SUM_ALL=800;
		public const int ALL_PEAKS=900;
		public const int NEGATIVE_PEAKS=1000;
		public const int POSITIVE_PEAKS=1100;
		public const int PEAKS_XS=1200;
		public const int AVERAGE_PEAK_AMPLITUDE=1300;
		public const int AVERAGE_PEAK_PHASE=1400;

		/// <summary>
		/// Runs the operation inside the constructor, so Result is ready as soon as the object
		/// exists; the nested SelfOp calls in this class depend on that.
		/// </summary>
		public SelfOp(int OpID,DataSeries series)
		{
			this._Series1=series;
			this._OpId=OpID;
			this.DoOp();
		}
		/// <summary>
		/// Each branch returns right after its method, so exactly one operation runs; an id
		/// matching none of the checks leaves _Result as it was.
		/// </summary>
		public override void DoOp()
		{
			if (this._OpId == DIFF)
			{
				Diff();
				return;
			}

			if (this._OpId == PTDEV)
			{
				PTDev();
				return;
			}

			if (this._OpId == INT)
			{
				Integrate();
				return;
			}

			if (this._OpId == FILTER_SPIKES)
			{
				FilterSpikes();
				return;
			}

			if (this._OpId == REGRESSION_LINE)
			{
				RLine();
				return;
			}

			if (this._OpId == DUPLICATE)
			{
				Duplicate();
				return;
			}

			if(this._OpId == TOBARCHART)
			{
				ToBarChart();
				return;
			}

			if(this._OpId == BARTODATACHART)
			{
				BarToDataChart();
				return;
			}

			if(this._OpId == COMPENSATIONPT)
			{
				CompensationPt();
				return;
			}

			if(this._OpId == PTDELTA)
			{
				PtDelta();
				return;
			}

			if(this._OpId == SQRT)
			{
				Sqrt();
				return;
			}

			if(this._OpId == ABS)
			{
				Abs();
				return;
			}

			if(this._OpId == TOFREQUENCY)
			{
				ToFrequency();
				return;
			}

			if(this._OpId == FROMFREQUENCY)
			{
				FromFrequency();
				return;
			}

			if(this._OpId == FREQUENCY)
			{
				Frequency();
				return;
			}

			if(this._OpId == AVERAGE_ALL)
			{
				AverageAll();
				return;
			}

			if(this._OpId == STDDEV_ALL)
			{
				StddevAll();
				return;
			}

			if(this._OpId == SUM_ALL)
			{
				SumAll();
				return;
			}

			if(this._OpId == ALL_PEAKS)
			{
				AllPeaks();
				return;
			}

			if(this._OpId == POSITIVE_PEAKS)
			{
				PositivePeaks();
				return;
			}

			if(this._OpId == NEGATIVE_PEAKS)
			{
				NegativePeaks();
				return;
			}

			if(this._OpId == AVERAGE_PEAK_AMPLITUDE)
			{
				AveragePeakAmplitude();
				return;
			}

			if(this._OpId == AVERAGE_PEAK_PHASE)
			{
				AveragePeakPhase();
				return;
			}

			if(this._OpId == SORT_INCREMENTAL_X_BUT_ASIS_Y_VALUE_SERIAL)
			{
				SortIncrementalX();
				return;
			}
		}

		/// <summary>
		/// Despite the name, the result is the PTDELTA of all peaks in index order, i.e. the y
		/// change between consecutive peaks, not a single average.
		/// </summary>
		private void AveragePeakAmplitude()
		{
			// Firstly get all the peaks
			DataSeries Negative;
			DataSeries Positive;
			DataSeries All;
			DataSeries AveragePeakAmplitude;
			DataSeries AveragePeakPhase;
			
			GetAllPeaks(out Negative,out Positive,out All,out AveragePeakAmplitude,out AveragePeakPhase);
		
			// With two or more peaks the nested PTDELTA gives per-peak differences; for peaks with
			// y values 5, -3, 4 it yields 8 at the first peak x, then -8 and 7 at the next two.
			if((All !=null) && (All.PointsCount>1))
			{
				SelfOp x=new SelfOp(PTDELTA,All);
				this._Result=(DataSeries)x.Result();
				return;
			}

			if ((All==null)||(All.PointsCount==0))
			{
				this._Result=new DataSeries();
				return;
			}

			// A single peak has no neighbour to subtract from, so the peak itself is returned
			// unchanged.
			if(All.PointsCount==1)
			{
				this._Result=All;

			}

		}

		/// <summary>
		/// Same flow as AveragePeakAmplitude, but PTDELTA runs on the series returned by XSeries of
		/// the peaks, so the deltas come from that series rather than from the peak y values.
		/// </summary>
		private void AveragePeakPhase()
		{
			// Firstly get all the peaks
			DataSeries Negative;
			DataSeries Positive;
			DataSeries All;
			DataSeries AveragePeakAmplitude;
			DataSeries AveragePeakPhase;
			
			GetAllPeaks(out Negative,out Positive,out All,out AveragePeakAmplitude,out AveragePeakPhase);
		
			if((All !=null) && (All.PointsCount>1))
			{
				SelfOp x=new SelfOp(PTDELTA,All.XSeries());
				this._Result=(DataSeries)x.Result();
				return;
			}

			if ((All==null)||(All.PointsCount==0))
			{
				this._Result=new DataSeries();
				return;
			}

			if(All.PointsCount==1)
			{
				this._Result=All;

			}

		}

		/// <summary>
		/// Returns positive and negative peaks together in index order, or an empty series when
		/// none are found.
		/// </summary>
		private void AllPeaks()
		{
			// Firstly get all the peaks
			DataSeries Negative;
			DataSeries Positive;
			DataSeries All;
			DataSeries AveragePeakAmplitude;
			DataSeries AveragePeakPhase;
			
			GetAllPeaks(out Negative,out Positive,out All,out AveragePeakAmplitude,out AveragePeakPhase);

			if (All!=null)
			{
				this._Result=All;
				return;
			}

			this._Result=new DataSeries();
		}

		private void PositivePeaks()
		{
			// Firstly get all the peaks
			DataSeries Negative;
			DataSeries Positive;
			DataSeries All;
			DataSeries AveragePeakAmplitude;
			DataSeries AveragePeakPhase;
			
			GetAllPeaks(out Negative,out Positive,out All,out AveragePeakAmplitude,out AveragePeakPhase);

			// GetAllPeaks gives null rather than an empty series when there are no peaks, so it is
			// swapped for an empty one here.
			if (Positive!=null)
			{
				this._Result = Positive;
				return;
			}

			this._Result=new DataSeries();
		}

		private void NegativePeaks()
		{
			// Firstly get all the peaks
			DataSeries Negative;
			DataSeries Positive;
			DataSeries All;
			DataSeries AveragePeakAmplitude;
			DataSeries AveragePeakPhase;
			
			GetAllPeaks(out Negative,out Positive,out All,out AveragePeakAmplitude,out AveragePeakPhase);

			if (Negative!=null)
			{
				this._Result = Negative;
				return;
			}

			this._Result=new DataSeries();
		}

		/// <summary>
		/// Finds local extrema by the sign change of the DIFF slope series. Each peak is cloned
		/// from the original input, so peaks carry original x and y. Negative, Positive and All are
		/// null when their lists are empty. The two average outputs are computed from positive
		/// peaks only, as two-point AVERAGE_ALL lines.
		/// </summary>
		public void GetAllPeaks(	out DataSeries Negative,
									out DataSeries Positive,
									out DataSeries All,
									out DataSeries AveragePeakAmplitude,
									out DataSeries AveragePeakPhase)
		{
			// The DIFF result holds, at index i, the slope of the interval ending at point i, and
			// at index 0 a copy of the first slope.
			SelfOp d1=new SelfOp(DIFF,this._Series1);
			
			DataSeries Series=(DataSeries)d1.Result();

			ArrayList PositivePeaks=new ArrayList();
			ArrayList NegativePeaks=new ArrayList();
			ArrayList AllPeaks=new ArrayList();

			
			
			// Point i is a maximum when the slope into it is positive and the slope out of it is
			// negative. Comparisons are strict, so a flat top with a zero slope is not reported.
			// Index 0 can never match, because its slope equals the one at index 1, and the last
			// point is never examined.
			for(int i=0;i<Series.PointsCount-1;i++)
			{
				
				// Check if is a positive peak
				if((Series.DataPoint(i).y > 0 ) && (Series.DataPoint(i+1).y<0))
				{
					PositivePeaks.Add(this._Series1.DataPoint(i).Clone());
					AllPeaks.Add(this._Series1.DataPoint(i).Clone());
				}

				// Check if is a negative peak
				if((Series.DataPoint(i).y < 0 ) && (Series.DataPoint(i+1).y>0))
				{
					NegativePeaks.Add(this._Series1.DataPoint(i).Clone());
					AllPeaks.Add(this._Series1.DataPoint(i).Clone());					
				}
			}

			if (NegativePeaks.Count>0) 
			{
				Negative=new DataSeries((DataPoint[])NegativePeaks.ToArray(typeof(DataPoint)),"Negative Peaks");
				
			}
			else
			{
				Negative=null;
				
			}

			// d2 averages the series from XSeries of the positive peaks and d3 averages the peaks
			// themselves; both come back as two-point lines.
			if (PositivePeaks.Count>0) 
			{
				Positive=new DataSeries((DataPoint[])PositivePeaks.ToArray(typeof(DataPoint)),"Positive Peaks");
				DataSeries PeakPositions=Positive.XSeries();
				SelfOp d2=new SelfOp(AVERAGE_ALL,PeakPositions);
				SelfOp d3=new SelfOp(AVERAGE_ALL,Positive);

				AveragePeakAmplitude=(DataSeries)d3.Result();
				AveragePeakPhase=(DataSeries)d2.Result();


				
			}
			else
			{
				Positive=null;
				AveragePeakAmplitude=null;
				AveragePeakPhase=null;
				
			}

			if (AllPeaks.Count>0) 
			{
				All=new DataSeries((DataPoint[])AllPeaks.ToArray(typeof(DataPoint)),"All Peaks");
			}
			else
			{
				All=null;
			}
		
		
		
		}
		/// <summary>
		/// Delegates to SingleOp with a window equal to the whole series, takes the first y of its
		/// result, and draws it as a horizontal line from the first to the last x.
		/// </summary>
		public void StddevAll()
		{
			SingleOp s1=new SingleOp(SingleOp.STDDEV_OF,this._Series1,this._Series1.PointsCount);
			DataSeries Series=(DataSeries)s1.Result();

			DataPoint[] ResultSeries=new DataPoint[2];
			ResultSeries[0]=new DataPoint(this._Series1.DataPoint(0).x,Series.DataPoint(0).y);
			ResultSeries[1]=new DataPoint(this._Series1.DataPoint(this._Series1.PointsCount-1).x,Series.DataPoint(0).y);
			this._Result=new DataSeries(ResultSeries," Stddev"+this._Series1.Name);
		}

		/// <summary>
		/// The accumulator named mean holds the plain sum here, since it is never divided.
		/// </summary>
		public void SumAll()
		{
			double mean=0;

			for (int loop=0;loop<this._Series1.PointsCount;loop++)
			{
				mean=mean+this._Series1.DataPoint(loop).y;
			}


			DataPoint[] SumSeries=new DataPoint[2];
			SumSeries[0]=new DataPoint(this._Series1.DataPoint(0).x,mean);
			SumSeries[1]=new DataPoint(this._Series1.DataPoint(this._Series1.PointsCount-1).x,mean);
			this._Result=new DataSeries(SumSeries,this._Series1.Name);
		}

		public void AverageAll()
		{
			double mean=0;

			for (int loop=0;loop<this._Series1.PointsCount;loop++)
			{
				mean=mean+this._Series1.DataPoint(loop).y;
			}

			// An empty series gives 0/0, which is NaN in double arithmetic rather than an
			// exception.
			mean=mean/this._Series1.PointsCount;

			DataPoint[] MeanSeries=new DataPoint[2];
			MeanSeries[0]=new DataPoint(this._Series1.DataPoint(0).x,mean);
			MeanSeries[1]=new DataPoint(this._Series1.DataPoint(this._Series1.PointsCount-1).x,mean);
			this._Result=new DataSeries(MeanSeries,this._Series1.Name);
		}

		public void ToFrequency()
		{
		}

		/// <summary>
		/// Divides the point count, not the interval count, by the x span: 11 points from x=0 to
		/// x=5 give 11/5 = 2.2.
		/// </summary>
		public void Frequency()
		{
			// Get a complete period
			double Period=this._Series1.DataPoint(this._Series1.PointsCount-1).x-this._Series1.DataPoint(0).x;

			// Get the number of points
			double NumberOfPoints=(double)this._Series1.PointsCount;


			double TheFrequency=NumberOfPoints/Period;

			DataPoint[] FrequencySeries=new DataPoint[2];
			FrequencySeries[0]=new DataPoint(this._Series1.DataPoint(0).x,TheFrequency);
			FrequencySeries[1]=new DataPoint(this._Series1.DataPoint(this._Series1.PointsCount-1).x,TheFrequency);

			this._Result=new DataSeries(FrequencySeries,this._Series1.Name);
		}

		public void FromFrequency()
		{

		}

		public void Abs()
		{
			DataPoint[] AbsSeries= new DataPoint[this._Series1.PointsCount];

			for (int i=0;i<this._Series1.PointsCount;i++)
			{			
				double y=0;

				y=System.Math.Abs(this._Series1.DataPoint(i).y);
				AbsSeries[i]=new DataPoint(this._Series1.DataPoint(i).x,y);
				
			}
			this._Result=new DataSeries(AbsSeries);
		}

		public void Sqrt()
		{
			DataPoint[] SqrtSeries= new DataPoint[this._Series1.PointsCount];

			for (int i=0;i<this._Series1.PointsCount;i++)
			{			
				double y=0;

				// Values of zero or below map to 0, so Math.Sqrt never returns NaN here.
				if(this._Series1.DataPoint(i).y > 0)
					y=System.Math.Sqrt(this._Series1.DataPoint(i).y);
				SqrtSeries[i]=new DataPoint(this._Series1.DataPoint(i).x,y);
				
			}
			this._Result=new DataSeries(SqrtSeries);
		}
		/// <summary>
		/// Like Diff, but stores only the y change. Point 0 and point 1 both get the first change,
		/// and point i+1 gets y[i+1]-y[i]. Fewer than two points returns an empty series.
		/// </summary>
		public void PtDelta()
		{
			if(this._Series1.PointsCount<2)
			{
				this._Result=new DataSeries();
				return;
			}

			DataPoint[] DiffSeries= new DataPoint[this._Series1.PointsCount];

			for (int i=0;i<this._Series1.PointsCount-1;i++)
			{			
				double deltaY=this._Series1.DataPoint(i+1).y-this._Series1.DataPoint(i).y;
				
				if (i==0)
				{
					DiffSeries[0]=new DataPoint(this._Series1.DataPoint(0).x,deltaY);
				}
				
				DiffSeries[i+1]=new DataPoint(this._Series1.DataPoint(i+1).x,deltaY);
				
			}
			this._Result=new DataSeries(DiffSeries);
		}
		/// <summary>
		/// Locates the first step where y goes from non-positive to non-negative and linearly
		/// interpolates the x where y crosses zero. Returns one point with x=1 and the crossing x
		/// as its y, or (0,-1) when no crossing exists.
		/// </summary>
		public void CompensationPt()
		{
			// first, find the location in which the transition between negative and positive occurs. Last negative, first positive
			DataPoint[] CompPtSeries= new DataPoint[1];

			bool foundit=false;

			for (int i=0;i<this._Series1.PointsCount-1;i++)
			{			
				if ((this._Series1.DataPoint(i).y <= 0) && (this._Series1.DataPoint(i+1).y >=0))
				{
					DataPoint negative=this._Series1.DataPoint(i);
					DataPoint positive=this._Series1.DataPoint(i+1);

					double xdelta=positive.x-negative.x;
					// The ratio of the magnitudes |yn/yp| picks the side to interpolate from.
					// Example: (2,-1) then (4,3) gives a ratio of 1/3, so the crossing is at 2 +
					// 2*(1/3)/(4/3) = 2.5.
					double ChangeDivider=System.Math.Abs(negative.y/positive.y);

					if (ChangeDivider<1)
					{
						CompPtSeries[0]=new DataPoint(1,negative.x+System.Math.Abs(xdelta)*ChangeDivider/(1+ChangeDivider));
					}
					else
					{
						// Interpolating back from the positive point with the inverse ratio. If
						// positive.y is 0 the ratio is infinite, its inverse is 0, and the result
						// is positive.x exactly.
						CompPtSeries[0]=new DataPoint(1,positive.x-System.Math.Abs(xdelta)*(1/ChangeDivider)/(1+1/ChangeDivider));
					}
					foundit=true;
					break;
				}
				
			}
			
			if (foundit==false)
			{
				CompPtSeries[0]=new DataPoint(0,-1);
			}

			this._Result=new DataSeries(CompPtSeries,this._Series1.Name+" Rubisco Compensation Pt");
		}
		/// <summary>
		/// Builds a step chart in which each point holds its y until the next x. (0,1),(1,3),(2,5)
		/// becomes (0,1),(1,1),(1,3),(2,3), so the last point's y is not drawn.
		/// </summary>
		public void ToBarChart()
		{
			ArrayList TempArray= new ArrayList();

			for (int i=0;i<(this._Series1.PointsCount - 1);i++)
			{// go to all the points

				TempArray.Add(new DataPoint(this._Series1.DataPoint(i).x,this._Series1.DataPoint(i).y));
				TempArray.Add(new DataPoint(this._Series1.DataPoint(i+1).x,this._Series1.DataPoint(i).y));
			
			}
			this._Result=new DataSeries((DataPoint[])TempArray.ToArray(typeof(DataPoint)));
		}

		/// <summary>
		/// Keeps every even index, which undoes ToBarChart. The step series above comes back as
		/// (0,1),(1,3), still without the last original point.
		/// </summary>
		public void BarToDataChart()
		{
			ArrayList TempArray=new ArrayList();

			for(int i=0; i<this._Series1.PointsCount; i+=2)
			{
				TempArray.Add(new DataPoint(this._Series1.DataPoint(i).x,this._Series1.DataPoint(i).y));
			}
			this._Result=new DataSeries((DataPoint[])TempArray.ToArray(typeof(DataPoint)));
		}

		/// <summary>
		/// Sorts only the x values and pairs them with y in the original index order. x 3,1,2 with
		/// y a,b,c becomes (1,a),(2,b),(3,c).
		/// </summary>
		public void SortIncrementalX()
		{
			double[] Xs=new double[this._Series1.PointsCount];
			for (int i=0;i<Xs.Length;i++)
				Xs[i]=this._Series1.DataPoint(i).x;
			Array.Sort(Xs);
			DataPoint[] Temp=new DataPoint[Xs.Length];
			for (int i=0;i<Xs.Length;i++)
				Temp[i]=new DataPoint(Xs[i],this._Series1.DataPoint(i).y);
			this._Result=new DataSeries(Temp);
		}

		/// <summary>
		/// Each point is emitted twice in a row as separate clones, so the result has 2n points.
		/// </summary>
		public void Duplicate()
		{
			DataPoint[] Temp = new DataPoint[this._Series1.PointsCount*2];

			for (int i=0;i<this._Series1.PointsCount;i++)
			{
				Temp[i*2]=this._Series1.DataPoint(i).Clone();
				Temp[i*2+1]=this._Series1.DataPoint(i).Clone();
			}

			this._Result=new DataSeries(Temp);
		}
		/// <summary>
		/// Least-squares fit: slope m = Sxy/Sxx and intercept yMean - m*xMean, evaluated at every
		/// original x. The name carries r^2 rounded to 4 places.
		/// </summary>
		public void RLine()
		{
			// Extract array
			DataPoint[] Temp=this._Series1.GetAllPoints();

			// calculate mean for x and y
			double xMean=0;
			double yMean=0;

			
			for (int i=0;i<Temp.Length;i++)
			{
				xMean=xMean+Temp[i].x;
				yMean=yMean+Temp[i].y;
			}

			
			xMean=xMean/Temp.Length;
			yMean=yMean/Temp.Length;

			// calculate the sum of mult deviations for y and x
		
			double m=0;		// slope
			double sumXdev_Ydev=0;
			double sumXdev2=0;

			for (int i=0;i<Temp.Length;i++)
			{
				sumXdev_Ydev=sumXdev_Ydev+(Temp[i].x-xMean)*(Temp[i].y-yMean);
				sumXdev2=sumXdev2+Math.Pow((Temp[i].x-xMean),2);
			}

			// If every x is equal, Sxx is 0 and the double division yields infinity or NaN rather
			// than throwing.
			m=sumXdev_Ydev/sumXdev2;

			DataPoint[] Line=new DataPoint[Temp.Length];

			for (int i=0; i<Line.Length; i++)
			{
				Line[i]=new DataPoint(Temp[i].x,yMean-m*xMean+m*Temp[i].x);
			}

			// Calculate R^2
			double r=0;
			// Calculate (Yi-Ymean)^2;
			// Calculate (Xi-Xmean)^2;
			double _Xdev2=0;
			double _Ydev2=0;
			double _XdevYdev=0;

			for (int i=0;i<Temp.Length;i++)
			{
				_Xdev2=_Xdev2+Math.Pow((Temp[i].x-xMean),2);
				_Ydev2=_Ydev2+Math.Pow((Temp[i].y-yMean),2);
				_XdevYdev=_XdevYdev+(Temp[i].x-xMean)*(Temp[i].y-yMean);
			}
			
			// r^2 = Sxy^2/(Sxx*Syy). For (0,1),(1,3),(2,5): Sxy=4, Sxx=2, Syy=8, giving 16/16 = 1
			// and the line y = 1+2x.
			r=_XdevYdev*_XdevYdev/(_Xdev2*_Ydev2);
			r=System.Math.Round(r,4);
			this._Result=new DataSeries(Line,this._Series1.Name+" r^2 = "+r);

		}
		/// <summary>
		/// Negative y values at either end become 0. An interior negative is replaced by the mean
		/// of the already filtered previous value and the next positive value, or by 0 if no
		/// positive value follows. Non-negative points pass through.
		/// </summary>
		public void FilterSpikes()
		{
			DataPoint[] Temp= new DataPoint[this._Series1.PointsCount];

			for (int i=0;i<this._Series1.PointsCount;i++)
			{
				DataPoint Tempo=this._Series1.DataPoint(i);

				if (Tempo.y < 0)
				{
					// replace the value between the first positive number before and after
					if ((i==0)||(i==this._Series1.PointsCount-1))
					{
						Tempo.y=0;		
						Temp[i]=Tempo;
					}
					else
					{
						
						
						// Temp[i-1] is always filled by the earlier iteration, so a run of
						// negatives chains off the previous replacement rather than the raw value.
						DataPoint Before=(DataPoint)Temp[i-1];

						for (int j=i+1;j<this._Series1.PointsCount;j++)
						{
							DataPoint After=this._Series1.DataPoint(j);
							if (After.y>0)
							{
								Temp[i]=new DataPoint(Tempo.x,((Before.y+After.y)/2));
								break;
							}
						}
					
						// if Temp[i] == nothing. 
						if (Temp[i]==null)
						{
							// Reached only when the search found no later positive y.
							Temp[i]=new DataPoint(Tempo.x,0);
						}

					}
				}
				else
				{
					Temp[i]=Tempo;
				}
				
			
			}
			this._Result=new DataSeries(Temp);
		}

		/// <summary>
		/// Each point j gets the trapezoid area of the interval to point j+1, not a running total.
		/// (0,2) then (2,4) gives (2+4)*2/2 = 6. The last point has no following interval, so its
		/// area is 0.
		/// </summary>
		public void Integrate()
		{
			
			DataPoint[] Temp = new DataPoint[this._Series1.PointsCount];

			for(int j=0;j<this._Series1.PointsCount-1;j++)
			{
				// Calculate the area of the trapezoid
				// Trapezoid = (b + B) * h /2
				// b is the before y
				// B is the after y
				// h = after x - before x
				// x0=x1
				Temp[j] = new DataPoint(this._Series1.DataPoint(j).x,(this._Series1.DataPoint(j).y + this._Series1.DataPoint(j+1).y)*(this._Series1.DataPoint(j+1).x - this._Series1.DataPoint(j).x)/2);
				
				
			}

			//xn=xn-1
			Temp[Temp.Length-1]=new DataPoint(this._Series1.DataPoint(Temp.Length-1).x,0);
			this._Result=new DataSeries(Temp);

		}
		
		/// <summary>
		/// Each output y is the squared deviation of that point from the series mean, before any
		/// averaging. y values 1 and 3, with mean 2, give 1 and 1.
		/// </summary>
		public void PTDev()
		{
			DataPoint[] Temp = new DataPoint[this._Series1.PointsCount];
            
			double Sum=0;

			// get the average of the pt
			for(int i=0;i<this._Series1.PointsCount;i++)
			{
				Sum=Sum+this._Series1.DataPoint(i).y;
			}

			Sum=Sum/this._Series1.PointsCount;

			// substract Aei
			// raise to the second power
			for(int i=0;i<this._Series1.PointsCount;i++)
			{
				Temp[i]=new DataPoint(this._Series1.DataPoint(i).x,System.Math.Pow(this._Series1.DataPoint(i).y-Sum,2));
				
			}
	
			this._Result=new DataSeries(Temp);

		}
		/// <summary>
		/// Returns object, so callers cast it to DataSeries as the nested calls here do.
		/// </summary>
		public override object Result()
		{
			return _Result;
		}
		/// <summary>
		/// Forward slope per interval. Point 0 and point 1 both get the first slope, and point i+1
		/// gets the slope from i to i+1. (0,0),(1,2),(2,3) gives 2, 2, 1. Fewer than two points
		/// returns an empty series.
		/// </summary>
		private void Diff()
		{
			if(this._Series1.PointsCount<2)
			{
				this._Result=new DataSeries();
				return;
			}

			DataPoint[] DiffSeries= new DataPoint[this._Series1.PointsCount];

				// the sequence should be
				// a -> b
				// c -> d
				// d -> m
				//
				// derivate = (b-a)/(c-b)
				// diff[a]=derivate
				// diff[b]=derivate
				// diff[c]=derivate

			for (int i=0;i<this._Series1.PointsCount-1;i++)
			{			
				// m1 = differential of y/ differential of x
				double deltax=this._Series1.DataPoint(i+1).x-this._Series1.DataPoint(i).x;
				double deltay=this._Series1.DataPoint(i+1).y-this._Series1.DataPoint(i).y;
				double derivate=deltay/deltax;
				
				// Point 0 has no interval ending at it, so it takes the first interval's slope.
				if (i==0)
				{
					DiffSeries[0]=new DataPoint(this._Series1.DataPoint(0).x,derivate);
				}
				
				DiffSeries[i+1]=new DataPoint(this._Series1.DataPoint(i+1).x,derivate);
				
			}
			
			this._Result=new DataSeries(DiffSeries);
		
			
		}
	}
}
