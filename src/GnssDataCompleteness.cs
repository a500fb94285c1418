/*
 * Measures how complete a GNSS station's observations are and how strong their signals are,
 * writing results into an SFileData record passed by ref. Each public entry point first checks
 * which satellites appear in two lists of epochs, then calls a Get*PossObs method that steps
 * through expected epochs at the sampling interval and compares recorded observations with
 * satellites that computed orbits place above the elevation mask. The entry point then converts
 * missing-signal tallies into present counts, derives a data-use percentage and calls an SNR
 * method. Real-time variants keep state in a Qcparameter between calls and add each batch's counts
 * to sData.
 */
using GPSData;
using System;
using System.Collections.Generic;
using Position;
namespace BRANOVO
{
    /// <summary>
    /// All members are static and the class has no fields; state lives only in the SFileData,
    /// SvData, SnrInfo and Qcparameter objects that callers pass in. There are three paths: a file
    /// path for GPS, GLONASS and BDS with one frequency count, a file path that adds Galileo and
    /// takes a frequency count per system, and a real-time path for GPS, GLONASS and BDS that
    /// handles one batch of epochs per call.
    /// </summary>
    public class GnssDataCompleteness//观测数据时段完整性统计
    {
        /// <summary>
        /// 按照raw格式计算整个测站的数据完整性，数据结果存储在结构体变量里
        /// </summary>
        /// <param name="withNavObs">有导航卫星的观测值</param>
        /// <param name="noNavObs">无导航卫星的观测值</param>
        /// <param name="StartT">起始时间</param>
        /// <param name="EndT">结束时间</param>
        /// <param name="dt">采样间隔</param>
        /// <param name="meanCoor">测站坐标值</param>
        /// <param name="sData">测站质量信息存储</param>
        /// <param name="satSystems">卫星系统分类</param>
        /// <param name="frequencyNum">频率</param>
        /// <returns></returns>
        public static int GetDataUseRatio(List<EpochGnssObserv> withNavObs, List<EpochGnssObserv> noNavObs, 
            GPStime StartT, GPStime EndT, double dt, SpatialPosition meanCoor, ref SFileData sData, int[] satSystems, int frequencyNum)
        {
            // endTime is a copy of StartT and startTime is a copy of EndT, and they are passed on
            // in that order. As a result GetPossObs receives StartT as its start and EndT as its
            // end, and sData.startEpoch and endEpoch also receive StartT and EndT. New GPStime
            // objects are built from Week and Second, so the caller's instances are not shared.
            GPStime endTime = new GPStime(StartT.Week, StartT.Second);
            GPStime startTime = new GPStime(EndT.Week, EndT.Second);

            // The mask in degrees is recorded for reporting. TestCompleteOfObsFull converts this
            // same Param.degElevationMask value to radians when it judges each observation.
            sData.degElevationMask = (float)Param.degElevationMask;
            sData.startEpoch = new GPStime(endTime.Week, endTime.Second);
            sData.endEpoch = new GPStime(startTime.Week, startTime.Second);
            sData.dt = (float)dt;

            int withNumOfEpoch = withNavObs.Count;
            int noNumOfEpoch = noNavObs.Count;
            int satNum;
            int i;
            int c;
            int m;
            EpochGnssObserv tE;
            int a;
            int t;
            EpochGnssObserv tE1;
            int b;
            // PRNs run from 1 to Constant.GNSS_MAXSATS inclusive. A PRN is skipped when the
            // satSystems flag for its system is 0 (index 0 GPS, 1 GLONASS, 2 BDS); any other flag
            // value keeps it. numOfSvsWithObs and listOfSvWithNoObs are not cleared here, so they
            // add to whatever sData holds on entry.
            for (satNum = Constant.GNSS_MAXSATS, i = 1; i <= satNum; i++)//遍历每一颗卫星
            {
                if (satSystems[0] == 0 && IdentifyGpsSys(i))//如果排除gps并且是gps卫星
                {                        
                    continue;
                }
                if (satSystems[1] == 0 && IdentifyGloSys(i))//如果排除glo并且是glo卫星
                {
                    continue;
                }
                if (satSystems[2] == 0 && IdentifyCmpSys(i))//如果排除cmp并且是cmp卫星
                {
                    continue;
                }

                // c is the found flag for the current PRN. It stays 0 until a matching Prn appears
                // in any epoch, then becomes 1, and that breaks both the observation loop and the
                // epoch loop. numOfSvsWithObs therefore grows by at most one per PRN, however many
                // epochs contain the satellite.
                c = 0;
                for (m = 0; m < withNumOfEpoch; m++)
                {
                    tE = withNavObs[m];
                    for (a = 0; a < tE.obsnum; a++)
                    {
                        if (i == tE.GnssObservN[a].Prn)//从数据中检测出对应的卫星数据
                        {
                            c = 1;
                            sData.numOfSvsWithObs++;

                        }
                        if (c == 1)
                        {
                            break;//跳出a的遍历
                        }

                    }
                    if (c == 1)
                    {
                        break;//跳出m遍历
                    }
                }

                // Only PRNs that appear in no epoch of withNavObs are searched for in noNavObs, so
                // a satellite present in both lists is counted once.
                if (c == 0)
                {
                    for (t = 0; t < noNumOfEpoch; t++)
                    {
                        tE1 = noNavObs[t];
                        for (b = 0; b < tE1.obsnum; b++)
                        {
                            if (i == tE1.GnssObservN[b].Prn)
                            {
                                c = 1;
                                sData.numOfSvsWithObs++;

                            }
                            if (c == 1)
                            {
                                break;//跳出b遍历
                            }
                        }
                        if (c == 1)
                        {
                            break;//跳出t遍历
                        }
                    }
                    // A PRN found in neither list is recorded as a short in listOfSvWithNoObs.
                    // When both lists are empty, every PRN of an enabled system ends up here.
                    if (c == 0)
                    {
                        sData.listOfSvWithNoObs.Add((short)i);
                    }
                }
            }
            int numOfPossObsAboveEM;//卫星高度角大于EM
            int numOfPossObsAboveZero;//卫星高度大于0
            int numOfCompleteObsEpoch;//观测值完整历元个数
            int numOfCompleteObsAboveEM;//卫星高度角大于EM卫星观测值完整的个数
            int numOfPossObsEpoch;//卫星历元的个数
            int numOfMissedObsAboveEM;//卫星历元失去历元个数
            int numOfDelObsAboveEM;
            // GetPossObs assigns a new list to sData.svData and returns seven totals through out
            // parameters. Its last total is the number of recorded observations that pass the
            // above-elevation test, which is why the line below subtracts the complete ones from
            // it.
            GetPossObs(endTime, startTime, dt, meanCoor, out sData.svData,
                out numOfPossObsAboveEM, out numOfPossObsAboveZero, out numOfCompleteObsEpoch,
                out numOfCompleteObsAboveEM, out numOfPossObsEpoch, out numOfMissedObsAboveEM, out numOfDelObsAboveEM,
                withNavObs, frequencyNum, satSystems);

            sData.numOfPossObsAboveEM = numOfPossObsAboveEM;
            sData.numOfPossObsAboveZero = numOfPossObsAboveZero;
            sData.numOfCompleteObsEpoch = numOfCompleteObsEpoch;
            sData.numOfCompleteObsAboveEM = numOfCompleteObsAboveEM;
            sData.numOfPossObsEpoch = numOfPossObsEpoch;
            sData.numOfMissedObsAboveEM = numOfMissedObsAboveEM;
            // Recorded above-mask observations minus complete ones leaves the observations that
            // were present above the mask but failed the completeness test. For example, 1000
            // recorded and 940 complete give 60.
            sData.numOfDelObsAboveEM = numOfDelObsAboveEM - numOfCompleteObsAboveEM;

            // Each SvData comes back from GetPossObs with raw tallies that are finished here.
            // aveElev holds a sum of degrees, and numOfActualL1 and numOfActualL2 hold the number
            // of above-mask epochs in which L1 or L2 data were missing.
            for (int i3 = 0; i3 < sData.svData.Count; i3++)
            {
                // The guard prevents a division by zero for a satellite that never had a complete
                // above-mask observation. Its aveElev is then still 0, because GetPossObs only
                // adds to the sum when it also increments numOfCompleteEM.
                if(sData.svData[i3].numOfCompleteEM>0)
                {
                    sData.svData[i3].aveElev = sData.svData[i3].aveElev / sData.svData[i3].numOfCompleteEM;
                }

                // Recorded above-mask epochs minus complete ones gives the epochs deleted for
                // being incomplete. Both possible-signal counts are then set to the recorded
                // above-mask count, so "possible" here means recorded, not predicted from the
                // orbit.
                sData.svData[i3].numOfDeletedEM = sData.svData[i3].greaterEMNum - sData.svData[i3].numOfCompleteEM;
                sData.svData[i3].numOfPossL1 = sData.svData[i3].greaterEMNum;
                sData.svData[i3].numOfPossL2 = sData.svData[i3].greaterEMNum;
                // This turns the missing tally into a present count; for example, greaterEMNum 120
                // with 5 missing L1 epochs gives numOfActualL1 115. The subtraction must come
                // after the numOfPossL1 and numOfPossL2 assignments above it.
                sData.svData[i3].numOfActualL1 = sData.svData[i3].numOfPossL1 - sData.svData[i3].numOfActualL1;
                sData.svData[i3].numOfActualL2 = sData.svData[i3].numOfPossL2 - sData.svData[i3].numOfActualL2;

            }


            // dataUseRatio is the number of complete above-mask observations as a percentage of
            // possible above-mask observations, where possible means recorded plus predicted from
            // the orbit. For example, 855 complete out of 900 possible gives 95. A zero
            // denominator is replaced by 1, so a span with nothing possible yields 0 instead of a
            // division error. An errCode of -5 already in sData forces the ratio to 0.
            if(sData.errCode != -5)
            {
                sData.dataUseRatio = (float)sData.numOfCompleteObsAboveEM / 
                    (float)(sData.numOfPossObsAboveEM == 0 ? 1 : sData.numOfPossObsAboveEM) * 100;
            }
            else
            {
                sData.dataUseRatio = 0;
            }

            // GetSNR replaces sData.snr with a new SnrInfo built from withNavObs alone. noNavObs
            // is used in neither the signal statistics nor the epoch counts.
            GetSNR(withNavObs, out sData.snr, satSystems);

            // The return value is always 1; all results come back through sData.
            return 1;
        }

