/*
 * Tests whether the mean of each data series differs from that of a reference series, using a
 * two-sample t statistic. TTable fills its table in the constructor, with one array of critical
 * values per confidence level listed in ALPHA_PS. GetTValue reads that table by level and degrees
 * of freedom, interpolating linearly between the sparse rows above 30, and IsSignificant compares
 * a computed t against the result. The two GetSignificance overloads compute t in one of two ways.
 * One works point by point, taking variances from separate standard-deviation series found through
 * the view options. The other works once per whole series. Both return TResult pairs of verdict
 * and t.
 */
using System;
using System.Collections;

namespace DataViewer
{
	public class TTable
	{
		/// <summary>
		/// Holds one double[] per ALPHA_PS entry, added by InitTable in the same order, so a list
		/// index equals an alpha_p_index. Each array has 37 values. Positions 0 to 29 are for 1 to
		/// 30 degrees of freedom, positions 30 to 35 for 40, 50, 60, 80, 100 and 1000, and position
		/// 36 is used for anything above 1000.
		/// </summary>
		public System.Collections.ArrayList TValues=new ArrayList();

		/// <summary>
		/// Labels for the twelve table arrays; a valid alpha_p_index is 0 to 11 and picks the label
		/// and the array at the same position.
		/// </summary>
		public string[] ALPHA_PS={"0.25 (50%)","0.2 (60%)","0.15 (70%)","0.1 (80%)","0.05 (90%)",
									"0.025 (95%)","0.02 (96%)",
									"0.01 (98%)","0.005 (99%)","0.0025 (99.5%)","0.001 (99.8%)","0.0005 (99.9%)"};

		public TTable()
		{
			// The table must be filled before any lookup, because GetTValue indexes TValues
			// directly and an empty list would throw.
			InitTable();
		}

		/// Tests TwoTail!
		public bool IsSignificant(double tValue,int alpha_p_index,int freedom)
		{
			double t=GetTValue(alpha_p_index,freedom);

			// The comparison is strict, so a t exactly equal to the table value is not
			// significant. If GetTValue returned 0 (degrees of freedom below 1), any positive t
			// counts as significant, while a NaN t never does.
			if(tValue>t)
				return true;
			else
				return false;
		}


		///Index is the dimenion from 0 - 11
		public double GetTValue(int alpha_p_index,int dof)
		{
			double val=0;
			// Degrees of freedom 1 to 30 map directly to positions 0 to 29. Values below 1 match
			// no branch and leave val at 0.
			if(dof>=1 && dof<=30)
				val=TValByIndex(alpha_p_index,dof-1);
			// Between tabulated rows the value is interpolated linearly. Example: alpha_p_index 5
			// with dof 35 lies between 2.042 (dof 30) and 2.021 (dof 40). The slope is -0.0021 per
			// degree, so the result is 2.042 + 5 × -0.0021 = 2.0315.
			if(dof>30 && dof<=40)
				val=GetMidValue(30,TValByIndex(alpha_p_index,29),40,TValByIndex(alpha_p_index,30),dof);
			if(dof>40 && dof<=50)
				val=GetMidValue(40,TValByIndex(alpha_p_index,30),50,TValByIndex(alpha_p_index,31),dof);
			if(dof>50 && dof<=60)
				val=GetMidValue(50,TValByIndex(alpha_p_index,31),60,TValByIndex(alpha_p_index,32),dof);
			if(dof>60 && dof<=80)
				val=GetMidValue(60,TValByIndex(alpha_p_index,32),80,TValByIndex(alpha_p_index,33),dof);
			if(dof>80 && dof<=100)
				val=GetMidValue(80,TValByIndex(alpha_p_index,33),100,TValByIndex(alpha_p_index,34),dof);
			// A dof of exactly 1000 takes this branch and yields the position 35 value unchanged,
			// because mid equals large.
			if(dof>100 && dof<=1000)
				val=GetMidValue(100,TValByIndex(alpha_p_index,34),1000,TValByIndex(alpha_p_index,35),dof);
			// Above 1000 the value at position 36 is used as a constant, with no further
			// interpolation.
			if(dof>1000)
				val=TValByIndex(alpha_p_index,36);

			return val;
		}
		private double TValByIndex(int alpha_p_index,int dof_index)
		{
			// Throws if alpha_p_index is outside 0 to 11 (ArrayList index) or if dof_index is
			// outside 0 to 36 (array index).
			return ((double[])TValues[alpha_p_index])[dof_index];
		}
		
