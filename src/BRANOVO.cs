/*
 * Holds the per-satellite records and the tunable settings of an observation quality check.
 * IonData and MpData each tie values for one satellite number to an epoch time, with flags that
 * mark a slip. DefaultParam keeps fallback settings and Param keeps the live settings, both as
 * writable statics that any code in the process can read or overwrite. ArchiveParam is a
 * serializable instance copy of most of those settings, written by GetObjectData and read back by
 * the matching constructor under the same string keys.
 */
using System;

using System.Collections;



namespace BRANOVO
{
    /// <summary>
    /// Record for one prn at one epochTime; the relative and absolute values and the iod with its
    /// slip flag all belong to that satellite and instant.
    /// </summary>
    public class IonData
    {
        public double relativeIon;
        public double iod;
        public bool iodSlip;

        public string reIonStr;
        public string iodStr;

        public GPSData.GPStime epochTime;

        public double absoluteIon;
        public int prn;

        /// <summary>
        /// Both text fields start as "WAAS" so they are non-null before any caller assigns them;
        /// the numbers stay at zero and iodSlip at false.
        /// </summary>
        public IonData()
        {
            reIonStr = "WAAS";
            iodStr = "WAAS";
        }

    }

    /// <summary>
    /// Record of the three MP values of one prn at one epochTime, each with its own slip flag, plus
    /// Mslip and arcEle set alongside them.
    /// </summary>
    public class MpData
    {
        public int prn;
        public double mp1;
        public double mp2;
        public double mp3;

        public bool mp1Slip;
        public bool mp2Slip;
        public bool mp3Slip;
        public bool Mslip;

        public GPSData.GPStime epochTime;
        public double arcEle;
    }





    //当GUI没有修改这些成员时，处理使用的默认值,GUI有LoadConfig()用于修改序列化文件 
    public class DefaultParam
    {
        /// <summary>
        /// Fallback values; several differ from Param's starting values (elevation mask 15 here
        /// against 1 in Param, slipThreshold 10 against 5, minEpoch 10 against 5), so which class a
        /// caller reads changes the results.
        /// </summary>
        public static double degElevationMask = 15.0;
        public static double minSNR = 35.0;

        public static int dataGap = 5;

        public static double msecTolerance = 1500.0;
        public static int moveAvePnts = 19;

        public static double expectedMp1Rms = 0.3;
        public static double expectedMp2Rms = 0.3;
        public static double expectedMp3Rms = 0.2;

        public static double maxMp1Rms = 1.0;
        public static double maxMp2Rms = 1.0;
        public static double maxMp3Rms = 0.5;

        public static double slipSigma = 3.0;
        public static double mp1SlipThreshold = 1.0;
        public static double mp2SlipThreshold = 1.0;

        public static double dataComThreshold = 0.95;

        public static int slipThreshold = 10;
        public static int minEpoch = 10;

        public static double iodThreshold = 0.001;
        public static int interpolationDt = 5; //按gps时间调整，间隔属于整数,5的倍数

        /// <summary>
        /// Three flags in the order gps, glonass, compass; Param.satSystems has a fourth slot for
        /// galileo, so the two arrays are not the same length.
        /// </summary>
        public static int[] satSystems = new int[] { 1, 1, 0 }; //gps,glonass,compass
        public static Hashtable GloChannelLookUp = new Hashtable();


        //自定义统计开始、结束时间，默认统计时间内所有历元		
        public static GPSData.GPStime StartGPST = new GPSData.GPStime(2009, 1, 24, 0, 26, 30);
        /// <summary>
        /// Both ends fall on the same day, so this default window covers less than 24 hours of
        /// epochs.
        /// </summary>
        public static GPSData.GPStime EndGPST = new GPSData.GPStime(2009, 1, 24, 23, 59, 30);

        public static bool autoSaveHtmlReport = false;
        public static bool autoSaveSReport = false;

        //在命令处理时，是否除了统计信息，完整显示统计信息之外的其他信息(不包括历元数据文件的信息)
        public static bool showExtendInfo = false;

        //手动选择频率实测之前，先保留源码使用方式
        public static bool autoDetectFreq = true;
        /// <summary>
        /// Held as int here, while Param and ArchiveParam hold these counts as short, so copying
        /// them across needs an explicit cast.
        /// </summary>
        public static int gpsFreqNum = 2;
        public static int gloFreqNum = 2;
        public static int cmpFreqNum = 3;
    }

    //全局的参数，注意：当GUI修改后，用户保存自定义，当再次载入时，会优先取用户的自定义 
    public class Param
    {
        /// <summary>
        /// Live settings; all are plain writable statics, so a write made anywhere takes effect for
        /// every later reader in the process.
        /// </summary>
        public static double degElevationMask = 1.0;