        /// <summary>
        /// 获取三种系统的数据完整性的结果，三种系统存储在同一结构体中
        /// </summary>
        /// <param name="withNavObs">有导航卫星的观测值</param>
        /// <param name="noNavObs">无导航卫星的观测值</param>
        /// <param name="StartT">起始时间</param>
        /// <param name="EndT">结束时间</param>
        /// <param name="dt">采样间隔</param>
        /// <param name="meanCoor">测站坐标值</param>
        /// <param name="sData">测站质量信息存储</param>
        /// <param name="satSystems">卫星系统分类</param>
        /// <returns></returns>
        public static int GetTriDataUseRatio(List<EpochGnssObserv> withNavObs, List<EpochGnssObserv> noNavObs,
            GPStime StartT, GPStime EndT, double dt, SpatialPosition meanCoor, ref SFileData sData, int[] satSystems,
            int gpsFrequencyNum, int cmpFrequencyNum, int gloFrequencyNum, int galFrequencyNum)
        {
            // The times are copied the same way as in GetDataUseRatio: endTime holds StartT,
            // startTime holds EndT, and they are passed on in that order.
            GPStime endTime = new GPStime(StartT.Week, StartT.Second);
            GPStime startTime = new GPStime(EndT.Week, EndT.Second);

            sData.degElevationMask = (float)Param.degElevationMask;
            sData.startEpoch = new GPStime(endTime.Week, endTime.Second);
            sData.endEpoch = new GPStime(startTime.Week, startTime.Second);
            sData.dt = (float)dt;

            int withNumOfEpoch = withNavObs.Count;
            int noNumOfEpoch = noNavObs.Count;
            int satNum;
            int i;
            int c;
            int m;
            EpochGnssObserv tE;
            int a;
            int t;
            EpochGnssObserv tE1;
            int b;
            // The PRN search is the same as in GetDataUseRatio, plus a fourth flag, satSystems[3],
            // that drops Galileo PRNs, so the array needs at least four elements. The counters in
            // sData are not cleared here either.
            for (satNum = Constant.GNSS_MAXSATS, i = 1; i <= satNum; i++)//遍历每一颗卫星
            {
                if (satSystems[0] == 0 && IdentifyGpsSys(i))//如果排除gps并且是gps卫星
                {
                    continue;
                }
                if (satSystems[1] == 0 && IdentifyGloSys(i))//如果排除glo并且是glo卫星
                {
                    continue;
                }
                if (satSystems[2] == 0 && IdentifyCmpSys(i))//如果排除cmp并且是cmp卫星
                {
                    continue;
                }
                if (satSystems[3] == 0 && IdentifyGalSys(i))//如果排除gal并且是gal卫星
                {
                    continue;
                }
                c = 0;
                for (m = 0; m < withNumOfEpoch; m++)
                {
                    tE = withNavObs[m];
                    for (a = 0; a < tE.obsnum; a++)
                    {
                        if (i == tE.GnssObservN[a].Prn)//从数据中检测出对应的卫星数据
                        {
                            c = 1;
                            sData.numOfSvsWithObs++;

                        }
                        if (c == 1)
                        {
                            break;//跳出a的遍历
                        }

                    }
                    if (c == 1)
                    {
                        break;//跳出m遍历
                    }
                }

                if (c == 0)
                {
                    for (t = 0; t < noNumOfEpoch; t++)
                    {
                        tE1 = noNavObs[t];
                        for (b = 0; b < tE1.obsnum; b++)
                        {
                            if (i == tE1.GnssObservN[b].Prn)
                            {
                                c = 1;
                                sData.numOfSvsWithObs++;

                            }
                            if (c == 1)
                            {
                                break;//跳出b遍历
                            }
                        }
                        if (c == 1)
                        {
                            break;//跳出t遍历
                        }
                    }
                    if (c == 0)
                    {
                        sData.listOfSvWithNoObs.Add((short)i);
                    }
                }
            }
            int numOfPossObsAboveEM;//卫星高度角大于EM
            int numOfPossObsAboveZero;//卫星高度大于0
            int numOfCompleteObsEpoch;//观测值完整历元个数
            int numOfCompleteObsAboveEM;//卫星高度角大于EM卫星观测值完整的个数
            int numOfPossObsEpoch;//卫星历元的个数
            int numOfMissedObsAboveEM;//卫星历元失去历元个数
            int numOfDelObsAboveEM;
            // GetTriPossObs judges each satellite's completeness with the frequency count of that
            // satellite's own system and returns the same seven totals as GetPossObs.
            GetTriPossObs(endTime, startTime, dt, meanCoor, out sData.svData,
                out numOfPossObsAboveEM, out numOfPossObsAboveZero, out numOfCompleteObsEpoch,
                out numOfCompleteObsAboveEM, out numOfPossObsEpoch, out numOfMissedObsAboveEM, out numOfDelObsAboveEM,
                withNavObs, gpsFrequencyNum, cmpFrequencyNum, gloFrequencyNum, galFrequencyNum, satSystems);

            sData.numOfPossObsAboveEM = numOfPossObsAboveEM;
            sData.numOfPossObsAboveZero = numOfPossObsAboveZero;
            sData.numOfCompleteObsEpoch = numOfCompleteObsEpoch;
            sData.numOfCompleteObsAboveEM = numOfCompleteObsAboveEM;
            sData.numOfPossObsEpoch = numOfPossObsEpoch;
            sData.numOfMissedObsAboveEM = numOfMissedObsAboveEM;
            sData.numOfDelObsAboveEM = numOfDelObsAboveEM - numOfCompleteObsAboveEM;

            // Each satellite is finished as in the single-frequency path, with a third signal
            // added. numOfActualL3 holds the missing-L5 epochs counted by GetTriPossObs and is
            // turned into a present count in the same way.
            for (int i3 = 0; i3 < sData.svData.Count; i3++)
            {
                if(sData.svData[i3].numOfCompleteEM>0)
                {
                    sData.svData[i3].aveElev = sData.svData[i3].aveElev / sData.svData[i3].numOfCompleteEM;
                }

                sData.svData[i3].numOfDeletedEM = sData.svData[i3].greaterEMNum - sData.svData[i3].numOfCompleteEM;
                sData.svData[i3].numOfPossL1 = sData.svData[i3].greaterEMNum;
                sData.svData[i3].numOfPossL2 = sData.svData[i3].greaterEMNum;
                sData.svData[i3].numOfPossL3 = sData.svData[i3].greaterEMNum;
                sData.svData[i3].numOfActualL1 = sData.svData[i3].numOfPossL1 - sData.svData[i3].numOfActualL1;
                sData.svData[i3].numOfActualL2 = sData.svData[i3].numOfPossL2 - sData.svData[i3].numOfActualL2;
                sData.svData[i3].numOfActualL3 = sData.svData[i3].numOfPossL3 - sData.svData[i3].numOfActualL3;

                // General.IdentifySatSys writes a system code into tS, and signals the system does
                // not track are cleared only when the call returns 1. A system that matches none
                // of the four branches keeps curF at 0 and has all three signals cleared.
                int tS = -1;
                if (General.IdentifySatSys(sData.svData[i3].prn, ref tS) == 1)
                {
                    int curF = 0;
                    if (tS == (int)GnssFrequencyCal.FRESYS.GPS)
                    {
                        curF = gpsFrequencyNum;
                    }
                    else if(tS == (int)GnssFrequencyCal.FRESYS.GLO)
                    {
                        curF = gloFrequencyNum;
                    }
                    else if(tS==(int)GnssFrequencyCal.FRESYS.CMP)
                    {
                        curF = cmpFrequencyNum;
                    }
                    else if(tS==(int)GnssFrequencyCal.FRESYS.GAL)
                    {
                        curF = galFrequencyNum;
                    }

                    // The three checks cascade, so a smaller frequency count clears more signals.
                    // A GLONASS satellite with gloFrequencyNum 2 keeps L1 and L2 and has L3
                    // cleared, while a count of 1 also clears L2. Clearing sets both the possible
                    // and the present count to 0, so the signal adds nothing to either.
                    if(curF<3)
                    {
                        sData.svData[i3].numOfPossL3 = 0;
                        sData.svData[i3].numOfActualL3 = 0;
                    }

                    if(curF<2)
                    {
                        sData.svData[i3].numOfPossL2 = 0;
                        sData.svData[i3].numOfActualL2 = 0;
                    }

                    if(curF<1)
                    {
                        sData.svData[i3].numOfPossL1 = 0;
                        sData.svData[i3].numOfActualL1 = 0;
                    }
                }
            }

            // The percentage rule is the same as in the single-frequency path: a zero denominator
            // becomes 1, and an errCode of -5 forces 0.
            if (sData.errCode != -5)
            {
                sData.dataUseRatio = (float)sData.numOfCompleteObsAboveEM /
                    (float)(sData.numOfPossObsAboveEM == 0 ? 1 : sData.numOfPossObsAboveEM) * 100;
            }
            else
            {
                sData.dataUseRatio = 0;
            }

            // GetTriSNR also builds a fresh SnrInfo, and it adds S5 statistics in snr3.
            GetTriSNR(withNavObs, out sData.snr, satSystems);

            return 1;
        }

