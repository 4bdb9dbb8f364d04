/*
 * Keeps an ordered list of DataSeries that are viewed together and reshapes them as a group:
 * trimming them to a shared x range, switching which values serve as x, resampling to common time
 * steps, merging or combining collections, and saving them in a binary format. XMode is either
 * TIME_AS_X, where each point's own x is its time, or the index of a series whose y values act as
 * the x of every series, with points paired by index. SetXMode reorders all series so that pairing
 * holds. Imprint then writes those x values into the points and sets Imprinted, after which
 * SetXMode does nothing and AddSeries stops trimming. Several summary queries read Series(0)
 * first, so they need at least one non-empty series.
 */
using System;
using System.Collections;
using System.IO;

namespace DataViewer
{
	public class SeriesCollection
	{
		/// <summary>
		/// Series in insertion order; the index into this list is the one XMode, Series(int) and
		/// RemoveSeries use.
		/// </summary>
		readonly ArrayList                                 SeriesArr = new ArrayList();
		readonly ArrayList Ops = new ArrayList();
		/// <summary>
		/// Either TIME_AS_X (-1) or the index of the series whose y values give x; RemoveSeries
		/// keeps it pointing at the same series.
		/// </summary>
		int                                            XMode = TIME_AS_X; //Time mode
		public string                                       Name = "";
		/// <summary>
		/// Each AppendToLog puts a CRLF before its text, so a non-empty log begins with a line
		/// break.
		/// </summary>
		public string                              HistoryLog = "";

		public SeriesCollection() {}
		public SeriesCollection(string Name) {this.Name = Name;}

		public int DataXMode
		{
			get {return XMode;} 
			set {XMode = value;}
		}
		/// <summary>
		/// Adds the series as given, without cutting it or the existing series to a shared range.
		/// </summary>
		public void                   AddSeriesNoTrim(DataSeries series) {SeriesArr.Add(series);}

		/// <summary>
		/// Once the first series has more than one point and the collection is not Imprinted,
		/// adding a series cuts every existing series and the new one to the x range they share
		/// (see Trim). The first series added is kept whole.
		/// </summary>
		public void                              AddSeries(DataSeries series)
		{
			if(SeriesArr.Count == 0) {SeriesArr.Add(series);return;}
            if(Series(0).PointsCount > 1 && !Imprinted)
            {
                DataSeries tr = Trim(series);
                SeriesArr.Add(tr);
            }
            else
                SeriesArr.Add(series);
		}

        /// <summary>
        /// True when the later-starting series begins exactly on a sample of the other one; equal
        /// start times count as being in phase.
        /// </summary>
        bool IsSamePhase(DataSeries s1, DataSeries s2)
        {
            if(s1.StartTime > s2.StartTime) {return FindStartPoint(s1, s2);}
            else if(s1.StartTime < s2.StartTime) {return FindStartPoint(s2, s1);}
            return true;
        }

		/// <summary>
		/// DataPointByX compares stored offsets against the value divided by TimeUnit, so this asks
		/// whether ofSeries' first x lies a whole number of steps past inSeries' start. Example:
		/// inSeries starts at 0 with TimeUnit 5 and has offset 2; ofSeries starting at 10 gives
		/// 10/5 = 2, a match.
		/// </summary>
		bool FindStartPoint(DataSeries ofSeries, DataSeries inSeries) 
		{
			DataPoint dp = inSeries.DataPointByX(ofSeries.DataPoint(0).x - inSeries.StartTime);
			if(dp != null) {return true;}
			return false;
		}

		public void  SetSeriesAt(DataSeries series, int index) {SeriesArr[index] = series;}


