using System;

namespace BRANOVO
{
    /// <summary>
    /// functions for time conversion
    /// </summary>
    public static partial class GTime
    {
        public const double PI = 3.14159265358979323846;            /* pi */
        public static readonly double DTTOL=0.034;       /* tolerance of time difference (s) */
        private static readonly double[] gpst0 = new double[] { 1980, 1, 6, 0, 0, 0 }; /* gps time reference */
        private static readonly double[] gst0 = new double[] { 1999, 8, 22, 0, 0, 0 }; /* galileo system time reference */
        private static readonly double[] bdt0 = new double[] { 2006, 1, 1, 0, 0, 0 }; /* beidou time reference */
        private static readonly double[,] leaps = 
        { /* leap seconds (y,m,d,h,m,s,utc-gpst) */
            {2017,1,1,0,0,0,-18},
            {2015,7,1,0,0,0,-17},
            {2012,7,1,0,0,0,-16},
            {2009,1,1,0,0,0,-15},
            {2006,1,1,0,0,0,-14},
            {1999,1,1,0,0,0,-13},
            {1997,7,1,0,0,0,-12},
            {1996,1,1,0,0,0,-11},
            {1994,7,1,0,0,0,-10},
            {1993,7,1,0,0,0,-9},
            {1992,7,1,0,0,0,-8},
            {1991,1,1,0,0,0,-7},
            {1990,1,1,0,0,0,-6},
            {1988,1,1,0,0,0,-5},
            {1985,7,1,0,0,0,-4},
            {1983,7,1,0,0,0,-3},
            {1982,7,1,0,0,0,-2},
            {1981,7,1,0,0,0,-1},
            {0,0,0,0,0,0,0}
        };
        private static double ctbase;
        private static char[] timestrSeps = { '/', '-', ':' };
        public static readonly Epoch epoch0 = Time2Epoch(gpst0);

        /// <summary>
        /// convert from GPST(GPS Time) to EpOCH structure
        /// </summary>
        /// <param name="week"></param>
        /// <param name="sec"></param>
        /// <returns></returns>
        public static Epoch Gpst2Epoch(int week, double sec)
        {
            Epoch t;
            // Seconds beyond plus or minus 1e9 are treated as invalid and replaced by zero, giving
            // the start of the given week.
            if (1e9 < sec)
            {
                sec = 0.0;
            }
            else if(sec < -1e9)
            {
                sec = 0.0;
            }
            t = Time2Epoch(gpst0);
            // Only the integer part goes into time and the fraction into sec; a negative sec
            // leaves a negative fraction that is not normalised here.
            t.time += 604800 * week + (int)sec;
            t.sec = sec - (int)sec;
            return t;
        }
       
        /// <summary>
        /// convert GPST to committed week and sec
        /// </summary>
        /// <param name="ep"></param>
        /// <param name="week"></param>
        /// <returns></returns>
        public static double Epoch2Gpst(Epoch ep,ref int week)
        {
            Epoch t;
            int tt;
            t = Time2Epoch(gpst0);
            // The difference is truncated to whole seconds and the fraction is added back from
            // ep.sec; times before the reference give a negative week.
            tt = (int)(ep.time - t.time);
            week = tt / 604800;

            // Seconds of week: the remainder after removing whole weeks of 604800 s.
            return tt - week*86400*7+ep.sec;
        }
        /// <summary>
        /// convert GPST to week and sec
        /// </summary>
        /// <param name="ep"></param>
        /// <returns></returns>
        public static double Epoch2Gpst(Epoch ep)
        {
            Epoch t = Time2Epoch(gpst0);
            int  tt = (int)(ep.time - t.time);
            int week = tt / 604800;
            return tt - week * 86400 * 7+ep.sec;
        }

        /// <summary>
        /// convert from GALT(Galileo System Time)
        /// </summary>
        /// <param name="week"></param>
        /// <param name="sec"></param>
        /// <returns></returns>
        public static Epoch Galt2Epoch(int week, double sec)
        {
            Epoch t;
            if (1e9 < sec)
            {
                sec = 0.0;
            }
            else if (sec < -1e9)
            {
                sec = 0.0;
            }
            t = Time2Epoch(gst0);
            t.time += 604800 * week + (int)sec;
            t.sec = sec - (int)sec;
            return t;
        }

