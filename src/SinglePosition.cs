/*
 * Turns one epoch of raw GPS, GLONASS and BeiDou observations into arrays indexed by satellite
 * slot, then solves a pseudorange single-point position by iterative weighted least squares. The
 * slots are GPS PRN as is, GLONASS PRN plus 35 and BeiDou PRN plus 67. GetFromRaw must run first:
 * it fills the observation arrays and prnAll, which GetSinglePosition reads. GetSinglePosition
 * computes satellite positions, clocks and velocities once, at the transmit time. It then
 * relinearizes around the receiver estimate on each pass and applies rotation, relativity,
 * troposphere, ionosphere and antenna height terms. It fits one receiver clock per satellite group
 * and scales down the weight of outliers or drops them.
 */
using System;
using System.Collections.Generic;
using Position;
using Algorithm;

namespace BRANOVO
{
    public class SinglePosition : BaseObsData
    {
        public int OrbitType;//0是广播星历，1是精密星历
        public int[] UsedSystem;//1为使用，0为不使用；0号为GPS卫星，1号为Glonass卫星，2为北斗卫星
        public TropAndIon.TropType Troptype;//只用于单点定位

        /// <summary>
        /// Signal strengths copied from the raw observation, indexed by the same slot as CA and L1.
        /// </summary>
        public double[] S1, S2;
        public double[] Ele, Azi;//高度角Ele和方位角Azi rad


        /// <summary>
        /// Filled by GetSinglePosition only for satellites whose ephemeris lookups succeed; GLONASS
        /// entries are already converted from PZ-90.
        /// </summary>
        public SpatialPosition[] SatePos;//WGS84卫星位置(地球坐标系)m
        /// <summary>
        /// Backward-difference velocities over 0.01 s, used only for the relativistic correction.
        /// </summary>
        public double[] Vx, Vy, Vz;//卫星速度
        public double[] SateClk;//卫星钟差,s

        public double[] G;//TGD
        public double[] I;//电离层延迟
        public double[] T;//对流层延迟

        /// <summary>
        /// orbitType 0 = broadcast, 1 = precise; usedSystem flags GPS, GLONASS, BeiDou. Every
        /// PRN-indexed array gets GNSS_MAXSATS entries, as the base class arrays do.
        /// </summary>
        public SinglePosition(int orbitType, int[] usedSystem, TropAndIon.TropType troptype)
        {
            // The highest slot written is BeiDou PRN 35 plus 67, which is 102, so n must be at
            // least 103.
            int n = Constant.GNSS_MAXSATS;
            OrbitType = orbitType;
            UsedSystem = usedSystem;
            Troptype = troptype;
            S1 = new double[n];
            S2 = new double[n];
            Ele = new double[n];
            Azi = new double[n];
            SatePos = new SpatialPosition[n];
            Vx = new double[n];
            Vy = new double[n];
            Vz = new double[n];
            SateClk = new double[n];
            G = new double[n];
            I = new double[n];
            T = new double[n];
        }

