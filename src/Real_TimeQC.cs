/*
 * Runs GNSS quality checking one epoch at a time. The constructor fills the static GLONASS lookup
 * table, pushes the thresholds into BRANOVOCore's static settings and creates the checker. Each
 * call to BeginQulityCheck then hands one epoch to that checker, together with the per-system band
 * counts. DetectFrequencyNum can work out those counts from an epoch, but it only returns them
 * through out parameters, so the caller must pass them to the constructor. The result array and
 * the GPS band count are instance state that is kept between epochs.
 */
using System.Collections.Generic;
using BRANOVO;

namespace BRANOVO
{
    public class Real_TimeQC
    {
        /// <summary>
        /// Allocated with four entries in the constructor and passed by ref to InnerTriQCToRealTime
        /// on every epoch. BeginQulityCheck returns whatever reference this field holds after that
        /// call.
        /// </summary>
        public SFileData[] qcresult;
        /// <summary>
        /// Set to 10 in the constructor and passed by value to BRANOVOCore.SetParam2 with the other
        /// limits, so changing it afterwards has no effect unless SetParam2 is called again.
        /// </summary>
        public double eleMask;
        //相位组合1最大残差限值
        public double mp1limit;
        //相位组合2最大残差限值
        public double mp2limit;
        //相位组合5最大残差限值
        public double mp5limit;
        //数据完整率最小限值
        public double useRatiolimit;
        //周跳阈值
        public int slipevery1000obs;
        /// <summary>
        /// Created only after the static parameters are set, and reused for every epoch handled by
        /// this object.
        /// </summary>
        public BRANOVOCore branovo;
        //质检参数对象
        public Qcparameter qcpar;
        //GPS频段个数
        public int nfgps;
        //北斗频段个数
        public int nfcmp;
        //GLONASS频段个数
        public int nfglo;

        /// <summary>
        /// The three band counts are stored as given. DetectFrequencyNum is one way to obtain them
        /// from a sample epoch.
        /// </summary>
        public Real_TimeQC(int nfgps, int nfcmp, int nfglo)
        {
            ///质检参数
            eleMask = 10;//截止高度角
            mp1limit = 0.50;
            mp2limit = 0.65;
            mp5limit = 0.65;
            useRatiolimit = 95;
            slipevery1000obs = 1000;
            // Rebuilds Param.GloChannelLookUp from a new Hashtable, so constructing several
            // Real_TimeQC objects replaces the shared table rather than failing on duplicate keys.
            GetChannel();
            // Must run after GetChannel so the channel table exists before the checker is
            // configured. The completeness limit is stored as a percentage (95) but passed as a
            // fraction (0.95).
            BRANOVOCore.SetParam2(eleMask, mp1limit, mp2limit, mp5limit, useRatiolimit / 100, slipevery1000obs);
            ///初始化质检类（创建对象）
            branovo = new BRANOVOCore();
            // Holds one result per system (GPS, GLONASS, BeiDou, Galileo); this array is handed to
            // the checker on every epoch, so results build up across calls.
            qcresult = new SFileData[4];
            qcpar = new Qcparameter();
            this.nfgps = nfgps;
            this.nfcmp = nfcmp;
            this.nfglo = nfglo;
        }

        /// <summary>
        /// 开始实时质检
        /// </summary>
        /// <param name="Sampling_Rate">采样间隔</param>
        /// <param name="ckstatus">质检状态，0为未质检，1为质检</param>
        /// <param name="GNSSOdatas">载入的GNSS观测数据</param>
        /// <param name="UsedSystem">使用的系统</param>
        /// <returns>质检结果</returns>
        public SFileData[] BeginQulityCheck(ref int[] ckstatus, GPSData.EpochObserv GNSSOdatas, short[] UsedSystem, double Sampling_Rate)
        {
            int[] P1usedSystem;
            List<GPSData.EpochObserv> GNSSOepoch;


            GNSSOepoch = new List<GPSData.EpochObserv>();
            GNSSOepoch.Add(GNSSOdatas);
            // Caps GPS at two bands by overwriting the field itself, so after the first call a
            // three-band setup is checked as two-band for the life of this object.
            if (nfgps == 3)
                nfgps = 2;//频段个数
            ///可以计算的系统
            P1usedSystem = new int[UsedSystem.Length];
            for (int i = 0; i < UsedSystem.Length; i++)
                P1usedSystem[i] = UsedSystem[i];

            // The single epoch goes in as a one-item list. ckstatus is replaced by the array the
            // checker returns rather than filled in place.
            ckstatus = branovo.InnerTriQCToRealTime(GNSSOepoch, ref qcresult, P1usedSystem, nfgps, nfcmp, nfglo, Sampling_Rate, qcpar);


            return qcresult;
        }