        /// <summary>
        /// Returns a new collection in which every series keeps only its first n points, n being
        /// the smallest point count. The counts are put in a DataSeries so that its SmallestValue
        /// finds n. Example: counts 5, 3 and 8 keep 3 points each.
        /// </summary>
        public SeriesCollection TrimByPointsNumber()
        {
            double [] p = new double[SeriesCount];
            for(int i = 0; i < SeriesCount; i++)
            {
                p[i] = Series(i).PointsCount;
            }

            DataSeries DS = new DataSeries(p);
            SeriesCollection SC = new SeriesCollection(Name);

            for(int i = 0; i < SeriesCount; i++)
            {
                ArrayList pts = new ArrayList();
                for(int j = 0; j < DS.SmallestValue(); j++)
                {
                    pts.Add(Series(i).DataPoint(j));
                }
                SC.AddSeriesNoTrim(new DataSeries((DataPoint[])pts.ToArray(typeof(DataPoint)), Series(i).Name));
            }
            return SC;
        }

		public void                               AppendToLog(string text) {HistoryLog += "\r\n" + text;}

		/// <summary>
		/// Works on clones, so this collection is left untouched; each copy gets x = 0, 1, 2 ... by
		/// point index.
		/// </summary>
		public SeriesCollection ConvertTimeToPointsOrder()
		{
			SeriesCollection res = new SeriesCollection(Name);

            for(int i = 0; i < SeriesCount; i++)
            {
                DataSeries TempSeries = Series(i).Clone();
                TempSeries.ConvertXToOrder();
                res.AddSeriesNoTrim(TempSeries);
            }
            return res;
		}

		/// <summary>
		/// With one collection, that same instance is returned rather than a copy. Otherwise the
		/// series are cloned and appended in order, and the logs and names are concatenated. When
		/// trim is true, each append goes through AddSeries, so every series is cut to the range it
		/// shares with those added before it. The result keeps the default XMode and Imprinted.
		/// </summary>
		public static SeriesCollection MergeWithCollections(bool trim, ArrayList ToMergeWith)
		{
			var merged = new SeriesCollection();


			if(ToMergeWith.Count == 0)           {return new SeriesCollection();      }
			if(ToMergeWith.Count == 1) {return (SeriesCollection)ToMergeWith[0];      }
			
			for(int i = 0; i < ToMergeWith.Count; i++) 
			{
				merged.AppendToLog( ((SeriesCollection)ToMergeWith[i]).HistoryLog);
				merged.Name += " " + ((SeriesCollection)ToMergeWith[i]).Name;
				for(int j = 0; j < ((SeriesCollection)ToMergeWith[i]).SeriesCount; j++)
				{
                    if(trim) {merged.AddSeries(((SeriesCollection)ToMergeWith[i]).Series(j).Clone());}
                    else {merged.AddSeriesNoTrim(((SeriesCollection)ToMergeWith[i]).Series(j).Clone());}
				}
			}
			merged.Name = "(Merged) " + merged.Name;
			return merged;
		}

        /// <summary>
        /// Joins collections point-wise: series i of the result holds the points of series i from
        /// every collection, sorted by x, and is named after the first collection's series i. Only
        /// as many series are built as the smallest collection has, capped at 10000. Points with
        /// equal x from different collections are all kept.
        /// </summary>
        public static SeriesCollection CombineCollections(ArrayList SC)
        {
			var res = new SeriesCollection();
            if(SC.Count == 0)      { return new SeriesCollection();}
            else if(SC.Count == 1) { return (SeriesCollection)SC[0];}

            res.Name = "(Combined) " + res.Name;
			var countSeries = 10000;
			foreach(SeriesCollection SCol in SC)
			{
				if(SCol.SeriesCount < countSeries) {countSeries = SCol.SeriesCount;}
			}

			for(var i = 0; i < countSeries; i++)
			{ 
				var DataPts = new ArrayList();
				for(var j = 0; j < SC.Count; j++)
				{
					for(var k = 0; k < ((SeriesCollection)SC[j]).Series(i).PointsCount; k++)
					{
						DataPts.Add(((SeriesCollection)SC[j]).Series(i).DataPoint(k));
					}
				}
				var TempSeries = new DataSeries((DataPoint[])DataPts.ToArray(typeof(DataPoint)), ((SeriesCollection) SC[0]).Series(i).Name);
                TempSeries.SortByX();
				res.AddSeriesNoTrim(TempSeries);
			}
			return res;
		}

