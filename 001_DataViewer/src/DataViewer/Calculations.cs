/*
 * Applies arithmetic and statistical operations to a SeriesCollection and returns a new collection
 * holding the results. The DoCalc overloads branch on the operation id and on what is passed
 * alongside the data: nothing, one value, one value per series, ranges, a series or another
 * collection. Per-series work is handed to Calculation or SelfOp, and the outputs are gathered
 * into the new collection. The SeriesViewOptions list given to the constructor is indexed in step
 * with the series, and its Show flag decides which series take part; depending on the overload,
 * hidden series are either left out or added unchanged. Result names and history logs are built
 * from the input's name and log plus the operation name.
 */
using System;
using System.Collections;

namespace DataViewer
{
	/// <summary>
	/// Provides a set of calculation-related procedures for collections of data.
	/// </summary>
	public class Calculations
	{
		/// <summary>
		/// Operation ids recognised by the explicit branches of the no-value DoCalc. Any id those
		/// branches do not match is passed unchanged to Calculation.
		/// </summary>
		public const int ID_AVERAGE_AND_STDDEV=1236;				//Mark-Up Processes
		public const int ID_AVERAGE_AND_STDDEV_BCHART=1338;				
		public const int ID_COMBINE_COLLECTIONS=1445;				
		
		public const int ID_CASCADE_ADD=3400;					//Vertical Processes
		public const int ID_CASCADE_MUL=3500;
		public const int ID_CASCADE_DIV=3600;
		public const int ID_CASCADE_SUB=3700;
		public const int ID_CASCADE_AVERAGE=3800;
		
		public const int ID_TANDEM_ADD=4400;					//Horyzontal Processes
		public const int ID_TANDEM_MUL=4500;
		public const int ID_TANDEM_DIV=4600;
		public const int ID_TANDEM_SUB=4700;
		public const int ID_TANDEM_AVERAGE_BYPT=4800;
		public const int ID_TANDEM_AVERAGE_BYRANGE=4900;
		
 		public const int ID_AVERAGE_STDDEV_ALL=5000;			//Extended Processes
		public const int ID_CONVERT_TO_HISTOGRAM=5100;
 		public const int ID_EQUALIZE=5200;					
 		public const int ID_ADD_TRENDLINES=5300;
		
		public String VALUE="XXXXX-XXXXX-XXXXX-XXXXX";
										 
		/// <summary>
		/// Visibility list indexed like the series of the data being processed; null means every
		/// series counts as shown. Several branches read entry i for every series index, so when
		/// set it should have at least as many entries as the collection has series.
		/// </summary>
		ArrayList sviewoptions;
		/// <summary>
		/// Creates the Calculation instance
		/// </summary>
		public Calculations(){
			sviewoptions=null;
		}
		
		/// <summary>
		/// Creates the Calculation instance with series view options.
		/// </summary>
		public Calculations(ArrayList sviewoptions){
			this.sviewoptions=sviewoptions;
		}	
		
