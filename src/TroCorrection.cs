using System;
using Position;


namespace BRANOVO
{
    public class TroCorrection
    {
        public static int GetTroCorrBySaas(int dayofyear, GeoPosition staBLH, double eleArc, out double trop)
        {
            double zhd = 0, zwd = 0;
            double mfh = 0;
            double mfw = 0;

            #region  Saasta模型
            // Zenith hydrostatic delay from standard surface pressure reduced to station height.
            // The denominator is the gravity correction for latitude b and height h in metres.
            zhd = 0.002277 * (1013.25 * Math.Pow(1 - 0.0068 * staBLH.h / 288.15, 5)) / (1 - 0.00266 * Math.Cos(2 * staBLH.b) - 0.00028 * staBLH.h / 1000);
            zwd = 0.002277 * (0.05 + 1255 / (288.15 - 0.0068 * staBLH.h)) * 11.691 * Math.Pow(1 - 0.0068 * staBLH.h / 288.15, 4) / (1 - 0.00266 * Math.Cos(2 * staBLH.b) - 0.00028 * staBLH.h / 1000);
            #endregion

            NiellMapping(dayofyear, staBLH.b, staBLH.h, eleArc, out mfh, out mfw);

            trop = mfh * zhd + mfw * zwd;
            // Always 1, and trop is always set.
            return 1;
        }

        /// <summary>
        ///  Niell hydrostatic and wet mapping functions
        /// </summary>
        /// <param name="doy">day of year</param>
        /// <param name="lat">latitude in radians</param>
        /// <param name="height">height in metres</param>
        /// <param name="eleArc">elevation angle in radians</param>
        /// <param name="mfh">hydrostatic mapping factor</param>
        /// <param name="mfw">wet mapping factor</param>
        /// <returns>always 1</returns>
        private static int NiellMapping(int doy, double lat, double height, double eleArc, out double mfh, out double mfw)
        {
            // rows: latitude 15, 30, 45, 60, 75
            // columns: hydrostatic average a b c, hydrostatic amplitude a b c, wet a b c, latitude
            double[,] coef = new double[5, 10] {
                { 0.0012769934, 0.0029153695, 0.062610505, 0, 0, 0, 0.00058021897, 0.0014275268, 0.043472961, 15 },
                { 0.001268323, 0.0029152299, 0.062837393, 1.2709626e-05, 2.1414979e-05, 9.01284e-05, 0.00056794847, 0.0015138625, 0.04672951, 30 },
                { 0.0012465397, 0.0029288445, 0.063721774, 2.6523662e-05, 3.0160779e-05, 4.3497037e-05, 0.00058118019, 0.0014572752, 0.043908931, 45 },
                { 0.0012196049, 0.0029022565, 0.063824265, 3.4000452e-05, 7.2562722e-05, 0.00084795348, 0.00059727542, 0.0015007428, 0.044626982, 60 },
                { 0.0012045996, 0.0029024912, 0.064258455, 4.1202191e-05, 0.00011723375, 0.0017037206, 0.00061641693, 0.0017599082, 0.054736038, 75 } };

            mfh = 0;
            mfw = 0;

            // Seasonal term is 1 on day 28 and -1 about half a year later (south of the equator
            // half a year on); the amplitude columns are scaled by it and subtracted. Southern
            // latitudes take the rows of their absolute value.
            double season = Math.Cos((doy - 28 + (lat < 0 ? 365.25 / 2 : 0)) * 2 * Math.PI / 365.25);
            lat = Math.Abs(lat);
            double latDeg = lat * 180d / Math.PI;
            double sinE = Math.Sin(eleArc);
            double n, o, t, u, v, w;

            // Below 15 or above 75 degrees the nearest row is used as is, with no extrapolation.
            if (latDeg <= 15 || latDeg > 75)
            {
                int row = latDeg <= 15 ? 0 : 4;
                n = coef[row, 0] - coef[row, 3] * season;
                o = coef[row, 1] - coef[row, 4] * season;
                t = coef[row, 2] - coef[row, 5] * season;
                u = coef[row, 6];
                v = coef[row, 7];
                w = coef[row, 8];
            }
            else if (latDeg > 15 && latDeg <= 75)
            {
                // Picks the lower bracketing row, so row + 1 is at most 4 and stays inside the
                // table.
                int row = latDeg <= 30 ? 0 : latDeg <= 45 ? 1 : latDeg <= 60 ? 2 : 3;
                // Fraction of the way from this row's latitude to the next, using radians on both
                // sides; e.g. lat 37.5 degrees gives row 1 and ratio 0.5.
                double ratio = (lat - coef[row, 9] * Math.PI / 180) / ((coef[row + 1, 9] - coef[row, 9]) * Math.PI / 180);
                n = Interpolate(coef, row, 0, ratio) - Interpolate(coef, row, 3, ratio) * season;
                o = Interpolate(coef, row, 1, ratio) - Interpolate(coef, row, 4, ratio) * season;
                t = Interpolate(coef, row, 2, ratio) - Interpolate(coef, row, 5, ratio) * season;
                u = Interpolate(coef, row, 6, ratio);
                v = Interpolate(coef, row, 7, ratio);
                w = Interpolate(coef, row, 8, ratio);
            }
            else
            {
                return 1;
            }

            // hydrostatic part with height correction
            mfh = ContinuedFraction(n, o, t, sinE) + (1 / sinE - 1.0000251620178218 / (sinE + 2.516201782184119e-05)) * height / 1000;
            mfw = ContinuedFraction(u, v, w, sinE);
            return 1;
        }

        private static double Interpolate(double[,] coef, int row, int col, double ratio)
        {
            return coef[row, col] + (coef[row + 1, col] - coef[row, col]) * ratio;
        }

        private static double ContinuedFraction(double a, double b, double c, double sinE)
        {
            // Normalised so the factor is exactly 1 when sinE is 1.
            return (1 + a / (1 + b / (1 + c))) / (sinE + a / (sinE + b / (sinE + c)));
        }
    }
}
