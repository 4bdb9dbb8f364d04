/*
 * Decides, each time it is polled, whether a timed action should be running. CheckForAction
 * compares the current time in second units with the stored reference T. Configure it with one of
 * the Set methods. The first true result sets ActionStarted, and later calls keep returning true
 * until ActionDuration units past T have passed. DURATION_ONCE instead ends the action on the next
 * call, and DURATION_ETHERNAL never ends it.
 */
using System;

namespace DataViewer
{
	public class TimeSync
	{
		private bool Triggered = false;
		public const int MODE_EVERY_PERIOD = 0; 
		public const int MODE_SINGLE_POINT = 1;
		public const int MODE_EVERY_24HOUR = 2;
		public const int DURATION_ONCE = -1;
		public const int DURATION_ETHERNAL = -2;
		public double TimePeriod = 1;
		public double SingleTimePoint = 1;
		public double ActionDuration = 1;
		public bool ActionStarted = false;
		public int Mode = MODE_EVERY_PERIOD;
		public void SetEveryPeriod(double TimePeriod, double ActionDuration)
		{
			this.TimePeriod = TimePeriod;
			this.ActionDuration = ActionDuration;
			Mode = MODE_EVERY_PERIOD;
		}
		public void SetSinglePoint(double SingleTimePoint, double ActionDuration)
		{
			this.SingleTimePoint = SingleTimePoint;
			this.ActionDuration = ActionDuration;
			Mode = MODE_SINGLE_POINT;
		}
		public void SetEvery24Hour(double SingleTimePoint, double ActionDuration)
		{
			this.SingleTimePoint = SingleTimePoint;
			this.ActionDuration = ActionDuration;
			Mode = MODE_EVERY_24HOUR;
		}
		Time time = new Time();
		double T;
		/// <summary>
		/// Starts the period for MODE_EVERY_PERIOD from now; otherwise the period is measured from
		/// T's initial 0.
		/// </summary>
		public void SetTimer()
		{
			T = time.ToSecondUnits(DateTime.Now);
		}
		public bool CheckForAction()
		{
			DateTime Now = DateTime.Now;
			double NewT = time.ToSecondUnits(Now);
			if(!ActionStarted)
			{
				switch(Mode)
				{
					case MODE_SINGLE_POINT:
					{
						// In single-point mode the action fires at most once per instance unless
						// its duration is eternal.
						if(Triggered && ActionDuration != DURATION_ETHERNAL)return false;
						if(Triggered && ActionDuration == DURATION_ETHERNAL)return true;
						if ((NewT >= SingleTimePoint) & (ActionDuration < 0 || NewT <= SingleTimePoint+ActionDuration))
						{
							Triggered = true;
							T = NewT;
							ActionStarted = true;
							return true;
						}
						break;
					}
				
					case MODE_EVERY_PERIOD:
					{
						if (NewT-T > TimePeriod)
						{
							T = NewT;
							ActionStarted = true;
							return true;
						}						
						break;
					}
				
					case MODE_EVERY_24HOUR:
					{						
						DateTime t = time.ToDateTime(SingleTimePoint);
						DateTime Tt = DateTime.Now;
						// Builds today's date at the configured time of day. T is set to this
						// scheduled time rather than the check time, so the next firing needs NewT
						// at least 24*3600 units later, which is the same clock time a day on.
						DateTime t1 = new DateTime(Tt.Year,Tt.Month,Tt.Day,t.Hour,t.Minute,t.Second,t.Millisecond);
						double Tr = time.ToSecondUnits(t1);
						if(NewT >= Tr && NewT-T >= 24*3600)
						{
							T = Tr;
							ActionStarted = true;
							return true;
						}
						break;
					}
				}
			}else
			{
				if(ActionDuration == DURATION_ONCE)// run action only once
				{
					ActionStarted = false;
					return false;
				}
				if(ActionDuration == DURATION_ETHERNAL)return true;
				if(NewT-T <= ActionDuration)return true;
				else
				{
					ActionStarted = false;
					return false;
				}
			}
			return false;
		}
	}
}
