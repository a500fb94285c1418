/*
 * Holds one satellite's observation values for an epoch, keyed by Prn, plus its computed satellite
 * clock, position, elevation and azimuth.
 */
using System;
using Position;

namespace BRANOVO
{
    public class GnssObserv
    {
        public double C1;
        public double D1;
        public double D2;
        public double D5;
        public double L1;
        public double L2;
        public double L5;
        public double P1;
        public double P2;
        public double P5;
        public Int16 Prn;
        public double S1;
        public double S2;
        public double S5;

        public double satClk;
        public SpatialPosition satXYZ;
        public double Ele;
        public double Azi;

        public GnssObserv()
        {
            // Allocated up front so position components can be assigned without a null check.
            satXYZ = new SpatialPosition();
        }
    }
}
