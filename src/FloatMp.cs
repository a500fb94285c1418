/*
 * Record of one prn at one epochTime, holding absolute and relative values for three MP series,
 * each with its own slip flag.
 */
namespace BRANOVO
{
    public class FloatMp
    {
        public int prn;
        public double absoluteMp1;
        public double absoluteMp2;
        public double absoluteMp3;

        public double relativeMp1;
        public double relativeMp2;
        public double relativeMp3;

        public GPSData.GPStime epochTime;

        public bool mp1Slip;
        public bool mp2Slip;
        public bool mp3Slip;

    }
}