        /// <summary>
        /// Copies code and phase values per satellite into the slot arrays and rebuilds prnAll.
        /// Slots of satellites absent from this epoch keep their old values, so later code must go
        /// through prnAll rather than scan the arrays.
        /// </summary>
        public void GetFromRaw(GPSData.EpochObserv rawobs)
        {
            int i, n1, n2;
            int prn;
            int num_gps, num_glo, num_cmp;

            // All four lists are cleared, but only prnAll is refilled here.
            prnAll.Clear(); prnForL1AboveCutAngle.Clear();
            prnForL2AboveCutAngle.Clear(); prnForL1L2AboveCutAngle.Clear();

            EpochTime = (GPSData.GPStime)rawobs.EpochTime.Clone();
            num_gps = rawobs.Gps.obsnum;
            num_glo = rawobs.Glo.obsnum;
            num_cmp = rawobs.Cmp.obsnum;

            for (n1 = 0; n1 < num_gps; n1++)
            {
                // GPS PRNs of 35 and above are skipped so they cannot overwrite GLONASS slots,
                // which start at 35.
                if (rawobs.Gps.GpsObsevN[n1].Prn >= 35)
                {
                    continue;
                }

                prn = rawobs.Gps.GpsObsevN[n1].Prn;
                CA[prn] = rawobs.Gps.GpsObsevN[n1].C1;
                L1[prn] = rawobs.Gps.GpsObsevN[n1].L1;
                L2[prn] = rawobs.Gps.GpsObsevN[n1].L2;
                CY[prn] = rawobs.Gps.GpsObsevN[n1].P2;
                S1[prn] = rawobs.Gps.GpsObsevN[n1].S1;
                S2[prn] = rawobs.Gps.GpsObsevN[n1].S2;

                // A satellite is listed if it has a nonzero C1 with L1 present, or else a nonzero
                // P2 with L2 present; a zero pseudorange is treated as missing.
                if (!double.IsNaN(CA[prn]) && !double.IsNaN(L1[prn]) && Math.Abs(CA[prn]) > 0)
                {
                    prnAll.Add(prn);
                }
                else if (!double.IsNaN(CY[prn]) && !double.IsNaN(L2[prn]) && Math.Abs(CY[prn]) > 0)
                {
                    prnAll.Add(prn);
                }
            }

            for (n2 = 0; n2 < num_glo; n2++)
            {
                if (rawobs.Glo.GlonassObsevN[n2].Prn >= 32)
                {
                    continue;
                }

                // GLONASS PRN 3 lands in slot 38; PRNs of 32 and above are dropped to stay below
                // the BeiDou range.
                prn = rawobs.Glo.GlonassObsevN[n2].Prn + 35;
                CA[prn] = rawobs.Glo.GlonassObsevN[n2].C1;
                L1[prn] = rawobs.Glo.GlonassObsevN[n2].L1;
                L2[prn] = rawobs.Glo.GlonassObsevN[n2].L2;
                CY[prn] = rawobs.Glo.GlonassObsevN[n2].P2;
                S1[prn] = rawobs.Glo.GlonassObsevN[n2].S1;
                S2[prn] = rawobs.Glo.GlonassObsevN[n2].S2;

                if (!double.IsNaN(CA[prn]) && !double.IsNaN(L1[prn]) && Math.Abs(CA[prn]) > 0)
                {
                    prnAll.Add(prn);
                }
                else if (!double.IsNaN(CY[prn]) && !double.IsNaN(L2[prn]) && Math.Abs(CY[prn]) > 0)
                {
                    prnAll.Add(prn);
                }
            }

            for (i = 0; i < num_cmp; i++)
            {
                if (rawobs.Cmp.CmpObsevN[i].Prn >= 36)
                {
                    continue;
                }

                // BeiDou PRN 5 lands in slot 72.
                prn = rawobs.Cmp.CmpObsevN[i].Prn + 35 + 32;
                CA[prn] = rawobs.Cmp.CmpObsevN[i].C1;
                L1[prn] = rawobs.Cmp.CmpObsevN[i].L1;
                L2[prn] = rawobs.Cmp.CmpObsevN[i].L2;
                CY[prn] = rawobs.Cmp.CmpObsevN[i].P2;
                S1[prn] = rawobs.Cmp.CmpObsevN[i].S1;
                S2[prn] = rawobs.Cmp.CmpObsevN[i].S2;

                if (!double.IsNaN(CA[prn]) && !double.IsNaN(L1[prn]) && Math.Abs(CA[prn]) > 0)
                {
                    prnAll.Add(prn);
                }
                else if (!double.IsNaN(CY[prn]) && !double.IsNaN(L2[prn]) && Math.Abs(CY[prn]) > 0)
                {
                    prnAll.Add(prn);
                }
            }

            // The sort matters: prn_pos and prn_used inherit this order, and GetSinglePosition
            // removes satellites with BinarySearch.
            prnAll.Sort();
        }

