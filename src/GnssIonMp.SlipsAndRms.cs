/*
 * Computes per-epoch ionosphere values and their rate (IOD), flags jumps in multipath (MP) series,
 * and reduces MP series to per-satellite and per-file RMS figures. GetIonIodRealtime turns
 * dual-frequency phase into an absolute ionosphere value and expresses it relative to a reference
 * that the caller carries between epochs through a ref argument. When GetIod reports a slip, it
 * holds the previous relative value and shifts the reference. The Identify*MpSlip methods test the
 * newest relative MP sample against the mean of its list. The GetMpRms family computes RMS over
 * epochs above the elevation mask, writes it into the matching sData.svData entry, and stores
 * weighted file-wide means in sData.
 */
using GPSData;
using System;

using System.Collections.Generic;
namespace BRANOVO
{
    public partial class GnssIonMp//GNSS电离层和MP相关函数
    {
        /// <summary>
        /// Appended to the text forms of relative ionosphere and IOD when an epoch is treated as a
        /// slip, so the output shows the held value instead of the computed one.
        /// </summary>
        private const string iodSlipMark = "[slip]";

        /// <summary>
        /// Returns -1 only when GetAbsoluteIon does not return 1; by then only ionData.epochTime
        /// has been written. The caller must pass back the same referenceIon variable, plus the
        /// previous epoch's time, relative value and IOD, on each call so that the arc stays
        /// continuous. An initial epoch or a time gap restarts the arc from zero. Every other epoch
        /// gets relative = absolute - reference, with the IOD taken from GetIod.
        /// </summary>
        public static int GetIonIodRealtime(double L1, double L2, GPStime epochTime, double arcEle, int initialMark, ref double referenceIon, GPStime preEpochTime, double preRelativeIon, double preIod, int prn, ref SFileData sData, ref IonData ionData)
        {
            ionData.epochTime = new GPStime(epochTime.Week, epochTime.Second);
            double absoluteIon = 0.0;
            int ionResult = GetAbsoluteIon(prn, L2, L1, ref absoluteIon);
            if (ionResult != 1)
                return -1;
            ionData.absoluteIon = absoluteIon;
            ionData.prn = prn;
            // IdentifyDataGap uses the absolute time difference, so the order of the two times
            // does not matter. A gap is treated exactly like a first epoch.
            if (initialMark == 1 || IdentifyDataGap(ionData.epochTime, preEpochTime) == true)//初始
            {
                // The reference is reset to the current absolute value, so the relative value on
                // the next line is 0. The arc therefore restarts at zero after every start or gap,
                // and errKey marks that no rate exists yet.
                referenceIon = absoluteIon;//参考电离层
                ionData.relativeIon = absoluteIon - referenceIon;//相对电离层
                ionData.iod = 0.0;
                ionData.reIonStr = General.errKey;
                ionData.iodStr = General.errKey;
                ionData.iodSlip = false;
                return 1;
            }

            double relativeIon = absoluteIon - referenceIon;//相对电离层
            string reIonStr = General.DoubleToStr(relativeIon);
            double iod;
            bool iodSlip;
            //获取IOD
            GetIod(relativeIon, ionData.epochTime, preRelativeIon, preEpochTime, out iod, out iodSlip);
            // The text form of the IOD is the rate multiplied by 60; ionData.iod itself keeps the
            // unscaled value.
            string iodStr = General.DoubleToStr(iod * 60);
            if (iodSlip == true)
            {
                // On a slip the previous relative value and IOD are held. The reference is then
                // shifted so that absoluteIon - referenceIon equals the held value, and the next
                // epoch continues from it without a jump. Example: the previous relative value is
                // 2.0 and the current absolute value is 50.0, so the reference becomes 48.0. A
                // next absolute value of 50.1 then gives a relative value of 2.1.
                relativeIon = preRelativeIon;
                iod = preIod;
                referenceIon = absoluteIon - relativeIon;
                reIonStr = General.DoubleToStr(relativeIon) + iodSlipMark;
                iodStr = General.DoubleToStr(iod * 60) + iodSlipMark;
                // Slips above the elevation mask are counted both file-wide and on every svData
                // entry with this PRN. Slips below the mask are counted only file-wide.
                if (General.TestAboveElevation(arcEle) == true)
                {
                    sData.numOfIodSlipAboveEM++;
                    foreach (SvData sv in sData.svData.FindAll(sv => sv.prn == prn))
                    {
                        sv.numOfIodSlipAboveEM++;
                    }
                }
                else
                {
                    sData.numOfIodSlipBelowEM++;
                }
            }
            ionData.relativeIon = relativeIon;
            ionData.reIonStr = reIonStr;
            ionData.iod = iod;
            ionData.iodStr = iodStr;
            ionData.iodSlip = iodSlip;
            return 1;
        }