        /// <summary>
        /// Reports how many bands each system carries in one epoch. The out parameters hide the
        /// fields of the same names, so the fields are not updated here.
        /// </summary>
        public void DetectFrequencyNum(GPSData.EpochObserv GNSSOdatas, out int nfgps, out int nfcmp, out int nfglo)
        {
            bool isgpsl1, isgpsl2, isgpsl5, iscmpl1, iscmpl2, iscmpl5, isglol1, isglol2;
            int glonass_num, gps_num, cmp_num;

            nfgps = 0;
            nfcmp = 0;
            nfglo = 0;
            isgpsl1 = false;
            isgpsl2 = false;
            isgpsl5 = false;
            iscmpl1 = false;
            iscmpl2 = false;
            iscmpl5 = false;
            isglol1 = false;
            isglol2 = false;
            ///获得质检所用的卫星频段个数
            ///GPS
            for (gps_num = 0; gps_num < GNSSOdatas.Gps.obsnum; gps_num++)
            {
                // A band counts as present once any satellite has a nonzero value in any of the
                // listed fields; a value of zero is treated as not observed.
                if (!isgpsl1 &&
                    (GNSSOdatas.Gps.GpsObsevN[gps_num].C1 != 0 ||
                     GNSSOdatas.Gps.GpsObsevN[gps_num].P1 != 0 ||
                     GNSSOdatas.Gps.GpsObsevN[gps_num].L1 != 0 ||
                     GNSSOdatas.Gps.GpsObsevN[gps_num].S1 != 0 ||
                     GNSSOdatas.Gps.GpsObsevN[gps_num].D1 != 0))
                {
                    isgpsl1 = true;
                }
                if (!isgpsl2 &&
                    (GNSSOdatas.Gps.GpsObsevN[gps_num].P2 != 0 ||
                     GNSSOdatas.Gps.GpsObsevN[gps_num].L2 != 0 ||
                     GNSSOdatas.Gps.GpsObsevN[gps_num].S2 != 0 ||
                     GNSSOdatas.Gps.GpsObsevN[gps_num].D2 != 0))
                {
                    // A higher band implies the lower ones, so an epoch whose satellites carry
                    // only L2 data still yields nfgps = 2.
                    isgpsl2 = true;
                    isgpsl1 = true;
                }
                if (!isgpsl5 &&
                    (GNSSOdatas.Gps.GpsObsevN[gps_num].P5 != 0 ||
                     GNSSOdatas.Gps.GpsObsevN[gps_num].L5 != 0 ||
                     GNSSOdatas.Gps.GpsObsevN[gps_num].S5 != 0 ||
                     GNSSOdatas.Gps.GpsObsevN[gps_num].D5 != 0))
                {
                    isgpsl5 = true;
                    isgpsl2 = true;
                    isgpsl1 = true;
                }
                // Once L5 is seen nothing higher can be found, so the scan stops early. With
                // obsnum 0 the loop never runs and nfgps stays 0.
                if (isgpsl5)
                    break;
            }
            ///北斗
            for (cmp_num = 0; cmp_num < GNSSOdatas.Cmp.obsnum; cmp_num++)
            {
                // BeiDou follows the same rules as GPS, with band 5 making every lower band
                // present.
                if (!iscmpl1 &&
                    (GNSSOdatas.Cmp.CmpObsevN[cmp_num].C1 != 0 ||
                     GNSSOdatas.Cmp.CmpObsevN[cmp_num].P1 != 0 ||
                     GNSSOdatas.Cmp.CmpObsevN[cmp_num].L1 != 0 ||
                     GNSSOdatas.Cmp.CmpObsevN[cmp_num].S1 != 0 ||
                     GNSSOdatas.Cmp.CmpObsevN[cmp_num].D1 != 0))
                {
                    iscmpl1 = true;
                }
                if (!iscmpl2 &&
                    (GNSSOdatas.Cmp.CmpObsevN[cmp_num].P2 != 0 ||
                     GNSSOdatas.Cmp.CmpObsevN[cmp_num].L2 != 0 ||
                     GNSSOdatas.Cmp.CmpObsevN[cmp_num].S2 != 0 ||
                     GNSSOdatas.Cmp.CmpObsevN[cmp_num].D2 != 0))
                {
                    iscmpl2 = true;
                    iscmpl1 = true;
                }
                if (!iscmpl5 &&
                    (GNSSOdatas.Cmp.CmpObsevN[cmp_num].P5 != 0 ||
                     GNSSOdatas.Cmp.CmpObsevN[cmp_num].L5 != 0 ||
                     GNSSOdatas.Cmp.CmpObsevN[cmp_num].S5 != 0 ||
                     GNSSOdatas.Cmp.CmpObsevN[cmp_num].D5 != 0))
                {
                    iscmpl5 = true;
                    iscmpl2 = true;
                    iscmpl1 = true;
                }
                if (iscmpl5)
                    break;
            }

            ///GLONASS
            for (glonass_num = 0; glonass_num < GNSSOdatas.Glo.obsnum; glonass_num++)
            {
                // Only two GLONASS bands are examined, so this scan stops as soon as band 2
                // appears.
                if (!isglol1 &&
                    (GNSSOdatas.Glo.GlonassObsevN[glonass_num].C1 != 0 ||
                     GNSSOdatas.Glo.GlonassObsevN[glonass_num].P1 != 0 ||
                     GNSSOdatas.Glo.GlonassObsevN[glonass_num].L1 != 0 ||
                     GNSSOdatas.Glo.GlonassObsevN[glonass_num].S1 != 0 ||
                     GNSSOdatas.Glo.GlonassObsevN[glonass_num].D1 != 0))
                {
                    isglol1 = true;
                }
                if (!isglol2 &&
                    (GNSSOdatas.Glo.GlonassObsevN[glonass_num].P2 != 0 ||
                     GNSSOdatas.Glo.GlonassObsevN[glonass_num].L2 != 0 ||
                     GNSSOdatas.Glo.GlonassObsevN[glonass_num].S2 != 0 ||
                     GNSSOdatas.Glo.GlonassObsevN[glonass_num].D2 != 0))
                {
                    isglol2 = true;
                    isglol1 = true;
                }
                if (isglol2)
                    break;
            }
            ///确定频段数
            if (isgpsl5)
                nfgps = 3;
            else if (isgpsl2)
                nfgps = 2;
            else if (isgpsl1)
                nfgps = 1;

            // The highest band found sets the count. For example, BeiDou band 1 and band 5 seen
            // without band 2 gives nfcmp = 3.
            if (iscmpl5)
                nfcmp = 3;
            else if (iscmpl2)
                nfcmp = 2;
            else if (iscmpl1)
                nfcmp = 1;

            // GLONASS tops out at two, and with no satellites observed nfglo keeps its initial 0.
            if (isglol2)
                nfglo = 2;
            else if (isglol1)
                nfglo = 1;
        }