        /// <summary>
        /// Kept apart from degElevationMask and has no field in ArchiveParam, so it is neither
        /// saved nor restored with the other settings.
        /// </summary>
        public static double RealtimedegElevationMask = 1;

        /// <summary>
        /// Lowest signal-to-noise value (S1, S2, S5) of a complete observation; starts at the default limit.
        /// </summary>
        public static double minSNR = DefaultParam.minSNR;
        public static int dataGap = 5;

        public static double msecTolerance = 1500.0;

        public static int moveAvePnts = 19;	// point number of moving average series, which can cutoff the low frequency CS

        public static double expectedMp1Rms = 0.2;
        public static double expectedMp2Rms = 0.25;

        public static double expectedMp3Rms = 0.2;

        public static double maxMp1Rms = 1.0;
        public static double maxMp2Rms = 1.35;
        public static double maxMp3Rms = 0.5;

        public static double slipSigma = 3.0;

        public static double mp1SlipThreshold = 0.8;
        public static double mp2SlipThreshold = 0.8;

        public static double dataComThreshold = 0.95;

        public static int slipThreshold = 5;

        public static int minEpoch = 5;		// count at least 5 epochs for MP statistics
        public static double iodThreshold = 0.007;

        public static int interpolationDt = 5; //按gps时间调整，间隔属于整数,5的倍数

        /// <summary>
        /// Arrays are reference types, so writing an element of this shared array changes it for
        /// every reader, not just the caller.
        /// </summary>
        public static int[] satSystems = new int[] { 1, 1, 0, 0 }; //gps,glonass,compass,galileo
        public static Hashtable GloChannelLookUp = new Hashtable();

        //自定义统计开始、结束时间，默认统计时间内所有历元		
        public static GPSData.GPStime StartGPST = new GPSData.GPStime(2009, 1, 24, 0, 26, 25);
        /// <summary>
        /// Same day as DefaultParam's window, but it starts five seconds earlier (00:26:25 against
        /// 00:26:30) and ends ten seconds later (23:59:40 against 23:59:30).
        /// </summary>
        public static GPSData.GPStime EndGPST = new GPSData.GPStime(2009, 1, 24, 23, 59, 40);




        public static bool autoSaveHtmlReport = false;
        public static bool autoSaveSReport = false;

        //在命令处理时，是否除了统计信息，完整显示统计信息之外的其他信息(不包括历元数据文件的信息)
        public static bool showExtendInfo = false;


        //手动或自动检测多模和多频模式，默认自动
        public static bool autoDetectFreq = true;
        /// <summary>
        /// Held as short to match ArchiveParam, which reads these counts back with GetInt16.
        /// </summary>
        public static short gpsFreqNum = 2;
        public static short gloFreqNum = 2;
        public static short cmpFreqNum = 3;
        /// <summary>
        /// Starts at 0 and, like outputSentaceList and changeEpoch below, has no field in
        /// ArchiveParam, so none of these three travel with an archived copy.
        /// </summary>
        public static short galFreqNum = 0;

        /// <summary>
        /// Observation columns of the single-file HTML report: "C", "C,P", "C,D", "C,S", "C,P,D" or "C,P,S".
        /// </summary>
        public static string outputSentaceList = "C";

        /// <summary>
        /// Seconds of slipped data (slips times the interval) above which a satellite is marked in the report.
        /// </summary>
        public static double changeEpoch = 120;
    }


    /// <summary>
    /// Marked Serializable and implementing ISerializable, so the formatter calls GetObjectData to
    /// write and the (SerializationInfo, StreamingContext) constructor to read; a key asked for in
    /// the constructor that was never added makes reading throw a SerializationException.
    /// </summary>
    [Serializable]
    public class ArchiveParam : System.Runtime.Serialization.ISerializable
    {
        public double degElevationMask;
        /// <summary>
        /// A float here although Param.minSNR is a double, so a value held in this field keeps only
        /// single precision; it is written and read back as a Single.
        /// </summary>
        public float minSNR;

        public int dataGap; //数据间隔

        public double msecTolerance;
        public int moveAvePnts;

        public double expectedMp1Rms;
        public double expectedMp2Rms;
        public double expectedMp3Rms;

        public double maxMp1Rms;
        public double maxMp2Rms;
        public double maxMp3Rms;

        public double slipSigma;

        public double mp1SlipThreshold;
        public double mp2SlipThreshold;

        public double dataComThreshold;

        public int slipThreshold;
        public int minEpoch;

        public double iodThreshold;

        public int interpolationDt;

        /// <summary>
        /// Restored with whatever length was saved, which may be three or four flags depending on
        /// the array that was assigned.
        /// </summary>
        public int[] satSystems;
        /// <summary>
        /// GloChannelLookUp, StartGPST and EndGPST are never added in GetObjectData nor read in the
        /// constructor, so a restored instance leaves them at their default values.
        /// </summary>
        public Hashtable GloChannelLookUp;

