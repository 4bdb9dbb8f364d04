/*
 * Derives new data series from an input series through two classes that run their operation in the
 * constructor and hand back the outcome through Result. DixOp uses DiX ranges (x1, x2) in three
 * ways: it can drop the points inside them, or turn each range into a two-point flat segment
 * holding the change of y across it, either raw or per 3600 x units, or sum those per-range rates
 * into one segment. ComplexOp fits y = a - b*exp(-c*x) by searching c and solving a and b linearly
 * for each trial c. It then samples the fitted curve and, for ACI_MODEL, derives extra values into
 * an ACiCurveModelData. An unknown id leaves DixOp's result unset, while ComplexOp runs the fit
 * for any id.
 */
using System;
using System.Collections;

namespace DataViewer
{
    public class DixOp : Op
    {
        /// <summary>
        /// Operation ids that DoOp switches on. Any other value does nothing.
        /// </summary>
        public const int DELTA = 10;
        public const int DELTA_NO_AVG = 30;
        public const int EXCLUDE_BETWEEN = 40;
        public const int DELTA_SUM = 20;

        /// <summary>
        /// The operation runs before the constructor returns, so Result can be read right after
        /// construction.
        /// </summary>
        public DixOp(int OpID,DataSeries series,DiX[] dixes)
        {
            _Series1 = series;
            _OpId = OpID;
            _Dixes = dixes;
            DoOp();
        }
        #region Operations

