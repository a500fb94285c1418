/*
 * Computes a single-frequency code-minus-phase MP value for one satellite epoch. The batch form
 * keeps one static sliding list, and the real-time form keeps one list per PRN inside a
 * Qcparameter. Each call drops the oldest entry once the window reaches Param.moveAvePnts, adds
 * the absolute value from GetSingleFreqAbsoluteMp, and turns it into a relative value against
 * CalculateFloatMean of the window. A time gap between the last two entries, or a detected slip,
 * zeroes the output and rewrites older entries to the current absolute value so the window
 * restarts at the new level. Slips are also tallied in SFileData above or below the elevation
 * mask.
 */
using System.Collections.Generic;
using GPSData;
namespace BRANOVO
{
    public partial class GnssIonMp
    {
        /// <summary>
        /// 单频MP计算
        /// </summary>
        public static int GetSingleFreqMp(int prn, GPStime epochTime, double P1, double L1, double arcEle, int mpNum, bool mCycleSlip, ref SFileData sData, ref MpData mpData)
        {
            //单频码相位组合
            double L1Mean = 0;
            double absoluteMp1 = 0;
            double mp1 = 0;//mp1用于暂存MP1的值
            bool mp1Slip = false, mCycleSlipLastEpoch = false;
            FloatMp floatSingleFreqMp = new FloatMp();
            int mpListCount, i, j;
            double L1IntegerAndTempMean = 0;

            // floatMpList is static and is used for every PRN passed here, with no per-satellite
            // split. Trimming before the add keeps at most Param.moveAvePnts entries: with a
            // window of 5, the sixth call removes the oldest so five remain after the add.
            if (floatMpList.Count >= Param.moveAvePnts)
                floatMpList.RemoveAt(0);

            // Set from Week and Second before the absolute value is computed, so it is already
            // updated even when the method returns -1 below.
            mpData.epochTime = new GPStime(epochTime.Week, epochTime.Second);

            //! 更新卫星浮点数MP序列
            if (GetSingleFreqAbsoluteMp(prn, P1, L1, L1IntegerAndTempMean, ref absoluteMp1) == 1)
                floatSingleFreqMp.prn = prn;
            else
                return -1;

            // Reaching here means GetSingleFreqAbsoluteMp returned 1. On any other result the
            // method has already left with -1 after the trim, leaving mpData.mp1 as the caller had
            // it.
            floatSingleFreqMp.absoluteMp1 = absoluteMp1;
            // This stored epoch is what IdentifyDataGap compares against the previous entry's
            // epoch.
            floatSingleFreqMp.epochTime = epochTime.getGPStime();
            floatMpList.Add(floatSingleFreqMp);

            // The mean is taken after the add, so it includes the current epoch; on a fresh window
            // it covers this single entry.
            L1Mean = CalculateFloatMean(floatMpList, 1);
            mp1 = GetRelativeMp(absoluteMp1, L1Mean);

            mpListCount = floatMpList.Count;
            // The relative value is stored on the newest entry first and may be overwritten with 0
            // by the gap or slip handling below.
            floatMpList[mpListCount - 1].relativeMp1 = mp1;

            mCycleSlipLastEpoch = false;
            // A gap can only be tested with two entries, so the first entry of a window never
            // counts as following a gap.
            if (mpListCount > 1)
                mCycleSlipLastEpoch = IdentifyDataGap(floatMpList[mpListCount - 1].epochTime, floatMpList[mpListCount - 2].epochTime);

            if (mCycleSlipLastEpoch)
            {
                // After a gap, the epoch reports 0 and is not marked as a slip. Every older entry
                // is set to the current absolute value: for example, 2.0, 2.1, 5.0 becomes 5.0,
                // 5.0, 5.0, so later means start from the post-gap level.
                mp1 = 0;
                floatMpList[mpListCount - 1].relativeMp1 = 0;
                floatMpList[mpListCount - 1].mp1Slip = false;
                for (i = 0; i < mpListCount - 1; i++)
                    floatMpList[i].absoluteMp1 = absoluteMp1;
            }
            else
            {
                mp1Slip = false;
                // Slip detection runs only when there was no gap and sees the whole window,
                // including the new entry.
                IdentifySingleFreqMpSlip(floatMpList, mCycleSlip, ref mp1Slip);
                mpData.mp1Slip = mp1Slip;
                // Mslip mirrors mp1Slip, so both flags carry the same result.
                mpData.Mslip = mp1Slip;

                if (mpData.mp1Slip)
                {
                    // A slip is counted once in the file-level total and once per satellite, split
                    // by General.TestAboveElevation on arcEle.
                    if (General.TestAboveElevation(arcEle))
                    {
                        sData.numOfIODOrMpSlipAboveEM++;
                        // Only the first svData entry with a matching prn is updated; if none
                        // matches, only the file-level counter changes.
                        for (j = 0; j < sData.svData.Count; j++)
                        {
                            if (sData.svData[j].prn == prn)
                            {
                                sData.svData[j].numOfSlipsAboveEM++;
                                sData.svData[j].numOfMp1SlipsAboveEM++;
                                break;
                            }
                        }
                    }
                    else
                    {
                        sData.numOfIODOrMpSlipBelowEM++;
                        for (j = 0; j < sData.svData.Count; j++)
                        {
                            if (sData.svData[j].prn == prn)
                            {
                                sData.svData[j].numOfSlipBelowEM++;
                                sData.svData[j].numOfMp1SlipBelowEM++;
                                break;
                            }
                        }
                    }
                }

                // Both mpNum branches apply the same reset on a slip: output 0, newest entry
                // flagged true, and older entries rewritten to the current absolute value.
                if (mpNum >= Param.moveAvePnts)
                {
                    if (mpData.mp1Slip)
                    {
                        mp1 = 0;
                        mpListCount = floatMpList.Count;
                        floatMpList[mpListCount - 1].relativeMp1 = 0;
                        floatMpList[mpListCount - 1].mp1Slip = true;
                        for (i = 0; i < mpListCount - 1; i++)
                            floatMpList[i].absoluteMp1 = absoluteMp1;
                    }
                }
                else
                {
                    if (mpData.mp1Slip)
                    {
                        mp1 = 0;
                        mpListCount = floatMpList.Count;
                        floatMpList[mpListCount - 1].relativeMp1 = 0;
                        floatMpList[mpListCount - 1].mp1Slip = true;
                        for (i = 0; i < mpListCount - 1; i++)
                            floatMpList[i].absoluteMp1 = absoluteMp1;
                    }
                }
            }

            //!更新卫星平均值MP,EPOCH_NUM个历元前的一个平均值
            mpData.mp1 = mp1;
            // prn and arcEle are written on every successful path, including gap and slip epochs
            // whose mp1 is 0.
            mpData.prn = prn;
            mpData.arcEle = arcEle;

            // 1 means an epoch was recorded, even when its reported MP is 0.
            return 1;
        }

