/*
 * Holds summary statistics for one satellite, keyed by prn: RMS values, elevation average and
 * extremes, and counts of slips and of actual versus possible observations. Serialization is done
 * by hand: GetObjectData stores fields under keys equal to their names, and the (info, ctxt)
 * constructor reads them back by those keys. On read, the later group of L1/L2/L3 counts and mp3
 * values is optional, so data lacking those keys still loads.
 */
using System;
using System.Runtime.Serialization;

namespace BRANOVO
{
    /// <summary>
    /// Because the class implements ISerializable, a formatter goes through GetObjectData and the
    /// (info, ctxt) constructor instead of copying fields automatically.
    /// </summary>
    [Serializable]
    public class SvData : ISerializable
    {
        public Int16 prn;
        public float mp1Rms;
        public float mp2Rms;

        public int numOfPossEM;
        public int numOfCompleteEM;
        public int numOfDeletedEM;
        public int greaterEMNum;//单个卫星共有效弧段的diagrams数量

        public float aveElev;
        public float minElev;
        public float maxElev;

        public int numOfSlipsAboveEM;
        public int numOfIodSlipAboveEM;
        public int numOfSlipBelowEM;

        public int numOfMp1SlipsAboveEM;
        public int numOfMp1SlipBelowEM;
        public int numOfMp2SlipsAboveEM;
        public int numOfMp2SlipBelowEM;
        public int numOfActualL1;
        public int numOfPossL1;
        public int numOfActualL2;
        public int numOfPossL2;

        public float mp3Rms;
        public int numOfMp3SlipsAboveEM;
        public int numOfMp3SlipBelowEM;
        public int numOfActualL3;
        public int numOfPossL3;

        /// <summary>
        /// Leaves every field at its default of zero for callers that fill values directly.
        /// </summary>
        public SvData()
        {
        }

        /// <summary>
        /// Each read must use the same key and type that GetObjectData wrote: GetInt16 for prn,
        /// GetSingle for float fields and GetInt32 for counts.
        /// </summary>
        public SvData(SerializationInfo info, StreamingContext ctxt)
        {
            // These reads are outside any try, so a missing key throws SerializationException and
            // the whole deserialization fails.
            prn = info.GetInt16("prn");
            mp1Rms = info.GetSingle("mp1Rms");
            mp2Rms = info.GetSingle("mp2Rms");
            numOfPossEM = info.GetInt32("numOfPossEM");
            numOfCompleteEM = info.GetInt32("numOfCompleteEM");
            numOfDeletedEM = info.GetInt32("numOfDeletedEM");

            greaterEMNum = info.GetInt32("greaterEMNum");
            aveElev = info.GetSingle("aveElev");
            minElev = info.GetSingle("minElev");
            maxElev = info.GetSingle("maxElev");

            numOfSlipsAboveEM = info.GetInt32("numOfSlipsAboveEM");
            numOfSlipBelowEM = info.GetInt32("numOfSlipBelowEM");

            numOfMp1SlipsAboveEM = info.GetInt32("numOfMp1SlipsAboveEM");
            numOfMp1SlipBelowEM = info.GetInt32("numOfMp1SlipBelowEM");
            numOfMp2SlipsAboveEM = info.GetInt32("numOfMp2SlipsAboveEM");
            numOfMp2SlipBelowEM = info.GetInt32("numOfMp2SlipBelowEM");
            // A missing key here throws, the empty catch swallows it, and the remaining fields
            // stay zero. For example, if numOfPossL2 is absent, the three fields read before it
            // keep their values, while numOfPossL2 through numOfPossL3 remain 0.
            try
            {
                numOfActualL1 = info.GetInt32("numOfActualL1");
                numOfPossL1 = info.GetInt32("numOfPossL1");
                numOfActualL2 = info.GetInt32("numOfActualL2");
                numOfPossL2 = info.GetInt32("numOfPossL2");

                mp3Rms = info.GetSingle("mp3Rms");
                numOfMp3SlipsAboveEM = info.GetInt32("numOfMp3SlipsAboveEM");
                numOfMp3SlipBelowEM = info.GetInt32("numOfMp3SlipBelowEM");
                numOfActualL3 = info.GetInt32("numOfActualL3");
                numOfPossL3 = info.GetInt32("numOfPossL3");
            }
            catch (System.Exception)
            {
                
            }

        }
  
        /// <summary>
        /// Key names must match the constructor's reads. Renaming a key on only one side breaks the
        /// round trip, or silently zeroes fields in the optional block.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {

            info.AddValue("prn", prn);
            info.AddValue("mp1Rms", mp1Rms);
            info.AddValue("mp2Rms", mp2Rms);
            info.AddValue("numOfPossEM", numOfPossEM);
            info.AddValue("numOfCompleteEM", numOfCompleteEM);
            info.AddValue("numOfDeletedEM", numOfDeletedEM);

            info.AddValue("greaterEMNum", greaterEMNum);
            info.AddValue("aveElev", aveElev);
            info.AddValue("minElev", minElev);
            info.AddValue("maxElev", maxElev);

            info.AddValue("numOfSlipsAboveEM", numOfSlipsAboveEM);
            info.AddValue("numOfSlipBelowEM", numOfSlipBelowEM);

            info.AddValue("numOfMp1SlipsAboveEM", numOfMp1SlipsAboveEM);
            info.AddValue("numOfMp1SlipBelowEM", numOfMp1SlipBelowEM);
            info.AddValue("numOfMp2SlipsAboveEM", numOfMp2SlipsAboveEM);
            info.AddValue("numOfMp2SlipBelowEM", numOfMp2SlipBelowEM);
            // These keys are always written here, so data produced by this method satisfies the
            // constructor's optional reads.
            info.AddValue("numOfActualL1", numOfActualL1);
            info.AddValue("numOfPossL1", numOfPossL1);
            info.AddValue("numOfActualL2", numOfActualL2);
            info.AddValue("numOfPossL2", numOfPossL2);

            info.AddValue("mp3Rms",mp3Rms);
            info.AddValue("numOfMp3SlipsAboveEM", numOfMp3SlipsAboveEM);
            info.AddValue("numOfMp3SlipBelowEM", numOfMp3SlipBelowEM);
            info.AddValue("numOfActualL3", numOfActualL3);
            info.AddValue("numOfPossL3", numOfPossL3);
        }
    }
}
