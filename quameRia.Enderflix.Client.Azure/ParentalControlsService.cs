/*
 * Decides whether the parental time lockout applies right now, using per-weekday lockout windows
 * from stored parental settings. Settings are read from storage on construction and again on every
 * lock check, so values saved elsewhere are seen without recreating the service. Save writes the
 * current Settings object back under the same key.
 */
using System;
using quameRia.Enderflix.Client.Azure.Interfaces;
using quameRia.Enderflix.Client.Model;

namespace quameRia.Enderflix.Client.Azure
{
    public class ParentalControlsService : ServiceBase
    {
        private const string STORAGE_KEY = "ParentalSettings";
        private IStoragePersistence _storagePersistence;

        public ParentalControlsService(MobileServiceBase service, string feedType, IStoragePersistence storagePersistence)
            :base(service, feedType)
        {
            _storagePersistence = storagePersistence;

            Load();
        }

        public ParentalSettings Settings { get; set; }

        public bool IsTimeOutLockActive() 
        {
            // Re-reading here means each check uses what storage holds and discards any unsaved
            // edits made to Settings.
            Load();

            if (Settings.TimeLockOutEnabled)
            {
                DateTime now = DateTime.Now;

                var today = now.DayOfWeek;

                ParentalSettings.TimeLockOutTimes todayLockOut = GetLockOutsForDayOfWeek(today);
                DateTime from = now.Date.Add(todayLockOut.StartTime);
                DateTime to = now.Date.Add(todayLockOut.EndTime);

                // A window that crosses midnight ends at EndTime on the following day. For
                // example, with a Monday window of 22:00 to 06:00, a check at Monday 23:00 gives
                // from as Monday 22:00 and to as Tuesday 06:00, so the lock is active. Both bounds
                // are inclusive.
                if (todayLockOut.EndTimeIsNextDay)
                    to = to.AddDays(1);
                if (now >= from && now <= to)
                    return true;

                // The after-midnight part of yesterday's window is checked separately. At Tuesday
                // 03:00 with that Monday window, from is Tuesday 00:00 and to is Tuesday 06:00, so
                // the lock is active even when Tuesday's own window does not cover that time.
                DateTime yesterday = now.Date.AddDays(-1);
                ParentalSettings.TimeLockOutTimes yesterdayLockOut = GetLockOutsForDayOfWeek(yesterday.DayOfWeek);

                if (yesterdayLockOut.EndTimeIsNextDay)
                {
                    from = now.Date;
                    to = now.Date.Add(yesterdayLockOut.EndTime);
                    if (now >= from && now <= to)
                        return true;
                }
            }
            return false;
        }

        private ParentalSettings.TimeLockOutTimes GetLockOutsForDayOfWeek(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday:
                    {
                        return Settings.GetTimeLockOutsForDay(ParentalSettings.Day.Mondays);
                    }
                case DayOfWeek.Tuesday:
                    {
                        return Settings.GetTimeLockOutsForDay(ParentalSettings.Day.Tuesdays);
                    }
                case DayOfWeek.Wednesday:
                    {
                        return Settings.GetTimeLockOutsForDay(ParentalSettings.Day.Wednesdays);
                    }
                case DayOfWeek.Thursday:
                    {
                        return Settings.GetTimeLockOutsForDay(ParentalSettings.Day.Thursdays);
                    }
                case DayOfWeek.Friday:
                    {
                        return Settings.GetTimeLockOutsForDay(ParentalSettings.Day.Fridays);
                    }
                case DayOfWeek.Saturday:
                    {
                        return Settings.GetTimeLockOutsForDay(ParentalSettings.Day.Saturdays);
                    }
                case DayOfWeek.Sunday:
                    {
                        return Settings.GetTimeLockOutsForDay(ParentalSettings.Day.Sundays);
                    }
                default:
                    return null;
            }
        }

        public void Load() 
        {
            Settings = _storagePersistence.Load<ParentalSettings>(STORAGE_KEY);

            // When storage holds no lockout entries, CreateDefaults fills them in memory only, and
            // they are not stored until Save is called.
            if (Settings.LockOutTimes.Count == 0)
            {
                Settings.CreateDefaults();
            }
        }

        public void Save() 
        {
            _storagePersistence.Save<ParentalSettings>(Settings, STORAGE_KEY);
        }
    }
}
