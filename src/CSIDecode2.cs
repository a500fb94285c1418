/*
 * Turns a raw serial byte stream into GPS ephemeris and observation records by finding and
 * checking "$BIN" frames. Bytes enter through ParseByte or ParseByteArray into a 6000-byte buffer.
 * Each entry point then calls ParseFrames, which scans from head for the sync bytes, waits until a
 * whole frame is present, and hands it to DecodeMessage through the shared index and buffer
 * fields. DecodeMessage verifies a byte-sum checksum, then decodes message 95 into NavData and
 * message 96 into an EpochObserv, appending them to lists and raising completion flags. Callers
 * poll those flags and drain the lists with the Get methods, which return arrays and reset the
 * matching flag.
 */
using System;
using System.Collections.Generic;
using GPSData;

namespace BRANOVO
{
    public partial class CSIDecode2
    {
        public static double FCONST;
        /// <summary>
        /// TWOMn holds 2^-n and TWOPn holds 2^n, as set by the static constructor.
        /// </summary>
        public static double TWOM5;
        public static double TWOM11;
        public static double TWOM19;
        public static double TWOM20;
        public static double TWOM21;
        public static double TWOM23;
        public static double TWOM24;
        public static double TWOM27;
        public static double TWOM29;
        public static double TWOM30;
        public static double TWOM31;
        public static double TWOM33;
        public static double TWOM38;
        public static double TWOM43;
        public static double TWOM50;
        public static double TWOM55;
        public static double TWOM3125;
        public static double TWOP11;
        public static double TWOP12;
        public static double TWOP14;
        public static double TWOP16;
        public static double TWOP12_INTEGER;
        public static double TWOP16_INTEGER;
        public static double PITWOM31;
        public static double PITWOM43;
        public static double RootGM;
        public static double OMEGA;
        public static int GPSWeek;

        /// <summary>
        /// Receive buffer; bytes from 0 up to count_raw hold unparsed input, and a decoded frame is
        /// removed by shifting the remaining bytes down to offset 0.
        /// </summary>
        private byte[] buffer_raw;
        private int count_raw;
        /// <summary>
        /// Payload length from the header last read by ParseFrames; it fixes where that frame ends.
        /// </summary>
        private int length;

        public int StationID = 0;

        /// <summary>
        /// Set when DecodeMessage stores an observation epoch (ID 96) and cleared by
        /// GetGNSSEpochdatas.
        /// </summary>
        public bool _bIs_1004Finished ;
        public bool _bIs_1012Finished ;
        /// <summary>
        /// Set when DecodeMessage stores an ephemeris (ID 95) and cleared by GetGPSNdatas.
        /// </summary>
        public bool _bIs_1019Finished ;
        public bool _bIs_1020Finished ;

        public bool _bIs_1005Finished ;
        public bool _bIs_ION_Finished ;

        private List<EpochObserv> EpochDatasLst;
        private List<NavData> GPSNdataLst;
        private List<GLONav> GLONdataLst;
        /// <summary>
        /// Offset where the next scan begins; bytes before it were ruled out as a frame start but
        /// stay in the buffer until a frame is removed or the buffer is trimmed.
        /// </summary>
        private int head;
        /// <summary>
        /// Current scan position, shared with DecodeMessage, which reads the frame starting here.
        /// </summary>
        private int index;

        public EpochObserv[] GetGNSSEpochdatas()
        {
            // Returns the epochs gathered since the last call and empties the list, so each epoch
            // is handed out once; the flag is reset even when nothing was stored.
            EpochObserv[] tmpE = null;
            if (EpochDatasLst != null)
            {
                tmpE = EpochDatasLst.ToArray();
                EpochDatasLst.Clear();
            }
            _bIs_1004Finished = false;
            return tmpE;
        }