        /// <summary>
        /// convert GST to committed week and sec
        /// </summary>
        /// <param name="ep"></param>
        /// <param name="week"></param>
        /// <returns></returns>
        public static double Epoch2Galt(Epoch ep, ref int week)
        {
            Epoch t;
            int tt;
            t = Time2Epoch(gst0);
            tt = (int)(ep.time - t.time);
            week = tt / 604800;
            return tt - week * 86400 * 7+ep.sec;
        }
        /// <summary>
        /// convert  GST to week and second of gst
        /// </summary>
        /// <param name="ep"></param>
        /// <returns></returns>
        public static double Epoch2Galt(Epoch ep)
        {
            Epoch t;
            int tt, week;
            t = Time2Epoch(gst0);
            tt = (int)(ep.time - t.time);
            week = tt / 604800;
            return tt - week * 86400 * 7 + ep.sec;
        }

        /// <summary>
        /// convert BDST(BD Time) to EpOCH structure
        /// </summary>
        /// <param name="week"></param>
        /// <param name="sec"></param>
        /// <returns></returns>
        public static Epoch Bdst2Epoch(int week, double sec)
        {
            Epoch t;
            if (1e9 < sec)
            {
                sec = 0.0;
            }
            else if (sec < -1e9)
            {
                sec = 0.0;
            }
            t = Time2Epoch(bdt0);
            t.time += 604800 * week + (int)sec;
            t.sec = sec - (int)sec;
            return t;
        }

        /// <summary>
        /// convert BDST to committed week and sec
        /// </summary>
        /// <param name="ep"></param>
        /// <param name="week"></param>
        /// <returns></returns>
        public static double Epoch2Bdst(Epoch ep, ref int week)
        {
            Epoch t;
            int tt;
            t = Time2Epoch(bdt0);
            tt = (int)(ep.time - t.time);
            week = tt / 604800;
            return tt - week * 86400 * 7+ep.sec;
        }
        /// <summary>
        /// convert BDST to week and sec
        /// </summary>
        /// <param name="ep"></param>
        /// <returns></returns>
        public static double Epoch2Bdst(Epoch ep)
        {
            Epoch t;
            int tt, week;
            t = Time2Epoch(bdt0);
            tt = (int)(ep.time - t.time);
            week = tt / 604800;
            return tt - week * 86400 * 7 + ep.sec;
        }

        /// <summary>
        /// add or subtract time to/from epoch
        /// </summary>
        /// <param name="ep">time of epoch</param>
        /// <param name="sec">second to be add or subtracted</param>
        /// <returns></returns>
        public static Epoch EpochAdd(Epoch ep, double sec)
        {
            ep.sec=ep.sec+sec;
            // Floor, not a cast, so a negative sum borrows from time and sec always stays in
            // [0,1). Example: sec 0.3 plus -0.5 gives -0.2, floor -1, so time drops by 1 and sec
            // becomes 0.8.
            double tt=Math.Floor(ep.sec);
            ep.time=ep.time+(int)tt;
            ep.sec=ep.sec-tt;
            return ep;
        }

        /// <summary>
        /// get difference between epochs
        /// </summary>
        /// <param name="ep1"></param>
        /// <param name="ep2"></param>
        /// <returns></returns>
        public static double EpochDiff(Epoch ep1, Epoch ep2)
        {
            // Whole seconds and fractions are subtracted separately to keep the fraction's
            // precision when time is large.
            return ep1.time-ep2.time+ep1.sec-ep2.sec;
        }

        /// <summary>
        /// get current epoch
        /// </summary>
        /// <returns></returns>
        public static Epoch EpochOfUtc()
        {
            double[] time = null;
            DateTime timenow = DateTime.UtcNow;
            time = new double[] { 
                timenow.Year,timenow.Month,timenow.Day,
                timenow.Hour,timenow.Minute,
                timenow.Second+timenow.Millisecond*0.001 };
            // ctbase is an offset in seconds set by EpochSet; it moves the clock reading without
            // touching the system clock.
            return EpochAdd(Time2Epoch(time), ctbase);
        }

        public static void EpochSet(Epoch ep)
        {
            // Adds the gap between the given epoch and the current offset clock, so later calls to
            // EpochOfUtc return times aligned to ep.
            ctbase += GTime.EpochDiff(ep,EpochOfUtc());
        }

