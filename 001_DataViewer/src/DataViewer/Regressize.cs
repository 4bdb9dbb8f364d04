/*
 * Smooths a series piece by piece. Regressize cuts it into consecutive chunks of pts points, the
 * last possibly shorter, and RegLine replaces each chunk's y values with its own least-squares
 * straight line against the point index. The x values are kept, so the result has as many points
 * as the input. A null series leaves Result null.
 */
using System;
using System.Collections;

namespace DataViewer
{
	public class Regressize
	{

		#region _____________FIELDS______________

		private DataSeries series;
		#endregion
		#region ________REQUEST______INFO_________
		public char s = 'e';
		public DataSeries Result;
		#endregion

		public Regressize(DataSeries series, int pts)
		{
			if(series == null)return;
			this.series = series;
			
			// Ceiling division: 10 points with pts 4 give 3 chunks of 4, 4 and 2. A pts of 0
			// throws a divide-by-zero exception.
			int Count=  (series.PointsCount+pts-1)/pts;
			ArrayList al_res = new ArrayList();
			for (int j = 0; j < Count; j++)
			{				
				ArrayList al_pts = new ArrayList();
				for (int i = 0; i < pts && j*pts+i < series.PointsCount; i++)
				{
					al_pts.Add(series.DataPoint(j*pts+i));
				}
				RegLine rl = new RegLine(al_pts);
				for (int i = 0; i < rl.Result.Count; i++)
				{
					al_res.Add(rl.Result[i]);
				}
            }
            Result = new DataSeries((DataPoint[])al_res.ToArray(typeof(DataPoint)));
		}		
   }
   public class RegLine
   {
   		ArrayList pts;
		public ArrayList Result;
		double alpha,beta;
        public char[] st = new char[] { 'a', 'b', 'g', 'd', 'h', 'w', 'x', 'c', 't', 'y' };

		public RegLine(ArrayList pts)
		{
			if(pts == null) return;
			this.pts = pts;
			CalcAB();
			Result = new ArrayList();
			for (int i = 0; i < pts.Count; i++)
			{
				Result.Add(new DataPoint(((DataPoint)pts[i]).x,GetScaledValue(i)));
			}
		}

		/// <summary>
		/// Fits against indices 0..k-1 within the chunk. Example: y 1, 3, 5 give beta 2 and alpha
		/// 1, reproducing 1, 3, 5. A one-point chunk has Denominator 0, so beta is 0 and the point
		/// keeps its own y.
		/// </summary>
		private void CalcAB()
		{
			DataSeries Ser = new DataSeries((DataPoint[])pts.ToArray(typeof(DataPoint)));
			ConstantOp c1 = new ConstantOp(ConstantOp.AVERAGE,Ser);
			double ValuesAverage = (double)c1.Result();
			SingleOp s1 = new SingleOp(Op.TRIM_ABSENT_ELEMENTS,Ser,Ser.PointsCount);
			ConstantOp c2 = new ConstantOp(ConstantOp.AVERAGE,(DataSeries)s1.Result());
			double ValuesAverage2 = (double)c2.Result();
			double[] User = new double[pts.Count];
			for (int i = 0; i < User.Length; i++)
			{
				User[i] = i;
			}
			DataSeries Ser2 = new DataSeries(User);
			ConstantOp c3 = new ConstantOp(ConstantOp.AVERAGE,Ser2);
			double UserAverage = (double)c3.Result();
			SingleOp s2 = new SingleOp(Op.TRIM_ABSENT_ELEMENTS,Ser2,Ser2.PointsCount);
			ConstantOp c4= new ConstantOp(ConstantOp.AVERAGE,(DataSeries)s2.Result());
			double UserAverage2 = (double)c4.Result();
//Y=a.x+b
//Y0-Yav=a*(x0-xav0)
//b=Yav-a*xav
//a=sum((Y0i-Yav)*(x0i-xav0))/sum((Y0i-Yav)*(Y0i-Yav))
			double Numerator = 0;
			double Denominator = 0;
			for (int i = 0; i < Ser.PointsCount; i++)
			{
				Numerator += (Ser.DataPoint(i).y-ValuesAverage)*(User[i]-UserAverage);
				Denominator += Math.Pow(User[i]-UserAverage,2);
			}
			beta = Denominator == 0 ? 0 : Numerator/Denominator;
			alpha = ValuesAverage - beta*UserAverage;
		}

        public double GetScaledValue(double Value)
		{
			return alpha+beta*Value;
		}
    }
}
