/*
 * Converts between DateTime values, text dates, Excel serial days, seconds since 1970 and the
 * program's own time unit. That unit is seconds counted from RelativePoint, which the constructor
 * sets to 1 January 2000. Most conversions work through DateTime ticks. BrarevelSmooth smooths a
 * series by feeding each y value as the mass of a Spring, stepping it 40 times, and reading back
 * the mass implied by the spring's stretch.
 */
using System;

namespace DataViewer
{
	public class Time
	{
		public DateTime RelativePoint;
		/// <summary>
		/// DateTime ticks per second; one tick is 100 nanoseconds.
		/// </summary>
		private const double cTicksSecs=10000000; 
		private string[] Months={"Jan","Feb","Mar","Apr","May","Jun","Jul","Aug","Sep","Oct","Nov","Dec"};
        
		public Time()
		{
			RelativePoint=new DateTime(2000,1,1,0,0,0);
		}

		//"Thu Nov 21 2002 11:33:21"
		public DateTime FromFullDate(string FullDate)
		{
			char[] dots={':'};
			char[] spaces={' '};

			string[] parr=FullDate.Split(spaces,StringSplitOptions.RemoveEmptyEntries);
			// Expects five space-separated tokens: weekday, month abbreviation, day, year and
			// time; otherwise the default DateTime is returned. The weekday is ignored. A month
			// not found in Months gives month 0, which the DateTime constructor rejects with an
			// exception.
			if(parr.Length!=5)
				return new DateTime();
			string[] tpart=parr[4].Split(dots,StringSplitOptions.RemoveEmptyEntries);

			int year,month,day,hours,minutes,secs;
			year=int.Parse(parr[3]);
			month=1+MonthIndex(parr[1]);
			day=int.Parse(parr[2]);
			hours=int.Parse(tpart[0]);
			minutes=int.Parse(tpart[1]);
			secs=int.Parse(tpart[2]);

			DateTime outd=new DateTime(year,month,day,hours,minutes,secs);

			return outd;
		}

        //Single decimal number representing a DateTime value. The number is a 
        //Double value that represents a date and time value between 
        //January 1, 1900 and December 31, 9999. The whole number part of the 
        //value is positive and indicates the number of days since December 30, 1899.
		public DateTime FromExcelTime(double excelTime)
		{
			DateTime t=new DateTime(1900,1,1,0,0,0);
			long ticks=(long)(excelTime*24*60*60*cTicksSecs);
			// 172800 seconds are two days, which moves the base from 1 January 1900 to 30 December
			// 1899. So 1.0 gives 31 December 1899, and 1.5 gives noon that day.
			return new DateTime(t.Ticks+ticks-(long)(172800*cTicksSecs));
		}
		public double ToExcelTime(double secs)
		{
			DateTime t=new DateTime(1900,1,1,0,0,0);
			// Inverse of FromExcelTime for program seconds; secs 0 (1 January 2000) gives 36526
			// days.
			double days=(this.ToDateTime(secs).Ticks-t.Ticks+(long)(172800*cTicksSecs))/(24.0*3600.0*cTicksSecs);
			return days;
		}
		public string GetTimeString(double time)
		{
            int days = -1;
            int hours = -1;
            int minutes = -1;
            double seconds = -1;
            GetTimeDevisions(time, out days, out hours, out minutes, out seconds);
            seconds = Math.Round(seconds, 2);
            // Parts are not zero-padded, so 90061.5 prints as 1:1:1:1.5.
            return days.ToString()+":"+hours.ToString()+":"+minutes.ToString()+":"+seconds.ToString();

		}
        /// <summary>
        /// Truncates at each unit, so 90061.5 becomes 1 day, 1 hour, 1 minute and 1.5 seconds.
        /// Negative input gives negative parts, because the int casts truncate toward zero.
        /// </summary>
        public void GetTimeDevisions(double time, out int days, out int hours, out int minutes,out double seconds)
        {
            double dayInSeconds = 24 * 3600;
            double hourInSeconds = 3600;
            double minuteInSeconds = 60;

            double remaining = time;

            days = (int)(time / dayInSeconds);
            remaining = remaining - days * dayInSeconds;

            hours = (int)(remaining / hourInSeconds);
            remaining = remaining - hours * hourInSeconds;

            minutes = (int)(remaining / minuteInSeconds);
            remaining = remaining - minutes * minuteInSeconds;

            seconds = remaining;
        }
		public double SecsFromExcelTime(double excelTime)
		{
			return this.ToSecondUnits(this.FromExcelTime(excelTime));
		}

		//DAQFactory format: seconds since 1970
		public DateTime FromDAQFactory(double secsSince1970)
		{
			DateTime t=new DateTime(1970,1,1,0,0,0);
			long ticks=(long)(secsSince1970*cTicksSecs);
			return new DateTime(t.Ticks+ticks);
		}
		public double SecsFromDAQFactory(double secsSince1970)
		{
			return this.ToSecondUnits(this.FromDAQFactory(secsSince1970));
		}