        /// <summary>
        /// convert GPST to UTC
        /// </summary>
        /// <param name="ep"></param>
        /// <returns></returns>
        public static Epoch Gpst2Utc(Epoch ep)
        {
            Epoch tt;
            double[] ep1 = new double[7];
            int i, j;
            // The table is ordered newest first, so the first boundary the shifted time passes
            // gives the offset in force; the all-zero last row ends the search.
            for (i = 0; i < leaps.Length / leaps.GetLength(1); i++)
            {
                // The offset is applied before the boundary test because the boundaries are UTC
                // dates; testing the raw GPS time would switch offset up to 18 seconds early.
                tt = EpochAdd(ep, leaps[i, 6]);
                for(j=0;j<6;j++)
                {
                    ep1[j] = leaps[i, j];
                }
                if (EpochDiff(tt, GTime.Time2Epoch(ep1)) >= 0)
                {
                    return tt;
                }
            }
            return ep;
        }

        /// <summary>
        /// convert from utc to gpst
        /// </summary>
        /// <param name="ep"></param>
        /// <returns></returns>
        public static Epoch Utc2Gpst(Epoch ep)
        {
            double[] ep1 = new double[7];
            int i, j;
            for (i = 0; i < (leaps.Length / leaps.GetLength(1)); i++)//遍历不同的版本
            {
                for (j = 0; j < 6; j++)//存储当前闰秒的所有信息
                {
                    ep1[j] = leaps[i, j];
                }
                // Boundaries are compared in UTC here, and the offset is subtracted because the
                // table holds utc-gpst; with -18, UTC is moved 18 seconds forward.
                if (EpochDiff(ep, GTime.Time2Epoch(ep1)) >= 0)
                {
                    return EpochAdd(ep, -leaps[i, 6]);
                }
            }
            return ep;
        }

        /// <summary>
        /// convert from gpst to bdst
        /// </summary>
        /// <param name="ep"></param>
        /// <returns></returns>
        public static Epoch Gpst2Bdst(Epoch ep)
        {
            // BeiDou time is a fixed 14 seconds behind GPS time with no leap seconds, so a
            // constant shift is enough.
            return EpochAdd(ep, -14.0);
        }

        /// <summary>
        /// convert from bdst to gpst
        /// </summary>
        /// <param name="ep"></param>
        /// <returns></returns>
        public static Epoch Bdst2Gpst(Epoch ep)
        {
            return EpochAdd(ep, 14.0);
        }

        /// <summary>
        /// convert to start of day and seconds of day
        /// </summary>
        /// <param name="ep"></param>
        /// <param name="day">the day</param>
        /// <returns></returns>
        public static double Epoch2DayAndSec(Epoch ep, ref Epoch day)
        {
            double[] time = new double[6];
            double second;
            Epoch2Time(ep, ref time);
            // Seconds of day come from the calendar fields, so any fractional part is carried only
            // through time[5].
            second = time[3] * 3600 + time[4] * 60 + time[5];
            time[3] = time[4] = time[5] = 0;
            day =Time2Epoch(time);
            return second;
        }
        /// <summary>
        /// give the days of this year.
        /// </summary>
        /// <param name="ep"></param>
        /// <returns></returns>
        public static double Epoch2Doy(Epoch ep)
        {
            double[] time = new double[6];
            double dayOfYear;
            Epoch2Time(ep, ref time);
            time[1] = time[2] = 1;
            time[3] = time[4] = time[5] = 0;
            // Day of year is 1-based and fractional: noon on 2 January gives 1.5 + 1 = 2.5.
            dayOfYear = EpochDiff(ep, Time2Epoch(time)) / 86400d + 1.0;
            return dayOfYear;
        }

        /// <summary>
        /// adjust gps week number to the current gps week
        /// </summary>
        /// <param name="week"></param>
        /// <returns></returns>
        public static int AdjustGpsWeek(int week)
        {
            int w = 0;
            Epoch2Gpst(Utc2Gpst(EpochOfUtc()), ref w);
            // The current week is clamped to 1560 so an unset or early clock still resolves weeks
            // into a cycle at or after that week.
            if (w < 1560) w = 1560; /* use 2009/12/1 if time is earlier than 2009/12/1 */
            // Keeps the low 10 bits of a broadcast week and picks the 1024-week cycle nearest the
            // current week. Example: week 100 with current week 2148 gives 100 +
            // (2148-100+512)/1024*1024 = 100 + 2*1024 = 2148.
            return week + (w - week + 512) / 1024 * 1024;
        }

        /// <summary>
        /// Adjust Week (unit: weeks)
        /// </summary>
        /// <param name="t"></param>
        /// <param name="t0"></param>
        /// <returns></returns>
        public static Epoch AdjustWeek(Epoch t, Epoch t0)
        {
            double tt;
            tt = EpochDiff(t, t0);
            // Moves t by one week when it lies more than half a week from t0, to undo a week
            // rollover.
            if (tt<-302400) return EpochAdd(t, 604800d);
            if (tt > 302400) return EpochAdd(t, -604800d);
            return t;
        }

