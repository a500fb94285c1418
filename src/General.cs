/*
 * Converts raw per-system GNSS observations into one unified per-epoch list, attaches satellite
 * positions and clocks to each observation, and supplies geodetic helpers: PZ-90 to WGS-84, ECEF
 * to latitude/longitude/height, elevation and azimuth, GLONASS frequencies and wavelengths,
 * sampling interval and epoch thinning. A typical path starts with ChangeFormat, which builds
 * EpochGnssObserv lists. GetGnssSatPos or its real-time twin then splits each epoch by whether a
 * position could be computed for each satellite. In the non-real-time path, GLONASS positions come
 * from a dense table that FillGLOEphemerides must first append to the shared static FillGloNavList
 * for that satellite. GetGLOSatXYZByInterpolation then evaluates a 10-point Lagrange polynomial on
 * that table. Settings and stores shared with other code live in static members: the ephemeris
 * collections on the satellite classes, Param values and the GLONASS channel table.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Algorithm;
using Position;

using GPSData;


namespace BRANOVO
{
    //公用方法
    public static class General
    {
        /// <summary>
        /// 根据卫星标识号判断卫星系统
        /// </summary>
        /// <param name="prn">卫星标识号</param>
        /// <param name="satSys">卫星系统</param>
        /// <returns>-1：非法prn,1：合法的prn</returns>
        public static int IdentifySatSys(int prn, ref int satSys)
        {
            // Ranges are tested in the order GPS, GLONASS, BeiDou (COMPASS), Galileo, and the
            // first matching range wins. The codes 0 to 3 are the same indices ChangeFormat uses
            // in satSystems. For an unknown PRN satSys keeps the value passed in and -1 is
            // returned, so a caller that starts satSys at -1 and ignores the return value falls to
            // its default branch.
            switch (prn)
            {
                case var expression1 when (expression1 >= Constant.PRN_GPS_START && expression1 <= Constant.PRN_GPS_END):
                    satSys = 0;
                    break;

                case var expression4 when (expression4 >= Constant.PRN_GLONASS_START && expression4 <= Constant.PRN_GLONASS_END):
                    satSys = 1;
                    break;

                case var expression2 when (expression2 >= Constant.PRN_COMPASS_START && expression2 <= Constant.PRN_COMPASS_END):

                    satSys = 2;
                    break;

                case var expression5 when (expression5 >= Constant.PRN_GALILEO_START && expression5 <= Constant.PRN_GALILEO_END):

                    satSys = 3;
                    break;

                default:
                    return -1;
            }
            return 1;
        }

        /// <summary>
        /// 将解析出来的观测值转换成统一的格式，方便处理
        /// </summary>
        /// <param name="observData">格式转换之前的观测值</param>
        /// <param name="gnssObserv">格式转换之前之后的观测值</param>
        /// <param name="satSystems">输入数据集的有效卫星系统</param>
        /// <returns></returns>
        public static int ChangeFormat(List<EpochObserv> observData, ref List<EpochGnssObserv> gnssObserv, int[] satSystems)
        {
            // satSystems is read at indices 0 to 3 (GPS, GLONASS, BeiDou, Galileo) and must hold
            // at least four entries. Only a value of exactly 1 enables a system below, while this
            // early exit fires only when all four are exactly 0.
            if (satSystems[0] == 0 && satSystems[1] == 0 && satSystems[2] == 0 && satSystems[3] == 0)
                return -1;

            int epochs = observData.Count;

            // An empty input returns -2 before anything is appended. gnssObserv is appended to and
            // never cleared, so results add to whatever the caller's list already holds.
            if (epochs == 0)
                return -2;

            for (int i = 0; i < epochs; i++)
            {
                EpochGnssObserv epochObserv = new EpochGnssObserv();

                EpochObserv oneEpoch = observData[i];

                GPStime epochTime = oneEpoch.EpochTime;

                Observ gpsObs = oneEpoch.Gps;
                GloOneObserv gloObs = oneEpoch.Glo;
                CmpOneObserv cmpObs = oneEpoch.Cmp;
                GALOneObserv galObs = oneEpoch.Gal;

                // The epoch time is rebuilt from its week and second, so the output epoch gets its
                // own GPStime instance rather than the raw epoch's.
                epochObserv.epochTime = new GPStime(epochTime.Week, epochTime.Second);

                int gpsSatNum = 0;

                // A disabled system contributes zero satellites, so its copy loop below never runs
                // even when the raw epoch carries data for it.
                if (satSystems[0] == 1)
                {
                    gpsSatNum = gpsObs.obsnum;
                }
                int gloSatNum = 0;

                if (satSystems[1] == 1)
                {
                    gloSatNum = gloObs.obsnum;
                }

                int cmpSatNum = 0;

                if (satSystems[2] == 1)
                {
                    cmpSatNum = cmpObs.obsnum;
                }

                int galSatNum = 0;

                if (satSystems[3] == 1)
                {
                    galSatNum = galObs.obsnum;
                }

                // obsnum is the sum over enabled systems and sizes the output array exactly. index
                // then fills the array in the fixed order GPS, GLONASS, BeiDou, Galileo, so each
                // system's block is contiguous. Example: 8 GPS, 5 GLONASS, 0 BeiDou and 3 Galileo
                // satellites give 16 slots, with GLONASS at 8 to 12 and Galileo at 13 to 15.
                epochObserv.obsnum = gpsSatNum + gloSatNum + cmpSatNum + galSatNum;

                epochObserv.GnssObservN = new GnssObserv[epochObserv.obsnum];

                int index = 0;

                for (int j = 0; j < gpsSatNum; j++)
                {
                    epochObserv.GnssObservN[index] = new GnssObserv();
                    // GPS PRNs are copied unchanged, while the other systems below are shifted
                    // into their global PRN ranges.
                    epochObserv.GnssObservN[index].Prn = gpsObs.GpsObsevN[j].Prn;

                    epochObserv.GnssObservN[index].D1 = gpsObs.GpsObsevN[j].D1;
                    epochObserv.GnssObservN[index].D2 = gpsObs.GpsObsevN[j].D2;

                    epochObserv.GnssObservN[index].D5 = gpsObs.GpsObsevN[j].D5;


                    // When the primary L1 phase, C1 code and S1 strength are all zero, phase and
                    // strength come from the alternate L1A and S1A fields. C1 and P1 come from the
                    // primary fields in both branches.
                    if (gpsObs.GpsObsevN[j].L1 == 0 && gpsObs.GpsObsevN[j].C1 == 0 && gpsObs.GpsObsevN[j].S1 == 0)
                    {
                        epochObserv.GnssObservN[index].C1 = gpsObs.GpsObsevN[j].C1;
                        epochObserv.GnssObservN[index].P1 = gpsObs.GpsObsevN[j].P1;

                        epochObserv.GnssObservN[index].L1 = gpsObs.GpsObsevN[j].L1A;
                        epochObserv.GnssObservN[index].S1 = gpsObs.GpsObsevN[j].S1A;
                    }
                    else
                    {
                        epochObserv.GnssObservN[index].C1 = gpsObs.GpsObsevN[j].C1;
                        epochObserv.GnssObservN[index].P1 = gpsObs.GpsObsevN[j].P1;

                        epochObserv.GnssObservN[index].L1 = gpsObs.GpsObsevN[j].L1;
                        epochObserv.GnssObservN[index].S1 = gpsObs.GpsObsevN[j].S1;
                    }

                    // The alternate set (C2A into P2, plus L2A and S2A) is used in two cases. The
                    // first is when the primary L2, P2 and S2 are all zero. The second is when the
                    // second channel is L2C or BLENDING and both C2A and L2A are nonzero.
                    // Otherwise the primary P2, L2 and S2 are used, so for those two channel kinds
                    // a usable alternate wins over a present primary.
                    if (gpsObs.GpsObsevN[j].L2 == 0 && gpsObs.GpsObsevN[j].P2 == 0 && gpsObs.GpsObsevN[j].S2 == 0)
                    {
                        epochObserv.GnssObservN[index].P2 = gpsObs.GpsObsevN[j].C2A;
                        epochObserv.GnssObservN[index].L2 = gpsObs.GpsObsevN[j].L2A;
                        epochObserv.GnssObservN[index].S2 = gpsObs.GpsObsevN[j].S2A;
                    }
                    else if (gpsObs.GpsObsevN[j].Ch2 == Channel.L2C && gpsObs.GpsObsevN[j].C2A != 0 && gpsObs.GpsObsevN[j].L2A != 0)
                    {
                        epochObserv.GnssObservN[index].P2 = gpsObs.GpsObsevN[j].C2A;
                        epochObserv.GnssObservN[index].L2 = gpsObs.GpsObsevN[j].L2A;
                        epochObserv.GnssObservN[index].S2 = gpsObs.GpsObsevN[j].S2A;
                    }
                    else if (gpsObs.GpsObsevN[j].Ch2 == Channel.BLENDING && gpsObs.GpsObsevN[j].C2A != 0 && gpsObs.GpsObsevN[j].L2A != 0)
                    {
                        epochObserv.GnssObservN[index].P2 = gpsObs.GpsObsevN[j].C2A;
                        epochObserv.GnssObservN[index].L2 = gpsObs.GpsObsevN[j].L2A;
                        epochObserv.GnssObservN[index].S2 = gpsObs.GpsObsevN[j].S2A;
                    }

                    else
                    {
                        epochObserv.GnssObservN[index].P2 = gpsObs.GpsObsevN[j].P2;
                        epochObserv.GnssObservN[index].L2 = gpsObs.GpsObsevN[j].L2;
                        epochObserv.GnssObservN[index].S2 = gpsObs.GpsObsevN[j].S2;
                    }

                    // The third frequency follows only the all-zero rule: P5, L5 and S5 fall back
                    // to P5A, L5A and S5A when all three primary values are zero.
                    if (gpsObs.GpsObsevN[j].L5 == 0 && gpsObs.GpsObsevN[j].P5 == 0 && gpsObs.GpsObsevN[j].S5 == 0)
                    {
                        epochObserv.GnssObservN[index].P5 = gpsObs.GpsObsevN[j].P5A;
                        epochObserv.GnssObservN[index].L5 = gpsObs.GpsObsevN[j].L5A;
                        epochObserv.GnssObservN[index].S5 = gpsObs.GpsObsevN[j].S5A;
                    }
                    else
                    {
                        epochObserv.GnssObservN[index].P5 = gpsObs.GpsObsevN[j].P5;
                        epochObserv.GnssObservN[index].L5 = gpsObs.GpsObsevN[j].L5;
                        epochObserv.GnssObservN[index].S5 = gpsObs.GpsObsevN[j].S5;
                    }

                    index++;
                }

                for (int j = 0; j < gloSatNum; j++)
                {
                    // GLONASS entries use the same first-frequency fallback as GPS.
                    epochObserv.GnssObservN[index] = new GnssObserv();

                    epochObserv.GnssObservN[index].D1 = gloObs.GlonassObsevN[j].D1;
                    epochObserv.GnssObservN[index].D2 = gloObs.GlonassObsevN[j].D2;

                    epochObserv.GnssObservN[index].D5 = gloObs.GlonassObsevN[j].D5;

                    // The raw GLONASS number is 1-based within the system and is shifted so that 1
                    // maps to Constant.PRN_GLONASS_START; GetSingleEpochSatPos reverses this.
                    // Example: raw number 3 becomes PRN_GLONASS_START + 2.
                    epochObserv.GnssObservN[index].Prn = (short)(gloObs.GlonassObsevN[j].Prn + Constant.PRN_GLONASS_START - 1);

                    if (gloObs.GlonassObsevN[j].L1 == 0 && gloObs.GlonassObsevN[j].C1 == 0 && gloObs.GlonassObsevN[j].S1 == 0)
                    {
                        epochObserv.GnssObservN[index].C1 = gloObs.GlonassObsevN[j].C1;
                        epochObserv.GnssObservN[index].P1 = gloObs.GlonassObsevN[j].P1;

                        epochObserv.GnssObservN[index].L1 = gloObs.GlonassObsevN[j].L1A;
                        epochObserv.GnssObservN[index].S1 = gloObs.GlonassObsevN[j].S1A;
                    }
                    else
                    {
                        epochObserv.GnssObservN[index].C1 = gloObs.GlonassObsevN[j].C1;
                        epochObserv.GnssObservN[index].P1 = gloObs.GlonassObsevN[j].P1;

                        epochObserv.GnssObservN[index].L1 = gloObs.GlonassObsevN[j].L1;
                        epochObserv.GnssObservN[index].S1 = gloObs.GlonassObsevN[j].S1;
                    }

                    // The second-frequency choice matches GPS, except that only the L2C channel
                    // makes the alternate set win; there is no BLENDING case here.
                    if (gloObs.GlonassObsevN[j].L2 == 0 && gloObs.GlonassObsevN[j].P2 == 0 && gloObs.GlonassObsevN[j].S2 == 0)
                    {
                        epochObserv.GnssObservN[index].P2 = gloObs.GlonassObsevN[j].C2A;
                        epochObserv.GnssObservN[index].L2 = gloObs.GlonassObsevN[j].L2A;
                        epochObserv.GnssObservN[index].S2 = gloObs.GlonassObsevN[j].S2A;
                    }
                    else if (gloObs.GlonassObsevN[j].Ch2 == Channel.L2C && gloObs.GlonassObsevN[j].C2A != 0 && gloObs.GlonassObsevN[j].L2A != 0)
                    {
                        epochObserv.GnssObservN[index].P2 = gloObs.GlonassObsevN[j].C2A;
                        epochObserv.GnssObservN[index].L2 = gloObs.GlonassObsevN[j].L2A;
                        epochObserv.GnssObservN[index].S2 = gloObs.GlonassObsevN[j].S2A;
                    }
                    else
                    {
                        epochObserv.GnssObservN[index].P2 = gloObs.GlonassObsevN[j].P2;
                        epochObserv.GnssObservN[index].L2 = gloObs.GlonassObsevN[j].L2;
                        epochObserv.GnssObservN[index].S2 = gloObs.GlonassObsevN[j].S2;
                    }

                    if (gloObs.GlonassObsevN[j].L5 == 0 && gloObs.GlonassObsevN[j].P5 == 0 && gloObs.GlonassObsevN[j].S5 == 0)
                    {
                        epochObserv.GnssObservN[index].P5 = gloObs.GlonassObsevN[j].P5A;
                        epochObserv.GnssObservN[index].L5 = gloObs.GlonassObsevN[j].L5A;
                        epochObserv.GnssObservN[index].S5 = gloObs.GlonassObsevN[j].S5A;
                    }
                    else
                    {
                        epochObserv.GnssObservN[index].P5 = gloObs.GlonassObsevN[j].P5;
                        epochObserv.GnssObservN[index].L5 = gloObs.GlonassObsevN[j].L5;
                        epochObserv.GnssObservN[index].S5 = gloObs.GlonassObsevN[j].S5;
                    }

                    index++;
                }

                for (int j = 0; j < cmpSatNum; j++)
                {
                    epochObserv.GnssObservN[index] = new GnssObserv();

                    epochObserv.GnssObservN[index].D1 = cmpObs.CmpObsevN[j].D1;
                    epochObserv.GnssObservN[index].D2 = cmpObs.CmpObsevN[j].D2;

                    epochObserv.GnssObservN[index].D5 = cmpObs.CmpObsevN[j].D5;

                    // BeiDou numbers are shifted into the PRN_COMPASS_START range the same way as
                    // GLONASS.
                    epochObserv.GnssObservN[index].Prn = (short)(cmpObs.CmpObsevN[j].Prn + Constant.PRN_COMPASS_START - 1);

                    if (cmpObs.CmpObsevN[j].L1 == 0 && cmpObs.CmpObsevN[j].C1 == 0 && cmpObs.CmpObsevN[j].S1 == 0)
                    {
                        epochObserv.GnssObservN[index].C1 = cmpObs.CmpObsevN[j].C1;
                        epochObserv.GnssObservN[index].P1 = cmpObs.CmpObsevN[j].P1;

                        epochObserv.GnssObservN[index].L1 = cmpObs.CmpObsevN[j].L1A;
                        epochObserv.GnssObservN[index].S1 = cmpObs.CmpObsevN[j].S1A;
                    }
                    else
                    {
                        epochObserv.GnssObservN[index].C1 = cmpObs.CmpObsevN[j].C1;
                        epochObserv.GnssObservN[index].P1 = cmpObs.CmpObsevN[j].P1;

                        epochObserv.GnssObservN[index].L1 = cmpObs.CmpObsevN[j].L1;
                        epochObserv.GnssObservN[index].S1 = cmpObs.CmpObsevN[j].S1;
                    }

                    // BeiDou second and third frequencies use only the all-zero fallback, with no
                    // channel test.
                    if (cmpObs.CmpObsevN[j].L2 == 0 && cmpObs.CmpObsevN[j].P2 == 0 && cmpObs.CmpObsevN[j].S2 == 0)
                    {
                        epochObserv.GnssObservN[index].P2 = cmpObs.CmpObsevN[j].C2A;
                        epochObserv.GnssObservN[index].L2 = cmpObs.CmpObsevN[j].L2A;
                        epochObserv.GnssObservN[index].S2 = cmpObs.CmpObsevN[j].S2A;
                    }
                    else
                    {
                        epochObserv.GnssObservN[index].P2 = cmpObs.CmpObsevN[j].P2;
                        epochObserv.GnssObservN[index].L2 = cmpObs.CmpObsevN[j].L2;
                        epochObserv.GnssObservN[index].S2 = cmpObs.CmpObsevN[j].S2;
                    }

                    if (cmpObs.CmpObsevN[j].L5 == 0 && cmpObs.CmpObsevN[j].P5 == 0 && cmpObs.CmpObsevN[j].S5 == 0)
                    {
                        epochObserv.GnssObservN[index].P5 = cmpObs.CmpObsevN[j].P5A;
                        epochObserv.GnssObservN[index].L5 = cmpObs.CmpObsevN[j].L5A;
                        epochObserv.GnssObservN[index].S5 = cmpObs.CmpObsevN[j].S5A;
                    }
                    else
                    {
                        epochObserv.GnssObservN[index].P5 = cmpObs.CmpObsevN[j].P5;
                        epochObserv.GnssObservN[index].L5 = cmpObs.CmpObsevN[j].L5;
                        epochObserv.GnssObservN[index].S5 = cmpObs.CmpObsevN[j].S5;
                    }

                    index++;
                }

                for (int j = 0; j < galSatNum; j++)
                {
                    epochObserv.GnssObservN[index] = new GnssObserv();
                    // Galileo gets no alternate-field fallback. First-frequency values are copied
                    // directly, and P1 and the *5 fields of the unified entry are not assigned.
                    epochObserv.GnssObservN[index].Prn = (short)(galObs.GALObsevN[j].Prn + Constant.PRN_GALILEO_START - 1);

                    epochObserv.GnssObservN[index].D1 = galObs.GALObsevN[j].D1;
                    epochObserv.GnssObservN[index].S1 = galObs.GALObsevN[j].S1;
                    epochObserv.GnssObservN[index].L1 = galObs.GALObsevN[j].L1;
                    epochObserv.GnssObservN[index].C1 = galObs.GALObsevN[j].C1;

                    // The raw D5, S5, L5 and C5 values go into the unified second-frequency slots
                    // D2, S2, L2 and P2. Downstream code reading L2 or P2 therefore sees this band
                    // for Galileo satellites.
                    epochObserv.GnssObservN[index].D2 = galObs.GALObsevN[j].D5;
                    epochObserv.GnssObservN[index].S2 = galObs.GALObsevN[j].S5;
                    epochObserv.GnssObservN[index].L2 = galObs.GALObsevN[j].L5;
                    epochObserv.GnssObservN[index].P2 = galObs.GALObsevN[j].C5;

                    index++;
                }
                // Epochs where no enabled system has satellites are dropped instead of being added
                // empty.
                if (epochObserv.obsnum > 0)
                    gnssObserv.Add(epochObserv);
            }

            // -3 means nothing is in the output list. This count includes any entries the caller's
            // list already held.
            if (gnssObserv.Count == 0)
                return -3;

            // Return codes: 1 success, -1 no system enabled, -2 no input epochs, -3 no output
            // epochs.
            return 1;
        }

        /// <summary>
        /// 根据输入的观测值和卫星星历文件计算卫星位置
        /// </summary>
        /// <param name="gnssObs">输入观测值</param>
        /// <param name="withNavObs">格式转换之前之后的观测值(有星历可计算卫星位置)</param>
        /// <param name="noNavObs">格式转换之前之后的观测值(无星历无法计算卫星位置)</param>
        /// <returns></returns>
        public static int GetGnssSatPos(List<EpochGnssObserv> gnssObs, ref List<EpochGnssObserv> withNavObs, ref List<EpochGnssObserv> noNavObs)
        {
            // Returns -1 only when all four ephemeris stores are empty. If any system has
            // ephemerides, satellites of the other systems simply land in noNavObs.
            if (Satellite.broadcastEphemeris.Count == 0 && CmpSatellite.broadcastEphemeris.Count == 0 && GloSatellite.EphemerisLists.Count == 0 && GalSatellite.BrdcEphemeris.Count == 0)
            {
                return -1;
            }

            int epochs = gnssObs.Count;

            for (int i = 0; i < epochs; i++)
            {
                EpochGnssObserv eachEpoch = gnssObs[i];

                int sats = eachEpoch.obsnum;

                List<GnssObserv> withNavObsS = new List<GnssObserv>();
                List<GnssObserv> noNavObsS = new List<GnssObserv>();

                for (int j = 0; j < sats; j++)
                {
                    // Observations are visited in their unified order, so each output epoch keeps
                    // the GPS, GLONASS, BeiDou, Galileo order of its input.
                    GnssObserv eachSatObs = eachEpoch.GnssObservN[j];
                    int prn = eachSatObs.Prn;

                    GPStime satTime = new GPStime(eachEpoch.epochTime.Week, eachEpoch.epochTime.Second);
                    // The transmission time is approximated by moving the receive epoch back by C1
                    // divided by Constant.C seconds. A zero C1 leaves the receive time unchanged.
                    satTime = satTime - eachSatObs.C1 / Constant.C;

                    bool statusPos = false;

                    SpatialPosition satPos;
                    double satClk;

                    // A false result covers an unknown PRN, a missing or unusable ephemeris, and,
                    // for GLONASS, a missing or too short interpolation table.
                    statusPos = GetSingleEpochSatPos(satTime, prn, out satPos, out satClk);

                    if (statusPos)
                    {
                        // Position and clock are written into the observation object, which is
                        // then placed in the with-ephemeris group.
                        eachSatObs.satXYZ.x = satPos.x;
                        eachSatObs.satXYZ.y = satPos.y;
                        eachSatObs.satXYZ.z = satPos.z;

                        eachSatObs.satClk = satClk;

                        withNavObsS.Add(eachSatObs);
                    }
                    else
                    {
                        noNavObsS.Add(eachSatObs);
                    }
                }
                // Each input epoch can yield one entry in withNavObs, one in noNavObs, or both.
                // Each entry gets its own time instance and an array sized to its satellites.
                // Empty groups are not added, so the two output lists need not have the same
                // number of epochs. Both lists are appended to, not cleared.
                if (withNavObsS.Count > 0)
                {
                    EpochGnssObserv tempWith = new EpochGnssObserv();
                    tempWith.epochTime = new GPStime(eachEpoch.epochTime.Week, eachEpoch.epochTime.Second);
                    tempWith.obsnum = withNavObsS.Count;
                    tempWith.GnssObservN = new GnssObserv[tempWith.obsnum];
                    for (int k = 0; k < tempWith.obsnum; k++)
                    {
                        tempWith.GnssObservN[k] = withNavObsS[k];

                    }
                    withNavObs.Add(tempWith);
                }
                if (noNavObsS.Count > 0)
                {
                    EpochGnssObserv tempNo = new EpochGnssObserv();
                    tempNo.epochTime = new GPStime(eachEpoch.epochTime.Week, eachEpoch.epochTime.Second);
                    tempNo.obsnum = noNavObsS.Count;
                    tempNo.GnssObservN = new GnssObserv[tempNo.obsnum];
                    for (int k = 0; k < tempNo.obsnum; k++)
                    {
                        tempNo.GnssObservN[k] = noNavObsS[k];
                    }
                    noNavObs.Add(tempNo);
                }
            }

            // Always 1 once past the ephemeris check, even if every observation went to noNavObs.
            return 1;
        }

        /// <summary>
        /// 根据输入的观测值和卫星星历文件计算卫星位置(实时版本)
        /// </summary>
        /// <param name="gnssObs">输入观测值</param>
        /// <param name="withNavObs">格式转换之前之后的观测值(有星历可计算卫星位置)</param>
        /// <param name="noNavObs">格式转换之前之后的观测值(无星历无法计算卫星位置)</param>
        /// <returns></returns>
        public static int GetGnssSatPosRealTime(List<EpochGnssObserv> gnssObs, ref List<EpochGnssObserv> withNavObs, ref List<EpochGnssObserv> noNavObs)
        {
            // Only the GPS, BeiDou and GLONASS stores are checked here; Galileo ephemerides are
            // not considered.
            if (Satellite.broadcastEphemeris.Count == 0 && CmpSatellite.broadcastEphemeris.Count == 0 && GloSatellite.EphemerisLists.Count == 0)
            {
                return -1;
            }

            int epochs = gnssObs.Count;

            for (int i = 0; i < epochs; i++)
            {
                EpochGnssObserv eachEpoch = gnssObs[i];

                int sats = eachEpoch.obsnum;

                List<GnssObserv> withNavObsS = new List<GnssObserv>();
                List<GnssObserv> noNavObsS = new List<GnssObserv>();

                for (int j = 0; j < sats; j++)
                {
                    GnssObserv eachSatObs = eachEpoch.GnssObservN[j];
                    int prn = eachSatObs.Prn;

                    GPStime satTime = new GPStime(eachEpoch.epochTime.Week, eachEpoch.epochTime.Second);
                    satTime = satTime - eachSatObs.C1 / Constant.C;

                    bool statusPos = false;

                    SpatialPosition satPos;
                    double satClk;

                    // GetSingleEpochSatPosRealTime has no Galileo case, so Galileo observations
                    // always end up in noNavObs on this path. GLONASS positions come straight from
                    // GloSatellite instead of the interpolation table.
                    statusPos = GetSingleEpochSatPosRealTime(satTime, prn, out satPos, out satClk);

                    if (statusPos)
                    {
                        eachSatObs.satXYZ.x = satPos.x;
                        eachSatObs.satXYZ.y = satPos.y;
                        eachSatObs.satXYZ.z = satPos.z;

                        eachSatObs.satClk = satClk;

                        withNavObsS.Add(eachSatObs);
                    }
                    else
                    {
                        noNavObsS.Add(eachSatObs);
                    }
                }
                if (withNavObsS.Count > 0)
                {
                    EpochGnssObserv tempWith = new EpochGnssObserv();
                    tempWith.epochTime = new GPStime(eachEpoch.epochTime.Week, eachEpoch.epochTime.Second);
                    tempWith.obsnum = withNavObsS.Count;
                    tempWith.GnssObservN = new GnssObserv[tempWith.obsnum];
                    for (int k = 0; k < tempWith.obsnum; k++)
                    {
                        tempWith.GnssObservN[k] = withNavObsS[k];

                    }
                    withNavObs.Add(tempWith);
                }
                if (noNavObsS.Count > 0)
                {
                    EpochGnssObserv tempNo = new EpochGnssObserv();
                    tempNo.epochTime = new GPStime(eachEpoch.epochTime.Week, eachEpoch.epochTime.Second);
                    tempNo.obsnum = noNavObsS.Count;
                    tempNo.GnssObservN = new GnssObserv[tempNo.obsnum];
                    for (int k = 0; k < tempNo.obsnum; k++)
                    {
                        tempNo.GnssObservN[k] = noNavObsS[k];
                    }
                    noNavObs.Add(tempNo);
                }
            }

            // Always 1 once past the ephemeris check, as in GetGnssSatPos.
            return 1;
        }

        /// <summary>
        /// 根据卫星时和卫星标识获得卫星位置（GLONASS使用内插星历）
        /// </summary>
        /// <param name="satTime">卫星时间</param>
        /// <param name="prn">卫星标识</param>
        /// <param name="satPos">GPS和BDS系统卫星位置为返回值，GLONASS系统卫星位置为观测时的地固系坐标</param>
        /// <param name="satClk">卫星钟差</param>
        /// <returns></returns>
        public static bool GetSingleEpochSatPos(GPStime satTime, int prn, out SpatialPosition satPos, out double satClk)
        {
            bool statusPos = false;
            // satSys starts at -1 and IdentifySatSys leaves it unchanged for an unknown PRN, which
            // routes that PRN to the default branch without reading the return code.
            int satSys = -1;

            IdentifySatSys(prn, ref satSys);

            switch (satSys)
            {
                // GPS PRN 即为标识
                case 0:

                    statusPos = Satellite.GetPositionBRDC(satTime, prn, out satPos, out satClk);
                    break;

                // GLONASS
                case 1:

                    // Converts the global PRN back to the 1-based GLONASS number used by the
                    // interpolation table. Example: PRN_GLONASS_START maps to 1.
                    prn = prn - Constant.PRN_GLONASS_START + 1;

                    short gloChannel;
                    // This uses the table built by FillGLOEphemerides. If no table exists for this
                    // satellite, or the time lies outside it or in a gap, the result is false with
                    // zero outputs. gloChannel is not passed on to the caller.
                    statusPos = GetGLOSatXYZByInterpolation(prn, satTime, out satPos, out satClk, out gloChannel);

                    if (statusPos)
                    {
                        SpatialPosition wgs84XYZ;
                        // Interpolated coordinates are in PZ-90 and are converted so that every
                        // system returns WGS-84 ECEF positions. satClk is returned as
                        // interpolated.
                        PZ90TOWGS84(satPos, out wgs84XYZ);

                        satPos.x = wgs84XYZ.x;
                        satPos.y = wgs84XYZ.y;
                        satPos.z = wgs84XYZ.z;
                    }
                    break;

                // COMPASS
                case 2:

                    // BeiDou global PRN goes back to its 1-based system number before the BeiDou
                    // ephemeris lookup.
                    prn = prn - Constant.PRN_COMPASS_START + 1;

                    statusPos = CmpSatellite.GetPositionBRDC(satTime, prn, out satPos, out satClk);

                    break;

                // GALILEO
                case 3:

                    // Galileo global PRN goes back to its 1-based system number the same way.
                    prn = prn - Constant.PRN_GALILEO_START + 1;

                    statusPos = GalSatellite.GetPositionBRDC(satTime, prn, out satPos, out satClk);
                    break;

                default:
                    // An unknown PRN gets zero outputs and false, since out parameters must be
                    // assigned on every path.
                    satPos = new SpatialPosition();
                    satPos.x = 0;
                    satPos.y = 0;
                    satPos.z = 0;
                    satClk = 0;
                    return statusPos;
            }
            return statusPos;
        }

        /// <summary>
        /// 根据卫星时（不进行GLONASS插值）和卫星标识获得卫星位置(实时版本)
        /// </summary>
        /// <param name="satTime">卫星时间</param>
        /// <param name="prn">卫星标识</param>
        /// <param name="satPos">GPS和BDS系统卫星位置为返回值，GLONASS系统卫星位置为观测时的地固系坐标</param>
        /// <param name="satClk">卫星钟差</param>
        /// <returns></returns>
        public static bool GetSingleEpochSatPosRealTime(GPStime satTime, int prn, out SpatialPosition satPos, out double satClk)
        {
            bool statusPos = false;
            int satSys = -1;

            IdentifySatSys(prn, ref satSys);

            switch (satSys)
            {
                // GPS PRN 即为标识
                case 0:

                    statusPos = Satellite.GetPositionBRDC(satTime, prn, out satPos, out satClk);
                    break;

                // GLONASS
                case 1:

                    prn = prn - Constant.PRN_GLONASS_START + 1;

                    short gloChannel;
                    // Real-time GLONASS positions are computed directly at satTime through
                    // GloSatellite.GetGloSatPosInPZ90. This skips the table and the leap-second
                    // shift that FillGLOEphemerides applies when it calls the same routine.
                    statusPos = GloSatellite.GetGloSatPosInPZ90(prn, satTime, out satPos, out satClk, out gloChannel);

                    if (statusPos)
                    {
                        SpatialPosition wgs84XYZ;
                        PZ90TOWGS84(satPos, out wgs84XYZ);

                        satPos.x = wgs84XYZ.x;
                        satPos.y = wgs84XYZ.y;
                        satPos.z = wgs84XYZ.z;
                    }
                    break;

                // COMPASS
                case 2:

                    // BeiDou handling is the same as in the non-real-time version.
                    prn = prn - Constant.PRN_COMPASS_START + 1;

                    statusPos = CmpSatellite.GetPositionBRDC(satTime, prn, out satPos, out satClk);
                    break;

                default:
                    // Galileo PRNs also land here in the real-time version, so they always return
                    // false.
                    satPos = new SpatialPosition();
                    satPos.x = 0;
                    satPos.y = 0;
                    satPos.z = 0;
                    satClk = 0;
                    return statusPos;
            }
            return statusPos;
        }

        /// <summary>
        /// PZ90坐标到WGS84坐标
        /// </summary>
        /// <param name="pz90XYZ">PZ90系下的ECEF坐标</param>
        /// <param name="wgs84XYZ">WGS系下的ECEF坐标</param>
        /// <returns></returns>
        public static int PZ90TOWGS84(SpatialPosition pz90XYZ, out SpatialPosition wgs84XYZ)
        {
            Matrix t = new Matrix(3, 1);
            // The transform is wgs84 = t + lamda * (R * pz90). R is a small-angle rotation with
            // ones on the diagonal and tiny antisymmetric off-diagonal terms, lamda is a scale
            // just above 1, and t is a translation added in the input's units. Example: pz90 =
            // (20,000,000, 0, 0) gives about (20,000,003.93, 34.05, -1.90).
            double lamda = 1.00000022;

            Matrix R = new Matrix(3, 3);

            R[0, 0] = 1;
            R[0, 1] = -1.728e-6;
            R[0, 2] = -5e-9;

            R[1, 0] = +1.728e-6;
            R[1, 1] = 1;
            R[1, 2] = -1.2e-8;

            R[2, 0] = +5e-9;
            R[2, 1] = +1.2e-8;
            R[2, 2] = 1;

            Matrix pz90 = new Matrix(3, 1);

            pz90[0, 0] = pz90XYZ.x;
            pz90[1, 0] = pz90XYZ.y;
            pz90[2, 0] = pz90XYZ.z;

            t[0, 0] = -0.47;
            t[1, 0] = -0.51;
            t[2, 0] = -2;

            Matrix wgs84 = t + (R * pz90) * lamda;

            wgs84XYZ = new SpatialPosition();

            wgs84XYZ.x = wgs84[0, 0];
            wgs84XYZ.y = wgs84[1, 0];
            wgs84XYZ.z = wgs84[2, 0];

            // Always returns 1.
            return 1;
        }

        /// <summary>
        /// GLONASS L1载波波长
        /// </summary>
        /// <param name="channel">频道数</param>
        /// <returns></returns>
        public static double GLO_WAVELENGTH_L1(int channel)
        {
            // Frequency is linear in the channel number k, base + step * k, and the wavelength is
            // Constant.C divided by that frequency. Channels on either side of zero move the
            // frequency in opposite directions.
            return Constant.C / (Constant.GLO_FREQU_L1_BASE + Constant.GLO_FREQU_L1_STEP * channel);
        }

        /// <summary>
        /// GLONASS L2载波波长
        /// </summary>
        /// <param name="channel">频道数</param>
        /// <returns></returns>
        public static double GLO_WAVELENGTH_L2(int channel)
        {
            return Constant.C / (Constant.GLO_FREQU_L2_BASE + Constant.GLO_FREQU_L2_STEP * channel);
        }

        /// <summary>
        /// GLONASS L1载波频率
        /// </summary>
        /// <param name="channel">频道数</param>
        /// <returns></returns>
        public static double GLO_FREQU_L1(int channel)
        {
            // The two wavelength helpers repeat this expression rather than calling the frequency
            // helpers.
            return Constant.GLO_FREQU_L1_BASE + Constant.GLO_FREQU_L1_STEP * channel;
        }

        /// <summary>
        /// GLONASS L2载波频率
        /// </summary>
        /// <param name="channel">频道数</param>
        /// <returns></returns>
        public static double GLO_FREQU_L2(int channel)
        {
            return Constant.GLO_FREQU_L2_BASE + Constant.GLO_FREQU_L2_STEP * channel;
        }

        /// <summary>
        /// GLONASS L1与L2频率平方之比
        /// </summary>
        /// <param name="channel">频道数</param>
        /// <returns></returns>
        public static double GLO_ALPHA(int channel)
        {
            // Ratio of the squared L1 and L2 frequencies for the same channel, built from the two
            // frequency helpers.
            return Math.Pow(GLO_FREQU_L1(channel), 2) / Math.Pow(GLO_FREQU_L2(channel), 2);
        }

        /// <summary>
        /// 根据频道表获取GLONASS卫星的频道数
        /// </summary>
        /// <param name="prn">GLONASS卫星标识</param>
        /// <param name="channel">频道数</param>
        /// <returns>-2：频道表为空，0：非法prn，-1：未找到频道，1：成功</returns>
        public static int GLO_CHANNEL(int prn, out int channel)
        {
            // -99 marks "not found". Every failure path leaves it in place, and it is what the -1
            // test below detects.
            channel = -99;

            if (Param.GloChannelLookUp == null)
            {
                return -2;
            }

            if (Param.GloChannelLookUp.Count == 0)
            {
                return -2;
            }

            // Accepts slot numbers 0 to 30 inclusive. Callers pass the 1-based GLONASS number, not
            // the global PRN.
            if (prn > 30 || prn < 0)
            {
                return 0;
            }

            if (Param.GloChannelLookUp.ContainsKey(prn))
            {
                // Convert.ToInt32 unboxes whatever numeric type the Hashtable holds.
                // FillGLOEphemerides stores short channel values in the table it is given.
                channel = Convert.ToInt32(Param.GloChannelLookUp[prn]);
            }

            // A stored channel of exactly -99 is also reported as not found.
            if (channel == -99)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// 计算卫星相对测站的高度角和方位角
        /// </summary>
        /// <param name="satPos">卫星的ECEF坐标</param>
        /// <param name="staCoorXYZ">测站的ECEF坐标</param>
        /// <param name="elevation">高度角</param>
        /// <param name="azimuth">方位角</param>
        /// <returns></returns>
        public static int GetArcEleAndAzi(SpatialPosition satPos, SpatialPosition staCoorXYZ, ref double elevation, ref double azimuth)
        {
            // Outputs are zeroed first; both angles are returned in radians.
            elevation = 0;
            azimuth = 0;

            double[,] X = new double[3, 1];
            double[,] BLH = new double[3, 1];

            X[0, 0] = staCoorXYZ.x;
            X[1, 0] = staCoorXYZ.y;
            X[2, 0] = staCoorXYZ.z;

            // Only latitude and longitude from BLH feed the rotation, so the station height does
            // not affect the angles.
            GetBLH(X, ref BLH);

            // Line-of-sight vector from station to satellite in ECEF; GetSatEAP rotates it into
            // north-east-up.
            double dx = satPos.x - X[0, 0];
            double dy = satPos.y - X[1, 0];
            double dz = satPos.z - X[2, 0];

            double[,] EAP = new double[3, 1];

            GetSatEAP(dx, dy, dz, BLH, ref EAP);

            // Elevation lies in [-π/2, π/2]. Azimuth lies in [0, 2π) and is measured from north
            // toward east.
            elevation = EAP[0, 0];
            azimuth = EAP[1, 0];

            return 1;
        }

        /// <summary>
        /// 计算观测时间的采样频率
        /// </summary>
        /// <param name="gnssObs">观测数据</param>
        /// <param name="dt">采样频率，浮点型数据</param>
        /// <returns></returns>
        public static int GetDt(List<EpochGnssObserv> gnssObs, ref double dt)
        {
            int epochs = gnssObs.Count;
            // Keys are rounded intervals and values are their counts. The result is the most
            // frequent interval, so a few gaps do not change it.
            Dictionary<double, double> dtNum = new Dictionary<double, double>();

            if (epochs < 2)
            {
                return -1;
            }

            // Intervals are counted from the pair at indices 1 and 2 onward, so the interval
            // between the first two epochs is not counted. With exactly two epochs nothing is
            // counted, dt becomes -1 and 1 is still returned.
            for (int i = 1; i < epochs - 1; i++)
            {
                // Rounding to 0.01 s merges jittered values. Example: epochs at 0, 1, 2, 3 and 5 s
                // give counted intervals 1, 1 and 2, so dt = 1.
                double temp = Math.Round(gnssObs[i + 1].epochTime - gnssObs[i].epochTime, 2);

                if (!dtNum.ContainsKey(temp))
                {
                    dtNum.Add(temp, 1);
                }
                else
                {
                    dtNum[temp] += 1;
                }

            }

            double result = -1, number = -1;
            foreach (KeyValuePair<double, double> pair in dtNum)
            {
                // The strict greater-than keeps the first key reached during enumeration when
                // counts tie.
                if (pair.Value > number)
                {
                    number = pair.Value;
                    result = pair.Key;
                }
            }
            dt = result;

            return 1;
        }

        /// <summary>
        /// 计算观测时间的采样频率
        /// </summary>
        /// <param name="gnssObs">观测数据</param>
        /// <param name="dt">采样频率，浮点型数据</param>
        /// <returns></returns>
        public static int GetDt(List<EpochObserv> gnssObs, ref double dt)
        {
            int epochs = gnssObs.Count;
            Dictionary<double, double> dtNum = new Dictionary<double, double>();

            if (epochs < 2)
            {
                return -1;
            }

            for (int i = 1; i < epochs - 1; i++)
            {
                // Same computation over raw EpochObserv epochs; GetUsedObs relies on this
                // overload.
                double temp = Math.Round(gnssObs[i + 1].EpochTime - gnssObs[i].EpochTime, 2);

                if (!dtNum.ContainsKey(temp))
                {
                    dtNum.Add(temp, 1);
                }
                else
                {
                    dtNum[temp] += 1;
                }

            }

            double result = -1, number = -1;
            foreach (KeyValuePair<double, double> pair in dtNum)
            {
                if (pair.Value > number)
                {
                    number = pair.Value;
                    result = pair.Key;
                }
            }
            dt = result;

            return 1;
        }

        /// <summary>
        /// 计算观测时间的采样频率
        /// </summary>
        /// <param name="gnssObs">观测数据</param>
        /// <returns></returns>
        public static double GetDt(List<EpochObserv> gnssObs)
        {
            int epochs = gnssObs.Count;
            Dictionary<double, double> dtNum = new Dictionary<double, double>();

            if (epochs < 2)
            {
                // This overload returns the interval directly. -1 stands both for fewer than two
                // epochs and for no counted interval.
                return -1;
            }

            for (int i = 1; i < epochs - 1; i++)
            {
                double temp = Math.Round(gnssObs[i + 1].EpochTime - gnssObs[i].EpochTime, 2);

                if (!dtNum.ContainsKey(temp))
                {
                    dtNum.Add(temp, 1);
                }
                else
                {
                    dtNum[temp] += 1;
                }

            }

            double result = -1, number = -1;
            foreach (KeyValuePair<double, double> pair in dtNum)
            {
                if (pair.Value > number)
                {
                    number = pair.Value;
                    result = pair.Key;
                }
            }

           return result;
        }

        /// <summary>
        /// 获取GLONASS星历的内插
        /// </summary>
        /// <param name="prn">卫星标识</param>
        /// <param name="originalNav">原始星历，数量为1，3，(5)个不等</param>
        /// <param name="obsStartT">观测数据起始时间</param>
        /// <param name="obsEndT">观测数据截止时间</param>
        /// <param name="channelLookUp">GLONASS卫星的频道表</param>
        /// <returns></returns>
        public static int FillGLOEphemerides(int prn, List<GLONav> originalNav, GPStime obsStartT, GPStime obsEndT, ref Hashtable channelLookUp)
        {
            // FillGloNav collects, for one satellite, parallel lists: gloNav holds positions with
            // reference times and clk holds clock values. Interpolation relies on both lists
            // sharing the same index order.
            FillGloNav tempFillGloNav = new FillGloNav();

            List<GLONav> validNav = new List<GLONav>();
            int navNum = originalNav.Count;

            // Only records for this PRN are kept, in input order. The first and last of them set
            // the time span below.
            for (int j = 0; j < navNum; j++)
            {
                if (originalNav[j].prn == prn)
                {
                    validNav.Add(originalNav[j]);
                }
            }

            if (validNav.Count == 0)
            {
                // Returns 0 with nothing added to the shared list when no record matches the PRN.
                return 0;
            }

            GPStime ephStartT = null;

            // The table starts at the later of the observation start and the first record's
            // reference time.
            if (validNav[0].referenceTime <= obsStartT)
            {
                ephStartT = new GPStime(obsStartT.Week, obsStartT.Second);
            }
            else
            {
                ephStartT = new GPStime(validNav[0].referenceTime.Week, validNav[0].referenceTime.Second);
            }

            double dt = Param.interpolationDt;
            // Example: with interpolationDt = 30, preNum = 60, so 60 nodes run from start - 1800 s
            // up to start - 30 s in ascending order. The cast truncates the interval to whole
            // seconds; an interval below 1 s gives 0 and the integer division throws.
            int preNum = 1800 / (int)dt;
            double utcLeapSec = validNav[0].leapseconds;
            
            for (int kk = preNum; kk > 0; kk--)
            {
                GPStime satReceiveT = new GPStime(ephStartT.Week, ephStartT.Second);
                satReceiveT = satReceiveT - kk * Param.interpolationDt;
                SpatialPosition gloSatTempXYZ;
                double dts;
                short channel;

                // Positions are computed at the node time plus the first record's leap-second
                // count, but each node is stored at the unshifted time.
                // GetGLOSatXYZByInterpolation subtracts the same count from its query, so both
                // sides line up.
                bool statusInt = GloSatellite.GetGloSatPosInPZ90(prn, satReceiveT + utcLeapSec, out gloSatTempXYZ, out dts, out channel);

                // The channel is recorded on the first call for this PRN whether or not the
                // position succeeded, and it is never updated afterward.
                if (!channelLookUp.ContainsKey(prn))
                {
                    channelLookUp.Add(prn, channel);
                }

                // Failed computations are skipped, so the table can have gaps. The Lagrange step
                // uses each node's actual time, so nodes need not be evenly spaced.
                if (statusInt == true)
                {
                    GLONav addOneNav = new GLONav();

                    addOneNav.prn = prn;
                    addOneNav.referenceTime = new GPStime(satReceiveT.Week, satReceiveT.Second);
                    addOneNav.x = gloSatTempXYZ.x;
                    addOneNav.y = gloSatTempXYZ.y;
                    addOneNav.z = gloSatTempXYZ.z;
                    addOneNav.channel = channel;
                    addOneNav.leapseconds = validNav[0].leapseconds;

                    tempFillGloNav.prn = prn;
                    tempFillGloNav.dt = Param.interpolationDt;
                    tempFillGloNav.gloNav.Add(addOneNav);
                    tempFillGloNav.clk.Add(dts);
                }
            }

            GPStime ephEndT = null;

            // The table ends at the earlier of the observation end and the last record's reference
            // time, then extends 1800 s past that.
            if (validNav[validNav.Count - 1].referenceTime >= obsEndT)
            {
                ephEndT = new GPStime(obsEndT.Week, obsEndT.Second);
            }
            else
            {
                ephEndT = new GPStime(validNav[validNav.Count - 1].referenceTime.Week, validNav[validNav.Count - 1].referenceTime.Second);
            }

            ephEndT += 1800;

            GPStime ephT = new GPStime(ephStartT.Week, ephStartT.Second);

            // Forward nodes run from the start up to ephEndT inclusive, in steps of
            // interpolationDt. Together with the back-filled nodes they form one ascending
            // sequence with no repeated time.
            while (ephT <= ephEndT)
            {
                SpatialPosition gloSatTempXYZ;
                double dts;
                short channel;

                GPStime ep = new GPStime(ephT.Week, ephT.Second);
                bool statusInt = GloSatellite.GetGloSatPosInPZ90(prn, ep + utcLeapSec, out gloSatTempXYZ, out dts, out channel);

                if (!channelLookUp.ContainsKey(prn))
                {
                    channelLookUp.Add(prn, channel);
                }

                if (statusInt == true)
                {
                    GLONav addOneNav = new GLONav();

                    addOneNav.prn = prn;
                    addOneNav.referenceTime = new GPStime(ephT.Week, ephT.Second);
                    addOneNav.x = gloSatTempXYZ.x;
                    addOneNav.y = gloSatTempXYZ.y;
                    addOneNav.z = gloSatTempXYZ.z;
                    addOneNav.channel = channel;
                    addOneNav.leapseconds = (int)utcLeapSec;

                    tempFillGloNav.prn = prn;
                    tempFillGloNav.dt = Param.interpolationDt;
                    tempFillGloNav.gloNav.Add(addOneNav);
                    tempFillGloNav.clk.Add(dts);
                }
                ephT += Param.interpolationDt;
            }

            // The entry is appended to the shared static list without removing an older entry for
            // the same PRN, and lookups use the first match. It is added even if no node
            // succeeded; its prn field is only set inside the success branches. Returns 1 in that
            // case too.
            FillGloNavList.fillNavList.Add(tempFillGloNav);
            return 1;
        }

        /// <summary>
        /// 获取GLONASS星历的内插(实时版本)
        /// </summary>
        /// <param name="prn">卫星标识</param>
        /// <param name="originalNav">原始星历，数量为1，3，(5)个不等</param>
        /// <param name="obsStartT">观测数据起始时间</param>
        /// <param name="obsEndT">观测数据截止时间</param>
        /// <returns></returns>
        public static int FillGLOEphemeridesToRealTime(int prn, List<GLONav> originalNav, GPStime obsStartT, GPStime obsEndT)
        {
            FillGloNav tempFillGloNav = new FillGloNav();

            List<GLONav> validNav = new List<GLONav>();
            int navNum = originalNav.Count;

            for (int j = 0; j < navNum; j++)
            {
                if (originalNav[j].prn == prn)
                {
                    validNav.Add(originalNav[j]);
                }
            }

            if (validNav.Count == 0)
            {
                return 0;
            }

            // The real-time window is centred on the observation start and ignores the ephemeris
            // reference times.
            GPStime ephStartT = new GPStime(obsStartT.Week, obsStartT.Second);

            double dt = Param.interpolationDt;
            // Example: interpolationDt = 30 gives 50 nodes before the start and 51 from the start
            // through start + 1500 s. Whole-second truncation applies as in the non-real-time
            // version.
            int preNum = 1500 / (int)dt;
            double utcLeapSec = validNav[0].leapseconds;

            for (int kk = preNum; kk > 0; kk--)
            {
                GPStime satReceiveT = new GPStime(ephStartT.Week, ephStartT.Second);
                satReceiveT = satReceiveT - kk * Param.interpolationDt;
                SpatialPosition gloSatTempXYZ;
                double dts;
                short channel;

                // This variant fills no channel table, though each node still stores its channel.
                bool statusInt = GloSatellite.GetGloSatPosInPZ90(prn, satReceiveT + utcLeapSec, out gloSatTempXYZ, out dts, out channel);

                if (statusInt == true)
                {
                    GLONav addOneNav = new GLONav();

                    addOneNav.prn = prn;
                    addOneNav.referenceTime = new GPStime(satReceiveT.Week, satReceiveT.Second);
                    addOneNav.x = gloSatTempXYZ.x;
                    addOneNav.y = gloSatTempXYZ.y;
                    addOneNav.z = gloSatTempXYZ.z;
                    addOneNav.channel = channel;
                    addOneNav.leapseconds = validNav[0].leapseconds;

                    tempFillGloNav.prn = prn;
                    tempFillGloNav.dt = Param.interpolationDt;
                    tempFillGloNav.gloNav.Add(addOneNav);
                    tempFillGloNav.clk.Add(dts);
                }
            }

            GPStime ephEndT = new GPStime(ephStartT.Week, ephStartT.Second);

            ephEndT += 1500;
            
            GPStime ephT = new GPStime(ephStartT.Week, ephStartT.Second);

            while (ephT <= ephEndT)
            {
                SpatialPosition gloSatTempXYZ;
                double dts;
                short channel;

                GPStime ep = new GPStime(ephT.Week, ephT.Second);
                bool statusInt = GloSatellite.GetGloSatPosInPZ90(prn, ep + utcLeapSec, out gloSatTempXYZ, out dts, out channel);

                if (statusInt == true)
                {
                    GLONav addOneNav = new GLONav();

                    addOneNav.prn = prn;
                    addOneNav.referenceTime = new GPStime(ephT.Week, ephT.Second);
                    addOneNav.x = gloSatTempXYZ.x;
                    addOneNav.y = gloSatTempXYZ.y;
                    addOneNav.z = gloSatTempXYZ.z;
                    addOneNav.channel = channel;
                    addOneNav.leapseconds = (int)utcLeapSec;

                    tempFillGloNav.prn = prn;
                    tempFillGloNav.dt = Param.interpolationDt;
                    tempFillGloNav.gloNav.Add(addOneNav);
                    tempFillGloNav.clk.Add(dts);
                }
                ephT += Param.interpolationDt;
            }

            // Appended the same way as in FillGLOEphemerides, and 1 is returned even when the
            // table is empty.
            FillGloNavList.fillNavList.Add(tempFillGloNav);
            return 1;
        }

        /// <summary>
        /// GLONASS卫星位置和钟差的内插
        /// </summary>
        /// <param name="prn">GLONASS卫星标识[1,24]</param>
        /// <param name="epochTime">观测时刻</param>
        /// <param name="satXYZ">预测得的PZ90坐标</param>
        /// <param name="satClk">内插得的卫星钟差</param>
        /// <param name="channel">频道数</param>
        /// <returns></returns>
        public static bool GetGLOSatXYZByInterpolation(int prn, GPStime epochTime, out SpatialPosition satXYZ, out double satClk, out short channel)
        {
            bool statusPos = false;

            channel = 0;
            satXYZ = new SpatialPosition();
            satClk = 0;

            List<GLONav> fillNavList = null;
            List<double> fillNavDt = null;

            int listNum = FillGloNavList.fillNavList.Count;

            int i;
            // Uses the first table whose prn matches. With no table for this PRN the method
            // returns false with zero outputs.
            for (i = 0; i < listNum; i++)
            {
                if (FillGloNavList.fillNavList[i].prn == prn)
                {
                    fillNavList = FillGloNavList.fillNavList[i].gloNav;
                    fillNavDt = FillGloNavList.fillNavList[i].clk;
                    break;
                }
            }

            if (fillNavList == null)
            {
                return statusPos;
            }

            int intervalNum = fillNavList.Count;

            int j;
            // Finds the first neighbouring pair j, j+1 that are each within interpolationDt of the
            // query time once that time is leap-adjusted. Example: dt = 30, adjusted nodes at 600
            // and 630, query 615: 15 ≤ 30 on both sides, so j is the index of the node at 600.
            for (j = 0; j < intervalNum - 1; j++)
            {
                if ((epochTime - fillNavList[j].referenceTime) - fillNavList[j].leapseconds <= Param.interpolationDt
                    && (fillNavList[j + 1].referenceTime - epochTime) + fillNavList[j + 1].leapseconds <= Param.interpolationDt)
                {
                    break;
                }
            }

            // No bracketing pair means the time lies outside the table or inside a gap wider than
            // the interval.
            if (j >= intervalNum - 1)
            {
                return statusPos;
            }

            List<GLONav> Nav = new List<GLONav>();
            List<double> delt = new List<double>();

            int num = 0;
            int before = j;
            int after = j + 1;

            // Nodes are taken alternately on each side (j, j+1, j-1, j+2, ...) until 10 are
            // collected. At an end of the table the other side supplies the rest. Example: j = 2
            // collects the nodes at indices 0 to 9.
            while (true)
            {
                if (before >= 0)
                {
                    Nav.Add(fillNavList[before]);
                    delt.Add(fillNavDt[before]);
                    num++;
                    before--;
                }

                if (num == 10)
                    break;

                if (after < intervalNum)
                {
                    Nav.Add(fillNavList[after]);
                    delt.Add(fillNavDt[after]);
                    num++;
                    after++;
                }

                if (num == 10)
                    break;

                if (before < 0 && after >= intervalNum)
                    break;
            }

            int LagrangeNum = Nav.Count;

            // A table with fewer than 10 nodes cannot support the degree-9 polynomial, so no
            // position is returned.
            if (LagrangeNum < 10)
            {
                return statusPos;
            }

            GPStime TT = new GPStime(epochTime.Week, epochTime.Second);
            // Moves the query by the first selected node's leap-second count onto the scale of the
            // stored reference times.
            TT = TT - Nav[0].leapseconds;

            // Each Lagrange weight is the product over the other nodes of (TT - t_j) / (t_i -
            // t_j). The same weights interpolate x, y, z and the clock, so node order does not
            // matter. Outputs start at zero so they accumulate the weighted sums.
            for (int i1 = 0; i1 < LagrangeNum; i1++)
            {
                double lagp = 1;

                for (int j1 = 0; j1 < LagrangeNum; j1++)
                {
                    if (i1 == j1)
                        continue;

                    lagp *= (TT - Nav[j1].referenceTime) / (Nav[i1].referenceTime - Nav[j1].referenceTime);
                }

                satXYZ.x += lagp * Nav[i1].x;
                satXYZ.y += lagp * Nav[i1].y;
                satXYZ.z += lagp * Nav[i1].z;

                satClk += lagp * delt[i1];
            }

            // The channel comes from the first selected node, which is node j.
            channel = (short)Nav[0].channel;
            statusPos = true;

            return statusPos;
        }

        /// <summary>
        /// 大地坐标XYZ转换为大地经纬度(Bowring)
        /// </summary>
        /// <param name="X">ECEF下的XYZ坐标</param>
        /// <param name="BLH">W84椭球下的纬度，经度，高程</param>
        /// <returns></returns>
        public static int GetBLH(double[,] X, ref double[,] BLH)
        {
            // WGS-84 semi-major axis in metres, with e the first and eI the second eccentricity
            // squared; b is the semi-minor axis.
            double a = 6.378137e6;
            double e = 0.00669437999013;
            double eI = 0.00673949674227;

            double b = Math.Sqrt(Math.Pow(a, 2) * (1 - e));

            double p = Math.Sqrt(Math.Pow(X[1, 0], 2) + Math.Pow(X[0, 0], 2));

            // theta is the parametric latitude used by Bowring's formula, so latitude follows in
            // one step without iteration.
            double theta = Math.Atan2(X[2, 0] * a, p * b);

            BLH[0, 0] = Math.Atan2(X[2, 0] + b * eI * Math.Pow(Math.Sin(theta), 3), p - a * e * Math.Pow(Math.Cos(theta), 3));

            // Longitude in radians, from atan2 of Y over X.
            BLH[1, 0] = Math.Atan2(X[1, 0], X[0, 0]);

            double v = a / Math.Sqrt(1 - e * Math.Pow(Math.Sin(BLH[0, 0]), 2));

            // Height above the ellipsoid is Z / sin B minus N(1 - e²), where v is the prime
            // vertical radius N. Outputs are radians and metres, and the method always returns 1.
            BLH[2, 0] = X[2, 0] / Math.Sin(BLH[0, 0]) - v * (1 - e);
         
            return 1;
        }

        /// <summary>
        /// ECEF下的XYZ坐标转换成发射系下的NEU分量
        /// </summary>
        /// <param name="X"></param>
        /// <param name="Y"></param>
        /// <param name="Z"></param>
        /// <param name="BLH">测站的纬度，经度，高程</param>
        /// <returns></returns>
        public static Matrix XYZ2NEU(double X, double Y, double Z, double[,] BLH)
        {
            // The rows of R are the local north, east and up unit vectors in ECEF for latitude
            // BLH[0] and longitude BLH[1]. The input is a difference vector, not an absolute
            // position. Example: at latitude 0 and longitude 0, a vector along +X maps to pure up.
            Matrix R = new Matrix(3, 3);
            R[0, 0] = -Math.Sin(BLH[0, 0]) * Math.Cos(BLH[1, 0]);
            R[0, 1] = -Math.Sin(BLH[0, 0]) * Math.Sin(BLH[1, 0]);
            R[0, 2] = Math.Cos(BLH[0, 0]);

            R[1, 0] = -Math.Sin(BLH[1, 0]);
            R[1, 1] = Math.Cos(BLH[1, 0]);
            R[1, 2] = 0;

            R[2, 0] = Math.Cos(BLH[0, 0]) * Math.Cos(BLH[1, 0]);
            R[2, 1] = Math.Cos(BLH[0, 0]) * Math.Sin(BLH[1, 0]);
            R[2, 2] = Math.Sin(BLH[0, 0]);

            Matrix RXYZ = new Matrix(3, 1);

            RXYZ[0, 0] = X;
            RXYZ[1, 0] = Y;
            RXYZ[2, 0] = Z;

            Matrix NEU = R * RXYZ;

            return NEU;
        }

        /// <summary>
        /// 计算卫星的高度角和方位角
        /// </summary>
        /// <param name="x">ECEF下的坐标差</param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="BLH"></param>
        /// <param name="EAP">高度角和方位角</param>
        /// <returns></returns>
        public static int GetSatEAP(double x, double y, double z, double[,] BLH, ref double[,] EAP)
        {
            double[,] res = new double[3, 1];

            Matrix unitRst = XYZ2NEU(x, y, z, BLH);

            res[0, 0] = unitRst[0, 0];
            res[1, 0] = unitRst[1, 0];
            res[2, 0] = unitRst[2, 0];

            // Elevation is up against the horizontal length. Azimuth is atan2(east, north), moved
            // into [0, 2π). Example: a pure westward vector gives atan2(-1, 0) = -π/2, stored as
            // 3π/2.
            EAP[0, 0] = Math.Atan2(res[2, 0], Math.Sqrt(res[0, 0] * res[0, 0] + res[1, 0] * res[1, 0]));
            EAP[1, 0] = Math.Atan2(res[1, 0], res[0, 0]);
            if (EAP[1, 0] < 0)
                EAP[1, 0] = 2 * Math.PI + EAP[1, 0];
            // The third entry is the vector length, which the rotation leaves unchanged.
            EAP[2, 0] = Math.Sqrt(res[0, 0] * res[0, 0] + res[1, 0] * res[1, 0] + res[2, 0] * res[2, 0]);

            return 1;
        }

        /// <summary>
        /// 根据给定的最小高度角限制，去掉低于该指定高度角的观测边
        /// </summary>
        /// <param name="arcElevation"></param>
        /// <returns></returns>
        public static bool TestAboveElevation(double arcElevation)
        {
            bool statusArc = false;

            // The mask setting is in degrees and is compared in radians. Example: a 10° mask is
            // about 0.1745 rad, and a satellite exactly at the mask is rejected because the test
            // is strict.
            double elevationMask = Param.degElevationMask * Math.PI / 180.0;

            if (arcElevation > elevationMask)
            {
                statusArc = true;
            }
            return statusArc;
        }

        /// <summary>
        /// 根据给定的最小高度角限制，去掉低于该指定高度角的观测边(实时版本)
        /// </summary>
        /// <param name="arcElevation"></param>
        /// <returns></returns>
        public static bool TestAboveElevationRealtime(double arcElevation)
        {
            bool statusArc = false;

            // Same test against the separate real-time mask setting.
            double elevationMask = Param.RealtimedegElevationMask * Math.PI / 180.0;

            if (arcElevation > elevationMask)
            {
                statusArc = true;
            }
            return statusArc;
        }

        /// <summary>
        /// 根据整数的dt稀释原始观测值
        /// </summary>
        /// <param name="obsData">原始观测值</param>
        /// <param name="dt">设定的采样频率</param>
        /// <param name="DilutionObsData">稀释之后的观测值</param>
        /// <returns></returns>
        public static bool DiluteObs(List<EpochObserv> obsData, double dt, out List<EpochObserv> DilutionObsData)
        {
            int epochNum = obsData.Count;

            DilutionObsData = new List<EpochObserv>();

            if(epochNum == 0)
            {
                return false;
            }

            // The first epoch is always kept and becomes the reference. Later epochs are kept only
            // at whole multiples of dt after the most recently kept epoch, within 1e-6 s.
            GPStime BreakTimeNext = new GPStime(obsData[0].EpochTime.Week, obsData[0].EpochTime.Second);

            DilutionObsData.Add(obsData[0]);

            for (int i = 1; i < epochNum; ++i)
            {
                // j counts multiples of dt from the last kept epoch up to the epoch's time, and dt
                // must be positive for this loop to end. Example with dt = 30 and last kept at 0:
                // 15 is skipped, 30 is kept, 45 is skipped, and 90 is kept at j = 2 relative to
                // 30. An off-grid epoch never becomes the reference.
                for (int j = 1; obsData[i].EpochTime >= (BreakTimeNext + j * dt); ++j)
                {
                    if (Math.Abs(obsData[i].EpochTime - BreakTimeNext - j * dt) <= 0.000001)
                    {
                        BreakTimeNext = new GPStime(obsData[i].EpochTime.Week, obsData[i].EpochTime.Second);
                        DilutionObsData.Add(obsData[i]);
                        break;
                    }
                    //不断累加目的时间直到累加出的时间大于或者等于第i组数据的时间
                }
            }

            // Returns false only for empty input.
            return true;
        }

        /// <summary>
        /// 根据整数的dt稀释原始观测值
        /// </summary>
        /// <param name="obsData">原始观测值</param>
        /// <param name="dt">设定的采样频率</param>
        /// <param name="UsedObsData">稀释之后的观测值</param>
        /// <returns></returns>
        public static bool GetUsedObs(List<EpochObserv> obsData, double dt, out List<EpochObserv> UsedObsData)
        {
            double dtNew = 0;
            // The effective interval is the larger of the requested dt and the detected mode, so
            // thinning never asks for a finer rate than the data has. If GetDt finds no interval,
            // dtNew stays at 0 or -1 and the requested dt stands.
            GetDt(obsData, ref dtNew);

            if (dtNew > dt)
            {
                dt = dtNew;
            }

            int epochNum = obsData.Count;

            UsedObsData = new List<EpochObserv>();

            // Fractional rates are truncated, so any rate below 1 s fails here, as does a list
            // with no epochs.
            int obsdt = (int)dt;         //观测值采样频率

            if (obsdt == 0 || epochNum == 0)
            {
                return false;
            }

            bool hasNotice = true;

            // The grid is anchored at the start of the first epoch's minute, and grid times fall
            // at whole multiples of obsdt after it.
            DateTime minuteEpoch = obsData[0].EpochTime.datetime;
            DateTime UsedObsTime = new DateTime(minuteEpoch.Year, minuteEpoch.Month, minuteEpoch.Day, minuteEpoch.Hour, minuteEpoch.Minute, 0);

            for (int j = 0; j < obsData.Count; j++)
            {
                EpochObserv eachObsT = obsData[j];

                // Stops once the grid time is past the last epoch, since no later epoch can match.
                if(obsData[obsData.Count - 1].EpochTime.datetime < UsedObsTime)
                    break;

                // hasNotice is true only for the first epoch, so this loop runs once and moves the
                // grid to the first time not earlier than the first epoch. Example: first epoch
                // 10:00:07 with obsdt 30: the grid starts at 10:00:00, moves to 10:00:30 and
                // stops.
                while(hasNotice)
                {
                    if (eachObsT.EpochTime.datetime > UsedObsTime)
                    {
                        UsedObsTime = UsedObsTime.AddSeconds(obsdt);
                    }
                    else
                    {
                        hasNotice = false;
                    }
                }
                
                // An epoch is kept only when its DateTime equals the grid time exactly. An earlier
                // epoch is skipped with the grid unchanged. A later one advances the grid by a
                // single step, so after a data gap the grid catches up one step per later epoch.
                if (eachObsT.EpochTime.datetime == UsedObsTime)
                {
                    UsedObsData.Add(eachObsT);
                    UsedObsTime = UsedObsTime.AddSeconds(obsdt);
                }
                else if (eachObsT.EpochTime.datetime > UsedObsTime)
                {
                    UsedObsTime = UsedObsTime.AddSeconds(obsdt);
                }
            }
            // Returns true whenever the input is non-empty and obsdt is at least 1.
            return true;
        }

        /// <summary>
        /// 获取给定系统、频率条件下的载波波长
        /// </summary>
        /// <param name="prn">卫星标识</param>
        /// <param name="freq">频率</param>
        /// <param name="wl">波长</param>
        /// <returns></returns>
        public static int GetWaveLength(int prn, int freq, out double wl)
        {
            // status 1 means wl was set. It is 0 for an unsupported frequency, an unknown PRN or
            // Galileo, or a GLONASS satellite whose channel lookup fails.
            int sys = -1, status = 0, channel = -99;

            wl = 0;
            status = 0;

            IdentifySatSys(prn, ref sys);

            switch (sys)
            {
                case 0:
                    if (freq == 1)
                    {
                        // GPS here and BeiDou (case 2) take fixed wavelengths from Constant for
                        // frequencies 1 to 3.
                        wl = Constant.gl1;
                        status = 1;
                    }
                    else if (freq == 2)
                    {
                        wl = Constant.gl2;
                        status = 1;
                    }
                    else if (freq == 3)
                    {
                        wl = Constant.gl3;
                        status = 1;
                    }
                    else
                    {
                        status = 0;
                        wl = 0;
                    }
                    break;
                case 1:
                    // GLONASS wavelengths depend on the frequency channel; a satellite without a
                    // channel gives status 0.
                    prn = prn - Constant.PRN_GLONASS_START + 1;
                    if (GLO_CHANNEL(prn, out channel) != 1)
                    {
                        break;
                    }

                    // GLONASS supports only frequencies 1 and 2.
                    if (freq == 1)
                    {
                        wl = GLO_WAVELENGTH_L1(channel);
                        status = 1;
                    }
                    else if (freq == 2)
                    {
                        wl = GLO_WAVELENGTH_L2(channel);
                        status = 1;
                    }
                    else
                    {
                        status = 0;
                        wl = 0;
                    }
                    break;
                case 2:
                    if (freq == 1)
                    {
                        wl = Constant.cl1;
                        status = 1;
                    }
                    else if (freq == 2)
                    {
                        wl = Constant.cl2;
                        status = 1;
                    }
                    else if (freq == 3)
                    {
                        wl = Constant.cl3;
                        status = 1;
                    }
                    else
                    {
                        status = 0;
                        wl = 0;
                    }
                    break;
                default:
                    status = 0;
                    wl = 0;
                    break;
            }

            return status;
        }

        /// <summary>
        /// 无法计算时输出的占位字符串
        /// </summary>
        public const string errKey = "N/A";

        /// <summary>
        /// 数值输出为字符串
        /// </summary>
        public static string DoubleToStr(double value)
        {
            // double.ToString() without a format uses the current culture, so the decimal
            // separator can differ between machines.
            return value.ToString();
        }
    }
}
