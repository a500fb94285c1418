/*
 * Estimates a receiver's approximate coordinates from pseudorange epochs by least-squares single
 * point positioning. GetStationMeanCoor runs LS on each epoch in order and averages the
 * coordinates of the first ten epochs that succeed. LS iterates a linearised solution that starts
 * from the Earth's centre, adds Earth-rotation, relativistic, tropospheric and ionospheric
 * corrections, and ends with ChiSquareTest on the residual variance. IdentifySatSys turns a PRN
 * into a system index 0, 1 or 2, which selects the per-system receiver clock column, so LS skips
 * satellites outside its three ranges.
 */
using System;
using Algorithm;
using Position;
using System.Collections.Generic;
namespace BRANOVO
{
    public partial class GnssSpp
    {       
        /// <summary>
        /// Returns 1 with the mean in meanCoor, or -4 for an empty list. When no epoch succeeds, it
        /// returns the most serious LS failure code seen, ranked -3, -2, -1, 0, and meanCoor stays
        /// at zero.
        /// </summary>
        public static int GetStationMeanCoor(List<EpochGnssObserv> obsData, ref SpatialPosition meanCoor)
        {
            int obsNum = obsData.Count;
            if (obsNum == 0)
            {
                return -4;
            }
            meanCoor.x = 0;
            meanCoor.y = 0;
            meanCoor.z = 0;
            int num = 0;
            List<int> list = new List<int>();
            for (int i = 0; i < obsNum; i++)
            {
                EpochGnssObserv epochData = obsData[i];
                EpochStationPostion epochSta = new EpochStationPostion();
                // An epoch counts only when LS returns 1, so epochs failing the chi-square test
                // (0) are left out of the mean like any other failure.
                int isSuccess = LS(epochData, ref epochSta);
                list.Add(isSuccess);
                if (isSuccess == 1)
                {
                    meanCoor.x += epochSta.coor.x;
                    meanCoor.y += epochSta.coor.y;
                    meanCoor.z += epochSta.coor.z;
                    num++;
                    // Only the first ten successful epochs are averaged, and the epochs after them
                    // are not solved at all.
                    int n_SppPos = 10;
                    if (num == n_SppPos)
                    {
                        break;
                    }
                }
            }
            if (num > 0)
            {
                meanCoor.x /= num;
                meanCoor.y /= num;
                meanCoor.z /= num;
            }
            else if (num == 0)
            {
                // This branch is reached only when every result is non-1, so one of the four scans
                // below returns. Their order sets the priority: for example, results {0, -1, -1}
                // give -1.
                foreach (int r in list)
                {
                    if (r == -3)
                    {
                        return -3;
                    }
                }
                foreach (int r in list)
                {
                    if (r == -2)
                    {
                        return -2;
                    }
                }
                foreach (int r in list)
                {
                    if (r == -1)
                    {
                        return -1;
                    }
                }
                foreach (int r in list)
                {
                    if (r == 0)
                    {
                        return 0;
                    }
                }
            }
            return 1;
        }        
        /// <summary>
        /// 单历元伪距单点定位（最小二乘）：C1（无C1时用P1），卫星位置和钟差取自观测值，
        /// 每个卫星系统一个接收机钟差参数；位置已知后才使用截止高度角和对流层、电离层改正。
        /// </summary>
        /// <returns>1：成功；-1：卫星数少于未知数个数加1；-2：法方程奇异；-3：迭代不收敛；0：验后方差未通过卡方检验</returns>
        public static int LS(EpochGnssObserv epochData, ref EpochStationPostion staPos)
        {
            // The solution starts at the origin, so the first iterations run with no elevation
            // cutoff or atmospheric delay until located becomes true.
            SpatialPosition pos = new SpatialPosition();
            // Receiver clock offsets in metres, indexed by the system code from IdentifySatSys.
            double[] sysClk = new double[3];
            double sigma2 = 0;
            int dof = 0;
            bool converged = false;
            staPos.epochTime = epochData.epochTime.Clone();
            // Relativistic terms per observation index, filled once at iteration 0 and reused in
            // later iterations. GLONASS entries, and those whose earlier position lookup fails,
            // stay 0.
            double[] relative = new double[epochData.obsnum];

            for (int iter = 0; iter < 10 && !converged; iter++)
            {
                // A radius over 6,000 km is taken as a usable position near the Earth's surface.
                bool located = Math.Sqrt(pos.x * pos.x + pos.y * pos.y + pos.z * pos.z) > 6.0e6;
                List<double[]> rows = new List<double[]>();
                List<double> misclosure = new List<double>();
                List<int> systems = new List<int>();
                int[] sysMark = new int[3];
                for (int i = 0; i < epochData.obsnum; i++)
                {
                    GnssObserv obs = epochData.GnssObservN[i];
                    // Observations with neither code, an unknown PRN, or a missing or all-zero
                    // satellite position are dropped.
                    double code = obs.C1 != 0 ? obs.C1 : obs.P1;
                    int satSys = -1;
                    if (IdentifySatSys(obs.Prn, ref satSys) != 1 || code == 0 || obs.satXYZ == null
                        || (obs.satXYZ.x == 0 && obs.satXYZ.y == 0 && obs.satXYZ.z == 0))
                    {
                        continue;
                    }
                    // 信号传播期间的地球自转改正
                    double travel = SpatialPosition.Distance(pos, obs.satXYZ) / Constant.C;
                    double angle = Constant.we * travel;
                    // Rotates the satellite about the z axis by the angle the Earth turns during
                    // the signal travel time.
                    SpatialPosition sat = new SpatialPosition(Math.Cos(angle) * obs.satXYZ.x + Math.Sin(angle) * obs.satXYZ.y,
                        -Math.Sin(angle) * obs.satXYZ.x + Math.Cos(angle) * obs.satXYZ.y, obs.satXYZ.z);
                    double range = SpatialPosition.Distance(pos, sat);
                    double delay = 0;
                    if (located)
                    {
                        // Elevation comes from the local north, east and up components of the
                        // satellite relative to the current position.
                        PlanePosition neu = sat.ConvertToZxdp(pos);
                        double ele = Math.Atan2(neu.u, Math.Sqrt(neu.n * neu.n + neu.e * neu.e));
                        if (!General.TestAboveElevation(ele))
                        {
                            continue;
                        }
                        delay = TropAndIon.TropDelay.GetTropDelay(TropAndIon.TropType.Hopfield, pos, ele)
                            + TropAndIon.IonDelay.GetIon(pos, epochData.epochTime.Second, ele, GPSData.Constant.GetAziRad(neu.n, neu.e));
                    }
                    // 相对论改正 2r·v/c：GPS、北斗广播钟差只有多项式（GLONASS钟差已含此项），r·v 取 |r|²/2 在10 ms内的变化率；
                    // 与测站位置无关，第一次迭代（尚无截止高度角筛选）时每颗卫星算一次
                    if (iter == 0 && satSys != 1 && General.GetSingleEpochSatPos(epochData.epochTime - obs.C1 / Constant.C - 0.01, obs.Prn, out SpatialPosition before, out _))
                    {
                        SpatialPosition r = obs.satXYZ;
                        relative[i] = (r.x * r.x + r.y * r.y + r.z * r.z - before.x * before.x - before.y * before.y - before.z * before.z) / (Constant.C * 0.01);
                    }
                    // Partial derivatives of range with respect to receiver X, Y and Z, which form
                    // the unit vector from the satellite to the receiver.
                    rows.Add(new double[] { (pos.x - sat.x) / range, (pos.y - sat.y) / range, (pos.z - sat.z) / range });
                    // Observed minus computed, where the computed value is geometric range plus
                    // system clock, minus satellite clock in metres, plus relativistic and
                    // atmospheric terms.
                    misclosure.Add(code - (range + sysClk[satSys] - Constant.C * obs.satClk + relative[i] + delay));
                    systems.Add(satSys);
                    sysMark[satSys] = 1;
                }

                List<int> used = new List<int>();
                for (int k = 0; k < 3; k++)
                {
                    if (sysMark[k] == 1)
                    {
                        used.Add(k);
                    }
                }
                // The unknowns are X, Y, Z plus one clock per system present. For example, systems
                // 0 and 2 alone give used [0, 2] and m = 5, so at least six satellites are needed
                // and dof is at least 1.
                int n = rows.Count, m = 3 + used.Count;
                if (used.Count == 0 || n < m + 1)
                {
                    return -1;
                }
                Matrix B = new Matrix(n, m);
                Matrix L = new Matrix(n, 1);
                for (int i = 0; i < n; i++)
                {
                    B[i, 0] = rows[i][0];
                    B[i, 1] = rows[i][1];
                    B[i, 2] = rows[i][2];
                    // used.IndexOf maps the system code to its clock column, so an absent system
                    // leaves no empty column.
                    B[i, 3 + used.IndexOf(systems[i])] = 1;
                    L[i, 0] = misclosure[i];
                }
                Matrix dX;
                try
                {
                    // Solves the normal equations (BᵀB)dX = BᵀL; any exception while inverting or
                    // multiplying returns -2.
                    dX = (B.Transpose() * B).InvertGaussJordan() * (B.Transpose() * L);
                }
                catch (Exception)
                {
                    return -2;
                }
                pos.x += dX[0, 0];
                pos.y += dX[1, 0];
                pos.z += dX[2, 0];
                for (int k = 0; k < used.Count; k++)
                {
                    sysClk[used[k]] += dX[3 + k, 0];
                }
                // Residuals of the linearised model; sigma2 keeps the value from the last
                // iteration run.
                Matrix V = B * dX - L;
                dof = n - m;
                sigma2 = (V.Transpose() * V)[0, 0] / dof;
                staPos.sysMark = sysMark;
                // Convergence needs a position already located at the start of the iteration and a
                // step below 1 mm. The first iteration can never converge, and ten iterations
                // without convergence return -3.
                converged = located && Math.Sqrt(dX[0, 0] * dX[0, 0] + dX[1, 0] * dX[1, 0] + dX[2, 0] * dX[2, 0]) < 1e-3;
            }
            if (!converged)
            {
                return -3;
            }
            staPos.coor = pos;
            // Clock offsets are converted from metres to seconds.
            staPos.gpsClk = sysClk[0] / Constant.C;
            staPos.gloClk = sysClk[1] / Constant.C;
            staPos.cmpClk = sysClk[2] / Constant.C;
            // 验后单位权方差与先验值(5 m)²的卡方检验，临界值取0.999分位数（Wilson-Hilferty近似）
            double z = 3.09, w = 2.0 / (9.0 * dof);
            return ChiSquareTest(sigma2, dof, 25.0, dof * Math.Pow(1 - w + z * Math.Sqrt(w), 3));
        }

