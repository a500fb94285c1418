/*
 * Holds one epoch's observation data: a GPStime epoch, an integer index, four double arrays and a
 * short channel array sized by Constant.GNSS_MAXSATS, plus four lists of PRN numbers. Nothing is
 * computed here; callers fill and read the public fields directly.
 */
using GPSData;
using System;
using System.Collections.Generic;
namespace BRANOVO
{
    public class BaseObsData
    {
        /// <summary>
        /// Starts as a fresh GPStime, so EpochTime is non-null until a caller assigns null.
        /// </summary>
        GPStime _EpochTime = new GPStime();
        int _Index = 0;
        public GPStime EpochTime
        {
            get { return _EpochTime; }
            set { _EpochTime = value; }
        }
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }
        public double[] CA; 
        public double[] CY; 
        public double[] L1; 
        public double[] L2;
        public List<int> prnAll;
        public List<int> prnForL1AboveCutAngle;
        public List<int> prnForL2AboveCutAngle;             
        public List<int> prnForL1L2AboveCutAngle;
        public short[] channel;

        public BaseObsData()
        {
            // Every list starts empty and every field is allocated here, so readers can append or
            // index without null checks.
            prnAll = new List<int>();
            prnForL1AboveCutAngle = new List<int>();
            prnForL2AboveCutAngle = new List<int>();
            prnForL1L2AboveCutAngle = new List<int>();       
            // All five arrays share length GNSS_MAXSATS, so any index valid for one is valid for
            // the others.
            CA = new double[Constant.GNSS_MAXSATS];
            CY = new double[Constant.GNSS_MAXSATS];
            L1 = new double[Constant.GNSS_MAXSATS];
            L2 = new double[Constant.GNSS_MAXSATS];
            channel = new short[Constant.GNSS_MAXSATS];
        }
    }
}
