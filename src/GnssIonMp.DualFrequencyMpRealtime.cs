/*
 * Turns one epoch's dual-frequency code and phase observations for a single satellite into
 * relative MP1 and MP2 values for real-time use. GetMpToRealTime derives absolute values and
 * appends them to a per-PRN moving window held in qcpar.floatMpListToRealTime. It then takes the
 * window means and reports each value minus its mean through mpData. A repeated epoch or a
 * detected slip zeroes the reported value and rewrites the older window entries to the current
 * absolute level. Slips are also tallied into sData, split by elevation. Each call builds on the
 * entries left by earlier calls for the same PRN, so the window carries state from one epoch to
 * the next.
 */
using System.Collections.Generic;
using PostProcess;

//Aim: Compute best MP via smoothing


namespace BRANOVO
{
    public partial class GnssIonMp
    {
        // Interface used to retrieve mp epoch by epoch.

        /// <summary>
        /// Gets the mp to real time.
        /// </summary>
        /// <returns>The mp to real time.</returns>
        /// <param name="prn">Prn.</param>
        /// <param name="epochTime">Epoch time.</param>
        /// <param name="P1">P 1.</param>
        /// <param name="P2">P 2.</param>
        /// <param name="L1">L 1.</param>
        /// <param name="L2">L 2.</param>
        /// <param name="arcEle">Arc ele.</param>
        /// <param name="mpNum">Mp number.</param>
        /// <param name="mIodSlip">If set to <c>true</c> m iod slip.</param>
        /// <param name="sData">S data.</param>
        /// <param name="mpData">Mp data.</param>
        /// <param name="qcpar">Qcpar.</param>
        public static int GetMpToRealTime(int prn, GPSData.GPStime epochTime,
            double P1, double P2, double L1, double L2,
            double arcEle, int mpNum, bool mIodSlip,
            ref SFileData sData,
            ref MpData mpData,
            Qcparameter qcpar)
        {
            double floatMean1 = 0.0;
            double absMp1 = 0.0;
            double floatMean2 = 0.0;
            double absMp2 = 0.0;

            // A fresh instance is made on every call and appended to the window, so no entry is
            // shared between epochs.
            FloatMp floatMpInstance = new FloatMp();

            // The time is copied into mpData before the validity checks. A -1 return therefore
            // still leaves mpData carrying the new epoch time, while its other fields keep
            // whatever they held before.
            mpData.epochTime = new GPSData.GPStime(epochTime.Week, epochTime.Second);

            // calc absolute mp1, absolute mp2
            int retC1 = GetAbsoluteMp(prn, P1, L1, L2, 1, ref absMp1);
            int retC2 = GetAbsoluteMp(prn, P2, L1, L2, 2, ref absMp2);
            // Both absolute values are computed before either is tested, so a failure on the
            // second frequency also returns -1. Nothing has been added to or removed from the
            // window at that point.
            if (retC1 != 1) return -1;
            if (retC2 != 1) return -1;

            // keep a moving window of the last epochs
            if (qcpar.floatMpListToRealTime[prn] != null)
            {
                // Trimming before the add keeps the window at Param.moveAvePnts entries. For
                // example, with moveAvePnts of 5 and five entries held, entry 0, the oldest, is
                // dropped and the new one brings the count back to five.
                if (qcpar.floatMpListToRealTime[prn].Count >= Param.moveAvePnts)
                {
                    qcpar.floatMpListToRealTime[prn].RemoveAt(0);
                }
            }
            else
            {
                // A PRN seen for the first time starts an empty window. After the add it holds one
                // entry, so the repeat-epoch test below is skipped.
                qcpar.floatMpListToRealTime[prn] = new List<FloatMp>();
            }

            floatMpInstance.absoluteMp1 = absMp1;
            floatMpInstance.absoluteMp2 = absMp2;
            floatMpInstance.epochTime = new GPSData.GPStime(epochTime.Week, epochTime.Second);

            List<FloatMp> floatMpList = qcpar.floatMpListToRealTime[prn];
            floatMpList.Add(floatMpInstance);

            // calc relative mp1, mp2
            floatMean1 = CalculateFloatMean(floatMpList, STAT_MODE.MODE_MP1);
            // The means include the entry just appended. With a single entry, each absolute value
            // is therefore measured against a mean that contains only itself.
            floatMean2 = CalculateFloatMean(floatMpList, STAT_MODE.MODE_MP2);

            double mp1 = GetRelativeMp(absMp1, floatMean1);
            double mp2 = GetRelativeMp(absMp2, floatMean2);

            // Relative values are stored on the newest entry before the slip test, which receives
            // the whole window.
            floatMpList[floatMpList.Count - 1].relativeMp1 = mp1;
            floatMpList[floatMpList.Count - 1].relativeMp2 = mp2;

            bool sameEpoch = false;
            if (floatMpList.Count > 1)
            {
                // This compares the new time with the entry added by the previous call for this
                // PRN.
                sameEpoch = mpData.epochTime == floatMpList[floatMpList.Count - 2].epochTime;
            }

            if (sameEpoch)
            {
                // A repeated epoch reports zero on both frequencies and clears the newest entry's
                // slip flags. The slip flags in mpData are not written on this path, so they keep
                // their previous values.
                mp1 = 0d;
                mp2 = 0d;

                int count = floatMpList.Count;
                floatMpList[count - 1].relativeMp1 = 0d;
                floatMpList[count - 1].mp1Slip = false;
                floatMpList[count - 1].relativeMp2 = 0d;
                floatMpList[count - 1].mp2Slip = false;

                // Every older entry takes the current absolute values, so the whole window holds
                // one level.
                for (int n = 0; n < count - 1; n++)
                {
                    floatMpList[n].absoluteMp1 = absMp1;
                    floatMpList[n].absoluteMp2 = absMp2;
                }
            }
            else
            {
                bool mp1Slip = false, mp2Slip = false;
                // The slip test runs only for a new epoch, and its flags are copied into mpData.
                IdentifyMpSlip(floatMpList, mIodSlip, ref mp1Slip, ref mp2Slip);
                mpData.mp1Slip = mp1Slip;
                mpData.mp2Slip = mp2Slip;

                // Mslip is set only when both frequencies slip and is never cleared here. Once
                // true, it stays true on this mpData until the caller resets it.
                if (mpData.mp1Slip && mpData.mp2Slip)
                {
                    mpData.Mslip = true;
                }

                if (mpData.mp1Slip || mpData.mp2Slip)
                {
                    // The elevation test chooses between the above-mask and below-mask counters.
                    // The station-level counter is bumped even if no svData entry matches prn,
                    // while the per-satellite counters change only on the first entry with that
                    // prn.
                    if (General.TestAboveElevationRealtime(arcEle))
                    {
                        sData.numOfIODOrMpSlipAboveEM++;
                        for (int z = 0; z < sData.svData.Count; z++)
                        {
                            if (sData.svData[z].prn == prn)
                            {
                                sData.svData[z].numOfSlipsAboveEM++;
                                if (mpData.mp1Slip)
                                {
                                    sData.svData[z].numOfMp1SlipsAboveEM++;
                                }
                                if (mpData.mp2Slip)
                                {
                                    sData.svData[z].numOfMp2SlipsAboveEM++;
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        sData.numOfIODOrMpSlipBelowEM++;
                        for (int z = 0; z < sData.svData.Count; z++)
                        {
                            if (sData.svData[z].prn == prn)
                            {
                                sData.svData[z].numOfSlipBelowEM++;
                                if (mpData.mp1Slip)
                                {
                                    sData.svData[z].numOfMp1SlipBelowEM++;
                                }
                                if (mpData.mp2Slip)
                                {
                                    sData.svData[z].numOfMp2SlipBelowEM++;
                                }
                                break;
                            }
                        }
                    }
                }

                if (mpNum >= Param.moveAvePnts)
                {
                    // On an MP1 slip, the reported value becomes zero, the newest entry is
                    // flagged, and the older entries take the current absolute MP1, so the window
                    // restarts from the level after the slip. MP2 is handled independently, so a
                    // slip on one frequency leaves the other frequency's window untouched.
                    if (mpData.mp1Slip)
                    {
                        mp1 = 0d;
                        int count = floatMpList.Count;
                        floatMpList[count - 1].relativeMp1 = 0d;
                        floatMpList[count - 1].mp1Slip = true;
                        for (int n = 0; n < count - 1; n++)
                        {
                            floatMpList[n].absoluteMp1 = absMp1;
                        }
                    }
                    if (mpData.mp2Slip)
                    {
                        mp2 = 0d;
                        int count = floatMpList.Count;
                        floatMpList[count - 1].relativeMp2 = 0d;
                        floatMpList[count - 1].mp2Slip = true;
                        for (int n = 0; n < count - 1; n++)
                        {
                            floatMpList[n].absoluteMp2 = absMp2;
                        }
                    }
                }
                else
                {
                    // While mpNum is still below Param.moveAvePnts, the same per-frequency reset
                    // is applied: zero output, slip flag on the newest entry, and older entries
                    // set to the current absolute value.
                    if (mpData.mp1Slip)
                    {
                        mp1 = 0d;
                        int count = floatMpList.Count;
                        floatMpList[count - 1].relativeMp1 = 0d;
                        floatMpList[count - 1].mp1Slip = true;
                        for (int n = 0; n < count - 1; n++)
                        {
                            floatMpList[n].absoluteMp1 = absMp1;
                        }
                    }
                    if (mpData.mp2Slip)
                    {
                        mp2 = 0d;
                        int count = floatMpList.Count;
                        floatMpList[count - 1].relativeMp2 = 0d;
                        floatMpList[count - 1].mp2Slip = true;
                        for (int n = 0; n < count - 1; n++)
                        {
                            floatMpList[n].absoluteMp2 = absMp2;
                        }
                    }
                }
            }

            // Results are written only on success, together with prn and arcEle, and 1 signals
            // that mpData holds this epoch's values.
            mpData.mp1 = mp1;
            mpData.mp2 = mp2;
            mpData.prn = prn;
            mpData.arcEle = arcEle;
            return 1;
        }
    }
}
