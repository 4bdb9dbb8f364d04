using System;
using System.IO;
using System.Collections;

namespace DataViewer
{
    /// <summary>
    /// Summary description for DataPoint.
    /// </summary>
    public class DataPoint
    {
        /// <summary>
        /// Xvalue of this DataPoint
        /// </summary>
        public double x;
        /// <summary>
        /// Yvalue of this DataPoint
        /// </summary>
        public double y;
        /// <summary>
        /// whether this DataPoint is a special point or not
        /// </summary>
        public bool Original = true;
        /// <summary>
        /// Text thing
        /// </summary>
        public string Text = "";
        /// <summary>
        /// Text thing
        /// </summary>
        public string Text2 = "";
        /// <summary>
        /// Arbitrary Object attached to DataPoint
        /// </summary>
        public object Obj;
        /// <summary>
        /// DataPoint constructor
        /// </summary>
        /// <param name="x">Xvalue of this DataPoint</param>
        /// <param name="y">Yvalue of this DataPoint</param>
        public DataPoint(double x, double y)
        {
            // y is clamped so every point holds a finite value: NaN becomes 0, +∞ becomes
            // Double.MaxValue, and -∞ becomes Double.MinValue (the most negative finite double). x
            // is stored as given.
            if( double.IsNaN(y) )
                y=0;

            if( double.IsPositiveInfinity(y) )
                y=Double.MaxValue;
            else if( double.IsNegativeInfinity(y) )
                y=Double.MinValue;
            this.x = x;
            this.y = y;
        }
        /// <summary>
        /// DataPoint Constructor
        /// </summary>
        /// <param name="x">Xvalue of this DataPoint</param>
        /// <param name="y">Yvalue of this DataPoint</param>
        /// <param name="Original">whether this is special point or not</param>
        public DataPoint(double x, double y, bool Original) : this(x,y)
        {
            this.Original = Original;
        }
        /// <summary>
        /// DataPoint Constructor
        /// </summary>
        public DataPoint()
        {}
        /// <summary>
        /// Clone the DataPoint
        /// </summary>
        /// <returns>Cloned DataPoint</returns>
        public DataPoint Clone()
        {
            DataPoint p = new DataPoint(x,y,Original);
            p.Text = Text;
            p.Text2 = Text2;
            p.Obj = Obj;
            return p;
        }
    }