		/// <summary>
		/// Perform the calculation with no value - vertical DivX, standardization etc.
		/// </summary>
		public SeriesCollection DoCalc(int OpID,SeriesCollection Data){
			// Starts from a copy of the input, then appends the regression line of each shown
			// series, so the trendlines follow the original series in the output.
			if(OpID==ID_ADD_TRENDLINES){
				SeriesCollection collection=new SeriesCollection(Data.Name+"Add trendlines");
				collection.AddCollectionNoTrim(Data.Clone());
				int count=Data.SeriesCount;
				// With view options present, the loop runs over the option entries rather than
				// over the series, so the two counts are expected to match.
				if(sviewoptions!=null) count=sviewoptions.Count;
				for(int i=0;i<count;i++){
					if(sviewoptions==null||((SeriesViewOptions)sviewoptions[i]).Show){
						Calculation c=new Calculation(Calculation.ID_REGRESSION_LINE,Data.Series(i));
						int lastIdx=((DataSeries)c.Result).PointsCount-1;
						// The slope comes from the regression line's first and last points, and
						// the intercept from its point at index 1, so the line needs at least two
						// points. For example, with points (0,1), (1,3) and (4,9): a=(9-1)/(4-0)=2
						// and b=3-2*1=1, and the series name gets "  a=2 b=1" appended.
						double a=(((DataSeries)c.Result).DataPoint(lastIdx).y-((DataSeries)c.Result).DataPoint(0).y)/(((DataSeries)c.Result).DataPoint(lastIdx).x-((DataSeries)c.Result).DataPoint(0).x);
						double b=((DataSeries)c.Result).DataPoint(1).y-a*((DataSeries)c.Result).DataPoint(1).x;
						((DataSeries)c.Result).Name=((DataSeries)c.Result).Name+"  a="+Math.Round(a,6)+" b="+Math.Round(b,6);
						collection.AddSeriesNoTrim((DataSeries)c.Result);
						
					}
				}
				
				return collection;
			}
			// Averages the shown series point by point across series. The count of points used is
			// the smallest point count among the shown series, so index i exists in each of them.
			if(OpID==ID_AVERAGE_AND_STDDEV){
				//find shortest series count
				ArrayList l=new ArrayList();
				int cnt=0;
				string vis_series="";
				if(sviewoptions!=null){
					foreach(SeriesViewOptions op in sviewoptions){
						if(op.Show){
						 	l.Add((double)Data.Series(cnt).PointsCount);
						 	vis_series+=" "+Data.Series(cnt).Name+" ";
						 }
						 cnt++;
					}
				}else
					for(int i=0;i<Data.SeriesCount;i++){
						 	l.Add((double)Data.Series(i).PointsCount);
					}				
				// Each series' point count goes into a DataSeries so that SmallestValue can pick
				// the shortest one.
				DataSeries dataSeries=new DataSeries((double[])l.ToArray(typeof(double)));
				
				int pCount=(int)dataSeries.SmallestValue();
				ArrayList avr=new ArrayList();
				ArrayList saverX=new ArrayList();
				ArrayList saverY=new ArrayList();
				for(int i=0;i<pCount;i++){
					double sum=0;
					double sumX=0;
					int cnt2=0;
					ArrayList xvals=new ArrayList();
					ArrayList yvals=new ArrayList();
					for(int j=0;j<Data.SeriesCount;j++){
					if(sviewoptions==null||((SeriesViewOptions)sviewoptions[j]).Show){
						// At one index, series with y values 2 and 4 give an average y of 3, and
						// their y values also feed the spread calculation below.
						yvals.Add(Data.Series(j).DataPoint(i).y);
						xvals.Add(Data.Series(j).DataPoint(i).x);
						sum+=Data.Series(j).DataPoint(i).y;
						sumX+=Data.Series(j).DataPoint(i).x;
						cnt2++;
						}
						
						}
					sum/=cnt2;
					sumX/=cnt2;
					avr.Add(new DataPoint(sumX,sum));
					//find StdDev
					DataSeries dsx=new DataSeries((double[])xvals.ToArray(typeof(double)));
					DataSeries dsy=new DataSeries((double[])yvals.ToArray(typeof(double)));
					// Standard deviation of the x values and of the y values gathered across
					// series at this index. Point 0 of each result is kept.
					Calculation c=new Calculation(Calculation.ID_STDDEV_OF,dsx,dsx.PointsCount);
					saverX.Add(((DataSeries)c.Result).DataPoint(0));
					Calculation c2=new Calculation(Calculation.ID_STDDEV_OF,dsy,dsy.PointsCount);
					saverY.Add(((DataSeries)c2.Result).DataPoint(0));
				}
				SeriesCollection newDat=Data.Clone();
				DataSeries d=new DataSeries((DataPoint[])avr.ToArray(typeof(DataPoint)));
				d.Name="Average Of";
				newDat.AddSeriesNoTrim(d);
				// Each standard-deviation point takes the averaged x, so both deviation series
				// line up with the "Average Of" series.
				for(int i=0;i<saverX.Count;i++){
					((DataPoint)saverX[i]).x=d.DataPoint(i).x;
					((DataPoint)saverY[i]).x=d.DataPoint(i).x;
				}
				DataSeries stdDevSerX=new DataSeries((DataPoint[])saverX.ToArray(typeof(DataPoint)),"Stddev X");
				DataSeries stdDevSerY=new DataSeries((DataPoint[])saverY.ToArray(typeof(DataPoint)),"Stddev Y");
				newDat.AddSeriesNoTrim(stdDevSerX);
				newDat.AddSeriesNoTrim(stdDevSerY);
				return newDat;
			}
			
			// Same computation as ID_AVERAGE_AND_STDDEV. The only difference is that results are
			// added with AddSeries instead of AddSeriesNoTrim.
			if(OpID==ID_AVERAGE_AND_STDDEV_BCHART){
				//find shortest series count
				ArrayList l=new ArrayList();
				int cnt=0;
				if(sviewoptions!=null){
					foreach(SeriesViewOptions op in sviewoptions){
						if(op.Show){
						 	l.Add((double)Data.Series(cnt).PointsCount);
						 }
						 cnt++;
					}
				}else
					for(int i=0;i<Data.SeriesCount;i++)
						l.Add((double)Data.Series(i).PointsCount);
				DataSeries dataSeries=new DataSeries((double[])l.ToArray(typeof(double)));
				
				int pCount=(int)dataSeries.SmallestValue();
				ArrayList avr=new ArrayList();
				ArrayList saverX=new ArrayList();
				ArrayList saverY=new ArrayList();
				for(int i=0;i<pCount;i++){
					double sum=0;
					double sumX=0;
					int cnt2=0;
					ArrayList xvals=new ArrayList();
					ArrayList yvals=new ArrayList();
					for(int j=0;j<Data.SeriesCount;j++){
					if(sviewoptions==null||((SeriesViewOptions)sviewoptions[j]).Show){
						yvals.Add(Data.Series(j).DataPoint(i).y);
						xvals.Add(Data.Series(j).DataPoint(i).x);
						sum+=Data.Series(j).DataPoint(i).y;
						sumX+=Data.Series(j).DataPoint(i).x;
						cnt2++;
						}
						
						}
					sum/=cnt2;
					sumX/=cnt2;
					avr.Add(new DataPoint(sumX,sum));
					//find StdDev
					DataSeries dsx=new DataSeries((double[])xvals.ToArray(typeof(double)));
					DataSeries dsy=new DataSeries((double[])yvals.ToArray(typeof(double)));
					Calculation c=new Calculation(Calculation.ID_STDDEV_OF,dsx,dsx.PointsCount);
					saverX.Add(((DataSeries)c.Result).DataPoint(0));
					Calculation c2=new Calculation(Calculation.ID_STDDEV_OF,dsy,dsy.PointsCount);
					saverY.Add(((DataSeries)c2.Result).DataPoint(0));
				}
				SeriesCollection newDat=Data.Clone();
				DataSeries d=new DataSeries((DataPoint[])avr.ToArray(typeof(DataPoint)));
				d.Name="Average Of";
				newDat.AddSeries(d);
				for(int i=0;i<saverX.Count;i++){
					((DataPoint)saverX[i]).x=d.DataPoint(i).x;
					((DataPoint)saverY[i]).x=d.DataPoint(i).x;
				}
				DataSeries stdDevSerX=new DataSeries((DataPoint[])saverX.ToArray(typeof(DataPoint)),"Stddev X");
				DataSeries stdDevSerY=new DataSeries((DataPoint[])saverY.ToArray(typeof(DataPoint)),"Stddev Y");
				newDat.AddSeries(stdDevSerX);
				newDat.AddSeries(stdDevSerY);
				return newDat;
			}
			
			// The output holds only derived series: for each shown series, in order, its SelfOp
			// average followed by its SelfOp standard deviation.
			if(OpID==ID_AVERAGE_STDDEV_ALL){
				SeriesCollection collection=new SeriesCollection(Data.Name+" Average and Stddev");
				ArrayList seriesIndex=new ArrayList();
				for(int i=0;i<Data.SeriesCount;i++)
					if(sviewoptions==null) seriesIndex.Add(true);
					else{
						seriesIndex.Add(((SeriesViewOptions)sviewoptions[i]).Show);
					}
				for(int i=0;i<seriesIndex.Count;i++){
					if((bool)(seriesIndex[i])){
					SelfOp average=new SelfOp(SelfOp.AVERAGE_ALL,Data.Series(i));
					SelfOp stddev=new SelfOp(SelfOp.STDDEV_ALL,Data.Series(i));
					
					collection.AddSeriesNoTrim((DataSeries)average.Result());
					collection.AddSeriesNoTrim((DataSeries)stddev.Result());
					}
				}
				return collection;
			}
			// The cascade, tandem and default branches below write into this collection, which
			// carries over the input's Imprinted value.
			SeriesCollection returnedData=new SeriesCollection();
			returnedData.Imprinted=Data.Imprinted;
			
			if(OpID==ID_CASCADE_ADD||
				OpID==ID_CASCADE_SUB||
				OpID==ID_CASCADE_DIV||
				OpID==ID_CASCADE_MUL||
				OpID==ID_CASCADE_AVERAGE){

				// Point indexes run over the first trimmed series and are read at the same index
				// from every other series. The x of each result point comes from series 0.
				SeriesCollection trimmed=Data.TrimByPointsNumber();
				ArrayList l=new ArrayList();

				for(int i=0;i<trimmed.Series(0).PointsCount;i++){
					double d=trimmed.Series(0).DataPoint(i).y;
					// With view options present, the start value comes from the first shown
					// series, whose index is stored in first so it is not combined again.
					int first=0;
					if(sviewoptions!=null){
						for(int j=0;j<trimmed.SeriesCount;j++){
							if(((SeriesViewOptions)sviewoptions[j]).Show){
								d=trimmed.Series(j).DataPoint(i).y;
								first=j;
								break;
							}
						}
					}
					double count=1;
					for(int j=1;j<trimmed.SeriesCount;j++){
						// Hidden series are skipped, and so is the start series. Series whose
						// index lies beyond the option list are always combined.
						if(j==first || (sviewoptions!=null && j<sviewoptions.Count && !((SeriesViewOptions)sviewoptions[j]).Show)){
							continue; //skip
						}
						// For example, shown y values 6, 2 and 3 at one index give 11 for ADD, 1
						// for SUB and 36 for MUL. AVERAGE sums them and later divides by count,
						// giving 11/3.
						if(OpID==ID_CASCADE_ADD||OpID==ID_CASCADE_AVERAGE)d+=trimmed.Series(j).DataPoint(i).y;
						else if(OpID==ID_CASCADE_SUB)d-=trimmed.Series(j).DataPoint(i).y;
						else if(OpID==ID_CASCADE_DIV){
							// A zero divisor is skipped, so the running value stays unchanged for
							// that series.
							if(trimmed.Series(j).DataPoint(i).y!=0) d/=trimmed.Series(j).DataPoint(i).y;
						}
						else if(OpID==ID_CASCADE_MUL)d*=trimmed.Series(j).DataPoint(i).y;
						// Counts every series that was combined, starting from 1 for the start
						// series; only AVERAGE uses this count.
						count++;
					}
					if(OpID==ID_CASCADE_AVERAGE&&count!=0) d/=count;
					l.Add(new DataPoint(trimmed.Series(0).DataPoint(i).x,d));

				}

					returnedData.AddSeries(new DataSeries((DataPoint[])l.ToArray(typeof(DataPoint)),
						OpName(OpID)));

					returnedData.Name=Data.Name+" "+OpName(OpID);
					returnedData.AppendToLog(Data.HistoryLog);
					returnedData.AppendToLog(OpName(OpID));


				return returnedData;		
			}else if(OpID==ID_TANDEM_ADD||
				OpID==ID_TANDEM_SUB||
				OpID==ID_TANDEM_DIV||
				OpID==ID_TANDEM_MUL||
				OpID==ID_TANDEM_AVERAGE_BYRANGE||
				OpID==ID_TANDEM_AVERAGE_BYPT){

				// Folds all y values of each shown series into one number. That number becomes a
				// flat two-point series running from the series' first x to its last x.
				for(int i=0;i<Data.SeriesCount;i++){
					if(sviewoptions!=null && !((SeriesViewOptions)sviewoptions[i]).Show){
						continue; //skip
					}
					// Reads point 0, so every shown series needs at least one point.
					double d=Data.Series(i).DataPoint(0).y;
					DataPoint[] val=new DataPoint[2];
					for(int j=1;j<Data.Series(i).PointsCount;j++){
						if(OpID==ID_TANDEM_ADD||OpID==ID_TANDEM_AVERAGE_BYPT||OpID==ID_TANDEM_AVERAGE_BYRANGE)d+=Data.Series(i).DataPoint(j).y;
						else if(OpID==ID_TANDEM_SUB)d-=Data.Series(i).DataPoint(j).y;
						else if(OpID==ID_TANDEM_DIV){
							if(Data.Series(i).DataPoint(j).y!=0) d/=Data.Series(i).DataPoint(j).y;
						}
						else if(OpID==ID_TANDEM_MUL)d*=Data.Series(i).DataPoint(j).y;
					}
					// For example, y values 1, 2 and 3 at x 0, 1 and 2 sum to 6. BYPT divides by
					// the 3 points to give 2, and BYRANGE divides by the x span of 2 to give 3.
					if(OpID==ID_TANDEM_AVERAGE_BYPT)d/=Data.Series(i).PointsCount;
					else if(OpID==ID_TANDEM_AVERAGE_BYRANGE)d/=(Data.Series(i).DataPoint(Data.Series(i).PointsCount-1).x-Data.Series(i).DataPoint(0).x);
					val[0]=new DataPoint(Data.Series(i).DataPoint(0).x,d);
					val[1]=new DataPoint(Data.Series(i).DataPoint(Data.Series(i).PointsCount-1).x,d);
					returnedData.AddSeriesNoTrim(new DataSeries(val,Data.Series(i).Name));
				}

					returnedData.Name=Data.Name+" "+OpName(OpID);
					returnedData.AppendToLog(Data.HistoryLog);
					returnedData.AppendToLog(OpName(OpID));

				return returnedData;
			}else{
				// Any other id goes to Calculation for each shown series. Hidden series and empty
				// results are left out, and the name and log use Calculation.OpName.
				for(int i=0;i<Data.SeriesCount;i++){
					if(sviewoptions==null ||(i<sviewoptions.Count && ((SeriesViewOptions)sviewoptions[i]).Show)){
						DataSeries ser=(DataSeries)new Calculation(OpID,Data.Series(i)).Result;
						if(ser.PointsCount>0){
							returnedData.AddSeriesNoTrim(ser);
						}
					}
				}

					returnedData.Name=Data.Name+" "+Calculation.OpName(OpID);
					returnedData.AppendToLog(Data.HistoryLog);
					returnedData.AppendToLog(Calculation.OpName(OpID));

			}

			return returnedData;						
		}
		