        /// <summary>
        /// Static, and it writes to shared static state in Param, so it affects every user of that
        /// table. Keys 1 through 24 and 26 map to signed integers between -7 and 6. There is no
        /// entry for 25, so a Hashtable lookup of that key returns null.
        /// </summary>
        public static void GetChannel()
        {
            Param.GloChannelLookUp = new System.Collections.Hashtable();
            Param.GloChannelLookUp.Add(1, 1);
            Param.GloChannelLookUp.Add(5, 1);
            Param.GloChannelLookUp.Add(6, -4);
            Param.GloChannelLookUp.Add(7, 5);
            Param.GloChannelLookUp.Add(8, 6);
            Param.GloChannelLookUp.Add(9, -2);
            Param.GloChannelLookUp.Add(10, -7);
            Param.GloChannelLookUp.Add(11, 0);
            Param.GloChannelLookUp.Add(12, -1);
            Param.GloChannelLookUp.Add(13, -2);
            Param.GloChannelLookUp.Add(14, -7);
            Param.GloChannelLookUp.Add(15, 0);
            Param.GloChannelLookUp.Add(16, -1);
            Param.GloChannelLookUp.Add(17, 4);
            Param.GloChannelLookUp.Add(18, -3);
            Param.GloChannelLookUp.Add(19, 3);
            Param.GloChannelLookUp.Add(20, 2);
            Param.GloChannelLookUp.Add(21, 4);
            Param.GloChannelLookUp.Add(22, -3);
            Param.GloChannelLookUp.Add(23, 3);
            Param.GloChannelLookUp.Add(24, 2);
            Param.GloChannelLookUp.Add(26, -5);
            Param.GloChannelLookUp.Add(2, -4);
            Param.GloChannelLookUp.Add(3, 5);
            Param.GloChannelLookUp.Add(4, 6);
        }
    }

}
