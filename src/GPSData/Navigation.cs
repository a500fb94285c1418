namespace GPSData
{
    /// <summary>
    /// GPS broadcast ephemeris record (the fields of a RINEX GPS navigation record).
    /// Times are GPS week and seconds of week; angles in rad, rates in rad/s.
    /// </summary>
    public class NavData
    {
        public ulong ulPRN;
        /// <summary>Week of Toe.</summary>
        public ulong ulRefWeek;
        /// <summary>Week of Toc.</summary>
        public double lWeek;
        public double lToc;
        public double lToe;
        public double dAf0, dAf1, dAf2;
        public double dCrs, dCrc, dCuc, dCus, dCic, dCis;
        public double dDlta_N;
        public double dM0, dE, dSqr_A, dOmega, dI, dW;
        public double dOmegaDot, dIdot;
        public int iIODE;
        public double dIODC;
        public int iL2, iL2p;
        public double dSatPrec;
        public int iSatHealth;
        public double dTGD;
        public GPStime referenceTime;
        public long Fit_Interval;
    }

    /// <summary>
    /// BeiDou broadcast ephemeris record: the NavData fields with weeks in GPS numbering
    /// (BDS week + 1356) and seconds of week in BDT.
    /// </summary>
    public class CMPNav
    {
        public ulong ulPRN;
        public ulong ulRefWeek;
        public double lWeek;
        public double lToc;
        public double lToe;
        public double dAf0, dAf1, dAf2;
        public double dCrs, dCrc, dCuc, dCus, dCic, dCis;
        public double dDlta_N;
        public double dM0, dE, dSqr_A, dOmega, dI, dW;
        public double dOmegaDot, dIdot;
        public int iIODE;
        public double dIODC;
        public int iL2, iL2p;
        public double dSatPrec;
        public int iSatHealth;
        public double dTGD, dTGD2;
        public GPStime referenceTime;
    }

    /// <summary>
    /// GLONASS broadcast ephemeris record. referenceTime is the UTC epoch (tb) held in a
    /// GPStime; position in km, velocity in km/s, luni-solar acceleration in km/s2 (PZ-90).
    /// </summary>
    public class GLONav
    {
        public int prn;
        public GPStime referenceTime;
        public int leapseconds;
        /// <summary>-TauN, s.</summary>
        public double TauN;
        /// <summary>+GammaN.</summary>
        public double GammaN;
        public double Tk;
        public double Tb;
        public double x, y, z;
        public double u, v, w;
        public double xls, yls, zls;
        public int channel;
        public int status;
        public int rundays;
    }

    /// <summary>
    /// Galileo broadcast ephemeris record; no source in this program fills one.
    /// </summary>
    public class GALNav
    {
    }

    public class GnssFrequencyCal
    {
        public enum FRESYS
        {
            GPS = 0,
            GLO = 1,
            CMP = 2,
            GAL = 3
        }
    }

    public enum emKeSatSys
    {
        GSSYS_GPS = 0,
        GSSYS_GLONASS = 1,
        GSSYS_COMPASS = 2
    }
}
