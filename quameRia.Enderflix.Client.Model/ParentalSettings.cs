/*
 * Holds parental-control settings: an access code, a flag for time-based lockout, and a list of
 * per-day lockout windows. A new instance starts with an empty list. CreateDefaults fills it with
 * one window per day from 20:00 to 07:00. GetTimeLockOutsForDay picks the first window for a day,
 * and each window reports whether it wraps past midnight.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace quameRia.Enderflix.Client.Model
{
    public class ParentalSettings
    {
        public ParentalSettings()
        {
            LockOutTimes = new List<TimeLockOutTimes>();
        }

        public string AccessCode { get; set; }

        public bool TimeLockOutEnabled { get; set; }

        public List<TimeLockOutTimes> LockOutTimes { get; set; }


        /// <summary>
        /// Appends rather than replaces, so running it on a list that already has entries leaves
        /// two windows for a day, and GetTimeLockOutsForDay only sees the earlier one.
        /// </summary>
        public void CreateDefaults()
        {
            AccessCode = string.Empty;
            TimeLockOutEnabled = false;

            LockOutTimes.Add(new TimeLockOutTimes() { Day = Day.Mondays, StartTime = new TimeSpan(20, 0, 0), EndTime = new TimeSpan(7, 0, 0) });
            LockOutTimes.Add(new TimeLockOutTimes() { Day = Day.Tuesdays, StartTime = new TimeSpan(20, 0, 0), EndTime = new TimeSpan(7, 0, 0) });
            LockOutTimes.Add(new TimeLockOutTimes() { Day = Day.Wednesdays, StartTime = new TimeSpan(20, 0, 0), EndTime = new TimeSpan(7, 0, 0) });
            LockOutTimes.Add(new TimeLockOutTimes() { Day = Day.Thursdays, StartTime = new TimeSpan(20, 0, 0), EndTime = new TimeSpan(7, 0, 0) });
            LockOutTimes.Add(new TimeLockOutTimes() { Day = Day.Fridays, StartTime = new TimeSpan(20, 0, 0), EndTime = new TimeSpan(7, 0, 0) });
            LockOutTimes.Add(new TimeLockOutTimes() { Day = Day.Saturdays, StartTime = new TimeSpan(20, 0, 0), EndTime = new TimeSpan(7, 0, 0) });
            LockOutTimes.Add(new TimeLockOutTimes() { Day = Day.Sundays, StartTime = new TimeSpan(20, 0, 0), EndTime = new TimeSpan(7, 0, 0) });
        }
    
        public TimeLockOutTimes GetTimeLockOutsForDay(Day day)
        {
           // Returns null when no entry has the given day, for example on a fresh instance before
           // CreateDefaults has run.
           return LockOutTimes.FirstOrDefault(x => x.Day == day);
        }

        public enum Day
        {
            Mondays = 0,
            Tuesdays = 1,
            Wednesdays = 2,
            Thursdays = 3,
            Fridays = 4,
            Saturdays = 5,
            Sundays = 6
        }


        public class TimeLockOutTimes
        {
            public Day Day { get; set; }
            public TimeSpan StartTime { get; set; }
            public TimeSpan EndTime { get; set; }

            public bool EndTimeIsNextDay
            {
                get
                {
                    // For the defaults, 07:00 is earlier than 20:00, so the window runs from 20:00
                    // to 07:00 the following day; equal start and end times give false.
                    return EndTime < StartTime;
                }
            }
        }
    }
}
