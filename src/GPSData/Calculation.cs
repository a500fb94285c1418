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
        /// A UTC epoch held in a GPStime to GPS seconds of week (UTC plus the leap seconds then in
        /// force, from GTime's table).
        /// </summary>
        public static double LeapTime2GPSTime(GPStime utc)
        {
            return BRANOVO.GTime.Epoch2Gpst(BRANOVO.GTime.Utc2Gpst(BRANOVO.GTime.Gpst2Epoch(utc.Week, utc.Second)));
        }
    }
}