		/// <summary>
		/// Returns the name of the operation specified by id.
		/// </summary>
		public String OpName(int OpID){
			// Names for the ids handled in this class. Other overloads name their results with
			// Calculation.OpName instead.
			switch(OpID){
				case ID_CASCADE_ADD: 
					return "Vertical ADD";
				case ID_CASCADE_SUB:
					return "Vertical SUB";
				case ID_CASCADE_DIV: 
					return "Vertical DIV";
				case ID_CASCADE_MUL:
					return "Vertical MUL";
				case ID_CASCADE_AVERAGE:
					return "Vertical AVERAGE";
				case ID_TANDEM_ADD: 
					return "Horyzontal ADD";
				case ID_TANDEM_SUB:
					return "Horyzontal SUB";
				case ID_TANDEM_DIV: 
					return "Horyzontal DIV";
				case ID_TANDEM_MUL:
					return "Horyzontal MUL";
				case ID_TANDEM_AVERAGE_BYPT:
					return "Horyzontal AVERAGE Y";
				case ID_TANDEM_AVERAGE_BYRANGE:
					return "Horyzontal AVERAGE by range";
				case ID_AVERAGE_AND_STDDEV:
					return "Average and StddDev";
				case ID_AVERAGE_STDDEV_ALL:
					return "Average and StddDev";
				default:
					return "Op";
			}
		}
		
