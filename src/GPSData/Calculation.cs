using System;
using System.Globalization;

namespace GPSData
{
    public static class Constant
    {
        /// <summary>
        /// Azimuth (rad, 0 to 2 pi, from north towards east) of a north/east offset.
        /// </summary>
        public static double GetAziRad(double n, double e)
        {
            double azi = Math.Atan2(e, n);
            return azi < 0 ? azi + 2 * Math.PI : azi;
        }
    }

    public static class GPSBasicCalculation
    {
        /// <summary>
        /// A numeric field of a RINEX line; a blank field is 0.
        /// </summary>
        public static double Str2Double(string s)
        {
            s = s.Trim();
            return s.Length == 0 ? 0 : double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A fixed-width integer field; a blank field is 0.
        /// </summary>
        public static int Str2Digit(string s)
        {
            s = s.Trim();
            return s.Length == 0 ? 0 : int.Parse(s, CultureInfo.InvariantCulture);
        }
    }

    public static class Sysp2_Function
    {
        /// <summary>
        /// GPS - UTC leap seconds, with the UTC day each one took effect.
        /// </summary>
        static readonly DateTime[] LeapDays =
        {
            new DateTime(1981, 7, 1), new DateTime(1982, 7, 1), new DateTime(1983, 7, 1), new DateTime(1985, 7, 1),
            new DateTime(1988, 1, 1), new DateTime(1990, 1, 1), new DateTime(1991, 1, 1), new DateTime(1992, 7, 1),
            new DateTime(1993, 7, 1), new DateTime(1994, 7, 1), new DateTime(1996, 1, 1), new DateTime(1997, 7, 1),
            new DateTime(1999, 1, 1), new DateTime(2006, 1, 1), new DateTime(2009, 1, 1), new DateTime(2012, 7, 1),
            new DateTime(2015, 7, 1), new DateTime(2017, 1, 1)
        };

        /// <summary>
        /// A UTC epoch held in a GPStime to GPS seconds of week (UTC plus the leap seconds then in force).
        /// </summary>
        public static double LeapTime2GPSTime(GPStime utc)
        {
            int leap = 0;
            foreach (DateTime day in LeapDays)
            {
                if (utc.datetime >= day)
                {
                    leap++;
                }
            }
            return (utc + leap).Second;
        }
    }
}