        /// <summary>
        /// Returns false when there are too few satellites for the unknowns, when any matrix step
        /// throws, or when the final variance ratio exceeds 10. RovPos is in ECEF metres, and clk
        /// is the fitted clock of the first present group, in the same metre units as the
        /// pseudoranges.
        /// </summary>
        public bool GetSinglePosition(double trueAntiHeight, out SpatialPosition RovPos, out double clk)
        {
            int i, j, prn, iter;
            int num_gps, num_glo, num_cmp1, num_cmp2;
            int used_gps, used_glo, used_cmp1, used_cmp2;
            int col_gps, col_glo, col_cmp1, col_cmp2;
            int num_unknown, num_obs, clk_index;
            bool isSateExist;
            double tau, dt;
            SpatialPosition SatePos_try = null, SatePos_before = null;
            double SateClk_Save = 0, SateClk_before = 0;
            SpatialPosition GloPos = null, GloPos_before = null, GloPos_WGS84;
            double GloClk = 0, GloClk_before = 0;
            short GloFreq = 0;
            SpatialPosition CmpPos = null, CmpPos_before = null;
            double CmpClk = 0, CmpClk_before = 0;
            List<int> prn_pos, prn_used, prn_remove;
            double sigma0, sigma, varianceRatio;
            double[] systemClk;
            Matrix B, P, L, Q, dX, V, Qvv;
            SpatialPosition SatePos_rot;
            PlanePosition enu;
            double travelTime, x_save, distance, ele, azi, relative, trop, ion, sysClk;
            double stdRes, factor, dXNorm;

            num_gps = num_glo = num_cmp1 = num_cmp2 = 0;
            clk = 0;
            prn_pos = new List<int>();

            #region 卫星星历计算
            for (i = 0; i < prnAll.Count; i++)
            {
                prn = prnAll[i];

                // Only satellites with a C1 of at least 100 and an L1 reach the solution, so
                // satellites listed through P2 and L2 alone are skipped here.
                if (double.IsNaN(CA[prn]) || double.IsNaN(L1[prn]) || CA[prn] < 100)
                {
                    continue;
                }

                if (prn <= 35)
                {//GPS卫星
                    if (UsedSystem[0] == 0)
                    {
                        continue;
                    }

                    // Transit time from the pseudorange: about 20,000 km divided by c gives
                    // roughly 0.067 s, and the ephemeris is evaluated that much earlier than the
                    // epoch.
                    tau = CA[prn] / Constant.C;
                    if (OrbitType == 0) //广播星历
                    {
                        isSateExist = GPSData.Satellite.GetPositionBRDC(EpochTime - tau, prn, out SatePos_try, out SateClk_Save);
                    }
                    else//精密星历
                    {
                        isSateExist = GPSData.PreciseSatellite.GetPrecisePositionAndClk(EpochTime - tau, prn, ref SatePos_try, ref SateClk_Save);
                    }

                    if (!isSateExist)
                    {
                        continue;
                    }

                    // Position 10 ms earlier, so that the velocity equals the difference divided
                    // by dt.
                    dt = 0.01;
                    if (OrbitType == 0) //广播星历
                    {
                        isSateExist = GPSData.Satellite.GetPositionBRDC(EpochTime - tau - dt, prn, out SatePos_before, out SateClk_before);
                    }
                    else//精密星历
                    {
                        isSateExist = GPSData.PreciseSatellite.GetPrecisePositionAndClk(EpochTime - tau - dt, prn, ref SatePos_before, ref SateClk_before);
                    }

                    if (!isSateExist)
                    {
                        continue;
                    }

                    Vx[prn] = (SatePos_try.x - SatePos_before.x) / dt;
                    Vy[prn] = (SatePos_try.y - SatePos_before.y) / dt;
                    Vz[prn] = (SatePos_try.z - SatePos_before.z) / dt;
                    SatePos[prn] = (SpatialPosition)SatePos_try.Clone();
                    SateClk[prn] = SateClk_Save;
                    prn_pos.Add(prn);
                    num_gps++;
                }
                else if (prn < 67)
                {//Glo卫星
                    if (UsedSystem[1] == 0)
                    {
                        continue;
                    }

                    tau = CA[prn] / Constant.C;
                    // Precise orbits are used only for GPS; GLONASS and BeiDou satellites are
                    // dropped when OrbitType is not 0.
                    if (OrbitType != 0)
                    {//只用广播星历
                        continue;
                    }

                    if (!GPSData.GloSatellite.GetGloSatPosInPZ90(prn - 35, EpochTime - tau, out GloPos, out GloClk, out GloFreq))
                    {
                        continue;
                    }

                    dt = 0.01;
                    if (!GPSData.GloSatellite.GetGloSatPosInPZ90(prn - 35, EpochTime - tau - dt, out GloPos_before, out GloClk_before, out GloFreq))
                    {
                        continue;
                    }

                    // Velocity is taken from the PZ-90 positions before conversion; only the
                    // position is transformed.
                    Vx[prn] = (GloPos.x - GloPos_before.x) / dt;
                    Vy[prn] = (GloPos.y - GloPos_before.y) / dt;
                    Vz[prn] = (GloPos.z - GloPos_before.z) / dt;

                    //PZ-90坐标转换至WGS84
                    GloPos_WGS84 = new SpatialPosition();
                    GloPos_WGS84.x = -0.47 + 1.000000022 * (GloPos.x - 1.728e-06 * GloPos.y - 5e-09 * GloPos.z);
                    GloPos_WGS84.y = -0.51 + 1.000000022 * (1.728e-06 * GloPos.x + GloPos.y - 1.2e-08 * GloPos.z);
                    GloPos_WGS84.z = -2.0 + 1.000000022 * (5e-09 * GloPos.x + 1.2e-08 * GloPos.y + GloPos.z);

                    SatePos[prn] = GloPos_WGS84;
                    SateClk[prn] = GloClk;
                    prn_pos.Add(prn);
                    num_glo++;
                }
                else if (prn > 67)
                {//北斗卫星
                    if (UsedSystem[2] == 0)
                    {
                        continue;
                    }

                    tau = CA[prn] / Constant.C;
                    if (OrbitType != 0)
                    {//只用广播星历
                        continue;
                    }

                    isSateExist = GPSData.CmpSatellite.GetPositionBRDC(EpochTime - tau, prn - 67, out CmpPos, out CmpClk);
                    if (!isSateExist)
                    {
                        continue;
                    }

                    dt = 0.01;
                    isSateExist = GPSData.CmpSatellite.GetPositionBRDC(EpochTime - tau - dt, prn - 67, out CmpPos_before, out CmpClk_before);
                    if (!isSateExist)
                    {
                        continue;
                    }

                    Vx[prn] = (CmpPos.x - CmpPos_before.x) / dt;
                    Vy[prn] = (CmpPos.y - CmpPos_before.y) / dt;
                    Vz[prn] = (CmpPos.z - CmpPos_before.z) / dt;
                    SatePos[prn] = (SpatialPosition)CmpPos.Clone();
                    SateClk[prn] = CmpClk;
                    prn_pos.Add(prn);

                    // BeiDou splits into two clock groups: PRN 11 and above (slot above 77) and
                    // PRN 1 to 10. Each group present gets its own clock unknown.
                    if (prn > 77)
                    {
                        num_cmp2++;
                    }
                    else
                    {
                        num_cmp1++;
                    }
                }
            }
            #endregion

            // prn_used starts sorted because prn_pos was built by walking the sorted prnAll.
            prn_used = new List<int>(prn_pos);
            num_obs = prn_used.Count;
            // The start point is near the Earth's centre; the iterations pull it out to the
            // surface.
            RovPos = new SpatialPosition(100, 100, 100);
            sigma0 = 10;
            sigma = 10;
            varianceRatio = 1;

            // Unit weights to start; the robust step rescales the diagonal and shrinks the matrix
            // as satellites are removed.
            P = new Matrix(num_obs, num_obs);
            for (i = 0; i < num_obs; i++)
            {
                P[i, i] = 1;
            }

            // Clock estimates, in the order GPS, GLONASS, BeiDou group 1 and group 2, persist
            // across passes and accumulate dX, because each pass solves only for a correction.
            systemClk = new double[4];
            clk_index = 0;

            for (iter = 0; iter < 10; iter++)
            {//至多10次迭代
                // Columns 0 to 2 hold coordinates, and each present group adds one clock column.
                // With GPS and BeiDou group 1 only, col_gps is 3, col_cmp1 is 4 and num_unknown is
                // 5; absent groups keep column 0.
                num_unknown = 3;
                col_gps = col_glo = col_cmp1 = col_cmp2 = 0;
                used_gps = used_glo = used_cmp1 = used_cmp2 = 0;

                //每个系统一个钟差参数
                if (num_gps > 0)
                {
                    num_unknown++;
                    col_gps = num_unknown - 1;
                }

                if (num_glo > 0)
                {
                    num_unknown++;
                    col_glo = num_unknown - 1;
                }

                if (num_cmp1 > 0)
                {
                    num_unknown++;
                    col_cmp1 = num_unknown - 1;
                }

                if (num_cmp2 > 0)
                {
                    num_unknown++;
                    col_cmp2 = num_unknown - 1;
                }

                // At least one redundant observation is required, because sigma divides by num_obs
                // minus num_unknown.
                if (num_obs < num_unknown + 1)
                {
                    return false;
                }

                B = new Matrix(num_obs, num_unknown);
                L = new Matrix(num_obs, 1);

                for (i = 0; i < num_obs; i++)
                {//计算观测值和设计矩阵
                    prn = prn_used[i];

                    //地球自转改正
                    SatePos_rot = new SpatialPosition(SatePos[prn]);
                    // The satellite is rotated about the z axis by the Earth's spin during the
                    // signal travel time. This is redone each pass because the travel time depends
                    // on the current RovPos.
                    travelTime = SpatialPosition.Distance(RovPos, SatePos_rot) / Constant.C;
                    x_save = SatePos_rot.x;
                    SatePos_rot.x = Math.Cos(Constant.we * travelTime) * SatePos_rot.x + Math.Sin(Constant.we * travelTime) * SatePos_rot.y;
                    SatePos_rot.y = -1 * Math.Sin(Constant.we * travelTime) * x_save + Math.Cos(Constant.we * travelTime) * SatePos_rot.y;
                    distance = SpatialPosition.Distance(RovPos, SatePos_rot);

                    //高度角和方位角
                    enu = (PlanePosition)SatePos_rot.ConvertToZxdp(RovPos);
                    // A satellite straight overhead has zero horizontal offset, so elevation is
                    // set to 90 degrees instead of dividing by zero.
                    if (enu.n * enu.n + enu.e * enu.e == 0)
                    {
                        ele = Math.PI / 2;
                    }
                    else
                    {
                        ele = Math.Atan(enu.u / Math.Sqrt(enu.n * enu.n + enu.e * enu.e));
                    }

                    // Negative elevations, possible while RovPos is still far off, are clamped to
                    // 0 before they feed the delay models.
                    if (ele < 0)
                    {
                        ele = 0;
                    }

                    azi = GPSData.Constant.GetAziRad(enu.n, enu.e);

                    relative = 2 / Constant.C * (Vx[prn] * SatePos_rot.x + Vy[prn] * SatePos_rot.y + Vz[prn] * SatePos_rot.z);//相对论改正
                    trop = TropAndIon.TropDelay.GetTropDelay(Troptype, RovPos, ele);//对流层改正
                    ion = TropAndIon.IonDelay.GetIon(RovPos, EpochTime.Second, ele, azi);//电离层改正

                    B[i, 0] = (SatePos_rot.x - RovPos.x) / distance;
                    B[i, 1] = (SatePos_rot.y - RovPos.y) / distance;
                    B[i, 2] = (SatePos_rot.z - RovPos.z) / distance;

                    if (prn < 35)
                    {//GPS卫星
                        B[i, col_gps] = -1;
                        used_gps++;
                        sysClk = systemClk[0];
                    }
                    else if (prn > 35 && prn < 67)
                    {//Glo卫星
                        B[i, col_glo] = -1;
                        used_glo++;
                        sysClk = systemClk[1];
                    }
                    else if (prn > 67 && prn <= 77)
                    {//北斗卫星
                        B[i, col_cmp1] = -1;
                        used_cmp1++;
                        sysClk = systemClk[2];
                    }
                    else
                    {
                        B[i, col_cmp2] = -1;
                        used_cmp2++;
                        sysClk = systemClk[3];
                    }

                    // The misclosure includes the current clock estimate for the satellite's
                    // group, so the solved clock column is an increment to systemClk.
                    L[i, 0] = distance - CA[prn] - Constant.C * SateClk[prn] + trop + ion + relative - trueAntiHeight * Math.Sin(ele) + sysClk;
                }

                try
                {
                    // A group whose satellites were all removed would leave a zero clock column
                    // and a singular normal matrix. The counts are reset to what remains and the
                    // pass is repeated with fewer columns. This uses up one of the 10 iterations
                    // without moving RovPos.
                    if ((num_gps > 0 && used_gps == 0) || (num_glo > 0 && used_glo == 0) ||
                        (num_cmp1 > 0 && used_cmp1 == 0) || (num_cmp2 > 0 && used_cmp2 == 0))
                    {//某系统卫星已全部剔除，重新组建方程
                        num_gps = used_gps;
                        num_glo = used_glo;
                        num_cmp1 = used_cmp1;
                        num_cmp2 = used_cmp2;
                        continue;
                    }

                    Q = (B.Transpose() * P * B).InvertGaussJordan();
                    dX = Q * (B.Transpose() * P * L);
                    V = L - B * dX;
                    // num_obs minus num_unknown is the redundancy; with 8 satellites and 5
                    // unknowns it is 3.
                    sigma = Math.Sqrt((V.Transpose() * P * V)[0, 0] / (num_obs - num_unknown));//单位权中误差
                    // Compared against the prior sigma0 of 10; the final test rejects sigma above
                    // sqrt(10) times 10, about 31.6.
                    varianceRatio = sigma * sigma / (sigma0 * sigma0);
                    Qvv = (P.InvertGaussJordan() - B * Q * B.Transpose()) * sigma * sigma;

                    //抗差估计，调整权或剔除卫星
                    prn_remove = new List<int>();
                    for (i = 0; i < num_obs; i++)
                    {
                        // Standardized residual: the residual divided by its own standard
                        // deviation from Qvv.
                        stdRes = V[i, 0] / Math.Sqrt(Qvv[i, i]);
                        // A factor of 0 marks the satellite for removal; any other value
                        // multiplies its weight for the next pass.
                        factor = Tool.CalPxishu_Yang(stdRes, 2.5, 3);

                        if (factor != 0)
                        {
                            P[i, i] = P[i, i] * factor;
                        }
                        else
                        {
                            prn_remove.Add(prn_used[i]);
                        }
                    }

                    for (i = 0; i < prn_remove.Count; i++)
                    {
                        // BinarySearch depends on prn_used staying sorted; removing items keeps it
                        // in order.
                        j = prn_used.BinarySearch(prn_remove[i]);
                        if (j < 0)
                        {
                            continue;
                        }

                        prn_used.RemoveAt(j);
                        num_obs--;
                        // P is reduced at the same index j so its rows stay aligned with prn_used.
                        P = P.Submatrix(j, j);
                    }
                }
                catch (Exception)
                {
                    // Any exception, such as a failed inversion, ends the solution with false.
                    return false;
                }

                // The correction is applied even when satellites were removed in this pass, since
                // dX was solved before the removal.
                RovPos.x += dX[0, 0]; RovPos.y += dX[1, 0]; RovPos.z += dX[2, 0];

                if (col_gps > 0)
                {
                    systemClk[0] += dX[col_gps, 0];
                }

                if (col_glo > 0)
                {
                    systemClk[1] += dX[col_glo, 0];
                }

                if (col_cmp1 > 0)
                {
                    systemClk[2] += dX[col_cmp1, 0];
                }

                if (col_cmp2 > 0)
                {
                    systemClk[3] += dX[col_cmp2, 0];
                }

                // The reported clock comes from the first present group, in the order GPS,
                // GLONASS, BeiDou group 1, then group 2.
                if (col_gps > 0)
                {
                    clk_index = 0;
                }
                else if (col_glo > 0)
                {
                    clk_index = 1;
                }
                else if (col_cmp1 > 0)
                {
                    clk_index = 2;
                }
                else if (col_cmp2 > 0)
                {
                    clk_index = 3;
                }

                // Only the position part of dX is tested for convergence. A step under 0.1 m stops
                // early; otherwise the loop ends after 10 passes without failing.
                dXNorm = Math.Sqrt(dX[0, 0] * dX[0, 0] + dX[1, 0] * dX[1, 0] + dX[2, 0] * dX[2, 0]);
                if (dXNorm < 0.1)
                {//收敛
                    break;
                }
            }

            // varianceRatio comes from the last pass that reached the solve step.
            if (varianceRatio > 10)
            {
                return false;
            }

            clk = systemClk[clk_index];
            return true;
        }
    }
}