		/// <summary>
		/// Perform the calculation with a separate value for each series.
		/// </summary>
		public SeriesCollection DoCalc(int OpID,SeriesCollection Data,double[] Values){
			
			// Pairs series i with Values[i] up to the shorter of the two lengths. For example, 3
			// series and 2 values give a result with 2 series. View options, name and log are not
			// applied here.
			int size=0;
			SeriesCollection retCollection=new SeriesCollection();
			if(Data.SeriesCount<Values.Length) size=Data.SeriesCount;
				else size=Values.Length;
			for(int i=0;i<size;i++){
				Calculation c=new Calculation(OpID,Data.Series(i),Values[i]);
				 retCollection.AddSeriesNoTrim( (DataSeries) c.Result);
			}
			return retCollection;
		}
		
		/// <summary>
		/// Perform calculation on 'x'-axis with a single value.
		/// </summary>
		public SeriesCollection DoCalcOnX(int OpID,SeriesCollection Data,double Value){
			// Runs the single-value calculation on a collection holding only the x values. The
			// results are then written back as the x values of a copy of the data, so y values
			// stay as they were.
			SeriesCollection xOnly=Data.CreateXCollection();
			SeriesCollection result=DoCalc(OpID,xOnly,Value);
			SeriesCollection Data2=Data.Clone();
			Data2.SetXValues(result);
			return Data2;
			
		}
		
