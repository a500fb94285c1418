using System;

namespace Position
{
    /// <summary>
    /// Troposphere and ionosphere delays (m) along a line of sight.
    /// </summary>
    public class TropAndIon
    {
        public enum TropType
        {
            Hopfield
        }

        public static class TropDelay
        {
            /// <summary>
            /// Hopfield model with a standard atmosphere (1013.25 hPa, 15 C, 50 % humidity at sea
            /// level) reduced to the receiver's height.
            /// </summary>
            public static double GetTropDelay(TropType model, SpatialPosition receiver, double elevation)
            {
                double h = receiver.ToGeo().h;
                if (h < -1000 || h > 20000)
                {
                    return 0;
                }
                double p = 1013.25 * Math.Pow(1 - 2.2557e-5 * h, 5.2568);
                double t = 288.15 - 6.5e-3 * h;
                double e = 0.5 * 6.108 * Math.Exp((17.15 * t - 4684.0) / (t - 38.45));
                double hd = 40136 + 148.72 * (t - 273.16);
                double hw = 11000;
                double eleDeg = elevation * 180 / Math.PI;
                double kd = 155.2e-7 * p / t * hd;
                double kw = 155.2e-7 * 4810 * e / (t * t) * hw;
                return kd / Math.Sin(Math.Sqrt(eleDeg * eleDeg + 6.25) * Math.PI / 180)
                    + kw / Math.Sin(Math.Sqrt(eleDeg * eleDeg + 2.25) * Math.PI / 180);
            }
        }

        public static class IonDelay
        {
            /// <summary>
            /// Klobuchar coefficients. The navigation readers do not hand theirs on, so these
            /// stay zero unless a caller sets them.
            /// </summary>
            public static double[] Alpha = new double[4];
            public static double[] Beta = new double[4];

            /// <summary>
            /// Klobuchar delay on L1 (m) at GPS seconds of week sow.
            /// </summary>
            public static double GetIon(SpatialPosition receiver, double sow, double elevation, double azimuth)
            {
                GeoPosition geo = receiver.ToGeo();
                double el = elevation / Math.PI, phiU = geo.b / Math.PI, lamU = geo.l / Math.PI;
                double psi = 0.0137 / (el + 0.11) - 0.022;
                double phiI = Math.Max(-0.416, Math.Min(0.416, phiU + psi * Math.Cos(azimuth)));
                double lamI = lamU + psi * Math.Sin(azimuth) / Math.Cos(phiI * Math.PI);
                double phiM = phiI + 0.064 * Math.Cos((lamI - 1.617) * Math.PI);
                double t = 43200 * lamI + sow;
                t -= Math.Floor(t / 86400) * 86400;
                double f = 1 + 16 * Math.Pow(0.53 - el, 3);
                double amp = Alpha[0] + phiM * (Alpha[1] + phiM * (Alpha[2] + phiM * Alpha[3]));
                double per = Beta[0] + phiM * (Beta[1] + phiM * (Beta[2] + phiM * Beta[3]));
                amp = Math.Max(amp, 0);
                per = Math.Max(per, 72000);
                double x = 2 * Math.PI * (t - 50400) / per;
                double delay = Math.Abs(x) < 1.57 ? 5e-9 + amp * (1 - x * x / 2 + x * x * x * x / 24) : 5e-9;
                return BRANOVO.Constant.C * f * delay;
            }
        }
    }
}