        /// <summary>
        /// True only when the separation is strictly greater than Param.dataGap seconds; a
        /// difference exactly equal to it is not a gap.
        /// </summary>
        public static Boolean IdentifyDataGap(GPStime time1, GPStime time0)
        {
            Boolean dataGap = false;
            double dt = Math.Abs(GPStime.diffSec(time1, time0));//dwt
            if (dt > Param.dataGap)
            {
                dataGap = true;
            }
            return dataGap;
        }

        /// <summary>
        /// Single-frequency version of the MP jump test. An empty list returns -1 with mp1Slip
        /// false. The mean includes the newest sample, so a one-element list always yields a
        /// deviation of 0. mCycleSlip forces a slip whatever the deviation.
        /// </summary>
        public static int IdentifySingleFreqMpSlip(List<FloatMp> floatMpList, Boolean mCycleSlip, ref Boolean mp1Slip)
        {
            int num = floatMpList.Count;
            mp1Slip = false;
            if (num == 0)
                return -1;
            double mean1 = 0.0;//与前面各个值的平均值
            for (int i = 0; i < num; i++)
            {
                mean1 += floatMpList[i].relativeMp1;
            }
            mean1 /= num;
            // The newest sample is the last element. Because the mean includes it, the tested
            // deviation is (n-1)/n of its distance from the mean of the earlier samples. Example:
            // the values 0, 0, 0, 20 give a mean of 5 and a deviation of 15, which exceeds the
            // fixed limit of 9.0.
            double s1 = floatMpList[num - 1].relativeMp1 - mean1;
            if (Math .Abs(s1) > 9.0)
            {
                mp1Slip = true;
            }
            if (mCycleSlip == true)
            {
                mp1Slip = true;
            }
            return 1;
        }

        /// <summary>
        /// Same test as the single-frequency version, applied to MP1 and MP2 separately. Each flag
        /// is set on its own, but an IOD slip forces both.
        /// </summary>
        public static int IdentifyMpSlip(List<FloatMp> floatMpList, Boolean mIodSlip, ref Boolean mp1Slip, ref Boolean mp2Slip)
        {
            int num = floatMpList.Count;
            mp1Slip = false;
            mp2Slip = false;
            if (num == 0)
                return -1;
            double mean1 = 0.0, mean2 = 0.0;//与前面各个值的平均值
            for (int i = 0; i < num; i++)
            {
                mean1 += floatMpList[i].relativeMp1;
                mean2 += floatMpList[i].relativeMp2;
            }
            mean1 /= num;
            mean2 /= num;
            double s1 = floatMpList[num - 1].relativeMp1 - mean1;
            double s2 = floatMpList[num - 1].relativeMp2 - mean2;
            if (Math.Abs(s1) > 9.0)
            {
                mp1Slip = true;
            }
            if (Math.Abs(s2) > 9.0)
            {
                mp2Slip = true;
            }
            if (mIodSlip == true)
            {
                mp1Slip = true;
                mp2Slip = true;
            }
            return 1;
        }

        /// <summary>
        /// Three-frequency version. MP3 uses a tighter limit of 4.5 against 9.0 for MP1 and MP2,
        /// and an IOD slip forces all three flags.
        /// </summary>
        public static int IdentifyTriMpSlip(List<FloatMp> floatMpList, Boolean mIodSlip, ref Boolean mp1Slip, ref Boolean mp2Slip, ref Boolean mp3Slip)
        {
            int num = floatMpList.Count;
            mp1Slip = false;
            mp2Slip = false;
            mp3Slip = false;
            if (num == 0)
                return -1;
            double mean1 = 0.0, mean2 = 0.0, mean3 = 0.0;//与前面各个值的平均值
            for (int i = 0; i < num; i++)
            {
                mean1 += floatMpList[i].relativeMp1;
                mean2 += floatMpList[i].relativeMp2;
                mean3 += floatMpList[i].relativeMp3;
            }
            mean1 /= num;
            mean2 /= num;
            mean3 /= num;
            double s1 = floatMpList[num - 1].relativeMp1 - mean1;
            double s2 = floatMpList[num - 1].relativeMp2 - mean2;
            double s3 = floatMpList[num - 1].relativeMp3 - mean3;
            if (Math.Abs(s1) > 9.0)
            {
                mp1Slip = true;
            }
            if (Math.Abs(s2) > 9.0)
            {
                mp2Slip = true;
            }
            if (Math.Abs(s3) > 4.5)
            {
                mp3Slip = true;
            }
            if (mIodSlip == true)
            {
                mp1Slip = true;
                mp2Slip = true;
                mp3Slip = true;
            }
            return 1;
        }