    /// <summary>
    /// A Series of DataPoints
    /// </summary>
    public class DataSeries
    {
        /// <summary>
        /// All seven lists run in parallel: index i in each one describes the same point, so they
        /// must keep the same length. _XData holds offsets from StartTime in units of TimeUnit, not
        /// absolute x values.
        /// </summary>
        public ArrayList _YData = new ArrayList();                        // Y-values
        public ArrayList _XData = new ArrayList();                        // X-values
        private ArrayList _Positions = new ArrayList();                     // array that holds the positions of the data after sorting
        private ArrayList _Original = new ArrayList();
        private ArrayList _Objects = new ArrayList();
        private ArrayList _Text = new ArrayList();
        private ArrayList _Text2 = new ArrayList();
        /// <summary>
        /// Units of time per DataPoint
        /// </summary>
        public int TimeUnit = 1;        // is the Time Unit between points, e.g 1
        /// <summary>
        /// first x Value in the series
        /// </summary>
        public double StartTime = 1;      // is the first point's time value
        /// <summary>
        /// Name of this Data Series
        /// </summary>
        public string Name = "";
        public DataSeries(bool x)
        {
        }
        /// <summary>
        /// Create a Data series from the specified data points
        /// </summary>
        /// <param name="oData">Data of DataSeries</param>
        /// <param name="TimeUnit">Time Incriment between each value</param>
        /// <param name="StartTime">Time of the first value in the serie</param>
        public DataSeries(ArrayList oData, int TimeUnit, int StartTime)
        {
            // The series keeps the caller's ArrayList itself, so later changes to oData show up
            // here. X becomes 0..n-1, which gives x = i × TimeUnit + StartTime.
            _YData = oData;
            this.StartTime = StartTime;
            this.TimeUnit = TimeUnit;

            CreateXData(_YData);
            CreatePositions();
        }
        /// <summary>
        /// Create a Data Series from the specified data points
        /// </summary>
        /// <param name="oData">Data of DataSeries</param>
        /// <param name="TimeUnit">Time Incriment between each value</param>
        public DataSeries(ArrayList oData, int TimeUnit) : this(oData,TimeUnit,1)
        {}
        /// <summary>
        /// Create a DataSeries from the specified data points
        /// </summary>
        /// <param name="oData">Data of new dataseries</param>
        public DataSeries(ArrayList oData) : this(oData,1,1)
        {}
        /// <summary>
        /// Create a DataSeries from an array of data points
        /// </summary>
        /// <param name="points">This DataSeries</param>
        /// <param name="Name">Name of this data series</param>
        public DataSeries(DataPoint[] points, string Name) : this(points)
        {
            this.Name = Name;
        }
        /// <summary>
        /// Create a DataSeries from an array of data points
        /// </summary>
        /// <param name="points">This DataSeries</param>
        public DataSeries(DataPoint[] points)
        {
            if( points.Length >= 2 )
            {
                TimeUnit = 1;
                // The first point's x becomes StartTime and TimeUnit is 1, so the stored offsets
                // are x minus the first x. An empty array leaves every list empty.
                this.StartTime = points[0].x;

                foreach(DataPoint p in points)
                {
                    _XData.Add( (double)((p.x - StartTime)/TimeUnit));
                    _YData.Add( p.y);
                    _Original.Add(p.Original);
                    _Text.Add(p.Text);
                    _Text2.Add(p.Text2);
                    _Objects.Add(p.Obj);
                }

                CreatePositions();
            }
            else if( points.Length == 1 )
            {
                this.StartTime = points[0].x;
                _XData.Add( 0d );
                _YData.Add( points[0].y );
                _Original.Add(points[0].Original);
                _Text.Add(points[0].Text);
                _Text2.Add(points[0].Text2);
                _Objects.Add(points[0].Obj);
                CreatePositions();
            }
        }
        /// <summary>
        /// Give this DataSeries the given X-Series
        /// </summary>
        /// <param name="XValues">An Array of values to be the new XValues for this dataseries</param>
        public void SetXSeries(DataSeries XValues)
        {
            // The Y values of XValues become absolute x values, with the first one as StartTime.
            // Only _XData is replaced, so XValues must hold as many points as this series. An
            // empty XValues throws.
            this.StartTime = XValues.DataPoint(0).y;
            this.TimeUnit = 1;
            _XData = new ArrayList();
            foreach(double d in XValues._YData)
                _XData.Add(d - StartTime);
        }
        /// <summary>
        /// Create and XSeries for this DataSeries
        /// </summary>
        /// <returns>a dataseries containig the X values of this series as its Y values</returns>
        public DataSeries XSeries()
        {
            DataPoint[] points = new DataPoint[PointsCount];

            for(int i=0;i<points.Length;i++)
            {
                // Each point's x is copied into both x and y. The new series therefore gets
                // StartTime equal to the first x.
                points[i] = new DataPoint(this.DataPoint(i).x,this.DataPoint(i).x);
            }

            return new DataSeries(points, this.Name);
        }
        /// <summary>
        /// Add a point on to the end of this DataSeries
        /// </summary>
        /// <param name="DP">Datapoint to add</param>
        public void AddPoint(DataPoint DP)
        {

            // After the first point, x is stored as an offset. For example, StartTime 10, TimeUnit
            // 2 and x 15 store 2.5. The first point instead sets StartTime, so its offset is 0.
            if( PointsCount >0 )
                _XData.Add((double)((DP.x - StartTime)/TimeUnit));
            else
            {
                StartTime = DP.x;
                _XData.Add((double)0);
            }
            _YData.Add( DP.y );
            _Original.Add(DP.Original);
            _Text.Add(DP.Text);
            _Text2.Add(DP.Text2);
            _Objects.Add(DP.Obj);
            // _XData already contains the new point at this line, so Count-1 is the new point's
            // index.
            this._Positions.Add(_XData.Count-1); // the point added should be last in the sort

        }