        /// <summary>
        /// 实时
        /// 获取实时情况下三种系统的数据完整性的结果，三种系统存储在同一结构体中
        /// </summary>
        /// <param name="withNavObs">有导航卫星的观测值</param>
        /// <param name="noNavObs">无导航卫星的观测值</param>
        /// <param name="StartT">起始时间</param>
        /// <param name="EndT">结束时间</param>
        /// <param name="dt">采样间隔</param>
        /// <param name="meanCoor">测站坐标值</param>
        /// <param name="sData">测站质量信息存储</param>
        /// <param name="satSystems">卫星系统分类</param>
        /// <returns></returns>
        public static int GetTriDataUseRatioToRealTime(List<EpochGnssObserv> withNavObs, List<EpochGnssObserv> noNavObs,
            GPStime StartT, GPStime EndT, double dt, SpatialPosition meanCoor, ref SFileData sData, int[] satSystems,
            int gpsFrequencyNum, int cmpFrequencyNum, int gloFrequencyNum, Qcparameter qcpar)
        {
            // As in the file paths, endTime holds StartT and startTime holds EndT. Only endEpoch
            // is written by this method, so sData.endEpoch moves forward to each batch's EndT on
            // every call.
            GPStime endTime = new GPStime(StartT.Week, StartT.Second);
            GPStime startTime = new GPStime(EndT.Week, EndT.Second);

            /*用于实时数据质量检核存储当前值*/
            sData.degElevationMask = (float)Param.RealtimedegElevationMask;
            sData.endEpoch = new GPStime(startTime.Week, startTime.Second);
            sData.dt = (float)dt;

            int withNumOfEpoch = withNavObs.Count;
            int noNumOfEpoch = noNavObs.Count;
            int satNum;
            int i;
            int c;
            int m;
            EpochGnssObserv tE;
            int a;
            int t;
            EpochGnssObserv tE1;
            int b;
            // The PRN search works as in the file paths but remembers across calls.
            // qcpar.SatelliteMark, indexed by PRN, marks satellites already counted in
            // numOfSvsWithObs, so each satellite adds to that count only once per session.
            // SatelliteMark must accept an index equal to Constant.GNSS_MAXSATS, because i reaches
            // that value. Only satSystems[0] to [2] are read here.
            for (satNum = Constant.GNSS_MAXSATS, i = 1; i <= satNum; i++)//遍历每一颗卫星
            {
                if (satSystems[0] == 0 && IdentifyGpsSys(i))//如果排除gps并且是gps卫星
                {
                    continue;
                }
                if (satSystems[1] == 0 && IdentifyGloSys(i))//如果排除glo并且是glo卫星
                {
                    continue;
                }
                if (satSystems[2] == 0 && IdentifyCmpSys(i))//如果排除cmp并且是cmp卫星
                {
                    continue;
                }

                c = 0;
                for (m = 0; m < withNumOfEpoch; m++)
                {
                    tE = withNavObs[m];
                    for (a = 0; a < tE.obsnum; a++)
                    {
                        if (i == tE.GnssObservN[a].Prn)//从数据中检测出对应的卫星数据
                        {
                            // c is set to 1 before the mark is tested. When the PRN is already
                            // marked, the inner break skips the count, but the outer breaks still
                            // end the search for this PRN.
                            c = 1; 
                           
                            if (qcpar.SatelliteMark[i] == true)
                            {
                                break;
                            }
                            sData.numOfSvsWithObs++;
                            qcpar.SatelliteMark[i] = true;

                        }
                        if (c == 1)
                        {
                            break;//跳出a的遍历
                        }
                    }
                    if (c == 1)
                    {
                        break;//跳出m遍历
                    }
                }

                if (c == 0)
                {
                    for (t = 0; t < noNumOfEpoch; t++)
                    {
                        tE1 = noNavObs[t];
                        for (b = 0; b < tE1.obsnum; b++)
                        {
                            if (i == tE1.GnssObservN[b].Prn)
                            {
                                c = 1;
                                if (qcpar.SatelliteMark[i] == true)
                                {
                                    break;
                                }
                                sData.numOfSvsWithObs++;
                                qcpar.SatelliteMark[i] = true;
                            }
                            if (c == 1)
                            {
                                break;//跳出b遍历
                            }
                        }
                        if (c == 1)
                        {
                            break;//跳出t遍历
                        }
                    }
                    // A satellite is reported as unseen only if it has never been marked in any
                    // earlier call, and it is listed once.
                    if (c == 0 && qcpar.SatelliteMark[i] == false && !sData.listOfSvWithNoObs.Contains((short)i))
                    {
                        sData.listOfSvWithNoObs.Add((short)i);
                    }
                }
                // A satellite that an earlier call listed as unseen is taken off the list once it
                // has been marked, in this call or any earlier one.
                if (qcpar.SatelliteMark[i] == true && sData.listOfSvWithNoObs.Contains((short)i) == true)
                {
                    sData.listOfSvWithNoObs.Remove((short)i);
                }
            }
            int numOfPossObsAboveEM;//卫星高度角大于EM
            int numOfPossObsAboveZero;//卫星高度大于0
            int numOfCompleteObsEpoch;//观测值完整历元个数
            int numOfCompleteObsAboveEM;//卫星高度角大于EM卫星观测值完整的个数
            int numOfPossObsEpoch;//卫星历元的个数
            int numOfMissedObsAboveEM;//卫星历元失去历元个数
            int numOfDelObsAboveEM;
            // The records in qcpar hold the present counts of the last call; they are turned back
            // into missing counts, to which this call adds its own.
            foreach (SvData sv in qcpar.tempSvDataToRealTime)
            {
                if (sv != null)
                {
                    // For example, a previous call may have left numOfPossL1 at 50 and
                    // numOfActualL1 at 47. The subtraction restores the 3 missing epochs, and
                    // GetTriPossObsToRealTime then adds this batch's missing L1 epochs to them.
                    sv.numOfActualL1 = sv.numOfPossL1 - sv.numOfActualL1;
                    sv.numOfActualL2 = sv.numOfPossL2 - sv.numOfActualL2;
                    sv.numOfActualL3 = sv.numOfPossL3 - sv.numOfActualL3;
                }
            }
            // GetTriPossObsToRealTime updates the SvData records kept in qcpar and returns a list
            // of those same records as sData.svData. The conversions below therefore change the
            // records that the next call reads back. Its out totals cover only this batch.
            GetTriPossObsToRealTime(endTime, startTime, dt, meanCoor, out sData.svData,
                out numOfPossObsAboveEM, out numOfPossObsAboveZero, out numOfCompleteObsEpoch,
                out numOfCompleteObsAboveEM, out numOfPossObsEpoch, out numOfMissedObsAboveEM, out numOfDelObsAboveEM,
                withNavObs, gpsFrequencyNum, cmpFrequencyNum, gloFrequencyNum, satSystems, qcpar);

            // The batch totals are added to what sData already holds, so the running figures build
            // up only if the same sData is passed in on every call.
            sData.numOfPossObsAboveEM += numOfPossObsAboveEM;
            sData.numOfPossObsAboveZero += numOfPossObsAboveZero;
            // numOfCompleteObsEpoch is taken from qcpar.CoorCount, not from the batch result,
            // which this path never increments.
            sData.numOfCompleteObsEpoch = qcpar.CoorCount;
            sData.numOfCompleteObsAboveEM += numOfCompleteObsAboveEM;
            // The expected epoch count runs from qcpar.StartT to this batch's EndT, with both ends
            // included. For example, 0 s to 59 s at dt 1 gives 59/1 + 1 = 60 epochs.
            sData.numOfPossObsEpoch = System.Convert.ToInt32(Math.Abs((EndT - qcpar.StartT) / dt)) + 1;
            sData.numOfMissedObsAboveEM += numOfMissedObsAboveEM;
            sData.numOfDelObsAboveEM += numOfDelObsAboveEM - numOfCompleteObsAboveEM;
            // Expected epochs minus qcpar.CoorCount gives the missed epochs. With 60 expected and
            // CoorCount 57, MissedEpochs is 3.
            sData.MissedEpochs = sData.numOfPossObsEpoch - qcpar.CoorCount;
            // Unlike the file paths, aveElev is not divided here, because GetTriPossObsToRealTime
            // already keeps it as a running mean.
            for (int i3 = 0; i3 < sData.svData.Count; i3++)
            {
                // The deleted and possible counts are recomputed on every call from the cumulative
                // greaterEMNum and numOfCompleteEM stored in the qcpar record.
                sData.svData[i3].numOfDeletedEM = sData.svData[i3].greaterEMNum - sData.svData[i3].numOfCompleteEM;
                sData.svData[i3].numOfPossL1 = sData.svData[i3].greaterEMNum;
                sData.svData[i3].numOfPossL2 = sData.svData[i3].greaterEMNum;
                sData.svData[i3].numOfPossL3 = sData.svData[i3].greaterEMNum;
                // This is the same missing-to-present conversion as in the file path. It uses the
                // per-satellite missing totals that accumulate in qcpar across calls.
                sData.svData[i3].numOfActualL1 = sData.svData[i3].numOfPossL1 - sData.svData[i3].numOfActualL1;
                sData.svData[i3].numOfActualL2 = sData.svData[i3].numOfPossL2 - sData.svData[i3].numOfActualL2;
                sData.svData[i3].numOfActualL3 = sData.svData[i3].numOfPossL3 - sData.svData[i3].numOfActualL3;

                // The frequency cascade is the same as in the file path, but only GPS, GLONASS and
                // BDS have branches. Any other system that IdentifySatSys recognises keeps curF at
                // 0 and has all three signals cleared.
                int tS = -1;
                if (General.IdentifySatSys(sData.svData[i3].prn, ref tS) == 1)
                {
                    int curF = 0;
                    if (tS == (int)GnssFrequencyCal.FRESYS.GPS)
                    {
                        curF = gpsFrequencyNum;
                    }
                    else if (tS == (int)GnssFrequencyCal.FRESYS.GLO)
                    {
                        curF = gloFrequencyNum;
                    }
                    else if (tS == (int)GnssFrequencyCal.FRESYS.CMP)
                    {
                        curF = cmpFrequencyNum;
                    }

                    if (curF < 3)
                    {
                        sData.svData[i3].numOfPossL3 = 0;
                        sData.svData[i3].numOfActualL3 = 0;
                    }

                    if (curF < 2)
                    {
                        sData.svData[i3].numOfPossL2 = 0;
                        sData.svData[i3].numOfActualL2 = 0;
                    }

                    if (curF < 1)
                    {
                        sData.svData[i3].numOfPossL1 = 0;
                        sData.svData[i3].numOfActualL1 = 0;
                    }
                }
            }

            // The ratio is computed from the cumulative totals, so it covers every batch since the
            // session began.
            if (sData.errCode != -5)
            {
                sData.dataUseRatio = (float)sData.numOfCompleteObsAboveEM /
                    (float)(sData.numOfPossObsAboveEM == 0 ? 1 : sData.numOfPossObsAboveEM) * 100;
            }
            else
            {
                sData.dataUseRatio = 0;
            }

            // GetTriSNRToRealTime updates the existing sData.snr in place. It relies on that
            // object still holding the means, counts and sigmas from the previous call.
            GetTriSNRToRealTime(withNavObs, ref sData.snr, satSystems);

            return 1;
        }
        /// <summary>
        /// 检查每一颗卫星的观测值是否满足频率要求
        /// </summary>
        /// <param name="testObs">一颗卫星的观测值数据</param>
        /// <param name="isAt">为true时高度角等于截止高度角也算在截止高度角之上</param>
        /// <param name="frequencyNum">频率个数</param>
        /// <returns>[0]:观测值完整且在截止高度角之上；[1]:观测值完整但在截止高度角之下</returns>
        public static bool[] TestCompleteOfObsFull(GnssObserv testObs, bool isAt, int frequencyNum)
        {
            // Index 0 means complete and above the mask, and index 1 means complete but not above
            // it. An incomplete observation, or a frequencyNum other than 1, 2 or 3, leaves both
            // entries false.
            bool[] isCopResult = new bool[2] { false, false };
            // The mask is kept in degrees and converted here because testObs.Ele is in radians. A
            // 10-degree mask becomes about 0.1745 rad, so an elevation of 0.2 rad (about 11.5
            // degrees) lands in index 0.
            double limElevRad = Param.degElevationMask * Math.PI / 180.0;
            double curElevRad = testObs.Ele;//卫星高度角
            bool isComplete = false;

            // A complete observation needs a nonzero pseudorange and carrier phase on every
            // frequency the count requires, with P1 or C1 serving for the first frequency. Each
            // required signal strength must be at least Param.minSNR. A field equal to zero is
            // treated as absent.
            switch (frequencyNum)//如果是单频接收机，只关心L1载波的观测量和伪距观测值,不考虑L2和L5
            {
                case 1:
                    {
                        //伪距值应该不为零，且含有L1载波观测量,并且S1信号质量为好
                        isComplete = (testObs.P1 != 0.0 || testObs.C1 != 0) && testObs.L1 != 0.0 && testObs.S1 >= Param.minSNR;
                        break;
                    }
                case 2://如果是双频接收机，关心L1、L2载波的观测量和伪距观测值,并且信号质量为好
                    {
                        isComplete = (testObs.P1 != 0d || testObs.C1 != 0d) && testObs.L1 != 0.0 && testObs.P2 != 0.0
                          && testObs.L2 != 0.0 && testObs.S1 >= Param.minSNR && testObs.S2 >= Param.minSNR;
                        break;
                    }
                case 3://如果是三频接收机，关心L1、L2载波的观测量和伪距观测值以及L5载波的观测量和伪距观测值
                    {
                        isComplete = (testObs.P1 != 0.0 || testObs.C1 != 0.0) && testObs.L1 != 0.0 && testObs.L2 != 0.0
                          && testObs.P2 != 0.0 && testObs.P5 != 0.0 && testObs.L5 != 0.0 && testObs.S1 >= Param.minSNR
                          && testObs.S2 >= Param.minSNR && testObs.S5 >= Param.minSNR;
                        break;
                    }
            }
            if (isComplete)
            {
                // isAt decides ties: with isAt true, an elevation exactly at the mask counts as
                // above. In the file paths, callers pass true for the per-epoch count and false
                // for the per-observation counts.
                if (isAt ? curElevRad >= limElevRad : curElevRad > limElevRad)
                {
                    isCopResult[0] = true;//观测值完整且在截止高度角之上
                }
                else
                {
                    isCopResult[1] = true;//观测值完整但在截止高度角之下
                }
            }
            return isCopResult;
        }
        /// <summary>
        /// 实时
        /// 按照raw格式检查每一颗卫星观测值是否满足完整性要求
        /// </summary>
        /// <param name="testObs">一颗卫星的观测值数据</param>
        /// <param name="isAt">为true时高度角等于截止高度角也算在截止高度角之上</param>
        /// <param name="frequencyNum">频率个数</param>
        /// <returns>[0]:观测值完整且在截止高度角之上；[1]:观测值完整但在截止高度角之下</returns>
        public static bool[] TestCompleteOfObsFullRealtime(GnssObserv testObs, bool isAt, int frequencyNum)
        {
            // The tests are the same as in TestCompleteOfObsFull, except that the mask comes from
            // Param.RealtimedegElevationMask. File and real-time checks can therefore use
            // different cutoffs.
            bool[] isCopResult = new bool[2] { false, false };
            double limElevRad = Param.RealtimedegElevationMask * Math.PI / 180.0;
            double curElevRad = testObs.Ele;//卫星高度角
            bool isComplete = false;

            switch (frequencyNum)//如果是单频接收机，只关心L1载波的观测量和伪距观测值,不考虑L2和L5
            {
                case 1:
                    {
                        //伪距值应该不为零，且含有L1载波观测量,并且S1信号质量为好
                        isComplete = (testObs.P1 != 0.0 || testObs.C1 != 0) && testObs.L1 != 0.0 && testObs.S1 >= Param.minSNR;
                        break;
                    }
                case 2://如果是双频接收机，关心L1、L2载波的观测量和伪距观测值,并且信号质量为好
                    {
                        isComplete = (testObs.P1 != 0d || testObs.C1 != 0d) && testObs.L1 != 0.0 && testObs.P2 != 0.0
                          && testObs.L2 != 0.0 && testObs.S1 >= Param.minSNR && testObs.S2 >= Param.minSNR;
                        break;
                    }
                case 3://如果是三频接收机，关心L1、L2载波的观测量和伪距观测值以及L5载波的观测量和伪距观测值
                    {
                        isComplete = (testObs.P1 != 0.0 || testObs.C1 != 0.0) && testObs.L1 != 0.0 && testObs.L2 != 0.0
                          && testObs.P2 != 0.0 && testObs.P5 != 0.0 && testObs.L5 != 0.0 && testObs.S1 >= Param.minSNR
                          && testObs.S2 >= Param.minSNR && testObs.S5 >= Param.minSNR;
                        break;
                    }
            }
            if (isComplete)
            {
                if (isAt ? curElevRad >= limElevRad : curElevRad > limElevRad)
                {
                    isCopResult[0] = true;//观测值完整且在截止高度角之上
                }
                else
                {
                    isCopResult[1] = true;//观测值完整但在截止高度角之下
                }
            }
            return isCopResult;
        }