		/// linear interpolation
		private double GetMidValue(int small,double smVal,int large,double largeVal,int mid)
		{
			// Evaluates the straight line through (small, smVal) and (large, largeVal) at mid. In
			// every call from GetTValue, small and large differ, so the slope is finite.
			double slope=((largeVal-smVal)/(double)(large-small));

			return (double)((mid-small)*slope+smVal);
		}
		private void InitTable()
		{
			// index 0
			double[] prob_0250={		
									1,
									0.817,
									0.765,
									0.741,
									0.727,
									0.718,
									0.711,
									0.706,
									0.703,
									0.7,
									0.697,
									0.696,
									0.694,
									0.692,
									0.691,
									0.69,
									0.689,
									0.688,
									0.688,
									0.687,
									0.686,
									0.686,
									0.685,
									0.685,
									0.684,
									0.684,
									0.684,
									0.683,
									0.683,
									0.683,
									0.681,
									0.679,
									0.679,
									0.678,
									0.677,
									0.675,
									0.674
								};
			TValues.Add(prob_0250);

			// index 1
			double[] prob_0200={		
									1.376,
									1.061,
									0.979,
									0.941,
									0.92,
									0.906,
									0.896,
									0.889,
									0.883,
									0.879,
									0.876,
									0.873,
									0.87,
									0.868,
									0.866,
									0.865,
									0.863,
									0.862,
									0.861,
									0.86,
									0.859,
									0.858,
									0.858,
									0.857,
									0.856,
									0.856,
									0.855,
									0.855,
									0.854,
									0.854,
									0.851,
									0.849,
									0.848,
									0.846,
									0.845,
									0.842,
									0.841
								};
			TValues.Add(prob_0200);

			// index 2
			double[] prob_0150={		
									1.963,
									1.386,
									1.25,
									1.19,
									1.156,
									1.134,
									1.119,
									1.108,
									1.1,
									1.093,
									1.088,
									1.083,
									1.079,
									1.076,
									1.074,
									1.071,
									1.069,
									1.067,
									1.066,
									1.064,
									1.063,
									1.061,
									1.06,
									1.059,
									1.058,
									1.058,
									1.057,
									1.056,
									1.055,
									1.055,
									1.05,
									1.047,
									1.045,
									1.043,
									1.042,
									1.037,
									1.036
								};
			TValues.Add(prob_0150);

			// index 3
			double[] prob_0100={		
									3.078,
									1.886,
									1.638,
									1.533,
									1.476,
									1.44,
									1.415,
									1.397,
									1.383,
									1.372,
									1.363,
									1.356,
									1.35,
									1.345,
									1.341,
									1.337,
									1.333,
									1.33,
									1.328,
									1.325,
									1.323,
									1.321,
									1.319,
									1.318,
									1.316,
									1.315,
									1.314,
									1.313,
									1.311,
									1.31,
									1.303,
									1.299,
									1.296,
									1.292,
									1.29,
									1.282,
									1.282
								};
			TValues.Add(prob_0100);

			// index 4
			double[] prob_0050={		
									6.314,
									2.92,
									2.353,
									2.132,
									2.015,
									1.943,
									1.895,
									1.86,
									1.833,
									1.812,
									1.796,
									1.782,
									1.771,
									1.761,
									1.753,
									1.746,
									1.74,
									1.734,
									1.729,
									1.725,
									1.721,
									1.717,
									1.714,
									1.711,
									1.708,
									1.706,
									1.703,
									1.701,
									1.699,
									1.697,
									1.684,
									1.676,
									1.671,
									1.664,
									1.66,
									1.646,
									1.645
								};
			TValues.Add(prob_0050);

			// index 5
			double[] prob_0025={
                            	  12.706,
								  4.303,
								  3.182,
								  2.776,
								  2.571,
                            	  2.447,
								  2.365,
								  2.306,
								  2.262,
								  2.228,
								  2.201,
								  2.179, 
								  2.16, 
								  2.145, 
								  2.131, 
								  2.12, 
                            	  2.110,
								  2.101,
								  2.093,
								  2.086,
								  2.080,
								  2.074,
								  2.069,
								  2.064,
								  2.060,
								  2.056,
								  2.052,
								  2.048,
								  2.045,
								  2.042,
								  2.021,
								  2.009,
								  2.000,
								  1.990,
								  1.984,
								  1.962,
								  1.960
								};
			TValues.Add(prob_0025);

			// index 6
			double[] prob_0020={        
									15.895,
									4.849,
									3.482,
									2.999,
									2.757,
									2.612,
									2.517,
									2.449,
									2.398,
									2.359,
									2.328,
									2.303,
									2.282, 
									2.264, 
									2.249, 
									2.235, 
									2.224,
									2.214,
									2.205,
									2.197,
									2.189,
									2.183,
									2.177,
									2.172,
									2.167,
									2.162,
									2.158,
									2.154,
									2.150,
									2.147,
									2.123,
									2.109,
									2.099,
									2.088,
									2.081,
									2.056,
									2.054
								};
			TValues.Add(prob_0020);

			// index 7
			double[] prob_0010={
									31.821,
									6.965,
									4.541,
									3.747,
									3.365,
									3.143,
									2.998,
									2.896,
                            	 	2.821,
                            	 	2.764,
                            	 	2.718,
                            	 	2.681,
									2.650,
									2.624,
									2.602,
									2.583,
									2.567,
									2.552,
									2.539,
									2.528,
									2.518,
									2.508,
									2.500,
									2.492,
									2.485,
									2.479,
									2.473,
									2.467,
									2.462,
									2.457,
									2.423,
									2.403,
									2.390,
									2.374,
									2.364,
									2.33,
									2.326
								};
			TValues.Add(prob_0010);

			// index 8
			double[] prob_0005={        
									63.657,
									9.925,
									5.841,
									4.604,
									4.032,
								 	3.707,
									3.499,
									3.355,
								 	3.250,
								 	3.169,
								 	3.106,
								 	3.055, 
								 	3.012, 
								 	2.977, 
									2.947, 
									2.921, 
								 	2.898,
								 	2.878,
								 	2.861,
								 	2.845,
								 	2.831,
								 	2.819,
								 	2.807,
								 	2.797,
								 	2.787,
								 	2.779,
								 	2.771,
								 	2.763,
								 	2.756,
								 	2.750,
								 	2.704,
								 	2.678,
								 	2.660,
								 	2.639,
								 	2.626,
								 	2.581,
								 	2.576
								};
			TValues.Add(prob_0005);

			// index 9
			double[] prob_00025={     
									127.321,
									14.089,
									7.453,
									5.598,
									4.773,
                            		4.317,
									4.029,
									3.833,
									3.690,
									3.581,
									3.497,
									3.428, 
									3.372, 
									3.326, 
									3.286, 
									3.252, 
                            		3.222,
									3.197,
									3.174,
									3.153,
									3.135,
									3.119,
									3.104,
									3.091,
									3.078,
									3.067,
									3.057,
									3.047,
									3.038,
									3.030,
									2.971,
									2.937,
									2.915,
									2.887,
									2.871,
									2.813,
									2.807
								};
			TValues.Add(prob_00025);

			// index 10
			double[] prob_00010={
                            		318.309,
									22.327,
									10.215,
									7.173,
									5.893,
									5.208,
									4.785,
									4.501,
									4.297,
									4.144,
									4.025,
									3.930,
									3.852,
									3.787,
									3.733,
									3.686,
									3.646,
									3.610,
									3.579,
									3.552,
									3.527,
									3.505,
									3.485,
									3.467,
									3.450,
									3.435,
									3.421,
									3.408,
									3.396,
									3.385,
									3.307,
									3.261,
									3.232,
									3.195,
									3.174,
									3.098,
									3.090
								};
			TValues.Add(prob_00010);

			// index 11
			double[] prob_00005={        
									636.619,
									31.599,
									12.924,
									8.610,
									6.869,
									5.959,
									5.408,
									5.041,
									4.781,
									4.587,
									4.437,
									4.318,
									4.221,
									4.140,
									4.073,
									4.015,
									3.965,
									3.922,
									3.883,
									3.850,
									3.819,
									3.792,
									3.768,
									3.745,
									3.725,
									3.707,
									3.690,
									3.674,
									3.659,
									3.646,
									3.551,
									3.496,
									3.460,
									3.416,
									3.390,
									3.300,
									3.291
								};
			TValues.Add(prob_00005);
		}

