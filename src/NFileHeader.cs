/*
 * Holds eight coefficients, A0 to A3 and B0 to B3, plus a leap-second count as public fields. Each
 * new instance starts with every coefficient set to 0.0 and LeapSeconds at zero.
 */
namespace BRANOVO
{
    public class NFileHeader
    {
        public double A0;

        public double A1;

        public double A2;

        public double A3;

        public double B0;

        public double B1;

        public double B2;

        public double B3;

        public int LeapSeconds;

        public NFileHeader()
        {
            A0 = 0.0;
            A1 = 0.0;
            A2 = 0.0;
            A3 = 0.0;
            B0 = 0.0;
            B1 = 0.0;
            B2 = 0.0;
            B3 = 0.0;
        }
    }
}