        /// <summary>
        /// GRIL/EJPT
        /// 按照简化格式检查每一颗卫星观测值是否满足连续性和完整性要求
        /// </summary>
        /// <param name="testObs">一颗卫星的观测值数据</param>
        /// <returns>TRUE:GPS双频数据；FALSE:其他</returns>
        public static bool TestCompleteOfObsLite(GnssObserv testObs)
        {
            // The result is true when a first-frequency pseudorange (P1 or C1), the P2 pseudorange
            // and both L1 and L2 phases are nonzero. Signal strength, elevation and the
            // satellite's system are not checked.
            bool isCopResult = false;

            if ((testObs.P1 != 0.0 || testObs.C1 != 0.0) && testObs.P2 != 0.0 && testObs.L1 != 0.0 && testObs.L2 != 0.0)
            {
                isCopResult = true;
            }
            return isCopResult;
        }

        /// <summary>
        /// 计算历元的卫星高度角大于EM卫星可能观测值的个数、可能卫星历元的个数、卫星记录个数和卫星观测值完整的个数
        /// </summary>
        /// <param name="StartT">起始时间</param>
        /// <param name="EndT">结束时间</param>
        /// <param name="dt">采样间隔</param>
        /// <param name="meanCoor">平均坐标</param>
        /// <param name="svDataList">卫星信息</param>
        /// <param name="possObsEM">卫星高度角大于EM</param>
        /// <param name="possObsAboveZero">卫星高度大于0</param>
        /// <param name="numOfCompleteObsEpoch">观测值完整历元个数</param>
        /// <param name="numOfCompleteObsAboveEM">卫星高度角大于EM卫星观测值完整的个数</param>
        /// <param name="possEpochNum">卫星历元的个数</param>
        /// <param name="missednum">卫星历元失去历元个数</param>
        /// <param name="greaterEMNumT">卫星高度角大于EM的总个数</param>
        /// <param name="withNavObs">有导航卫星的观测值</param>
        /// <param name="frequencyNum">频率</param>
        /// <param name="satSystems">卫星系统分类</param>
        /// <returns></returns>
        public static int GetPossObs(GPStime StartT, GPStime EndT, double dt, SpatialPosition meanCoor, out List<SvData> svDataList,
            out int possObsEM, out int possObsAboveZero, out int numOfCompleteObsEpoch, out int numOfCompleteObsAboveEM,
            out int possEpochNum,out int missednum,out int greaterEMNumT, List<EpochGnssObserv> withNavObs, int frequencyNum, int[] satSystems)
        {
            // Every out value starts at zero. sdList holds one SvData per PRN slot, at index
            // PRN-1, and a prn of -1 marks a slot that no enabled PRN reached.
            possObsEM = 0;
            possObsAboveZero = 0;
            numOfCompleteObsEpoch = 0;
            numOfCompleteObsAboveEM = 0;
            possEpochNum = 0;
            missednum = 0;
            greaterEMNumT = 0;
            svDataList = new List<SvData>();
            int maxSats = Constant.GNSS_MAXSATS;

            // The expected epoch count includes both ends; for example, StartT 0 s, EndT 3600 s
            // and dt 30 s give 3600/30 + 1 = 121 epochs. Convert.ToInt32 rounds the quotient to
            // the nearest integer, so a span that is not an exact multiple of dt still gives a
            // whole count.
            possEpochNum = System.Convert.ToInt32(Math.Abs((EndT - StartT) / dt)) + 1;
            int withNumOfEpoch = withNavObs.Count;

            GPStime bgTime = new GPStime(StartT.Week, StartT.Second);

            // bgTime is stepped back one interval because the epoch loop adds dt before using it,
            // so the first pass lands exactly on StartT.
            bgTime = bgTime - dt;

            SvData[] sdList = new SvData[maxSats];

            for (int i = 0; i < maxSats; i++)
            {
                sdList[i] = new SvData();
                sdList[i].prn= -1;
            }

            for (int i = 0; i < possEpochNum; i++)//遍历每一历元
            {
                // isFirst lets numOfCompleteObsEpoch grow at most once per expected epoch, on the
                // first satellite in that epoch found complete and at or above the cutoff.
                bool isFirst = true;//没有下一历元，非第一历元

                bgTime = bgTime + dt;
                for (int j = 1; j <= maxSats; j++)//遍历每一颗卫星
                {
                    if (satSystems[0] == 0 && IdentifyGpsSys(j))//如果排除gps并且是gps卫星
                    {
                        continue;
                    }
                    if (satSystems[1] == 0 && IdentifyGloSys(j))//如果排除glo并且是glo卫星
                    {
                        continue;
                    }
                    if (satSystems[2] == 0 && IdentifyCmpSys(j))//如果排除cmp并且是cmp卫星
                    {
                        continue;
                    }

                    // The slot's prn is set for every PRN of an enabled system, including ones
                    // never seen. The final filter therefore also needs numOfPossEM to drop
                    // satellites that had nothing possible.
                    sdList[j-1].prn =(short)j;
                    int flag = 0;//是否含有该卫星数据
                    // missed stays -1 when no recorded epoch matches bgTime. It becomes 0 when the
                    // epoch exists and 1 when that epoch also holds this PRN. Only a value of 0
                    // lets an orbit-visible satellite count as missed.
                    int missed = -1;//是否包含该测站的数据已经取得 GRIL/EJPT
                    // The search starts at list index i and walks backwards. When epochs are
                    // stored in time order on the dt grid and gaps only remove epochs, the record
                    // for expected epoch i is at index i or earlier. A later epoch just moves the
                    // search one index back. An exact match within 0.01 s or an earlier epoch ends
                    // the search.
                    for (int k = i; k >= 0; k--)//从下一历元往前遍历，直到取得那颗卫星的数据  从后往前
                    {
                        // When the list is empty, or bgTime is more than a microsecond past the
                        // last recorded epoch, no search is done. The satellite then falls through
                        // to the orbit check with missed at -1, so trailing epochs count as
                        // possible but not as missed.
                        if (withNumOfEpoch == 0 || bgTime >= withNavObs[withNavObs.Count - 1].epochTime && Math.Abs(bgTime -
                          withNavObs[withNavObs.Count - 1].epochTime) > 0.000001)//如果测试时刻大于最后一个时间段的时间，那么直接结束测试
                        {
                            break;
                        }

                        // Clamping k keeps the index inside the list when there are fewer records
                        // than expected epochs. For example, expected epoch 120 with 100 records
                        // starts the search at index 99.
                        if (k >= withNumOfEpoch)
                        {
                            k = withNumOfEpoch - 1;
                        }

                        EpochGnssObserv test = withNavObs[k];//存储偶当前历元的数据
                        GPStime curEpoch = test.epochTime;
                        if (Math.Abs(curEpoch - bgTime) <= 0.01)//如果现有数据的时间和遍历时间一致
                        {
                            missed = 0;
                            for (int k1 = 0; k1 < test.obsnum; k1++)//某一颗卫星当前历元中的每一个观测量
                            {
                                if (test.GnssObservN[k1].Prn == j)//历元包含某一卫星观测值
                                {
                                    flag = 1;//是否包含该卫星数据已经取到
                                    missed = 1;

                                    // The first test, where a tie counts as above, feeds the
                                    // per-epoch count. The second, where a tie counts as below,
                                    // feeds the per-satellite counts and the elevation range. An
                                    // observation exactly at the mask therefore adds to the epoch
                                    // count only.
                                    bool[] num = TestCompleteOfObsFull(test.GnssObservN[k1], true, frequencyNum);

                                    if (isFirst && num[0])//num[0]=true，说明观测值完整且在截止高度角之上
                                    {
                                        numOfCompleteObsEpoch++;//完整观测值的历元
                                        isFirst = false;
                                    }

                                    bool[] num1 = TestCompleteOfObsFull(test.GnssObservN[k1], false, frequencyNum);
                                    // val comes from General.TestAboveElevation, a separate rule
                                    // from the mask test inside TestCompleteOfObsFull. It controls
                                    // the missing-signal tallies and whether the observation
                                    // counts as possible.
                                    bool val = General.TestAboveElevation(test.GnssObservN[k1].Ele);

                                    if (num1[0])//num1[0]=true，说明观测值完整且在截止高度角之上
                                    {
                                        numOfCompleteObsAboveEM++;//统计历元在高度截止角之上的卫星完整的观测值

                                        sdList[j - 1].numOfCompleteEM++;

                                        // A minElev of 0 means unset, so the first complete
                                        // observation seeds it and later ones can only lower it.
                                        // All elevations are stored in degrees, converted from the
                                        // radians held in Ele.
                                        if (sdList[j - 1].minElev == 0)
                                        {
                                            sdList[j - 1].minElev = (float)(test.GnssObservN[k1].Ele * 180.0 / Math.PI);
                                        }

                                        if (sdList[j - 1].minElev > test.GnssObservN[k1].Ele * 180.0 / Math.PI)
                                        {
                                            sdList[j - 1].minElev = (float)(test.GnssObservN[k1].Ele * 180.0 / Math.PI);
                                        }

                                        if (sdList[j - 1].maxElev < test.GnssObservN[k1].Ele * 180.0 / Math.PI)
                                        {
                                            sdList[j - 1].maxElev = (float)(test.GnssObservN[k1].Ele * 180.0 / Math.PI);
                                        }

                                        // aveElev collects a sum here, and the caller divides it
                                        // by numOfCompleteEM.
                                        sdList[j - 1].aveElev += (float)(test.GnssObservN[k1].Ele * 180.0 / Math.PI);
                                    }
                                    // First-frequency data count as missing when both pseudoranges
                                    // are zero or the phase is zero. Second-frequency data count
                                    // as missing only when both P2 and L2 are zero. These tallies
                                    // are kept only for observations that val accepts.
                                    if ((test.GnssObservN[k1].P1 == 0.0 && test.GnssObservN[k1].C1 == 0.0)
                                      || test.GnssObservN[k1].L1 == 0.0)
                                    {
                                        if (val)
                                        {
                                            sdList[j - 1].numOfActualL1++;//缺失的L1观测量
                                        }
                                    }
                                    if ((test.GnssObservN[k1].P2 == 0.0) && test.GnssObservN[k1].L2 == 0.0)
                                    {
                                        if (val)
                                        {
                                            sdList[j - 1].numOfActualL2++;//缺失的L2观测量
                                        }
                                    }

                                    // An observation that val rejects is left out of the possible
                                    // counts. flag is already 1, so the orbit check below is
                                    // skipped for it as well.
                                    if (!val)
                                    {
                                        break;
                                    }

                                    // A recorded observation that passes val counts once as
                                    // recorded above the mask (greaterEMNum) and once as possible
                                    // (numOfPossEM). The break after the observation loop then
                                    // ends the backward search for this PRN.
                                    greaterEMNumT++;
                                    sdList[j - 1].greaterEMNum++;//记录可能观测值个数  sdList[j-1]为某颗卫星的统计结果
                                    possObsEM++;
                                    sdList[j - 1].numOfPossEM++;
                                    break;
                                }
                            }
                            break;
                        }
                        else if (curEpoch <= bgTime && Math.Abs(curEpoch - bgTime) > 0.000001)
                        {
                            flag = 0;//已遍历到当前时刻之前的历元
                            break;
                        }
                    }

                    // A satellite recorded at bgTime needs no orbit check. In every other case,
                    // the satellite's computed position decides whether it should have been seen.
                    if (flag == 1)
                    {
                        continue;
                    }

                    if (flag != 0)
                    {
                        continue;
                    }
                    bool testUp;
                    SpatialPosition spaPos;
                    double spaCLockBias;
                    // GetSingleEpochSatPos gives the satellite position at bgTime. When it returns
                    // false, the satellite adds to no count for this epoch.
                    testUp = General.GetSingleEpochSatPos(bgTime, j, out spaPos, out spaCLockBias);

                    if (testUp)
                    {
                        double azi = 0.0;
                        double elev = 0.0;

                        // Elevation is found from the computed position and the station's mean
                        // coordinate. A satellite above the mask counts as possible, and also as
                        // missed when the epoch was recorded without it. possObsAboveZero counts
                        // only unrecorded satellites predicted above the horizon, whatever the
                        // mask.
                        General.GetArcEleAndAzi(spaPos, meanCoor, ref elev, ref azi);

                        if (General.TestAboveElevation(elev))
                        {
                            possObsEM++;
                            sdList[j - 1].numOfPossEM++;
                            if (missed == 0)
                            {
                                missednum++;
                            }
                        }
                        if (elev > 0.0)
                        {
                            possObsAboveZero++;
                        }
                    }
                }
            }
            // Only PRNs with at least one possible observation above the mask reach svDataList, in
            // PRN order.
            for (int i = 0; i < maxSats; i++)
            {
                if(sdList[i].prn!=-1 && sdList[i].numOfPossEM !=0 )
                {
                    svDataList.Add(sdList[i]);
                }

            }

            return 1;
        }

