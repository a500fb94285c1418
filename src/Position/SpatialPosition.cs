using System;

namespace Position
{
    /// <summary>
    /// ECEF X/Y/Z in metres.
    /// </summary>
    public class SpatialPosition : ICloneable
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }

        public SpatialPosition()
        {
        }

        public SpatialPosition(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public SpatialPosition(SpatialPosition other) : this(other.x, other.y, other.z)
        {
        }

        public object Clone()
        {
            return new SpatialPosition(this);
        }

        public static double Distance(SpatialPosition a, SpatialPosition b)
        {
            return Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
        }

        /// <summary>
        /// Geodetic latitude, longitude (rad) and ellipsoidal height (m) on WGS84.
        /// </summary>
        public GeoPosition ToGeo()
        {
            double[,] blh = new double[3, 1];
            BRANOVO.General.GetBLH(new double[,] { { x }, { y }, { z } }, ref blh);
            return new GeoPosition { b = blh[0, 0], l = blh[1, 0], h = blh[2, 0] };
        }

        /// <summary>
        /// North, east and up (m) of this point seen from the station.
        /// </summary>
        public PlanePosition ConvertToZxdp(SpatialPosition station)
        {
            GeoPosition geo = station.ToGeo();
            Algorithm.Matrix neu = BRANOVO.General.XYZ2NEU(x - station.x, y - station.y, z - station.z,
                new double[,] { { geo.b }, { geo.l }, { geo.h } });
            return new PlanePosition { n = neu[0, 0], e = neu[1, 0], u = neu[2, 0] };
        }
    }

    /// <summary>
    /// Geodetic latitude b and longitude l (rad), ellipsoidal height h (m).
    /// </summary>
    public class GeoPosition
    {
        public double b, l, h;
    }

    /// <summary>
    /// Topocentric north, east and up (m).
    /// </summary>
    public class PlanePosition
    {
        public double n, e, u;
    }
}
