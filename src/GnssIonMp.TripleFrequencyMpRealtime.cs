/*
 * Turns one epoch of triple-frequency code and carrier observations for one satellite into three
 * relative multipath values plus slip statistics. GetAbsoluteMp yields three absolute values,
 * which are appended to a per-PRN sliding window kept in qcpar.floatMpListToRealTime; each
 * relative value is the absolute value minus CalculateFloatMean over that window. IdentifyDataGap
 * then checks the new epoch against the entry stored by the previous call for the same PRN, and if
 * there is no break IdentifyTriMpSlip flags slips, which are counted into sData by elevation. On a
 * break or slip, earlier window entries are overwritten with the current absolute value so the
 * window restarts from this epoch, and results go back through mpData.
 */
#region using引用命名空间
using System.Collections.Generic;
#endregion

namespace BRANOVO
{
    public partial class GnssIonMp
    {
        /// <summary> 
        /// 进行实时电离层，多路径组合值的相关处理 
        /// </summary> 
        /// <param name="mpNum">历元数</param> 
        /// <returns> 
        /// 返回-1：该卫星历元内P1、P2、L1、L2、L5数据不全  /返回1：该卫星成功被计算
        /// </returns> 
        public static int GetTriMpToRealTime(int prn, GPSData.GPStime epochTime, double P1, double P2, double P5, double L1, double L2, double L5, double arcEle, int mpNum, bool mIodSlip, ref SFileData sData, ref MpData mpData, Qcparameter qcpar)
        {
            #region 求3路径值
            double mpMean1 = 0.0, mpMean2 = 0.0, mpMean3 = 0.0;
            double mp1 = 0.0, mp2 = 0.0, mp3 = 0.0;
            double absMp1 = 0.0, absMp2 = 0.0, absMp3 = 0.0;
            // The window entry for this epoch; once appended it is reached through the list, and
            // the relative values are written onto it there.
            FloatMp floatMp = new FloatMp();
            int getMpOk1 = 0, getMpOk2 = 0, getMpOk3 = 0;
            bool arcBroken;
            int lastMpindex, jj;
            #endregion

            #region --- 将该PRN移动平均粘贴到电离层、多路径列表中 --- 
            // Set before the combinations are checked, so mpData.epochTime is updated even when
            // the method later returns -1; the gap check below reads it as the current epoch.
            mpData.epochTime = new GPSData.GPStime(epochTime.Week, epochTime.Second);
            #endregion

            #region --- 求取电离层、多路径组和值 ---  
            // Each call reports 1 on success; the first two combinations pair P1 and P2 with L1
            // and L2, while the third pairs P5 with L1 and L5.
            getMpOk1 = GetAbsoluteMp(prn, P1, L1, L2, 1, ref absMp1);
            getMpOk2 = GetAbsoluteMp(prn, P2, L1, L2, 2, ref absMp2);
            getMpOk3 = GetAbsoluteMp(prn, P5, L1, L5, 3, ref absMp3);

            // If any of the three combinations fails, the method returns before anything is
            // appended or removed.
            if (getMpOk1 != 1)
                return -1;
            if (getMpOk2 != 1)
                return -1;
            if (getMpOk3 != 1)
                return -1;

            // A PRN seen for the first time gets an empty list and nothing is removed; otherwise a
            // full window drops its oldest entry before the new one is added.
            if (qcpar.floatMpListToRealTime[prn] == null)
            {
                qcpar.floatMpListToRealTime[prn] = new List<FloatMp>();
            }
            else if (qcpar.floatMpListToRealTime[prn].Count >= Param.moveAvePnts)
            {
                qcpar.floatMpListToRealTime[prn].RemoveAt(0);  // 移除最早的历元，保持移动平均窗口长度
            }
            #endregion

            #region --- 求取相对多路径值 ---
            floatMp.absoluteMp1 = absMp1;
            floatMp.absoluteMp2 = absMp2;
            floatMp.absoluteMp3 = absMp3;
            floatMp.epochTime = new GPSData.GPStime(epochTime.Week, epochTime.Second);
            // With Param.moveAvePnts of 30, a full window goes from 30 to 29 on the removal above
            // and back to 30 here.
            qcpar.floatMpListToRealTime[prn].Add(floatMp);

            // The list passed in already holds the current entry; the second argument is 1, 2 or 3
            // to match the combination being averaged.
            mpMean1 = CalculateFloatMean(qcpar.floatMpListToRealTime[prn], 1);
            mpMean2 = CalculateFloatMean(qcpar.floatMpListToRealTime[prn], 2);
            mpMean3 = CalculateFloatMean(qcpar.floatMpListToRealTime[prn], 3);

            // Example: an absolute value of 5.2 with a window mean of 5.0 gives a relative value
            // of 0.2.
            mp1 = absMp1 - mpMean1;
            mp2 = absMp2 - mpMean2;
            mp3 = absMp3 - mpMean3;

            // Count minus one is the index of the entry just appended.
            lastMpindex = qcpar.floatMpListToRealTime[prn].Count; // 得到该PRN中最新的历元个数
            qcpar.floatMpListToRealTime[prn][lastMpindex - 1].relativeMp1 = mp1;
            qcpar.floatMpListToRealTime[prn][lastMpindex - 1].relativeMp2 = mp2;
            qcpar.floatMpListToRealTime[prn][lastMpindex - 1].relativeMp3 = mp3;
            #endregion

            #region --- 该历元与上一历元不连续时设为新弧段并重置绝对多路径值，否则进行周跳探测 ---
            arcBroken = false;
            // With only one entry there is no earlier epoch to compare, so a new window is never
            // treated as broken.
            if (qcpar.floatMpListToRealTime[prn].Count > 1)
            {
                // The second-to-last entry is the one appended by the previous successful call for
                // this PRN.
                arcBroken = IdentifyDataGap(mpData.epochTime, qcpar.floatMpListToRealTime[prn][qcpar.floatMpListToRealTime[prn].Count - 2].epochTime);
            }

            // On a break the epoch starts a new arc: outputs and relative values become zero, slip
            // flags on the entry are cleared, and slip detection and slip counting are skipped, so
            // mpData's slip flags are left as they were.
            if (arcBroken)
            {
                mp1 = 0.0;
                mp2 = 0.0;
                mp3 = 0.0;
                lastMpindex = qcpar.floatMpListToRealTime[prn].Count; // 得到该PRN中最新的历元个数
                qcpar.floatMpListToRealTime[prn][lastMpindex - 1].relativeMp1 = 0.0;
                qcpar.floatMpListToRealTime[prn][lastMpindex - 1].mp1Slip = false;
                qcpar.floatMpListToRealTime[prn][lastMpindex - 1].relativeMp2 = 0.0;
                qcpar.floatMpListToRealTime[prn][lastMpindex - 1].mp2Slip = false;
                qcpar.floatMpListToRealTime[prn][lastMpindex - 1].relativeMp3 = 0.0;
                qcpar.floatMpListToRealTime[prn][lastMpindex - 1].mp3Slip = false;
                // Every earlier entry takes the current absolute values so later means start from
                // this level; a window of 4.0, 4.5 followed by 7.0 after a gap becomes 7.0, 7.0,
                // 7.0. The newest entry is skipped because it already holds them.
                for (jj = 0; jj < lastMpindex - 1; jj++)
                {
                    qcpar.floatMpListToRealTime[prn][jj].absoluteMp1 = absMp1;
                    qcpar.floatMpListToRealTime[prn][jj].absoluteMp2 = absMp2;
                    qcpar.floatMpListToRealTime[prn][jj].absoluteMp3 = absMp3;
                }
            }
            else
            {
                bool mp1Slip = false;
                bool mp2Slip = false;
                bool mp3Slip = false;
                // The detector sees the whole window including the new entry and reports one flag
                // per combination through the ref arguments.
                IdentifyTriMpSlip(qcpar.floatMpListToRealTime[prn], mIodSlip, ref mp1Slip, ref mp2Slip, ref mp3Slip);
                mpData.mp1Slip = mp1Slip;
                mpData.mp2Slip = mp2Slip;
                mpData.mp3Slip = mp3Slip;

                // Mslip is set only when all three combinations slip, and is not cleared here when
                // fewer do.
                if (mpData.mp1Slip && mpData.mp2Slip && mpData.mp3Slip)
                {
                    mpData.Mslip = true;   // 发生周跳
                }

                #region ---统计周跳个数---
                // An epoch adds one to the station total however many combinations slip, while the
                // per-combination counters rise once for each flag.
                if (mpData.mp1Slip || mpData.mp2Slip || mpData.mp3Slip)
                {
                    // The elevation test decides whether the event lands in the above or below
                    // counters.
                    if (General.TestAboveElevationRealtime(arcEle))
                    {
                        sData.numOfIODOrMpSlipAboveEM++;
                        // Only the first svData entry with this PRN is updated; if none matches,
                        // only the station total changes.
                        for (int j = 0; j < sData.svData.Count; j++)
                        {
                            if (sData.svData[j].prn == prn)
                            {
                                sData.svData[j].numOfSlipsAboveEM++;
                                if (mpData.mp1Slip)
                                    sData.svData[j].numOfMp1SlipsAboveEM++;
                                if (mpData.mp2Slip)
                                    sData.svData[j].numOfMp2SlipsAboveEM++;
                                if (mpData.mp3Slip)
                                    sData.svData[j].numOfMp3SlipsAboveEM++;
                                break;
                            }
                        }
                    }
                    else
                    {
                        sData.numOfIODOrMpSlipBelowEM++;
                        for (int j = 0; j < sData.svData.Count; j++)
                        {
                            if (sData.svData[j].prn == prn)
                            {
                                sData.svData[j].numOfSlipBelowEM++;
                                if (mpData.mp1Slip)
                                    sData.svData[j].numOfMp1SlipBelowEM++;
                                if (mpData.mp2Slip)
                                    sData.svData[j].numOfMp2SlipBelowEM++;
                                if (mpData.mp3Slip)
                                    sData.svData[j].numOfMp3SlipBelowEM++;
                                break;
                            }
                        }
                    }
                }
                #endregion

                #region ---发生周跳时重新求取绝对多路径值---
                // The else branch below applies the same per-combination reset as this one.
                if (mpNum >= Param.moveAvePnts)
                {
                    // As on a break but per combination: the output and relative value become
                    // zero, the slip is recorded on the newest entry, and earlier entries take the
                    // current absolute value; combinations without a slip keep their window.
                    if (mpData.mp1Slip)
                    {
                        mp1 = 0.0;
                        lastMpindex = qcpar.floatMpListToRealTime[prn].Count; // 得到该PRN中最新的历元个数
                        qcpar.floatMpListToRealTime[prn][lastMpindex - 1].relativeMp1 = 0.0;
                        qcpar.floatMpListToRealTime[prn][lastMpindex - 1].mp1Slip = true;
                        for (jj = 0; jj < lastMpindex - 1; jj++)
                        {
                            qcpar.floatMpListToRealTime[prn][jj].absoluteMp1 = absMp1;
                        }
                    }
                    if (mpData.mp2Slip)
                    {
                        mp2 = 0.0;
                        lastMpindex = qcpar.floatMpListToRealTime[prn].Count; // 得到该PRN中最新的历元个数
                        qcpar.floatMpListToRealTime[prn][lastMpindex - 1].relativeMp2 = 0.0;
                        qcpar.floatMpListToRealTime[prn][lastMpindex - 1].mp2Slip = true;
                        for (jj = 0; jj < lastMpindex - 1; jj++)
                        {
                            qcpar.floatMpListToRealTime[prn][jj].absoluteMp2 = absMp2;
                        }
                    }
                    if (mpData.mp3Slip)
                    {
                        mp3 = 0.0;
                        lastMpindex = qcpar.floatMpListToRealTime[prn].Count; // 得到该PRN中最新的历元个数
                        qcpar.floatMpListToRealTime[prn][lastMpindex - 1].relativeMp3 = 0.0;
                        qcpar.floatMpListToRealTime[prn][lastMpindex - 1].mp3Slip = true;
                        for (jj = 0; jj < lastMpindex - 1; jj++)
                        {
                            qcpar.floatMpListToRealTime[prn][jj].absoluteMp3 = absMp3;
                        }
                    }
                }
                #endregion

                #region ---连续弧长未达到要求---
                else
                {
                    // Same reset as in the branch above, applied to each combination that slipped.
                    if (mpData.mp1Slip)
                    {
                        mp1 = 0.0;
                        lastMpindex = qcpar.floatMpListToRealTime[prn].Count; // 得到该PRN中最新的历元个数
                        qcpar.floatMpListToRealTime[prn][lastMpindex - 1].relativeMp1 = 0.0;
                        qcpar.floatMpListToRealTime[prn][lastMpindex - 1].mp1Slip = true;
                        for (jj = 0; jj < lastMpindex - 1; jj++)
                        {
                            qcpar.floatMpListToRealTime[prn][jj].absoluteMp1 = absMp1;
                        }
                    }
                    if (mpData.mp2Slip)
                    {
                        mp2 = 0.0;
                        lastMpindex = qcpar.floatMpListToRealTime[prn].Count; // 得到该PRN中最新的历元个数
                        qcpar.floatMpListToRealTime[prn][lastMpindex - 1].relativeMp2 = 0.0;
                        qcpar.floatMpListToRealTime[prn][lastMpindex - 1].mp2Slip = true;
                        for (jj = 0; jj < lastMpindex - 1; jj++)
                        {
                            qcpar.floatMpListToRealTime[prn][jj].absoluteMp2 = absMp2;
                        }
                    }
                    if (mpData.mp3Slip)
                    {
                        mp3 = 0.0;
                        lastMpindex = qcpar.floatMpListToRealTime[prn].Count; // 得到该PRN中最新的历元个数
                        qcpar.floatMpListToRealTime[prn][lastMpindex - 1].relativeMp3 = 0.0;
                        qcpar.floatMpListToRealTime[prn][lastMpindex - 1].mp3Slip = true;
                        for (jj = 0; jj < lastMpindex - 1; jj++)
                        {
                            qcpar.floatMpListToRealTime[prn][jj].absoluteMp3 = absMp3;
                        }
                    }
                }
                #endregion
            }
            #endregion

            // These are the window-based relative values unless a break or slip zeroed them above.
            mpData.mp1 = mp1;
            mpData.mp2 = mp2;
            mpData.mp3 = mp3;
            mpData.prn = prn;
            mpData.arcEle = arcEle;

            // 1 means the epoch was added to the window, whether or not a break or slip was found.
            return 1;
        }
    }
}
