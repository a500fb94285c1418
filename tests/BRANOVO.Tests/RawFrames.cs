using System;
using System.Collections.Generic;
using System.IO;
using GPSData;

namespace BRANOVO.Tests
{
    /// <summary>
    /// Builds raw receiver files from known values, the way each format defines its frames.
    /// </summary>
    public static class RawFrames
    {
        /// <summary>
        /// Most significant bit first bit string.
        /// </summary>
        public class Bits
        {
            readonly List<bool> bits = new List<bool>();

            public Bits Add(long value, int n)
            {
                for (int i = n - 1; i >= 0; i--)
                {
                    bits.Add(((value >> i) & 1) == 1);
                }
                return this;
            }

            public byte[] ToBytes()
            {
                byte[] bytes = new byte[(bits.Count + 7) / 8];
                for (int i = 0; i < bits.Count; i++)
                {
                    if (bits[i])
                    {
                        bytes[i / 8] |= (byte)(0x80 >> (i % 8));
                    }
                }
                return bytes;
            }
        }

        public static uint Crc24Q(byte[] data, int length)
        {
            uint crc = 0;
            for (int i = 0; i < length; i++)
            {
                crc ^= (uint)data[i] << 16;
                for (int b = 0; b < 8; b++)
                {
                    crc <<= 1;
                    if ((crc & 0x1000000) != 0)
                    {
                        crc ^= 0x1864CFB;
                    }
                }
            }
            return crc & 0xFFFFFF;
        }

        /// <summary>
        /// RTCM 3 framing: 0xD3, 6 reserved bits, 10-bit length, payload, CRC-24Q.
        /// </summary>
        public static byte[] Rtcm3(byte[] payload)
        {
            byte[] frame = new byte[payload.Length + 6];
            frame[0] = 0xD3;
            frame[1] = (byte)(payload.Length >> 8);
            frame[2] = (byte)payload.Length;
            payload.CopyTo(frame, 3);
            uint crc = Crc24Q(frame, payload.Length + 3);
            frame[frame.Length - 3] = (byte)(crc >> 16);
            frame[frame.Length - 2] = (byte)(crc >> 8);
            frame[frame.Length - 1] = (byte)crc;
            return frame;
        }

        static long Scaled(double value, double scale)
        {
            return (long)Math.Round(value / scale);
        }

        /// <summary>
        /// Taidou message 3001: one epoch of GPS and BeiDou (PRN + 160) band-1 code, phase,
        /// Doppler and C/N0.
        /// </summary>
        public static byte[] Taidou3001(EpochObserv epoch)
        {
            Bits bits = new Bits().Add(3001, 12).Add(0, 12).Add(epoch.EpochTime.Week - 1024, 10).Add((long)Math.Round(epoch.EpochTime.Second * 1000), 30).Add(0, 9);
            List<(int, GpsObsev, double)> sats = new List<(int, GpsObsev, double)>();
            for (int j = 0; j < epoch.Gps.obsnum; j++)
            {
                sats.Add((epoch.Gps.GpsObsevN[j].Prn, epoch.Gps.GpsObsevN[j], 0.19029367279836487));
            }
            for (int j = 0; j < epoch.Cmp.obsnum; j++)
            {
                sats.Add((epoch.Cmp.CmpObsevN[j].Prn + 160, epoch.Cmp.CmpObsevN[j], 0.19203948631027648));
            }
            foreach ((int prn, GpsObsev o, double lambda) in sats)
            {
                long amb = (long)Math.Floor(o.C1 / 299792.458);
                long mod = Scaled(o.C1 - amb * 299792.458, 0.02);
                double code = mod * 0.02 + amb * 299792.458;
                bits.Add(prn, 8).Add(0, 1).Add(mod, 24).Add(Scaled(o.L1 * lambda - code, 0.0005), 28).Add(amb, 8)
                    .Add((long)Math.Round(o.S1 * 4), 8).Add(Scaled(o.D1, 0.0001), 38).Add(0, 7);
            }
            return Rtcm3(bits.ToBytes());
        }

        /// <summary>
        /// Taidou message 3003: broadcast ephemerides (GPS PRN, BeiDou PRN + 160), 474 bits each.
        /// </summary>
        public static byte[] Taidou3003(IEnumerable<(int prn, int week, NavData nav)> records)
        {
            Bits bits = new Bits().Add(3003, 12);
            int n = 0;
            foreach ((int prn, int week, NavData e) in records)
            {
                const double sc = Math.PI;
                bits.Add(prn, 8).Add(week, 10).Add(0, 4).Add(Scaled(e.dIdot / sc, Math.Pow(2, -43)), 14).Add(e.iIODE, 8)
                    .Add(Scaled(e.lToc, 16), 16).Add(Scaled(e.dAf2, Math.Pow(2, -55)), 8).Add(Scaled(e.dAf1, Math.Pow(2, -43)), 16)
                    .Add(Scaled(e.dAf0, Math.Pow(2, -31)), 22).Add((long)e.dIODC, 10).Add(Scaled(e.dCrs, Math.Pow(2, -5)), 16)
                    .Add(Scaled(e.dDlta_N / sc, Math.Pow(2, -43)), 16).Add(Scaled(e.dM0 / sc, Math.Pow(2, -31)), 32)
                    .Add(Scaled(e.dCuc, Math.Pow(2, -29)), 16).Add(Scaled(e.dE, Math.Pow(2, -33)), 32).Add(Scaled(e.dCus, Math.Pow(2, -29)), 16)
                    .Add(Scaled(e.dSqr_A, Math.Pow(2, -19)), 32).Add(Scaled(e.lToe, 16), 16).Add(Scaled(e.dCic, Math.Pow(2, -29)), 16)
                    .Add(Scaled(e.dOmega / sc, Math.Pow(2, -31)), 32).Add(Scaled(e.dCis, Math.Pow(2, -29)), 16)
                    .Add(Scaled(e.dI / sc, Math.Pow(2, -31)), 32).Add(Scaled(e.dCrc, Math.Pow(2, -5)), 16)
                    .Add(Scaled(e.dW / sc, Math.Pow(2, -31)), 32).Add(Scaled(e.dOmegaDot / sc, Math.Pow(2, -43)), 24)
                    .Add(Scaled(e.dTGD, Math.Pow(2, -31)), 8).Add(e.iSatHealth, 6);
                n++;
            }
            return Rtcm3(bits.ToBytes());
        }

        public static List<NavData> ReadNav(string path)
        {
            List<NavData> nav = new List<NavData>();
            NFileHeader header = new NFileHeader();
            FileOperation.Load_NFile(path, ref nav, ref header);
            return nav;
        }

        /// <summary>
        /// The sample's GPS and BeiDou observations and ephemerides as a Taidou STK_00.dat file.
        /// </summary>
        public static string TaidouFile(string dir)
        {
            List<byte> file = new List<byte>();
            List<(int, int, NavData)> eph = new List<(int, int, NavData)>();
            ReadNav("data/SITE1310.16N").ForEach(n => eph.Add(((int)n.ulPRN, 1896 - 1024, n)));
            // The .16C file has the .16N layout, with BDS weeks.
            ReadNav("data/SITE1310.16C").ForEach(n => eph.Add(((int)n.ulPRN + 160, (int)n.ulRefWeek, n)));
            file.AddRange(Taidou3003(eph));
            foreach (EpochObserv epoch in RinexTests.Read(RinexTests.Obs, out _))
            {
                file.AddRange(Taidou3001(epoch));
            }
            string path = Path.Combine(dir, "STK_00.dat");
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }
    }
}