		public double ToSecondUnits(string FullDate)
		{
			return this.ToSecondUnits(this.FromFullDate(FullDate));
		}

		public double ToSecondUnits(DateTime datetime)
		{
			double ans=(datetime.Ticks - RelativePoint.Ticks)/cTicksSecs;
			return ans;
		}

		public double ToSecondUnits(int year,int month,int day,string timeonly)
		{
			char[] dots={':'};
			string[] tpart=timeonly.Split(dots,StringSplitOptions.RemoveEmptyEntries);
			int hour,min,sec;
			hour=int.Parse(tpart[0]);
			min=int.Parse(tpart[1]);
			sec=int.Parse(tpart[2]);

			DateTime datetime=new DateTime(year,month,day,hour,min,sec);

			// Integer division drops fractions of a second before subtracting. timeonly needs
			// three colon-separated parts, or the indexing into tpart throws.
			return (datetime.Ticks)/10000000 - (RelativePoint.Ticks)/10000000;
		}
		private int MonthIndex(string month)
		{
			for(int i=0;i<Months.Length;i++)
			{
				if(month.Equals(Months[i]))
				{
					return i;
				}
			}
			return -1;
		}
		private string MonthString(int index)
		{
			return Months[index];
		}
		public string ToTimeString(double secs)
		{
			DateTime dt=new DateTime((long)(secs*cTicksSecs)+this.RelativePoint.Ticks);

			return dt.ToShortTimeString();
		}
		public string ToLongTimeString(double secs)
		{
			DateTime dt=new DateTime((long)(secs*cTicksSecs)+this.RelativePoint.Ticks);
			return dt.ToLongTimeString();
		}
		public string ToDateString(double secs)
		{
			DateTime dt=new DateTime((long)(secs*cTicksSecs)+this.RelativePoint.Ticks);
			return dt.ToShortDateString();
		}

        public DateTime ToDateTime(double secs)
        {
            DateTime dt = new DateTime((long)(secs * cTicksSecs) + RelativePoint.Ticks);
            return dt;
        }
	}

	public class BrarevelSmooth  
	{
		public const double ST_1=500;
		public const double ST_2=1000;
		public const double ST_3=1500;
		public const double ST_4=2000;
		public const double ST_5=2500;
		public const double ST_6=3000;
		
		DataSeries _Result;

		public BrarevelSmooth(DataSeries series,double Strength)
		{
			// Starts at rest for the first y, so the series needs at least one point, and the
			// first output begins at that value. The spring uses g 10 and friction 0.2.
			Spring sm=new Spring(Strength,series.Points[0].y,10,0.2);
			sm.Eq();
			
			DataPoint[] o=new DataPoint[series.PointsCount];

			for(int pos=0;pos<series.PointsCount;pos++)
			{
				sm.mass=series.Points[pos].y;
				
				// Runs forty Act steps per point and reads the output after them, so a jump in y
				// is followed only as far as the spring moves within those steps.
				for(int i=0;i<40;i++)
				{
					sm.Act();
				}
				o[pos]=new DataPoint(series.Points[pos].x,sm.MeasuredMass());
			}
			
			this._Result=new DataSeries(o);
		}
		public DataSeries Result
		{
			get
			{
				return this._Result;
			}
		}
	}
	public class Spring
	{
		public double k; //stregth of spring
		public double pos; // position of spring
		public double mass; // mass
		public double v; // velocity
		public double g;
		private double FrP;

		public Spring(double k,double mass,double g,double FrP)
		{
			this.mass=mass;
			this.k=k;
			this.g=g;
			this.FrP=FrP;
		}
		public void Eq()
		{
			// This is the rest position, where the spring force balances the weight. With k 500,
			// mass 10 and g 10 it is -0.2, and MeasuredMass then returns 500 × 0.2 / 10 = 10.
			this.pos=(-1)*(mass*g/k);
		}
		public void Eq(double value)
		{
			this.pos=(-1)*(mass*g/k)*value;
		}

		public void Act()
		{
			// A zero or negative mass is clamped to 0 and the spring is held at rest, which also
			// keeps the division by mass below from seeing zero.
			if(this.mass<=0)
			{
				this.mass=0;
				// a massless spring rests at its equilibrium
				Eq();
				v=0;
				return;
			}
			double Fg=this.mass*this.g;
			double Fs=(-1)*(this.k*this.pos);
			// Fs opposes the displacement and Fg pulls downward; at the Eq position the two
			// cancel.
			double Fnet=Fs-Fg;
			double a=Fnet/this.mass;
			// Uses a unit time step: acceleration adds directly to velocity, which is then reduced
			// by the fraction FrP (0.2 in BrarevelSmooth). Position then moves by half the
			// velocity.
			v=v+a;
			
			//friction
			v=v*(1-FrP);
			
			pos=pos+(this.v/2);
		}
		public double MeasuredMass()
		{
			return ((-1)*this.k*pos)/g;
		}
	}

}