        public NavData[] GetGPSNdatas()
        {
            // Same drain pattern for ephemerides: copy, clear, reset the flag.
            NavData[] tmpN = null;
            if (GPSNdataLst != null)
            {
                tmpN = GPSNdataLst.ToArray();
                GPSNdataLst.Clear();
            }
            _bIs_1019Finished = false;
            return tmpN;
        }
        public GLONav[] GetGLONdatas()
        {
            // Same drain-and-reset pattern as the other getters.
            GLONav[] tmpN = null;
            if (GLONdataLst != null)
            {
                tmpN = GLONdataLst.ToArray();
                GLONdataLst.Clear();
            }
            _bIs_1020Finished = false;
            return tmpN;
        }

        public void ParseByte(byte ReadByt)
        {
            int i;
            //此函数用于从串口读取数据，读出一字节后调用.
            buffer_raw[count_raw++] = ReadByt; //数据

            // When more than 4800 bytes pile up without a complete frame, only the newest 1000
            // (offsets 3801..4800, the one just written last) are kept to stay inside the
            // 6000-byte buffer.
            if (count_raw > 4800)
            {
                for (i = 0; i < 1000; i++)
                {
                    buffer_raw[i] = buffer_raw[count_raw - 1000 + i];
                }
                count_raw = 1000;
                head = 0;
            }
            // Parsing runs after every byte, so a frame is decoded as soon as its last trailer
            // byte arrives.
            ParseFrames();
        }

        public void ParseByteArray(byte[] ReadByts, int start, int length)
        {
            int i;
            int len = 0;
            for (i = 0; i < length; i++)
            {
                // When the buffer fills mid-segment, complete frames are decoded first to free
                // space; if more than 4800 bytes still remain, only the last 1000 are kept so
                // writing can continue.
                if (count_raw >= buffer_raw.Length)
                {
                    ParseFrames();
                    if (count_raw > 4800)
                    {
                        Array.Copy(buffer_raw, count_raw - 1000, buffer_raw, 0, 1000);
                        count_raw = 1000;
                        head = 0;
                    }
                }
                buffer_raw[count_raw++] = ReadByts[start + i]; //数据
            }

            // The segment is parsed before the buffer is trimmed, so complete frames in it are
            // not dropped.
            ParseFrames();
            if (count_raw > 4800)
            {
                for (len = 0; len < 1000; len++)
                {
                    buffer_raw[len] = buffer_raw[count_raw - 1000 + len];
                }
                count_raw = 1000;
                head = 0;
            }
        }

        /// <summary>
        /// 在缓冲区中查找 "$BIN" 帧并解析
        /// </summary>
        private void ParseFrames()
        {
            int frameEnd;
            int i;

            // Scanning restarts from head, skipping bytes already rejected on earlier calls.
            index = head;
            // At least 9 bytes must follow index, enough for the 8-byte header: 4 sync bytes, a
            // 2-byte message ID and a 2-byte payload length.
            while (index < count_raw - 8)
            {
                if (buffer_raw[index] != 36 || buffer_raw[index + 1] != 66 || buffer_raw[index + 2] != 73 || buffer_raw[index + 3] != 78)
                {//'$','B','I','N'
                    head = index + 1;
                    index++;
                    continue;
                }

                // A frame is header (8) + payload (length) + trailer (4), whose first 2 bytes are
                // the checksum; e.g. length 100 gives a 112-byte frame.
                length = BitConverter.ToUInt16(buffer_raw, index + 6);
                // A length that could never fit in the 6000-byte buffer means the sync bytes were
                // payload data, so the search moves one byte on.
                if (8 + length + 4 > buffer_raw.Length)
                {
                    head = index + 1;
                    index++;
                    continue;
                }
                // Incomplete frame: return with head still at this sync so the next call resumes
                // here once more bytes arrive.
                if (count_raw < index + 8 + length + 4)
                {
                    return;
                }

                // A checksum failure or a too-short payload is treated as a false sync and the
                // scan moves one byte past it.
                if (!DecodeMessage())
                {
                    head = index + 1;
                    index++;
                    continue;
                }

                // The decoded frame and everything before it are dropped by shifting the rest to
                // offset 0; e.g. count_raw 300 with a frame ending at 150 leaves 150 bytes.
                frameEnd = index + 8 + length + 4;
                for (i = 0; i < count_raw - frameEnd; i++)
                {
                    buffer_raw[i] = buffer_raw[frameEnd + i];
                }
                count_raw -= frameEnd;
                head = 0;
                // Fewer than 9 bytes cannot hold a header, so scanning stops until more input
                // arrives.
                if (count_raw <= 8)
                {
                    return;
                }
                index = head;
            }
        }