        public void ConvertXToOrder()
        {
            for(int i=0;i<_XData.Count;i++)
                _XData[i] = (double)i;

            // With StartTime 0 and TimeUnit 1, DataPoint(i).x becomes exactly i.
            StartTime = 0;
            TimeUnit = 1;
        }
        /// <summary>
        /// Create a Data series from the specified data points
        /// </summary>
        /// <param name="oData">Data of DataSeries</param>
        /// <param name="TimeUnit">Time Incriment between each value</param>
        /// <param name="StartTime">Time of the first value in the serie</param>
        public DataSeries(double[] oData, int TimeUnit, int StartTime)
        {
            for(int i=0;i<oData.Length;i++)
                _YData.Add(oData[i]);
            this.TimeUnit = TimeUnit;
            this.StartTime = StartTime;

            CreateXData(_YData);
            CreatePositions();
        }

        /// <summary>
        /// Create a Data Series from the specified data points
        /// </summary>
        /// <param name="oData">Data of DataSeries</param>
        /// <param name="TimeUnit">Time Incriment between each value</param>
        public DataSeries(double[] oData, int TimeUnit) : this(oData,TimeUnit,0)
        {}
        /// <summary>
        /// Create a DataSeries from the specified data points
        /// </summary>
        /// <param name="oData">Data of new dataseries</param>
        public DataSeries(double[] oData) : this(oData,1,0)
        {}