        /// <summary>
        /// 计算历元的卫星高度角大于EM卫星可能观测值的个数、可能卫星历元的个数、卫星记录个数和卫星观测值完整的个数
        /// </summary>
        /// <param name="StartT">起始时间</param>
        /// <param name="EndT">结束时间</param>
        /// <param name="dt">采样间隔</param>
        /// <param name="meanCoor">平均坐标</param>
        /// <param name="svDataList">卫星信息</param>
        /// <param name="possObsEM">卫星高度角大于EM</param>
        /// <param name="possObsAboveZero">卫星高度大于0</param>
        /// <param name="numOfCompleteObsEpoch">观测值完整历元个数</param>
        /// <param name="numOfCompleteObsAboveEM">卫星高度角大于EM卫星观测值完整的个数</param>
        /// <param name="possEpochNum">卫星历元的个数</param>
        /// <param name="missednum">卫星历元失去历元个数</param>
        /// <param name="greaterEMNumT">卫星高度角大于EM的总个数</param>
        /// <param name="withNavObs">有导航卫星的观测值</param>
        /// <param name="gpsFrequencyNum">GPS系统频率</param>
        /// <param name="cmpFrequencyNum">BDS系统频率</param>
        /// <param name="gloFrequencyNum">GLONASS系统频率</param>
        /// <param name="galFrequencyNum">Galileo系统频率</param>
        /// <param name="satSystems">卫星系统分类</param>
        /// <returns></returns>
        public static int GetTriPossObs(GPStime StartT, GPStime EndT, double dt, SpatialPosition meanCoor, out List<SvData> svDataList,
            out int possObsEM, out int possObsAboveZero, out int numOfCompleteObsEpoch, out int numOfCompleteObsAboveEM,
            out int possEpochNum,out int missednum,out int greaterEMNumT, List<EpochGnssObserv> withNavObs,
            int gpsFrequencyNum, int cmpFrequencyNum, int gloFrequencyNum, int galFrequencyNum, int[] satSystems)
        {
            possObsEM = 0;
            possObsAboveZero = 0;
            numOfCompleteObsEpoch = 0;
            numOfCompleteObsAboveEM = 0;
            greaterEMNumT = 0;
            possEpochNum = 0;
            missednum = 0;
            svDataList = new List<SvData>();
            int maxSats = Constant.GNSS_MAXSATS;

            possEpochNum = System.Convert.ToInt32(Math.Abs((EndT - StartT) / dt)) + 1;
            int withNumOfEpoch = withNavObs.Count;

            GPStime bgTime = new GPStime(StartT.Week, StartT.Second);

            bgTime = bgTime - dt;
            SvData[] sdList = new SvData[maxSats];//用于存储qc数据，维度为当前数据的卫星数

            for (int i = 0; i < maxSats; i++)
            {
                sdList[i] = new SvData();
                sdList[i].prn= -1;
            }

            // The epoch and PRN loops follow GetPossObs. The differences are the Galileo filter, a
            // frequency count chosen per system, and an extra tally for missing L5.
            for (int i = 0; i < possEpochNum; i++)//遍历每一个历元
            {
                bool isFirst = true;//没有下一历元，非第一历元

                bgTime = bgTime + dt;
                for (int j = 1; j <= maxSats; j++)//遍历每一颗卫星
                {
                    if (satSystems[0] == 0 && IdentifyGpsSys(j))//如果排除gps并且是gps卫星
                    {
                        continue;
                    }
                    if (satSystems[1] == 0 && IdentifyGloSys(j))//如果排除glo并且是glo卫星
                    {
                        continue;
                    }
                    if (satSystems[2] == 0 && IdentifyCmpSys(j))//如果排除cmp并且是cmp卫星
                    {
                        continue;
                    }
                    if (satSystems[3] == 0 && IdentifyGalSys(j))//如果排除gal并且是gal卫星
                    {
                        continue;
                    }
                    sdList[j-1].prn =(short)j;
                    int flag = 0;//是否含有该卫星数据
                    int missed = -1;//是否包含该测站的数据已经取得 GRIL/EJPT
                    for (int k = i; k >= 0; k--)//从下一历元往前遍历，直到取得那颗卫星的数据  从后往前
                    {
                        if (withNumOfEpoch == 0 || bgTime >= withNavObs[withNavObs.Count - 1].epochTime && Math.Abs(bgTime -
                          withNavObs[withNavObs.Count - 1].epochTime) > 0.000001)//如果测试时刻大于最后一个时间段的时间，那么直接结束测试
                        {
                            break;
                        }

                        if (k >= withNumOfEpoch)
                        {
                            k = withNumOfEpoch - 1;
                        }

                        EpochGnssObserv test = withNavObs[k];//存储偶当前历元的数据
                        GPStime curEpoch = test.epochTime;
                        if (Math.Abs(curEpoch - bgTime) <= 0.01)//如果现有数据的时间和遍历时间一致
                        {
                            missed = 0;
                            for (int k1 = 0; k1 < test.obsnum; k1++)//某一颗卫星当前历元中的每一个观测量
                            {
                                if (test.GnssObservN[k1].Prn == j)//历元包含某一卫星观测值
                                {
                                    flag = 1;//是否包含该卫星数据已经取到
                                    missed = 1;
                                    // tempF is the frequency count for this PRN's system, checked
                                    // in the order GPS, BDS, GLONASS, Galileo. A PRN in none of
                                    // these ranges keeps 0, which makes TestCompleteOfObsFull
                                    // report it incomplete.
                                    int tempF = 0;
                                    if(IdentifyGpsSys(j))
                                    {
                                        tempF = gpsFrequencyNum;
                                    }
                                    else if(IdentifyCmpSys(j))
                                    {
                                        tempF = cmpFrequencyNum;
                                    }
                                    else if(IdentifyGloSys(j))
                                    {
                                        tempF = gloFrequencyNum;
                                    }
                                    else if(IdentifyGalSys(j))
                                    {
                                        tempF = galFrequencyNum;
                                    }

                                    bool[] num = TestCompleteOfObsFull(test.GnssObservN[k1], true, tempF);

                                    if (isFirst && num[0])//num[0]=true，说明观测值完整且在截止高度角之上
                                    {
                                        numOfCompleteObsEpoch++;//完整观测值的历元
                                        isFirst = false;
                                    }

                                    bool[] num1 = TestCompleteOfObsFull(test.GnssObservN[k1], false, tempF);
                                    bool val = General.TestAboveElevation(test.GnssObservN[k1].Ele);

                                    if (num1[0])//num1[0]=true，说明观测值完整且在截止高度角之上
                                    {
                                        numOfCompleteObsAboveEM++;//统计历元在高度截止角之上的卫星完整的观测值

                                        sdList[j - 1].numOfCompleteEM++;

                                            if (sdList[j - 1].minElev == 0)
                                        {
                                            sdList[j - 1].minElev = (float)(test.GnssObservN[k1].Ele * 180.0 / Math.PI);
                                        }

                                        if (sdList[j - 1].minElev > test.GnssObservN[k1].Ele * 180.0 / Math.PI)
                                        {
                                            sdList[j - 1].minElev = (float)(test.GnssObservN[k1].Ele * 180.0 / Math.PI);
                                        }

                                        if (sdList[j - 1].maxElev < test.GnssObservN[k1].Ele * 180.0 / Math.PI)
                                        {
                                            sdList[j - 1].maxElev = (float)(test.GnssObservN[k1].Ele * 180.0 / Math.PI);
                                        }

                                            sdList[j - 1].aveElev += (float)(test.GnssObservN[k1].Ele * 180.0 / Math.PI);
                                    }
                                    if ((test.GnssObservN[k1].P1 == 0.0 && test.GnssObservN[k1].C1 == 0.0)
                                        || test.GnssObservN[k1].L1 == 0.0)
                                    {
                                        if (val)
                                        {
                                            sdList[j - 1].numOfActualL1++;//缺失的L1观测量
                                        }
                                    }
                                    if ((test.GnssObservN[k1].P2 == 0.0) && test.GnssObservN[k1].L2 == 0.0)
                                    {
                                        if (val)
                                        {
                                            sdList[j - 1].numOfActualL2++;//缺失的L2观测量
                                        }
                                    }
                                    // Missing L5, meaning both P5 and L5 are zero, is counted in
                                    // numOfActualL3, which the caller treats as the third signal.
                                    if ((test.GnssObservN[k1].P5 == 0.0) && test.GnssObservN[k1].L5 == 0.0)
                                    {
                                        if (val)
                                        {
                                            sdList[j - 1].numOfActualL3++;//缺失的L5观测量
                                        }
                                    }
                                    if (!val)
                                    {
                                        break;
                                    }
                                    greaterEMNumT++;
                                    sdList[j - 1].greaterEMNum++;//记录可能观测值个数  sdList[j-1]为某颗卫星的统计结果
                                    possObsEM++;
                                    sdList[j - 1].numOfPossEM++;
                                    break;
                                }
                            }
                            break;
                        }
                        else if (curEpoch <= bgTime && Math.Abs(curEpoch - bgTime) > 0.000001)
                        {
                            flag = 0;//已遍历到当前时刻之前的历元
                            break;
                        }
                    }

                    if (flag == 1)
                    {
                        continue;
                    }

                    if (flag != 0)
                    {
                        continue;
                    }
                    bool testUp;
                    SpatialPosition spaPos;
                    double spaCLockBias;
                    // Possible, missed and above-horizon counts are derived from the orbit in the
                    // same way as in GetPossObs.
                    testUp = General.GetSingleEpochSatPos(bgTime, j, out spaPos, out spaCLockBias);
                    if (testUp)
                    {
                        double azi = 0.0;
                        double elev = 0.0;

                        General.GetArcEleAndAzi(spaPos, meanCoor, ref elev, ref azi);

                        if (General.TestAboveElevation(elev))
                        {
                            possObsEM++;
                            sdList[j - 1].numOfPossEM++;
                            if (missed == 0)
                            {
                                missednum++;
                            }
                        }
                        if (elev > 0.0)
                        {
                            possObsAboveZero++;
                        }
                    }
                }
            }
            for (int i = 0; i < maxSats; i++)
            {
                if (sdList[i].prn!=-1 && sdList[i].numOfPossEM != 0)
                {
                    svDataList.Add(sdList[i]);
                }

            }

            return 1;
        }

