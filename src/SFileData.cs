using System;
using System.Collections.Generic;
using System.Text;
using GPSData;
using System.Runtime.Serialization;

namespace BRANOVO
{
    [Serializable]
    public class SFileData : ISerializable
    {
        public int MissedEpochs;
        //Sv number with observation in the file
        public short numOfSvsWithObs;
        public List<short> listOfSvWithNoObs = new List<short>();
        public short numOfSvsWithNoNav;
        public short rxTrackNum = 12;
        //Total observation numbers
        public int numOfPossObsEpoch;
        //Total observation excluded zero numbers
        public int numOfCompleteObsEpoch;
        //Total observations with positive SNR above elevation mask
        public int numOfPossObsAboveZero;
        public int numOfPossObsAboveEM;
        public int numOfCompleteObsAboveEM;
        //Lost observations above the elevation mask, normally due to signal cut off
        public int numOfMissedObsAboveEM;
        public int numOfDelObsAboveEM;
        public int numOfIodSlipBelowEM;
        public int numOfIodSlipAboveEM;
        //Positive observations with respect to total observation number
        public float dataUseRatio; 
        //Averaged RMS of MP combinations
        public float meanRmsMp1 = -1f;
        public float meanRmsMp2 = -1f;
        public float degElevationMask = 10f;
        //Averaged RMS calculated by consective 100 epochs
        public float moveAveMp1;
        public float moveAveMp2;
        public int numOfIODOrMpSlipBelowEM;
        public int numOfIODOrMpSlipAboveEM;
        //Start and End epochs of current file
        public GPStime startEpoch = new GPStime();
        public GPStime endEpoch = new GPStime();
        //Interval of epoch
        public float dt = 1f;
        // Cycle slips ratio with respect to “positive observations”
        public double oSlipsRatio;
        public string inputOFile = "";
        //SBAS navigation file
        public string inputNFile = "";
        //XYZ of the station
        public double X;
        public double Y;
        public double Z;
        public List<SvData> svData = new List<SvData>();
        //Flag for whether file is abnormal due to missing epochs over threshold
        //Controlled by elevation mask
        public bool abNormal;
        public string errMsg = "";
        public short errCode = -7;
        /// <summary>
        /// This array has four entries and is saved and restored as a whole array.
        /// </summary>
        public short[] systemMark = new short[4];
        //MP Threshold
        public float mp1limit = 0.5f;
        public float mp2limit = 0.65f;
        public short maxslip1000obs = 3;
        //Observation completeness threshold
        public float dataComThreshold = 0.95f;
        public SnrInfo snr = new SnrInfo();
        //MP Threshold
        public float mp3limit = 0.65f;
        public float meanRmsMp3 = -1f;
        public float moveAveMp3;
        public short gpsFrequencyNum = 2;
        public short gloFrequencyNum = 2;
        public short cmpFrequencyNum = 2;
        public short galFrequencyNum = 2;
        public int slipThreshold = 3;
        public bool showExtendInfo = true;
        //Initiate class members
        public SFileData()
        {
            // These assignments repeat the field initializers; the restore constructor runs them
            // before its reads.
            mp3limit = 0.65f;
            gpsFrequencyNum = 2;
            gloFrequencyNum = 2;
            cmpFrequencyNum = 2;
            slipThreshold = 3;
            showExtendInfo = true;
        }

        /// <summary>
        /// New fields should be added at the end and read inside the try block of the restore
        /// constructor, so that data saved before they existed can still be loaded.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("numOfSvsWithObs", numOfSvsWithObs);
            info.AddValue("listOfSvWithNoObs", listOfSvWithNoObs);
            info.AddValue("numOfSvsWithNoNav", numOfSvsWithNoNav);
            info.AddValue("rxTrackNum", rxTrackNum);
            info.AddValue("numOfPossObsEpoch", numOfPossObsEpoch);
            info.AddValue("numOfCompleteObsEpoch", numOfCompleteObsEpoch);
            info.AddValue("numOfPossObsAboveZero", numOfPossObsAboveZero);
            info.AddValue("numOfPossObsAboveEM", numOfPossObsAboveEM);
            info.AddValue("numOfCompleteObsAboveEM", numOfCompleteObsAboveEM);
            info.AddValue("numOfMissedObsAboveEM", numOfMissedObsAboveEM);
            info.AddValue("numOfDelObsAboveEM", numOfDelObsAboveEM);
            info.AddValue("numOfIodSlipBelowEM", numOfIodSlipBelowEM);
            info.AddValue("numOfIodSlipAboveEM", numOfIodSlipAboveEM);
            info.AddValue("dataUseRatio", dataUseRatio);
            info.AddValue("meanRmsMp1", meanRmsMp1);
            info.AddValue("meanRmsMp2", meanRmsMp2);
            info.AddValue("degElevationMask", degElevationMask);
            info.AddValue("moveAveMp1", moveAveMp1);
            info.AddValue("moveAveMp2", moveAveMp2);
            info.AddValue("numOfIODOrMpSlipBelowEM", numOfIODOrMpSlipBelowEM);
            info.AddValue("numOfIODOrMpSlipAboveEM", numOfIODOrMpSlipAboveEM);
            info.AddValue("startEpoch", startEpoch);
            info.AddValue("endEpoch", endEpoch);
            info.AddValue("dt", dt);
            info.AddValue("oSlipsRatio", oSlipsRatio);
            info.AddValue("inputOFile", inputOFile);
            info.AddValue("inputNFile", inputNFile);
            info.AddValue("X", X);
            info.AddValue("Y", Y);
            info.AddValue("Z", Z);
            info.AddValue("svData", svData);
            info.AddValue("abNormal", abNormal);
            info.AddValue("errMsg", errMsg);
            info.AddValue("errCode", errCode);
            info.AddValue("systemMark", systemMark);
            info.AddValue("mp1limit", mp1limit);
            info.AddValue("mp2limit", mp2limit);
            info.AddValue("maxslip1000obs", maxslip1000obs);
            info.AddValue("dataComThreshold", dataComThreshold);
            info.AddValue("snr", snr);
            info.AddValue("mp3limit", mp3limit);
            info.AddValue("meanRmsMp3", meanRmsMp3);
            info.AddValue("moveAveMp3", moveAveMp3);
            info.AddValue("gpsFrequencyNum", gpsFrequencyNum);
            info.AddValue("gloFrequencyNum", gloFrequencyNum);
            info.AddValue("cmpFrequencyNum", cmpFrequencyNum);
            info.AddValue("slipThreshold", slipThreshold);
            info.AddValue("showExtendInfo", showExtendInfo);
            info.AddValue("galFrequencyNum", galFrequencyNum);
            info.AddValue("MissedEpochs", MissedEpochs);
        }