		/// <summary>
		/// Perform the calculation with a single value
		/// </summary>
		public SeriesCollection DoCalc(int OpID,SeriesCollection Data,double Value){
			// For the histogram id no series are added; only the name and log are set, and the log
			// entry stays empty.
			SeriesCollection New=new SeriesCollection();
			String log="";
			if(OpID!=ID_CONVERT_TO_HISTOGRAM){
				New.Imprinted=Data.Imprinted;
				for(int i=0;i<Data.SeriesCount;i++){
					// The calculation runs for every series, hidden ones included. Only the
					// results of shown series are kept, and hidden series are added unchanged.
					Calculation c=new Calculation(OpID,Data.Series(i),Value);
					if(sviewoptions==null ||(i<sviewoptions.Count && ((SeriesViewOptions)sviewoptions[i]).Show)){
						New.AddSeriesNoTrim((DataSeries)c.Result);
					}else{
						New.AddSeriesNoTrim(Data.Series(i));
					}
					// Overwritten on each pass, so the log receives only the description of the
					// last series' calculation.
					log=c.ToString();
				}
			}
			
			New.Name=Data.Name+" "+Calculation.OpName(OpID)+" "+Value;
			// The input log is assigned here rather than appended, before this operation's entry
			// is added.
			New.HistoryLog=Data.HistoryLog;
			New.AppendToLog(log);
			return New;
		}
		
		
		/// <summary>
		/// Perform the calculation based on the ranges and Divx Strucrures
		/// </summary>
		public SeriesCollection DoCalc(int OpID,SeriesCollection Data,double Divs,DiX[] Rgs){
			SeriesCollection New=new SeriesCollection();
			New.Imprinted=Data.Imprinted;
			for(int i=0;i<Data.SeriesCount;i++){
				// The option list is indexed for every series with no length check, so it must
				// cover all the series.
				if(sviewoptions==null ||((SeriesViewOptions)sviewoptions[i]).Show){
					 New.AddSeriesNoTrim((DataSeries)(new Calculation(OpID,Data.Series(i),Divs,Rgs)).Result);
				}else{
					New.AddSeriesNoTrim(Data.Series(i));
				}
			}
			New.Name=Data.Name+" "+Calculation.OpName(OpID);
			New.AppendToLog(Calculation.OpName(OpID));
			return New;
		}
		/// <summary>
		/// Perform the calculation with given Series that modifies all existing series.
		/// Most ussful for calculating time differences - they are expressed as a single Series.
		/// </summary>
		public SeriesCollection DoCalc(int OpID,SeriesCollection Data,DataSeries Series){
			SeriesCollection New=new SeriesCollection();
			New.Imprinted=Data.Imprinted;
			for(int i=0;i<Data.SeriesCount;i++){
				// Every shown series is combined with the same Series argument. Hidden series, and
				// series beyond the option list, are added unchanged.
				if(sviewoptions==null || (i<sviewoptions.Count && ((SeriesViewOptions)sviewoptions[i]).Show)){
					New.AddSeriesNoTrim((DataSeries)(new Calculation(OpID,Data.Series(i),Series)).Result);
				}else{
					New.AddSeriesNoTrim(Data.Series(i));
				}
			}
			New.Name=Data.Name+" "+Calculation.OpName(OpID)+" "+Series.Name;
			{
			New.AppendToLog(Calculation.OpName(OpID)+" "+Series.Name);
			}
			return New;
		}
		