        /// <summary>
        /// Adjust Day (unit: days)
        /// </summary>
        /// <param name="t"></param>
        /// <param name="t0"></param>
        /// <returns></returns>
        public static Epoch AdjustDay(Epoch t, Epoch t0)
        {
            double tt;
            tt = EpochDiff(t, t0);
            // Same as AdjustWeek with a day: correction only when more than 12 hours apart.
            if (tt < -43200) return EpochAdd(t, 86400d);
            if (tt > 43200) return EpochAdd(t, -86400d);
            return t;
        }

        public static Epoch Eptime2DateTime(Epoch ep)
        {
            double[] utc = new double[6];
            Epoch ep1;
            DateTime dt;
            ep1 = default(Epoch);
            // The fraction is cleared before conversion because DateTime is built from whole
            // seconds; it is put back in sec afterwards.
            ep1.time = ep.time;
            ep1.sec = 0;
            Epoch2Time(ep1, ref utc);
            dt = new DateTime((int)utc[0], (int)utc[1], (int)utc[2], (int)utc[3], (int)utc[4], (int)utc[5]);
            ep1.dateTime = dt;
            ep1.sec = ep.sec;
            return ep1;
        }

        public static Epoch DateTime2Eptime(Epoch ep)
        {
            double[] utc = new double[6];
            Epoch ep1;

            utc[0] = ep.dateTime.Year;
            utc[1] = ep.dateTime.Month;
            utc[2] = ep.dateTime.Day;
            utc[3] = ep.dateTime.Hour;
            utc[4] = ep.dateTime.Minute;
            // The fraction ep.sec is added into utc[5] and kept as the result's fraction.
            utc[5] = ep.dateTime.Second+ep.sec;
            ep1 = Time2Epoch(utc);
            ep1.dateTime = ep.dateTime;
            ep1.sec = ep.sec;
            return ep1;
        }

        public static bool IsTimeChar(char sample)
        {
            // Date and time separators of a time string; the rest are split on white space.
            for(int i=0;i<timestrSeps.Length;i++)
            {
                if(sample==timestrSeps[i])
                {
                    return true;
                }
            }
            {
                return false;
            }
        }


        private static string[] Sep(string text)
        {
            int i, j = 0, n = 0;
            string[] str = null;
            for (i = 0; i < text.Length; i++)
            {
                if (IsTimeChar(text[i])== true)
                {
                    // Every occurrence of a separator is replaced at once, so the loop keeps
                    // scanning the changed string.
                    text = text.Replace(text[i], ' ');
                }
            }
            str = text.Split(' ');
            // Runs of separators give empty pieces; only non-blank pieces are counted and kept.
            for (i = 0; i < str.Length; i++)
            {
                if (str[i].Trim() != "")
                {
                    n++;
                }
            }
            string[] r = new string[n];
            for (i = 0; i < str.Length; i++)
            {
                if (str[i].Trim() != "")
                {
                    r[j++] = str[i];
                }
            }
            return r;
        }

        /// <summary>
        /// gpst string to epoch
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static Epoch Str2Epoch(string str)
        {
            Epoch epoch0;
            string[] strarry;
            double[] time=new double[6];
            int i=0;
            strarry = Sep(str);
            // Anything other than exactly six fields, or a field that does not parse, returns a
            // default Epoch instead of throwing.
            if (strarry.Length != 6)
            {
                epoch0 = default(Epoch);
                return epoch0;
            }
            //atoi a function convert character type to data type 
            for (i = 0; i < 6; i++)
            {
                if (double.TryParse(strarry[i], out time[i]) == false)
                {
                    epoch0 = default(Epoch);
                    return epoch0;
                }

            }
            // Two-digit years are widened: below 80 to 20xx, otherwise to 19xx, so 05 gives 2005
            // and 95 gives 1995.
            if (time[0] < 100)
            {
                time[0] += time[0] < 80 ? 2000 : 1900;
            }
            return Eptime2DateTime(Time2Epoch(time));
        }