		/// <summary>
		/// Gets significance test on all data compared to one series
		/// </summary>
		public ArrayList GetSignificance(SeriesCollection Data,ArrayList svo,int RSeries,int Alpha_p_index)
		{
			Calculations CALCS=new Calculations();
			SeriesCollection Std2=CALCS.DoCalc(Calculation.ID_DECIMATE,Data,2); // one point of each bar, as the series hold two
			ArrayList outv=new ArrayList();

			// Builds one result array per point of series 0. Every other series must have at least
			// as many points, because each one is read at the same dp.
			for(int dp=0;dp<Std2.Series(0).PointsCount;dp++)
			{
				// to be saved in outv and then returned. 
				TResult[] otemp=new TResult[Std2.SeriesCount];

				// Find sear for best std
				int RSearch=FindYStddev(RSeries,svo);
				// FindYStddev returns the view-option index of a shown series holding the
				// reference series' deviation. That index is then used as a series index in Std2,
				// so view options and series must share positions.
				if(RSearch==-1)
				{
					RSearch=RSeries; // must be best stddev because no other
				}
				double SD1=Math.Pow(Std2.Series(RSearch).DataPoint(dp).y,2); // rays variance: the square of the y axis value of the stddev series

				double mx1=Std2.Series(RSeries).DataPoint(dp).y; // mw of r-ray

				// Entries stay null for the reference series itself and for any series with no
				// shown standard-deviation series.
				for(int i=0;i<Std2.SeriesCount;i++) // for each 
				{
					if(i!=RSeries) 
					{
						int i_search=FindYStddev(i,svo);
						if(i_search!=-1)
						{
							double mx2=Std2.Series(i).DataPoint(dp).y; ///y is the avg value of rays	
	
							double SD2=Math.Pow(Std2.Series(i_search).DataPoint(dp).y,2);
							// Divides the mean difference by the square root of each variance over
							// its NumberInSeriesAverage. Example: with means 10 and 12, variances
							// 4 and 9 and both counts 10, the denominator is sqrt(0.9 + 0.4) ≈
							// 1.140, so t ≈ 1.754.
							double t=(Math.Abs(mx1-mx2)) / Math.Sqrt(SD2/((SeriesViewOptions)svo[i]).NumberInSeriesAverage+SD1/((SeriesViewOptions)svo[RSeries]).NumberInSeriesAverage); 
							double dof=(double)((SeriesViewOptions)svo[i]).NumberInSeriesAverage+(double)((SeriesViewOptions)svo[RSeries]).NumberInSeriesAverage;
							// Degrees of freedom are the two counts summed minus 2. With counts 10
							// and 10 that is 18, and at alpha_p_index 5 the table gives 2.101, so
							// a t of 1.754 is not significant.
							bool Signif=this.IsSignificant(t,Alpha_p_index,(int)(dof-2));
							TResult res=new TResult(Signif,t);
							otemp[i]=res;
						}
					}
				}
				// Each element of outv is a TResult[] indexed by series, so results are read as
				// outv[dp][series].
				outv.Add(otemp);
			}
			
			return outv;
		}
		/// <summary>
		/// Linear search that returns the first matching index. A hidden standard-deviation series
		/// is skipped, and -1 means none was found. Every entry must be a SeriesViewOptions, or the
		/// cast throws.
		/// </summary>
		public int FindYStddev(int sindex,ArrayList sviewoptions)
		{
			for(int i=0;i<sviewoptions.Count;i++)
			{
				if(((SeriesViewOptions)sviewoptions[i])._YStdevOfSeries==sindex && ((SeriesViewOptions)sviewoptions[i]).Show) 
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// In this whole-series variant, means and standard deviations come from Calculation over
		/// each complete series, and point counts serve as sample sizes. The result has one entry
		/// per series, including RSeries itself; its mean difference is zero, so that entry is
		/// never significant.
		/// </summary>
		public TResult[] GetSignificance(SeriesCollection Data,int RSeries,int Alpha_p_index)
		{
			TResult[] means=new TResult[Data.SeriesCount];

			Calculation CALC=new Calculation(Calculation.ID_STDDEV_OF,Data.Series(RSeries),Data.Series(RSeries).PointsCount);
			// The stddev Calculation yields a DataSeries; the y of its first point is taken and
			// squared into a variance.
			double std_1=Math.Pow(((DataSeries)CALC.Result).DataPoint(0).y,2);

			CALC=new Calculation(Calculation.ID_AVERAGE,Data.Series(RSeries));
			double mx1=(double)CALC.Result;
			for(int i=0;i<Data.SeriesCount;i++) // for each r
			{
				CALC=new Calculation(Calculation.ID_STDDEV_OF,Data.Series(i),Data.Series(i).PointsCount);
				double std_2=Math.Pow(((DataSeries)CALC.Result).DataPoint(0).y,2);

				CALC=new Calculation(Calculation.ID_AVERAGE,Data.Series(i));
				double mx2=(double)CALC.Result;
				// If both variances are zero the denominator is 0, and double division gives
				// infinity or NaN instead of throwing; a NaN t is never significant.
				double T=(Math.Abs(mx1-mx2)) / Math.Sqrt(std_2/Data.Series(i).PointsCount+std_1/Data.Series(RSeries).PointsCount);
				// Degrees of freedom are the two point counts summed minus 2.
				bool status=this.IsSignificant(T,Alpha_p_index,(Data.Series(RSeries).PointsCount+Data.Series(i).PointsCount-2)); 
				TResult res=new TResult(status,T);
				means[i]=res;
			}
			return means;
		}
	}
	/// <summary>
	/// Pairs the verdict of IsSignificant with the t statistic it was computed from.
	/// </summary>
	public class TResult
	{
		public bool IsSignificant;
		public double TValue;

		public TResult(bool sign,double tvalue)
		{
			IsSignificant=sign;
			TValue=tvalue;
		}
	}

	public class DiX
	{
		public double x1,x2;
		public DiX(double x1,double x2)
		{
			this.x1=x1;
			this.x2=x2;
		}
	}
}
