using System;
using System.Text;

namespace BRANOVO
{
    /// <summary>
    /// Helpers of the summary file writer.
    /// </summary>
    public static class U
    {
        /// <summary>
        /// Calendar date and time of a GPS time (GPS time scale).
        /// </summary>
        public static DateTime toYMDHMSFromGPST(GPSData.GPStime t)
        {
            return t.datetime;
        }

        public static Encoding getUTF8WOBOM()
        {
            return new UTF8Encoding(false);
        }
    }
}
