using System;

namespace GPSData
{
    /// <summary>
    /// A GPS time: full GPS week number and seconds of that week.
    /// </summary>
    [Serializable]
    public class GPStime : ICloneable
    {
        public const double SecondsOfWeek = 604800.0;
        static readonly DateTime GpsStart = new DateTime(1980, 1, 6, 0, 0, 0);

        public int Week { get; set; }
        public double Second { get; set; }

        public GPStime()
        {
        }

        public GPStime(int week, double second)
        {
            Week = week;
            Second = second;
        }

        /// <summary>
        /// Calendar date and time, taken as GPS time, to GPS week and seconds of week.
        /// </summary>
        public GPStime(double year, double month, double day, double hour, double minute, double second)
        {
            double days = (new DateTime((int)year, (int)month, (int)day) - GpsStart).TotalDays;
            Week = (int)Math.Floor(days / 7);
            Second = (days - Week * 7) * 86400.0 + hour * 3600.0 + minute * 60.0 + second;
            Normalize();
        }

        /// <summary>
        /// Calendar date and time of this epoch (GPS time scale, no leap seconds).
        /// </summary>
        public DateTime datetime
        {
            get { return GpsStart.AddDays(Week * 7.0).AddTicks((long)Math.Round(Second * TimeSpan.TicksPerSecond)); }
        }

        /// <summary>
        /// Day of the GPS week, 0 = Sunday.
        /// </summary>
        public int GetDayofWeek()
        {
            return (int)Math.Floor(Second / 86400.0);
        }

        public GPStime Clone()
        {
            return new GPStime(Week, Second);
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public GPStime getGPStime()
        {
            return Clone();
        }

        public static double diffSec(GPStime t1, GPStime t0)
        {
            return t1 - t0;
        }

        void Normalize()
        {
            int weeks = (int)Math.Floor(Second / SecondsOfWeek);
            Week += weeks;
            Second -= weeks * SecondsOfWeek;
        }

        /// <summary>
        /// Seconds from b to a, across weeks.
        /// </summary>
        public static double operator -(GPStime a, GPStime b)
        {
            return (a.Week - b.Week) * SecondsOfWeek + (a.Second - b.Second);
        }

        public static GPStime operator +(GPStime t, double seconds)
        {
            GPStime r = new GPStime(t.Week, t.Second + seconds);
            r.Normalize();
            return r;
        }

        public static GPStime operator -(GPStime t, double seconds)
        {
            return t + (-seconds);
        }

        /// <summary>
        /// Same week and second; null equals only null.
        /// </summary>
        public static bool operator ==(GPStime a, GPStime b)
        {
            return ReferenceEquals(a, b) || (a is not null && b is not null && a.Week == b.Week && a.Second == b.Second);
        }

        public static bool operator !=(GPStime a, GPStime b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is GPStime t && this == t;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Week, Second);
        }

        public static bool operator <=(GPStime a, GPStime b)
        {
            return a - b <= 0;
        }

        public static bool operator >=(GPStime a, GPStime b)
        {
            return a - b >= 0;
        }
    }
}
