namespace GPSData
{
    /// <summary>
    /// Tracking mode of an observation slot (BINEX observation codes map onto these numbers).
    /// </summary>
    public enum Channel
    {
        BLENDING = 9,
        L2C = 10
    }

    /// <summary>
    /// One GPS satellite's observations in one epoch. Band 1 (C1, P1, L1, D1, S1), band 2
    /// (P2, L2, D2, S2) and band 5 (P5, L5, D5, S5); code in m, phase in cycles, Doppler in Hz,
    /// signal strength in dB-Hz. The A slots hold a second tracking mode of the same band.
    /// </summary>
    public class GpsObsev
    {
        public short Prn;
        public double C1, P1, L1, D1, S1;
        public double P2, L2, D2, S2;
        public double P5, L5, D5, S5;
        public double L1A, S1A, C2A, L2A, S2A, P5A, L5A, S5A;
        public Channel Ch1, Ch1A, Ch2, Ch2A, Ch5, Ch5A;
        public int Locktime1;
    }

    public class GlonassObsev : GpsObsev
    {
        /// <summary>
        /// Frequency channel number k.
        /// </summary>
        public short channel;
    }

    public class CmpObsev : GpsObsev
    {
    }

    /// <summary>
    /// One Galileo satellite's E1 and E5a observations in one epoch.
    /// </summary>
    public class GALObsev
    {
        public short Prn;
        public double C1, L1, D1, S1, C5, L5, D5, S5;
    }

    /// <summary>
    /// The GPS satellites of one epoch; obsnum entries of GpsObsevN are valid.
    /// </summary>
    public class Observ
    {
        public int obsnum;
        public GpsObsev[] GpsObsevN = new GpsObsev[0];
        public GPStime Gpstime;
    }

    public class GloOneObserv
    {
        public int obsnum;
        public GlonassObsev[] GlonassObsevN = new GlonassObsev[0];
    }

    public class CmpOneObserv
    {
        public int obsnum;
        public CmpObsev[] CmpObsevN = new CmpObsev[0];
        public GPStime Gpstime;
    }

    public class GALOneObserv
    {
        public int obsnum;
        public GALObsev[] GALObsevN = new GALObsev[0];
    }

    /// <summary>
    /// All raw observations of one epoch, per system.
    /// </summary>
    public class EpochObserv
    {
        public GPStime EpochTime = new GPStime();
        public Observ Gps = new Observ();
        public GloOneObserv Glo = new GloOneObserv();
        public CmpOneObserv Cmp = new CmpOneObserv();
        public GALOneObserv Gal = new GALOneObserv();
        /// <summary>
        /// Receiver clock offset as the decoder reports it.
        /// </summary>
        public double clockoffset;
    }
}