        /// <summary>
        /// Create a DataSeries, used for binary creation etc
        /// </summary>
        public DataSeries()
        {
            // _Positions keeps the list created by its field initializer.
            _XData = new ArrayList();
            _YData = new ArrayList();
            _Original = new ArrayList();
            _Text = new ArrayList();
            _Text2 = new ArrayList();
            _Objects = new ArrayList();
        }
        /// <summary>
        /// Compare two DataSeries for equality
        /// </summary>
        /// <param name="ds">Second series to be compared with this instance</param>
        /// <returns>true if they are the same</returns>
        public bool Equals(DataSeries ds)
        {
            if( !this.Name.Equals(ds.Name))
                return false;

            if( this.PointsCount != ds.PointsCount)
                return false;

            for(int i=0;i<this.PointsCount;i++)
            {
                if(this.DataPoint(i).x != ds.DataPoint(i).x || this.DataPoint(i).y != ds.DataPoint(i).y)
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Create the X data for this dataseries if only Y data is supplied
        /// </summary>
        /// <param name="YData">YData of this DataSeries</param>
        void CreateXData(ArrayList YData)
        {
            _XData = new ArrayList();
            _Original = new ArrayList();
            for(int i=0;i<YData.Count;i++)
            {
                _XData.Add( (double)i );
                _Original.Add(true);
                _Text.Add("");
                _Text2.Add("");
                _Objects.Add(null);
            }
        }
        /// <summary>
        /// Create Positions of this DataSeries without sorting
        /// </summary>
        public void CreatePositions()
        {
            _Positions.Clear();
            for(int i=0;i<PointsCount;i++)
                _Positions.Add(i);
        }
        /// <summary>
        /// Check wether the provided points are at regular points in time
        /// </summary>
        /// <param name="points">An array of DataPoint to get positions of</param>
        /// <returns>true is the points are equally spaced</returns>
        private bool CheckTimeLinearity(DataPoint[] points)
        {
            if( points.Length < 2 )
                return false;

            // Both x values are truncated to int before differencing. For example, 0.5, 1.7, 2.9
            // become 0, 1, 2, which counts as evenly spaced. Fewer than two points return false.
            int offset = (int)points[1].x - (int)points[0].x; // the point that everything should be equal to

            // loop thru the other points comparing offsets
            for(int i=1;i<points.Length-1;i++)
            {
                int testOffsetA = (int)points[i+1].x - (int)points[i].x;

                if( testOffsetA != offset )
                    return false;
            }

            return true;
        }

        /* Writes this DataSeries to a Stream
         * @param stream the stream to write this DataSeries to
         */
        public void SaveToFileStream(BinaryWriter bwriter)
        {
            try
            {
                // Layout: Name (length-prefixed string), count (int32), TimeUnit (int32),
                // StartTime (double), then per point the stored X offset, Y (doubles) and Original
                // (bool). Text, Text2 and Obj are not written. ReadFromFileStream must read fields
                // in this exact order.
                bwriter.Write(Name);
                bwriter.Write(_YData.Count);
                bwriter.Write(TimeUnit);
                bwriter.Write(StartTime);

                double d;
                bool original;

                for(int i=0;i<_YData.Count;i++)
                {
                    d = (double)_XData[i];
                    bwriter.Write(d);
                    d = (double)_YData[i];
                    bwriter.Write(d);
                    original = (bool)_Original[i];
                    bwriter.Write(original);
                }
            }
            catch(Exception)
            {
                throw;
            }
        }

        /* Reads a DataSeries from a stream
         * @param stream The stream to read this DataSeries from
         */
        public void ReadFromFileStream(BinaryReader breader)
        {
            try
            {

                this.Name = breader.ReadString();

                int length = breader.ReadInt32();
                this.TimeUnit = breader.ReadInt32();
                this.StartTime = breader.ReadDouble();

                // Points are appended to the existing lists, so this is meant for a freshly
                // constructed, empty series. Text fields come back empty and Obj comes back null.
                for(int i=0;i<length;i++)
                {
                    _XData.Add(breader.ReadDouble());
                    _YData.Add(breader.ReadDouble());
                    this._Original.Add(breader.ReadBoolean());
                    _Text.Add("");
                    _Text2.Add("");
                    _Objects.Add(null);
                }

                CreatePositions();
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sorts this DataSeries into the order of the positions specified. Does not mess up the positions list.
        /// </summary>
        public void Sort(ArrayList positions)
        {

            try
            {
                ArrayList tempYData = new ArrayList(),tempXData = new ArrayList();
                ArrayList tempOrig = new ArrayList(),tempText = new ArrayList(),tempText2 = new ArrayList(),tempObjects = new ArrayList();



                for(int i=0;i<_YData.Count;i++) // should be same length for all other dataseries
                {
                    // The new element i is old element positions[i], so positions must contain at
                    // least PointsCount valid indices. The lists are replaced only after the loop
                    // completes, so if an exception occurs the series keeps its old order.
                    tempYData.Add((double)_YData[(int)positions[i]]);
                    tempXData.Add((double)_XData[(int)positions[i]]);
                    tempOrig.Add( (bool)_Original[(int)positions[i]] );
                    tempText.Add(_Text[(int)positions[i]]);
                    tempText2.Add(_Text2[(int)positions[i]]);
                    tempObjects.Add(_Objects[(int)positions[i]]);
                }

                _XData = tempXData;
                _YData = tempYData;
                _Original = tempOrig;
                _Text = tempText;
                _Text2 = tempText2;
                _Objects = tempObjects;
            }
            catch(Exception)
            {
            }
        }

        public void SortByY()
        {
            int tempIndex = 0;

            // wey to order the positions
            for(int i=0;i<_Positions.Count;i++)
                _Positions[i] = i;

            for( int i = 0; i< _YData.Count; i++ )
            {
                tempIndex = Smallest(_YData,i); // find smallest point

                Swap(_YData,i,tempIndex); // swap the points
                Swap(_XData,i,tempIndex); // swap these partner points

                SwapBool(_Original,i,tempIndex); // swap partner
                SwapInt(_Positions,i,tempIndex); // swap partner
                try
                {
                    SwapString(_Text,i,tempIndex);
                    SwapString(_Text2,i,tempIndex);
                    SwapObject(_Objects,i,tempIndex);
                }
                catch(Exception)
                {
                }




            }
        }

        public void SortByX()
        {
            // Unlike SortByY, _Positions is not reset here, so it goes on carrying indices from
            // whatever order it held before.
            int tempIndex = 0;
            for( int i = 0; i< _XData.Count; i++ )
            {
                tempIndex = Smallest(_XData,i); // find smallest point

                Swap(_YData,i,tempIndex); // swap the points
                Swap(_XData,i,tempIndex); // swap these partner points

                SwapInt(_Positions,i,tempIndex);
                SwapBool(_Original,i,tempIndex);
                try
                {
                    SwapString(_Text,i,tempIndex);
                    SwapString(_Text2,i,tempIndex);
                    SwapObject(_Objects,i,tempIndex);
                }
                catch(Exception)
                {
                }
            }

        }

        /// <summary>
        /// Find the index of the smallest value of this DataSeries - unrestricted
        /// </summary>
        /// <returns>index</returns>
        public int Smallest()
        {
            return this.Smallest(this._YData,0);
        }
        /// <summary>
        /// This DataSeries's smallest value
        /// </summary>
        public double SmallestValue()
        {
            // On an empty series, Smallest returns 0 and this indexing throws
            // ArgumentOutOfRangeException.
            return (double)_YData[Smallest(_YData,0)];
        }

        public int Smallest(ArrayList data,int startIndex)
        {
            int index = startIndex;
            // Returns startIndex when data is empty or startIndex is past the end. On ties the
            // first index wins. The same rules apply in Biggest.
            for(int i=startIndex;i<data.Count;i++)
                if( (double)data[index] > (double)data[i] )
                    index = i;

            return index;
        }

        public int Biggest()
        {
            return Biggest(_YData,0);
        }

        public double BiggestValue()
        {
            return (double)_YData[Biggest(_YData,0)];
        }

        public double GetApproximateDataValue(double xvalue)
        {
            // This assumes x ascends in stored order. For the first pair of points that brackets
            // xvalue, it returns the plain mean of the two y values, not an interpolation by x.
            // For example, (0,2),(4,6) at xvalue 1 gives 4.
            for(int i=0;i<this._XData.Count-1;i++)
            {
                DataPoint topPoint = this.DataPoint(i);
                DataPoint bottomPoint = this.DataPoint(i+1);

                if(xvalue >= topPoint.x && xvalue <= bottomPoint.x)
                {
                    return (topPoint.y + bottomPoint.y) / 2;
                }
            }

            // Outside the covered range, the first or last y is returned. On an empty series,
            // DataPoint(-1) is redirected to index 0 and throws.
            if( xvalue <= StartTime )
                return this.DataPoint(0).y;
            else
                return this.DataPoint(this.PointsCount-1).y;
        }

        /// <summary>
        /// This is a step lookup: it returns the point at atTime, or the last point before it. It
        /// assumes x ascends in stored order.
        /// </summary>
        public DataPoint DataPointByTime(double atTime)
        {
            if( atTime <= StartTime)
                return this.DataPoint(0);
            if( atTime > this.DataPoint(this.PointsCount-1).x)
                return this.DataPoint(this.PointsCount-1);

            for(int i=1;i<this.PointsCount;i++)
            {
                if( this.DataPoint(i).x > atTime )
                {
                    return this.DataPoint(i-1);

                }
                else if( this.DataPoint(i).x == atTime )
                {
                    return this.DataPoint(i);
                }
            }
            return null;
        }
        public DataPoint DataPointByXNotSpec(int atTime)
        {
            int loci = DataPointIndexByXNotSpec(atTime);
            if(loci != -1)
                return this.DataPoint(loci);
            else
                return null;
        }

        public int DataPointIndexByXNotSpec(int atTime)
        {
            for(int i=0;i<this.PointsCount-1;i++)
            {
                // StartTime and the scaled offset are each truncated separately. For example,
                // StartTime 1.5 with an offset of 2 compares as 3, not 3.5. The method returns the
                // left index of the first bracketing pair, or -1 if no pair brackets atTime or
                // there are fewer than two points.
                if( (int)((double)_XData[i]*TimeUnit) +(int)StartTime <= atTime
                    && (int)((double)_XData[i+1]*TimeUnit) +(int)StartTime >= atTime)
                    return i;
            }
            return -1;
        }

        public int Biggest(ArrayList data,int startIndex)
        {
            int index = startIndex;
            for(int i=startIndex;i<data.Count;i++)
            {
            if( (double)data[index] < (double)data[i] )
                index = i;
            }
            return index;
        }

        private void Swap(ArrayList data,int aInd,int bInd)
        {
            if( data.Count == 0 )
                return;

            double temp = (double)data[aInd];
            data[aInd] = (double)data[bInd];
            data[bInd] = temp;
        }

        private void SwapBool(ArrayList data, int aInd, int bInd)
        {
            if( data.Count == 0 )
                return;

            bool temp = (bool)data[aInd];
            data[aInd] = (bool)data[bInd];
            data[bInd] = temp;
        }
        private void SwapInt(ArrayList data, int aInd, int bInd)
        {
            if( data.Count == 0 )
                return;

            int temp = (int)data[aInd];
            data[aInd] = (int)data[bInd];
            data[bInd] = temp;
        }
        private void SwapString(ArrayList data,int aInd,int bInd)
        {
            if( data.Count == 0 )
                return;

            String temp = (String)data[aInd];
            data[aInd] = (String)data[bInd];
            data[bInd] = temp;
        }

        public void SwapObject(ArrayList data, int aInd, int bInd)
        {
            if( data.Count == 0 )
                return;
            Object temp = data[aInd];
            data[aInd] = data[bInd];
            data[bInd] = temp;
        }
        /// <summary>
        /// Gets the Datapoint at the specified index
        /// </summary>
        /// <param name="index">the index of the datapoint</param>
        /// <returns>the datapoint</returns>
        public DataPoint DataPoint(int index)
        {
            // Callers passing -1 (for example PointsCount-1 on an empty series) get index 0
            // instead.
            if( index == -1) // will never have -1 index so return startPoint
                return DataPoint(0);

            // x is rebuilt as stored offset × TimeUnit + StartTime. For example, StartTime 10,
            // TimeUnit 2 and a stored 3 give x = 16. Each call builds a new DataPoint, so changing
            // the result does not change the series. Stored Y values also pass through the
            // clamping constructor here, so a stored NaN reads back as 0.
            DataPoint p = new DataPoint((double)(_XData[index])*TimeUnit + (double)StartTime,(double)_YData[index], (bool)_Original[index]);
            p.Text = (string)_Text[index];
            p.Text2 = (string)_Text2[index];
            p.Obj = _Objects[index];
            return p;
        }
        /// <summary>
        /// Gets the Datapoint with the specified x value
        /// </summary>
        /// <param name="AtXValue">the x value of the datapoint</param>
        /// <returns>the datapoint</returns>
        public DataPoint DataPointByX(double AtXValue)
        {
            for(int i = 0; i<PointsCount; i++)
            {
                // This compares the stored offset with AtXValue / TimeUnit and ignores StartTime,
                // so AtXValue is an offset rather than an absolute x. For example, with StartTime
                // 10 and TimeUnit 2, the point at x 14 is stored as 2: DataPointByX(4) finds it,
                // but DataPointByX(14) does not. The match uses exact double equality.
                if((double)_XData[i] == (double)(AtXValue/TimeUnit))
                    return DataPoint(i);
            }
            return null;
        }
        /// <summary>
        /// Gets the datapoint with the specified y value
        /// </summary>
        public DataPoint DataPointByY(double AtYValue)
        {
            for(int i = 0; i<PointsCount; i++)
            {
                if((double)_YData[i] == AtYValue)
                    return DataPoint(i);
            }
            return null;
        }

        /// <summary>
        /// Retreives only the original Points
        /// </summary>
        public DataPoint[] GetOriginalPoints()
        {
            ArrayList ps = new ArrayList();
            for(int i=0;i<PointsCount;i++)
            {
                if(DataPoint(i).Original)
                    ps.Add(this.DataPoint(i));

            }
            return (DataPoint[])ps.ToArray(typeof(DataPoint));
        }

        /// <summary>
        /// Creates an array of datapoints from this DataSeries
        /// </summary>
        /// <returns>an array of type DataPoint</returns>
        public DataPoint[] GetAllPoints()
        {
            try
            {
                DataPoint[] dPoints = new DataPoint[PointsCount];

                for(int i=0;i<PointsCount;i++)
                {
                    dPoints[i] = DataPoint(i);
                }

                return dPoints;
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates a dataseries from this dataseries using offsets
        /// </summary>
        /// <param name="x1">The position of the first value</param>
        /// <param name="x2">the position of the last value</param>
        /// <returns>a DataSeries</returns>
        public DataSeries CreateFromOffsets(double x1, double x2)
        {
            // x1 and x2 are offsets, as in DataPointByX. The count truncates, so x1 0, x2 5 and
            // TimeUnit 2 give 3 lookups, at 0, 2 and 4. Positions with no exact match are skipped.
            int count =(int)((x2 - x1)/this.TimeUnit)+1;
            ArrayList points = new ArrayList();

            for(int i=0;i<count;i++)
            {
                DataPoint p = DataPointByX(x1 + (double)i*TimeUnit);
                if(p != null) points.Add(p);
            }

            // The result goes through the DataPoint[] constructor, so its StartTime is the first
            // found point's absolute x and its TimeUnit is 1. It is empty if nothing matched.
            return new DataSeries((DataPoint[])points.ToArray(typeof(DataPoint)));
        }
        /// <summary>
        /// Clones this DataSeries to a new DataSeries
        /// </summary>
        /// <returns>a cloned DataSeries</returns>
        public DataSeries Clone()
        {
            // The copy has TimeUnit 1 and absolute-offset X values, and Positions is reset to
            // identity. Obj references are shared, not copied.
            return new DataSeries(GetAllPoints(), this.Name);
        }
        /// <summary>
        /// Copies the data from the series into this data series
        /// </summary>
        public void BecomeDataSeries(DataSeries series)
        {
            _XData.Clear();
            _YData.Clear();
            _Original.Clear();

            // Values are copied into this instance's own lists. The Text, Text2 and Obj lists are
            // new, but their elements are the same references. Positions is rebuilt as identity
            // and not copied.
            foreach(double d in series._XData)
                _XData.Add(d);
            foreach(double d in series._YData)
                _YData.Add(d);
            foreach(bool d in series._Original)
                _Original.Add(d);
            _Text = new ArrayList(series._Text);
            _Text2 = new ArrayList(series._Text2);
            _Objects = new ArrayList(series._Objects);
            CreatePositions();

            TimeUnit = series.TimeUnit;
            StartTime = series.StartTime;
        }

        public void RemovePoint(double x)
        {
            for(int i=0;i<PointsCount;i++)
            {
                // Only the first point whose rebuilt x exactly equals the given x is removed.
                if(DataPoint(i).x == x)
                {
                    RemovePoint(i);
                    return;
                }
            }
        }

        public void RemovePoint(int index)
        {
            _XData.RemoveAt(index);
            _YData.RemoveAt(index);
            _Original.RemoveAt(index);
            _Text.RemoveAt(index);
            _Text2.RemoveAt(index);
            _Objects.RemoveAt(index);
            // Only the entry at this index is removed from _Positions; the remaining entries keep
            // their values.
            _Positions.RemoveAt(index);
        }
        public void RemovePoint(DataPoint p)
        {
            for(int i=0;i<PointsCount;i++)
            {
                if(DataPoint(i).x == p.x)
                {
                    RemovePoint(i);
                    return;
                }
            }
        }
        // properties

        /// <summary>
        /// Supplies an array of datapoints
        /// </summary>
        public DataPoint[] Points
        {
            get
            {
                return GetAllPoints();
            }
        }

        public DataPoint[] OriginalPoints
        {
            get
            {
                return GetOriginalPoints();
            }
        }
        /// <summary>
        /// The positions of the points as they were sorted
        /// </summary>
        public ArrayList Positions
        {
            get
            {
                return _Positions;
            }
        }

        public ArrayList XPositions
        {
            get
            {
                // This returns the live list of stored offsets, not absolute x values, so writing
                // to it changes the series.
                return _XData;
            }
        }

        /// <summary>
        /// Returns the number of points in this series
        /// </summary>
        public int PointsCount
        {
            get
            {
                return _YData.Count;
            }
        }
        /// <summary>
        /// Returns the number of type original points in this series
        /// </summary>
        public int OriginalPointsCount
        {
            get
            {
                int count = 0;
                for(int i=0;i<this.PointsCount;i++)
                    if( (bool)_Original[i] )
                        count++;

                return count;
            }
        }




    }
}