        /// <summary>
        /// Flags a slip when the sample is more than Param.slipSigma combined standard deviations
        /// from the running mean. The running RMS and the expected RMS are combined in quadrature.
        /// mark 1 or 2 selects the expected MP1 or MP2 RMS; any other mark uses 0, so only runRms
        /// counts. Example: runRms 0.3 and expected 0.4 give sqrt(0.09 + 0.16) = 0.5, and with
        /// slipSigma 4 the limit is 2.0. mpSlip is overwritten on every call, and the method
        /// returns 1.
        /// </summary>
        public static int IdentifyMpSlipTrial(double currMp, double runRms, double runMean, 
            ref Boolean mpSlip,int mark)
        {
            double s, expectedMpRms;
            if (mark == 1)
            { expectedMpRms = Param.expectedMp1Rms; }
            else if (mark == 2)
            { expectedMpRms = Param.expectedMp2Rms; }
            else 
            { expectedMpRms = 0; }
            s = Math.Abs(currMp - runMean);
            if (s > Param.slipSigma * Math.Sqrt(Math.Pow(runRms, 2) + Math.Pow(expectedMpRms, 2)))
            { mpSlip = true; }
            else
            { mpSlip = false; }
            return 1;
        }

        /// <summary>
        /// Each inner list is one arc and must be non-empty, because its first element supplies the
        /// PRN. Mean and RMS use only epochs above the elevation mask and divide by their count,
        /// not by count - 1. An arc with no such epochs leaves svData untouched and adds nothing to
        /// the file sums. Returns -1, leaving the file-level fields unchanged, when there are no
        /// arcs or the total weight is zero.
        /// </summary>
        public static int GetMpRms(List<List<MpData>> MpSVs, ref SFileData sData)
        {
            int num = MpSVs.Count;
            if (num == 0)
                return -1;
            int totalNum = 0;//当前文件总历元数
            double sum1 = 0.0;
            double sum2 = 0.0;
            for (int j = 0; j < num; j++)
            {
                List<MpData> currMpSVs = MpSVs[j];
                int currPrn = currMpSVs[0].prn;
                double currRms1 = 0, currRms2 = 0;
                int arcLength = currMpSVs.Count;
                int num2 = 0;//高度大于level的历元数量，弧段的历元数量
                double mean1 = 0.0;
                double mean2 = 0.0;//均值
                //先算平均值
                for (int i1 = 0; i1 < arcLength; i1++)
                {
                    if (General.TestAboveElevation(currMpSVs[i1].arcEle)== true)
                    {
                        mean1 += currMpSVs[i1].mp1;
                        mean2 += currMpSVs[i1].mp2;
                        num2++;
                    }
                }
                // Guards the divisions below; an arc lying wholly below the mask is skipped.
                if (num2 > 0)
                {
                    mean1 /= num2;
                    mean2 /= num2;
                    //再算平方根
                    for (int i1 = 0; i1 < arcLength; i1++)
                    {
                        if (General.TestAboveElevation(currMpSVs[i1].arcEle) == true)
                        {
                            currRms1 += Math.Pow((currMpSVs[i1].mp1 - mean1), 2);
                            currRms2 += Math.Pow((currMpSVs[i1].mp2 - mean2), 2);
                        }
                    }
                    currRms1 /= num2;
                    currRms2 /= num2;
                    if (currRms1 != 0)
                        currRms1 = Math.Sqrt(currRms1);
                    if (currRms2 != 0)
                        currRms2 = Math.Sqrt(currRms2);
                    //将MP的均方根保存进状态信息
                    for (int i0 = 0; i0 < sData.svData.Count; i0++)
                    {
                        if (sData.svData[i0].prn == currPrn)
                        {
                            sData.svData[i0].mp1Rms = (float)currRms1;
                            sData.svData[i0].mp2Rms = (float)currRms2;
                            // The weight is the entry's numOfCompleteEM, not the above-mask count
                            // used for the RMS. Example: RMS 0.4 over 100 epochs and 0.6 over 300
                            // give (40 + 180) / 400 = 0.55.
                            sum1 += (sData.svData[i0].mp1Rms * sData.svData[i0].numOfCompleteEM);
                            sum2 += (sData.svData[i0].mp2Rms * sData.svData[i0].numOfCompleteEM);
                            totalNum += sData.svData[i0].numOfCompleteEM;
                            break;
                        }
                    }
                }
            }
            if (totalNum == 0)
                return -1;
            sum1 /= totalNum;
            sum2 /= totalNum;
            sData.meanRmsMp1 = (float)sum1;
            sData.meanRmsMp2 = (float)sum2;
            // The moveAve fields hold the same means rounded to six decimals, with halves rounded
            // away from zero.
            sData.moveAveMp1 = (float)Math.Round(sum1, 6, MidpointRounding.AwayFromZero);
            sData.moveAveMp2 = (float)Math.Round(sum2, 6, MidpointRounding.AwayFromZero);
            return 1;
        }

