/*
 * Holds one satellite record as public fields that callers fill and read directly, with no
 * constructor, checks or computation, so every field starts at its type's default until set.
 */
using System;

namespace BRANOVO
{
    public class GpsSat
    {
        /// <summary>
        /// TOC is the only DateTime field, while TOE and the other time-like values are plain
        /// doubles whose units depend on the code that fills them.
        /// </summary>
        public DateTime TOC;

        /// <summary>
        /// Prn is the only integer field, stored as a short.
        /// </summary>
        public short Prn;

        public double Clockd;

        public double Clockv;

        public double Clocka;

        public double IODE;

        public double Crs;

        public double deltan;

        public double M0;

        public double Cuc;

        public double E;

        public double Cus;

        public double sA;

        public double TOE;

        public double Cic;

        public double Omega;

        public double Cis;

        public double I0;

        public double Crc;

        public double W;

        public double Omegadot;

        public double Idot;

        public double L2;

        public double GpsWeek;

        public double L2P;

        public double SateN;

        public double SateHealth;

        public double TGD;

        public double IODC;

        public double Tom;
    }
}
