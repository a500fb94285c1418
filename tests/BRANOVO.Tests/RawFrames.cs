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

            /// <summary>
            /// Appends the low n bits of value, most significant first; a negative long gives its
            /// two's complement, so Add(-1, 4) appends 1111.
            /// </summary>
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
                // The last byte is padded with zero bits on the right, so 12 bits become 2 bytes.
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
                // MSB-first CRC-24Q with initial value 0: each byte enters at bit 16 and bit 24 is
                // cleared with the polynomial after every shift.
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
            // The length must stay under 1024; only then do the 6 reserved bits stay zero.
            frame[1] = (byte)(payload.Length >> 8);
            frame[2] = (byte)payload.Length;
            payload.CopyTo(frame, 3);
            // The CRC covers the 3 header bytes and the payload, so the frame is 3 + payload + 3
            // bytes.
            uint crc = Crc24Q(frame, payload.Length + 3);
            frame[frame.Length - 3] = (byte)(crc >> 16);
            frame[frame.Length - 2] = (byte)(crc >> 8);
            frame[frame.Length - 1] = (byte)crc;
            return frame;
        }

        static long Scaled(double value, double scale)
        {
            // Math.Round rounds halves to even, and a negative result is later stored as two's
            // complement by the bit writers; for example, Scaled(1.0, 0.02) is 50.
            return (long)Math.Round(value / scale);
        }

        /// <summary>
        /// Taidou message 3001: one epoch of GPS and BeiDou (PRN + 160) band-1 code, phase,
        /// Doppler and C/N0.
        /// </summary>
        public static byte[] Taidou3001(EpochObserv epoch)
        {
            // The week is sent as GPS week − 1024 in 10 bits (1896 gives 872), and the time of
            // week in ms in 30 bits (173700 s gives 173,700,000).
            Bits bits = new Bits().Add(3001, 12).Add(0, 12).Add(epoch.EpochTime.Week - 1024, 10).Add((long)Math.Round(epoch.EpochTime.Second * 1000), 30).Add(0, 9);
            List<(int, GpsObsev, double)> sats = new List<(int, GpsObsev, double)>();
            for (int j = 0; j < epoch.Gps.obsnum; j++)
            {
                sats.Add((epoch.Gps.GpsObsevN[j].Prn, epoch.Gps.GpsObsevN[j], 0.19029367279836487));
            }
            for (int j = 0; j < epoch.Cmp.obsnum; j++)
            {
                // BeiDou numbers are moved up by 160 so they share the 8-bit PRN field with GPS
                // without overlapping.
                sats.Add((epoch.Cmp.CmpObsevN[j].Prn + 160, epoch.Cmp.CmpObsevN[j], 0.19203948631027648));
            }
            foreach ((int prn, GpsObsev o, double lambda) in sats)
            {
                // The code is split into whole multiples of 299792.458 m and a remainder in 0.02 m
                // steps; 21,000,000 m gives amb 70 and mod 726,397.
                long amb = (long)Math.Floor(o.C1 / 299792.458);
                long mod = Scaled(o.C1 - amb * 299792.458, 0.02);
                double code = mod * 0.02 + amb * 299792.458;
                // The phase is sent in metres relative to the rebuilt code rather than C1, so a
                // decoder adding the same code gets back L1 × lambda to 0.5 mm; C/N0 is in 0.25
                // units.
                bits.Add(prn, 8).Add(0, 1).Add(mod, 24).Add(Scaled(o.L1 * lambda - code, 0.0005), 28).Add(amb, 8)
                    .Add((long)Math.Round(o.S1 * 4), 8).Add(Scaled(o.D1, 0.0001), 38).Add(127, 7);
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
                // Angle terms are divided by π before scaling, since the message carries
                // semicircles; toc and toe are in 16 s units.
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
            // Every GPS record is given week 1896 − 1024 whatever its own week, while BeiDou keeps
            // the week stored in its record.
            ReadNav("data/SITE1310.16N").ForEach(n => eph.Add(((int)n.ulPRN, 1896 - 1024, n)));
            // The .16C file has the .16N layout, with BDS weeks.
            ReadNav("data/SITE1310.16C").ForEach(n => eph.Add(((int)n.ulPRN + 160, (int)n.ulRefWeek, n)));
            // The ephemeris message is written before any epoch, so every observation in the file
            // follows its orbits.
            file.AddRange(Taidou3003(eph));
            foreach (EpochObserv epoch in RinexTests.Read(RinexTests.Obs, out _))
            {
                file.AddRange(Taidou3001(epoch));
            }
            string path = Path.Combine(dir, "STK_00.dat");
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        /// <summary>
        /// u-blox frame: 0xB5 0x62, class, id, little-endian length, payload, Fletcher checksum.
        /// </summary>
        public static byte[] Ubx(int cls, int id, byte[] payload)
        {
            byte[] frame = new byte[payload.Length + 8];
            frame[0] = 0xB5;
            frame[1] = 0x62;
            frame[2] = (byte)cls;
            frame[3] = (byte)id;
            BitConverter.GetBytes((ushort)payload.Length).CopyTo(frame, 4);
            payload.CopyTo(frame, 6);
            byte a = 0, b = 0;
            // The Fletcher sums run over class, id, length and payload, excluding the sync bytes,
            // and wrap modulo 256 in byte arithmetic.
            for (int i = 2; i < frame.Length - 2; i++)
            {
                a += frame[i];
                b += a;
            }
            frame[frame.Length - 2] = a;
            frame[frame.Length - 1] = b;
            return frame;
        }

        /// <summary>
        /// UBX-RXM-RAWX: one epoch of band-1 measurements (gnssId 0 GPS, 3 BeiDou, 6 GLONASS).
        /// </summary>
        public static byte[] UbxRawx(EpochObserv epoch, Func<int, int> gloChannel)
        {
            List<(int, GpsObsev, int)> sats = new List<(int, GpsObsev, int)>();
            Array.ForEach(epoch.Gps.GpsObsevN, o => sats.Add((0, o, 0)));
            Array.ForEach(epoch.Cmp.CmpObsevN, o => sats.Add((3, o, 0)));
            // The GLONASS channel is stored plus 7 so negative channels fit the unsigned byte;
            // channel −7 becomes 0.
            Array.ForEach(epoch.Glo.GlonassObsevN, o => sats.Add((6, o, gloChannel(o.Prn) + 7)));
            // This is a 16-byte header and 32 bytes per measurement; the offsets below are
            // relative to each record start, 16 + 32 × j.
            byte[] p = new byte[16 + 32 * sats.Count];
            BitConverter.GetBytes(epoch.EpochTime.Second).CopyTo(p, 0);
            BitConverter.GetBytes((ushort)epoch.EpochTime.Week).CopyTo(p, 8);
            p[10] = 17;
            p[11] = (byte)sats.Count;
            for (int j = 0; j < sats.Count; j++)
            {
                (int gnss, GpsObsev o, int freq) = sats[j];
                BitConverter.GetBytes(o.C1).CopyTo(p, 16 + 32 * j);
                BitConverter.GetBytes(o.L1).CopyTo(p, 24 + 32 * j);
                BitConverter.GetBytes((float)o.D1).CopyTo(p, 32 + 32 * j);
                p[36 + 32 * j] = (byte)gnss;
                p[37 + 32 * j] = (byte)o.Prn;
                p[39 + 32 * j] = (byte)freq;
                p[40 + 32 * j] = 100;
                p[42 + 32 * j] = (byte)o.S1;
            }
            return Ubx(2, 0x15, p);
        }

        /// <summary>
        /// Sets len bits of a 30-bit navigation word, its least significant bit at lsb.
        /// </summary>
        public static void Put(uint[] words, int word, int lsb, int len, long value)
        {
            // len may be up to 31; bits outside the field are kept, and value is cut to len bits.
            // For example, Put(w, 0, 12, 3, 5) writes 101 into bits 12 to 14 of word 0.
            uint mask = (uint)((1L << len) - 1);
            words[word] = (words[word] & ~(mask << lsb)) | (((uint)value & mask) << lsb);
        }

        /// <summary>
        /// Sets a field of a GPS LNAV subframe by its ICD bit number (1 to 300, parity bits
        /// counted); fields may cross words.
        /// </summary>
        public static void PutLnav(uint[] words, int bit, int len, long value)
        {
            for (int i = 0; i < len; i++)
            {
                // ICD bit 1 is the top bit of word 0's 30 bits; bit 61 gives n = 60, word 2,
                // position 29, the first bit of the third word.
                int n = bit + i - 1;
                Put(words, n / 30, 29 - n % 30, 1, (value >> (len - 1 - i)) & 1);
            }
        }

        /// <summary>
        /// UBX-RXM-SFRBX: the ten words of one subframe.
        /// </summary>
        public static byte[] UbxSfrbx(int gnss, int sv, uint[] words)
        {
            byte[] p = new byte[8 + 4 * words.Length];
            p[0] = (byte)gnss;
            p[1] = (byte)sv;
            p[4] = (byte)words.Length;
            for (int i = 0; i < words.Length; i++)
            {
                BitConverter.GetBytes(words[i]).CopyTo(p, 8 + 4 * i);
            }
            return Ubx(2, 0x13, p);
        }

        /// <summary>
        /// GPS LNAV subframes 1 to 5 of one record, fields at their ICD bit numbers.
        /// </summary>
        public static List<uint[]> Lnav(NavData e)
        {
            List<uint[]> frames = new List<uint[]>();
            for (int id = 1; id <= 5; id++)
            {
                uint[] w = new uint[10];
                // The subframe ID goes in HOW bits 50 to 52; subframes 4 and 5 carry nothing else.
                PutLnav(w, 50, 3, id);
                frames.Add(w);
            }
            const double sc = Math.PI;
            uint[] f1 = frames[0], f2 = frames[1], f3 = frames[2];
            PutLnav(f1, 61, 10, (long)e.ulRefWeek % 1024);
            PutLnav(f1, 77, 6, e.iSatHealth);
            // IODC is split between its 2 high bits at 83 and its 8 low bits at 211.
            PutLnav(f1, 83, 2, (long)e.dIODC >> 8);
            PutLnav(f1, 197, 8, Scaled(e.dTGD, Math.Pow(2, -31)));
            PutLnav(f1, 211, 8, (long)e.dIODC & 0xFF);
            PutLnav(f1, 219, 16, Scaled(e.lToc, 16));
            PutLnav(f1, 241, 8, Scaled(e.dAf2, Math.Pow(2, -55)));
            PutLnav(f1, 249, 16, Scaled(e.dAf1, Math.Pow(2, -43)));
            PutLnav(f1, 271, 22, Scaled(e.dAf0, Math.Pow(2, -31)));
            PutLnav(f2, 61, 8, e.iIODE);
            PutLnav(f2, 69, 16, Scaled(e.dCrs, Math.Pow(2, -5)));
            PutLnav(f2, 91, 16, Scaled(e.dDlta_N / sc, Math.Pow(2, -43)));
            // 32-bit fields are split into their top 8 bits and a 24-bit remainder at a second
            // location; Put masks the remainder to 24 bits.
            PutLnav(f2, 107, 8, Scaled(e.dM0 / sc, Math.Pow(2, -31)) >> 24);
            PutLnav(f2, 121, 24, Scaled(e.dM0 / sc, Math.Pow(2, -31)));
            PutLnav(f2, 151, 16, Scaled(e.dCuc, Math.Pow(2, -29)));
            PutLnav(f2, 167, 8, Scaled(e.dE, Math.Pow(2, -33)) >> 24);
            PutLnav(f2, 181, 24, Scaled(e.dE, Math.Pow(2, -33)));
            PutLnav(f2, 211, 16, Scaled(e.dCus, Math.Pow(2, -29)));
            PutLnav(f2, 227, 8, Scaled(e.dSqr_A, Math.Pow(2, -19)) >> 24);
            PutLnav(f2, 241, 24, Scaled(e.dSqr_A, Math.Pow(2, -19)));
            PutLnav(f2, 271, 16, Scaled(e.lToe, 16));
            PutLnav(f3, 61, 16, Scaled(e.dCic, Math.Pow(2, -29)));
            PutLnav(f3, 77, 8, Scaled(e.dOmega / sc, Math.Pow(2, -31)) >> 24);
            PutLnav(f3, 91, 24, Scaled(e.dOmega / sc, Math.Pow(2, -31)));
            PutLnav(f3, 121, 16, Scaled(e.dCis, Math.Pow(2, -29)));
            PutLnav(f3, 137, 8, Scaled(e.dI / sc, Math.Pow(2, -31)) >> 24);
            PutLnav(f3, 151, 24, Scaled(e.dI / sc, Math.Pow(2, -31)));
            PutLnav(f3, 181, 16, Scaled(e.dCrc, Math.Pow(2, -5)));
            PutLnav(f3, 197, 8, Scaled(e.dW / sc, Math.Pow(2, -31)) >> 24);
            PutLnav(f3, 211, 24, Scaled(e.dW / sc, Math.Pow(2, -31)));
            PutLnav(f3, 241, 24, Scaled(e.dOmegaDot / sc, Math.Pow(2, -43)));
            PutLnav(f3, 271, 8, e.iIODE);
            PutLnav(f3, 279, 14, Scaled(e.dIdot / sc, Math.Pow(2, -43)));
            return frames;
        }

        /// <summary>
        /// BeiDou D1 subframes 1 to 5 (FraID in word 1) with week, toc, TGD2 and toe set.
        /// </summary>
        public static List<uint[]> BdsD1(int week, double toc, double tgd2, double toe)
        {
            List<uint[]> frames = new List<uint[]>();
            for (int id = 1; id <= 5; id++)
            {
                uint[] w = new uint[10];
                Put(w, 0, 12, 3, id);
                frames.Add(w);
            }
            // toc and toe are in 8 s units and TGD2 in 0.1 ns; 12.3e-9 s gives 123, and 561600 s
            // gives 70200.
            long toc8 = (long)(toc / 8), toe8 = (long)(toe / 8), tgd = (long)Math.Round(tgd2 * 1e10);
            Put(frames[0], 2, 17, 13, week);
            // toc8 is 17 bits: the high 9 (70200 >> 8 = 274) end word 2, and the low 8 start word
            // 3.
            Put(frames[0], 2, 8, 9, toc8 >> 8);
            Put(frames[0], 3, 22, 8, toc8);
            // The 10-bit TGD2 is split into 4 high bits (123 >> 6 = 1) and 6 low bits (59).
            Put(frames[0], 3, 8, 4, tgd >> 6);
            Put(frames[0], 4, 24, 6, tgd);
            // toe8 is split 2/10/5 across three words: for 70200 these are 2, 145 and 24.
            Put(frames[1], 9, 8, 2, toe8 >> 15);
            Put(frames[2], 1, 8, 10, toe8 >> 5);
            Put(frames[2], 2, 25, 5, toe8);
            return frames;
        }

        public static string UbxFile(string dir)
        {
            List<byte> file = new List<byte>();
            foreach (NavData nav in ReadNav("data/SITE1310.16N"))
            {
                Lnav(nav).ForEach(f => file.AddRange(UbxSfrbx(0, (int)nav.ulPRN, f)));
            }
            BdsD1(540, 561600, 12.3e-9, 561600).ForEach(f => file.AddRange(UbxSfrbx(3, 6, f)));
            List<GLONav> glo = new List<GLONav>();
            double leap = 0;
            FileOperation.Load_GFile("data/SITE1310.16G", ref glo, ref leap);
            foreach (EpochObserv epoch in RinexTests.Read(RinexTests.Obs, out _))
            {
                file.AddRange(UbxRawx(epoch, prn => glo.Find(g => g.prn == prn).channel));
            }
            string path = Path.Combine(dir, "raw.ubx");
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        /// <summary>
        /// u-blox 6 file: UBX-RXM-EPH (words 3 to 10 of subframes 1 to 3, parity removed) for each
        /// GPS record, then UBX-RXM-RAW for each epoch (phase, range, Doppler, sv).
        /// </summary>
        public static string Ubx6File(string dir)
        {
            List<byte> file = new List<byte>();
            foreach (NavData nav in ReadNav("data/SITE1310.16N"))
            {
                List<uint[]> frames = Lnav(nav);
                // The payload is 104 bytes: svid at 0, an untouched word at 4, then 3 subframes ×
                // 8 words × 4 bytes from offset 8.
                byte[] p = new byte[104];
                BitConverter.GetBytes((uint)nav.ulPRN).CopyTo(p, 0);
                for (int f = 0; f < 3; f++)
                {
                    for (int w = 2; w < 10; w++)
                    {
                        // Words 3 to 10 only, with the 6 parity bits shifted off, leaving 24 data
                        // bits.
                        BitConverter.GetBytes(frames[f][w] >> 6).CopyTo(p, 8 + 32 * f + 4 * (w - 2));
                    }
                }
                file.AddRange(Ubx(2, 0x31, p));
            }
            foreach (EpochObserv epoch in RinexTests.Read(RinexTests.Obs, out _))
            {
                // This is an 8-byte header and 24 bytes per GPS satellite; byte 32 exists only
                // when an epoch has two or more GPS satellites.
                byte[] p = new byte[8 + 24 * epoch.Gps.obsnum];
                BitConverter.GetBytes((int)Math.Round(epoch.EpochTime.Second * 1000)).CopyTo(p, 0);
                BitConverter.GetBytes((short)epoch.EpochTime.Week).CopyTo(p, 4);
                p[6] = (byte)epoch.Gps.obsnum;
                for (int j = 0; j < epoch.Gps.obsnum; j++)
                {
                    GpsObsev o = epoch.Gps.GpsObsevN[j];
                    BitConverter.GetBytes(o.L1).CopyTo(p, 8 + 24 * j);
                    BitConverter.GetBytes(o.C1).CopyTo(p, 16 + 24 * j);
                    BitConverter.GetBytes((float)o.D1).CopyTo(p, 24 + 24 * j);
                    p[28 + 24 * j] = (byte)o.Prn;
                    p[30 + 24 * j] = (byte)o.S1;
                }
                // The first satellite's loss-of-lock byte and the low byte of the next phase read
                // B5 62 inside the payload, like the start of another frame.
                p[31] = 0xB5;
                p[32] = 0x62;
                file.AddRange(Ubx(2, 0x10, p));
            }
            string path = Path.Combine(dir, "raw6.ubx");
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        /// <summary>
        /// SkyTraq binary frame: 0xA0 0xA1, big-endian length, message id and body, XOR
        /// checksum, 0x0D 0x0A.
        /// </summary>
        public static byte[] SkyTraq(byte id, byte[] body)
        {
            // The length counts the id byte plus the body, and the checksum XORs the same bytes.
            List<byte> frame = new List<byte> { 0xA0, 0xA1, (byte)((body.Length + 1) >> 8), (byte)(body.Length + 1), id };
            frame.AddRange(body);
            byte cs = id;
            Array.ForEach(body, b => cs ^= b);
            frame.AddRange(new byte[] { cs, 0x0D, 0x0A });
            return frame.ToArray();
        }

        static byte[] BigEndian(byte[] bytes)
        {
            // Reverses in place; this gives big-endian only where BitConverter is little-endian.
            Array.Reverse(bytes);
            return bytes;
        }

        /// <summary>
        /// Subframes as SkyTraq sends them: 24 data bits a word, parity removed, 30 bytes.
        /// </summary>
        public static byte[] Compact(uint[] words30)
        {
            byte[] bytes = new byte[30];
            for (int w = 0; w < 10; w++)
            {
                // Each 30-bit word gives its 24 data bits as three big-endian bytes.
                uint d = words30[w] >> 6;
                bytes[3 * w] = (byte)(d >> 16);
                bytes[3 * w + 1] = (byte)(d >> 8);
                bytes[3 * w + 2] = (byte)d;
            }
            return bytes;
        }

        public static string SkyTraqFile(string dir)
        {
            List<byte> file = new List<byte>();
            foreach (NavData nav in ReadNav("data/SITE1310.16N"))
            {
                List<uint[]> frames = Lnav(nav);
                for (int f = 0; f < 5; f++)
                {
                    List<byte> body = new List<byte> { (byte)nav.ulPRN, (byte)(f + 1) };
                    body.AddRange(Compact(frames[f]));
                    file.AddRange(SkyTraq(0xE0, body.ToArray()));
                }
            }
            // BeiDou D1 C06: subframe 1 with SatH1 = 1, week 540 and toc 172800 s; FraID in each.
            for (int f = 1; f <= 5; f++)
            {
                Bits bits = new Bits().Add(0x712, 11).Add(0, 4).Add(f, 3).Add(0, 20);
                if (f == 1)
                {
                    // The toc is 172800 / 8 = 21600 in 17 bits.
                    bits.Add(1, 1).Add(0, 9).Add(540, 13).Add(172800 / 8, 17);
                }
                byte[] sub = new byte[30];
                bits.ToBytes().CopyTo(sub, 0);
                // 206 is C06 under the same +200 BeiDou numbering used for the observations below.
                List<byte> body = new List<byte> { 206, (byte)f };
                body.AddRange(sub);
                file.AddRange(SkyTraq(0xE2, body.ToArray()));
            }
            int iod = 0;
            foreach (EpochObserv epoch in RinexTests.Read(RinexTests.Obs, out _))
            {
                // The IOD runs from 1 and wraps to 0 after 255; the observation message repeats it
                // to tie it to the time message just before.
                iod = (iod + 1) % 256;
                List<byte> time = new List<byte> { (byte)iod, (byte)(epoch.EpochTime.Week >> 8), (byte)epoch.EpochTime.Week };
                time.AddRange(BigEndian(BitConverter.GetBytes((uint)Math.Round(epoch.EpochTime.Second * 1000))));
                file.AddRange(SkyTraq(0xDC, time.ToArray()));
                List<(int, GpsObsev)> sats = new List<(int, GpsObsev)>();
                Array.ForEach(epoch.Gps.GpsObsevN, o => sats.Add((o.Prn, o)));
                Array.ForEach(epoch.Cmp.CmpObsevN, o => sats.Add((o.Prn + 200, o)));
                List<byte> obs = new List<byte> { (byte)iod, (byte)sats.Count };
                foreach ((int prn, GpsObsev o) in sats)
                {
                    obs.Add((byte)prn);
                    // C/N0 is halved and offset by 32, so S1 = 44 gives 54.
                    obs.Add((byte)Math.Round(o.S1 / 2 + 32));
                    obs.AddRange(BigEndian(BitConverter.GetBytes(o.C1)));
                    obs.AddRange(BigEndian(BitConverter.GetBytes(o.L1)));
                    obs.AddRange(BigEndian(BitConverter.GetBytes((float)o.D1)));
                    obs.Add(7);
                }
                file.AddRange(SkyTraq(0xDD, obs.ToArray()));
            }
            string path = Path.Combine(dir, "raw.stq");
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        /// <summary>
        /// Hemisphere frame: "$BIN", message id, payload length, payload, 16-bit byte sum, CR LF.
        /// </summary>
        public static byte[] Bin(int id, byte[] payload)
        {
            List<byte> frame = new List<byte>(System.Text.Encoding.ASCII.GetBytes("$BIN"));
            frame.AddRange(BitConverter.GetBytes((ushort)id));
            frame.AddRange(BitConverter.GetBytes((ushort)payload.Length));
            frame.AddRange(payload);
            int sum = 0;
            // The sum covers only the payload and is cut to 16 bits; header fields are
            // little-endian.
            Array.ForEach(payload, b => sum += b);
            frame.AddRange(BitConverter.GetBytes((ushort)sum));
            frame.AddRange(new byte[] { 13, 10 });
            return frame.ToArray();
        }

        /// <summary>
        /// $BIN95 ephemerides (subframes 1 to 3 as 30-bit words) and $BIN96 epochs of 12
        /// channels (PRN, C/N0, range in m, phase in m).
        /// </summary>
        public static string HemisphereFile(string dir)
        {
            List<byte> file = new List<byte>();
            foreach (NavData nav in ReadNav("data/SITE1310.16N"))
            {
                List<uint[]> frames = Lnav(nav);
                // This is a 2-byte PRN, then 3 subframes × 10 full 30-bit words of 4 bytes from
                // offset 8, 128 bytes in all.
                byte[] p = new byte[128];
                BitConverter.GetBytes((ushort)nav.ulPRN).CopyTo(p, 0);
                for (int f = 0; f < 3; f++)
                {
                    for (int w = 0; w < 10; w++)
                    {
                        BitConverter.GetBytes(frames[f][w]).CopyTo(p, 8 + 40 * f + 4 * w);
                    }
                }
                file.AddRange(Bin(95, p));
            }
            foreach (EpochObserv epoch in RinexTests.Read(RinexTests.Obs, out _))
            {
                // The size is fixed at 12 channels of 24 bytes whatever the satellite count;
                // unused channels stay zero, and an epoch may hold at most 12 GPS satellites.
                byte[] p = new byte[12 + 12 * 24];
                BitConverter.GetBytes((ushort)epoch.EpochTime.Week).CopyTo(p, 2);
                BitConverter.GetBytes(epoch.EpochTime.Second).CopyTo(p, 4);
                for (int j = 0; j < epoch.Gps.obsnum; j++)
                {
                    GpsObsev o = epoch.Gps.GpsObsevN[j];
                    p[12 + 24 * j] = (byte)o.Prn;
                    p[13 + 24 * j] = 200;
                    BitConverter.GetBytes(o.C1).CopyTo(p, 20 + 24 * j);
                    BitConverter.GetBytes(o.L1 * 0.190293672798365).CopyTo(p, 28 + 24 * j);
                }
                file.AddRange(Bin(96, p));
            }
            string path = Path.Combine(dir, "raw.bin");
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        /// <summary>
        /// BINEX big-endian record: 0xE2, record id, length (1 or 2 bytes), message, then an XOR
        /// byte (up to 127 bytes) or a CRC-16 (0x1021) over record id, length and message.
        /// </summary>
        public static byte[] Binex(byte record, byte[] message)
        {
            List<byte> body = new List<byte> { record };
            if (message.Length < 128)
            {
                body.Add((byte)message.Length);
            }
            else
            {
                // Message lengths of 128 or more take two bytes of 7 bits each, with the high one
                // flagged; 300 gives 0x82 0x2C, and the limit is 16383.
                body.Add((byte)(0x80 | (message.Length >> 7)));
                body.Add((byte)(message.Length & 0x7F));
            }
            body.AddRange(message);
            List<byte> frame = new List<byte> { 0xE2 };
            frame.AddRange(body);
            // The checksum kind depends on body size, meaning record id, length and message: a
            // 126-byte message gets XOR, while 127 bytes need a CRC.
            if (body.Count <= 128)
            {
                byte x = 0;
                body.ForEach(b => x ^= b);
                frame.Add(x);
            }
            else
            {
                uint crc = 0;
                foreach (byte b in body)
                {
                    crc ^= (uint)b << 8;
                    for (int k = 0; k < 8; k++)
                    {
                        // CRC-16 with polynomial 0x1021, initial value 0, MSB first; the ushort
                        // cast keeps 16 bits.
                        crc = (crc & 0x8000) != 0 ? (ushort)(crc << 1) ^ 0x1021u : (ushort)(crc << 1);
                    }
                }
                frame.Add((byte)(crc >> 8));
                frame.Add((byte)crc);
            }
            return frame.ToArray();
        }

        static void Be(List<byte> m, long value, int n)
        {
            for (int i = n - 1; i >= 0; i--)
            {
                // Writes the low n bytes big-endian, so negative values come out in two's
                // complement.
                m.Add((byte)(value >> (8 * i)));
            }
        }

        static void BeReal(List<byte> m, double value, int n)
        {
            if (n == 8)
            {
                Be(m, BitConverter.DoubleToInt64Bits(value), 8);
            }
            else
            {
                m.AddRange(BigEndian(BitConverter.GetBytes((float)value)));
            }
        }

        /// <summary>
        /// BINEX 0x01-01 GPS ephemeris.
        /// </summary>
        public static byte[] BinexGpsEphemeris(NavData e)
        {
            // The PRN is sent as PRN − 1, so PRN 1 is 0.
            List<byte> m = new List<byte> { 0x01, (byte)(e.ulPRN - 1) };
            Be(m, (long)e.ulRefWeek, 2);
            Be(m, (long)e.lToc, 4);
            Be(m, (long)e.lToc, 4);
            BeReal(m, e.dTGD, 4);
            Be(m, (long)e.dIODC, 4);
            BeReal(m, e.dAf2, 4);
            BeReal(m, e.dAf1, 4);
            BeReal(m, e.dAf0, 4);
            Be(m, e.iIODE, 4);
            // Only Δn, Ω-dot and i-dot are converted to semicircles; M0, ω, Ω0 and i0 stay in
            // radians.
            BeReal(m, e.dDlta_N / Math.PI, 4);
            BeReal(m, e.dM0, 8);
            BeReal(m, e.dE, 8);
            BeReal(m, e.dSqr_A, 8);
            foreach (double v in new[] { e.dCic, e.dCrc, e.dCis, e.dCrs, e.dCuc, e.dCus })
            {
                BeReal(m, v, 4);
            }
            BeReal(m, e.dOmega, 8);
            BeReal(m, e.dW, 8);
            BeReal(m, e.dI, 8);
            BeReal(m, e.dOmegaDot / Math.PI, 4);
            BeReal(m, e.dIdot / Math.PI, 4);
            BeReal(m, 2.0, 4);
            Be(m, e.iSatHealth, 2);
            Be(m, 0, 2);
            // The message is 128 bytes, so it takes a two-byte length and, at 131 body bytes, a
            // CRC-16.
            return Binex(0x01, m.ToArray());
        }

        /// <summary>
        /// BINEX 0x7F-05 observations: each satellite's band-1 and band-2 code, phase (cycles, moved
        /// by whole cycles to lie within 800 m of the code, as a receiver aligns it), Doppler and
        /// C/N0. Returns the aligned band-1 phase of every satellite by system letter and PRN.
        /// </summary>
        public static byte[] Binex7F05(EpochObserv epoch, Func<int, int> gloChannel, Dictionary<string, double> alignedL1)
        {
            List<(int sys, GpsObsev o, double l1, double l2, int[] codes)> sats = new List<(int, GpsObsev, double, double, int[])>();
            Array.ForEach(epoch.Gps.GpsObsevN, o => sats.Add((0, o, 0.190293672798365, 0.244210213424568, new[] { 1, 12 })));
            Array.ForEach(epoch.Glo.GlonassObsevN, o => sats.Add((1, o, 299792458.0 / ((1602.0 + gloChannel(o.Prn) * 0.5625) * 1e6),
                299792458.0 / ((1246.0 + gloChannel(o.Prn) * 0.4375) * 1e6), new[] { 1, 11 })));
            Array.ForEach(epoch.Cmp.CmpObsevN, o => sats.Add((4, o, 0.192039486310276, 0.248349369584307, new[] { 1, 5 })));
            List<byte> m = new List<byte> { 0x05 };
            // Time is given as minutes since week 0 plus ms within the minute: week 1896, 173700 s
            // gives 19,114,575 minutes and 0 ms.
            double seconds = epoch.EpochTime.Week * 604800.0 + epoch.EpochTime.Second;
            long minutes = (long)Math.Floor(seconds / 60);
            Be(m, minutes, 4);
            Be(m, (long)Math.Round((seconds - minutes * 60) * 1000), 2);
            m.Add((byte)(sats.Count - 1));
            foreach ((int sys, GpsObsev o, double l1, double l2, int[] codes) in sats)
            {
                double[] code = { o.C1, o.P2 }, phase = { o.L1, o.L2 }, lambda = { l1, l2 }, doppler = { o.D1, o.D2 }, snr = { o.S1, o.S2 };
                // A second block is written only when P2 is non-zero.
                int blocks = o.P2 != 0 ? 2 : 1;
                m.Add((byte)o.Prn);
                m.Add((byte)((blocks << 4) | sys));
                for (int b = 0; b < blocks; b++)
                {
                    m.Add((byte)(0x80 | codes[b]));
                    m.Add((byte)(sys == 1 && b == 0 ? 0xC4 : 0x44));
                    if (sys == 1 && b == 0)
                    {
                        // The GLONASS channel is kept as 4-bit two's complement, so channel −7
                        // gives 0x26.
                        m.Add((byte)(0x02 | ((gloChannel(o.Prn) & 0xF) << 2)));
                    }
                    m.Add((byte)Math.Round(snr[b] / 0.4));
                    long range = (long)Math.Round(code[b] * 1000);
                    double rangeM = range / 1000.0;
                    if (b == 0)
                    {
                        Be(m, range, 5);
                    }
                    else
                    {
                        long first = (long)Math.Round(code[0] * 1000);
                        rangeM = (range - first) / 1000.0 + first / 1000.0;
                        // The band-2 range is sent as a 20-bit difference from band 1 in mm, so it
                        // must lie within ±524 m; rangeM repeats what a decoder rebuilds.
                        Be(m, (range - first) & 0xFFFFF, 3);
                    }
                    // This removes whole cycles so that phase × lambda is within half a wavelength
                    // of the sent range.
                    double cycles = phase[b] - Math.Round((phase[b] * lambda[b] - rangeM) / lambda[b]);
                    if (b == 0)
                    {
                        // Later epochs overwrite earlier ones, so the dictionary ends with each
                        // satellite's last epoch.
                        alignedL1[(sys == 0 ? "G" : sys == 1 ? "R" : "C") + o.Prn] = cycles;
                    }
                    // Phase minus range goes in 0.00002 m steps in 24 bits, so the difference must
                    // stay under about 167 m; Doppler follows in 1/256 units.
                    Be(m, (long)Math.Round((cycles * lambda[b] - rangeM) / 0.00002), 3);
                    Be(m, (long)Math.Round(doppler[b] * 256), 3);
                }
            }
            return Binex(0x7F, m.ToArray());
        }

        public static string BinexFile(string dir, Dictionary<string, double> alignedL1)
        {
            List<byte> file = new List<byte>();
            // Over 6000 bytes of records of a kind the decoder does not use come first.
            for (int i = 0; i < 60; i++)
            {
                // Each filler record is 104 bytes (E2, id, length, 100 bytes, XOR), 6240 bytes in
                // all.
                file.AddRange(Binex(0x7E, new byte[100]));
            }
            ReadNav("data/SITE1310.16N").ForEach(nav => file.AddRange(BinexGpsEphemeris(nav)));
            List<GLONav> glo = new List<GLONav>();
            double leap = 0;
            FileOperation.Load_GFile("data/SITE1310.16G", ref glo, ref leap);
            foreach (EpochObserv epoch in RinexTests.Read(RinexTests.Obs, out _))
            {
                file.AddRange(Binex7F05(epoch, prn => glo.Find(g => g.prn == prn).channel, alignedL1));
            }
            string path = Path.Combine(dir, "raw.bnx");
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }
    }
}
