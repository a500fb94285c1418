using System;
using System.Collections.Generic;
using Position;

namespace GPSData
{
    /// <summary>
    /// GPS broadcast orbits and clocks. Times are GPS time of signal transmission; positions are
    /// ECEF metres, clocks seconds.
    /// </summary>
    public static class Satellite
    {
        public const double GM = 3.986005e14;
        public const double OmegaE = 7.2921151467e-5;
        /// <summary>Records further than this from the wanted time are not used (s).</summary>
        public const double MaxAge = 7200;

        public static List<NavData> broadcastEphemeris { get; set; } = new List<NavData>();

        public static bool GetPositionBRDC(GPStime t, int prn, out SpatialPosition pos, out double clk)
        {
            pos = new SpatialPosition();
            clk = 0;
            NavData eph = Kepler.Nearest(broadcastEphemeris, MaxAge, nav => (int)nav.ulPRN == prn,
                nav => Math.Abs(t - new GPStime((int)nav.ulRefWeek, nav.lToe)));
            if (eph == null)
            {
                return false;
            }
            double tk = t - new GPStime((int)eph.ulRefWeek, eph.lToe);
            double tc = t - new GPStime((int)eph.lWeek, eph.lToc);
            pos = Kepler.Position(GM, OmegaE, tk, eph.lToe, eph.dSqr_A, eph.dDlta_N, eph.dM0, eph.dE, eph.dW, eph.dOmega,
                eph.dOmegaDot, eph.dI, eph.dIdot, eph.dCuc, eph.dCus, eph.dCrc, eph.dCrs, eph.dCic, eph.dCis, false);
            clk = Kepler.Clock(tc, eph.dAf0, eph.dAf1, eph.dAf2);
            return true;
        }
    }

    /// <summary>
    /// BeiDou broadcast orbits and clocks: GPS time in, BDT (GPS - 14 s) inside; weeks of the
    /// records are in GPS numbering. PRN 1 to 5 are GEO satellites.
    /// </summary>
    public static class CmpSatellite
    {
        public const double GM = 3.986004418e14;
        public const double OmegaE = 7.2921150e-5;
        public const double BdtToGpst = 14;
        public const double MaxAge = 3600;

        public static List<CMPNav> broadcastEphemeris { get; set; } = new List<CMPNav>();

        public static bool GetPositionBRDC(GPStime t, int prn, out SpatialPosition pos, out double clk)
        {
            pos = new SpatialPosition();
            clk = 0;
            GPStime bdt = t - BdtToGpst;
            CMPNav eph = Kepler.Nearest(broadcastEphemeris, MaxAge, nav => (int)nav.ulPRN == prn,
                nav => Math.Abs(bdt - new GPStime((int)nav.ulRefWeek, nav.lToe)));
            if (eph == null)
            {
                return false;
            }
            double tk = bdt - new GPStime((int)eph.ulRefWeek, eph.lToe);
            double tc = bdt - new GPStime((int)eph.lWeek, eph.lToc);
            pos = Kepler.Position(GM, OmegaE, tk, eph.lToe, eph.dSqr_A, eph.dDlta_N, eph.dM0, eph.dE, eph.dW, eph.dOmega,
                eph.dOmegaDot, eph.dI, eph.dIdot, eph.dCuc, eph.dCus, eph.dCrc, eph.dCrs, eph.dCic, eph.dCis, prn <= 5);
            clk = Kepler.Clock(tc, eph.dAf0, eph.dAf1, eph.dAf2);
            return true;
        }
    }

    /// <summary>
    /// Galileo broadcast orbits: no Galileo ephemeris is ever loaded in this program, so there is
    /// never a record to evaluate.
    /// </summary>
    public static class GalSatellite
    {
        public static List<GALNav> BrdcEphemeris { get; set; } = new List<GALNav>();

        public static bool GetPositionBRDC(GPStime t, int prn, out SpatialPosition pos, out double clk)
        {
            pos = new SpatialPosition();
            clk = 0;
            return false;
        }
    }

    /// <summary>
    /// Precise (SP3-type) orbits: no precise product is ever loaded in this program, so there is
    /// never a record to evaluate.
    /// </summary>
    public static class PreciseSatellite
    {
        public static bool GetPrecisePositionAndClk(GPStime t, int prn, ref SpatialPosition pos, ref double clk)
        {
            return false;
        }
    }

    /// <summary>
    /// GLONASS broadcast orbits: numerical integration of the ICD equations of motion (PZ-90,
    /// central field, J2, Earth rotation, luni-solar terms of the record) from the nearest tb.
    /// </summary>
    public static class GloSatellite
    {
        public const double GM = 3.986004418e14;
        public const double J2 = 1082625.75e-9;
        public const double Ae = 6378136.0;
        public const double OmegaE = 7.292115e-5;
        public const double MaxAge = 1800;
        const double Step = 60;

        public static List<GLONav> EphemerisLists { get; set; } = new List<GLONav>();