        /// <summary>
        /// 实时
        /// </summary>
        /// <param name="StartT">起始时间</param>
        /// <param name="EndT">结束时间</param>
        /// <param name="dt">采样间隔</param>
        /// <param name="meanCoor">平均坐标</param>
        /// <param name="svDataList">卫星信息</param>
        /// <param name="possObsEM">卫星高度角大于EM</param>
        /// <param name="possObsAboveZero">卫星高度大于0</param>
        /// <param name="numOfCompleteObsEpoch">观测值完整历元个数</param>
        /// <param name="numOfCompleteObsAboveEM">卫星高度角大于EM卫星观测值完整的个数</param>
        /// <param name="possEpochNum">卫星历元的个数</param>
        /// <param name="missednum">卫星历元失去历元个数</param>
        /// <param name="greaterEMNumT">卫星高度角大于EM的总个数</param>
        /// <param name="withNavObs">有导航卫星的观测值</param>
        /// <param name="gpsFrequencyNum">GPS系统频率</param>
        /// <param name="cmpFrequencyNum">BDS系统频率</param>
        /// <param name="gloFrequencyNum">GLONASS系统频率</param>
        /// <param name="satSystems">卫星系统分类</param>
        /// <param name="qcpar">存储已经处理过的历元个数等信息</param>
        /// <returns></returns>
        public static int GetTriPossObsToRealTime(GPStime StartT, GPStime EndT, double dt, SpatialPosition meanCoor, out List<SvData> svDataList,
            out int possObsEM, out int possObsAboveZero, out int numOfCompleteObsEpoch, out int numOfCompleteObsAboveEM,
            out int possEpochNum, out int missednum,out int greaterEMNumT, List<EpochGnssObserv> withNavObs,
            int gpsFrequencyNum, int cmpFrequencyNum, int gloFrequencyNum, int[] satSystems, Qcparameter qcpar)
        {
            possObsEM = 0;
            possObsAboveZero = 0;
            numOfCompleteObsEpoch = 0;
            numOfCompleteObsAboveEM = 0;
            possEpochNum = 0;
            missednum = 0;
            greaterEMNumT = 0;
            svDataList = new List<SvData>();
            /*气象器完整率和数据完整率的maxsats不一样*/
            int maxSats = Constant.GNSS_MAXSATS;
            // possEpochNum is computed from this batch's times, but the caller does not use it;
            // the caller derives the epoch count from qcpar.StartT instead.
            possEpochNum = System.Convert.ToInt32(Math.Abs((EndT - StartT) / dt)) + 1;
            int withNumOfEpoch = withNavObs.Count;
            // With no epochs there is nothing to count, and the expected epoch stays.
            if (withNumOfEpoch == 0)
            {
                return 1;
            }

            // The expected epoch comes from qcpar, not from StartT. The stored epoch of the first
            // enabled system, checked in the order GPS, GLONASS, BDS, is moved on by dt and copied
            // into bgTime. For example, a stored 100 s with dt 1 makes 101 s the expected epoch.
            // Only that one stored time advances, so the same flag priority must hold on every
            // call.
            GPStime bgTime;
            if (satSystems[0] == 1)
            {
                qcpar.StartEpochGPSTime += dt;
                bgTime = new GPStime(qcpar.StartEpochGPSTime.Week, qcpar.StartEpochGPSTime.Second);
            }
            else if (satSystems[1] == 1)
            {
                qcpar.StartEpochGLOTime += dt;
                bgTime = new GPStime(qcpar.StartEpochGLOTime.Week, qcpar.StartEpochGLOTime.Second);
            }
            else
            {
                qcpar.StartEpochCMPTime += dt;
                bgTime = new GPStime(qcpar.StartEpochCMPTime.Week, qcpar.StartEpochCMPTime.Second);
            }

            //获取头文件信息
            EpochGnssObserv it = withNavObs[0];
            // Only the first epoch of withNavObs is examined here, and the rest of the batch is
            // read only by GetTriSNRToRealTime.
            GPStime curEpoch = it.epochTime;

            // b_isMissD is set when the received epoch and the expected epoch differ by 0.01 s or
            // more, meaning one or more epochs were skipped since the last call.
            bool b_isMissD = false;
            //遍历历元得到qc数据
            for (int i = 1; i <= maxSats; i++)
            {
                //bgTime为计算出来的历元时间，与文件时间对比，判断是否有丢失历元
                if (Math.Abs(curEpoch - bgTime) >= 0.01)
                {
                    //实时遍历串口得到当前历元在数据头文件后面的，循环不了，考虑加上该历元
                    b_isMissD = true;
                }
                if (satSystems[0] == 0 && IdentifyGpsSys(i))//如果排除gps并且是gps卫星
                {
                    continue;
                }
                if (satSystems[1] == 0 && IdentifyGloSys(i))//如果排除glo并且是glo卫星
                {
                    continue;
                }
                if (satSystems[2] == 0 && IdentifyCmpSys(i))//如果排除cmp并且是cmp卫星
                {
                    continue;
                }
                //判断是否图表里面是否放了,初始化索引的tempSvData
                if (qcpar.tempSvDataToRealTime[i - 1] == null)
                {
                    qcpar.tempSvDataToRealTime[i - 1] = new SvData();
                }
                // Records are kept in qcpar.tempSvDataToRealTime at index PRN-1 and created on
                // first use, so their counts carry over from call to call.
                qcpar.tempSvDataToRealTime[i - 1].prn = (short)i;
                int flag = 0;//是否含有该卫星数据
                int missed = -1;//是否包含该测站的数据已经取得 

                if (withNumOfEpoch == 0)
                {
                    break;
                }

                // missed is set to 0 for every PRN, because an epoch always exists here. A
                // satellite absent from that epoch but visible by orbit is therefore always
                // counted as missed.
                missed = 0;
                for (int k1 = 0; k1 < it.obsnum; k1++)
                {
                    //通过头文件里的obs[]，里面的编号
                    if (it.GnssObservN[k1].Prn == i)//历元包含某一卫星观测值
                    {
                        flag = 1;//是否包含该卫星数据已经取到
                        missed = 1;
                        int tempF = 0;
                        if (IdentifyGpsSys(i))
                        {
                            tempF = gpsFrequencyNum;
                        }
                        else if (IdentifyCmpSys(i))
                        {
                            tempF = cmpFrequencyNum;
                        }
                        else if (IdentifyGloSys(i))
                        {
                            tempF = gloFrequencyNum;
                        }
                        // Only the test where a tie counts as below is used, and
                        // numOfCompleteObsEpoch is never incremented in this path; the caller
                        // takes that figure from qcpar.CoorCount.
                        bool[] num = TestCompleteOfObsFullRealtime(it.GnssObservN[k1], false, tempF);


                        // val uses the real-time elevation rule. As in the file paths, it controls
                        // the missing tallies and the possible counts.
                        bool val = General.TestAboveElevationRealtime(it.GnssObservN[k1].Ele);

                        if (num[0])//num[0]=true，说明观测值完整且在截止高度角之上
                        {
                            numOfCompleteObsAboveEM++;//统计历元在高度截止角之上的卫星完整的观测值

                            // numOfCompleteEM is incremented before the running-mean update, so
                            // the divisor there is at least 1. For example, a mean of 20 over two
                            // values plus a third value of 26 gives 20 + (26 − 20)/3 = 22.
                            qcpar.tempSvDataToRealTime[i - 1].numOfCompleteEM++;

                            if (qcpar.tempSvDataToRealTime[i - 1].minElev == 0)
                            {
                                qcpar.tempSvDataToRealTime[i - 1].minElev = (float)(it.GnssObservN[k1].Ele * 180.0 / Math.PI);
                            }

                            if (qcpar.tempSvDataToRealTime[i - 1].minElev > it.GnssObservN[k1].Ele * 180.0 / Math.PI)
                            {
                                qcpar.tempSvDataToRealTime[i - 1].minElev = (float)(it.GnssObservN[k1].Ele * 180.0 / Math.PI);
                            }

                            if (qcpar.tempSvDataToRealTime[i - 1].maxElev < it.GnssObservN[k1].Ele * 180.0 / Math.PI)
                            {
                                qcpar.tempSvDataToRealTime[i - 1].maxElev = (float)(it.GnssObservN[k1].Ele * 180.0 / Math.PI);
                            }

                            // The live path keeps a running mean, since the SvData lives on in qcpar
                            // across calls.
                            qcpar.tempSvDataToRealTime[i - 1].aveElev += ((float)(it.GnssObservN[k1].Ele * 180.0 / Math.PI) - qcpar.tempSvDataToRealTime[i - 1].aveElev)
                                / qcpar.tempSvDataToRealTime[i - 1].numOfCompleteEM;
                        }
                        if ((it.GnssObservN[k1].P1 == 0.0 && it.GnssObservN[k1].C1 == 0.0)
                            || it.GnssObservN[k1].L1 == 0.0)
                        {
                            if (val)
                            {
                                qcpar.tempSvDataToRealTime[i - 1].numOfActualL1++;//缺失的L1观测量
                            }
                        }
                        if ((it.GnssObservN[k1].P2 == 0.0) && it.GnssObservN[k1].L2 == 0.0)
                        {
                            if (val)
                            {
                                qcpar.tempSvDataToRealTime[i - 1].numOfActualL2++;//缺失的L2观测量
                            }
                        }
                        if ((it.GnssObservN[k1].P5 == 0.0) && it.GnssObservN[k1].L5 == 0.0)
                        {
                            if (val)
                            {
                                qcpar.tempSvDataToRealTime[i - 1].numOfActualL3++;//缺失的L5观测量
                            }
                        }
                        if (!val)
                        {
                            break;
                        }

                        greaterEMNumT++;
                        qcpar.tempSvDataToRealTime[i - 1].greaterEMNum++;//记录可能观测值个数
                        possObsEM++;
                        qcpar.tempSvDataToRealTime[i - 1].numOfPossEM++;
                        break;

                    }

                }
                // A PRN missing from the epoch is placed by orbit at the received epoch time
                // curEpoch, not at bgTime.
                if (flag != 1)
                {
                    if (flag != 0)
                    {
                        continue;
                    }
                    bool testUp;
                    SpatialPosition spaPos;
                    double spaCLockBias;
                    testUp = General.GetSingleEpochSatPosRealTime(curEpoch, i, out spaPos, out spaCLockBias);//当前时刻各卫星的星历数据
                    if (testUp)
                    {
                        double azi = 0.0;
                        double elev = 0.0;

                        General.GetArcEleAndAzi(spaPos, meanCoor, ref elev, ref azi);//由x，y，z得到高度角、方位角

                        if (General.TestAboveElevationRealtime(elev))//高度角在截止高度角之上
                        {
                            possObsEM++;
                            qcpar.tempSvDataToRealTime[i - 1].numOfPossEM++;
                            if (missed == 0)
                            {
                                missednum++;
                            }
                        }
                        if (elev > 0.0)
                        {
                            possObsAboveZero++;
                        }
                    }
                }
            }

            // After a gap, the number of skipped epochs is measured from the expected time, and
            // the stored epoch jumps to curEpoch so that the next call expects curEpoch plus dt.
            if (b_isMissD)
            {
                double missEpochs = 0;
                if (satSystems[0] == 1)
                {
                    missEpochs = System.Convert.ToInt32(Math.Abs((curEpoch - qcpar.StartEpochGPSTime) / dt)) + 1;
                    qcpar.StartEpochGPSTime = new GPStime(curEpoch.Week, curEpoch.Second);
                }
                else if (satSystems[1] == 1)
                {
                    missEpochs = System.Convert.ToInt32(Math.Abs((curEpoch - qcpar.StartEpochGLOTime) / dt)) + 1;
                    qcpar.StartEpochGLOTime = new GPStime(curEpoch.Week, curEpoch.Second);
                }
                else
                {
                    missEpochs = System.Convert.ToInt32(Math.Abs((curEpoch - qcpar.StartEpochCMPTime) / dt)) + 1;
                    qcpar.StartEpochCMPTime = new GPStime(curEpoch.Week, curEpoch.Second);
                }
                // The decrement removes the received epoch itself, which the loop above already
                // handled. For example, with expected 100 s, received 103 s and dt 1 s, (103 −
                // 100)/1 + 1 = 4, minus 1 gives 3, and bgTime then walks through 100, 101 and 102.
                missEpochs--;
                // For each skipped epoch, every enabled PRN is placed by orbit at bgTime. One
                // above the mask counts as both possible and missed, since nothing was received
                // for it.
                for (int i = 0; i < missEpochs; i++)
                {
                    //遍历历元得到qc数据
                    for (int j = 1; j <= maxSats; j++)
                    {
                        if (satSystems[0] == 0 && IdentifyGpsSys(j))//如果排除gps并且是gps卫星
                        {
                            continue;
                        }
                        if (satSystems[1] == 0 && IdentifyGloSys(j))//如果排除glo并且是glo卫星
                        {
                            continue;
                        }
                        if (satSystems[2] == 0 && IdentifyCmpSys(j))//如果排除cmp并且是cmp卫星
                        {
                            continue;
                        }
                        //防止这颗卫星在上面的历元没遍历到，这里会报空
                        if (qcpar.tempSvDataToRealTime[j - 1] == null)
                        {
                            qcpar.tempSvDataToRealTime[j - 1] = new SvData();
                        }
                        qcpar.tempSvDataToRealTime[j - 1].prn = (short)j;

                        bool testTp;
                        SpatialPosition spaPos;
                        double spaCLockBias;
                        testTp = General.GetSingleEpochSatPosRealTime(bgTime, j, out spaPos, out spaCLockBias);
                        if (testTp)
                        {
                            double azi = 0.0;
                            double elev = 0.0;

                            General.GetArcEleAndAzi(spaPos, meanCoor, ref elev, ref azi);

                            if (General.TestAboveElevationRealtime(elev))
                            {
                                possObsEM++;
                                qcpar.tempSvDataToRealTime[j - 1].numOfPossEM++;
                                missednum++;
                            }
                            if (elev > 0.0)
                            {
                                possObsAboveZero++;
                            }
                        }
                    }
                    bgTime += dt;
                }
            }

            // The returned list holds the qcpar records themselves, in PRN order, for enabled
            // systems with at least one possible observation. Changes the caller makes to them
            // therefore persist into the next call.
            for (int i = 1; i <= maxSats; i++)
            {
                if (satSystems[0] == 0 && IdentifyGpsSys(i))//如果排除gps并且是gps卫星
                {
                    continue;
                }
                if (satSystems[1] == 0 && IdentifyGloSys(i))//如果排除glo并且是glo卫星
                {
                    continue;
                }
                if (satSystems[2] == 0 && IdentifyCmpSys(i))//如果排除cmp并且是cmp卫星
                {
                    continue;
                }

                if (qcpar.tempSvDataToRealTime[i - 1] != null && qcpar.tempSvDataToRealTime[i - 1].prn != 0 && qcpar.tempSvDataToRealTime[i - 1].numOfPossEM != 0)
                {
                    svDataList.Add(qcpar.tempSvDataToRealTime[i - 1]);
                }
            }

            return 1;
        }

