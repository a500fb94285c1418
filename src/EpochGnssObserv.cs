/*
 * Groups one epoch's time with its per-satellite observation records.
 */
namespace BRANOVO
{
    public class EpochGnssObserv
    {
        public GPSData.GPStime epochTime;
        public int obsnum;
        public GnssObserv[] GnssObservN;

        public EpochGnssObserv()
        {
        }
    }
}
