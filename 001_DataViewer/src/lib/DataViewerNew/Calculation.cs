using System;
using System.Collections;

namespace DataViewer
{
    public class DixOp : Op
    {
        public const int DELTA = 10;
        public const int DELTA_NO_AVG = 30;
        public const int EXCLUDE_BETWEEN = 40;
        public const int DELTA_SUM = 20;

        private double _ResultValue;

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
       
        public void DeltaSum()
        {
            Delta();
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

    public class ComplexOp: Op
    {
        public const int ACI_MODEL = 10;
        public const int EXPO_FIT = 20;
        public const int LIN_FIT = 30;
        private ACiCurveModelData MData;
        private int Divisions = 1;
        private DiX[] Ranges;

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

        public override void DoOp()
        {
        }

        public override object Result()
        {
            return MData;
        }
    }

    /// <summary>
    /// CO2 data
    /// </summary>
    public class ACiCurveModelData
    {
        public double Amax=-1;
        public double Ce=-1;
        public double CompensationCO2 = -1;
        public double StomatalLimitation = -1;
        public double NonStomatalLimitation = -1;
        public double LeastSQ = 1;
        public SeriesCollection AllFitted;
        public DataSeries Fitted;
        public double[] ABC;

        public ACiCurveModelData()
        {

        }
    }
   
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
