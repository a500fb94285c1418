/*
 * Detects cycle slips for one satellite by keeping a sliding window of the latest pointCount
 * observation differences and fitting a polynomial of termCount terms to them. Detect is the entry
 * point. It restarts the window after a time gap over maxGap, checks each new amb against the
 * previous one using ambRms, and passes the values it accepts to UpdateFitFactor. UpdateFitFactor
 * refits by iterative least squares once the window is full, and GetFitValue evaluates that
 * polynomial about refTime. Reset clears the window, parameters and isFitted flag that all three
 * share.
 */
using System;
using Algorithm;
using GPSData;

namespace BRANOVO
{
    public class CPolyFit
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CPolyFit()
        {
            // Eight points against five terms leave 8 - 5 = 3 degrees of freedom for the sigma
            // computed in UpdateFitFactor.
            termCount = 5;
            pointCount = 8;
            iterationCount = 10;
            maxGap = 150;
            Reset();
        }

        /// <summary>
        /// 参数初始化
        /// </summary>
        private void Reset()
        {
            // Rebuilding paramMatrix here means the next fit starts its iterations from a new
            // parameter vector rather than from the parameters of the broken arc.
            obsTimes = new GPStime[pointCount];
            obsValues = new double[pointCount];
            factors = new double[termCount];
            paramMatrix = new Matrix(termCount, 1);
            knownCount = 0;
            isFitted = false;
        }

        /// <summary>
        /// 周跳探测和修复
        /// </summary>
        /// <param name="gt">当前历元时间</param>
        /// <param name="obsValue">同一卫星前后历元的观测值之差</param>
        /// <param name="amb">探测相位缝合点处同一卫星前一历元和后一历元观测值之差</param>
        /// <param name="ambRms">探测相位缝合点处同一卫星观测值之差的验后精度</param>
        /// <param name="isSlip">是否发生周跳</param>
        /// <returns>恒返回1</returns>
        public int Detect(GPStime gt, double obsValue, double amb, double ambRms, out bool isSlip)
        {
            double fv;
            isSlip = false;
            if (knownCount > 0)
            {
                // The gap is measured from the newest stored point, so a long outage discards the
                // whole window before the current value is handled.
                if ((gt - obsTimes[knownCount - 1]) > maxGap)
                {
                    Reset();
                }
            }
            if (knownCount < pointCount)
            {
                if (knownCount > 0)
                {
                    // While the window fills, a jump beyond three times ambRms counts as a slip.
                    // For example, lastAmb 0.2, amb 0.9 and ambRms 0.1 give 0.7 > 0.3.
                    if (System.Math.Abs(amb - lastAmb) <= 3 * ambRms)
                    {
                        UpdateFitFactor(gt, obsValue, out fitSigma);
                    }
                    else
                    {
                        isSlip = true;
                        Reset();
                    }
                }
                else
                {
                    UpdateFitFactor(gt, obsValue, out fitSigma);
                }
            }
            else
            {
                GetFitValue(gt, out fv);
                if (fitSigma > 100 || System.Math.Abs(amb - lastAmb) > ambRms)
                {
                    isSlip = true;
                    Reset();
                }
                UpdateFitFactor(gt, obsValue, out fitSigma);
            }
            // lastAmb is updated on every call, including after a slip, so the next comparison is
            // made against this epoch.
            lastAmb = amb;
            return 1;
        }

