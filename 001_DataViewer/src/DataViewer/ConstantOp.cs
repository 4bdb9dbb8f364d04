/*
 * Reduces a series to a single number. The constructor stores the op code and series and computes
 * at once, so Result only returns the stored value. SUM adds every y value, AVERAGE divides that
 * sum by the point count, and any other code leaves the value as it was.
 */
namespace DataViewer
{
	public class ConstantOp : Op
	{
		public const int SUM = 130;
        public const int AVERAGE = 140;
        
		public ConstantOp(int OpID, DataSeries series)
		{
            _OpId = OpID;
            Series1 = series;
            DoOp();
		}
        public override void DoOp()
        {
            switch (this._OpId)
            {
                case SUM:
                    {
                        _Value = 0;
                        for (int i = 0; i < _Series1.PointsCount; i++)
                            this._Value += _Series1.DataPoint(i).y;
                        break;
                    }
                case AVERAGE:
                    {
                        _Value = 0;
                        for (int i = 0; i < _Series1.PointsCount; i++)
                            this._Value += _Series1.DataPoint(i).y;
                        _Value /= _Series1.PointsCount;
                        break;
                    }
            }
        }
        public override object Result()
        {
            return _Value;
        }
    }
}
