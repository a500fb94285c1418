/*
 * Holds an epoch as an integer time plus fractional seconds, with a DateTime alongside, and
 * defines equality between epochs.
 */
using System;

namespace BRANOVO
{
    public struct Epoch
    {
        public int time;
        public double sec;
        public DateTime dateTime;
        /// <summary>
        /// Equal only when time and sec match exactly; dateTime is never compared.
        /// </summary>
        public static bool operator ==(Epoch ep1, Epoch ep2)
        {
            if(ep1.time!=ep2.time||ep1.sec!=ep2.sec)
            {
                return false;
            }
            return true;
        }

        public static bool operator !=(Epoch ep1, Epoch ep2)
        {
            if(ep1.time!=ep2.time||ep1.sec!=ep2.sec)
            {
                return true;
            }
            return false;
        }
    }
}
