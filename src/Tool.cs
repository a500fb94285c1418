using System;

namespace BRANOVO
{
    public class Tool
    {
        /// <summary>
        /// 标准自适应抗差估计函数(L!范数函数)
        /// </summary>
        /// <param name="dL">残差</param>
        /// <returns>权因子P</returns>
        public static double CalP_L1(double dL)
        {
            // The 0.001 offset keeps the weight finite for a zero residual, so no weight exceeds
            // 1000. For example, a residual of 0.1 gives a weight of about 9.9.
            double d = 0.001;
            return 1 / (Math.Abs(dL) + d);
        }

        /// <summary>
        /// 标准自适应抗差估计函数(Huber函数)
        /// </summary>
        /// <param name="D">先验方差因子</param>
        /// <param name="dL">残差</param>
        /// <param name="K">理论常数</param>
        /// <returns>权因子P</returns>
        public static double CalP_Huber(double D, double dL, double K)
        {
            /***************************
            * Huber估计的标准化自适应 *
            *   抗差最小二乘估计准则  *
            ***************************/
            double e;
            // Residuals are compared against e, the square root of the prior variance factor, so D
            // is expected to be non-negative. A negative D makes e NaN, every comparison fails,
            // and the final branch returns 1.
            e = Math.Sqrt(D);
            // There are three zones. Up to e the full weight of 1 is kept. Above e and up to 3e
            // the weight shrinks as e / (|dL| + K). Above 3e the weight is 0, which removes the
            // observation.
            if (Math.Abs(dL) < e)
                return 1;
            else if (Math.Abs(dL) > e && Math.Abs(dL) <= 3 * e)
                return e / (Math.Abs(dL) + K);
            else if (Math.Abs(dL) > 3 * e)
                return 0;
            else
                return 1;
        }

        /// <summary>
        /// 标准自适应抗差估计函数(IGG估计函数)
        /// </summary>
        /// <param name="D">先验方差因子</param>
        /// <param name="dL">残差</param>
        /// <param name="K">理论常数</param>
        /// <returns>权因子P</returns>
        public static double CalP_IGG(double D, double dL, double K)
        {
            double e;
            e = Math.Sqrt(D);
            // For residuals up to 1.5e the full weight is kept. From 2.5e upward the weight is 0.
            // In between, the weight falls off as 1.5e / (|dL| + K).
            if (Math.Abs(dL) <= 1.5 * e)
                return 1;
            else if (Math.Abs(dL) >= 2.5 * e)
                return 0;
            else
            {
                // When K = 0 this equals 1 at |dL| = 1.5e. For example, e = 1 and |dL| = 2 give
                // 0.75.
                double p = 1.5 * e / (Math.Abs(dL) + K);
                return p;
            }
        }

        /// <summary>
        /// 自适应因子Yang等的第二方案
        /// </summary>
        /// <param name="VStd">自利应因子之前的协方差矩阵的对角元素</param>
        /// <param name="k0">方案参数k0</param>
        /// <param name="k1">方案参数k1</param>
        /// <returns></returns>
        public static double CalPxishu_Yang(double VStd, double k0, double k1)
        {
            // Only the magnitude of VStd is used, so the sign is ignored. The rule expects k0 <
            // k1, because k1 - k0 is the divisor below.
            if (Math.Abs(VStd) <= k1 && Math.Abs(VStd) > k0)
            {
                // The factor runs from 1 at |VStd| = k0 down to 0 at |VStd| = k1. For example, k0
                // = 1.5, k1 = 3 and |VStd| = 2 give 0.75 * (1/1.5)^2 ≈ 0.333.
                return (1 * k0 / Math.Abs(VStd)) * (Math.Pow((k1 - Math.Abs(VStd)) / (k1 - k0), 2));
            }
            else if (Math.Abs(VStd) <= k0)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// 均值
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static double CalE(double[] values)
        {

            double d = 0;
            // The length is held as a double, so an empty array yields 0/0 = NaN rather than
            // throwing. A null array throws.
            double n = values.Length;
            for (int i = 0; i < n; i++)
            {
                d += values[i];
            }
            return d / n;
        }

        /// <summary>
        /// 方差
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static double CalD(double[] values)
        {

            double e = 0;
            double e1 = values.Length;
            double mean = CalE(values);
            for (int i = 0; i < e1; i++)
                e += Math.Pow(values[i] - mean, 2);
            // Dividing by n gives the population variance, not the n-1 sample variance.
            return e / e1;
        }
        /// <summary>
        /// 中误差
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static double CalRMS(double[] values)
        {
            double e = 0;
            double e1 = values.Length;
            double mean = CalE(values);
            for (int i = 0; i < e1; i++)
                e += Math.Pow(values[i] - mean, 2);
            // This is the square root of CalD, which is the spread about the mean, not the root of
            // the raw squares.
            return Math.Sqrt(e / e1);
        }

    }
}