        /// <summary>
        /// Three-frequency form of GetMpRms with the same arc, mask and weighting rules. A
        /// satellite adds to the MP2 and MP3 means only when its system's configured frequency
        /// count is at least 2 or 3. The per-satellite RMS values are still stored in svData
        /// regardless of that count.
        /// </summary>
        public static int GetTriMpRms(List<List<MpData>> MpSVs, ref SFileData sData)
        {
            int num = MpSVs.Count;
            if (num == 0)
                return -1;
            int totalNum = 0;//当前文件总历元数
            int totalNum2 = 0;
            int totalNum3 = 0;
            double sum1 = 0.0;
            double sum2 = 0.0;
            double sum3 = 0.0;
            for (int j = 0; j < num; j++)
            {
                List<MpData> currMpSVs = MpSVs[j];
                int currPrn = currMpSVs[0].prn;
                double currRms1 = 0, currRms2 = 0, currRms3 = 0;
                int arcLength = currMpSVs.Count;
                int num2 = 0;//高度大于level的历元数量
                double mean1 = 0.0;
                double mean2 = 0.0;//均值
                double mean3 = 0.0;
                //先算平均值
                for (int i1 = 0; i1 < arcLength; i1++)
                {
                    if (General.TestAboveElevation(currMpSVs[i1].arcEle) == true)
                    {
                        mean1 += currMpSVs[i1].mp1;
                        mean2 += currMpSVs[i1].mp2;
                        mean3 += currMpSVs[i1].mp3;
                        num2++;
                    }
                }
                if (num2 > 0)
                {
                    mean1 /= num2;
                    mean2 /= num2;
                    mean3 /= num2;
                    //再算平方根
                    for (int i1 = 0; i1 < arcLength; i1++)
                    {
                        if (General.TestAboveElevation(currMpSVs[i1].arcEle) == true)
                        {
                            currRms1 += Math.Pow((currMpSVs[i1].mp1 - mean1), 2);
                            currRms2 += Math.Pow((currMpSVs[i1].mp2 - mean2), 2);
                            currRms3 += Math.Pow((currMpSVs[i1].mp3 - mean3), 2);
                        }
                    }
                    currRms1 /= num2;
                    currRms2 /= num2;
                    currRms3 /= num2;
                    if (currRms1 != 0)
                        currRms1 = Math.Sqrt(currRms1);
                    if (currRms2 != 0)
                        currRms2 = Math.Sqrt(currRms2);
                    if (currRms3 != 0)
                        currRms3 = Math.Sqrt(currRms3);
                    //将MP的均方根保存进状态信息
                    for (int i0 = 0; i0 < sData.svData.Count; i0++)
                    {
                        if (sData.svData[i0].prn == currPrn)
                        {
                            //判断频点类型
                            int freqNum = -1;
                            int satelliteSystem = -1;
                            // System codes 0 to 3 map to the Param frequency counts. Any other
                            // code leaves freqNum at -1, so the satellite's RMS is stored but does
                            // not enter any file mean.
                            General.IdentifySatSys(currPrn, ref satelliteSystem);
                            if (satelliteSystem == 0)//GPS
                                freqNum = Param.gpsFreqNum;
                            else if (satelliteSystem == 1)//GLONASS
                                freqNum = Param.gloFreqNum;
                            else if (satelliteSystem == 2)//COMPASS
                                freqNum = Param.cmpFreqNum;
                            else if (satelliteSystem == 3)//GALILEO
                                freqNum = Param.galFreqNum;
                            sData.svData[i0].mp1Rms = (float)currRms1;
                            sData.svData[i0].mp2Rms = (float)currRms2;
                            sData.svData[i0].mp3Rms = (float)currRms3;

                            if(freqNum >=3)
                            {
                                sum3 += (sData.svData[i0].mp3Rms * sData.svData[i0].numOfCompleteEM);
                                totalNum3 += sData.svData[i0].numOfCompleteEM;
                            }
                            if (freqNum >= 2)
                            {
                                sum2 += (sData.svData[i0].mp2Rms * sData.svData[i0].numOfCompleteEM);
                                totalNum2 += sData.svData[i0].numOfCompleteEM;
                            }
                            if (freqNum >= 1)
                            {
                                sum1 += (sData.svData[i0].mp1Rms * sData.svData[i0].numOfCompleteEM);
                                totalNum += sData.svData[i0].numOfCompleteEM;
                            }
                            break;
                        }
                    }
                }
            }
            // Only the MP1 weight decides failure. The MP2 and MP3 means stay 0 when no satellite
            // qualifies for them, because their sums are then left undivided at zero.
            if (totalNum == 0)
                return -1;
            sum1 /= totalNum;
            if (totalNum2 > 0) sum2 /= totalNum2;
            if (totalNum3 > 0) sum3 /= totalNum3;
            sData.meanRmsMp1 = (float)sum1;
            sData.meanRmsMp2 = (float)sum2;
            sData.meanRmsMp3 = (float)sum3;
            sData.moveAveMp1 = (float)Math.Round(sum1, 6, MidpointRounding.AwayFromZero);
            sData.moveAveMp2 = (float)Math.Round(sum2, 6, MidpointRounding.AwayFromZero);
            sData.moveAveMp3 = (float)Math.Round(sum3, 6, MidpointRounding.AwayFromZero);
            return 1;
        }

