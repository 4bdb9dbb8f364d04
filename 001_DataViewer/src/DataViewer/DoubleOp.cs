/*
 * Combines two series into a new one, computing in the constructor so Result only returns the
 * stored series. DoOp sends CROSSCO and LINFITX to their own methods and every other code to
 * point-by-point arithmetic on the y values.
 */
using System;
using System.Collections;

namespace DataViewer
{
	public class DoubleOp : Op
	{
		public DoubleOp(int OpID, DataSeries s1, DataSeries s2)
		{
            _Series1 = s1;
            _Series2 = s2;
            _OpId = OpID;
            DoOp();            
		}
        public const int ADD = 90;
        public const int SUB = 100;
        public const int MUL = 110;
        public const int DIV = 120;
        public const int CROSSCO = 130;
        public const int LINFITX = 140;


        public override void DoOp()
        {
            if (_OpId == CROSSCO)
            {
                CrossCo();
                return;
            }
            if (_OpId == LINFITX)
            {
                LinFitX();
                return;
            }
            Arithmetic();
        }
        /// <summary>
        /// Maps the second series' x values onto the first's range. It shifts them by the
        /// difference of the two series' first x values, taken as stored rather than after sorting,
        /// then divides by the ratio of the last sorted values so both end at the same x. Example:
        /// x 0..10 and 5..25 give shift 5, range 0..20, ratio 2, result 0..10. The result is a copy
        /// of the first series with these x values.
        /// </summary>
        public void LinFitX()
        { 
			DataSeries XSeries1 = _Series1.XSeries();
            DataSeries XSeries2 = _Series2.XSeries();
			Calculation c1 = new  Calculation(SORT_INCREMENTAL_X_BUT_ASIS_Y_VALUE_SERIAL, XSeries1);				
            Calculation c2 = new Calculation(SORT_INCREMENTAL_X_BUT_ASIS_Y_VALUE_SERIAL, XSeries2);
			double Shift = XSeries2.DataPoint(0).y - XSeries1.DataPoint(0).y;
			Calculation c3 = new Calculation(Calculation.ID_SUB,(DataSeries)c2.Result,Shift);
			double Ratio = ((DataSeries)c3.Result).DataPoint(((DataSeries)c3.Result).PointsCount-1).y/((DataSeries)c1.Result).DataPoint(((DataSeries)c1.Result).PointsCount-1).y;
			Calculation c5 = new Calculation(Calculation.ID_DIV,(DataSeries)c3.Result,Ratio);
			_Result = _Series1.Clone();
			_Result.SetXSeries((DataSeries)c5.Result);
        
		}
        /// <summary>
        /// Normalized cross-correlation for lags from -(n/2) to n/2-1, where n is the second
        /// series' length. At each lag only index pairs present in both series contribute, but the
        /// means come from the whole series. Example: n 4 gives lags -2, -1, 0, 1. Each result x is
        /// the second series' x distance from its first point to point |lag|, negated for negative
        /// lags. An overlap with no variance yields NaN.
        /// </summary>
        public void CrossCo()
        {
            ArrayList al_cc = new ArrayList();
            Calculation c_av1 = new Calculation(Calculation.ID_AVERAGE,_Series1);

            double av1 = (double)c_av1.Result;
            Calculation c_av2 = new Calculation(Calculation.ID_AVERAGE,_Series2);

            double av2 = (double)c_av2.Result;
            
            for (int i = -(_Series2.PointsCount/2); i < _Series2.PointsCount/2; i ++)
            {
                double n = 0;
                double d1 = 0;
                double d2 = 0;
                for (int j = 0; j < (_Series1.PointsCount); j++)
                {
                    if ((j - i >= 0) && ((j-i) < _Series2.PointsCount))
                    {
                        n += (_Series1.DataPoint(j).y - av1) * (_Series2.DataPoint(j - i).y-av2);
                        d1 += Math.Pow(_Series1.DataPoint(j).y - av1, 2);
                        d2 += Math.Pow(_Series2.DataPoint(j - i).y - av2, 2);
                    }
                }
                double cc = n / (Math.Sqrt(d1) * Math.Sqrt(d2));
                double pts = _Series2.DataPoint(Math.Abs(i)).x - _Series2.DataPoint(0).x;
                if (i<0)pts = -pts;
                al_cc.Add(new DataPoint(pts,cc));
              }
            _Result = new DataSeries((DataPoint[])al_cc.ToArray(typeof(DataPoint)));
        }
        /// <summary>
        /// Works on the first min(count) points, so extra points of the longer series are dropped,
        /// and x always comes from the first series. Dividing by a zero y follows double rules and
        /// gives infinity or NaN rather than an exception. An unknown code leaves entries unset.
        /// </summary>
        public void Arithmetic()
        {
            int iMin;
            if (_Series1.PointsCount > _Series2.PointsCount)
                iMin = _Series2.PointsCount;
            else iMin = _Series1.PointsCount;
            DataPoint[] ToRet = new DataPoint[iMin];
            for (int i = 0; i < iMin; i++ )
            {
                switch (_OpId)
                {
                    case ADD:
                        {
                            ToRet[i] = new DataPoint(_Series1.DataPoint(i).x, _Series1.DataPoint(i).y + _Series2.DataPoint(i).y);
                            continue;
                        }
                    case SUB:
                        {
                            ToRet[i] = new DataPoint(_Series1.DataPoint(i).x, _Series1.DataPoint(i).y - _Series2.DataPoint(i).y);
                            continue;
                        }
                    case MUL:
                        {
                            ToRet[i] = new DataPoint(_Series1.DataPoint(i).x, _Series1.DataPoint(i).y * _Series2.DataPoint(i).y);
                            continue;
                        }
                    case DIV:
                        {
                            ToRet[i] = new DataPoint(_Series1.DataPoint(i).x, _Series1.DataPoint(i).y / _Series2.DataPoint(i).y);

                            continue;
                        }
                }
            }
            _Result = new DataSeries(ToRet);
        }
        public override object Result()
        {
            return _Result;
        }
    }
}