		/// <summary>
		/// Matches on x alone; y is ignored.
		/// </summary>
		public static bool ContainsPoint(ArrayList pts, DataPoint dp)
		{
			foreach(DataPoint dpt in pts)
			{
				if(dpt.x == dp.x)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns a trimmed clone in which points outside [x1, x2] are dropped from every series.
		/// An empty or reversed range (x2 &lt;= x1) returns the clone unchanged.
		/// </summary>
		public SeriesCollection TrimTo(DiX Times) //For x axes
		{
			var TrimmedSeries = (SeriesCollection) Clone();
			if(Times.x1 == Times.x2 || Times.x2 < Times.x1)  {return TrimmedSeries;}

			for(int i = 0; i < TrimmedSeries.SeriesCount; i++)
			{
				var DataSer = new ArrayList();
				for(int j = 0; j < TrimmedSeries.Series(i).PointsCount; j++)
				{
                    if(DataXMode == TIME_AS_X && !Imprinted)
                    {
                        var dpt = TrimmedSeries.Series(i).DataPoint(j);

                        var t = new Time();
                        t.ToDateTime(Times.x1);
                        t.ToDateTime(Times.x2);
                        if(dpt.x >= Times.x1 && dpt.x <= Times.x2)
                        {
                            DataSer.Add(dpt);
                        }
                    }
                    else
                    {
                        var dpt = TrimmedSeries.Series(i).DataPoint(j);
                        // In series-as-x mode, the range test uses the x series' y at the same
                        // index, and that value also becomes the kept point's x. Example: with
                        // XMode 2, point j of any series is kept when Series(2)'s y at j lies in
                        // range.
                        if(DataXMode != TIME_AS_X)
                        {
                            dpt.x = Series(DataXMode).DataPoint(j).y;
                        }
                        if(dpt.x >= Times.x1 && dpt.x <= Times.x2)
                        {
                            DataSer.Add(dpt);
                        }
                    }
				}
				TrimmedSeries.SeriesArr[i] = new DataSeries((DataPoint[])DataSer.ToArray(typeof(DataPoint)), TrimmedSeries.Series(i).Name);
			}
			return TrimmedSeries;
		}

        /// <summary>
        /// Cuts every existing series to the x span of the new series, from its StartTime to its
        /// last point's x. It then cuts the new series to the span of the already trimmed first
        /// series and returns that copy. Example: existing x 1..10 and new x 5..15 both end up as
        /// 5..10. If the trimmed first series has one point or none, the returned series is empty.
        /// </summary>
        DataSeries Trim(DataSeries series)
        {
            if(SeriesCount == 0) {return null;}
            int i, j;
            for(i = 0; i < SeriesCount; i++)
            {
                var TrimTo = new ArrayList();

                for(j = 0; j < Series(i).PointsCount; j++)
                {
                    var dpt = Series(i).DataPoint(j);
                    if(dpt.x >= series.StartTime && dpt.x <= series.DataPoint(series.PointsCount-1).x)
                    {
                        TrimTo.Add(dpt);
                    }
                }

                var t1 = new Time();
                t1.ToDateString((int)series.StartTime); 
                t1.ToTimeString((int)series.StartTime);
                var t2 = new Time();
                t2.ToDateString((int)Series(0).StartTime);
                t2.ToTimeString((int)Series(0).StartTime);

                SeriesArr[i] = new DataSeries((DataPoint[])TrimTo.ToArray(typeof(DataPoint)),Series(i).Name);
            }

            var pts = new ArrayList();
            for(j = 0; j < series.PointsCount; j++)
            {
                var dpt = series.DataPoint(j);
                if(Series(0).PointsCount > 1 && dpt.x >= Series(0).StartTime && dpt.x <= Series(0).DataPoint(Series(0).PointsCount-1).x)
                {
                    pts.Add(dpt);
                }
            }
            return new DataSeries((DataPoint[])pts.ToArray(typeof(DataPoint)), series.Name);
        } 

		/// <summary>
		/// True when any series has no points; an empty collection returns false.
		/// </summary>
		public bool IsEmpty()
		{
			for(var i = 0; i < SeriesCount; i++)
			{
				if(Series(i).PointsCount == 0 ) {return true;}
			}
			return false;
		}

		/// <summary>
		/// Series are copied point by point through DataSeries.Clone, and XMode and Imprinted are
		/// carried over, so the copy reads the same in either mode.
		/// </summary>
		public SeriesCollection                                   Clone()
		{
			var collection = new SeriesCollection();
			collection.XMode = XMode;
			collection.Imprinted = Imprinted;
			for(var i = 0; i < SeriesCount; i++){collection.AddSeriesNoTrim(Series(i).Clone());}
			collection.Name = Name;
			collection.HistoryLog = HistoryLog;
			return collection;
		}

		/// <summary>
		/// Set by Imprint. While it is true, SetXMode and the trimming in AddSeries are skipped,
		/// and the mode lookups return the series as stored.
		/// </summary>
		public bool Imprinted;
		/// <summary>
		/// In series-as-x mode, each point's x is set to the x series' y at the same index, so the
		/// x series needs at least as many points as every other series. In time mode only the flag
		/// is set.
		/// </summary>
		public void Imprint()  //Means x-values match the Xmode time series y-pts
		{
			if(DataXMode == TIME_AS_X) {Imprinted = true; return;}
			for(int i = 0; i < SeriesCount; i++)
			{
				DataPoint[] pts = Series(i).GetAllPoints();
				for(int j = 0; j < pts.Length; j++)
				{
					pts[j].x = Series(DataXMode).DataPoint(j).y;
				}
				Series(i).BecomeDataSeries(new DataSeries(pts, Series(i).Name));
			}
			Imprinted = true;
		}

		public void                                    ToPointsOrder()   
		{
			for(int i = 0; i < SeriesCount; i++)
			{
				Series(i).ConvertXToOrder();
			}
		}

		/// <summary>
		/// StartTime 0 makes each x the offset from the first point. Example: with StartTime 100
		/// and TimeUnit 5, the fourth point moves from x 115 to 15.
		/// </summary>
		public void                                    ToRelativeTime()
		{
			for(int i = 0; i < SeriesCount; i++)
			{
				Series(i).StartTime = 0;
			}
		}

		public const int TIME_AS_X = -1;

        /// <summary>
        /// Resamples the series to a finer step by straight-line interpolation; nothing happens
        /// unless newTimeUnits is smaller than the current TimeUnit. Between each pair of
        /// neighbours, TimeUnit/newTimeUnits - 1 points are inserted and marked not Original.
        /// Example: going from 6 to 2 between (0,0) and (6,12) adds (2,4) and (4,8). The series
        /// needs at least one point.
        /// </summary>
        public void                          AdjustTimeUnits(DataSeries series, int newTimeUnits)
        {
            if(series.TimeUnit <= newTimeUnits) {return;}
            int readd = series.TimeUnit / newTimeUnits - 1;
            DataPoint[] TargetPoints = series.GetAllPoints();
            var Sup = new ArrayList();
            int i, j;
            for(i = 0; i < (TargetPoints.Length - 1); i++)
            {
                Sup.Add(TargetPoints[i]);
                double slope = (double)(TargetPoints[i+1].y - TargetPoints[i].y)/(TargetPoints[i+1].x - TargetPoints[i].x);
                for(j = 1; j <= readd; j++)
                {
                    Sup.Add(new DataPoint((TargetPoints[i].x + j * newTimeUnits), (TargetPoints[i].y + j*newTimeUnits*slope), false));
                }
            }
            Sup.Add(TargetPoints[TargetPoints.Length - 1]);
            series.BecomeDataSeries(new DataSeries((DataPoint[])Sup.ToArray(typeof(DataPoint))));
            // The rebuilt series has step 1, so the offsets are divided by the new step; this
            // keeps x = offset * TimeUnit + StartTime unchanged.
            for(i = 0; i < series.PointsCount; i++) {series._XData[i] = (double)series._XData[i] / newTimeUnits;}
            series.TimeUnit = newTimeUnits;
        }

        /// <summary>
        /// Brings both series to one step. If Large's step is not a multiple of Small's, Small is
        /// first resampled to the largest value dividing both steps, and then Large is resampled to
        /// Small's step. Example: steps 4 and 6 both become 2. Small's step must not exceed
        /// Large's; AdjustTimeUnitsM orders them.
        /// </summary>
        public void  AdjustTimeUnits(DataSeries Small, DataSeries Large)//Adjusts time to least common multiple
        {
            if(Small.TimeUnit == Large.TimeUnit) {return;}
            if(Large.TimeUnit % Small.TimeUnit != 0) 
            {
                for(int i = 1; i < Small.TimeUnit; i++)
                {
                    if(Small.TimeUnit % (Small.TimeUnit - i) == 0 && Large.TimeUnit % (Small.TimeUnit - i) == 0)
                    {
                        AdjustTimeUnits(Small, Small.TimeUnit - i);
                        break;
                    }
                }
            }
            AdjustTimeUnits(Large, Small.TimeUnit);
        }

        public void AdjustTimeUnitsM(DataSeries s1, DataSeries s2)
        {
            if(s1.TimeUnit > s2.TimeUnit)
            {
                AdjustTimeUnits(s2, s1);
            }
            else
            {
                AdjustTimeUnits(s1, s2);
            }
        }

        /// <summary>
        /// Passes the earlier-starting series as First.
        /// </summary>
        public void AdjustPhaseM(DataSeries s1, DataSeries s2)
        {
            if(s1.StartTime > s2.StartTime)
            {
                AdjustPhase(s2, s1);
                return;
            }
            AdjustPhase(s1, s2);
        }

        /// <summary>
        /// Each pass of the loop resamples First to the largest proper divisor of its step (12, 6,
        /// 3, 1). This stops once First's samples line up with the later series' start or the step
        /// reaches 1, and then the two steps are matched.
        /// </summary>
        public void AdjustPhase(DataSeries First, DataSeries Second) //Assumed S1 TimeUnit < S2 TimeUnit
		{
            if(IsSamePhase(First, Second)) {return;}
            while(!IsSamePhase(First, Second) && First.TimeUnit > 1)
            {
                for(int i = 1; i < First.TimeUnit; i++)
                {
                    if(First.TimeUnit % (First.TimeUnit - i) == 0)
                    {
                        AdjustTimeUnits(First, First.TimeUnit - i);
                    }
                }
            }
            AdjustTimeUnits(First, Second);
		}

		/// <summary>
		/// Returns this collection itself in time mode or when Imprinted. Otherwise it returns a
		/// new collection, left in time mode, whose series use the x series' y values as x.
		/// </summary>
		public SeriesCollection GetModeXCollection()
		{
			if(XMode == TIME_AS_X || Imprinted) {return this;}
            var sc = new SeriesCollection {Name = Name, Imprinted = Imprinted};
            for(var i = 0; i < SeriesCount; i++)
			{
				sc.AddSeriesNoTrim(GetModeXSeries(i));
			}
			return sc;
		}

		/// <summary>
		/// Adds the same series objects, not copies, so changes show in both collections.
		/// </summary>
		public void AddCollectionNoTrim(SeriesCollection sc)
		{
			foreach (DataSeries t in sc.SeriesArr)
			{
				AddSeriesNoTrim(t);
			}
		}

		/// <summary>
		/// Pairs points by index with the x series, which needs at least as many points; the first
		/// pair's x becomes the new series' StartTime.
		/// </summary>
		public DataSeries GetModeXSeries(int seriesindex)
		{
			if(XMode == TIME_AS_X || Imprinted) {return Series(seriesindex);}
			var ds = new DataSeries {Name = Series(seriesindex).Name};
            for(var i = 0; i < Series(seriesindex).PointsCount; i++)
			{
				ds.AddPoint(new DataPoint(Series(XMode).DataPoint(i).y, Series(seriesindex).DataPoint(i).y));
			}
			return ds;
		}

		/// <summary>
		/// Keeps XMode on the same series. Removing the mode series switches to time mode and
		/// re-sorts every series by x. Removing an earlier series shifts the index down, e.g. XMode
		/// 3 becomes 2 after series 1 is removed.
		/// </summary>
		public void                                      RemoveSeries(int index)
		{
			SeriesArr.RemoveAt(index);
			if(index == XMode) {SetXMode(TIME_AS_X);}
			else if(index < XMode) {XMode--;}
		}

        public int SeriesCount {get {return SeriesArr.Count;}}
        public DataSeries Series(string Name)
        {
            for(int i = 0; i < SeriesCount; i++)
            {
                if(Series(i).Name == Name) {return Series(i);}
            }
            return null;
        }
        public DataSeries Series(int index)
        {
            if(0 <= index && index < SeriesArr.Count)		{return (DataSeries)SeriesArr[index];}
            else return null;
        }

        /// <summary>
        /// Every series with a matching name is applied in turn, so with duplicate names the last
        /// one becomes the mode.
        /// </summary>
        public void                                  SetXMode(string SeriesName)
		{
			for(int i = 0; i < SeriesCount; i++)
			{
				if(SeriesName == Series(i).Name) {SetXMode(i);}
			}
		}

		/// <summary>
		/// Starts from 0, so if every last x is negative the result is 0.
		/// </summary>
		public double                               LargestTime()
		{
			double pMax = 0;
			foreach (DataSeries t in SeriesArr)
			{
				if(t.DataPoint(t.PointsCount - 1).x > pMax) {pMax = t.DataPoint(t.PointsCount - 1).x;}
			}
			return pMax;
		}

		public double SmallestTime()
		{
			double pMin = Series(0).DataPoint(0).x;
			foreach (DataSeries t in SeriesArr)
			{
				if(t.DataPoint(0).x < pMin) {pMin = t.DataPoint(0).x;}
			}
			return pMin;
		}
		/// <summary>
		/// Returns the largest point count, not a y value, as MaxPoints does.
		/// </summary>
		public double LargestValue()
		{
			double pMax = 0;
			foreach (DataSeries t in SeriesArr)
			{
				if(t.PointsCount > pMax) {pMax = t.PointsCount;}
			}
			return pMax;
		}
		public double MinValue()
		{
			var pMin = Series(0).SmallestValue();
			foreach (DataSeries t in SeriesArr)
			{
				if(t.SmallestValue() < pMin) {pMin = t.SmallestValue();}
			}
			return pMin;
		}
		public double MaxValue()
		{
			var pMax = Series(0).BiggestValue() ;
			foreach (DataSeries t in SeriesArr)
			{
				if(t.BiggestValue() > pMax) {pMax = t.BiggestValue();}
			}
			return pMax;
		}
		/// <summary>
		/// Scans every y, because the smallest magnitude can lie between the minimum and the
		/// maximum.
		/// </summary>
		public double MinAbsValue()
		{
			var pMin = Math.Abs(Series(0).SmallestValue());
			foreach (DataSeries t in SeriesArr)
			{
				foreach (double y in t._YData)
				{
					if(Math.Abs(y) < pMin) {pMin = Math.Abs(y);}
				}
			}
			return pMin;
		}
		/// <summary>
		/// Only each series' largest and smallest y are needed, since the biggest magnitude is at
		/// one of them.
		/// </summary>
		public double                                     MaxAbsValue()
		{
			var pMax = Math.Abs(Series(0).BiggestValue());
			foreach (DataSeries t in SeriesArr)
			{
				if(Math.Abs(t.BiggestValue()) > pMax) {pMax = Math.Abs(t.BiggestValue());}
				if(Math.Abs(t.SmallestValue()) > pMax) {pMax = Math.Abs(t.SmallestValue());}
			}
			return pMax;

		}

		public int MaxPoints()
		{
			int max =0;
			foreach (DataSeries t in SeriesArr)
			{
				if(t.PointsCount > max) {max = t.PointsCount;}
			}
			return max;
		}

		public int MinPoints()
		{
			// An empty collection gives 0.
			int min = SeriesCount == 0 ? 0 : Series(0).PointsCount;
			foreach (DataSeries t in SeriesArr)
			{
				if(t.PointsCount < min) {min = t.PointsCount;}
			}
			return min;
		}
		/// <summary>
		/// For a series index, SortByY orders that series by its values and records in Positions
		/// where each point came from. Every other series is then reordered by the same Positions,
		/// so points stay paired by index. For TIME_AS_X, each series is sorted by its own x.
		/// Nothing changes when the mode is unchanged or the collection is Imprinted.
		/// </summary>
		public void SetXMode(int mode)
		{
            if(XMode == mode || Imprinted) {return;}
            XMode = mode;
            if(mode != TIME_AS_X)
            {
                Series(mode).SortByY();
                for(var i = 0; i < SeriesArr.Count; i++)
                {
                    if(i != mode)
                    {
                        Series(i).Sort(Series(mode).Positions);
                    }
                }
            }
            else
            {
                foreach (DataSeries t in SeriesArr)
                {
                    t.SortByX();
                }
            }
		}

		/// <summary>
		/// Pairs points by index: series i takes the y values of XCollection's series i as its x
		/// and keeps its own y. Only the first min(series counts) series change, each cut to the
		/// shorter point count. CreateXCollection produces input in this shape.
		/// </summary>
		public void                         SetXValues(SeriesCollection XCollection)
		{
			var count = XCollection.SeriesCount < SeriesCount ? XCollection.SeriesCount : SeriesCount;
			for(var i = 0; i < count ; i++)
			{
				var combPointsArr = new ArrayList();
				var ptscount = XCollection.Series(i).PointsCount;
				if(((DataSeries)SeriesArr[i]).PointsCount  < ptscount) {ptscount =((DataSeries)SeriesArr[i]).PointsCount ;}
				for(var j = 0; j < ptscount; j++)
				{
					var newPoint = new DataPoint(XCollection.Series(i).DataPoint(j).y, Series(i).DataPoint(j).y);
					combPointsArr.Add(newPoint);
				}
				Series(i).BecomeDataSeries(new DataSeries((DataPoint[])combPointsArr.ToArray(typeof(DataPoint)), Series(i).Name));
			}
		}

		/// <summary>
		/// Each result series holds the source series' x values as its y values.
		/// </summary>
		public SeriesCollection                     CreateXCollection()
		{
			var sc = new SeriesCollection(Name);
			for(var i = 0; i < SeriesCount; i++)
			{
				var tempSeries = Series(i).XSeries();
				sc.AddSeriesNoTrim(tempSeries);
			}
			return sc;
		}

		/// <summary>
		/// Writes Name, the series count, each series through DataSeries.SaveToFileStream, then
		/// XMode and Imprinted; ReadFromFileStream reads them back in this order.
		/// </summary>
		public void               SaveToFileStream(BinaryWriter bwriter)
		{
			try {
					bwriter.Write(Name);
					bwriter.Write(SeriesArr.Count);
					for(var i = 0; i < SeriesArr.Count; i++)
					{
						Series(i).SaveToFileStream(bwriter);
					}
					bwriter.Write(XMode);
					bwriter.Write(Imprinted);
            }           
			catch(Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// Appends the series it reads to any already present rather than replacing them.
		/// </summary>
		public void            ReadFromFileStream(BinaryReader breader)
		{
			try {
					Name = breader.ReadString();
					var length = breader.ReadInt32();
					for(var i = 0; i < length; i++)
					{
						var tempSeries = new DataSeries(true);
						tempSeries.ReadFromFileStream(breader);
						AddSeriesNoTrim(tempSeries);
					}
					XMode = breader.ReadInt32();
					Imprinted = breader.ReadBoolean();
			}
			catch(Exception)
			{
				throw;
			}
        }
		public void          SaveToFile(string Filename)
		{
			try {
					// FileMode.Create replaces an existing file.
					using(FileStream fs = File.Open(Filename, FileMode.Create))
					{
						BinaryWriter bw = new BinaryWriter(fs);
						SaveToFileStream(bw);
						bw.Flush();
						bw.Close();
					}
			}
			catch(Exception)
			{
				throw;
			}
		}
	}

}
