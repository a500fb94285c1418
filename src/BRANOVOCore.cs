/*
 * Runs quality checks on GNSS observation files and writes their results as S files and HTML
 * reports. A check loads observations and broadcast ephemerides, either from a RINEX observation
 * file and its sibling navigation files or from a binary stream fed through TaidouDecoder. It
 * thins the epochs to a requested interval with SetDt and hands them to InnerQC, InnerTriQC or
 * InnerTriQC2, which run six progress-reported steps: format conversion, satellite positions, a
 * mean station coordinate, elevation and azimuth, data completeness, and ionosphere, multipath and
 * cycle-slip statistics. State is shared through statics: ephemerides go into the GPSData
 * satellite classes, thresholds and elevation masks live in Param and are set through SetParam or
 * SetParam2, and each multipath run replaces listDrawData. The realtime variant is called once per
 * incoming batch and keeps its running station coordinate and time marks in a Qcparameter between
 * calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Position;
using BRANOVO.Properties;

namespace BRANOVO
{
    /// <summary>
    /// HQC核心计算类
    /// </summary>
    public class BRANOVOCore
    {
        /// <summary>
        /// Progress hook raised at steps 1 to 6 of 6 by the offline checks, with a null sender and
        /// a CustomEventArgs carrying the step and a resource text. Being static, every subscriber
        /// hears every check run in the process.
        /// </summary>
        public static event DelegateClassHandle BranovoProcess;

        /// <summary>
        /// Joins the navigation file paths into sData.inputNFile, both in ExternalTriQCMultiFormat
        /// and in ExternalQC.
        /// </summary>
        private const string NavFileSeparator = ";";

        #region 参数
        /// <summary>
        /// 获取绘图数据
        /// </summary>
        public static List<DrawData> listDrawData = new List<DrawData>();
        /// <summary>
        /// 设置是否保存绘图数据
        /// </summary>
        public static bool isSaveDrawData = false;
        #endregion

        #region 质量检核
        /// <summary>
        /// Checks one observation file whose format is chosen from its name. sysMark selects
        /// systems by index: 0 GPS, 1 GLONASS, 2 CMP, and InnerTriQC2 also reads index 3 directly,
        /// so the array needs at least four entries. Returns -8 for an unknown format, -7 when any
        /// selected file fails to load, otherwise the InnerTriQC2 code. No Galileo ephemeris is
        /// loaded here, so galNav reaches InnerTriQC2 as null.
        /// </summary>
        public static int ExternalTriQCMultiFormat(string inpFile, out SFileData sData,
                                                   int[] sysMark, double dt,
                                                   bool autoDetectFrequencyNum,
                                                   int gpsFrequencyNum,
                                                   int cmpFrequencyNum,
                                                   int gloFrequencyNum)
        {
            ObsFileType obsType;
            // The returned flag is ignored; only obsType steers the branches below.
            IdentifyObsType(inpFile, out obsType);

            List<GPSData.EpochObserv> obsData = new List<GPSData.EpochObserv>();
            List<GPSData.NavData> gpsNavData = null;
            List<GPSData.CMPNav> cmpNav = null;
            List<GPSData.GLONav> gloNavData = null;
            List<GPSData.GALNav> galNav = null;

            // sData is created here and passed on by ref, so inputOFile and inputNFile set in this
            // method survive into the result that InnerTriQC2 fills.
            sData = new SFileData();
            sData.inputOFile = inpFile;
            int frequencyNum = 0;

            string GNavFile = "", NavFile = "", CNavFile = "";
            if (obsType == ObsFileType.RINEX_FORMAT)
            {
                // Sibling navigation files share the observation file name with its last character
                // swapped, e.g. "site0010.20o" gives "site0010.20N", "site0010.20G" and
                // "site0010.20C".
                NavFile = inpFile.Substring(0, inpFile.Length - 1) + "N";
                GNavFile = inpFile.Substring(0, inpFile.Length - 1) + "G";
                CNavFile = inpFile.Substring(0, inpFile.Length - 1) + "C";
                // inputNFile only lists files that exist and whose system is selected. GPS is
                // added with no separator and the others with a leading ";", so with only GLONASS
                // and CMP selected the text reads ";x.20G;x.20C".
                sData.inputNFile = "";

                if (System.IO.File.Exists(NavFile))
                {
                    if (sysMark[0] == 1)
                    {
                        sData.inputNFile = sData.inputNFile + NavFile;
                    }
                }
                else
                {
                    // An empty path marks the file as absent, which makes the load step below skip
                    // it.
                    NavFile = "";
                }
                if (System.IO.File.Exists(GNavFile))
                {
                    if (sysMark[1] == 1)
                    {
                        sData.inputNFile = sData.inputNFile + NavFileSeparator + GNavFile;
                    }
                }
                else
                {
                    GNavFile = "";
                }
                if (System.IO.File.Exists(CNavFile))
                {
                    if (sysMark[2] == 1)
                    {
                        sData.inputNFile = sData.inputNFile + NavFileSeparator + CNavFile;
                    }
                }
                else
                {
                    CNavFile = "";
                }

                try
                {
                    // frequencyNum comes back from the reader and is used for every system when
                    // autoDetectFrequencyNum is set. Any exception becomes -7, and sData then
                    // holds only the file names.
                    FileOperation.readGnssOFile(inpFile, ref obsData, ref frequencyNum);
                }
                catch
                {
                    return -7;
                }

                // A navigation list is created only for a selected system whose file exists;
                // otherwise it stays null, and InnerTriQC2 turns null into an empty ephemeris
                // list.
                if (sysMark[0] == 1 && NavFile != "")
                {
                    gpsNavData = new List<GPSData.NavData>();
                    NFileHeader tempheader = new NFileHeader();
                    try
                    {
                        FileOperation.Load_NFile(NavFile, ref gpsNavData, ref tempheader);
                    }
                    catch
                    {
                        return -7;
                    }
                }
                if (sysMark[1] == 1 && GNavFile != "")
                {
                    double tempdata = 0.0;
                    gloNavData = new List<GPSData.GLONav>();
                    try
                    {
                        FileOperation.Load_GFile(GNavFile, ref gloNavData, ref tempdata);
                    }
                    catch
                    {
                        return -7;
                    }
                }
                if (sysMark[2] == 1 && CNavFile != "")
                {
                    cmpNav = new List<GPSData.CMPNav>();
                    NFileHeader tempheader = new NFileHeader();
                    try
                    {
                        FileOperation.Load_CFile(CNavFile, ref cmpNav, ref tempheader);
                    }
                    catch
                    {
                        return -7;
                    }
                }

            }
            else if (obsType == ObsFileType.TAIDOU_FORMAT)
            {
                // The binary stream is taken as single-frequency. The whole file is read into
                // memory and parsed byte by byte; each finished flag says whether that record type
                // was completed, and a record type that never completes leaves its list as it was
                // (empty observations or null navigation data).
                frequencyNum = 1;
                TaidouDecoder decoder = new TaidouDecoder();
                byte[] data = decoder.ReadBytes(inpFile);

                for (var i = 0; i < data.Length; i++)
                {
                    decoder.ParseByte(data[i]);
                }

                if (decoder._bIs_3001Finished)
                {
                    // Copies the decoder's epochs into a new list; if no epoch record finished,
                    // obsData stays empty and InnerTriQC2 reports -4.
                    obsData = new List<GPSData.EpochObserv>(decoder.GetGNSSEpochdatas());
                }

                if (decoder._bIs_30031Finished)
                {
                    gpsNavData = new List<GPSData.NavData>(decoder.GetGPSNdatas());
                }

                if (decoder._bIs_30032Finished)
                {
                    gloNavData = new List<GPSData.GLONav>(decoder.GetGLONdatas());
                }

                if (decoder._bIs_30033Finished)
                {
                    cmpNav = new List<GPSData.CMPNav>(decoder.GetCMPNdatas());
                }

            }
            else
            {
                // Unknown file type; sData holds only inputOFile at this point.
                return -8;
            }
            // Besides thinning the epochs to dt, SetDt also sets Param.dataGap, which later
            // completeness counting reads.
            SetDt(obsData, dt, out List<GPSData.EpochObserv> UsedObsData);
            // A null station coordinate makes the inner check compute the mean coordinate from the
            // data itself.
            Position.SpatialPosition staCoor = null;
            int result;
            if (autoDetectFrequencyNum)
            {
                // Auto detection uses the file's frequency count for all four systems. The manual
                // branch passes gloFrequencyNum in both the GLONASS and the Galileo slot.
                result = InnerTriQC2(UsedObsData, gpsNavData, gloNavData, cmpNav, galNav, staCoor, ref sData, sysMark,
                                     frequencyNum, frequencyNum, frequencyNum, frequencyNum);
            }
            else
            {
                result = InnerTriQC2(UsedObsData, gpsNavData, gloNavData, cmpNav, galNav, staCoor, ref sData, sysMark,
                                     gpsFrequencyNum, cmpFrequencyNum, gloFrequencyNum, gloFrequencyNum);
            }

            // InnerTriQC2 leaves exactly one DrawData entry in listDrawData; unless isSaveDrawData
            // is set it is dropped here, so callers that want plots must set the flag before the
            // call.
            if (!isSaveDrawData)
            {
                listDrawData.Clear();
            }
            return result;
        }

        /// <summary>
        /// Checks an observation file with explicitly given navigation files. inputNFile needs at
        /// least three entries, read as [0] GPS, [1] GLONASS and [2] CMP; an empty string skips
        /// that system. The observation reader's count is passed to InnerQC as the frequency count.
        /// Returns -7 with an empty SFileData when any load fails.
        /// </summary>
        public static int ExternalQC(string inputOFile, string[] inputNFile, out SFileData sData,
                                     int[] sysMark, double dt)
        {

            string GNavFile = inputNFile[1];
            string NavFile = inputNFile[0];
            string CNavFile = inputNFile[2];

            List<GPSData.EpochObserv> obsData = new List<GPSData.EpochObserv>();
            int obsNum = 0;
            try
            {
                // obsNum receives the same count that ExternalTriQCMultiFormat calls frequencyNum,
                // and InnerQC only computes multipath when it is 2.
                FileOperation.readGnssOFile(inputOFile, ref obsData, ref obsNum);
            }
            catch (Exception e)
            {
                sData = new SFileData();
                return -7;
            }

            // Unlike the multi-format path, each navigation list here starts empty rather than
            // null, so a skipped system still hands InnerQC a usable empty list.
            List<GPSData.NavData> gpsNavData = new List<GPSData.NavData>();
            if (sysMark[0] == 1)
            {
                if (NavFile != "")
                {
                    try
                    {
                        NFileHeader tempheader = new NFileHeader();
                        FileOperation.Load_NFile(NavFile, ref gpsNavData, ref tempheader);
                    }
                    catch
                    {
                        sData = new SFileData();
                        return -7;
                    }
                }
            }

            List<GPSData.GLONav> gloNavData = new List<GPSData.GLONav>();
            if (sysMark[1] == 1)
            {
                if (GNavFile != "")
                {
                    try
                    {
                        double tempdata = 0.0;
                        FileOperation.Load_GFile(GNavFile, ref gloNavData, ref tempdata);
                    }
                    catch
                    {
                        sData = new SFileData();
                        return -7;
                    }
                }
            }

            List<GPSData.CMPNav> cmpNav = new List<GPSData.CMPNav>();
            if (sysMark[2] == 1)
            {
                if (CNavFile != "")
                {
                    try
                    {
                        NFileHeader tempheader = new NFileHeader();
                        FileOperation.Load_CFile(CNavFile, ref cmpNav, ref tempheader);
                    }
                    catch
                    {
                        sData = new SFileData();
                        return -7;
                    }
                }
            }

            SetDt(obsData, dt, out List<GPSData.EpochObserv> UsedObsData);

            Position.SpatialPosition staCoor = null;

            int result = InnerQC(UsedObsData, gpsNavData, gloNavData, cmpNav, staCoor, out sData, sysMark, obsNum);
            // InnerQC hands back a new SFileData, so the file names that the reports print are set here.
            sData.inputOFile = inputOFile;
            // All three slots are joined, blanks included: {"a.20N", "", "a.20C"} gives
            // "a.20N;;a.20C".
            sData.inputNFile = string.Join(NavFileSeparator, inputNFile);
            return result;
        }

        /// <summary>
        /// 质检内层函数
        /// </summary>
        /// <param name="obsData"></param>
        /// <param name="gpsNavData"></param>
        /// <param name="gloNavData"></param>
        /// <param name="staCoor"></param>
        /// <param name="sData"></param>
        /// <param name="sysMark"></param>
        /// <param name="frequencyNum"></param>
        /// <returns></returns>
        public static int InnerQC(List<GPSData.EpochObserv> obsData, List<GPSData.NavData> gpsNavData, List<GPSData.GLONav> gloNavData, List<GPSData.CMPNav> cmpNav,
                                  Position.SpatialPosition staCoor, out SFileData sData, int[] sysMark, int frequencyNum)
        {
            // The result starts as success, errCode 1 with its message. Later steps may overwrite
            // it with -4 (no usable observations), -5 (no ephemeris or satellite positions), -6 (a
            // threshold failed) or the positioning flag, and the method returns the final errCode.
            sData = new SFileData
            {
                abNormal = false,
                errCode = 1,
                errMsg = Resources.Q0xHNsG7KM
            };

            // Only the first three system slots are used by this two-system-style check; Galileo
            // is not handled here.
            sData.systemMark[0] = (short)sysMark[0];
            sData.systemMark[1] = (short)sysMark[1];
            sData.systemMark[2] = (short)sysMark[2];
            
            // An empty or null observation list stops the check before any progress event is
            // raised.
            if (obsData == null || obsData.Count == 0)
            {
                sData.abNormal = true;
                sData.errMsg = Resources.NI0RlUc1fT;
                sData.errCode = -4;
                return -4;
            }

            /* 启动进度 */
            if (BranovoProcess != null)
            {
                // Each progress event is built only when a handler is attached and is raised
                // synchronously on the checking thread.
                var e = new CustomEventArgs
                {
                    currentStep = 1,
                    totalStep = 6,
                    info = Resources.zOBWxDWzbG
                };
                BranovoProcess(null, e);
            }

            /* 1、读取观测数据 */
            var UsedObsData = new List<EpochGnssObserv>();
            // ChangeFormat converts the epochs and keeps only systems selected in sysMark, so a
            // file with observations solely from deselected systems also ends with -4.
            General.ChangeFormat(obsData, ref UsedObsData, sysMark);
            if (UsedObsData.Count == 0)
            {
                sData.abNormal = true;
                sData.errMsg = Resources.NI0RlUc1fT;
                sData.errCode = -4;
                return -4;
            }

            // Later steps read ephemerides from these static lists. A deselected or missing system
            // gets a fresh empty list so nothing from a previous check is reused.
            if (sysMark[0] == 1 && gpsNavData != null)
            {
                GPSData.Satellite.broadcastEphemeris = gpsNavData;
            }
            else
            {
                GPSData.Satellite.broadcastEphemeris = new List<GPSData.NavData>();
            }
            if (sysMark[1] == 1 && gloNavData != null)
            {
                GPSData.GloSatellite.EphemerisLists = gloNavData;
            }
            else
            {
                GPSData.GloSatellite.EphemerisLists = new List<GPSData.GLONav>();
            }
            if (sysMark[2] == 1 && cmpNav != null)
            {
                GPSData.CmpSatellite.broadcastEphemeris = cmpNav;
            }
            else
            {
                GPSData.CmpSatellite.broadcastEphemeris = new List<GPSData.CMPNav>();
            }

            // The global elevation mask is saved here and restored at the end, so the -0.01
            // override below lasts for this run only.
            var sData_ElevationMask = Param.degElevationMask;

            // Missing ephemerides for every selected system is not fatal here: errCode becomes -5,
            // abNormal stays false, and the mask drops to -0.01 so the remaining steps still run
            // on the raw observations.
            if (GPSData.Satellite.broadcastEphemeris.Count == 0 &&
                GPSData.GloSatellite.EphemerisLists.Count == 0 &&
                GPSData.CmpSatellite.broadcastEphemeris.Count == 0)//如果质检选中卫星系统都没有广播星历
            {
                sData.abNormal = false;
                sData.errMsg = Resources.d5upDqbMgQ;
                sData.errCode = -5;
                Param.degElevationMask = -0.01;
            }


            /* 2、数据质量检核 */
            /* 2.1 数据采样间隔 时间段 */
            var dt = 0.0;
            // The interval is estimated from the converted epochs. Start and end come from the
            // first and last epochs, so the list is expected in time order.
            General.GetDt(UsedObsData, ref dt);
            var StartGPST = new GPSData.GPStime(UsedObsData[0].epochTime.Week, UsedObsData[0].epochTime.Second);
            var EndGPST = new GPSData.GPStime(UsedObsData[UsedObsData.Count - 1].epochTime.Week, UsedObsData[UsedObsData.Count - 1].epochTime.Second);

            /* 2.2 卫星轨道预测 */
            FillGloNavList.fillNavList.Clear();
            // fillNavList is cleared even when GLONASS is off, so no filled orbits from an earlier
            // check remain. index_SV is one-based: the first PRN in the range gives 1.
            if (sysMark[1] == 1 && GPSData.GloSatellite.EphemerisLists.Count != 0)
            {
                Hashtable GloChannelLookUp = new Hashtable();
                FillGloNavList.fillNavList.Clear();
                for (var PRN_GLONASS = Constant.PRN_GLONASS_START; PRN_GLONASS <= Constant.PRN_GLONASS_END; PRN_GLONASS++)
                {
                    var index_SV = PRN_GLONASS - Constant.PRN_GLONASS_START + 1;
                    General.FillGLOEphemerides(index_SV, GPSData.GloSatellite.EphemerisLists, StartGPST, EndGPST, ref GloChannelLookUp);
                }
                // The channel table built for this time span replaces the one in Param used by
                // later GLONASS steps.
                Param.GloChannelLookUp = GloChannelLookUp;
            }

            /* 2.3 单点定位 */
            var SatXYZ = new List<EpochGnssObserv>();
            var SatClkOft = new List<EpochGnssObserv>();

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 2,
                    totalStep = 6,
                    info = Resources.Q4sDbBjjcz
                };
                BranovoProcess(null, e2);
            }

            // GetGnssSatPos fills SatXYZ with positioned satellites and SatClkOft with clock
            // offsets; -1 or an empty result is treated like missing ephemerides.
            var code = General.GetGnssSatPos(UsedObsData, ref SatXYZ, ref SatClkOft);
            if (code == -1 || SatXYZ.Count == 0)
            {
                sData.abNormal = false;
                sData.errMsg = Resources.d5upDqbMgQ;
                sData.errCode = -5;
                Param.degElevationMask = -0.01;
            }

            // Covers both -5 causes above: with no satellite positions, the raw converted epochs
            // stand in for SatXYZ so completeness and multipath can still be counted.
            if (sData.errCode == -5)
            {
                SatXYZ = UsedObsData;
                Param.degElevationMask = -0.01;
            }


            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 3,
                    totalStep = 6,
                    info = Resources.aDwbmeSM2M
                };
                BranovoProcess(null, e2);
            }

            // Both external callers pass null, so the station coordinate is normally computed; a
            // caller-supplied coordinate leaves flag at 1 and skips positioning.
            var calPos = false;
            if (staCoor == null)
            {
                calPos = true;
            }

            var flag = 1;
            if (calPos)
            {
                staCoor = new Position.SpatialPosition();
                // GetStationMeanCoor returns 1 on success and writes the averaged coordinate into
                // staCoor.
                flag = GnssSpp.GetStationMeanCoor(SatXYZ, ref staCoor);
            }

            // A positioning failure ends the check only when ephemerides were available. Flags -3,
            // -2, -1 and 0 get their own messages, any other value keeps the generic one, and the
            // flag becomes errCode. The elevation mask needs no restore on this path, since it is
            // only lowered together with -5.
            if (flag != 1 && sData.errCode != -5)
            {
                sData.abNormal = true;
                sData.errMsg = Resources.iMMiPf6qeR;
                if (flag == -3)
                {
                    sData.errMsg = Resources.sSlj9rKOo7;
                }
                else if (flag == -2)
                {
                    sData.errMsg = Resources.aEQj6DW2HX;
                }
                else if (flag == -1)
                {
                    sData.errMsg = Resources.Ej81N8kayQ;
                }
                else if (flag == 0)
                {
                    sData.errMsg = Resources.JjvjhFNAM6;
                }
                sData.errCode = (short)flag;
                return flag;
            }


            /* 2.4 高度角计算 */
            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 4,
                    totalStep = 6,
                    info = Resources.NRLjyWaa3R
                };
                BranovoProcess(null, e2);
            }

            // Every observation of every epoch gets elevation and azimuth from its satellite
            // position relative to staCoor; obsnum bounds the inner loop, so GnssObservN must hold
            // at least that many entries.
            for (int i = 0, index = SatXYZ.Count; i < index; i++)
            {
                for (int j = 0; j < SatXYZ[i].obsnum; j++)
                {
                    double arcEle = 0;
                    double arcAzi = 0;
                    General.GetArcEleAndAzi(SatXYZ[i].GnssObservN[j].satXYZ, staCoor, ref arcEle, ref arcAzi);
                    SatXYZ[i].GnssObservN[j].Ele = arcEle;
                    SatXYZ[i].GnssObservN[j].Azi = arcAzi;
                }

            }
            //赋值测站坐标
            sData.X = staCoor.x;
            sData.Y = staCoor.y;
            sData.Z = staCoor.z;

            /* 2.5 数据完整率 */
            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 5,
                    totalStep = 6,
                    info = Resources.i0jPXCM9CE
                };
                BranovoProcess(null, e2);
            }

            // dataUseRatio is a percentage while dataComThreshold is a fraction: with 0.8 the
            // limit is 80, so a ratio of 75 sets -6. The check keeps going after -6 so all
            // statistics are still filled in.
            GnssDataCompleteness.GetDataUseRatio(SatXYZ, SatClkOft, StartGPST, EndGPST, dt, staCoor, ref sData, sysMark, frequencyNum);
            if (sData.dataUseRatio < Param.dataComThreshold * 100 && sData.errCode != -5)
            {
                sData.errMsg = Resources.QualityCheckFailed;
                sData.errCode = -6;
            }

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 6,
                    totalStep = 6,
                    info = Resources.OsojVJ47UA
                };
                BranovoProcess(null, e2);
            }

            // 电离层多路径计算，频点数为2才会计算，只有一个频点时电离层层延迟无法估计为0
            if (frequencyNum == 2)//只考虑双频
            {
                // Only dual-frequency data reaches this block. GetIonMp fills the mean Mp RMS
                // values and oSlipsRatio in sData and leaves per-satellite series in
                // GnssIonMp.mpDataAllSvs.
                GnssIonMp.GetIonMp(SatXYZ, ref sData, sysMark);

                //保存绘图数据
                var singleDrawData = new DrawData();
                // The times are copied into new GPStime objects so the plot data does not share
                // them with the working values. The per-satellite lists are added by reference.
                singleDrawData.dt = dt;
                singleDrawData.StartGPST = new GPSData.GPStime(StartGPST.Week, StartGPST.Second);
                singleDrawData.EndGPST = new GPSData.GPStime(EndGPST.Week, EndGPST.Second);
                var index_SatsDrawData = GnssIonMp.mpDataAllSvs.Count;
                singleDrawData.mpDataAllSvs = new List<List<MpData>>();
                for (int i = 0; i < index_SatsDrawData; i++)//多个卫星（每个卫星有数据）
                {
                    singleDrawData.mpDataAllSvs.Add(GnssIonMp.mpDataAllSvs[i]);

                }
                // listDrawData holds only the most recent check's plot data.
                listDrawData.Clear();
                listDrawData.Add(singleDrawData);

                // The slip test fails when slipThreshold times oSlipsRatio is below 1000: with
                // slipThreshold 200 a ratio of 4 gives 800 and fails, while 5 gives exactly 1000
                // and passes. A -5 result is kept rather than replaced by -6.
                if (sData.meanRmsMp1 > Param.maxMp1Rms || sData.meanRmsMp2 > Param.maxMp2Rms || Param.slipThreshold * sData.oSlipsRatio < 1000)
                {
                    if (sData.errCode != -5)
                    {
                        sData.errMsg = Resources.QualityCheckFailed;
                        sData.errCode = -6;
                    }
                }
            }

            // The thresholds in force are copied into the report. The mask is recorded before the
            // restore below, so a -5 run reports -0.01.
            sData.maxslip1000obs = (short)Param.slipThreshold;
            sData.mp1limit = (float)Param.maxMp1Rms;
            sData.mp2limit = (float)Param.maxMp2Rms;
            sData.dataComThreshold = (float)Param.dataComThreshold;
            sData.degElevationMask = (float)Param.degElevationMask;
            // Puts back the mask saved before the check, so a -0.01 override lasts for this run
            // only.
            Param.degElevationMask = sData_ElevationMask;
            return sData.errCode;
        }


        /// <summary>
        /// Works like InnerQC but with a frequency count per system and a fourth, Galileo, slot. It
        /// publishes those counts to Param, stops with -5 when no selected system has an ephemeris,
        /// and computes multipath only when at least one of the GPS, CMP or GLONASS counts differs
        /// from 1.
        /// </summary>
        public static int InnerTriQC(List<GPSData.EpochObserv> obsData, List<GPSData.NavData> gpsNavData, List<GPSData.GLONav> gloNavData, List<GPSData.CMPNav> cmpNav, List<GPSData.GALNav> galNav,
                                  Position.SpatialPosition staCoor, out SFileData sData, int[] sysMark, int gpsFrequencyNum, int cmpFrequencyNum, int gloFrequencyNum, int galFrequencyNum)
        {
            // A fresh SFileData is returned through out, so callers must set file names
            // afterwards.
            sData = new SFileData
            {
                abNormal = false,
                errCode = 1,
                errMsg = Resources.Q0xHNsG7KM
            };
            // The per-system frequency counts are stored in Param for the routines called below.
            Param.gpsFreqNum = (short)gpsFrequencyNum;
            Param.gloFreqNum = (short)gloFrequencyNum;
            Param.cmpFreqNum = (short)cmpFrequencyNum;
            Param.galFreqNum = (short)galFrequencyNum;

            sData.systemMark[0] = (short)sysMark[0];
            sData.systemMark[1] = (short)sysMark[1];
            sData.systemMark[2] = (short)sysMark[2];
            // Shorter masks mean Galileo is off, and are widened for the steps below.
            if (sysMark.Length >= 4) { sData.systemMark[3] = (short)sysMark[3]; }
            else { sData.systemMark[3] = 0; Array.Resize(ref sysMark, 4); }
            
            if (obsData == null || obsData.Count == 0)
            {
                sData.abNormal = true;
                sData.errMsg = Resources.NI0RlUc1fT;
                sData.errCode = -4;
                return -4;
            }

            // The ephemerides for the four systems are installed in the shared statics exactly as
            // in InnerQC, with Galileo added.
            if (sysMark[0] == 1 && gpsNavData != null)
            {
                GPSData.Satellite.broadcastEphemeris = gpsNavData;
            }
            else
            {
                GPSData.Satellite.broadcastEphemeris = new List<GPSData.NavData>();
            }
            if (sysMark[1] == 1 && gloNavData != null)
            {
                GPSData.GloSatellite.EphemerisLists = gloNavData;
            }
            else
            {
                GPSData.GloSatellite.EphemerisLists = new List<GPSData.GLONav>();
            }
            if (sysMark[2] == 1 && cmpNav != null)
            {
                GPSData.CmpSatellite.broadcastEphemeris = cmpNav;
            }
            else
            {
                GPSData.CmpSatellite.broadcastEphemeris = new List<GPSData.CMPNav>();
            }
            if (sysMark[3] == 1 && galNav != null)
            {
                GPSData.GalSatellite.BrdcEphemeris = galNav;
            }
            else
            {
                GPSData.GalSatellite.BrdcEphemeris = new List<GPSData.GALNav>();
            }

            // Saved so that a -0.01 override from the satellite-position step can be undone before
            // returning.
            var sData_ElevationMask = Param.degElevationMask;

            if (GPSData.Satellite.broadcastEphemeris.Count == 0 &&
                GPSData.GloSatellite.EphemerisLists.Count == 0 &&
                GPSData.CmpSatellite.broadcastEphemeris.Count == 0 &&
                GPSData.GalSatellite.BrdcEphemeris.Count == 0)
            {
                sData.abNormal = false;
                sData.errMsg = Resources.d5upDqbMgQ;
                sData.errCode = -5;
                // Unlike InnerQC, this method stops here when no selected system has an ephemeris,
                // and leaves the elevation mask as it was for later checks.
                return -5;
            }

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 1,
                    totalStep = 6,
                    info = Resources.zOBWxDWzbG
                };
                BranovoProcess(null, e2);
            }

            var UsedObsData = new List<EpochGnssObserv>();
            // The possibly resized four-entry sysMark is passed on, so the Galileo slot is
            // readable downstream.
            General.ChangeFormat(obsData, ref UsedObsData, sysMark);
            if (UsedObsData.Count == 0)
            {
                sData.abNormal = true;
                sData.errMsg = Resources.NI0RlUc1fT;
                sData.errCode = -4;
                return -4;
            }

            var dt = 0.0;
            General.GetDt(UsedObsData, ref dt);
            var StartGPST = new GPSData.GPStime(UsedObsData[0].epochTime.Week, UsedObsData[0].epochTime.Second);
            var EndGPST = new GPSData.GPStime(UsedObsData[UsedObsData.Count - 1].epochTime.Week, UsedObsData[UsedObsData.Count - 1].epochTime.Second);

            FillGloNavList.fillNavList.Clear();
            if (sysMark[1] == 1 && GPSData.GloSatellite.EphemerisLists.Count != 0)
            {
                Hashtable PlGloChannelLookUp = new Hashtable();
                FillGloNavList.fillNavList.Clear();
                for (var PRN_GLONASS = Constant.PRN_GLONASS_START; PRN_GLONASS <= Constant.PRN_GLONASS_END; PRN_GLONASS++)
                {
                    var index_SV = PRN_GLONASS - Constant.PRN_GLONASS_START + 1;
                    General.FillGLOEphemerides(index_SV, GPSData.GloSatellite.EphemerisLists, StartGPST, EndGPST, ref PlGloChannelLookUp);
                }
                Param.GloChannelLookUp = PlGloChannelLookUp;
            }

            var SatXYZ = new List<EpochGnssObserv>();
            var SatClkOft = new List<EpochGnssObserv>();

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 2,
                    totalStep = 6,
                    info = Resources.Q4sDbBjjcz
                };
                BranovoProcess(null, e2);
            }

            // Missing satellite positions still yield -5 but, unlike missing ephemerides, do not
            // stop the run.
            var code = General.GetGnssSatPos(UsedObsData, ref SatXYZ, ref SatClkOft);
            if (code == -1 || SatXYZ.Count == 0)
            {
                sData.abNormal = false;
                sData.errMsg = Resources.d5upDqbMgQ;
                sData.errCode = -5;
                Param.degElevationMask = -0.01;
            }

            if (sData.errCode == -5)
            {
                SatXYZ = UsedObsData;
                Param.degElevationMask = -0.01;
            }

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 3,
                    totalStep = 6,
                    info = Resources.aDwbmeSM2M
                };
                BranovoProcess(null, e2);
            }

            var calPos = false;
            if (staCoor == null)
            {
                calPos = true;
            }

            var flag = 1;
            if (calPos)
            {
                staCoor = new Position.SpatialPosition();
                flag = GnssSpp.GetStationMeanCoor(SatXYZ, ref staCoor);
            }

            // Positioning failure handling matches InnerQC: it ends the check only outside the -5
            // case.
            if (flag != 1 && sData.errCode != -5)
            {
                sData.abNormal = true;
                sData.errMsg = Resources.iMMiPf6qeR;
                if (flag == -3)
                {
                    sData.errMsg = Resources.sSlj9rKOo7;
                }
                else if (flag == -2)
                {
                    sData.errMsg = Resources.aEQj6DW2HX;
                }
                else if (flag == -1)
                {
                    sData.errMsg = Resources.Ej81N8kayQ;
                }
                else if (flag == 0)
                {
                    sData.errMsg = Resources.JjvjhFNAM6;
                }
                sData.errCode = (short)flag;
                return flag;
            }

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 4,
                    totalStep = 6,
                    info = Resources.NRLjyWaa3R
                };
                BranovoProcess(null, e2);
            }

            for (int i = 0, index = SatXYZ.Count; i < index; i++)
            {
                for (int j = 0; j < SatXYZ[i].obsnum; j++)
                {
                    double arcEle = 0;
                    double arcAzi = 0;
                    General.GetArcEleAndAzi(SatXYZ[i].GnssObservN[j].satXYZ, staCoor, ref arcEle, ref arcAzi);
                    SatXYZ[i].GnssObservN[j].Ele = arcEle;
                    SatXYZ[i].GnssObservN[j].Azi = arcAzi;
                }

            }
            //赋值测站坐标
            sData.X = staCoor.x;
            sData.Y = staCoor.y;
            sData.Z = staCoor.z;

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 5,
                    totalStep = 6,
                    info = Resources.i0jPXCM9CE
                };
                BranovoProcess(null, e2);
            }

            // The three-frequency completeness routine takes the count of each system.
            GnssDataCompleteness.GetTriDataUseRatio(SatXYZ, SatClkOft, StartGPST, EndGPST, dt, staCoor, ref sData, sysMark, gpsFrequencyNum, cmpFrequencyNum, gloFrequencyNum, galFrequencyNum);
            if (sData.dataUseRatio < Param.dataComThreshold * 100 && sData.errCode != -5)
            {
                sData.errMsg = Resources.QualityCheckFailed;
                sData.errCode = -6;
            }

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 6,
                    totalStep = 6,
                    info = Resources.OsojVJ47UA
                };
                BranovoProcess(null, e2);
            }

            // The Galileo count is not part of this test: with GPS, CMP and GLONASS all at 1 the
            // block is skipped, no Mp values are judged and listDrawData is left unchanged.
            if (gpsFrequencyNum != 1 || cmpFrequencyNum != 1 || gloFrequencyNum != 1)//只要存在大于一个频点系统就进行多路径计算
            {
                GnssIonMp.GetIonTriMp(SatXYZ, ref sData, sysMark, gpsFrequencyNum, cmpFrequencyNum, gloFrequencyNum, galFrequencyNum);

                //保存绘图数据
                var singleDrawData = new DrawData();
                singleDrawData.dt = dt;
                singleDrawData.StartGPST = new GPSData.GPStime(StartGPST.Week, StartGPST.Second);
                singleDrawData.EndGPST = new GPSData.GPStime(EndGPST.Week, EndGPST.Second);
                var index_SatsDrawData = GnssIonMp.mpDataAllSvs.Count;
                singleDrawData.mpDataAllSvs = new List<List<MpData>>();
                for (int i = 0; i < index_SatsDrawData; i++)//多个卫星（每个卫星有数据）
                {
                    singleDrawData.mpDataAllSvs.Add(GnssIonMp.mpDataAllSvs[i]);

                }
                listDrawData.Clear();
                listDrawData.Add(singleDrawData);

                // Adds the third Mp RMS limit to the tests used by InnerQC.
                if (sData.meanRmsMp1 > Param.maxMp1Rms || sData.meanRmsMp2 > Param.maxMp2Rms || sData.meanRmsMp3 > Param.maxMp3Rms
                    || Param.slipThreshold * sData.oSlipsRatio < 1000)
                {
                    if (sData.errCode != -5)
                    {
                        sData.errMsg = Resources.QualityCheckFailed;
                        sData.errCode = -6;
                    }
                }
            }

            sData.maxslip1000obs = (short)Param.slipThreshold;
            sData.mp1limit = (float)Param.maxMp1Rms;
            sData.mp2limit = (float)Param.maxMp2Rms;
            sData.mp3limit = (float)Param.maxMp3Rms;
            sData.dataComThreshold = (float)Param.dataComThreshold;
            sData.degElevationMask = (float)Param.degElevationMask;
            // The frequency counts and slip settings are copied into the report; the Galileo count
            // is not recorded by this method.
            sData.gpsFrequencyNum = (short)gpsFrequencyNum;
            sData.gloFrequencyNum = (short)gloFrequencyNum;
            sData.cmpFrequencyNum = (short)cmpFrequencyNum;
            sData.slipThreshold = Param.slipThreshold;
            sData.showExtendInfo = Param.showExtendInfo;
            Param.degElevationMask = sData_ElevationMask;

            return sData.errCode;
        }


        /// <summary>
        /// Same pipeline as InnerTriQC but fills the caller's sData by ref, so fields set earlier
        /// such as file names are kept. sysMark must have at least four entries. Multipath and slip
        /// statistics are always computed, whatever the frequency counts.
        /// </summary>
        public static int InnerTriQC2(List<GPSData.EpochObserv> obsData, List<GPSData.NavData> gpsNavData, List<GPSData.GLONav> gloNavData, List<GPSData.CMPNav> cmpNav, List<GPSData.GALNav> galNav,
                                  Position.SpatialPosition staCoor, ref SFileData sData, int[] sysMark, int gpsFrequencyNum, int cmpFrequencyNum, int gloFrequencyNum, int galFrequencyNum)
        {

            // Only the status fields are reset; statistics left in a reused sData from an earlier
            // run stay until the steps below overwrite them.
            sData.abNormal = false;
            sData.errCode = 1;
            sData.errMsg = Resources.Q0xHNsG7KM;
            Param.gpsFreqNum = (short)gpsFrequencyNum;
            Param.gloFreqNum = (short)gloFrequencyNum;
            Param.cmpFreqNum = (short)cmpFrequencyNum;
            Param.galFreqNum = (short)galFrequencyNum;

            sData.systemMark[0] = (short)sysMark[0];
            sData.systemMark[1] = (short)sysMark[1];
            sData.systemMark[2] = (short)sysMark[2];
            sData.systemMark[3] = (short)sysMark[3];
            if (obsData == null || obsData.Count == 0)
            {
                sData.abNormal = true;
                sData.errMsg = Resources.NI0RlUc1fT;
                sData.errCode = -4;
                return -4;
            }

            if (sysMark[0] == 1 && gpsNavData != null)
            {
                GPSData.Satellite.broadcastEphemeris = gpsNavData;
            }
            else
            {
                GPSData.Satellite.broadcastEphemeris = new List<GPSData.NavData>();
            }
            if (sysMark[1] == 1 && gloNavData != null)
            {
                GPSData.GloSatellite.EphemerisLists = gloNavData;
            }
            else
            {
                GPSData.GloSatellite.EphemerisLists = new List<GPSData.GLONav>();
            }
            if (sysMark[2] == 1 && cmpNav != null)
            {
                GPSData.CmpSatellite.broadcastEphemeris = cmpNav;
            }
            else
            {
                GPSData.CmpSatellite.broadcastEphemeris = new List<GPSData.CMPNav>();
            }

            if (sysMark[3] == 1 && galNav != null)
            {
                GPSData.GalSatellite.BrdcEphemeris = galNav;
            }
            else
            {
                GPSData.GalSatellite.BrdcEphemeris = new List<GPSData.GALNav>();
            }

            // Restored near the end, so a -0.01 override set during satellite positioning lasts
            // for this run only.
            var sData_ElevationMask = Param.degElevationMask;

            // With no ephemeris for any selected system the check stops here with -5, leaving the
            // mask unchanged.
            if (GPSData.Satellite.broadcastEphemeris.Count == 0 &&
                GPSData.GloSatellite.EphemerisLists.Count == 0 &&
                GPSData.CmpSatellite.broadcastEphemeris.Count == 0 &&
                GPSData.GalSatellite.BrdcEphemeris.Count == 0)
            {
                sData.abNormal = false;
                sData.errMsg = Resources.d5upDqbMgQ;
                sData.errCode = -5;
                return -5;
            }

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 1,
                    totalStep = 6,
                    info = Resources.zOBWxDWzbG
                };
                BranovoProcess(null, e2);
            }

            var UsedObsData = new List<EpochGnssObserv>();
            General.ChangeFormat(obsData, ref UsedObsData, sysMark);
            if (UsedObsData.Count == 0)
            {
                sData.abNormal = true;
                sData.errMsg = Resources.NI0RlUc1fT;
                sData.errCode = -4;
                return -4;
            }

            var dt = 0.0;
            General.GetDt(UsedObsData, ref dt);
            var StartGPST = new GPSData.GPStime(UsedObsData[0].epochTime.Week, UsedObsData[0].epochTime.Second);
            var EndGPST = new GPSData.GPStime(UsedObsData[UsedObsData.Count - 1].epochTime.Week, UsedObsData[UsedObsData.Count - 1].epochTime.Second);

            FillGloNavList.fillNavList.Clear();
            if (sysMark[1] == 1 && GPSData.GloSatellite.EphemerisLists.Count != 0)
            {
                Hashtable PlGloChannelLookUp = new Hashtable();
                FillGloNavList.fillNavList.Clear();
                for (var PRN_GLONASS = Constant.PRN_GLONASS_START; PRN_GLONASS <= Constant.PRN_GLONASS_END; PRN_GLONASS++)
                {
                    var index_SV = PRN_GLONASS - Constant.PRN_GLONASS_START + 1;
                    General.FillGLOEphemerides(index_SV, GPSData.GloSatellite.EphemerisLists, StartGPST, EndGPST, ref PlGloChannelLookUp);
                }
                Param.GloChannelLookUp = PlGloChannelLookUp;
            }

            var SatXYZ = new List<EpochGnssObserv>();
            var SatClkOft = new List<EpochGnssObserv>();

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 2,
                    totalStep = 6,
                    info = Resources.Q4sDbBjjcz
                };
                BranovoProcess(null, e2);
            }

            // The satellite-position result decides whether the raw observations must stand in for
            // SatXYZ below.
            var code = General.GetGnssSatPos(UsedObsData, ref SatXYZ, ref SatClkOft);

            if (code == -1 || SatXYZ.Count == 0)
            {
                sData.abNormal = false;
                sData.errMsg = Resources.d5upDqbMgQ;
                sData.errCode = -5;
                Param.degElevationMask = -0.01;
            }

            if (sData.errCode == -5)
            {
                SatXYZ = UsedObsData;
                Param.degElevationMask = -0.01;
            }

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 3,
                    totalStep = 6,
                    info = Resources.aDwbmeSM2M
                };
                BranovoProcess(null, e2);
            }

            var calPos = false;
            if (staCoor == null)
            {
                calPos = true;
            }

            var flag = 1;
            if (calPos)
            {
                staCoor = new Position.SpatialPosition();
                flag = GnssSpp.GetStationMeanCoor(SatXYZ, ref staCoor);
            }

            // Under -5 a failed positioning does not end the check, so the loop below must cope
            // with a coordinate that was not computed.
            if (flag != 1 && sData.errCode != -5)
            {
                sData.abNormal = true;
                sData.errMsg = Resources.iMMiPf6qeR;
                if (flag == -3)
                {
                    sData.errMsg = Resources.sSlj9rKOo7;
                }
                else if (flag == -2)
                {
                    sData.errMsg = Resources.aEQj6DW2HX;
                }
                else if (flag == -1)
                {
                    sData.errMsg = Resources.Ej81N8kayQ;
                }
                else if (flag == 0)
                {
                    sData.errMsg = Resources.JjvjhFNAM6;

                }
                sData.errCode = (short)flag;
                return flag;
            }

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 4,
                    totalStep = 6,
                    info = Resources.NRLjyWaa3R
                };
                BranovoProcess(null, e2);
            }

            for (int i = 0, index = SatXYZ.Count; i < index; i++)
            {
                for (int j = 0; j < SatXYZ[i].obsnum; j++)
                {
                    // Real elevations are computed when the coordinate was supplied or positioning
                    // succeeded. Otherwise, which only happens under -5, every observation gets
                    // -0.001 for both angles instead of angles from an unusable coordinate.
                    if (!calPos || flag == 1)
                    {
                        double arcEle = 0;
                        double arcAzi = 0;
                        General.GetArcEleAndAzi(SatXYZ[i].GnssObservN[j].satXYZ, staCoor, ref arcEle, ref arcAzi);
                        SatXYZ[i].GnssObservN[j].Ele = arcEle;
                        SatXYZ[i].GnssObservN[j].Azi = arcAzi;
                    }
                    else
                    {
                        SatXYZ[i].GnssObservN[j].Ele = -0.001;
                        SatXYZ[i].GnssObservN[j].Azi = -0.001;
                    }
                }

            }
            //赋值测站坐标
            sData.X = staCoor.x;
            sData.Y = staCoor.y;
            sData.Z = staCoor.z;

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 5,
                    totalStep = 6,
                    info = Resources.i0jPXCM9CE
                };
                BranovoProcess(null, e2);
            }


            // Counts completeness for up to four systems with their own frequency counts.
            GnssDataCompleteness.GetTriDataUseRatio(SatXYZ, SatClkOft, StartGPST, EndGPST, dt, staCoor, ref sData, sysMark, gpsFrequencyNum, cmpFrequencyNum, gloFrequencyNum, galFrequencyNum);
            if (sData.dataUseRatio < Param.dataComThreshold * 100 && sData.errCode != -5)
            {
                sData.errMsg = Resources.QualityCheckFailed;
                sData.errCode = -6;
            }

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 6,
                    totalStep = 6,
                    info = Resources.OsojVJ47UA
                };
                BranovoProcess(null, e2);
            }

            // 电离层多路径计算
            GnssIonMp.GetIonTriMp(SatXYZ, ref sData, sysMark, gpsFrequencyNum, cmpFrequencyNum, gloFrequencyNum, galFrequencyNum);

            //保存绘图数据
            var singleDrawData = new DrawData();
            singleDrawData.dt = dt;
            singleDrawData.StartGPST = new GPSData.GPStime(StartGPST.Week, StartGPST.Second);
            singleDrawData.EndGPST = new GPSData.GPStime(EndGPST.Week, EndGPST.Second);
            var index_SatsDrawData = GnssIonMp.mpDataAllSvs.Count;
            singleDrawData.mpDataAllSvs = new List<List<MpData>>();
            for (int i = 0; i < index_SatsDrawData; i++)//多个卫星（每个卫星有数据）
            {
                singleDrawData.mpDataAllSvs.Add(GnssIonMp.mpDataAllSvs[i]);

            }
            // The previous run's plot data is discarded and replaced with this run's single entry.
            listDrawData.Clear();
            listDrawData.Add(singleDrawData);

            // Same limits as InnerTriQC: three Mp RMS limits and the slip test; -5 is not turned
            // into -6.
            if (sData.meanRmsMp1 > Param.maxMp1Rms || sData.meanRmsMp2 > Param.maxMp2Rms || sData.meanRmsMp3 > Param.maxMp3Rms
                || Param.slipThreshold * sData.oSlipsRatio < 1000)
            {
                if (sData.errCode != -5)
                {
                    sData.errMsg = Resources.QualityCheckFailed;
                    sData.errCode = -6;
                }
            }

            sData.maxslip1000obs = (short)Param.slipThreshold;
            sData.mp1limit = (float)Param.maxMp1Rms;
            sData.mp2limit = (float)Param.maxMp2Rms;
            sData.mp3limit = (float)Param.maxMp3Rms;
            sData.dataComThreshold = (float)Param.dataComThreshold;
            sData.degElevationMask = (float)Param.degElevationMask;
            sData.gpsFrequencyNum = (short)gpsFrequencyNum;
            sData.gloFrequencyNum = (short)gloFrequencyNum;
            sData.cmpFrequencyNum = (short)cmpFrequencyNum;
            // Unlike InnerTriQC, the Galileo frequency count is reported too.
            sData.galFrequencyNum = (short)galFrequencyNum;
            sData.slipThreshold = Param.slipThreshold;
            sData.showExtendInfo = Param.showExtendInfo;
            Param.degElevationMask = sData_ElevationMask;

            return sData.errCode;
        }


        /// <summary>
        /// Checks one realtime batch per call and returns one code per entry of sysNum. Ephemerides
        /// are read from the GPSData statics but not set here, so the caller installs them first.
        /// qcpar carries state between calls: EpochCount, CoorCount, MeanCoor, StartT, EndT and the
        /// per-system start times. sData is caller-owned, needs at least sysNum.Length slots, and
        /// null slots are filled.
        /// </summary>
        public int[] InnerTriQCToRealTime(List<GPSData.EpochObserv> obsData, ref SFileData[] sData, int[] sysNum, int gpsFrequencyNum, int cmpFrequencyNum, int gloFrequencyNum, double Sampling_Rate, Qcparameter qcpar)
        {
            // The sampling rate is the data interval beyond which two epochs count as a gap, as
            // SetDt makes it for the offline checks.
            Param.dataGap = Math.Max(DefaultParam.dataGap, (int)Sampling_Rate);

            // sysNum has one entry per system slot; the per-system masks below read slots 0 to 2,
            // so it needs at least three entries.
            var systemNum = sysNum.Length;
            var Result = new int[systemNum];

            // Counts calls, including ones whose batch is empty.
            qcpar.EpochCount++;   //计算历元递增

            //进度
            if (BranovoProcess != null)
            {
                var e2 = new CustomEventArgs
                {
                    currentStep = 3,
                    totalStep = 6,
                    info = Resources.aDwbmeSM2M
                };
            }

            // Copies the selection into a six-slot array; a sysNum longer than six would overflow
            // it.
            var sysNumMsg = new int[6];
            for (var i = 0; i < systemNum; i++)
            {
                sysNumMsg[i] = sysNum[i];
            }

            //单点定位

            const bool CalMean = true;    //为TRUE时单点定位系统，剔除钟跳才能得到较好的结果，且只能进行单点定位计算；为FALSE时，选择前多少历元单点定位下的质检结果用于后继的质检（GPS单点定位计算）

            // An empty batch has no epoch to position.
            var finished_Coor = obsData != null && obsData.Count > 0;
            // The placeholder values are replaced at once by the running mean from qcpar.
            var sta_Coor = new Position.SpatialPosition(100.0, 100.0, 100.0);
            sta_Coor.x = qcpar.MeanCoor.x;
            sta_Coor.y = qcpar.MeanCoor.y;
            sta_Coor.z = qcpar.MeanCoor.z;
            var flag = 1;

            var CP_Value = 0.0; //计算BDS码观测值的Cp值

            if (CalMean && finished_Coor)
            {
                // Positioning ignores the caller's selection and always uses slots 0 and 2 with
                // slot 1 off.
                sysNumMsg[0] = 1;
                sysNumMsg[1] = 0;
                sysNumMsg[2] = 1;
                
                //单点定位
                SinglePosition WLSpos = new SinglePosition(0, sysNumMsg, TropAndIon.TropType.Hopfield);

                // Only the first epoch of the batch is positioned; CP_Value receives a value from
                // the same call and is passed on to the multipath step.
                WLSpos.GetFromRaw(obsData[0]);
                
                finished_Coor = WLSpos.GetSinglePosition(1.5, out sta_Coor, out CP_Value);
            }

            if (finished_Coor)
            {
                //若单点定位收敛，用于计算卫星高度角的测站坐标
                qcpar.CoorCount = qcpar.CoorCount + 1; //均值计算测站坐标的单点定位个数统计
                // Running mean: mean += (new - mean) / count. With mean x 10, count becoming 2 and
                // a new fix of 14, x becomes (14 - 10) / 2 + 10 = 12.
                qcpar.MeanCoor.x = (sta_Coor.x - qcpar.MeanCoor.x) / qcpar.CoorCount + qcpar.MeanCoor.x;
                qcpar.MeanCoor.y = (sta_Coor.y - qcpar.MeanCoor.y) / qcpar.CoorCount + qcpar.MeanCoor.y;
                qcpar.MeanCoor.z = (sta_Coor.z - qcpar.MeanCoor.z) / qcpar.CoorCount + qcpar.MeanCoor.z;

                // A converged fix marks every system 1 before the per-system checks, which may
                // lower it to -4 or -5.
                for (var i = 0; i < systemNum; i++)
                {
                    Result[i] = 1;
                }
            }
            else
            {
                //若单点定位不收敛，保持单点定位均值结果不变【上次可用的结果】，且判断上次可用的结果是否存在，若不存在，则所有系统返回0

                if (qcpar.CoorCount == 0)
                {
                    // Without any converged fix so far there is no coordinate for elevations, so
                    // every system returns 0 and sData is left untouched.
                    for (var i = 0; i < systemNum; i++)
                    {
                        Result[i] = 0;
                    }
                    return Result;
                }
            }


            //若单点定位，不收敛，用上一次的可计算卫星高度角
            sta_Coor.x = qcpar.MeanCoor.x;
            sta_Coor.y = qcpar.MeanCoor.y;
            sta_Coor.z = qcpar.MeanCoor.z;


            //单系统卫星位置计算与质检结果
            for (var i = 0; i < systemNum; i++)
            {
                // Each pass checks one system: only slot i is copied. With sysNum {1,0,1} and i =
                // 2 the mask is {0,0,1}, so sData[2] reports that system alone.
                var sysNumMsg_Sys = new int[systemNum];
                sysNumMsg_Sys[i] = sysNum[i];

                if (sData[i] == null)
                {
                    sData[i] = new SFileData();
                }
                sData[i].abNormal = false;
                sData[i].errCode = 1;
                sData[i].errMsg = Resources.Q0xHNsG7KM;
                // The frequency counts are pushed to Param on every pass because the routines
                // below read them from there.
                Param.gpsFreqNum = (short)gpsFrequencyNum;
                Param.gloFreqNum = (short)gloFrequencyNum;
                Param.cmpFreqNum = (short)cmpFrequencyNum;//将频点数传送到param中

                sData[i].systemMark[0] = (short)sysNumMsg_Sys[0];
                sData[i].systemMark[1] = (short)sysNumMsg_Sys[1];
                sData[i].systemMark[2] = (short)sysNumMsg_Sys[2];

                // Reached when an empty batch arrives after an earlier fix existed; each system is
                // marked -4 and skipped.
                if (obsData == null || obsData.Count == 0)
                {
                    sData[i].abNormal = true;
                    sData[i].errMsg = Resources.NI0RlUc1fT;
                    sData[i].errCode = -4;
                    Result[i] = -4;
                    continue;
                }

                // The realtime mask is saved here and restored at the end of each loop pass,
                // because a missing ephemeris lowers it to -0.01 for that pass only.
                var sData_ElevationMask = Param.RealtimedegElevationMask;

                // Unlike the offline checks, missing ephemerides end this system's pass at once
                // with -5, before the mask is changed, so no restore is needed. Only the first
                // three systems are tested.
                if (GPSData.Satellite.broadcastEphemeris.Count == 0 &&
                     GPSData.GloSatellite.EphemerisLists.Count == 0 &&
                     GPSData.CmpSatellite.broadcastEphemeris.Count == 0)
                {
                    sData[i].abNormal = false;
                    sData[i].errMsg = Resources.d5upDqbMgQ;
                    sData[i].errCode = -5;
                    Result[i] = -5;
                    continue;
                }

                var UsedObsData = new List<EpochGnssObserv>();
                // Keeps only system i's observations; zero left gives -4 for that system.
                General.ChangeFormat(obsData, ref UsedObsData, sysNumMsg_Sys);
                if (UsedObsData.Count == 0)
                {
                    sData[i].abNormal = true;
                    sData[i].errMsg = Resources.NI0RlUc1fT;
                    sData[i].errCode = -4;
                    Result[i] = -4;
                    continue;
                }

                // Used as the interval for completeness counting in this batch.
                var dt = Sampling_Rate;
                // 实时状态下无法由观测数据估计采样间隔，目前由用户输入

                if (qcpar.CoorCount == 1 && qcpar.StartT == null)  //进入实时质检
                {
                    //初始化质检起止时间标记
                    qcpar.StartT = new GPSData.GPStime(UsedObsData[0].epochTime.Week, UsedObsData[0].epochTime.Second);

                    qcpar.StartEpochGPSTime = new GPSData.GPStime(qcpar.StartT.Week, qcpar.StartT.Second);
                    qcpar.StartEpochGPSTime -= Sampling_Rate;

                    qcpar.StartEpochGLOTime = new GPSData.GPStime(qcpar.StartT.Week, qcpar.StartT.Second);
                    qcpar.StartEpochGLOTime -= Sampling_Rate;

                    qcpar.StartEpochCMPTime = new GPSData.GPStime(qcpar.StartT.Week, qcpar.StartT.Second);
                    qcpar.StartEpochCMPTime -= Sampling_Rate;


                }
                // Every system's result starts at the first epoch of the stream.
                sData[i].startEpoch = new GPSData.GPStime(qcpar.StartT.Week, qcpar.StartT.Second);

                // EndT follows the last epoch of each batch and is passed below as both the start
                // and the end of the window; the history needed across batches is held in qcpar.
                qcpar.EndT = new GPSData.GPStime(UsedObsData[UsedObsData.Count - 1].epochTime.Week, UsedObsData[UsedObsData.Count - 1].epochTime.Second);

                //卫星位置计算
                var SatXYZ = new List<EpochGnssObserv>();
                var SatClkOft = new List<EpochGnssObserv>();

                // The realtime variant of satellite positioning; its -1 or empty result is handled
                // as in the offline checks.
                var code = General.GetGnssSatPosRealTime(UsedObsData, ref SatXYZ, ref SatClkOft);

                if (code == -1 || SatXYZ.Count == 0)
                {
                    sData[i].abNormal = false;
                    sData[i].errMsg = Resources.d5upDqbMgQ;
                    sData[i].errCode = -5;
                    Param.RealtimedegElevationMask = -0.01;
                }

                // Under -5 the raw observations stand in for satellite positions, and the realtime
                // mask drops to -0.01 for this pass.
                if (sData[i].errCode == -5)
                {
                    SatXYZ = UsedObsData;
                    Param.RealtimedegElevationMask = -0.01;
                }


                for (int i_Eph = 0, index = SatXYZ.Count; i_Eph < index; i_Eph++)
                {
                    for (int j = 0; j < SatXYZ[i_Eph].obsnum; j++)
                    {
                        if (!CalMean || flag == 1)
                        {
                            double arcEle = 0;
                            double arcAzi = 0;
                            General.GetArcEleAndAzi(SatXYZ[i_Eph].GnssObservN[j].satXYZ, sta_Coor, ref arcEle, ref arcAzi);
                            SatXYZ[i_Eph].GnssObservN[j].Ele = arcEle;
                            SatXYZ[i_Eph].GnssObservN[j].Azi = arcAzi;
                        }
                        else
                        {
                            SatXYZ[i_Eph].GnssObservN[j].Ele = -0.001;
                            SatXYZ[i_Eph].GnssObservN[j].Azi = -0.001;
                        }
                    }

                }

                //赋值测站坐标
                sData[i].X = sta_Coor.x;
                sData[i].Y = sta_Coor.y;
                sData[i].Z = sta_Coor.z;

                // Completeness is judged per system against the same percentage threshold as the
                // offline checks: 0.8 means 80.
                GnssDataCompleteness.GetTriDataUseRatioToRealTime(SatXYZ, SatClkOft, qcpar.EndT, qcpar.EndT, dt, sta_Coor, ref sData[i], sysNumMsg_Sys, gpsFrequencyNum, cmpFrequencyNum, gloFrequencyNum, qcpar);
                if (sData[i].dataUseRatio < Param.dataComThreshold * 100 && sData[i].errCode != -5)
                {
                    sData[i].errMsg = Resources.QualityCheckFailed;
                    sData[i].errCode = -6;
                }

                // 電離層多路徑計算
                GnssIonMp.GetIonTriMpToRealTime(SatXYZ, ref sData[i], sysNumMsg_Sys, gpsFrequencyNum, cmpFrequencyNum, gloFrequencyNum, sta_Coor, CP_Value, qcpar);
                // The Mp and slip tests match the offline three-frequency check, but a -6 is only
                // written into sData[i]; Result[i] keeps 1.
                if (sData[i].meanRmsMp1 > Param.maxMp1Rms || sData[i].meanRmsMp2 > Param.maxMp2Rms || sData[i].meanRmsMp3 > Param.maxMp3Rms
                    || Param.slipThreshold * sData[i].oSlipsRatio < 1000)
                {
                    if (sData[i].errCode != -5)
                    {
                        sData[i].errMsg = Resources.QualityCheckFailed;
                        sData[i].errCode = -6;
                    }
                }
                sData[i].maxslip1000obs = (short)Param.slipThreshold;
                sData[i].mp1limit = (float)Param.maxMp1Rms;
                sData[i].mp2limit = (float)Param.maxMp2Rms;
                sData[i].mp3limit = (float)Param.maxMp3Rms;
                sData[i].dataComThreshold = (float)Param.dataComThreshold;
                // The realtime mask in use for this pass is reported before the restore below.
                sData[i].degElevationMask = (float)Param.RealtimedegElevationMask;
                sData[i].gpsFrequencyNum = (short)gpsFrequencyNum;
                sData[i].gloFrequencyNum = (short)gloFrequencyNum;
                sData[i].cmpFrequencyNum = (short)cmpFrequencyNum;

                // 实时质检控制参数
                sData[i].slipThreshold = Param.slipThreshold;
                sData[i].showExtendInfo = Param.showExtendInfo;
                // Restores the saved realtime mask, so an override stays within this system's
                // pass.
                Param.RealtimedegElevationMask = sData_ElevationMask;
            }
            // Result holds 1, -4 or -5 per system; details, including -6, are in sData.
            return Result;
        }

        #endregion

        #region 输出
        /// <summary>
        /// Returns 1 on success and -1 if writeSFile throws for any reason.
        /// </summary>
        public static int WriteSFile(string sPath, SFileData sData)
        {
            try
            {
                FileOperation.writeSFile(sPath, sData);
            }
            catch
            {
                return -1;
            }

            return 1;

        }

        /// <summary>
        /// If the path's extension matches neither of the two accepted resource extensions, the
        /// first one is appended. The report is written as UTF-8, replacing any existing file.
        /// Returns 1, or -1 on any exception.
        /// </summary>
        public static int WriteHtmlReport(string sPath, SFileData sData)
        {
            if (System.IO.Path.GetExtension(sPath) != Resources.yhgtgfwNNC && System.IO.Path.GetExtension(sPath) != Resources.a6fxfzsISc)
            {
                sPath = sPath + Resources.yhgtgfwNNC;
            }
            try
            {
                using var sw = new System.IO.StreamWriter(sPath, false, System.Text.Encoding.UTF8);
                sw.Write(FileOperation.writeHtmlReportFile(sData));
                sw.Close();
            }
            catch
            {
                return -1;
            }
            return 1;
        }


        /// <summary>
        /// Writes all results into one S file; an empty list writes nothing and returns 0.
        /// </summary>
        public static int WriteSFile(string sPath, List<SFileData> listSData)
        {
            if (listSData.Count == 0)
            {
                return 0;
            }

            try
            {
                FileOperation.writeSFile(sPath, listSData);
            }
            catch
            {
                return -1;
            }

            return 1;

        }

        /// <summary>
        /// Three-frequency counterpart of the list overload: 0 for an empty list, -1 on any
        /// exception, otherwise 1.
        /// </summary>
        public static int WriteTriSFile(string sPath, List<SFileData> listSData)
        {
            if (listSData.Count == 0)
            {
                return 0;
            }

            try
            {
                FileOperation.writeTriSFile(sPath, listSData);
            }
            catch
            {
                return -1;
            }

            return 1;

        }


        /// <summary>
        /// Writes one S file per result into folderPath. An exception on any file stops the loop
        /// and returns -1, and files written before it are kept.
        /// </summary>
        public static int WriteMultiSFile(string folderPath, List<SFileData> listSData)
        {
            if (listSData.Count == 0)
            {
                return 0;
            }

            try
            {
                for (int i = 0;i < listSData.Count;i++)
                {
                    // The report file name is the observation file name with its last character
                    // replaced by "S", written into folderPath.
                    var FileName = System.IO.Path.GetFileName(listSData[i].inputOFile);
                    // "site0010.20o" loses its last character and becomes "site0010.20S" inside
                    // folderPath.
                    var FileSuffix = FileName.Remove(FileName.Length - 1);
                    string sPath = System.IO.Path.Combine(folderPath, FileSuffix + "S");

                    FileOperation.writeSFile(sPath, listSData[i]);
                }
                
            }
            catch
            {
                return -1;
            }

            return 1;

        }

        /// <summary>
        /// Writes every result into a single HTML report, using the same extension rule as the
        /// single-result overload.
        /// </summary>
        public static int WriteHtmlReport(string sPath, List<SFileData> listSData)
        {
            if (listSData.Count == 0)
            {
                return 0;
            }
            if (System.IO.Path.GetExtension(sPath) != Resources.yhgtgfwNNC && System.IO.Path.GetExtension(sPath) != Resources.a6fxfzsISc)
            {
                sPath = sPath + Resources.yhgtgfwNNC;
            }

            try
            {
                using var sw = new System.IO.StreamWriter(sPath, false, System.Text.Encoding.UTF8);
                sw.Write(FileOperation.writeHtmlReportFile(listSData));
                sw.Close();
            }
            catch
            {
                return -1;
            }
            return 1;

        }

        /// <summary>
        /// Like WriteHtmlReport for lists but uses the three-frequency layout and creates the
        /// target folder when it does not exist.
        /// </summary>
        public static int WriteTriHtmlReport(string sPath, List<SFileData> listSData)
        {
            if (listSData.Count == 0)
            {
                return 0;
            }
            if (System.IO.Path.GetExtension(sPath) != Resources.yhgtgfwNNC && System.IO.Path.GetExtension(sPath) != Resources.a6fxfzsISc)
            {
                sPath = sPath + Resources.yhgtgfwNNC;
            }

            try
            {
                //判断路径是否存在
                if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(sPath)))
                {
                    System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(sPath));
                }

                using var sw = new System.IO.StreamWriter(sPath, false, System.Text.Encoding.UTF8);
                sw.Write(FileOperation.writeTriHtmlReportFile(listSData));
                sw.Close();
            }
            catch
            {
                return -1;
            }
            return 1;

        }


        #endregion

        //设置参数
        public static int SetParam(double degElev, double maxMp1Rms, double maxMp2Rms, double dataIntegrity, int oSlip)
        {
            // One elevation value sets both the realtime and the offline mask. oSlip is stored
            // unchanged as slipThreshold and the third Mp limit is not touched. Always returns 1.
            Param.RealtimedegElevationMask = degElev;

            Param.maxMp1Rms = maxMp1Rms;
            Param.degElevationMask = degElev;
            Param.slipThreshold = oSlip;
            Param.maxMp2Rms = maxMp2Rms;
            Param.dataComThreshold = dataIntegrity;
            return 1;
        }

        /// <summary>
        /// 设置质检参数
        /// </summary>
        /// <param name="degElev">高度角截止值，单位°</param>
        /// <param name="maxMp1Rms">mp1限值，数值</param>
        /// <param name="maxMp2Rms">mp2限值，数值</param>
        /// <param name="dataIntegrity">数据完整率阈值，大于0且小于1的数</param>
        /// <param name="oSlip">周跳阈值，百分数</param>
        public static int SetParam2(double degElev, double maxMp1Rms, double maxMp2Rms, double maxMp3Rms, double dataIntegrity, int oSlip)
        {

            // Same as SetParam but also sets the third Mp limit and converts oSlip into
            // slipThreshold.
            Param.RealtimedegElevationMask = degElev;
            Param.degElevationMask = degElev;
            // oSlip 3 gives round(333.33) = 333; with that value the slip test fails when
            // oSlipsRatio drops below about 3.003.
            Param.slipThreshold = (int)Math.Round(1000.0 / oSlip);
            Param.maxMp1Rms = maxMp1Rms;
            Param.maxMp2Rms = maxMp2Rms;
            Param.maxMp3Rms = maxMp3Rms;
            Param.dataComThreshold = dataIntegrity;
            return 1;
        }

        /// <summary>
        /// 取出有效采集间隔下的数据 20151130 
        /// </summary>
        /// <param name="obsData">原始观测数据</param>
        /// <param name="dt">采集间隔</param>
        /// <param name="UsedObsData">采集间隔下的观测数据</param>
        public static int SetDt(List<GPSData.EpochObserv> obsData, double dt, out List<GPSData.EpochObserv> UsedObsData)
        {
            // Only epochs that match the requested interval are kept, and their interval becomes
            // the data interval beyond which two epochs count as a gap.
            General.GetUsedObs(obsData, dt, out UsedObsData);
            // GetDt gives the interval of the kept epochs and the int cast drops fractions: 1.5
            // becomes 1. The result is never below DefaultParam.dataGap. Always returns 1.
            Param.dataGap = Math.Max(DefaultParam.dataGap, (int)General.GetDt(UsedObsData));

            return 1;
        }

        /// <summary>
        /// A path ending in "o" or "O" (e.g. "x.20o") is RINEX; a file named STK_00.dat in any
        /// letter case is the binary stream; anything else is unknown. The returned flag is always
        /// 1.
        /// </summary>
        public static int IdentifyObsType(string inpFile, out ObsFileType obsType)
        {
            var flag = 1; // 0-failed  1-success
            if (inpFile[inpFile.Length - 1].ToString().ToLower() == "o")
            {
                obsType = ObsFileType.RINEX_FORMAT;
            }
            else if (String.Compare(System.IO.Path.GetFileName(inpFile), "STK_00.dat", true) == 0)
            {
                obsType = ObsFileType.TAIDOU_FORMAT;
            }
            else
            {
                obsType = ObsFileType.UNKNOWN_FORMAT;
            }
            return flag;
        }
    }
}
