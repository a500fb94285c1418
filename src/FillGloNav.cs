/*
 * Groups GLONASS navigation records and a clock series under one satellite number; a static list
 * shared by all callers collects these groups.
 */
using System.Collections.Generic;

namespace BRANOVO
{
    public class FillGloNav
    {
        public int prn;
        public List<GPSData.GLONav> gloNav;
        public List<double> clk;
        public double dt;//钟差序列的差值大于30s-->day +1

        public FillGloNav()
        {
            gloNav = new List<GPSData.GLONav>();
                clk = new List<double>();
        }
    }

    public class FillGloNavList
    {
        static public List<FillGloNav> fillNavList = new List<FillGloNav>();
    }
}