        private bool DecodeMessage()
        {
            // Reads the header of the frame at index; ParseFrames has already made sure the whole
            // frame is in the buffer.
            ushort msgID = BitConverter.ToUInt16(buffer_raw, index + 4);
            ushort msgLength = BitConverter.ToUInt16(buffer_raw, index + 6);
            // Checksum follows the payload; it is compared against the byte sum of the payload
            // only, kept to 16 bits.
            ushort checkSum = BitConverter.ToUInt16(buffer_raw, index + 8 + msgLength);
            byte[] buffer = new byte[msgLength];
            Array.Copy(buffer_raw, index + 8, buffer, 0, msgLength);
            // Example: payload bytes 255, 255, 2 sum to 512, so the stored checksum must be
            // 0x0200; sums above 65535 wrap.
            if ((ushort)CSIcheckSum(buffer) != checkSum)
            {
                return false;
            }

            // Only IDs 95 and 96 are decoded; any other ID with a valid checksum is consumed as a
            // frame without producing data.
            switch (msgID)
            {
                case 95:
                    {
                        // 星历
                        if (buffer.Length < 127)
                        {
                            return false;
                        }
                        // Payloads under 127 bytes are rejected because offset 126 is the last
                        // byte read. The PRN is the first 16-bit value; the other fields are bit
                        // fields taken with Change or by hand, then scaled by powers of two.
                        ushort prn = BitConverter.ToUInt16(buffer, 0);
                        sbyte hiByte;
                        ushort word;
                        int value;
                        int hiPart;
                        int loPart;

                        // Week is the 10 bits at positions 4..13, offset by 1024; e.g. word 0x0C80
                        // gives 200 + 1024 = 1224.
                        word = BitConverter.ToUInt16(buffer, 18);
                        int week = (word & 0x3FF0) >> 4;
                        week += 1024;

                        // Change(...,1) yields a signed 8-bit field and Change(...,2) a signed
                        // 16-bit field; see Change for the bit positions.
                        double af2 = Change(buffer, 42, 1) / Math.Pow(2d, 55d);
                        double af1 = Change(buffer, 40, 2) / Math.Pow(2d, 43d);

                        // af0 joins the low 6 bits of byte 47 with the 16-bit word at 45. The
                        // shift by 2 puts bit 5 in the sign bit, so hiByte * 16384 equals the
                        // signed 6-bit value times 65536, giving a 22-bit signed result.
                        hiByte = (sbyte)buffer[47];
                        word = BitConverter.ToUInt16(buffer, 45);
                        hiByte = (sbyte)((hiByte & 63) << 2);
                        double af0 = hiByte * 256 * 64 + word;
                        af0 /= Math.Pow(2d, 31d);

                        // IODE is the unsigned 8 bits at positions 6..13 of the word at 58.
                        word = BitConverter.ToUInt16(buffer, 58);
                        word = (ushort)((word & 0x3FC0) >> 6);
                        double iode = word;

                        double crs = Change(buffer, 56, 2) / Math.Pow(2d, 5d);
                        double deltaN = Change(buffer, 61, 2) / Math.Pow(2d, 43d) * Math.PI;

                        // Each 32-bit field here is a signed top byte shifted up 24 bits plus a
                        // 24-bit low part from Change(...,3); the angular fields are then
                        // multiplied by π.
                        hiPart = Change(buffer, 60, 1) << 24;
                        loPart = Change(buffer, 64, 3);
                        double m0 = (hiPart + loPart) / Math.Pow(2d, 31d) * Math.PI;

                        double cuc = Change(buffer, 69, 2) / Math.Pow(2d, 29d);

                        hiPart = Change(buffer, 68, 1) << 24;
                        loPart = Change(buffer, 72, 3);
                        double ecc = (hiPart + loPart) / Math.Pow(2d, 33d);

                        double cus = Change(buffer, 77, 2) / Math.Pow(2d, 29d);

                        // The square-root semi-major axis uses an unsigned top byte and unsigned
                        // addition, so the 32-bit sum cannot turn negative.
                        word = BitConverter.ToUInt16(buffer, 76);
                        word = (ushort)((word & 0x3FC0) >> 6);
                        uint sqrtAHi = (uint)word << 24;
                        uint sqrtALo = (uint)Change(buffer, 80, 3);
                        double sqrtA = (sqrtAHi + sqrtALo) / Math.Pow(2d, 19d);

                        // The 16-bit field is taken as unsigned and counts 16-second units, e.g.
                        // raw 7200 gives 115200 s; the clock reference time reuses it.
                        word = (ushort)Change(buffer, 85, 2);
                        double toe = word * 16;
                        double toc = toe;

                        double cic = Change(buffer, 97, 2) / Math.Pow(2d, 29d);

                        hiPart = Change(buffer, 96, 1) << 24;
                        loPart = Change(buffer, 100, 3);
                        double omega0 = (hiPart + loPart) / Math.Pow(2d, 31d) * Math.PI;

                        double cis = Change(buffer, 105, 2) / Math.Pow(2d, 29d);

                        hiPart = Change(buffer, 104, 1) << 24;
                        loPart = Change(buffer, 108, 3);
                        double i0 = (hiPart + loPart) / Math.Pow(2d, 31d) * Math.PI;

                        double crc = Change(buffer, 113, 2) / 32d;

                        hiPart = Change(buffer, 112, 1) << 24;
                        loPart = Change(buffer, 116, 3);
                        double perigee = (hiPart + loPart) / Math.Pow(2d, 31d) * Math.PI;

                        // A signed 6-bit high part from byte 123, times 2^18, plus the 18 bits at
                        // positions 6..23 of the word at 120 form a 24-bit signed value.
                        hiByte = (sbyte)buffer[123];
                        value = BitConverter.ToInt32(buffer, 120);
                        value = (value & 0xFFFFC0) >> 6;
                        hiByte = (sbyte)((hiByte & 63) << 2);
                        double omegaDot = (hiByte * 256 * 256 + value) / Math.Pow(2d, 43d) * Math.PI;

                        // Same scheme at 14 bits: the signed 6 bits of byte 126 times 256 plus
                        // byte 125; e.g. 0x3F and 0 give -256.
                        hiByte = (sbyte)buffer[126];
                        ushort idotLo = buffer[125];
                        hiByte = (sbyte)((hiByte & 63) << 2);
                        double idot = (hiByte * 64 + idotLo) / Math.Pow(2d, 43d) * Math.PI;

                        NavData gpsdata = new NavData();
                        gpsdata.ulPRN = prn;
                        gpsdata.dIdot = idot;
                        gpsdata.iIODE = (int)iode;
                        gpsdata.lToc = toc;
                        gpsdata.lWeek = week;
                        gpsdata.dAf2 = af2;
                        gpsdata.dAf1 = af1;
                        gpsdata.dAf0 = af0;
                        gpsdata.dCrs = crs;
                        gpsdata.dDlta_N = deltaN;
                        gpsdata.dM0 = m0;
                        gpsdata.dCuc = cuc;
                        gpsdata.dE = ecc;
                        gpsdata.dCus = cus;
                        gpsdata.dSqr_A = sqrtA;
                        gpsdata.lToe = toe;
                        gpsdata.dCic = cic;
                        gpsdata.dOmega = omega0;
                        gpsdata.dCis = cis;
                        gpsdata.dI = i0;
                        gpsdata.dCrc = crc;
                        gpsdata.dW = perigee;
                        gpsdata.dOmegaDot = omegaDot;
                        gpsdata.ulRefWeek = (ulong)week;
                        // Reference time pairs the already offset week with toe.
                        gpsdata.referenceTime = new GPStime((int)gpsdata.ulRefWeek, gpsdata.lToe);
                        _bIs_1019Finished = true;
                        GPSNdataLst.Add(gpsdata);
                        return true;
                    }

                case 96:
                    {
                        // 观测值
                        if (buffer.Length < 12 + 12 * 24)
                        {
                            return false;
                        }
                        // The payload is 12 header bytes plus 12 channel slots of 24 bytes (300
                        // bytes, checked above): week at offset 2 and time of week as a double at
                        // 4.
                        ushort week = BitConverter.ToUInt16(buffer, 2);
                        double tow = BitConverter.ToDouble(buffer, 4);
                        // Time of week is truncated to whole seconds after adding 1e-6, so
                        // 345599.9999995 becomes 345600 rather than 345599.
                        tow = (long)(tow + 1e-06);
                        List<GpsObsev> obsnumlst = new List<GpsObsev>();

                        // Each slot starts at 12 + 24n: PRN at +0, raw signal strength at +1,
                        // pseudorange double at +8 and carrier double at +16; slots whose PRN lies
                        // outside 1..32 are skipped.
                        for (int n = 0; n < 12; n++)
                        {
                            short prn = buffer[12 + n * 24];
                            if (prn <= 0 || prn > 32)
                            {
                                continue;
                            }
                            int cn0 = buffer[12 + n * 24 + 1];
                            double pseudorange = BitConverter.ToDouble(buffer, 12 + n * 24 + 8);
                            // The carrier value is divided by a fixed factor before storing;
                            // Doppler is always stored as 0.
                            double carrierPhase = BitConverter.ToDouble(buffer, 12 + n * 24 + 16) / 0.190293672798365;
                            double doppler = 0d;
                            // Raw strength is scaled by 0.8192 and converted to dB-Hz, e.g. raw
                            // 100 gives 10*log10(81.92) ≈ 19. A raw 0 stays 0.
                            cn0 = cn0 > 0 ? (int)(10d * Math.Log(0.8192 * cn0) / Math.Log(10d)) : 0;

                            GpsObsev GPSobsev = new GpsObsev();
                            GPSobsev.Prn = prn;
                            GPSobsev.L1 = carrierPhase;
                            GPSobsev.S1 = cn0;
                            GPSobsev.C1 = pseudorange;
                            GPSobsev.D1 = doppler;
                            obsnumlst.Add(GPSobsev);
                        }

                        Observ gpsepoch = new Observ();
                        gpsepoch.Gpstime = new GPStime(week, tow);
                        gpsepoch.GpsObsevN = obsnumlst.ToArray();
                        gpsepoch.obsnum = gpsepoch.GpsObsevN.Length;
                        // An epoch with no usable channel still consumes the frame but adds
                        // nothing and leaves the flag unchanged.
                        if (gpsepoch.GpsObsevN.Length <= 0)
                        {
                            return true;
                        }
                        EpochObserv epochdata = new EpochObserv();
                        epochdata.Gps = gpsepoch;
                        epochdata.EpochTime = gpsepoch.Gpstime;
                        EpochDatasLst.Add(epochdata);
                        _bIs_1004Finished = true;
                        return true;
                    }

                case 94:
                    return true;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Plain byte sum returned as int; DecodeMessage cuts it to 16 bits before comparing. An
        /// empty array gives 0.
        /// </summary>
        public static int CSIcheckSum(byte[] buf)
        {
            int sum = 0;
            for (int i = 0; i < buf.Length; i++)
            {
                sum += buf[i];
            }
            return sum;
        }

        /// <summary>
        /// Extracts a bit field selected by i4Length from the value read at idx; any other length
        /// returns 0.
        /// </summary>
        public int Change(byte[] dat, int idx, int i4Length)
        {
            int result = 0;
            short n16Data;
            ushort u16Data;
            sbyte n8Data;
            int nData;

            switch (i4Length)
            {
                // Length 4: the unsigned top 10 bits of the 16-bit value.
                case 4:
                    u16Data = BitConverter.ToUInt16(dat, idx);
                    u16Data >>= 6;
                    return u16Data;

                // Length 3: bits 6..29 of the 32-bit value, an unsigned 24-bit number.
                case 3:
                    nData = BitConverter.ToInt32(dat, idx);
                    nData = (nData & 0x3FFFFFC0) >> 6;
                    return nData;

                // Length 2: the top 10 bits of the word form the low part, and bits 0..5 of byte
                // idx+2 the signed high part. Casting (b << 2) to sbyte moves bit 5 into the sign,
                // so n8Data * 256 is that 6-bit value times 1024; e.g. 0x3F gives -1024 plus the
                // low part.
                case 2:
                    u16Data = BitConverter.ToUInt16(dat, idx);
                    u16Data >>= 6;
                    n8Data = (sbyte)(dat[idx + 2] << 2);
                    return u16Data + n8Data * 256;

                // Length 1: bits 6..13 of the 16-bit value as a signed byte; e.g. 0x3FC0 gives -1.
                case 1:
                    n16Data = BitConverter.ToInt16(dat, idx);
                    n8Data = (sbyte)((n16Data << 2) >> 8);//AMASKL_INT8
                    return n8Data;
            }

            return result;
        }
        /// <summary>
        /// Sign-extends the low byte: if bit 7 is set the upper byte is filled with ones, e.g.
        /// 0x0085 becomes 0xFF85; otherwise the value is left as is, upper byte included.
        /// </summary>
        public static void MACRO_SET_UPPER(ref ushort word_to_set)
        {
            if ((word_to_set & 0x80) != 0)
            {
                word_to_set = (ushort)(word_to_set | 0xff00);
            }
        }


        /// <summary>
        /// Joins two bytes of the two-dimensional array into a 16-bit word, with the [w1, b1] byte
        /// high and the [w2, b2] byte low.
        /// </summary>
        public static void MACRO_MAKE_EPH_WORD(ref ushort e_wd, int w1, int b1, int w2, int b2, byte[,] hex_ephemeris)
        {
            e_wd = (UInt16)((((hex_ephemeris[w1, b1]) << 8) | (hex_ephemeris[w2, b2])));
        }

        /// <summary>
        /// Allocates the receive buffer and the result lists that DecodeMessage fills and the
        /// getters drain.
        /// </summary>
        public CSIDecode2()
        {
            buffer_raw = new byte[6000];

            EpochDatasLst = new List<EpochObserv>();

            GPSNdataLst = new List<NavData>();

            GLONdataLst = new List<GLONav>();
        }
        /// <summary>
        /// Each power is derived by dividing or multiplying an earlier one, e.g. TWOM29 = TWOM23 /
        /// 64; TWOM3125 is a quarter of TWOM31, i.e. 2^-33. The ephemeris decoding above uses
        /// Math.Pow instead of these fields.
        /// </summary>
        static CSIDecode2()
        {
            FCONST = -4.442807633e-10;
            TWOM5 = 0.03125;
            TWOM11 = TWOM5 / 64.0;
            TWOM19 = TWOM11 / 256.0;
            TWOM20 = TWOM19 / 2.0;
            TWOM21 = TWOM20 / 2.0;
            TWOM23 = TWOM21 / 4.0;
            TWOM24 = TWOM23 / 2.0;
            TWOM27 = TWOM24 / 8.0;
            TWOM29 = TWOM23 / 64.0;
            TWOM30 = TWOM29 / 2.0;
            TWOM31 = TWOM30 / 2.0;
            TWOM33 = TWOM31 / 4.0;
            TWOM38 = TWOM33 / 32.0;
            TWOM43 = TWOM38 / 32.0;
            TWOM50 = TWOM43 / 128.0;
            TWOM55 = TWOM50 / 32.0;
            TWOM3125 = 0.25 * TWOM31;
            TWOP11 = 2048.0;
            TWOP12 = TWOP11 * 2.0;
            TWOP14 = TWOP12 * 4.0;
            TWOP16 = TWOP14 * 4.0;
            TWOP12_INTEGER = 4096.0;
            TWOP16_INTEGER = 65536.0;
            PITWOM31 = (Math.PI * TWOM31);
            PITWOM43 = (Math.PI * TWOM43);
            RootGM = 1.996498054094e7;
            OMEGA = 7.2921151467e-5;
            GPSWeek = 0;
        }
    }
}