        /// <summary>
        /// 计算SNR
        /// </summary>
        /// <param name="withNavObs">有导航卫星的观测值</param>
        /// <param name="snr">SNR信息</param>
        /// <param name="satSystems">卫星系统分类</param>
        /// <returns></returns>
        public static int GetSNR(List<EpochGnssObserv> withNavObs, out SnrInfo snr, int[] satSystems)
        {
            // snr is a new SnrInfo on each call, so nothing carries over between calls.
            // Observations are split at snr.degThreshold, 30 degrees, into bin 0 below it and bin
            // 1 at or above it, with Ele converted from radians. A signal strength of 0 or less
            // counts as absent and joins neither the sums nor the counts.
            int num = withNavObs.Count;//历元个数
            snr = new SnrInfo();
            snr.degThreshold = 30;

            double val = 0.0;
            double val1 = 0.0;
            double val2 = 0.0;
            double val3 = 0.0;

            for (int i = 0; i < num; i++)
            {
                EpochGnssObserv epochN = withNavObs[i];//每一历元的卫星观测值列表

                for (int j = epochN.obsnum, j1 = 0; j1 < j; j1++)//遍历该历元的所有卫星，维度为卫星的数量
                {
                    int j2 = epochN.GnssObservN[j1].Prn;
                    if (satSystems[0] == 0 && IdentifyGpsSys(j2))
                    {
                        continue;
                    }
                    if (satSystems[1] == 0 && IdentifyGloSys(j2))
                    {
                        continue;
                    }
                    if (satSystems[2] == 0 && IdentifyCmpSys(j2))
                    {
                        continue;
                    }
                    double num1 = epochN.GnssObservN[j1].Ele * 180.0 / Math.PI;
                    if (num1 < snr.degThreshold)
                    {
                        if (epochN.GnssObservN[j1].S1 > 0.0)
                        {
                            snr.snr1[0] += epochN.GnssObservN[j1].S1;//按高度角分组累加snr1
                            snr.snrCount1[0]++;
                        }
                        if (epochN.GnssObservN[j1].S2 > 0.0)
                        {
                            snr.snr2[0] += epochN.GnssObservN[j1].S2;
                            snr.snrCount2[0]++;
                        }
                    }
                    else if (num1 >= snr.degThreshold)
                    {
                        if (epochN.GnssObservN[j1].S1 > 0.0)
                        {
                            snr.snr1[1] += epochN.GnssObservN[j1].S1;//按高度角分组累加snr1
                            snr.snrCount1[1]++;
                        }
                        if (epochN.GnssObservN[j1].S2 > 0.0)
                        {
                            snr.snr2[1] += epochN.GnssObservN[j1].S2;
                            snr.snrCount2[1]++;
                        }
                    }
                }
            }
            // The per-bin sums are first added into val2 and val3, and then each bin is divided
            // into its mean. val2 and val3 end up as the mean over both bins, weighted by count.
            for (int i = 0; i < 2; i++)
            {
                if (snr.snrCount1[i] > 0)
                {
                    val2 += snr.snr1[i];
                    snr.snr1[i] /= snr.snrCount1[i];
                }
                if (snr.snrCount2[i] > 0)
                {
                    val3 += snr.snr2[i];
                    snr.snr2[i] /= snr.snrCount2[i];
                }
            }

            if ((snr.snrCount1[0] + snr.snrCount1[1]) > 0)
            {
                val2 = val2 / (snr.snrCount1[0] + snr.snrCount1[1]);
            }
            if ((snr.snrCount2[0] + snr.snrCount2[1]) > 0)
            {
                val3 = val3 / (snr.snrCount2[0] + snr.snrCount2[1]);
            }
            // A second pass sums squared deviations from the overall mean, which gives a
            // population standard deviation. For example, S1 values of 40 at 20 degrees and 44 and
            // 48 above 30 degrees give bin means 40 and 46, an overall mean of 44, squared
            // deviations 16, 0 and 16, and a sigma of sqrt(32/3) ≈ 3.27.
            for (int i = 0; i < num; i++)
            {
                EpochGnssObserv epochN = withNavObs[i];

                for (int j = epochN.obsnum, j1 = 0; j1 < j; j1++)
                {
                    // The second pass applies the same system filter as the first, so the
                    // deviations cover exactly the values that were counted.
                    int j2 = epochN.GnssObservN[j1].Prn;
                    if (satSystems[0] == 0 && IdentifyGpsSys(j2))
                    {
                        continue;
                    }
                    if (satSystems[1] == 0 && IdentifyGloSys(j2))
                    {
                        continue;
                    }
                    if (satSystems[2] == 0 && IdentifyCmpSys(j2))
                    {
                        continue;
                    }
                    if (epochN.GnssObservN[j1].S1 > 0.0)
                    {
                        val += Math.Pow(epochN.GnssObservN[j1].S1 - val2, 2.0);//累加snr1与均值之差的平方
                    }
                    if (epochN.GnssObservN[j1].S2 > 0.0)
                    {
                        val1 += Math.Pow(epochN.GnssObservN[j1].S2 - val3, 2.0);//累加snr2与均值之差的平方
                    }
                }
            }
            // With no positive values, the sums stay 0 and so does the sigma.
            if ((snr.snrCount1[0] + snr.snrCount1[1]) > 0)
            {
                val = Math.Sqrt(val / (snr.snrCount1[0] + snr.snrCount1[1]));
            }
            if ((snr.snrCount2[0] + snr.snrCount2[1]) > 0)
            {
                val1 = Math.Sqrt(val1 / (snr.snrCount2[0] + snr.snrCount2[1]));
            }
            snr.snr1Sigma = (float)val;
            snr.snr2Sigma = (float)val1;

            return 1;
        }

        /// <summary>
        /// 计算SNR
        /// </summary>
        /// <param name="withNavObs">有导航卫星的观测值</param>
        /// <param name="snr">SNR信息</param>
        /// <param name="satSystems">卫星系统分类</param>
        /// <returns></returns>
        public static int GetTriSNR(List<EpochGnssObserv> withNavObs, out SnrInfo snr, int[] satSystems)
        {
            // This uses the same two-bin scheme as GetSNR, extended with S5 stored in snr3 and
            // with a Galileo filter from satSystems[3]. Here val3, val4 and val5 hold the means,
            // and val, val1 and val2 hold the sums of squared deviations.
            int num = withNavObs.Count;//历元个数
            snr = new SnrInfo();
            snr.degThreshold = 30;

            double val = 0.0;
            double val1 = 0.0;
            double val2 = 0.0;
            double val3 = 0.0;
            double val4 = 0.0;
            double val5 = 0.0;

            for (int i = 0; i < num; i++)
            {
                EpochGnssObserv epochN = withNavObs[i];//每一历元的卫星观测值列表

                for (int j = epochN.obsnum, j1 = 0; j1 < j; j1++)//遍历该历元的所有卫星，维度为卫星的数量
                {
                    int j2 = epochN.GnssObservN[j1].Prn;
                    if (satSystems[0] == 0 && IdentifyGpsSys(j2))
                    {
                        continue;
                    }
                    if (satSystems[1] == 0 && IdentifyGloSys(j2))
                    {
                        continue;
                    }
                    if (satSystems[2] == 0 && IdentifyCmpSys(j2))
                    {
                        continue;
                    }
                    if (satSystems[3] == 0 && IdentifyGalSys(j2))
                    {
                        continue;
                    }
                    double num1 = epochN.GnssObservN[j1].Ele * 180.0 / Math.PI;
                    if (num1 < snr.degThreshold)
                    {
                        if (epochN.GnssObservN[j1].S1 > 0.0)
                        {
                            snr.snr1[0] += epochN.GnssObservN[j1].S1;//按高度角分组累加snr1
                            snr.snrCount1[0]++;
                        }
                        if (epochN.GnssObservN[j1].S2 > 0.0)
                        {
                            snr.snr2[0] += epochN.GnssObservN[j1].S2;
                            snr.snrCount2[0]++;
                        }
                        if (epochN.GnssObservN[j1].S5 > 0.0)
                        {
                            snr.snr3[0] += epochN.GnssObservN[j1].S5;
                            snr.snrCount3[0]++;
                        }
                    }
                    else if (num1 >= snr.degThreshold)
                    {
                        if (epochN.GnssObservN[j1].S1 > 0.0)
                        {
                            snr.snr1[1] += epochN.GnssObservN[j1].S1;//按高度角分组累加snr1
                            snr.snrCount1[1]++;
                        }
                        if (epochN.GnssObservN[j1].S2 > 0.0)
                        {
                            snr.snr2[1] += epochN.GnssObservN[j1].S2;
                            snr.snrCount2[1]++;
                        }
                        if (epochN.GnssObservN[j1].S5 > 0.0)
                        {
                            snr.snr3[1] += epochN.GnssObservN[j1].S5;
                            snr.snrCount3[1]++;
                        }
                    }
                }
            }
            // Each bin becomes its mean, and val3, val4 and val5 gather the raw sums for the
            // overall means.
            for (int i = 0; i < 2; i++)
            {
                if (snr.snrCount1[i] > 0)
                {
                    val3 += snr.snr1[i];
                    snr.snr1[i] /= snr.snrCount1[i];
                }
                if (snr.snrCount2[i] > 0)
                {
                    val4 += snr.snr2[i];
                    snr.snr2[i] /= snr.snrCount2[i];
                }
                if (snr.snrCount3[i] > 0)
                {
                    val5 += snr.snr3[i];
                    snr.snr3[i] /= snr.snrCount3[i];
                }
            }

            if ((snr.snrCount1[0] + snr.snrCount1[1]) > 0)
            {
                val3 = val3 / (snr.snrCount1[0] + snr.snrCount1[1]);
            }
            if ((snr.snrCount2[0] + snr.snrCount2[1]) > 0)
            {
                val4 = val4 / (snr.snrCount2[0] + snr.snrCount2[1]);
            }
            if ((snr.snrCount3[0] + snr.snrCount3[1]) > 0)
            {
                val5 = val5 / (snr.snrCount3[0] + snr.snrCount3[1]);
            }

            // The deviation pass uses the same four-system filter, so it covers exactly the
            // counted values.
            for (int i = 0; i < num; i++)
            {
                EpochGnssObserv epochN = withNavObs[i];

                for (int j = epochN.obsnum, j1 = 0; j1 < j; j1++)
                {
                    int j2 = epochN.GnssObservN[j1].Prn;
                    if (satSystems[0] == 0 && IdentifyGpsSys(j2))
                    {
                        continue;
                    }
                    if (satSystems[1] == 0 && IdentifyGloSys(j2))
                    {
                        continue;
                    }
                    if (satSystems[2] == 0 && IdentifyCmpSys(j2))
                    {
                        continue;
                    }
                    if (satSystems[3] == 0 && IdentifyGalSys(j2))
                    {
                        continue;
                    }
                    if (epochN.GnssObservN[j1].S1 > 0.0)
                    {
                        val += Math.Pow(epochN.GnssObservN[j1].S1 - val3, 2.0);//累加snr1与均值之差的平方
                    }
                    if (epochN.GnssObservN[j1].S2 > 0.0)
                    {
                        val1 += Math.Pow(epochN.GnssObservN[j1].S2 - val4, 2.0);//累加snr2与均值之差的平方
                    }
                    if (epochN.GnssObservN[j1].S5 > 0.0)
                    {
                        val2 += Math.Pow(epochN.GnssObservN[j1].S5 - val5, 2.0);//累加snr3与均值之差的平方
                    }
                }
            }
            if ((snr.snrCount1[0] + snr.snrCount1[1]) > 0)
            {
                val = Math.Sqrt(val / (snr.snrCount1[0] + snr.snrCount1[1]));
            }
            if ((snr.snrCount2[0] + snr.snrCount2[1]) > 0)
            {
                val1 = Math.Sqrt(val1 / (snr.snrCount2[0] + snr.snrCount2[1]));
            }
            if ((snr.snrCount3[0] + snr.snrCount3[1]) > 0)
            {
                val2 = Math.Sqrt(val2 / (snr.snrCount3[0] + snr.snrCount3[1]));
            }
            snr.snr1Sigma = (float)val;
            snr.snr2Sigma = (float)val1;
            snr.snr3Sigma = (float)val2;
            return 1;
        }