		public SeriesCollection DoCalc(int OpID,SeriesCollection Data,DiX[] Dixes){
			SeriesCollection returnData=new SeriesCollection();
			returnData.Imprinted=Data.Imprinted;
			for(int i=0;i<Data.SeriesCount;i++){
				if(sviewoptions==null ||((SeriesViewOptions)sviewoptions[i]).Show){
					 // Shown series go through GetModeXSeries before the calculation, while hidden
					 // series are copied from Series(i).
					 returnData.AddSeriesNoTrim((DataSeries)(new Calculation(OpID,Data.GetModeXSeries(i),Dixes)).Result);
				}else{
					returnData.AddSeriesNoTrim(Data.Series(i));
				}
			}
			
			// The result name depends only on whether the id is ID_DIX_DELTA and does not include
			// the input name.
			if(OpID==Calculation.ID_DIX_DELTA){
				returnData.Name=" Delta / hour ";
			}else
				returnData.Name=" Sum Of the Deltas in the Specified time Period";
			returnData.AppendToLog(Calculation.OpName(OpID));
			return returnData;
		}
		
		/// <summary>
		/// Perform the calculation between collection series no. #1 and #2
		/// </summary>
		public SeriesCollection DoCalc(int OpID,SeriesCollection Data1,SeriesCollection Data2){
			SeriesCollection New=new SeriesCollection();   
			New.Imprinted=Data1.Imprinted;
									 
			for(int i=0;i<Data1.SeriesCount;i++){
				// Series are paired by index, so Data2 needs at least as many series as Data1. The
				// option list is read for every index with no length check.
				if(sviewoptions==null || ((SeriesViewOptions)sviewoptions[i]).Show){
					 New.AddSeriesNoTrim((DataSeries)(new Calculation(OpID,Data1.Series(i),Data2.Series(i))).Result);
				}else{
					New.AddSeriesNoTrim(Data1.Series(i));
				}
			}	
			New.Name=Data1.Name+" "+Calculation.OpName(OpID)+" "+Data2.Name;
			// The log starts with Data1's history, followed by the operation and Data2's name.
			New.AppendToLog(Data1.HistoryLog);
			New.AppendToLog(Calculation.OpName(OpID)+" "+Data2.Name);
			return New;
		}
	}
	
}