        /// <summary>
        /// The default constructor runs first, so any field that is not read here keeps its
        /// default value.
        /// </summary>
        public SFileData(SerializationInfo info, StreamingContext ctxt) : this()
        {
            // Each key and Get type must match what GetObjectData writes. Renaming a key or
            // changing a field's type breaks reading of already saved data, unless the read is
            // moved into the guarded block below.
            numOfSvsWithObs = info.GetInt16("numOfSvsWithObs");
            // This takes the list exactly as it was stored. If the saved value was null, the list
            // is null after the restore and no new list is created.
            listOfSvWithNoObs = (List<short>)info.GetValue("listOfSvWithNoObs", typeof(List<short>));
            numOfSvsWithNoNav = info.GetInt16("numOfSvsWithNoNav");
            rxTrackNum = info.GetInt16("rxTrackNum");
            numOfPossObsEpoch = info.GetInt32("numOfPossObsEpoch");
            numOfCompleteObsEpoch = info.GetInt32("numOfCompleteObsEpoch");
            numOfPossObsAboveZero = info.GetInt32("numOfPossObsAboveZero");
            numOfPossObsAboveEM = info.GetInt32("numOfPossObsAboveEM");
            numOfCompleteObsAboveEM = info.GetInt32("numOfCompleteObsAboveEM");
            numOfMissedObsAboveEM = info.GetInt32("numOfMissedObsAboveEM");
            numOfDelObsAboveEM = info.GetInt32("numOfDelObsAboveEM");
            numOfIodSlipBelowEM = info.GetInt32("numOfIodSlipBelowEM");
            numOfIodSlipAboveEM = info.GetInt32("numOfIodSlipAboveEM");
            dataUseRatio = info.GetSingle("dataUseRatio");
            meanRmsMp1 = info.GetSingle("meanRmsMp1");
            meanRmsMp2 = info.GetSingle("meanRmsMp2");
            degElevationMask = info.GetSingle("degElevationMask");
            moveAveMp1 = info.GetSingle("moveAveMp1");
            moveAveMp2 = info.GetSingle("moveAveMp2");
            numOfIODOrMpSlipBelowEM = info.GetInt32("numOfIODOrMpSlipBelowEM");
            numOfIODOrMpSlipAboveEM = info.GetInt32("numOfIODOrMpSlipAboveEM");
            startEpoch = (GPSData.GPStime)info.GetValue("startEpoch", typeof(GPSData.GPStime));
            endEpoch = (GPSData.GPStime)info.GetValue("endEpoch", typeof(GPSData.GPStime));
            dt = info.GetSingle("dt");
            oSlipsRatio = info.GetDouble("oSlipsRatio");
            inputOFile = info.GetString("inputOFile");
            inputNFile = info.GetString("inputNFile");
            X = info.GetDouble("X");
            Y = info.GetDouble("Y");
            Z = info.GetDouble("Z");
            // The SvData entries must themselves be serializable, or both saving and restoring
            // throw.
            svData = (List<SvData>)info.GetValue("svData", typeof(List<SvData>));
            abNormal = info.GetBoolean("abNormal");
            errMsg = info.GetString("errMsg");
            errCode = info.GetInt16("errCode");
            systemMark = (short[])info.GetValue("systemMark", typeof(short[]));
            mp1limit = info.GetSingle("mp1limit");
            mp2limit = info.GetSingle("mp2limit");
            maxslip1000obs = info.GetInt16("maxslip1000obs");
            dataComThreshold = info.GetSingle("dataComThreshold");
            // Every field read inside this try was added to the saved form later. A missing key
            // makes the Get call throw, so the reads stop at the first absent field. Fields read
            // before that point keep their restored values, and fields after it keep the defaults
            // of the default constructor, as new objects have them.
            try
            {
                snr = (SnrInfo)info.GetValue("snr", typeof(SnrInfo));
                mp3limit = info.GetSingle("mp3limit");
                meanRmsMp3 = info.GetSingle("meanRmsMp3");
                moveAveMp3 = info.GetSingle("moveAveMp3");
                gpsFrequencyNum = info.GetInt16("gpsFrequencyNum");
                gloFrequencyNum = info.GetInt16("gloFrequencyNum");
                cmpFrequencyNum = info.GetInt16("cmpFrequencyNum");
                slipThreshold = info.GetInt32("slipThreshold");
                showExtendInfo = info.GetBoolean("showExtendInfo");
                galFrequencyNum = info.GetInt16("galFrequencyNum");
                MissedEpochs = info.GetInt32("MissedEpochs");
            }
            catch (Exception)
            {
                // The fields not read keep their defaults.
            }
        }
    }
}