        /// <summary>
        /// Realtime form, which scans every PRN from 1 to GNSS_MAXSATS instead of a list of arcs.
        /// qcpar.MP123[prn, k] holds a running mean and qcpar.MpCount[prn] the number of samples
        /// behind it. For a PRN flagged in NewSateFlag, the new above-mask samples are merged into
        /// both. Unflagged PRNs reuse their stored RMS and count. File means are weighted by
        /// MpCount instead of numOfCompleteEM.
        /// </summary>
        public static int GetTriMpRmsToRealTime(Dictionary<int, List<MpData>> MpSVs, ref SFileData sData,
                                    int[] satSystems, Boolean[] NewSateFlag, Qcparameter qcpar)
        {
            int totalNum = 0;//当前文件总历元数
            int totalNum2 = 0;
            int totalNum3 = 0;
            double sum1 = 0.0;
            double sum2 = 0.0;
            double sum3 = 0.0;
            for (int prn = 1; prn <= Constant.GNSS_MAXSATS; prn++)
            {
                // A zero entry in satSystems excludes that system's PRNs. Only GPS, GLONASS and
                // COMPASS are filtered here.
                if (satSystems[(int)emKeSatSys.GSSYS_GPS] == 0)
                {
                    if (BRANOVO.GnssIonMp.IdentifyGpsSys(prn) == true)
                        continue;
                }
                if (satSystems[(int)emKeSatSys.GSSYS_GLONASS] == 0)
                {
                    if (BRANOVO.GnssIonMp.IdentifyGloSys(prn) == true)
                        continue;
                }
                if (satSystems[(int)emKeSatSys.GSSYS_COMPASS] == 0)
                {
                    if (BRANOVO.GnssIonMp.IdentifyCmpSys(prn) == true)
                        continue;
                }
                if (MpSVs.ContainsKey(prn) == true)
                {
                    int j = 0;
                    
                    List<MpData> currMpSVs = null;
                    MpSVs.TryGetValue(prn, out currMpSVs);
                    // The list stored for a PRN must be non-empty, because its first element is
                    // read.
                    int currPrn = currMpSVs[0].prn;
                    double currRms1 = 0, currRms2 = 0, currRms3 = 0;
                    int num2 = currMpSVs.Count;
                    for (j = 0; j < sData.svData.Count; j++)
                    {
                        if (sData.svData[j].prn == currPrn)
                        {
                            // This is computed with the count from before the merge, so rms² ×
                            // count recovers the sum of squared deviations of the earlier samples
                            // about their own mean. Those deviations are not re-centred on the
                            // updated mean.
                            currRms1 = Math.Pow((double)sData.svData[j].mp1Rms, 2) * qcpar.MpCount[prn];
                            currRms2 = Math.Pow((double)sData.svData[j].mp2Rms, 2) * qcpar.MpCount[prn];
                            currRms3 = Math.Pow((double)sData.svData[j].mp3Rms, 2) * qcpar.MpCount[prn];
                            break;
                        }
                    }

                    // j reaches svData.Count only when no entry has this PRN; such satellites are
                    // skipped entirely.
                    if (j != sData.svData.Count)
                    {
                        if (NewSateFlag[prn] == true)
                        {
                            // Multiplying the stored means by their count turns them back into
                            // sums, so the new samples can be added before dividing by the updated
                            // count.
                            qcpar.MP123[prn, 1] *= qcpar.MpCount[prn];
                            qcpar.MP123[prn, 2] *= qcpar.MpCount[prn];
                            qcpar.MP123[prn, 3] *= qcpar.MpCount[prn];
                            for (int i1 = 0; i1 < num2; i1++)
                            {
                                if (General.TestAboveElevationRealtime(currMpSVs[i1].arcEle) == true)
                                {
                                    qcpar.MP123[prn, 1] += currMpSVs[i1].mp1;
                                    qcpar.MP123[prn, 2] += currMpSVs[i1].mp2;
                                    qcpar.MP123[prn, 3] += currMpSVs[i1].mp3;
                                    qcpar.MpCount[prn]++;
                                }
                            }
                            if (qcpar.MpCount[prn] > 0)
                            {
                                // Example: an old mean of 1.0 over 4 samples plus a new sample of
                                // 2.0 gives a mean of 6.0 / 5 = 1.2.
                                qcpar.MP123[prn, 1] /= qcpar.MpCount[prn];
                                qcpar.MP123[prn, 2] /= qcpar.MpCount[prn];
                                qcpar.MP123[prn, 3] /= qcpar.MpCount[prn];
                                //再算平方根
                                for (int i1 = 0; i1 < num2; i1++)
                                {
                                    if (General.TestAboveElevationRealtime(currMpSVs[i1].arcEle) == true)
                                    {
                                        currRms1 += Math.Pow((currMpSVs[i1].mp1 - qcpar.MP123[prn, 1]), 2);
                                        currRms2 += Math.Pow((currMpSVs[i1].mp2 - qcpar.MP123[prn, 2]), 2);
                                        currRms3 += Math.Pow((currMpSVs[i1].mp3 - qcpar.MP123[prn, 3]), 2);
                                    }
                                }

                                // Continuing the example with an old RMS of 0.5: 0.25 × 4 = 1.0,
                                // plus (2.0 - 1.2)² = 0.64, gives 1.64 / 5 = 0.328, and its square
                                // root is about 0.573.
                                currRms1 /= qcpar.MpCount[prn];
                                currRms2 /= qcpar.MpCount[prn];
                                currRms3 /= qcpar.MpCount[prn];
                                if (currRms1 != 0)
                                    currRms1 = Math.Sqrt(currRms1);
                                if (currRms2 != 0)
                                    currRms2 = Math.Sqrt(currRms2);
                                if (currRms3 != 0)
                                    currRms3 = Math.Sqrt(currRms3);

                                sData.svData[j].mp1Rms = (float)currRms1;
                                sData.svData[j].mp2Rms = (float)currRms2;
                                sData.svData[j].mp3Rms = (float)currRms3;
                            }
                        }

                        //判断频点类型
                        int freqNum = -1;
                        int satelliteSystem = -1;
                        General.IdentifySatSys(currPrn, ref satelliteSystem);
                        // System code 3 gets no frequency count here, so such satellites add
                        // nothing to the file means in this method.
                        if (satelliteSystem == 0)//GPS
                            freqNum = Param.gpsFreqNum;
                        else if (satelliteSystem == 1)//GLONASS
                            freqNum = Param.gloFreqNum;
                        else if (satelliteSystem == 2)//COMPASS
                            freqNum = Param.cmpFreqNum;

                        if (freqNum >= 3)
                        {
                            sum3 += (sData.svData[j].mp3Rms * qcpar.MpCount[prn]);
                            totalNum3 += qcpar.MpCount[prn];
                        }
                        if (freqNum >= 2)
                        {
                            sum2 += (sData.svData[j].mp2Rms * qcpar.MpCount[prn]);
                            totalNum2 += qcpar.MpCount[prn];
                        }
                        if (freqNum >= 1)
                        {
                            sum1 += (sData.svData[j].mp1Rms * qcpar.MpCount[prn]);
                            totalNum += qcpar.MpCount[prn];
                        }
                    }
                }
            }
            if (totalNum == 0)
                return -1;
            sum1 /= totalNum;
            if (totalNum2 > 0) sum2 /= totalNum2;
            if (totalNum3 > 0) sum3 /= totalNum3;
            sData.meanRmsMp1 = (float)sum1;
            sData.meanRmsMp2 = (float)sum2;
            sData.meanRmsMp3 = (float)sum3;
            sData.moveAveMp1 = (float)Math.Round(sum1, 6, MidpointRounding.AwayFromZero);
            sData.moveAveMp2 = (float)Math.Round(sum2, 6, MidpointRounding.AwayFromZero);
            sData.moveAveMp3 = (float)Math.Round(sum3, 6, MidpointRounding.AwayFromZero);
            return 1;
        }