        /// <summary>
        /// convert Gpst epoch to string
        /// </summary>
        /// <param name="ep"></param>
        /// <param name="n"></param>
        /// <returns></returns>
        public static string Epoch2Str(Epoch ep, int n)
        {
            string str=null;
            double[] time=new double[6];
            string s1, s2,s3;
            char[] s=null;
            int i;
            string[] z;
            // Decimal places are limited to 0..12.
            if (n < 0) n = 0; else if (n > 12) n = 12;
            // Rounding carry: if the fraction would print as 1.000 at n decimals, the second is
            // rolled into time so the output never shows a seconds field of 60. Example: n=3, sec
            // 0.9996 gives 1-0.9996=0.0004 < 0.0005, so it becomes the next whole second.
            if (1.0 - ep.sec < 0.5/Math.Pow(10.0, n)) { ep.sec = 0.0;ep.time++; }
            Epoch2Time(ep, ref time);
            // Builds a field like "{2,6:F3}" for n=3: width n+3 holds two integer digits, the
            // point and n decimals; with n=0 it is "{2,2:F0}".
            s3 = string.Format("{0}:F{1}", n <= 0 ? 2 : n + 3, n <= 0 ? 0 : n);
            s3 = "{2," + s3 + "}";
            z = new string[5];
            z[0] = time[0].ToString("0000");
            z[1] = "/";
            z[2] = time[1].ToString("00");
            z[3] = "/";
            z[4] = time[2].ToString("00");
            s1 = string.Concat(z);
            // Padded spaces in hour, minute and second are turned into leading zeros below, so
            // 7:5:3 prints as 07:05:03.
            s2 = string.Format("{0,2:F0}:{1,2:F0}:" + s3, time[3], time[4], time[5]);

            s=s2.ToCharArray();
            s2 = "";
            for (i = 0; i < s.Length; i++)
            {
                if (s[i] == ' ')
                {
                    s[i] = '0';
                }
                s2 = s2 + s[i];
            }
            str = s1 + " " + s2;
            return str;
        }
        public static string Epoch2Str(Epoch ep)
        {
            string str = null;
            double[] time = new double[6];
            string s1, s2, s3;
            char[] s = null;
            int i;
            string[] z;
            int n=0;
            if (1.0 - ep.sec < 0.5 / Math.Pow(10.0, n)) { ep.sec = 0.0; ep.time++; }
            Epoch2Time(ep, ref time);
            s3 = string.Format("{0}:F{1}", n <= 0 ? 2 : n + 3, n <= 0 ? 0 : n);
            s3 = "{2," + s3 + "}";
            z = new string[5];
            z[0] = time[0].ToString("0000");
            z[1] = "/";
            z[2] = time[1].ToString("00");
            z[3] = "/";
            z[4] = time[2].ToString("00");
            s1 = string.Concat(z);
            s2 = string.Format("{0,2:F0}:{1,2:F0}:" + s3, time[3], time[4], time[5]);
            s = s2.ToCharArray();
            s2 = "";
            for (i = 0; i < s.Length; i++)
            {
                if (s[i] == ' ')
                {
                    s[i] = '0';
                }
                s2 = s2 + s[i];
            }
            str = s1 + " " + s2;
            return str;
        }
        /// <summary>
        /// clone epoch
        /// </summary>
        /// <param name="epoch"></param>
        /// <returns></returns>
        public static Epoch EpochClone(Epoch epoch)
        {
            // Epoch is copied by assignment, so the returned value is independent of the argument.
            Epoch epochcl = epoch;
            return epochcl;
        }

        private static readonly DateTime unixStart = new DateTime(1970, 1, 1);

        /// <summary>
        /// calendar {year, month, day, hour, minute, second} to epoch (seconds since 1970)
        /// </summary>
        /// <param name="time"></param>
        /// <returns>default epoch for a date before 1970 or a month out of range</returns>
        public static Epoch Time2Epoch(double[] time)
        {
            Epoch ep = default(Epoch);
            if (time[0] < 1970 || time[1] < 1 || time[1] > 12)
            {
                return ep;
            }
            double seconds = (new DateTime((int)time[0], (int)time[1], 1) - unixStart).TotalSeconds
                + (time[2] - 1) * 86400 + time[3] * 3600 + time[4] * 60 + time[5];
            ep.time = (int)Math.Floor(seconds);
            ep.sec = seconds - ep.time;
            return ep;
        }

        /// <summary>
        /// epoch to calendar {year, month, day, hour, minute, second}
        /// </summary>
        /// <param name="ep"></param>
        /// <param name="time"></param>
        public static void Epoch2Time(Epoch ep, ref double[] time)
        {
            DateTime dt = unixStart.AddSeconds(ep.time);
            time[0] = dt.Year;
            time[1] = dt.Month;
            time[2] = dt.Day;
            time[3] = dt.Hour;
            time[4] = dt.Minute;
            time[5] = dt.Second + ep.sec;
        }
    }
}
