using System;

namespace BRANOVO
{
    /// <summary>
    /// 常数类
    /// </summary>
    public class Constant
    {
        /// <summary>
        /// L1 载波频率 (Hz)
        /// </summary>
        public const double F1_GAL = 1575420000.0;
        /// <summary>
        /// These Galileo frequencies are compile-time constants, so fields below can reuse them,
        /// for example cf2 and gf1.
        /// </summary>
        public const double F5_GAL = 1176450000.0;
        /// <summary>
        /// F7_GAL also serves as cf2, so changing it changes BeiDou cl2, bcoef1, bcoef2 and balpha
        /// as well.
        /// </summary>
        public const double F7_GAL = 1207140000.0;
        public const double F8_GAL = 1191795000.0;
        
           
        /// <summary>
        /// 光速
        /// </summary>
        public static readonly double C = 299792458.0;
        /// <summary>
        /// L1 载波频率 (Hz)
        /// </summary>
        public static readonly double cf1 = 1561098000.0;
        /// <summary>
        /// L2 载波频率 (Hz)
        /// </summary>
        public static readonly double cf2 = F7_GAL;
        /// <summary>
        /// L5 载波频率 (Hz)
        /// </summary>
        public static readonly double cf3 = 1268520000.0;
        /// <summary>
        /// L1 波长 (m)
        /// </summary>
        public static readonly double cl1 = C / cf1;
        /// <summary>
        /// L2 波长 (m)
        /// </summary>
        public static readonly double cl2 = C / cf2;
        /// <summary>
        /// L5 波长 (m)
        /// </summary>
        public static readonly double cl3 = C / cf3;
        /// <summary>
        /// This equals gf1 / gf2: 1575.42 / 1227.6 = 1.28333…
        /// </summary>
        public static readonly double GG = 1.2833333333333334;
        /// <summary>
        /// L1 载波频率 (Hz)
        /// </summary>
        public static readonly double gf1 = F1_GAL;
        /// <summary>
        /// L2 载波频率 (Hz)
        /// </summary>
        public static readonly double gf2 = 1227600000.0;
        /// <summary>
        /// L5 载波频率 (Hz)
        /// </summary>
        public static readonly double gf3 = F5_GAL;

        /// <summary>
        /// L1 波长 (m)
        /// </summary>
        public static readonly double gl1 = C / gf1;
        /// <summary>
        /// L2 波长 (m)
        /// </summary>
        public static readonly double gl2 = C / gf2;
        /// <summary>
        /// L5 波长 (m)
        /// </summary>
        public static readonly double gl3 = C / gf3;

        /// <summary>
        /// 地球自转角速度 (rad/s)
        /// </summary>
        public static readonly double we = 7.2921151467e-05;

        /// <summary>
        /// 地球引力常数
        /// </summary>
        public static readonly double GM = 3.986004418e+14;
        /// <summary>
        /// 重力椭球形心非球系数
        /// </summary>
        public static readonly double J0_2 = -0.0010826257;
        /// <summary>
        /// 地球椭球长半轴 (m)
        /// </summary>
        public static readonly double a = 6378137.0;
        /// <summary>
        /// 地球引力常数
        /// </summary>
        public static readonly double GMK = 398600.44;
        /// <summary>
        /// PZ_90地球参考椭球体长轴
        /// </summary>
        public static readonly double aPz90K = 6378.136;
        /// <summary>
        /// L1 波长 (m)
        /// </summary>
        public static readonly double gal1 = C / F1_GAL;
        /// <summary>
        /// L2 波长 (m)
        /// </summary>
        public static readonly double gal2 = C / F5_GAL;
        /// <summary>
        /// L5 波长 (m)
        /// </summary>
        public static readonly double gal3 = C / F7_GAL;
        /// <summary>
        /// 地球椭球的扁率
        /// </summary>
        public static readonly double f = 0.0033528106647474805;

