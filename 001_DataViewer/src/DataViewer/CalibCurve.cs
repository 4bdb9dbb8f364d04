/*
 * Builds a calibration curve from a measured series. GetMeanValues finds plateaus, which are runs
 * of consecutive points whose y stays within UnstPercent percent of their running average, and
 * matches their means one to one with the reference values in Values. The constructor must fill
 * MeanValues before CalcAValues, because the coefficients come from those means. CurveData and
 * CurveData2 are filled with display series along the way. CalibCurve scales by piecewise
 * interpolation between plateaus, while RegressionLine uses one fitted line.
 */
using System;
using System.Collections;

namespace DataViewer
{
	public class CalibCurve
	{
		/// <summary>
		/// GetMeanValues replaces this with the series of plateau means, so after construction it
		/// no longer holds the caller's series.
		/// </summary>
		public DataSeries Series;
        protected double[] AValues;
        protected double[] Values;
        protected ArrayList MeanValues = new ArrayList();
		ArrayList AllPts = new ArrayList();
        public SeriesCollection CurveData;
        public SeriesCollection CurveData2;
		public CalibCurve(DataSeries Series, double[] Values, double UnstPercent)
		{
			this.Series = Series;
			this.Values = Values;
			MeanValues = GetMeanValues(UnstPercent);
			AValues = CalcAValues();
		}
		/// <summary>
		/// Coefficient i is Values[i] divided by mean i's distance from the first mean, so the
		/// coefficient times that distance gives back the reference value; index 0 copies index 1.
		/// Example: means 10 and 30 with Values[1] 40 give 40/20 = 2. With a single mean the loop
		/// does not run and the only coefficient stays 0.
		/// </summary>
		private double[] CalcAValues()
		{
			double[] Ret = new double[MeanValues.Count];
			for (int i = 0; i < MeanValues.Count-1; i++)
			{
				Ret[i+1] = Values[i+1]/((double)MeanValues[i+1]-(double)MeanValues[0]);
				if(i==0)Ret[0] = Ret[1];
			}
			return Ret;
		}
		/// <summary>
		/// With UnstPercent 5 and a run average of 100, a y of 106 differs by 6% and closes the
		/// run, while 104 joins it. A closed run counts as a plateau only if it held more than one
		/// point; it is stored as average y in Ret and average x in Ret2. Otherwise the run simply
		/// restarts at the outlier.
		/// </summary>
		private ArrayList GetMeanValues(double UnstPercent)
		{
			ArrayList Ret = new ArrayList();
            ArrayList Ret2 = new ArrayList();
            double Sum = Series.Points[0].y;
            double Sum2 = Series.Points[0].x;
            int Count = 1;
            ArrayList TakenPts = new ArrayList();
            TakenPts.Add(Series.Points[0]);
            AllPts.Clear();
            double Diff = 0;
            for (int i = 1; i < Series.PointsCount; i++)
            {
                double Aver = Sum/Count;
                double Aver2 = Sum2 / Count;
                    Diff = Math.Abs((Series.Points[i].y - Aver) / Aver * 100);
                // The last point closes the final run here unless the branch below closes it; the
                // average stored here does not include this last point.
                if (i == Series.PointsCount - 1 && !(Diff >= UnstPercent && Count > 1))
                {
                    Ret.Add(Aver);
                    Ret2.Add(Aver2);
                    if (TakenPts.Count > 0) AllPts.Add(TakenPts);
                }
                if (Diff >= UnstPercent)
                {
                    if (Count > 1)
                    {
                        Ret.Add(Aver);
                        Ret2.Add(Aver2);
                        AllPts.Add(TakenPts.Clone());
                        TakenPts.Clear();
                        Diff = 0;
                    }
                    Sum = Series.DataPoint(i).y;
                    Sum2 = Series.DataPoint(i).x;
                    Count = 1;
                }
                else
                {
                    Sum += Series.DataPoint(i).y;
                    Count++;
                    Sum2 += Series.DataPoint(i).x;
                    TakenPts.Add(Series.Points[i]);
                }
            }
            if (Ret.Count == 0)
            {
                Ret.Add(Sum / Count);
                Ret2.Add(Sum2 / Count);
            }
			// Too many plateaus: the threshold doubles and the search repeats. Series is replaced
			// only after these checks, so the retry still reads the input series.
			if(Ret.Count > Values.Length)
			{
				return GetMeanValues(UnstPercent+UnstPercent);
			}
			// Too few plateaus: copies of the first mean are put in front until there is one mean
			// per reference value, so the returned list has Values.Length entries.
			if(Ret.Count < Values.Length)
			{
				for (int i = Ret.Count; i < Values.Length; i++)
				{	
                    Ret.Insert(0, (double)Ret[0]);
                    Ret2.Insert(0, (double)Ret2[0]);
				}
			}
            ArrayList al_pts = new ArrayList();
            for (int i = 0; i < Ret.Count; i++)
            {
                al_pts.Add(new DataPoint((double)Ret2[i], (double)Ret[i]));
            }
            SeriesCollection sc_CurveData = new SeriesCollection();            
            // CurveData holds, in this order: the means sorted by x, the means in plateau order,
            // the original series, the reference values against sorted x, then each plateau's
            // original points, first as they are and then with x set to the plateau's mean x.
            DataSeries Temp = Series.Clone();
			Series = new DataSeries((DataPoint[])al_pts.ToArray(typeof(DataPoint)),"Calibration Curve");
            Calculation c = new Calculation(Op.SORT_INCREMENTAL_X_BUT_ASIS_Y_VALUE_SERIAL,Series);
			int PointsCount = ((DataSeries)c.Result).PointsCount;
            sc_CurveData.AddSeriesNoTrim((DataSeries)c.Result);
            Series.Name = Temp.Name + " Averaged at every step";
            sc_CurveData.AddSeriesNoTrim(Series);
            sc_CurveData.AddSeriesNoTrim(Temp);
            ArrayList al_VL = new ArrayList();
            for (int i = 0; i < Ret.Count; i++)
            {
                al_VL.Add(new DataPoint(((DataSeries)c.Result).DataPoint(i).x, Values[i]));
            }
            sc_CurveData.AddSeriesNoTrim(new DataSeries((DataPoint[])al_VL.ToArray(typeof(DataPoint)), "Values"));
            ArrayList al_TakenPts = new ArrayList();
            ArrayList al_TakenPtsMeanX = new ArrayList();
            ArrayList al_TakenPtsValues = new ArrayList();
			for (int i = 0; i < Values.Length; i++)
			{
				if(i<AllPts.Count)
                    foreach (DataPoint dp in (ArrayList)AllPts[i])
                    {
                        al_TakenPts.Add(dp);
                        al_TakenPtsMeanX.Add(new DataPoint((double)Ret2[i], dp.y));
                        al_TakenPtsValues.Add(new DataPoint((double)Values[i], dp.y));
                    }
			}
            DataSeries CR = new DataSeries((DataPoint[])al_TakenPts.ToArray(typeof(DataPoint)),"Taken Original Points");
            sc_CurveData.AddSeriesNoTrim(CR);
            DataSeries CR1 = new DataSeries((DataPoint[])al_TakenPtsMeanX.ToArray(typeof(DataPoint)), "Taken Original Points With Mean X");
            sc_CurveData.AddSeriesNoTrim(CR1);
            CurveData = sc_CurveData;
            // CurveData2 puts reference values on the x axis, both for the plateau points and for
            // the sorted curve.
            CurveData2 = new SeriesCollection("Calibration Curve With Scaling Units");
            DataSeries CR2 = new DataSeries((DataPoint[])al_TakenPtsValues.ToArray(typeof(DataPoint)), "Taken Original Points With Mean X");
            CurveData2.AddSeriesNoTrim(CR2);
            ArrayList alPointsRegr = new ArrayList();
            for (int i = 0; i < PointsCount; i++)
            {
                DataPoint dp = ((DataSeries)c.Result).DataPoint(i);
                alPointsRegr.Add(new DataPoint(Values[i], dp.y));
            }
            CurveData2.AddSeriesNoTrim(new DataSeries((DataPoint[])alPointsRegr.ToArray(typeof(DataPoint)), ((DataSeries)c.Result).Name));
            return Ret;
		}
		/// <summary>
		/// Finds the first pair of neighbouring means that brackets Value, interpolates the
		/// coefficient linearly between them, and multiplies it by Value minus the first mean.
		/// Example: means 10 and 30 with coefficients 2 and 2 turn Value 20 into 2*(20-10) = 20.
		/// Values outside every bracket are returned unchanged.
		/// </summary>
		public virtual double GetScaledValue(double Value)
		{
			for (int i = 0; i < MeanValues.Count-1; i++)
			{
				if(Value >= (double)MeanValues[i] && Value <= (double)MeanValues[i+1])
					return ((AValues[i+1]-AValues[i])/((double)MeanValues[i+1]-(double)MeanValues[i])*(Value-(double)MeanValues[i])+AValues[i])*(Value-(double)MeanValues[0]);
			}
			return Value;
		}
		public virtual DataSeries ScaleSeries(DataSeries series)
		{
			DataPoint[] dp = new DataPoint[series.PointsCount];
			for (int i = 0; i < dp.Length; i++)
			{
				dp[i] = new DataPoint(series.DataPoint(i).x, this.GetScaledValue(series.DataPoint(i).y));
			}
			return new DataSeries(dp);
		}
	}
	/// <summary>
	/// Replaces the piecewise mapping with one least-squares line from plateau mean to reference
	/// value; the base constructor has already filled MeanValues when CalcAB runs.
	/// </summary>
	public class RegressionLine:CalibCurve
	{
		public double alpha, beta;
		public RegressionLine(DataSeries Series, double[] Values, double UnstPercent) : base(Series, Values, UnstPercent)
		{
			CalcAB();		
		}
		private void CalcAB()
		{
			DataSeries Ser = new DataSeries((double[])MeanValues.ToArray(typeof(double)));
			ConstantOp c1 = new ConstantOp(ConstantOp.AVERAGE,Ser);
			double ValuesAverage = (double)c1.Result();
			SingleOp s1 = new SingleOp(Op.TRIM_ABSENT_ELEMENTS,Ser,Ser.PointsCount);
			ConstantOp c2 = new ConstantOp(ConstantOp.AVERAGE,(DataSeries)s1.Result());
			double ValuesAverage2 = (double)c2.Result();
			DataSeries Ser2 = new DataSeries(Values);
			ConstantOp c3 = new ConstantOp(ConstantOp.AVERAGE,Ser2);
			double UserAverage = (double)c3.Result();
			SingleOp s2 = new SingleOp(Op.TRIM_ABSENT_ELEMENTS,Ser2,Ser2.PointsCount);
			ConstantOp c4 = new ConstantOp(ConstantOp.AVERAGE,(DataSeries)s2.Result());	
			double UserAverage2 = (double)c4.Result();
//Y=a.x+b
//Y0-Yav=a*(x0-xav0)
//b=Yav-a*xav
//a=sum((Y0i-Yav)*(x0i-xav0))/sum((Y0i-Yav)*(Y0i-Yav))
			double Numerator = 0;
			double Denominator = 0;
			// Means act as x and reference values as y, so beta is reference units per unit of
			// measured mean. Example: means 1, 2, 3 with values 10, 20, 30 give beta 10 and alpha
			// 0. Equal means make Denominator 0.
			for (int i = 0; i < MeanValues.Count; i++)
			{
				Numerator += (Ser.DataPoint(i).y-ValuesAverage)*(Values[i]-UserAverage);
				Denominator += Math.Pow(Ser.DataPoint(i).y-ValuesAverage,2);
			}
			beta = Numerator/Denominator;
			alpha = UserAverage - beta*ValuesAverage;
		}
		public override double GetScaledValue(double Value)
		{
			return alpha+beta*Value;
		}
		public override DataSeries ScaleSeries(DataSeries series)
		{
			// A non-finite fit returns the input instance untouched; otherwise each y becomes
			// beta*y + alpha.
			if(!double.IsInfinity(beta) && !double.IsInfinity(alpha) && !double.IsNaN(beta))
			{
				Calculation c1 = new Calculation(Calculation.ID_MUL,series,beta);
				Calculation c2 = new Calculation(Calculation.ID_ADD,(DataSeries)c1.Result,alpha);
				return (DataSeries)c2.Result;
			}
			return series;
		}
	}
}