        /// <summary>
        /// 实时计算SNR
        /// </summary>
        /// <param name="withNavObs">有导航卫星的观测值</param>
        /// <param name="snr">SNR信息</param>
        /// <param name="satSystems">卫星系统分类</param>
        /// <returns></returns>
        public static int GetTriSNRToRealTime(List<EpochGnssObserv> withNavObs, ref SnrInfo snr, int[] satSystems)
        {
            // Unlike GetSNR, this method does not replace snr; each call merges the new batch into
            // the statistics left by earlier calls.
            int num = withNavObs.Count;//历元个数

            snr.degThreshold = 30;

            // Sigma squared times the count rebuilds the earlier sum of squared deviations; for
            // example, sigma 3 over 10 values gives 90. Each mean times its bin count rebuilds
            // that bin's sum; for example, mean 42 over 10 values gives 420. On a first call with
            // zero counts, both come out as 0.
            double val = 0.0;
            double val1 = 0.0;
            double val2 = 0.0;
            double val3 = 0.0;
            double val4 = 0.0;
            double val5 = 0.0;

            //通过sigma得到方差之和
            val = Math.Pow(snr.snr1Sigma, 2) * (snr.snrCount1[0] + snr.snrCount1[1]);
            val1 = Math.Pow(snr.snr2Sigma, 2) * (snr.snrCount2[0] + snr.snrCount2[1]);
            val2 = Math.Pow(snr.snr3Sigma, 2) * (snr.snrCount3[0] + snr.snrCount3[1]);

            //由修改前的平均值恢复总和
            snr.snr1[0] = snr.snr1[0] * snr.snrCount1[0];
            snr.snr1[1] = snr.snr1[1] * snr.snrCount1[1];
            snr.snr2[0] = snr.snr2[0] * snr.snrCount2[0];
            snr.snr2[1] = snr.snr2[1] * snr.snrCount2[1];
            snr.snr3[0] = snr.snr3[0] * snr.snrCount3[0];
            snr.snr3[1] = snr.snr3[1] * snr.snrCount3[1];

            // New values are added into the rebuilt sums and counts. Only the GPS, GLONASS and BDS
            // flags are read.
            for (int i = 0; i < num; i++)
            {
                EpochGnssObserv epochN = withNavObs[i];//每一历元的卫星观测值列表

                for (int j = epochN.obsnum, j1 = 0; j1 < j; j1++)//遍历该历元的所有卫星，维度为卫星的数量
                {
                    int j2 = epochN.GnssObservN[j1].Prn;
                    if (satSystems[0] == 0 && IdentifyGpsSys(j2))
                    {
                        continue;
                    }
                    if (satSystems[1] == 0 && IdentifyGloSys(j2))
                    {
                        continue;
                    }
                    if (satSystems[2] == 0 && IdentifyCmpSys(j2))
                    {
                        continue;
                    }

                    double num1 = epochN.GnssObservN[j1].Ele * 180.0 / Math.PI;
                    if (num1 < snr.degThreshold)
                    {
                        if (epochN.GnssObservN[j1].S1 > 0.0)
                        {
                            snr.snr1[0] += epochN.GnssObservN[j1].S1;//按高度角分组累加snr1
                            snr.snrCount1[0]++;
                        }
                        if (epochN.GnssObservN[j1].S2 > 0.0)
                        {
                            snr.snr2[0] += epochN.GnssObservN[j1].S2;
                            snr.snrCount2[0]++;
                        }
                        if (epochN.GnssObservN[j1].S5 > 0.0)
                        {
                            snr.snr3[0] += epochN.GnssObservN[j1].S5;
                            snr.snrCount3[0]++;
                        }
                    }
                    else if (num1 >= snr.degThreshold)
                    {
                        if (epochN.GnssObservN[j1].S1 > 0.0)
                        {
                            snr.snr1[1] += epochN.GnssObservN[j1].S1;//按高度角分组累加snr1
                            snr.snrCount1[1]++;
                        }
                        if (epochN.GnssObservN[j1].S2 > 0.0)
                        {
                            snr.snr2[1] += epochN.GnssObservN[j1].S2;
                            snr.snrCount2[1]++;
                        }
                        if (epochN.GnssObservN[j1].S5 > 0.0)
                        {
                            snr.snr3[1] += epochN.GnssObservN[j1].S5;
                            snr.snrCount3[1]++;
                        }
                    }
                }
            }

            // The means are recomputed from the merged sums, so they cover every value since the
            // first call.
            for (int i = 0; i < 2; i++)
            {

                if (snr.snrCount1[i] > 0)
                {
                    val3 += snr.snr1[i];
                    snr.snr1[i] /= snr.snrCount1[i];
                }
                if (snr.snrCount2[i] > 0)
                {
                    val4 += snr.snr2[i];
                    snr.snr2[i] /= snr.snrCount2[i];
                }
                if (snr.snrCount3[i] > 0)
                {
                    val5 += snr.snr3[i];
                    snr.snr3[i] /= snr.snrCount3[i];
                }
            }

            if ((snr.snrCount1[0] + snr.snrCount1[1]) > 0)
            {
                val3 = val3 / (snr.snrCount1[0] + snr.snrCount1[1]);
            }
            if ((snr.snrCount2[0] + snr.snrCount2[1]) > 0)
            {
                val4 = val4 / (snr.snrCount2[0] + snr.snrCount2[1]);
            }
            if ((snr.snrCount3[0] + snr.snrCount3[1]) > 0)
            {
                val5 = val5 / (snr.snrCount3[0] + snr.snrCount3[1]);
            }
            // This batch's squared deviations, measured from the merged mean, are added to the
            // rebuilt earlier sum, which remains measured from the means that held when those
            // values were taken. The square root of the total over the merged count becomes the
            // new sigma.
            for (int i = 0; i < num; i++)
            {
                EpochGnssObserv epochN = withNavObs[i];

                for (int j = epochN.obsnum, j1 = 0; j1 < j; j1++)
                {
                    int j2 = epochN.GnssObservN[j1].Prn;
                    if (satSystems[0] == 0 && IdentifyGpsSys(j2))
                    {
                        continue;
                    }
                    if (satSystems[1] == 0 && IdentifyGloSys(j2))
                    {
                        continue;
                    }
                    if (satSystems[2] == 0 && IdentifyCmpSys(j2))
                    {
                        continue;
                    }
                    if (epochN.GnssObservN[j1].S1 > 0.0)
                    {
                        val += Math.Pow(epochN.GnssObservN[j1].S1 - val3, 2.0);//累加snr1与均值之差的平方
                    }
                    if (epochN.GnssObservN[j1].S2 > 0.0)
                    {
                        val1 += Math.Pow(epochN.GnssObservN[j1].S2 - val4, 2.0);//累加snr2与均值之差的平方
                    }
                    if (epochN.GnssObservN[j1].S5 > 0.0)
                    {
                        val2 += Math.Pow(epochN.GnssObservN[j1].S5 - val5, 2.0);//累加snr3与均值之差的平方
                    }

                }
            }
            if ((snr.snrCount1[0] + snr.snrCount1[1]) > 0)
            {
                val = Math.Sqrt(val / (snr.snrCount1[0] + snr.snrCount1[1]));
            }
            if ((snr.snrCount2[0] + snr.snrCount2[1]) > 0)
            {
                val1 = Math.Sqrt(val1 / (snr.snrCount2[0] + snr.snrCount2[1]));
            }
            if ((snr.snrCount3[0] + snr.snrCount3[1]) > 0)
            {
                val2 = Math.Sqrt(val2 / (snr.snrCount3[0] + snr.snrCount3[1]));
            }


            snr.snr1Sigma = (float)val;
            snr.snr2Sigma = (float)val1;
            snr.snr3Sigma = (float)val2;

            return 1;
        }


        /// <summary>
        /// 根据PRN判断是否是GPS卫星
        /// </summary>
        /// <param name="prn">序列PRN</param>
        /// <returns>是GPS卫星，返回TRUE；不是，返回FALSE</returns>
        public static bool IdentifyGpsSys(int prn)
        {
            // Both ends of the range are included. A PRN that falls in none of the four ranges is
            // never skipped by the satSystems filters above.
            return prn >= Constant.PRN_GPS_START && prn <= Constant.PRN_GPS_END;
        }

        /// <summary>
        /// 根据PRN判断是否是GLONASS卫星
        /// </summary>
        /// <param name="prn">序列PRN</param>
        /// <returns>是GLONASS卫星，返回TRUE；不是，返回FALSE</returns>
        public static bool IdentifyGloSys(int prn)
        {
            // Both ends of the GLONASS range are included. satSystems[1] == 0 uses this test to
            // drop GLONASS PRNs.
            return prn >= Constant.PRN_GLONASS_START && prn <= Constant.PRN_GLONASS_END;
        }

        /// <summary>
        /// 根据PRN判断是否是Galileo卫星
        /// </summary>
        /// <param name="prn">序列PRN</param>
        /// <returns>是Galileo卫星，返回TRUE；不是，返回FALSE</returns>
        public static bool IdentifyGalSys(int prn)
        {
            // Both ends of the Galileo range are included. Only the paths that read satSystems[3]
            // use this test to drop PRNs.
            return prn >= Constant.PRN_GALILEO_START && prn <= Constant.PRN_GALILEO_END;
        }

        /// <summary>
        /// 根据PRN判断是否是BDS卫星
        /// </summary>
        /// <param name="prn">序列PRN</param>
        /// <returns>是BDS卫星，返回TRUE；不是，返回FALSE</returns>
        public static bool IdentifyCmpSys(int prn)
        {
            // Both ends of the BDS range are included. satSystems[2] == 0 uses this test to drop
            // BDS PRNs.
            return prn >= Constant.PRN_COMPASS_START && prn <= Constant.PRN_COMPASS_END;
        }
    }
}
