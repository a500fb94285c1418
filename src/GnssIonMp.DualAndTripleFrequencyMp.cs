/*
 * Computes per-epoch MP (ionospheric residual) combinations for one satellite from code and
 * carrier observations, and flags cycle slips for two frequencies (GetMp) or three (GetTriMp).
 * Each call gets absolute residuals from GetAbsoluteMp and appends them to the static moving
 * window floatMpList. It then subtracts the window mean from CalculateFloatMean. After that,
 * either IdentifyDataGap resets the arc, or IdentifyMpSlip/IdentifyTriMpSlip decides slips, which
 * are counted into sData on either side of the elevation limit. Both methods read and rewrite
 * floatMpList, so results depend on the sequence of calls that feed it.
 */
using System;
using System.Linq;
using GPSData;
using static BRANOVO.Param;

namespace BRANOVO
{
    /// <summary>
    /// 电离层残差法探测周跳
    /// </summary>
    public partial class GnssIonMp
    {
        /// <summary>
        /// 电离层残差法探测周跳
        /// </summary>
        /// <param name="prn">卫星号</param>
        /// <param name="epochTime">历元时刻</param>
        /// <param name="P1">P1观测值</param>
        /// <param name="P2">P2观测值</param>
        /// <param name="L1">L1观测值</param>
        /// <param name="L2">L2观测值</param>
        /// <param name="arcEle">卫星高度角</param>
        /// <param name="mpNum">选星数</param>
        /// <param name="mIodSlip">MIOD方法是否检测出周跳标志</param>
        /// <param name="sData">周跳统计</param>
        /// <param name="mpData">粗差结果</param>
        public static int GetMp(int prn, GPStime epochTime, double P1, double P2, double L1, double L2,
            double arcEle, int mpNum, bool mIodSlip, ref SFileData sData, ref MpData mpData)
        {
            // The absolute residuals come back through ref from GetAbsoluteMp, and the relative
            // values are what is finally reported in mpData.mp1 and mpData.mp2.
            double mp1_mean = 0; // MP1移动均值
            double mp1_abs = 0;  // 电离层残差1
            double mp2_mean = 0; // MP2移动均值
            double mp2_abs = 0;  // 电离层残差2
            double mp1_rel;
            double mp2_rel;
            int flag1;
            int flag2;
            FloatMp floatMp;
            bool tempDatumRest = false;                 // 是否重置弧段的标志
            int count;
            int index;
            int i;
            bool mp1Slip, mp2Slip;

            floatMp = new FloatMp();

            // The epoch time is written into mpData before the residual checks, so it is updated
            // even when the method returns -1.
            mpData.epochTime = new GPStime(epochTime.Week, epochTime.Second);

            /* 求电离层残差 */
            flag1 = GetAbsoluteMp(prn, P1, L1, L2, 1, ref mp1_abs);
            flag2 = GetAbsoluteMp(prn, P2, L1, L2, 2, ref mp2_abs);

            // Both residuals are computed before either result is checked. On failure the method
            // returns before anything is added or removed, so the window keeps its old entries.
            if (flag1 != 1)
            {
                return -1;
            }

            if (flag2 != 1)
            {
                return -1;
            }

            /* 超出移动窗口时剔除最早的记录 */
            if (floatMpList.Count >= Param.moveAvePnts)
            {
                floatMpList.RemoveAt(0);
            }

            floatMp.absoluteMp1 = mp1_abs;
            floatMp.absoluteMp2 = mp2_abs;
            floatMp.epochTime = new GPStime(epochTime.Week, epochTime.Second);
            floatMpList.Add(floatMp);

            /* 计算目前保留的电离层残差的移动均值 */
            mp1_mean = CalculateFloatMean(floatMpList, 1);
            mp2_mean = CalculateFloatMean(floatMpList, 2);

            /* 每个历元的电离层残差 减去 移动均值 */
            mp1_rel = mp1_abs - mp1_mean;
            mp2_rel = mp2_abs - mp2_mean;

            /* 每个历元真正的残差 */
            floatMpList[floatMpList.Count - 1].relativeMp1 = mp1_rel;
            floatMpList[floatMpList.Count - 1].relativeMp2 = mp2_rel;

            if (floatMpList.Count > 1)
            {
                // IdentifyDataGap compares this epoch with the previous window entry; a true result
                // resets the arc instead of testing for slips. With a single entry there is
                // nothing to compare, so no reset can happen.
                tempDatumRest = IdentifyDataGap(mpData.epochTime, floatMpList[floatMpList.Count - 2].epochTime);
            }

            // On a gap, the current epoch becomes the new datum. Its relative values and slip
            // marks are cleared, and every earlier entry's absolute residuals are overwritten with
            // the current ones, so later means start from this value and no slip is counted across
            // the gap.
            if (tempDatumRest)
            {
                /* 重置弧段，以当前历元的残差作为基准 */
                mp1_rel = 0;
                mp2_rel = 0;

                count = floatMpList.Count;
                floatMpList[count - 1].relativeMp1 = 0;
                floatMpList[count - 1].mp1Slip = false;
                floatMpList[count - 1].relativeMp2 = 0;
                floatMpList[count - 1].mp2Slip = false;

                for (i = 0; i < count - 1; i++)
                {
                    floatMpList[i].absoluteMp1 = mp1_abs;
                    floatMpList[i].absoluteMp2 = mp2_abs;
                }
            }
            else
            {
                mp1Slip = false;
                mp2Slip = false;

                // IdentifyMpSlip examines the window, whose last entry is this epoch, together
                // with the MIOD result. It reports through the two ref flags, which start false.
                IdentifyMpSlip(floatMpList, mIodSlip, ref mp1Slip, ref mp2Slip);

                mpData.mp1Slip = mp1Slip;
                mpData.mp2Slip = mp2Slip;

                // Mslip is only set to true here, when both frequencies slip; otherwise it keeps
                // the value mpData already had.
                if (mpData.mp1Slip && mpData.mp2Slip)
                {
                    mpData.Mslip = true;
                }

                /* 对每颗卫星进行统计分析 */
                if (mpData.mp1Slip || mpData.mp2Slip)
                {
                    // General.TestAboveElevation splits the count at the elevation limit. Each slipped epoch adds
                    // one to the overall total, plus one per slipped frequency for the matching
                    // satellite.
                    if (General.TestAboveElevation(arcEle))
                    {
                        sData.numOfIODOrMpSlipAboveEM++; /* 统计此弧段内总超门限的周跳数 */

                        // This is a linear search by prn. The first matching entry is updated and
                        // the loop stops; if no entry matches, only the overall counter changes.
                        for (index = 0; index < sData.svData.Count(); index++)
                        {
                            if (sData.svData[index].prn == prn)
                            {
                                sData.svData[index].numOfSlipsAboveEM++;

                                if (mpData.mp1Slip)
                                {
                                    sData.svData[index].numOfMp1SlipsAboveEM++;
                                }

                                if (mpData.mp2Slip)
                                {
                                    sData.svData[index].numOfMp2SlipsAboveEM++;
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        sData.numOfIODOrMpSlipBelowEM++;

                        for (index = 0; index < sData.svData.Count(); index++)
                        {
                            if (sData.svData[index].prn == prn)
                            {
                                sData.svData[index].numOfSlipBelowEM++;

                                if (mpData.mp1Slip)
                                {
                                    sData.svData[index].numOfMp1SlipBelowEM++;
                                }

                                if (mpData.mp2Slip)
                                {
                                    sData.svData[index].numOfMp2SlipBelowEM++;
                                }
                                break;
                            }
                        }
                    }
                }

                /* 发生周跳后，以当前历元的残差作为新的基准 */
                if (mpData.mp1Slip)
                {
                    mp1_rel = 0;

                    count = floatMpList.Count;
                    floatMpList[count - 1].relativeMp1 = 0;
                    floatMpList[count - 1].mp1Slip = true;

                    for (i = 0; i < count - 1; i++)
                    {
                        floatMpList[i].absoluteMp1 = mp1_abs;
                    }
                }

                if (mpData.mp2Slip)
                {
                    mp2_rel = 0;

                    count = floatMpList.Count;
                    floatMpList[count - 1].relativeMp2 = 0;
                    floatMpList[count - 1].mp2Slip = true;

                    for (i = 0; i < count - 1; i++)
                    {
                        floatMpList[i].absoluteMp2 = mp2_abs;
                    }
                }
            }

            // In the gap and slip cases, the relative values were zeroed above, so the reported MP
            // is 0 for each reset frequency.
            mpData.mp1 = mp1_rel;
            mpData.mp2 = mp2_rel;

            mpData.prn = prn; /* 数据报告中使用 */

            mpData.arcEle = arcEle;

            return 1;
        }

        /// <summary>
        /// 三频MP计算（事后处理），移动窗口为floatMpList，其余同GetTriMpToRealTime
        /// </summary>
        /// <returns>-1：该卫星历元内三个MP组合不全；1：成功</returns>
        public static int GetTriMp(int prn, GPStime epochTime, double P1, double P2, double P5, double L1, double L2, double L5,
            double arcEle, int mpNum, bool mIodSlip, ref SFileData sData, ref MpData mpData)
        {
            double absMp1 = 0, absMp2 = 0, absMp3 = 0;
            bool mp1Slip = false, mp2Slip = false, mp3Slip = false;
            int count, i;

            /* 超出移动窗口时剔除最早的记录 */
            if (floatMpList.Count >= Param.moveAvePnts)
            {
                floatMpList.RemoveAt(0);
            }
            mpData.epochTime = new GPStime(epochTime.Week, epochTime.Second);

            // The || short-circuits, so once one combination fails the later ones are not
            // computed. The third combination pairs P5 with L1 and L5 under index 3.
            if (GetAbsoluteMp(prn, P1, L1, L2, 1, ref absMp1) != 1 || GetAbsoluteMp(prn, P2, L1, L2, 2, ref absMp2) != 1
                || GetAbsoluteMp(prn, P5, L1, L5, 3, ref absMp3) != 1)
            {
                return -1;
            }

            FloatMp floatMp = new FloatMp();
            floatMp.absoluteMp1 = absMp1;
            floatMp.absoluteMp2 = absMp2;
            floatMp.absoluteMp3 = absMp3;
            floatMp.epochTime = new GPStime(epochTime.Week, epochTime.Second);
            floatMpList.Add(floatMp);
            count = floatMpList.Count;

            /* 当前历元残差减去移动均值 */
            double mp1 = floatMp.relativeMp1 = absMp1 - CalculateFloatMean(floatMpList, 1);
            double mp2 = floatMp.relativeMp2 = absMp2 - CalculateFloatMean(floatMpList, 2);
            double mp3 = floatMp.relativeMp3 = absMp3 - CalculateFloatMean(floatMpList, 3);

            // The gap test runs only when there are at least two entries, comparing this epoch
            // with the previous one. This reset assigns no slip flags, either on the new entry or
            // in mpData.
            if (count > 1 && IdentifyDataGap(mpData.epochTime, floatMpList[count - 2].epochTime))
            {
                /* 重置弧段，以当前历元的残差作为基准 */
                mp1 = mp2 = mp3 = 0;
                floatMp.relativeMp1 = floatMp.relativeMp2 = floatMp.relativeMp3 = 0;
                for (i = 0; i < count - 1; i++)
                {
                    floatMpList[i].absoluteMp1 = absMp1;
                    floatMpList[i].absoluteMp2 = absMp2;
                    floatMpList[i].absoluteMp3 = absMp3;
                }
            }
            else
            {
                // The three flags start false from their declarations, so mpData receives false
                // for every frequency without a detected slip.
                IdentifyTriMpSlip(floatMpList, mIodSlip, ref mp1Slip, ref mp2Slip, ref mp3Slip);
                mpData.mp1Slip = mp1Slip;
                mpData.mp2Slip = mp2Slip;
                mpData.mp3Slip = mp3Slip;
                // As in GetMp, Mslip is set only when every frequency slips, and it is never
                // cleared here.
                if (mp1Slip && mp2Slip && mp3Slip)
                {
                    mpData.Mslip = true;
                }

                /* 对每颗卫星进行统计分析 */
                if (mp1Slip || mp2Slip || mp3Slip)
                {
                    // The elevation test is done once and reused for both the overall and the
                    // per-satellite counters. A matching satellite adds 1 to its total, plus 1 for
                    // each slipped frequency; for example, slips on frequencies 1 and 3 add 1 to
                    // the Mp1 counter and 1 to the Mp3 counter.
                    bool above = General.TestAboveElevation(arcEle);
                    if (above)
                    {
                        sData.numOfIODOrMpSlipAboveEM++;
                    }
                    else
                    {
                        sData.numOfIODOrMpSlipBelowEM++;
                    }
                    foreach (SvData sv in sData.svData)
                    {
                        if (sv.prn == prn)
                        {
                            if (above)
                            {
                                sv.numOfSlipsAboveEM++;
                                sv.numOfMp1SlipsAboveEM += mp1Slip ? 1 : 0;
                                sv.numOfMp2SlipsAboveEM += mp2Slip ? 1 : 0;
                                sv.numOfMp3SlipsAboveEM += mp3Slip ? 1 : 0;
                            }
                            else
                            {
                                sv.numOfSlipBelowEM++;
                                sv.numOfMp1SlipBelowEM += mp1Slip ? 1 : 0;
                                sv.numOfMp2SlipBelowEM += mp2Slip ? 1 : 0;
                                sv.numOfMp3SlipBelowEM += mp3Slip ? 1 : 0;
                            }
                            break;
                        }
                    }
                }

                /* 发生周跳后，该频率以当前历元的残差作为新的基准 */
                for (i = 0; i < count - 1; i++)
                {
                    floatMpList[i].absoluteMp1 = mp1Slip ? absMp1 : floatMpList[i].absoluteMp1;
                    floatMpList[i].absoluteMp2 = mp2Slip ? absMp2 : floatMpList[i].absoluteMp2;
                    floatMpList[i].absoluteMp3 = mp3Slip ? absMp3 : floatMpList[i].absoluteMp3;
                }
                // Zeroing comes after the rebase loop and touches only the new entry, which
                // already holds the current absolute values, so it needs no rebase.
                if (mp1Slip)
                {
                    mp1 = floatMp.relativeMp1 = 0;
                    floatMp.mp1Slip = true;
                }
                if (mp2Slip)
                {
                    mp2 = floatMp.relativeMp2 = 0;
                    floatMp.mp2Slip = true;
                }
                if (mp3Slip)
                {
                    mp3 = floatMp.relativeMp3 = 0;
                    floatMp.mp3Slip = true;
                }
            }

            // mpData.mp3 is set alongside mp1 and mp2, so three-frequency callers read all three
            // relative residuals from this object.
            mpData.mp1 = mp1;
            mpData.mp2 = mp2;
            mpData.mp3 = mp3;
            mpData.prn = prn;
            mpData.arcEle = arcEle;
            return 1;
        }

    } // class GnssIonMp

} // namespace BRANOVO