        /// <summary>
        /// 更新多项式拟合参数
        /// </summary>
        /// <param name="gt">历元时间</param>
        /// <param name="obsValue">观测值</param>
        /// <param name="sigma">单位权方差</param>
        /// <returns>1表示拟合成功，0表示拟合失败或点数不足</returns>
        public int UpdateFitFactor(GPStime gt, double obsValue, out double sigma)
        {
            isFitted = false;
            sigma = 999;

            // A full window drops its oldest point by shifting left. Times t0..t7 become t1..t7
            // followed by gt.
            if (knownCount == pointCount)
            {
                int k;
                for (k = 0; k < knownCount - 1; k++)
                {
                    obsValues[k] = obsValues[k + 1];
                    obsTimes[k] = obsTimes[k + 1];
                }
                obsValues[knownCount - 1] = obsValue;
                obsTimes[knownCount - 1] = (GPStime)gt.Clone();
            }
            else
            {
                obsValues[knownCount] = obsValue;
                obsTimes[knownCount] = (GPStime)gt.Clone();
                knownCount++;
            }
            // No fit is attempted until pointCount points exist, so the result is 0 while the
            // window fills.
            if (knownCount != pointCount)
            {
                return 0;
            }
            // refTime is the midpoint of the two middle samples. For times 0..7 that is indices 3
            // and 4, giving 3.5, which keeps the powers of (t - refTime) small.
            GPStime aat = obsTimes[knownCount / 2 - 1] + (obsTimes[knownCount / 2] - obsTimes[knownCount / 2 - 1]) / 2;    //中值
            refTime = (GPStime)aat.Clone();
            coefficientMatrix = new Matrix(knownCount, termCount);
            constantMatrix = new Matrix(knownCount, 1);
            iterationCount = 10;
            while (iterationCount-- > 0)
            {
                // Each pass builds the residual between the observations and the current
                // polynomial and solves for a correction. paramMatrix is kept between calls until
                // Reset, so it seeds the next fit.
                for (int h = 0; h < knownCount; h++)
                {
                    constantMatrix[h, 0] = obsValues[h];
                    for (int f = 0; f < termCount; f++)
                    {
                        coefficientMatrix[h, f] = System.Math.Pow((obsTimes[h] - refTime), f);
                        constantMatrix[h, 0] = constantMatrix[h, 0] - coefficientMatrix[h, f] * paramMatrix[f, 0];
                    }
                }
                Matrix mAT = coefficientMatrix.Transpose() * coefficientMatrix;
                try
                {
                    // If the normal matrix cannot be inverted, the method returns 0 with isFitted
                    // false and sigma still 999.
                    mAT = mAT.InvertGaussJordan();
                }
                catch (Exception)
                {
                    isFitted = false;
                    return 0;
                }
                Matrix correction = mAT * coefficientMatrix.Transpose() * constantMatrix;
                paramMatrix += correction;
                Matrix mIpt = coefficientMatrix * correction - constantMatrix;
                // The residual sum of squares is divided by knownCount - termCount, which is 3
                // with the defaults.
                sigma = System.Math.Sqrt(((mIpt.Transpose() * mIpt)[0, 0] / (knownCount - termCount)));
                for (int i = 0; i < termCount; i++)
                {
                    factors[i] = paramMatrix[i, 0];
                }
                isFitted = true;
                double norm = 0;
                for (int j = 0; j < termCount; j++)
                {
                    norm += correction[j, 0] * correction[j, 0];
                }
                // Convergence needs a correction norm below 1e-4 and a sigma below 0.5. If ten
                // passes do not reach it, the method returns 0 but isFitted stays true with the
                // last parameters.
                if (System.Math.Sqrt(norm) < 0.0001 && sigma < 0.5)
                {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// 获取拟合值
        /// </summary>
        /// <param name="gt">历元时间</param>
        /// <param name="polyValue">拟合得到的改正数</param>
        /// <returns>1表示拟合值有效，0表示无效</returns>
        public int GetFitValue(GPStime gt, out double polyValue)
        {
            polyValue = 0;
            int result;
            if (isFitted)
            {
                for (int i = 0; i < termCount; i++)
                {
                    // Evaluates the sum of factors[i] times (gt - refTime) to the power i, using
                    // the refTime of the latest fit.
                    polyValue += factors[i] * System.Math.Pow((gt - refTime), i);
                }
                result = 1;
            }
            else
            {
                result = 0;
            }
            return result;
        }

        private Matrix coefficientMatrix;              //系数矩阵
        private Matrix constantMatrix;               //常数矩阵
        private Matrix paramMatrix;               //参数矩阵
        private readonly int termCount;       //拟合所用的多项式的项数
        private readonly int pointCount;        //拟合所用的点的个数
        private int knownCount;                 //已知的验前匹配点个数
        private int iterationCount;                 //最大迭代次数
        private double[] obsValues;             //观测值新和前历元的差
        private GPStime[] obsTimes;              //已知的验前匹配点的时间
        private double[] factors;             //存储参数
        private bool isFitted;                //多项式拟合成功或者失败的标志
        private double lastAmb;                //上一历元相位缝合点处的观测值之差
        private double maxGap;                //间隔时间超过该值则重新开始拟合
        private GPStime refTime;                //当前历元的参考历元
        private double fitSigma;                //进行多项式拟合后当前历元的验后拟合精度
    }
}