        /// <summary>
        /// t is GPS time; the records hold UTC, so t less the record's leap seconds is compared.
        /// Returns the PZ-90 position (m), the clock (s) and the frequency channel.
        /// </summary>
        public static bool GetGloSatPosInPZ90(int prn, GPStime t, out SpatialPosition pos, out double clk, out short channel)
        {
            pos = new SpatialPosition();
            clk = 0;
            channel = 0;
            GLONav eph = Kepler.Nearest(EphemerisLists, MaxAge, nav => nav.prn == prn,
                nav => Math.Abs(t - nav.leapseconds - nav.referenceTime));
            if (eph == null)
            {
                return false;
            }
            double dt = t - eph.leapseconds - eph.referenceTime;
            channel = (short)eph.channel;
            clk = eph.TauN + eph.GammaN * dt;
            double[] x = { eph.x * 1000, eph.y * 1000, eph.z * 1000, eph.u * 1000, eph.v * 1000, eph.w * 1000 };
            double[] acc = { eph.xls * 1000, eph.yls * 1000, eph.zls * 1000 };
            for (double done = 0; Math.Abs(dt - done) > 1e-9;)
            {
                double h = Math.Sign(dt - done) * Math.Min(Step, Math.Abs(dt - done));
                double[] k1 = Derivative(x, acc);
                double[] k2 = Derivative(Add(x, k1, h / 2), acc);
                double[] k3 = Derivative(Add(x, k2, h / 2), acc);
                double[] k4 = Derivative(Add(x, k3, h), acc);
                for (int i = 0; i < 6; i++)
                {
                    x[i] += h / 6 * (k1[i] + 2 * k2[i] + 2 * k3[i] + k4[i]);
                }
                done += h;
            }
            pos = new SpatialPosition(x[0], x[1], x[2]);
            return true;
        }

        static double[] Add(double[] x, double[] k, double h)
        {
            double[] r = new double[6];
            for (int i = 0; i < 6; i++)
            {
                r[i] = x[i] + k[i] * h;
            }
            return r;
        }

        static double[] Derivative(double[] x, double[] acc)
        {
            double r2 = x[0] * x[0] + x[1] * x[1] + x[2] * x[2];
            double r3 = r2 * Math.Sqrt(r2);
            double a = 1.5 * J2 * GM * Ae * Ae / (r2 * r3);
            double c = -GM / r3 - a * (1 - 5 * x[2] * x[2] / r2);
            double w2 = OmegaE * OmegaE;
            return new double[]
            {
                x[3], x[4], x[5],
                (c + w2) * x[0] + 2 * OmegaE * x[4] + acc[0],
                (c + w2) * x[1] - 2 * OmegaE * x[3] + acc[1],
                (c - 2 * a) * x[2] + acc[2]
            };
        }
    }

    /// <summary>
    /// The Keplerian broadcast model shared by GPS and BeiDou.
    /// </summary>
    static class Kepler
    {
        /// <summary>
        /// The record of the pool that matches and lies nearest in time, within maxAge seconds.
        /// </summary>
        public static T Nearest<T>(List<T> pool, double maxAge, Func<T, bool> match, Func<T, double> age) where T : class
        {
            T best = null;
            foreach (T nav in pool ?? new List<T>())
            {
                if (match(nav) && age(nav) <= maxAge)
                {
                    maxAge = age(nav);
                    best = nav;
                }
            }
            return best;
        }

        public static SpatialPosition Position(double gm, double omegaE, double tk, double toe, double sqrtA, double dn,
            double m0, double e, double w, double omega0, double omegaDot, double i0, double idot,
            double cuc, double cus, double crc, double crs, double cic, double cis, bool geo)
        {
            double A = sqrtA * sqrtA;
            double M = m0 + (Math.Sqrt(gm / (A * A * A)) + dn) * tk;
            double E = M;
            for (int n = 0; n < 30; n++)
            {
                double next = M + e * Math.Sin(E);
                bool done = Math.Abs(next - E) < 1e-14;
                E = next;
                if (done)
                {
                    break;
                }
            }
            double nu = Math.Atan2(Math.Sqrt(1 - e * e) * Math.Sin(E), Math.Cos(E) - e);
            double phi = nu + w;
            double s2 = Math.Sin(2 * phi), c2 = Math.Cos(2 * phi);
            double u = phi + cus * s2 + cuc * c2;
            double r = A * (1 - e * Math.Cos(E)) + crs * s2 + crc * c2;
            double i = i0 + idot * tk + cis * s2 + cic * c2;
            double xp = r * Math.Cos(u), yp = r * Math.Sin(u);
            double omega = geo ? omega0 + omegaDot * tk - omegaE * toe : omega0 + (omegaDot - omegaE) * tk - omegaE * toe;
            double x = xp * Math.Cos(omega) - yp * Math.Cos(i) * Math.Sin(omega);
            double y = xp * Math.Sin(omega) + yp * Math.Cos(i) * Math.Cos(omega);
            double z = yp * Math.Sin(i);
            if (!geo)
            {
                return new SpatialPosition(x, y, z);
            }
            // GEO: the orbit is given in a frame tilted by -5 degrees and rotating with the Earth.
            double sz = Math.Sin(omegaE * tk), cz = Math.Cos(omegaE * tk);
            double s5 = Math.Sin(-5 * Math.PI / 180), c5 = Math.Cos(-5 * Math.PI / 180);
            return new SpatialPosition(
                x * cz + y * sz * c5 + z * sz * s5,
                -x * sz + y * cz * c5 + z * cz * s5,
                -y * s5 + z * c5);
        }

        /// <summary>
        /// Clock polynomial; the relativistic term is left to the positioning, which has the
        /// satellite's velocity.
        /// </summary>
        public static double Clock(double tc, double af0, double af1, double af2)
        {
            return af0 + af1 * tc + af2 * tc * tc;
        }
    }
}
