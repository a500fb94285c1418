/*
 * Computes per-satellite ionosphere series and multipath (MP) values from a list of epoch
 * observations, and writes quality counts into an SFileData passed by reference. Each entry point
 * walks satellites 1..GNSS_MAXSATS and skips systems switched off in satSystems. For each
 * satellite it scans every epoch for that satellite's first observation and hands the code and
 * phase values to helpers, which return 1 when a record should be kept. GetIonTriMp and GetIonMp
 * collect kept records in the static lists at the bottom and finish with an RMS step.
 * GetIonTriMpToRealTime keeps its state across calls in a Qcparameter. For single-frequency
 * systems, a per-satellite CPolyFit detector flags slips from a corrected carrier range, which
 * needs a station position and clock for each epoch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace BRANOVO
{
    public partial class GnssIonMp
    {
        /// <summary>
        /// 获得电离层和MP值
        /// </summary>
        public static int GetIonTriMp(List<EpochGnssObserv> gnssObs, ref SFileData sData, int[] satSystems, int gpsFrequencyNum, int cmpFrequencyNum, int gloFrequencyNum, int galFrequencyNum)
        {
            // Upper bound of the prn loop; prn is also used as the index prn - 1 into the detector
            // array.
            int maxsats = Constant.GNSS_MAXSATS;
            int ep = gnssObs.Count;
            // The three shared static lists are emptied first, so after this call they hold only
            // this batch; a second call discards the previous results.
            floatMpList.Clear();
            mpDataAllSvs.Clear();
            ionAllSvs.Clear();

            CPolyFit[] Cdetect = null;
            EpochStationPostion[] epochStaPos = null;
            Position.SpatialPosition MeanCoor = new Position.SpatialPosition();
            Position.GeoPosition MeanCoordinates = new Position.GeoPosition();
            // Station positions and slip detectors are built only when some system has exactly one
            // frequency. Only the frequencyNum == 1 branch below reads Cdetect, epochStaPos,
            // MeanCoor and MeanCoordinates, and that branch is reachable only when one of these
            // four counts is 1, so the arrays are set whenever it runs.
            if (gpsFrequencyNum == 1 || cmpFrequencyNum == 1 || gloFrequencyNum == 1 || galFrequencyNum == 1)
            {   
                //探测粗差
                MeanCoor = new Position.SpatialPosition();
                // One detector per satellite slot, indexed prn - 1; they are created fresh on each
                // call, so no slip history carries over between batches.
                Cdetect = new CPolyFit[Constant.GNSS_MAXSATS];
                for (int i = 0; i < Constant.GNSS_MAXSATS; i++)
                {
                    Cdetect[i] = new CPolyFit();
                }
                
                //求参考坐标
                epochStaPos = new EpochStationPostion[gnssObs.Count];
                // Holds the GnssSpp.LS result; only the value 1 is treated as a successful fix.
                int mark = -1;//标记
                int count = 0;
                for (int i = 0; i < gnssObs.Count; i++)
                {
                    epochStaPos[i] = new EpochStationPostion();
                    EpochStationPostion staPos = new EpochStationPostion();
                    // Each epoch gets its own least-squares fix. Only successful fixes add to the
                    // running sum for the mean position and keep their per-system receiver clocks.
                    mark = GnssSpp.LS(gnssObs[i], ref staPos);
                    epochStaPos[i].epochTime = gnssObs[i].epochTime.Clone();
                    if (mark == 1)
                    {
                        epochStaPos[i].coor = staPos.coor;
                        epochStaPos[i].gpsClk = staPos.gpsClk;
                        epochStaPos[i].cmpClk = staPos.cmpClk;
                        epochStaPos[i].gloClk = staPos.gloClk;
                        MeanCoor.x += staPos.coor.x;
                        MeanCoor.y += staPos.coor.y;
                        MeanCoor.z += staPos.coor.z;
                        count++;
                    }
                    else
                    {
                        // A failed epoch is left at the origin with zero clocks. The coor.x != 0
                        // test further down relies on this to skip slip detection for that epoch.
                        epochStaPos[i].coor = new Position.SpatialPosition();
                        epochStaPos[i].gpsClk = 0;
                        epochStaPos[i].cmpClk = 0;
                        epochStaPos[i].gloClk = 0;
                    }
                }
                // With no successful fix, MeanCoor stays at the origin and MeanCoordinates keeps
                // its default, and the model corrections below use that default position. Example:
                // fixes at three of four epochs give count 3, and each axis is the sum of those
                // three divided by 3.
                if (count != 0)
                {
                    MeanCoor.x = MeanCoor.x / count;
                    MeanCoor.y = MeanCoor.y / count;
                    MeanCoor.z = MeanCoor.z / count;
                    //参考坐标转大地坐标
                    double[,] xyz = new double[3, 1];
                    double[,] BLH = new double[3, 1];
                    MeanCoordinates = new Position.GeoPosition();
                    xyz[0, 0] = MeanCoor.x;
                    xyz[1, 0] = MeanCoor.y;
                    xyz[2, 0] = MeanCoor.z;
                    // GetBLH fills a 3x1 column in b, l, h order, which is copied into
                    // MeanCoordinates for the ionosphere and troposphere models.
                    General.GetBLH(xyz, ref BLH);
                    MeanCoordinates.b = BLH[0, 0];
                    MeanCoordinates.l = BLH[1, 0];
                    MeanCoordinates.h = BLH[2, 0];
                }          
            }

            for (int prn = 1; prn <= maxsats; prn++)
            {
                // A satellite is skipped only when its system's satSystems slot is 0; slots 0 to 3
                // are checked against the GPS, Glo, Cmp and Gal tests. A prn that no Identify test
                // accepts is not skipped, but it gets frequencyNum 0 and produces no records.
                if (!(satSystems[0] == 0 && IdentifyGpsSys(prn) || satSystems[1] == 0 && IdentifyGloSys(prn) || (satSystems[2] == 0 && IdentifyCmpSys(prn)) || (satSystems[3] == 0 && IdentifyGalSys(prn))))
                {
                    List<IonData> itemIon = new List<IonData>();
                    // IodNum counts this satellite's epochs where L1 and L2 are both nonzero.
                    // referenceIon is passed by ref into GetIonIod and lives only for this
                    // satellite's pass.
                    int IodNum = 0;//这颗星载波相位的观测数
                    double referenceIon = 0;//参考值

                    //一颗星的MP
                    List<MpData> itemMp = new List<MpData>();//某颗星的mp集合
                    // Cleared again before each satellite, so it starts empty for every
                    // satellite's pass.
                    floatMpList.Clear();
                    for (int epoch_i = 0; epoch_i < ep; epoch_i++)
                    {
                        EpochGnssObserv cdata = gnssObs[epoch_i];
                        int num = cdata.obsnum;
                        for (int j = 0; j < num; j++)
                        {
                            // Only the first observation with this prn in an epoch is used; the
                            // break at the end of this block ends the search.
                            if (prn == cdata.GnssObservN[j].Prn)
                            {
                                bool gl_slip = false;//标记该颗星有无周跳
                                //P1 C1
                                double P1 = cdata.GnssObservN[j].P1;
                                // When P1 is zero the C1 code value is used instead, so later P1
                                // == 0 tests fail the epoch only when both are zero.
                                if (P1 == 0) P1 = cdata.GnssObservN[j].C1;
                                double P2 = cdata.GnssObservN[j].P2;
                                double L1 = cdata.GnssObservN[j].L1;
                                double L2 = cdata.GnssObservN[j].L2;
                                double P5 = cdata.GnssObservN[j].P5;
                                double L5 = cdata.GnssObservN[j].L5;
                                double satEle = cdata.GnssObservN[j].Ele;
                                // A new GPStime is built from this epoch's week and second.
                                GPSData.GPStime epochTime = new GPSData.GPStime(cdata.epochTime.Week, cdata.epochTime.Second);

                                // The frequency count comes from the satellite's system. The tests
                                // run in the order GPS, Glo, Cmp, Gal and the first match wins; no
                                // match leaves 0.
                                int frequencyNum = 0;
                                if (IdentifyGpsSys(prn))
                                {
                                    frequencyNum = gpsFrequencyNum;
                                }
                                else if (IdentifyGloSys(prn))
                                {
                                    frequencyNum = gloFrequencyNum;
                                }
                                else if (IdentifyCmpSys(prn))
                                {
                                    frequencyNum = cmpFrequencyNum;
                                }
                                else if (IdentifyGalSys(prn))
                                {
                                    frequencyNum = galFrequencyNum;
                                }
                      
                                //计算单差电离层和电离层变化率
                                bool withOutZero = true;
                                // With two or more frequencies, the ionosphere series uses only L1
                                // and L2, even when a third frequency is present.
                                if (frequencyNum >= 2)
                                {
                                    GPSData.GPStime lastEpochTime = new GPSData.GPStime(cdata.epochTime.Week, cdata.epochTime.Second);
                                    double lastIon = 0;
                                    double lastIod = 0;
                                    // The last kept record for this satellite supplies the
                                    // previous time, relative ion and iod. On the first epoch
                                    // these default to this epoch's own time and zeros.
                                    if (itemIon.Count > 0)
                                    {
                                        lastEpochTime = new GPSData.GPStime(itemIon[itemIon.Count - 1].epochTime.Week, itemIon[itemIon.Count - 1].epochTime.Second);
                                        lastIon = itemIon[itemIon.Count - 1].relativeIon;
                                        lastIod = itemIon[itemIon.Count - 1].iod;
                                    }
                                    if (L1 == 0 || L2 == 0)
                                    {
                                        withOutZero = false;
                                    }
                                    if (withOutZero)
                                    {
                                        IodNum++;
                                        IonData ionData = new IonData();
                                        // GetIonIod returns 1 when ionData should join the series.
                                        // Its iodSlip flag is read whatever the return value, and
                                        // it drives the MP slip handling below.
                                        int indOfAddingToList = GetIonIod(L1, L2, epochTime, satEle, IodNum, ref referenceIon, lastEpochTime, lastIon, lastIod, prn, ref sData, ref ionData);
                                        if (indOfAddingToList == 1)
                                        {
                                            itemIon.Add(ionData);
                                        }
                                        // The ion step's slip flag becomes the epoch's slip flag
                                        // for the MP helpers.
                                        gl_slip = ionData.iodSlip;
                                    }
                                }
                                else if (frequencyNum == 1)
                                {
                                    gl_slip = false;
                                    if (P1 == 0 || L1 == 0)
                                    {
                                        withOutZero = false;
                                    }
                                    double waveL1 = 0;
                                    // Single-frequency slip detection needs nonzero P1 and L1, a
                                    // non-negative elevation and a known L1 wavelength; otherwise
                                    // gl_slip stays false for this epoch.
                                    if (withOutZero && satEle >= 0 && General.GetWaveLength(prn, 1, out waveL1) == 1)
                                    {
                                        gl_slip = false;
                                        // Frequency is speed of light divided by wavelength, and
                                        // it is handed to the ionosphere model.
                                        double C = Constant.C / waveL1;//频率
                                        double satClk = 0;//卫星钟差
                                        double tro = 0;//对流层
                                        double ion = 0;//电离层
                                        double LongL = L1 * waveL1;//载波长度
                                        Position.SpatialPosition satXYZ = cdata.GnssObservN[j].satXYZ;
                                        satClk = cdata.GnssObservN[j].satClk;
                                        // Geometric range from the mean station position, not from
                                        // this epoch's own fix, to the satellite.
                                        double satDist = Math.Sqrt(Math.Pow(satXYZ.x - MeanCoor.x, 2) + Math.Pow(satXYZ.y - MeanCoor.y, 2) + Math.Pow(satXYZ.z - MeanCoor.z, 2));
                                        double c = P1;

                                        int hour = epochTime.datetime.Hour;
                                        // The ionosphere delay comes from the single-frequency
                                        // model at the epoch's hour, and the troposphere delay
                                        // from GetTroCorrBySaas at the day of year; both are
                                        // evaluated at the mean position.
                                        IonCorrection.GetIonCorrBySingleMode(hour, MeanCoor, MeanCoordinates, satEle, satXYZ, C, out ion);
                                        TroCorrection.GetTroCorrBySaas(epochTime.datetime.DayOfYear, MeanCoordinates, satEle, out tro);
                                        c -= satClk * Constant.C + ion + tro;
                                        // Epochs whose fix failed were left at x = 0, so they skip
                                        // detection and keep gl_slip false.
                                        if (epochStaPos[epoch_i].coor.x != 0)
                                        {
                                            double StationClk = 0;
                                            // The receiver clock is picked by system. The clocks
                                            // are in seconds and are scaled to metres by
                                            // Constant.C below.
                                            if (IdentifyGpsSys(prn))
                                            {
                                                StationClk = epochStaPos[epoch_i].gpsClk;
                                            }
                                            else if (IdentifyCmpSys(prn))
                                            {
                                                StationClk = epochStaPos[epoch_i].cmpClk;
                                            }
                                            else if (IdentifyGloSys(prn))
                                            {
                                                StationClk = epochStaPos[epoch_i].gloClk;
                                            }
                                            // The carrier range in metres is reduced by the
                                            // satellite clock, ionosphere, troposphere and
                                            // receiver clock, so difference1 compares geometry
                                            // with this corrected carrier range.
                                            LongL = LongL - satClk * Constant.C;
                                            LongL = LongL - ion;
                                            LongL = LongL - tro;
                                            LongL = LongL - StationClk * Constant.C;

                                            double difference1 = 0;
                                            double waveL = 10;
                                            //探测周跳
                                            difference1 = satDist - LongL;
                                            waveL = 10;
                                            // The detector for this satellite receives the epoch
                                            // time, the carrier-minus-code value L1 * waveL1 - P1
                                            // in metres, difference1 and a fixed 10 as waveL, and
                                            // returns the slip flag through gl_slip.
                                            Cdetect[prn - 1].Detect(epochTime, L1 * waveL1 - P1, difference1, waveL, out gl_slip);

                                            if (gl_slip)
                                            {
                                                // Each detected slip is counted above or below the
                                                // elevation mask, as decided by TestAboveElevation.
                                                if (General.TestAboveElevation(satEle))
                                                {
                                                    sData.numOfIodSlipAboveEM++;
                                                }
                                                else
                                                {
                                                    sData.numOfIodSlipBelowEM++;
                                                }
                                            }
                                        }
                                    }
                                }

                                //计算MP
                                withOutZero = true;
                                // MP uses as many frequencies as the system has: one uses P1/L1,
                                // two adds P2/L2, and three adds P5/L5. Any needed value at zero
                                // skips MP for this epoch.
                                if (frequencyNum == 1)
                                {
                                    if (P1 == 0 || L1 == 0)
                                    {
                                        withOutZero = false;
                                    }
                                    if (withOutZero)
                                    {
                                        MpData mpData = new MpData();
                                        // itemMp.Count tells the helper how many MP records this
                                        // satellite already has. gl_slip from the step above is
                                        // passed so the helper can react to a slip at this epoch.
                                        int indOfAddingToList = GetSingleFreqMp(prn, epochTime, P1, L1, satEle, itemMp.Count, gl_slip, ref sData, ref mpData);
                                        if (indOfAddingToList == 1)
                                        {
                                            itemMp.Add(mpData);
                                        }
                                    }
                                    else
                                    {
                                        // A slip flagged on an epoch whose MP cannot be computed
                                        // is still counted, always into the below-mask counter
                                        // whatever the elevation.
                                        if (gl_slip)
                                        {
                                            sData.numOfIODOrMpSlipBelowEM++;
                                        }
                                    }
                                }
                                else if (frequencyNum == 2)
                                {
                                    if (P1 == 0 || P2 == 0 || L1 == 0 || L2 == 0)
                                    {
                                        withOutZero = false;
                                    }
                                    if (withOutZero)
                                    {
                                        MpData mpData = new MpData();
                                        int indOfAddingToList = GetMp(prn, epochTime, P1, P2, L1, L2, satEle, itemMp.Count, gl_slip, ref sData, ref mpData);
                                        if (indOfAddingToList == 1)
                                        {
                                            itemMp.Add(mpData);
                                        }
                                    }
                                    else
                                    {
                                        // Here the ion step may have set gl_slip from L1/L2 while
                                        // P1 or P2 is missing, so the slip is counted without an
                                        // MP record.
                                        if (gl_slip)
                                        {
                                            sData.numOfIODOrMpSlipBelowEM++;
                                        }
                                    }
                                }
                                else if (frequencyNum == 3)
                                {
                                    if (P1 == 0 || P2 == 0 || L1 == 0 || L2 == 0 || P5 == 0 || L5 == 0)
                                    {
                                        withOutZero = false;
                                    }
                                    if (withOutZero)
                                    {
                                        MpData mpData = new MpData();
                                        int indOfAddingToList = GetTriMp(prn, epochTime, P1, P2, P5, L1, L2, L5, satEle, itemMp.Count, gl_slip, ref sData, ref mpData);
                                        if (indOfAddingToList == 1)
                                        {
                                            itemMp.Add(mpData);
                                        }
                                    }
                                    else
                                    {
                                        if (gl_slip)
                                        {
                                            sData.numOfIODOrMpSlipBelowEM++;
                                        }
                                    }
                                }
                                // Ends the observation search for this epoch once the satellite
                                // has been handled.
                                break;
                            }
                        }
                    }
                    // Satellites with no kept records add no list, so positions in ionAllSvs and
                    // mpDataAllSvs do not match prn numbers.
                    if (itemIon.Count != 0) ionAllSvs.Add(itemIon);
                    if (itemMp.Count != 0) mpDataAllSvs.Add(itemMp);
                }
            }
            // oSlipsRatio is the number of complete observations above the mask per slip above the
            // mask; with no such slips the count itself is used. Example: 600 complete
            // observations and 3 slips give 200, and 0 slips give 600.
            if (sData.numOfIODOrMpSlipAboveEM == 0)
            {
                sData.oSlipsRatio = sData.numOfCompleteObsAboveEM / 1;
            }
            else
            {
                sData.oSlipsRatio = (double)sData.numOfCompleteObsAboveEM / (double)sData.numOfIODOrMpSlipAboveEM;
            }
            
            // The RMS step reads the freshly filled mpDataAllSvs, so it must run after the
            // satellite loop.
            GetTriMpRms(mpDataAllSvs, ref sData);
            return 1;
        }

        /// <summary>
        /// 获得电离层和MP值
        /// </summary>
        public static int GetIonTriMpToRealTime(List<EpochGnssObserv> gnssObs, ref SFileData sData, int[] satSystems, int gpsFrequencyNum, int cmpFrequencyNum, int gloFrequencyNum, Position.SpatialPosition MeanCoor, double clk, Qcparameter qcpar)
        {
            int maxsats = Constant.GNSS_MAXSATS;
            int ep = gnssObs.Count;

            // Indexed by prn, so it has GNSS_MAXSATS + 1 slots and slot 0 is never set. A slot is
            // set true when that satellite's MP list is replaced in this call, so the RMS step can
            // tell fresh lists from lists left over from earlier calls.
            bool[] flag_whetherNotContail_thisSat = new bool[Constant.GNSS_MAXSATS + 1];
            CPolyFit[] Cdetect = null;
            EpochStationPostion[] epochStaPos = null;
            Position.SpatialPosition meanCoor = new Position.SpatialPosition();
            Position.GeoPosition meanCoordinates = new Position.GeoPosition();
            // Only the GPS, Glo and Cmp counts exist here; Galileo satellites get frequencyNum 0
            // below and produce no records in this method.
            if (gpsFrequencyNum == 1 || cmpFrequencyNum == 1 || gloFrequencyNum == 1)
            {
                //探测粗差
                meanCoor = new Position.SpatialPosition();
                // The detector array is created once and stored in qcpar, and empty slots are
                // filled. Slip detection therefore continues across calls that share the same
                // Qcparameter.
                Cdetect = qcpar.CdetectToRealTime ??= new CPolyFit[Constant.GNSS_MAXSATS];
                for (int i = 0; i < Constant.GNSS_MAXSATS; i++)
                {
                    Cdetect[i] ??= new CPolyFit();
                }

                // Rebuilt on each call, with one entry per epoch of this batch.
                epochStaPos = new EpochStationPostion[gnssObs.Count];
                for (int i = 0; i < gnssObs.Count; i++)
                {
                    epochStaPos[i] = new EpochStationPostion();
                    epochStaPos[i].epochTime = gnssObs[i].epochTime.Clone();
                    // The caller supplies one fixed position and one clock (in metres, from the
                    // single point position), and these are used for every epoch and every system
                    // instead of per-epoch fixes; the clocks here are in seconds.
                    epochStaPos[i].coor = MeanCoor;
                    epochStaPos[i].gpsClk = clk / Constant.C;
                    epochStaPos[i].cmpClk = clk / Constant.C;
                    epochStaPos[i].gloClk = clk / Constant.C;
                    // Every epoch adds the same caller position, so after division meanCoor equals
                    // MeanCoor. With no epochs it stays at the origin, and BLH is still computed
                    // for the origin.
                    meanCoor.x += MeanCoor.x;
                    meanCoor.y += MeanCoor.y;
                    meanCoor.z += MeanCoor.z;
                }
                if (gnssObs.Count != 0)
                {
                    meanCoor.x = meanCoor.x / gnssObs.Count;
                    meanCoor.y = meanCoor.y / gnssObs.Count;
                    meanCoor.z = meanCoor.z / gnssObs.Count;
                }
                //参考坐标转大地坐标
                double[,] xyz = new double[3, 1];
                double[,] BLH = new double[3, 1];
                meanCoordinates = new Position.GeoPosition();
                xyz[0, 0] = meanCoor.x;
                xyz[1, 0] = meanCoor.y;
                xyz[2, 0] = meanCoor.z;
                General.GetBLH(xyz, ref BLH);
                meanCoordinates.b = BLH[0, 0];
                meanCoordinates.l = BLH[1, 0];
                meanCoordinates.h = BLH[2, 0];
            }
            for (int prn = 1; prn <= maxsats; prn++)
            {
                // Same system filter as the batch method, but without the Galileo slot, so only
                // satSystems[0..2] are read.
                if (!(satSystems[0] == 0 && IdentifyGpsSys(prn) || satSystems[1] == 0 && IdentifyGloSys(prn) || (satSystems[2] == 0 && IdentifyCmpSys(prn))))
                {
                    // Holds only this call's MP records for the satellite.
                    List<MpData> MPItem = new List<MpData>();//某颗星的mp集合
                    for (int epoch_i = 0; epoch_i < ep; epoch_i++)
                    {
                        EpochGnssObserv cdata = gnssObs[epoch_i];
                        int num = cdata.obsnum;
                        for (int j = 0; j < num; j++)
                        {
                            if (prn == cdata.GnssObservN[j].Prn)
                            {
                                bool gl_slip = false;//标记该颗星有无周跳
                                //P1 C1
                                double P1 = cdata.GnssObservN[j].P1;
                                if (P1 == 0) P1 = cdata.GnssObservN[j].C1;
                                double P2 = cdata.GnssObservN[j].P2;
                                double L1 = cdata.GnssObservN[j].L1;
                                double L2 = cdata.GnssObservN[j].L2;
                                double P5 = cdata.GnssObservN[j].P5;
                                double L5 = cdata.GnssObservN[j].L5;
                                double satEle = cdata.GnssObservN[j].Ele;
                                GPSData.GPStime epochTime = new GPSData.GPStime(cdata.epochTime.Week, cdata.epochTime.Second);

                                int frequencyNum = 0;
                                if (IdentifyGpsSys(prn))
                                {
                                    frequencyNum = gpsFrequencyNum;
                                }
                                else if (IdentifyGloSys(prn))
                                {
                                    frequencyNum = gloFrequencyNum;
                                }
                                else if (IdentifyCmpSys(prn))
                                {
                                    frequencyNum = cmpFrequencyNum;
                                }

                                //计算单差电离层和电离层变化率
                                bool withOutZero = true;
                                if (frequencyNum >= 2)
                                {
                                    GPSData.GPStime lastEpochTime = new GPSData.GPStime(cdata.epochTime.Week, cdata.epochTime.Second);
                                    double lastIon = 0;
                                    double lastIod = 0;

                                    // The previous ion record comes from qcpar.ionDataSv[prn], so
                                    // the rate continues across calls; null means this satellite
                                    // has no record yet.
                                    if (qcpar.ionDataSv[prn] != null)
                                    {
                                        lastEpochTime = new GPSData.GPStime(qcpar.ionDataSv[prn].epochTime.Week, qcpar.ionDataSv[prn].epochTime.Second);
                                        lastIon = qcpar.ionDataSv[prn].relativeIon;
                                        lastIod = qcpar.ionDataSv[prn].iod;
                                    }
                                    if (L1 == 0 || L2 == 0)
                                    {
                                        withOutZero = false;
                                    }
                                    if (withOutZero)
                                    {
                                        // initialMark[prn] is this satellite's count of dual-phase
                                        // epochs, kept across calls. It is incremented before the
                                        // call, so starting from 0 the first value passed is 1.
                                        // referenceIon[prn] is passed by ref and stays in qcpar.
                                        ++qcpar.initialMark[prn];
                                        IonData ionData = new IonData();
                                        int indOfAddingToList = GetIonIodRealtime(L1, L2, epochTime, satEle, qcpar.initialMark[prn], ref qcpar.referenceIon[prn], lastEpochTime, lastIon, lastIod, prn, ref sData, ref ionData);
                                        if (indOfAddingToList == 1)
                                        {
                                            // Only the latest kept record is stored per satellite,
                                            // copied field by field with a new GPStime.
                                            if (qcpar.ionDataSv[prn] == null)
                                                qcpar.ionDataSv[prn] = new IonData();
                                            qcpar.ionDataSv[prn].epochTime = new GPSData.GPStime(ionData.epochTime.Week, ionData.epochTime.Second);
                                            qcpar.ionDataSv[prn].relativeIon = ionData.relativeIon;
                                            qcpar.ionDataSv[prn].iod = ionData.iod;
                                        }
                                        gl_slip = ionData.iodSlip;
                                    }
                                }
                                else if (frequencyNum == 1)
                                {
                                    gl_slip = false;
                                    if (P1 == 0 || L1 == 0)
                                    {
                                        withOutZero = false;
                                    }
                                    double waveL1 = 0;
                                    if (withOutZero && satEle >= 0 && General.GetWaveLength(prn, 1, out waveL1) == 1)
                                    {
                                        gl_slip = false;
                                        double C = Constant.C / waveL1;//频率
                                        double satClk = 0;//卫星钟差
                                        double tro = 0;//对流层
                                        double ion = 0;//电离层
                                        double LongL = L1 * waveL1;//载波长度
                                        Position.SpatialPosition satXYZ = cdata.GnssObservN[j].satXYZ;
                                        satClk = cdata.GnssObservN[j].satClk;
                                        // Range from the averaged caller position, which equals
                                        // MeanCoor whenever there is at least one epoch.
                                        double satDist = Math.Sqrt(Math.Pow(satXYZ.x - meanCoor.x, 2) + Math.Pow(satXYZ.y - meanCoor.y, 2) + Math.Pow(satXYZ.z - meanCoor.z, 2));
                                        double c = P1;

                                        int hour = epochTime.datetime.Hour;
                                        IonCorrection.GetIonCorrBySingleMode(hour, meanCoor, meanCoordinates, satEle, satXYZ, C, out ion);
                                        TroCorrection.GetTroCorrBySaas(epochTime.datetime.DayOfYear, meanCoordinates, satEle, out tro);
                                        c -= satClk * Constant.C + ion + tro;
                                        // Every epoch carries the caller's position, so detection
                                        // runs for all epochs unless MeanCoor.x is 0.
                                        if (epochStaPos[epoch_i].coor.x != 0)
                                        {
                                            double StationClk = 0;

                                            if (IdentifyGpsSys(prn))
                                            {
                                                StationClk = epochStaPos[epoch_i].gpsClk;
                                            }
                                            else if (IdentifyCmpSys(prn))
                                            {
                                                StationClk = epochStaPos[epoch_i].cmpClk;
                                            }
                                            else if (IdentifyGloSys(prn))
                                            {
                                                StationClk = epochStaPos[epoch_i].gloClk;
                                            }
                                            LongL = LongL - satClk * Constant.C;
                                            LongL = LongL - ion;
                                            LongL = LongL - tro;
                                            LongL = LongL - StationClk * Constant.C;

                                            double difference1 = 0;
                                            double waveL = 10;

                                            //探测周跳
                                            difference1 = satDist - LongL;
                                            waveL = 10;
                                            // The detector for prn - 1 comes from qcpar, so its
                                            // fitted history includes epochs from earlier calls.
                                            Cdetect[prn - 1].Detect(epochTime, L1 * waveL1 - P1, difference1, waveL, out gl_slip);

                                            if (gl_slip)
                                            {
                                                // The real-time elevation test decides which slip
                                                // counter is raised.
                                                if (General.TestAboveElevationRealtime(satEle))
                                                {
                                                    sData.numOfIodSlipAboveEM++;
                                                }
                                                else
                                                {
                                                    sData.numOfIodSlipBelowEM++;
                                                }
                                            }
                                        }
                                    }
                                }

                                //计算MP
                                withOutZero = true;
                                if (frequencyNum == 1)
                                {
                                    if (P1 == 0 || L1 == 0)
                                    {
                                        withOutZero = false;
                                    }
                                    if (withOutZero)
                                    {
                                        MpData mpData = new MpData();
                                        // The real-time MP helpers also receive qcpar.
                                        int indOfAddingToList = GetSingleFreqMpToRealTime(prn, epochTime, P1, L1, satEle,
                                            MPItem.Count, gl_slip, ref sData, ref mpData, qcpar);
                                        if (indOfAddingToList == 1)
                                        {
                                            MPItem.Add(mpData);
                                        }
                                    }
                                    else
                                    {
                                        if (gl_slip)
                                        {
                                            sData.numOfIODOrMpSlipBelowEM++;
                                        }
                                    }
                                }
                                else if (frequencyNum == 2)
                                {
                                    if (P1 == 0 || P2 == 0 || L1 == 0 || L2 == 0)
                                    {
                                        withOutZero = false;
                                    }
                                    if (withOutZero)
                                    {
                                        MpData mpData = new MpData();
                                        int indOfAddingToList = GetMpToRealTime(prn, epochTime, P1, P2, L1, L2, satEle, MPItem.Count, gl_slip, ref sData, ref mpData, qcpar);
                                        if (indOfAddingToList == 1)
                                        {
                                            MPItem.Add(mpData);
                                        }
                                    }
                                    else
                                    {
                                        if (gl_slip)
                                        {
                                            sData.numOfIODOrMpSlipBelowEM++;
                                        }
                                    }
                                }
                                else if (frequencyNum == 3)
                                {
                                    if (P1 == 0 || P2 == 0 || L1 == 0 || L2 == 0 || P5 == 0 || L5 == 0)
                                    {
                                        withOutZero = false;
                                    }
                                    if (withOutZero)
                                    {
                                        MpData mpData = new MpData();
                                        int indOfAddingToList = GetTriMpToRealTime(prn, epochTime, P1, P2, P5, L1, L2, L5, satEle, MPItem.Count, gl_slip, ref sData, ref mpData, qcpar);
                                        if (indOfAddingToList == 1)
                                        {
                                            MPItem.Add(mpData);
                                        }
                                    }
                                    else
                                    {
                                        if (gl_slip)
                                        {
                                            sData.numOfIODOrMpSlipBelowEM++;
                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }
                    if (MPItem.Count != 0)
                    {
                        // A satellite with new MP records replaces its earlier list. A satellite
                        // with none keeps its earlier list, and its flag stays false. The Remove
                        // then Add pair has the same effect as assigning through the indexer.
                        if (qcpar.mpDataAllSvsToRealTime.ContainsKey(prn))
                        {
                            qcpar.mpDataAllSvsToRealTime.Remove(prn);
                            qcpar.mpDataAllSvsToRealTime.Add(prn, MPItem);
                            flag_whetherNotContail_thisSat[prn] = true;
                        }
                        else
                        {
                            qcpar.mpDataAllSvsToRealTime.Add(prn, MPItem);
                            flag_whetherNotContail_thisSat[prn] = true;
                        }
                    }
                }
            }

            if (sData.numOfIODOrMpSlipAboveEM == 0)
            {
                sData.oSlipsRatio = sData.numOfCompleteObsAboveEM / 1;
            }
            else
            {
                sData.oSlipsRatio = (double)sData.numOfCompleteObsAboveEM / (double)sData.numOfIODOrMpSlipAboveEM;
            }

            // The RMS step gets the whole dictionary, including lists from earlier calls, and the
            // flags mark the lists refreshed now.
            GetTriMpRmsToRealTime(qcpar.mpDataAllSvsToRealTime, ref sData, satSystems, flag_whetherNotContail_thisSat, qcpar);
            return 1;
        }

        /// <summary>
        /// 求MP和电离层（老文件HQC）
        /// </summary>
        public static int GetIonMp(List<EpochGnssObserv> gnssObs, ref SFileData sData, int[] satSystems)
        {
            int maxsats = Constant.GNSS_MAXSATS;
            int ep = gnssObs.Count;
            // Same clearing as GetIonTriMp: the static lists afterwards hold only this batch.
            floatMpList.Clear();
            mpDataAllSvs.Clear();
            ionAllSvs.Clear();
            for (int prn = 1; prn <= maxsats; prn++)
            {
                // Only the first three satSystems slots are read. Galileo satellites are not
                // filtered here and go through the same dual-frequency path as the rest.
                if (!(satSystems[0] == 0 && IdentifyGpsSys(prn) || satSystems[1] == 0 && IdentifyGloSys(prn) || (satSystems[2] == 0 && IdentifyCmpSys(prn))))
                {
                    //一颗星的IOD
                    List<IonData> itemIon = new List<IonData>();
                    int IodNum = 0;//这颗星载波相位的观测数
                    double referenceIon = 0;//参考值

                    //一颗星的MP
                    List<MpData> itemMp = new List<MpData>();//某颗星的mp集合
                    floatMpList.Clear();
                    for (int epoch_i = 0; epoch_i < ep; epoch_i++)
                    {
                        EpochGnssObserv cdata = gnssObs[epoch_i];
                        int num = cdata.obsnum;
                        for (int j = 0; j < num; j++)
                        {
                            if (prn == cdata.GnssObservN[j].Prn)
                            {
                                bool gl_slip = false;//标记该颗星有无周跳
                                //P1 C1
                                double P1 = cdata.GnssObservN[j].P1;
                                if (P1 == 0) P1 = cdata.GnssObservN[j].C1;
                                double P2 = cdata.GnssObservN[j].P2;
                                double L1 = cdata.GnssObservN[j].L1;
                                double L2 = cdata.GnssObservN[j].L2;
                                double satEle = cdata.GnssObservN[j].Ele;
                                GPSData.GPStime epochTime = new GPSData.GPStime(cdata.epochTime.Week, cdata.epochTime.Second);

                                // The previous kept record supplies time, relative ion and iod; on
                                // the first epoch they default to this epoch's time and zeros.
                                GPSData.GPStime lastEpochTime = new GPSData.GPStime(cdata.epochTime.Week, cdata.epochTime.Second);
                                double lastIon = 0;
                                double lastIod = 0;
                                if (itemIon.Count > 0)
                                {
                                    lastEpochTime = new GPSData.GPStime(itemIon[itemIon.Count - 1].epochTime.Week, itemIon[itemIon.Count - 1].epochTime.Second);
                                    lastIon = itemIon[itemIon.Count - 1].relativeIon;
                                    lastIod = itemIon[itemIon.Count - 1].iod;
                                }

                                //计算单差电离层和电离层变化率
                                bool withOutZero = true;
                                // Every satellite is handled as dual-frequency here. The ion
                                // series needs L1 and L2, MP needs P1, P2, L1 and L2, and P5/L5
                                // are never read.
                                if (L1 == 0 || L2 == 0)
                                {
                                    withOutZero = false;
                                }
                                if (withOutZero)
                                {
                                    IodNum++;
                                    IonData ionData = new IonData();
                                    int indOfAddingToList = GetIonIod(L1, L2, epochTime, satEle, IodNum, ref referenceIon, lastEpochTime, lastIon, lastIod, prn, ref sData, ref ionData);
                                    if (indOfAddingToList == 1)
                                    {
                                        itemIon.Add(ionData);
                                    }
                                    // The ion step's slip flag is handed on to GetMp for this
                                    // epoch.
                                    gl_slip = ionData.iodSlip;
                                }

                                //计算MP
                                withOutZero = true;
                                if (P1 == 0 || P2 == 0 || L1 == 0 || L2 == 0)
                                {
                                    withOutZero = false;
                                }
                                if (withOutZero)
                                {
                                    MpData mpData = new MpData();
                                    int indOfAddingToList = GetMp(prn, epochTime, P1, P2, L1, L2, satEle,
                                        itemMp.Count, gl_slip, ref sData, ref mpData);
                                    if (indOfAddingToList == 1)
                                    {
                                        itemMp.Add(mpData);
                                    }
                                }
                                else
                                {
                                    // A slip on an epoch without complete dual-frequency code and
                                    // phase is counted below the mask whatever the elevation.
                                    if (gl_slip)
                                    {
                                        sData.numOfIODOrMpSlipBelowEM++;
                                    }
                                }
                                break;
                            }
                        }
                    }
                    if (itemIon.Count != 0) ionAllSvs.Add(itemIon);
                    if (itemMp.Count != 0) mpDataAllSvs.Add(itemMp);
                }
            }
            if (sData.numOfIODOrMpSlipAboveEM == 0)
            {
                sData.oSlipsRatio = sData.numOfCompleteObsAboveEM / 1;
            }
            else
            {
                sData.oSlipsRatio = (double)sData.numOfCompleteObsAboveEM / (double)sData.numOfIODOrMpSlipAboveEM;
            }
            // The dual-frequency RMS step GetMpRms, not the three-frequency one, closes this path.
            GetMpRms(mpDataAllSvs, ref sData);
            return 1;
        }

        /// <summary>
        /// Returns a1 only when it is strictly greater. On a tie, or when either value is NaN, the
        /// comparison fails and a2 is returned. Example: max(2, 2) returns a2, max(NaN, 1) returns
        /// 1, and max(1, NaN) returns NaN.
        /// </summary>
        public static double max(double a1, double a2)
        {
            double larger = 0;

            if (a1 > a2)
            {
                larger = a1;
            }
            else
            {
                larger = a2;
            }
            return larger;
        }

        /// <summary>
        /// 计算均值和中误差
        /// </summary>
        public static void CalculateRunMeanRms(List<FloatMp> floatMpList, ref double runRms, ref double runMean, int mark)
        {
            // With fewer than two records, both mean and RMS are set to 0 and nothing else is
            // computed.
            int num = floatMpList.Count;
            if (num <= 1)
            {
                runMean = 0;
                runRms = 0;
                return;
            }
            // The sums start from the runMean and runRms values passed in, so callers must pass 0
            // to get a plain mean and RMS. mark 1 reads relativeMp1 and mark 2 reads relativeMp2.
            // Any other mark leaves count at 0, and the divisions then give NaN or infinity.
            int count = 0;
            if (mark == 1)
            {
                for (int i = 0; i < num; i++)
                {
                    runMean = runMean + floatMpList[i].relativeMp1;
                    count++;
                }
            }
            else if (mark == 2)
            {
                for (int i = 0; i < num; i++)
                {
                    runMean = runMean + floatMpList[i].relativeMp2;
                    count++;
                }
            }
            // count always equals num when mark is 1 or 2.
            runMean = runMean / count;
            if (mark == 1)
            {
                for (int i = 0; i < num; i++)
                {
                    runRms = runRms + Math.Pow((floatMpList[i].relativeMp1 - runMean), 2);
                }
            }
            else if (mark == 2)
            {
                for (int i = 0; i < num; i++)
                {
                    runRms = runRms + Math.Pow((floatMpList[i].relativeMp2 - runMean), 2);
                }
            }

            // The RMS divides by count, not count - 1. Example: relativeMp1 values 1 and 3 give
            // mean 2, squared deviations 1 + 1 = 2, and RMS sqrt(2 / 2) = 1.
            runRms = Math.Sqrt(runRms / count);
        }

        /// <summary>
        /// Cleared at the start of GetIonTriMp and GetIonMp and again before each satellite; no
        /// code here adds to it.
        /// </summary>
        public static System.Collections.Generic.List<FloatMp> floatMpList;
        /// <summary>
        /// One list of kept MP records per satellite that had any, from the last GetIonTriMp or
        /// GetIonMp call. It is passed to the RMS step; the real-time method does not touch it.
        /// </summary>
        public static System.Collections.Generic.List<System.Collections.Generic.List<MpData>> mpDataAllSvs;
        /// <summary>
        /// One list of kept ionosphere records per satellite that had any, from the last
        /// GetIonTriMp or GetIonMp call.
        /// </summary>
        public static System.Collections.Generic.List<System.Collections.Generic.List<IonData>> ionAllSvs;
    }
}
