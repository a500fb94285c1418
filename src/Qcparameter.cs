/*
 * Holds state carried from call to call. Most arrays have GNSS_MAXSATS + 1 slots, so any index
 * from 0 through that constant can be used directly, and each satellite's values sit in its own
 * slot. Counters, coordinates and times sit beside them.
 */
using Position;
using System.Collections.Generic;
using GPSData;

namespace BRANOVO
{
    public class Qcparameter
    {
        
        public bool[] SatelliteMark;
        public SvData[] tempSvDataToRealTime;
        public int EpochCount;
        public IonData[] ionDataSv;
        public int[] initialMark;
        public double[] referenceIon;
        /// <summary>
        /// The constructor creates only the array, so each slot's list stays null until a caller
        /// creates it.
        /// </summary>
        public List<FloatMp>[] floatMpListToRealTime;
        /// <summary>
        /// The single-frequency slip detector of each satellite, kept from call to call.
        /// </summary>
        public CPolyFit[] CdetectToRealTime;
        /// <summary>
        /// Has one row per slot and four columns in each row.
        /// </summary>
        public double[,] MP123;
        public int[] MpCount;
        public Dictionary<int, List<MpData>> mpDataAllSvsToRealTime;
        /// <summary>
        /// Starts at the origin with CoorCount at zero.
        /// </summary>
        public SpatialPosition MeanCoor;
        public int CoorCount;
        public GPStime StartT;
        public GPStime EndT;
        public GPStime StartEpochGPSTime;
        public GPStime StartEpochGLOTime;
        public GPStime StartEpochCMPTime;
        public Qcparameter()
        {
            // CdetectToRealTime is not created here and stays null until assigned.
            SatelliteMark = new bool[Constant.GNSS_MAXSATS + 1];
            tempSvDataToRealTime = new SvData[Constant.GNSS_MAXSATS + 1];
            ionDataSv = new IonData[Constant.GNSS_MAXSATS + 1];
            initialMark = new int[Constant.GNSS_MAXSATS + 1];
            referenceIon = new double[Constant.GNSS_MAXSATS + 1];
            floatMpListToRealTime = new List<FloatMp>[Constant.GNSS_MAXSATS + 1];
            EpochCount = 0;
            MP123 = new double[Constant.GNSS_MAXSATS + 1, 4];
            MpCount = new int[Constant.GNSS_MAXSATS + 1];
            mpDataAllSvsToRealTime = new Dictionary<int, List<MpData>>();
            MeanCoor = new SpatialPosition(0, 0, 0);
            CoorCount = 0;
            // All five times start null.
            StartT = null;
            EndT = null;
            StartEpochGPSTime = null;
            StartEpochGLOTime = null;
            StartEpochCMPTime = null;
        }
    }
}