        /// <summary>
        /// Averages one absolute MP component over the whole list, with mark 1, 2 or 3 choosing the
        /// component. With an empty list or any other mark the count stays 0, and the double
        /// division 0/0 returns NaN.
        /// </summary>
        public static double CalculateFloatMean(List<FloatMp> floatMpList, int mark)
        {
            //mark:1，absoluteMp1；2，absoluteMp2；3，absoluteMp3
            int num = floatMpList.Count;
            double means = 0;
            int totalNum = 0;
            if (mark == 1)
            {
                for (int i = 0; i < num; i++)
                {
                    means += floatMpList[i].absoluteMp1;
                    totalNum++;
                }
            }
            else if (mark == 2)
            {
                for (int i = 0; i < num; i++)
                {
                    means += floatMpList[i].absoluteMp2;
                    totalNum++;
                }
            }
            else if (mark == 3)
            {
                for (int i = 0; i < num; i++)
                {
                    means += floatMpList[i].absoluteMp3;
                    totalNum++;
                }
            }
            means /= totalNum;
            return means;
        }

        /// <summary>
        /// An inclusive range test against the GPS PRN bounds in Constant. The GLONASS, COMPASS and
        /// Galileo tests below follow the same pattern, so a PRN's system is decided only by the
        /// numbering ranges held in Constant.
        /// </summary>
        public static Boolean IdentifyGpsSys(int prn)
        {
            Boolean isGps = false;
            if (prn <= Constant.PRN_GPS_END && prn >= Constant.PRN_GPS_START)
            {
                isGps = true;
            }
            return isGps;
        }

        public static Boolean IdentifyGloSys(int prn)
        {
            Boolean isGlo = false;
            if (prn <= Constant.PRN_GLONASS_END && prn >= Constant.PRN_GLONASS_START)
            {
                isGlo = true;
            }
            return isGlo;
        }

        public static Boolean IdentifyCmpSys(int prn)
        {
            Boolean isCmp = false;
            if (prn <= Constant.PRN_COMPASS_END && prn >= Constant.PRN_COMPASS_START)
            {
                isCmp = true;
            }
            return isCmp;
        }
        public static Boolean IdentifyGalSys(int prn)
        {
            Boolean isGal = false;
            if (prn <= Constant.PRN_GALILEO_END && prn >= Constant.PRN_GALILEO_START)
            {
                isGal = true;
            }
            return isGal;
        }
    }
}
