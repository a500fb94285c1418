/*
 * Estimates a single-frequency ionospheric delay for a station–satellite path. It maps the
 * elevation to a shell 37500 above Constant.a, derives a local hour near the crossing point, and
 * applies a day/night content model scaled by 40.28/(f1²·I).
 */
using System;
using Position;

namespace BRANOVO
{
    public class IonCorrection
    {
       public static int GetIonCorrBySingleMode(int hour, SpatialPosition staXYZ,GeoPosition staBLH,double eleArc,SpatialPosition satelliteXYZ,double f1,out double ion)
        {
            double t, I, m, r, n, _a, _b;
            double a = 1e+17;
            double b = 3e+17;
             _a = 37500;

            r = Math.Sqrt((satelliteXYZ.x - staXYZ.x) * (satelliteXYZ.x - staXYZ.x) +
              (satelliteXYZ.y - staXYZ.y) * (satelliteXYZ.y - staXYZ.y)
            + (satelliteXYZ.z - staXYZ.z) * (satelliteXYZ.z - staXYZ.z));
            // Sine rule: m is the sine of the path's zenith angle at the shell.
            m = Constant.a * Math.Sin(Math.PI / 2 - eleArc) / (Constant.a + _a);
            n = Math.Asin(m);
            I = Math.Cos(n);
            if (I == 0)
            {
                I = 1;
            }
            _b = Constant.a * Math.Sin(Math.PI - (Math.PI / 2 - eleArc)) / (Constant.a + _a) * r;

            var _x = staXYZ.x + Constant.a * Math.Sin(Math.PI / 2 - eleArc - n) * (satelliteXYZ.x - staXYZ.x) / _b;
            var _y = staXYZ.y + Constant.a * Math.Sin(Math.PI / 2 - eleArc - n) * (satelliteXYZ.y - staXYZ.y) / _b;

            t = Math.Atan2(_y, _x);
            t = t * 180 / Math.PI - staBLH.l * 180 / Math.PI;
            // The longitude difference becomes whole hours, e.g. 30° gives 2.
            t = Math.Round(t / 15);
            t += hour;

            // Wraps once past midnight, e.g. 26 becomes 2.
            if (t>24)
            {
               t=t-24;
            }
            // From 8 to 20 a cosine term peaking at 14 is added, so t=14 uses a+b.
            if (t>=8&&t<=20)
            {
                ion = 40.28*(a+b*Math.Cos((t - 14) * Math.PI / 12))/(f1*f1*I);
            }
            else
            {
                ion = 40.28*a/(f1*f1*I);
            }
            // Always returns 1; the delay is passed back through ion.
            return 1;
        }
    }
}
