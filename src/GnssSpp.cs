using System;
using Algorithm;
using Position;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace BRANOVO
{
    public partial class GnssSpp
    {       
        [MethodImpl(MethodImplOptions.NoInlining)]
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
                // Every result is recorded, including failures, so the failure ranking below can
                // pick a code when nothing succeeds.
                int isSuccess = LS(epochData, ref epochSta);
                list.Add(isSuccess);
                if (isSuccess == 1)
                {
                    meanCoor.x += epochSta.coor.x;
                    meanCoor.y += epochSta.coor.y;
                    meanCoor.z += epochSta.coor.z;
                    num++;
                    int n_SppPos = 10;
                    // Stops after ten good epochs; later epochs are not solved at all. For
                    // example, with epochs 1, 3 and 5 to 12 good, epoch 12 is the tenth and the
                    // loop ends there.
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
                // With no epoch solved, report the most severe failure code seen: -3 outranks -2,
                // then -1, then 0, regardless of epoch order.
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
            // Also reached when no epoch solved and none returned -3, -2, -1 or 0, so 1 does not
            // prove meanCoor was averaged.
            return 1;
        }        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ChiSquareTest(double sampleVariance, int DOF, double priorVariance, double XaDOF2)
        {
            int ret = 0;
            double tsValue = 0.0;
            if (priorVariance == 0)
            {
                return -1;
            }
            tsValue = DOF * sampleVariance / priorVariance;
            // A statistic exactly equal to the limit fails.
            if (tsValue < XaDOF2)
            {
                ret = 1;
            }
            return ret;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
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
        [MethodImpl(MethodImplOptions.NoInlining)]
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
                // Within the COMPASS range, the first ten numbers keep system 2 and the rest get
                // 3. For example, START + 10 is the eleventh and maps to 3.
                if (prn - Constant.PRN_COMPASS_START + 1 > 10)
                {
                    satSys = 3;
                }
                return 1;
            }
            return -1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeArray(object array, RuntimeFieldHandle field)
        {
            RuntimeHelpers.InitializeArray((Array)array, field);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double Power(double x, double y)
        {
            return Math.Pow(x, y);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double SquareRoot(double value)
        {
            return Math.Sqrt(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMatrixElement(object matrix, int row, int col, double value)
        {
            ((Matrix)matrix)[row, col] = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object TransposeMatrix(object matrix)
        {
            return ((Matrix)matrix).Transpose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object MultiplyMatrix(object left, object right)
        {
            return (Matrix)left * (Matrix)right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InvertMatrix(object matrix)
        {
            return ((Matrix)matrix).InvertGaussJordan();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double GetMatrixElement(object matrix, int row, int col)
        {
            return ((Matrix)matrix)[row, col];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SubtractMatrix(object left, object right)
        {
            return (Matrix)left - (Matrix)right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int RunChiSquareTest(double sampleVariance, int DOF, double priorVariance, double XaDOF2)
        {
            return ChiSquareTest(sampleVariance, DOF, priorVariance, XaDOF2);
        }

    }

}