        /// <summary>
        /// Returns -1 when the prior variance is zero, 1 when DOF·sampleVariance/priorVariance is
        /// strictly below XaDOF2, and 0 otherwise.
        /// </summary>
        public static int ChiSquareTest(double sampleVariance, int DOF, double priorVariance, double XaDOF2)
        {
            int ret = 0;
            double tsValue = 0.0;
            if (priorVariance == 0)
            {
                return -1;
            }
            tsValue = DOF * sampleVariance / priorVariance;
            if (tsValue < XaDOF2)
            {
                ret = 1;
            }
            return ret;
        }

        /// <summary>
        /// Ranges are tested GPS, GLONASS, COMPASS in that order, so the first match wins. On -1,
        /// satSys is left unchanged.
        /// </summary>
        public static int IdentifySatSys(int prn, ref int satSys)
        {
            if (prn >= Constant.PRN_GPS_START && prn <= Constant.PRN_GPS_END)
            {
                satSys = 0;
                return 1;
            }
            if (prn >= Constant.PRN_GLONASS_START && prn <= Constant.PRN_GLONASS_END)
            {
                satSys = 1;
                return 1;
            }
            if (prn >= Constant.PRN_COMPASS_START && prn <= Constant.PRN_COMPASS_END)
            {
                satSys = 2;
                return 1;
            }
            return -1;
        }
        /// <summary>
        /// Works like IdentifySatSys, except that COMPASS PRNs from the eleventh in the range
        /// onward get code 3. For example, PRN_COMPASS_START + 10 gives 3 and PRN_COMPASS_START + 9
        /// gives 2.
        /// </summary>
        public static int IdentifySatSysDBD(int prn, ref int satSys)
        {
            if (prn >= Constant.PRN_GPS_START && prn <= Constant.PRN_GPS_END)
            {
                satSys = 0;
                return 1;
            }
            if (prn >= Constant.PRN_GLONASS_START && prn <= Constant.PRN_GLONASS_END)
            {
                satSys = 1;
                return 1;
            }
            if (prn >= Constant.PRN_COMPASS_START && prn <= Constant.PRN_COMPASS_END)
            {
                satSys = 2;
                if (prn - Constant.PRN_COMPASS_START + 1 > 10)
                {
                    satSys = 3;
                }
                return 1;
            }
            return -1;
        }
    }

}