        /// <summary>
        /// Same steps as GetSingleFreqMp, but the window is qcpar.floatMpListToRealTime[prn], so
        /// each satellite keeps its own history. The elevation split uses
        /// TestAboveElevationRealtime.
        /// </summary>
        public static int GetSingleFreqMpToRealTime(int prn, GPStime epochTime, double P1, double L1, double arcEle, int mpNum, bool mCycleSlip, ref SFileData sData, ref MpData mpData, Qcparameter qcpar)
        {
            //单频码相位组合
            double L1Mean = 0;
            double absoluteMp1 = 0;
            double mp1 = 0;//mp1用于暂存MP1的值
            bool mp1Slip = false, mCycleSlipLastEpoch = false;
            FloatMp floatSingleFreqMp = new FloatMp();
            double L1IntegerAndTempMean = 0;

            // The list is created on first use of a PRN. A just-created list is empty, so only an
            // existing list is trimmed to Param.moveAvePnts.
            if (qcpar.floatMpListToRealTime[prn] == null)
                qcpar.floatMpListToRealTime[prn] = new List<FloatMp>();
            else if (qcpar.floatMpListToRealTime[prn].Count >= Param.moveAvePnts)
                qcpar.floatMpListToRealTime[prn].RemoveAt(0);

            // As in the batch form, this is set before the absolute value is computed and stays
            // set if -1 is returned.
            mpData.epochTime = new GPStime(epochTime.Week, epochTime.Second);

            //! 更新卫星浮点数MP序列
            if (GetSingleFreqAbsoluteMp(prn, P1, L1, L1IntegerAndTempMean, ref absoluteMp1) == 1)
                floatSingleFreqMp.prn = prn;
            else
                return -1;

            floatSingleFreqMp.absoluteMp1 = absoluteMp1;
            floatSingleFreqMp.epochTime = epochTime.getGPStime();
            // The window is owned by qcpar, so the caller must pass the same Qcparameter on every
            // epoch to keep each satellite's history.
            qcpar.floatMpListToRealTime[prn].Add(floatSingleFreqMp);

            // The mean covers only this PRN's entries, including the one just added.
            L1Mean = CalculateFloatMean(qcpar.floatMpListToRealTime[prn], 1);
            mp1 = GetRelativeMp(absoluteMp1, L1Mean);

            int signalFreqMpListCount = qcpar.floatMpListToRealTime[prn].Count;
            qcpar.floatMpListToRealTime[prn][signalFreqMpListCount - 1].relativeMp1 = mp1;

            mCycleSlipLastEpoch = false;
            // The gap test compares the two newest epochs of this PRN only.
            if (signalFreqMpListCount > 1)
                mCycleSlipLastEpoch = IdentifyDataGap(qcpar.floatMpListToRealTime[prn][signalFreqMpListCount - 1].epochTime, qcpar.floatMpListToRealTime[prn][signalFreqMpListCount - 2].epochTime);

            if (mCycleSlipLastEpoch)
            {
                // After a gap, only this PRN's older entries are rewritten to the current absolute
                // value.
                mp1 = 0;
                qcpar.floatMpListToRealTime[prn][signalFreqMpListCount - 1].relativeMp1 = 0;
                qcpar.floatMpListToRealTime[prn][signalFreqMpListCount - 1].mp1Slip = false;
                for (int i = 0; i < signalFreqMpListCount - 1; i++)
                    qcpar.floatMpListToRealTime[prn][i].absoluteMp1 = absoluteMp1;
            }
            else
            {
                mp1Slip = false;
                // Slip detection works on this PRN's window alone.
                IdentifySingleFreqMpSlip(qcpar.floatMpListToRealTime[prn], mCycleSlip, ref mp1Slip);
                mpData.mp1Slip = mp1Slip;
                mpData.Mslip = mp1Slip;

                if (mpData.mp1Slip)
                {
                    // The split uses the real-time elevation test, so the mask can differ from the
                    // batch path.
                    if (General.TestAboveElevationRealtime(arcEle))
                    {
                        sData.numOfIODOrMpSlipAboveEM++;
                        for (int j = 0; j < sData.svData.Count; j++)
                        {
                            if (sData.svData[j].prn == prn)
                            {
                                sData.svData[j].numOfSlipsAboveEM++;
                                sData.svData[j].numOfMp1SlipsAboveEM++;
                                break;
                            }
                        }
                    }
                    else
                    {
                        sData.numOfIODOrMpSlipBelowEM++;
                        // If the PRN is absent from svData, only the file-level below-mask counter
                        // is incremented.
                        for (int j = 0; j < sData.svData.Count; j++)
                        {
                            if (sData.svData[j].prn == prn)
                            {
                                sData.svData[j].numOfSlipBelowEM++;
                                sData.svData[j].numOfMp1SlipBelowEM++;
                                break;
                            }
                        }
                    }
                }

                // As in the batch form, both mpNum branches apply the same slip reset.
                if (mpNum >= Param.moveAvePnts)
                {
                    if (mpData.mp1Slip)
                    {
                        mp1 = 0;
                        signalFreqMpListCount = qcpar.floatMpListToRealTime[prn].Count;
                        qcpar.floatMpListToRealTime[prn][signalFreqMpListCount - 1].relativeMp1 = 0;
                        qcpar.floatMpListToRealTime[prn][signalFreqMpListCount - 1].mp1Slip = true;
                        for (int i = 0; i < signalFreqMpListCount - 1; i++)
                            qcpar.floatMpListToRealTime[prn][i].absoluteMp1 = absoluteMp1;
                    }
                }
                else
                {
                    if (mpData.mp1Slip)
                    {
                        mp1 = 0;
                        signalFreqMpListCount = qcpar.floatMpListToRealTime[prn].Count;
                        qcpar.floatMpListToRealTime[prn][signalFreqMpListCount - 1].relativeMp1 = 0;
                        qcpar.floatMpListToRealTime[prn][signalFreqMpListCount - 1].mp1Slip = true;
                        for (int i = 0; i < signalFreqMpListCount - 1; i++)
                            qcpar.floatMpListToRealTime[prn][i].absoluteMp1 = absoluteMp1;
                    }
                }
            }

            //!更新卫星平均值MP,EPOCH_NUM个历元前的一个平均值
            mpData.mp1 = mp1;
            mpData.prn = prn;
            mpData.arcEle = arcEle;

            // Returns 1 once the epoch has been added to this PRN's window, with mpData.mp1 set to
            // 0 on gap or slip epochs.
            return 1;
        }
    }
}