        public GPSData.GPStime StartGPST;
        public GPSData.GPStime EndGPST;

        public bool autoSaveHtmlReport;
        public bool autoSaveSReport;

        public bool showExtendInfo;
        public bool autoDetectFreq;

        public short gpsFreqNum;
        public short gloFreqNum;
        public short cmpFreqNum;



        /// <summary>
        /// Leaves every field at its default (zero, false or null); GetObjectData writes the fields
        /// as they stand, so they must be set first.
        /// </summary>
        public ArchiveParam()
        {
        }

        /// <summary>
        /// Restores what GetObjectData wrote.
        /// </summary>
        public ArchiveParam(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            // Keys are read in a different order from the one GetObjectData adds them in; order
            // does not matter because lookup is by name, only the names and types must agree.
            degElevationMask = info.GetDouble("degElevationMask");
            // GetSingle matches the float that GetObjectData stored under this key.
            minSNR = info.GetSingle("minSNR");
            dataGap = info.GetInt32("dataGap");
            msecTolerance = info.GetDouble("msecTolerance");
            moveAvePnts = info.GetInt32("moveAvePnts");
            expectedMp1Rms = info.GetDouble("expectedMp1Rms");
            expectedMp2Rms = info.GetDouble("expectedMp2Rms");
            maxMp1Rms = info.GetDouble("maxMp1Rms");
            maxMp2Rms = info.GetDouble("maxMp2Rms");
            slipSigma = info.GetDouble("slipSigma");
            mp1SlipThreshold = info.GetDouble("mp1SlipThreshold");
            mp2SlipThreshold = info.GetDouble("mp2SlipThreshold");
            dataComThreshold = info.GetDouble("dataComThreshold");
            slipThreshold = info.GetInt32("slipThreshold");
            minEpoch = info.GetInt32("minEpoch");
            iodThreshold = info.GetDouble("iodThreshold");
            interpolationDt = info.GetInt32("interpolationDt");
            // GetValue returns object, so the cast to int[] throws if the stored value has another
            // type.
            satSystems = (int[])info.GetValue("satSystems", typeof(int[]));
            autoSaveHtmlReport = info.GetBoolean("autoSaveHtmlReport");
            autoSaveSReport = info.GetBoolean("autoSaveSReport");
            showExtendInfo = info.GetBoolean("showExtendInfo");
            maxMp3Rms = info.GetDouble("maxMp3Rms");
            expectedMp3Rms = info.GetDouble("expectedMp3Rms");
            autoDetectFreq = info.GetBoolean("autoDetectFreq");
            // GetInt16 matches the short fields written by GetObjectData; changing these fields to
            // int would also need GetInt32 here.
            gpsFreqNum = info.GetInt16("gpsFreqNum");
            gloFreqNum = info.GetInt16("gloFreqNum");
            cmpFreqNum = info.GetInt16("cmpFreqNum");
        }

        #region ISerializable 成员
        /// <summary>
        /// Adds one named entry per archived field; a field added to the class must also be added
        /// here and read in the constructor under the same key, or it is lost on a round trip.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext ctxt)
        {
            info.AddValue("degElevationMask", degElevationMask);
            info.AddValue("minSNR", minSNR);

            info.AddValue("dataGap", dataGap);

            info.AddValue("msecTolerance", msecTolerance);
            info.AddValue("moveAvePnts", moveAvePnts);

            info.AddValue("expectedMp1Rms", expectedMp1Rms);
            info.AddValue("expectedMp2Rms", expectedMp2Rms);

            info.AddValue("maxMp1Rms", maxMp1Rms);
            info.AddValue("maxMp2Rms", maxMp2Rms);

            info.AddValue("slipSigma", slipSigma);

            info.AddValue("mp1SlipThreshold", mp1SlipThreshold);
            info.AddValue("mp2SlipThreshold", mp2SlipThreshold);

            info.AddValue("dataComThreshold", dataComThreshold);

            info.AddValue("slipThreshold", slipThreshold);
            info.AddValue("minEpoch", minEpoch);


            info.AddValue("iodThreshold", iodThreshold);

            info.AddValue("interpolationDt", interpolationDt);

            info.AddValue("satSystems", satSystems);

            info.AddValue("autoSaveHtmlReport", autoSaveHtmlReport);
            info.AddValue("autoSaveSReport", autoSaveSReport);
            info.AddValue("showExtendInfo", showExtendInfo);

            info.AddValue("maxMp3Rms", maxMp3Rms);
            info.AddValue("expectedMp3Rms", expectedMp3Rms);

            info.AddValue("autoDetectFreq", autoDetectFreq);

            info.AddValue("gpsFreqNum", gpsFreqNum);
            info.AddValue("gloFreqNum", gloFreqNum);
            info.AddValue("cmpFreqNum", cmpFreqNum);
        }



        #endregion

    }
}