        public override void DoOp()
        {         
            switch (_OpId)
            {
                case DELTA:
                    Delta();
                    break;
                case DELTA_SUM:
                    DeltaSum();
                    break;
                case DELTA_NO_AVG:
                    DeltaNoAvg();
                    break;
                case EXCLUDE_BETWEEN:
                    ExcludeBetween();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps, in their original order, the points whose x is not strictly inside any range.
        /// Bounds are exclusive, so a point at exactly x1 or x2 survives. Where ranges overlap, the
        /// Contains check keeps each index in Included only once.
        /// </summary>
        private void ExcludeBetween()
        {
            DataSeries ds=new DataSeries();
            ArrayList Included=new ArrayList();
            for (int i = 0; i < _Dixes.Length; i++)
            {
                for (int j = 0; j < _Series1.PointsCount; j++)
                {
                    DataPoint d = _Series1.DataPoint(j);
                    if (d.x > _Dixes[i].x1 && d.x < _Dixes[i].x2)
                    {
                        if (!Included.Contains(j))
                        {
                            Included.Add(j);
                        }
                    }
                }
            }
            for (int i = 0; i < _Series1.PointsCount; i++)
            {
                if (!Included.Contains(i))
                {
                    ds.AddPoint(_Series1.DataPoint(i));
                }
            }
            _Result = ds;
        }

        /// <summary>
        /// For each range, takes the points with x1 &lt; x &lt; x2 in series order. If there are at
        /// least three, it emits two points at the first and last x, both with y = last y minus
        /// first y, which draws a flat step. A range with two or fewer points adds nothing, so the
        /// result can be empty.
        /// </summary>
        private void DeltaNoAvg()
        {
            ArrayList DeltaPoints = new ArrayList();
            for (int j = 0; j < _Dixes.Length; j++)
            {
                ArrayList inside = new ArrayList();
                for (int i = 0; i < _Series1.PointsCount; i++)
                {
                    DataPoint d = _Series1.DataPoint(i);
                    if (d.x > _Dixes[j].x1 && d.x < _Dixes[j].x2)
                    {
                        inside.Add(d);
                    }
                }
                if (inside.Count > 2)
                {
                    double Delta = ((DataPoint)inside[inside.Count - 1]).y - ((DataPoint)inside[0]).y;
                    DeltaPoints.Add(new DataPoint(((DataPoint)inside[0]).x, Delta));
                    DeltaPoints.Add(new DataPoint(((DataPoint)inside[inside.Count - 1]).x, Delta));
                }
            }
            _Result = new DataSeries((DataPoint[])DeltaPoints.ToArray(typeof(DataPoint)));
        }
       
        /// <summary>
        /// Runs Delta and collapses its pairs into one flat segment. Each pair holds the same value
        /// twice, so only even indices are summed. Rates 10 and 4 from two ranges give 14, drawn
        /// from the first pair's start x to the last pair's end x. An empty Delta result is left as
        /// it is.
        /// </summary>
        public void DeltaSum()
        {
            Delta();
            if (_Result.PointsCount == 0) return;
            DataPoint[] dps = new DataPoint[2];
            double d = 0;
            for (int i = 0; i < _Result.PointsCount; i += 2)
            {
                d += _Result.DataPoint(i).y;
            }
            dps[0] = new DataPoint(_Result.DataPoint(0).x, d);
            dps[1] = new DataPoint(_Result.DataPoint(_Result.PointsCount - 1).x, d);
            _Result = new DataSeries(dps);
        }

        /// <summary>
        /// Works like DeltaNoAvg, but x2 is inclusive and the change is divided by the x span over
        /// 3600. With a first point (0, 10) and a last point (1800, 15), that is 5 / 0.5 = 10 for
        /// both output points. First and last mean series order, not smallest and largest x.
        /// </summary>
        public void Delta()
        {
            ArrayList DeltaPoints = new ArrayList();
            for (int j = 0; j < _Dixes.Length; j++)
            {
                ArrayList inside = new ArrayList();
                for (int i = 0; i < _Series1.PointsCount; i++)
                {
                    DataPoint d = _Series1.DataPoint(i);
                    if (d.x > _Dixes[j].x1 && d.x <= _Dixes[j].x2)
                    {
                        inside.Add(d);                       
                    }
                }
                if (inside.Count > 2)
                {
                    double Delta = ((DataPoint)inside[inside.Count-1]).y - ((DataPoint)inside[0]).y;
                    double Sec = (((DataPoint)inside[inside.Count - 1]).x - ((DataPoint)inside[0]).x)/3600;
                    double DeltaReal = Delta / Sec;
                    DeltaPoints.Add(new DataPoint(((DataPoint)inside[0]).x, DeltaReal));
                    DeltaPoints.Add(new DataPoint(((DataPoint)inside[inside.Count - 1]).x, DeltaReal));
                }
            }
            _Result = new DataSeries((DataPoint[])DeltaPoints.ToArray(typeof(DataPoint)));
        }
        #endregion

        public override object Result()
        {
            return _Result;
        }      
    }

    /// <summary>
    /// Runs the exponential fit from the constructor. Result returns either just the fitted curve
    /// or the whole model data.
    /// </summary>
    public class ComplexOp: Op
    {
        public const int ACI_MODEL = 10;
        public const int EXPO_FIT = 20;
        public const int LIN_FIT = 30;
        /// <summary>
        /// Rebuilt on each DoOp. It keeps an empty Fitted and a null ABC when fewer than three
        /// points are used.
        /// </summary>
        private ACiCurveModelData MData;
        /// <summary>
        /// Below 2, the curve is sampled at the x values of the points used; otherwise it is
        /// sampled at Divisions + 1 evenly spaced x values.
        /// </summary>
        private int Divisions = 1;
        /// <summary>
        /// Only EXPO_FIT reads these, keeping points inside any range with both bounds included.
        /// Null or empty keeps every point.
        /// </summary>
        private DiX[] Ranges;

        /// <summary>
        /// The double Divisions is truncated, so 4.9 becomes 4.
        /// </summary>
        public ComplexOp(int OpID,DataSeries series,double Divisions)
        {
            _Series1=series;
            _OpId=OpID;
            this.Divisions = (int)Divisions;
            DoOp();
        }

        public ComplexOp(int OpID, DataSeries series, double Divisions, DiX[] Ranges)
        {
            _Series1 = series;
            _OpId = OpID;
            this.Ranges = Ranges;
            this.Divisions = (int)Divisions;
            DoOp();
        }

        /// <summary>
        /// Fits y = a - b*exp(-c*x) to the series by least squares; ACI_MODEL also reads the A/Ci curve from it.
        /// </summary>
        public override void DoOp()
        {
            ArrayList pts = new ArrayList();
            for (int i = 0; i < _Series1.PointsCount; i++)
            {
                DataPoint d = _Series1.DataPoint(i);
                bool inside = _OpId != EXPO_FIT || Ranges == null || Ranges.Length == 0;
                if (!inside)
                    foreach (DiX r in Ranges)
                        if (d.x >= r.x1 && d.x <= r.x2) inside = true;
                if (inside) pts.Add(d);
            }
            MData = new ACiCurveModelData();
            MData.Fitted = new DataSeries();
            // Three parameters need at least three points. With fewer, the model keeps its default
            // field values.
            if (pts.Count < 3) return;
            double xmin = ((DataPoint)pts[0]).x, xmax = xmin;
            foreach (DataPoint d in pts)
            {
                xmin = Math.Min(xmin, d.x);
                xmax = Math.Max(xmax, d.x);
            }
            // Falls back to 1 when all x are equal, so the scale for c stays finite.
            double span = xmax > xmin ? xmax - xmin : 1;
            // scan c on a logarithmic grid, then narrow the best interval by golden section
            double best = 0, bestSq = double.MaxValue;
            for (int k = 0; k <= 240; k++)
            {
                // k/40 gives 40 steps per decade, so c*span runs from 0.001 to 1000 over 241
                // values.
                double c = Math.Pow(10, -3 + k / 40.0) / span;
                double sq = FitAB(pts, c)[2];
                if (sq < bestSq) { bestSq = sq; best = c; }
            }
            // The bracket reaches one grid step on either side of the best grid value.
            double lo = best / Math.Pow(10, 1 / 40.0), hi = best * Math.Pow(10, 1 / 40.0);
            for (int k = 0; k < 100; k++)
            {
                double m1 = hi - (hi - lo) * 0.618034, m2 = lo + (hi - lo) * 0.618034;
                // The probe with the larger squared error loses the outer part of the bracket on
                // its side. After 100 rounds the bracket is about 0.618^100 of its start.
                if (FitAB(pts, m1)[2] < FitAB(pts, m2)[2]) hi = m2; else lo = m1;
            }
            double cfit = (lo + hi) / 2;
            double[] ab = FitAB(pts, cfit);
            // FitAB already returns b negated, so ABC matches y = a - b*exp(-c*x).
            MData.ABC = new double[] { ab[0], ab[1], cfit };
            MData.LeastSQ = ab[2];
            ArrayList fitted = new ArrayList();
            if (Divisions < 2)
                foreach (DataPoint d in pts) fitted.Add(new DataPoint(d.x, ab[0] - ab[1] * Math.Exp(-cfit * d.x)));
            else
                for (int k = 0; k <= Divisions; k++)
                {
                    // With Divisions 4, xmin 0 and xmax 100, this samples x = 0, 25, 50, 75, 100.
                    double x = xmin + (xmax - xmin) * k / Divisions;
                    fitted.Add(new DataPoint(x, ab[0] - ab[1] * Math.Exp(-cfit * x)));
                }
            MData.Fitted = new DataSeries((DataPoint[])fitted.ToArray(typeof(DataPoint)), _Series1.Name);
            if (_OpId == ACI_MODEL)
            {
                MData.Amax = ab[0];
                // Solving a - b*exp(-c*x) = 0 gives x = ln(b/a)/c, the point where the curve
                // crosses zero. Math.Log returns NaN when b/a is negative.
                MData.CompensationCO2 = Math.Log(ab[1] / ab[0]) / cfit;
                // The slope b*c*exp(-c*x) at that crossing, where exp(-c*x) = a/b, equals a*c.
                MData.Ce = ab[0] * cfit;
            }
        }

        // for a given c, a and b by linear least squares on u = exp(-c*x); returns {a, b, sum of squared residuals}
        private static double[] FitAB(ArrayList pts, double c)
        {
            double su = 0, sy = 0, suu = 0, suy = 0, n = pts.Count;
            foreach (DataPoint d in pts)
            {
                double u = Math.Exp(-c * d.x);
                su += u; sy += d.y; suu += u * u; suy += u * d.y;
            }
            double det = n * suu - su * su;
            // det is zero when every u is equal, for example when all x are alike. Returning
            // MaxValue as the error keeps the search from choosing that c.
            if (det == 0) return new double[] { sy / n, 0, double.MaxValue };
            double k = (n * suy - su * sy) / det;
            double a = (sy - k * su) / n, sq = 0;
            foreach (DataPoint d in pts)
                sq += Math.Pow(d.y - a - k * Math.Exp(-c * d.x), 2);
            // The regression fits y = a + k*u, so b = -k for the a - b*u model.
            return new double[] { a, -k, sq };
        }

        public override object Result()
        {
            // EXPO_FIT yields only the fitted DataSeries. Every other id yields the
            // ACiCurveModelData.
            if (_OpId == EXPO_FIT) return MData.Fitted;
            return MData;
        }
    }

    /// <summary>
    /// CO2 data
    /// </summary>
    public class ACiCurveModelData
    {
        /// <summary>
        /// -1 marks a value that was not computed. DoOp sets Amax, Ce and CompensationCO2 only for
        /// ACI_MODEL with at least three points.
        /// </summary>
        public double Amax=-1;
        public double Ce=-1;
        public double CompensationCO2 = -1;
        public double StomatalLimitation = -1;
        public double NonStomatalLimitation = -1;
        /// <summary>
        /// Holds the sum of squared residuals of the final fit once DoOp gets past the three-point
        /// check.
        /// </summary>
        public double LeastSQ = 1;
        public SeriesCollection AllFitted;
        public DataSeries Fitted;
        /// <summary>
        /// Holds {a, b, c} of the fitted curve.
        /// </summary>
        public double[] ABC;

        public ACiCurveModelData()
        {

        }
    }
   
    /// <summary>
    /// Holds three coefficients, all set by the constructor.
    /// </summary>
    public class ABCData
    {

        public double a=-1;
        public double b=-1;
        public double c=-1;

        public ABCData(double a,double b,double c)
        {
            this.a=a;
            this.b=b;
            this.c=c;
        }
    }
}