        /// <summary>
        /// These are the dual-frequency ionosphere-free coefficients: P_IF = coef1 * P1 - coef2 *
        /// P2. Because coef1 - coef2 = 1, geometry is preserved. For GPS, gcoef1 ≈ 2.546 and gcoef2
        /// ≈ 1.546.
        /// </summary>
        public static readonly double gcoef1 = Math.Pow(gf1, 2) / (Math.Pow(gf1, 2) - Math.Pow(gf2, 2));
        public static readonly double gcoef2 = Math.Pow(gf2, 2) / (Math.Pow(gf1, 2) - Math.Pow(gf2, 2));
        /// <summary>
        /// For BeiDou, cf1 and cf2 give bcoef1 ≈ 2.487 and bcoef2 ≈ 1.487.
        /// </summary>
        public static readonly double bcoef1 = Math.Pow(cf1, 2) / (Math.Pow(cf1, 2) - Math.Pow(cf2, 2));
        public static readonly double bcoef2 = Math.Pow(cf2, 2) / (Math.Pow(cf1, 2) - Math.Pow(cf2, 2));

        /// <summary>
        /// L1-L2 cof
        /// </summary>
        public static readonly double galpha = Math.Pow(gf1, 2) / Math.Pow(gf2, 2);
        /// <summary>
        /// B1-B2 cof
        /// </summary>
        public static readonly double balpha = Math.Pow(cf1, 2) / Math.Pow(cf2, 2);
        /// <summary>
        /// E1-E5a cof
        /// </summary>
        public static readonly double galileoalpha = Math.Pow(F1_GAL, 2) / Math.Pow(F5_GAL, 2);
        /// <summary>
        /// E1-E7 cof
        /// </summary>
        public static readonly double galileoalpha2 = Math.Pow(F1_GAL, 2) / Math.Pow(F7_GAL, 2);
        /// <summary>
        /// L1-L5 cof
        /// </summary>
        public static readonly double galpha2 = Math.Pow(gf1, 2) / Math.Pow(gf3, 2);
        /// <summary>
        /// B1-B3 cof
        /// </summary>
        public static readonly double balpha2 = Math.Pow(cf1, 2) / Math.Pow(cf3, 2);

        /// <summary>
        /// GLONASS L1载波起始频率，单位Hz
        /// </summary>
        public static readonly double GLO_FREQU_L1_BASE = 1602000000.0;

        /// <summary>
        /// GLONASS L2载波起始频率，单位Hz
        /// </summary>
        public static readonly double GLO_FREQU_L2_BASE = 1246000000.0;

        /// <summary>
        /// GLONASS L1载波频率增量，单位Hz
        /// </summary>
        public static readonly double GLO_FREQU_L1_STEP = 562500.0;

        /// <summary>
        /// GLONASS L2载波频率增量，单位Hz
        /// </summary>
        public static readonly double GLO_FREQU_L2_STEP = 437500.0;

        /// <summary>
        /// 最大涵盖星数
        /// </summary>
        public static readonly Int32 GNSS_MAXSATS = 135;

        /// <summary>
        /// GPS卫星起始编号
        /// </summary>
        public static readonly Int32 PRN_GPS_START = 1; 

        /// <summary>
        /// GPS卫星形结束编号
        /// </summary>
        public static readonly Int32 PRN_GPS_END = 35;

        /// <summary>
        /// GLONASS卫星起始编号
        /// </summary>
        public static readonly Int32 PRN_GLONASS_START = 36;
        /// <summary>
        /// GLONASS卫星形结束编号
        /// </summary>
        public static readonly Int32 PRN_GLONASS_END = 67;

        /// <summary>
        /// COMPASS卫星起始编号
        /// </summary>
        public static readonly Int32 PRN_COMPASS_START = 68;
        /// <summary>
        /// COMPASS卫星形结束编号
        /// </summary>
        public static readonly Int32 PRN_COMPASS_END = 103;

        /// <summary>
        /// GALILEO卫星起始编号
        /// </summary>
        public static readonly Int32 PRN_GALILEO_START = 104;
        /// <summary>
        /// GALILEO卫星形结束编号
        /// </summary>
        public static readonly Int32 PRN_GALILEO_END = 135;

        /// <summary>
        /// 各系统卫星编号个数
        /// </summary>
        public static readonly Int32 PRN_GPS_NUM = PRN_GPS_END - PRN_GPS_START + 1;
        public static readonly Int32 PRN_GLONASS_NUM = PRN_GLONASS_END - PRN_GLONASS_START + 1;
        public static readonly Int32 PRN_COMPASS_NUM = PRN_COMPASS_END - PRN_COMPASS_START + 1;
    }
}
