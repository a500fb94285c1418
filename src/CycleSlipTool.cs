using System.Collections.Generic;
using GPSData;

namespace BRANOVO
{
    /// <summary>
    /// Injects artificial cycle slips into a copy of the observations to test the detector.
    /// </summary>
    public class CycleSlipTool
    {
        /// <summary>
        /// 对prn号卫星加周跳
        /// </summary>
        /// <param name="prn">卫星PRN号</param>
        /// <param name="epochTime">周跳时间之后添加周跳</param>
        /// <param name="slipNum">添加周跳数</param>
        /// <param name="addGnssObs">返回添加周跳后的观测文件（浅克隆）</param>
        /// <param name="freq">添加周跳的频率(1/2/3)</param>
        /// <param name="gnssObs">待添加周跳的观测数据</param>
        /// <param name="sysMark">选择要添加周跳的系统(为1有效)</param>
        /// <returns>恒返回1</returns>
        public static int AddSlip(int prn, GPStime epochTime, int slipNum,List<EpochObserv> gnssObs,int freq, int[] sysMark, out List<EpochObserv> addGnssObs)
        {
            // Builds a new list so the input epochs are not altered; of each GPS, GLONASS and Cmp
            // observation the Prn, the codes and the phases are copied over.
            addGnssObs = new List<EpochObserv>();
            for (int i = 0; i < gnssObs.Count; i++)//第i个历元
            {
                EpochObserv obs = new EpochObserv();
                // The epoch time is cloned so the copy does not share the time object with the
                // input epoch.
                obs.EpochTime = gnssObs[i].EpochTime.Clone();
                obs.Gps.GpsObsevN = new GpsObsev[gnssObs[i].Gps.obsnum];
                obs.Gps.Gpstime = gnssObs[i].Gps.Gpstime;
                obs.Gps.obsnum = gnssObs[i].Gps.obsnum;
                for (int j = 0; j < gnssObs[i].Gps.obsnum; j++)
                {
                    obs.Gps.GpsObsevN[j] = CopyObs(gnssObs[i].Gps.GpsObsevN[j]);
                }
                obs.Glo.GlonassObsevN = new GlonassObsev[gnssObs[i].Glo.obsnum];
                obs.Glo.obsnum = gnssObs[i].Glo.obsnum;
                for (int j = 0; j < gnssObs[i].Glo.obsnum; j++)
                {
                    obs.Glo.GlonassObsevN[j] = CopyObs(gnssObs[i].Glo.GlonassObsevN[j]);
                    obs.Glo.GlonassObsevN[j].channel = gnssObs[i].Glo.GlonassObsevN[j].channel;
                }
                obs.Cmp.CmpObsevN = new CmpObsev[gnssObs[i].Cmp.obsnum];
                obs.Cmp.Gpstime = gnssObs[i].Cmp.Gpstime;
                obs.Cmp.obsnum = gnssObs[i].Cmp.obsnum;
                for (int j = 0; j < gnssObs[i].Cmp.obsnum; j++)
                {
                    obs.Cmp.CmpObsevN[j] = CopyObs(gnssObs[i].Cmp.CmpObsevN[j]);
                }
                addGnssObs.Add(obs);
            }

            for (int i = 0; i < addGnssObs.Count; i++)//第i个历元
            {
                // Every epoch at or after epochTime gets the same offset, which makes a single
                // step in the phase of band freq starting at that epoch.
                if (addGnssObs[i].EpochTime >= epochTime)
                {
                    // sysMark indices 0, 1 and 2 select GPS, GLONASS and the Cmp system; it needs
                    // at least three entries.
                    if (sysMark[0] == 1)
                    {
                        for (int j = 0; j < addGnssObs[i].Gps.obsnum; j++)
                        {
                            if (addGnssObs[i].Gps.GpsObsevN[j].Prn == prn)
                            {
                                // slipNum is added straight to the phase, so the step is slipNum
                                // in whatever units it holds.
                                AddToPhase(addGnssObs[i].Gps.GpsObsevN[j], freq, slipNum);
                            }
                        }
                    }
                    if(sysMark[1] ==1)
                    {
                        for (int j = 0; j < addGnssObs[i].Glo.obsnum; j++)
                        {
                            if (addGnssObs[i].Glo.GlonassObsevN[j].Prn == prn)
                            {
                                AddToPhase(addGnssObs[i].Glo.GlonassObsevN[j], freq, slipNum);
                            }
                        }
                    }
                    if (sysMark[2] == 1)
                    {
                        for (int j = 0; j < addGnssObs[i].Cmp.obsnum; j++)
                        {
                            if (addGnssObs[i].Cmp.CmpObsevN[j].Prn == prn)
                            {
                                AddToPhase(addGnssObs[i].Cmp.CmpObsevN[j], freq, slipNum);
                            }
                        }
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// A copy of the Prn, the codes and the phases of one observation.
        /// </summary>
        static T CopyObs<T>(T obs) where T : GpsObsev, new()
        {
            return new T { Prn = obs.Prn, C1 = obs.C1, L1 = obs.L1, P1 = obs.P1, P2 = obs.P2, L2 = obs.L2, P5 = obs.P5, L5 = obs.L5 };
        }

        /// <summary>
        /// Adds slipNum to the phase of band freq: 1 L1, 2 L2, 3 L5.
        /// </summary>
        static void AddToPhase(GpsObsev obs, int freq, int slipNum)
        {
            if (freq == 2) obs.L2 += slipNum;
            else if (freq == 3) obs.L5 += slipNum;
            else obs.L1 += slipNum;
        }
    }
}
