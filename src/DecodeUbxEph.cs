/*
 * Decodes a packed GPS ephemeris record into a NavData object. decode reads a 4-byte little-endian
 * PRN. It then reads three 32-byte blocks at byte offsets 8, 40 and 72, each holding eight
 * little-endian 32-bit words. Each block is unpacked into a 256-entry most-significant-bit-first
 * bool array, and fields are sliced out at fixed bit offsets, read as signed or unsigned, and
 * scaled by powers of two, with angles also multiplied by pi. The nested Bits class supplies the
 * bool-array helpers for converting, slicing, joining and reading two's complement values.
 */
namespace BRANOVO {
    using System;

    using GPSData;

    public class DecodeUbxEph
    {
        #region Scale factors
        /// <summary>
        /// Each factor is the power of two its name spells, P for a positive and M for a negative
        /// exponent: TwoP4 is 2^4 = 16 and TwoM5 is 2^-5 = 0.03125. Raw integer fields are
        /// multiplied by these to get scaled values.
        /// </summary>
        private static double TwoP4 = 16.0;

        private static double TwoM5 = 0.03125;

        private static double TwoM19 = 1.9073486328125E-6;

        private static double TwoM29 = 1.862645149230957E-9;

        private static double TwoM31 = 4.656612873077393E-10;

        private static double TwoM33 = 1.1641532182693481E-10;

        private static double TwoM43 = 1.1368683772161603E-13;

        private static double TwoM55 = 2.7755575615628914E-17;

        /// <summary>
        /// This is the pi value used to turn semicircle fields into radians.
        /// </summary>
        private static double GpsPi = 3.141592653589793;
        #endregion

        // ***** Function of decoding ephemeris
        public static NavData decode(byte[] dat)
        {
            // dat must hold at least 104 bytes: a 4-byte PRN, 4 bytes that are not read, then
            // three 32-byte blocks. A shorter array makes Array.Copy throw ArgumentException.
            NavData interim;
            uint ui;
            byte[] bytes;
            long iac;
            int i, j, n, t;
            int[] words;
            bool[] bits;
            bool[] byteBits;

            interim = new NavData();

            #region Get PRN number
            bytes = new byte[4];
            Array.Copy(dat, 0, bytes, 0, bytes.Length);

            // The loop starts at bytes[3] and shifts left before each lower byte, so byte 3 ends
            // up most significant. For example, {5, 0, 0, 0} gives PRN 5.
            iac = 0;
            i = 3;
            while (i >= 0)
            {
                iac |= Bits.getUInt(bytes[i]);
                if ((i--) > 0) { iac <<= 8; }
            }
            ui = (uint)iac;
            #endregion

            #region Subframe 1
            words = new int[8];
            bytes = new byte[words.Length * 4];
            Array.Copy(dat, 8, bytes, 0, 32);
            // Allocated once with 256 entries and reused by subframes 2 and 3. Each later block
            // rewrites every entry, so no bits from an earlier subframe are left behind.
            bits = new bool[bytes.Length * 8];

            for (j = 0; j < words.Length; j++)
            {
                // n runs from 3 down to 0 so each little-endian word is laid out most significant
                // byte first. The bit offsets below therefore count from the top of each 32-bit
                // word.
                for (n = 3; n >= 0; n--)
                {
                    byteBits = Bits.intToBits(Bits.getUInt(bytes[j * 4 + n]), 8);
                    words[j] = (int)Bits.bitsToUInt(byteBits);
                    for (t = 0; t < 8; t++)
                    {
                        // Example: j = 1, n = 3 takes bytes[7], the top byte of the second word,
                        // and places its bits at entries 32..39.
                        bits[j * 8 * 4 + (3 - n) * 8 + t] = byteBits[t];
                    }
                }
            }

            // The 10-bit week sits at offset 8, past the top 8 bits of word 0, and is offset by
            // 1024. For example, raw 100 gives week 1124.
            int week = (int)Bits.bitsToUInt(Bits.subset(bits, 8, 10)) + 1024;
            int accuracy = (int)Bits.bitsToUInt(Bits.subset(bits, 20, 4));
            int health = (int)Bits.bitsToUInt(Bits.subset(bits, 24, 6));
            // The top 2 bits of the 10-bit IODC come from word 0 and the low 8 from word 5. For
            // example, 0b10 and 0x2A combine to 0x22A = 554.
            int iodc = (int)Bits.bitsToUInt(Bits.concat(Bits.subset(bits, 30, 2), Bits.subset(bits, 168, 8)));
            // The 8-bit signed group delay is scaled by 2^-31.
            double tgd = Bits.bitsTwoComplement(Bits.subset(bits, 152, 8)) * TwoM31;
            // The 16-bit clock reference time is in units of 16. For example, raw 27000 gives
            // 432000.
            double toc = Bits.bitsToUInt(Bits.subset(bits, 176, 16)) * TwoP4;
            double af2 = Bits.bitsTwoComplement(Bits.subset(bits, 200, 8)) * TwoM55;
            double af1 = Bits.bitsTwoComplement(Bits.subset(bits, 208, 16)) * TwoM43;
            // af0 is a 22-bit signed field starting at word 7, bit 8, so its sign is taken from
            // bit 232.
            double af0 = Bits.bitsTwoComplement(Bits.subset(bits, 232, 22)) * TwoM31;
            #endregion

            #region Subframe 2
            words = new int[8];
            bytes = new byte[words.Length * 4];
            // Subframe 2 occupies bytes 40..71 of dat.
            Array.Copy(dat, 40, bytes, 0, 32);

            for (j = 0; j < words.Length; j++)
            {
                for (n = 3; n >= 0; n--)
                {
                    byteBits = Bits.intToBits(Bits.getUInt(bytes[j * 4 + n]), 8);
                    words[j] = (int)Bits.bitsToUInt(byteBits);
                    for (t = 0; t < 8; t++)
                    {
                        bits[j * 8 * 4 + (3 - n) * 8 + t] = byteBits[t];
                    }
                }
            }

            int iode2 = (int)Bits.bitsToUInt(Bits.subset(bits, 8, 8));
            double crs = Bits.bitsTwoComplement(Bits.subset(bits, 16, 16)) * TwoM5;
            double deltaN = Bits.bitsTwoComplement(Bits.subset(bits, 40, 16)) * GpsPi * TwoM43;
            // The mean anomaly is split across words. Its top 8 bits are the low byte of word 1
            // and its low 24 bits come from word 2. The joined 32 bits are read as signed
            // semicircles and multiplied by pi and 2^-31 to give radians.
            double m0 = Bits.bitsTwoComplement(Bits.concat(Bits.subset(bits, 56, 8), Bits.subset(bits, 72, 24))) * GpsPi * TwoM31;
            double cuc = Bits.bitsTwoComplement(Bits.subset(bits, 104, 16)) * TwoM29;
            // Eccentricity is read as an unsigned 32-bit value scaled by 2^-33, so it stays
            // between 0 and just under 0.5.
            double ecc = Bits.bitsToULong(Bits.concat(Bits.subset(bits, 120, 8), Bits.subset(bits, 136, 24))) * TwoM33;
            double cus = Bits.bitsTwoComplement(Bits.subset(bits, 168, 16)) * TwoM29;
            // The square root of the semi-major axis is also unsigned 32 bits, joined from words 5
            // and 6, and scaled by 2^-19.
            double sqrtA = Bits.bitsToULong(Bits.concat(Bits.subset(bits, 184, 8), Bits.subset(bits, 200, 24))) * TwoM19;
            double toe = Bits.bitsToUInt(Bits.subset(bits, 232, 16)) * TwoP4;
            // A single bit, so fitInterval is only ever 0 or 1.
            double fitInterval = Bits.bitsToUInt(Bits.subset(bits, 248, 1));
            #endregion

            #region Subframe 3
            words = new int[8];
            bytes = new byte[words.Length * 4];
            // Subframe 3 occupies bytes 72..103 of dat.
            Array.Copy(dat, 72, bytes, 0, 32);

            for (j = 0; j < words.Length; j++)
            {
                for (n = 3; n >= 0; n--)
                {
                    byteBits = Bits.intToBits(Bits.getUInt(bytes[j * 4 + n]), 8);
                    words[j] = (int)Bits.bitsToUInt(byteBits);
                    for (t = 0; t < 8; t++)
                    {
                        bits[j * 8 * 4 + (3 - n) * 8 + t] = byteBits[t];
                    }
                }
            }

            double cic = Bits.bitsTwoComplement(Bits.subset(bits, 8, 16)) * TwoM29;
            double omega0 = Bits.bitsTwoComplement(Bits.concat(Bits.subset(bits, 24, 8), Bits.subset(bits, 40, 24))) * GpsPi * TwoM31;
            double cis = Bits.bitsTwoComplement(Bits.subset(bits, 72, 16)) * TwoM29;
            double i0 = Bits.bitsTwoComplement(Bits.concat(Bits.subset(bits, 88, 8), Bits.subset(bits, 104, 24))) * GpsPi * TwoM31;
            double crc = Bits.bitsTwoComplement(Bits.subset(bits, 136, 16)) * TwoM5;
            double omega = Bits.bitsTwoComplement(Bits.concat(Bits.subset(bits, 152, 8), Bits.subset(bits, 168, 24))) * GpsPi * TwoM31;
            // The rate of right ascension is a 24-bit signed field. Like the other angles, it is
            // converted from semicircles by the factor of pi.
            double omegaDot = Bits.bitsTwoComplement(Bits.subset(bits, 200, 24)) * TwoM43 * GpsPi;
            int iode3 = (int)Bits.bitsToUInt(Bits.subset(bits, 232, 8));
            // The inclination rate is a 14-bit signed field starting at word 7, bit 16.
            double idot = Bits.bitsTwoComplement(Bits.subset(bits, 240, 14)) * TwoM43 * GpsPi;
            #endregion

            #region Fill navigation data
            interim.ulPRN = ui;
            interim.lWeek = week;
            interim.iSatHealth = health;
            // Stored as the raw 4-bit accuracy index, with no conversion.
            interim.dSatPrec = accuracy;
            interim.dIODC = iodc;
            interim.dTGD = tgd;
            interim.lToc = toc;
            interim.dAf0 = af0;
            interim.dAf1 = af1;
            interim.dAf2 = af2;
            interim.iIODE = iode2;
            interim.dCrs = crs;
            interim.dDlta_N = deltaN;
            interim.dM0 = m0;
            interim.dCuc = cuc;
            interim.dE = ecc;
            interim.dCus = cus;
            interim.dSqr_A = sqrtA;
            interim.lToe = toe;
            interim.Fit_Interval = (long)fitInterval;
            interim.dCic = cic;
            interim.dW = omega;
            interim.dCis = cis;
            interim.dI = i0;
            interim.dCrc = crc;
            interim.dOmega = omega0;
            interim.dOmegaDot = omegaDot;
            // This assignment leaves iIODE holding the subframe 3 value, replacing the subframe 2
            // value set earlier.
            interim.iIODE = iode3;
            interim.dIdot = idot;
            #endregion

            return interim;
        }

        /// <summary>
        /// Bit arrays here are ordered most significant bit first: index 0 is the top bit when a
        /// value is read back.
        /// </summary>
        public class Bits
        {
            #region bitsToULong

            /// <summary>
            /// Converts boolean array to unsigned long value
            /// </summary>
            /// <param name="bits"> the bit array</param>
            /// <returns> returns unsigned long value</returns>
            public static long bitsToULong(bool[] bits)
            {
                // Each bit from the last index backwards adds a doubling power, so {true, false,
                // true} gives 5. Past 63 bits, the value no longer fits in a long.
                long val = 0;
                long curPower = 1;
                for (int i = bits.Length - 1; i >= 0; i--)
                {
                    if (bits[i])
                    {
                        val += curPower;
                    }
                    curPower *= 2;
                }
                return val;
            }
            #endregion
            #region bitsToStr

            public static string bitsToStr(bool[] b)
            {
                // Index 0 comes first. An empty array gives an empty string.
                string ret = "";
                for (int i = 0; i < b.Length; i++)
                {
                    if (b[i]) { ret = ret + "1"; } else { ret = ret + "0"; }
                }
                return ret;
            }
            #endregion
            #region bitsToTwoComplement

            public static long bitsTwoComplement(bool[] bits){
                long val;
                // bits[0] is the sign, so the array must not be empty. A negative value is found
                // by inverting every bit, reading the result unsigned, adding one and negating.
                // For example, 11111110 inverts to 00000001, which is 1, plus one is 2, giving -2.
                bool sign = bits[0];
                if (sign)
                {
                    bool[] invertedToOne = new bool[bits.Length];
                    for (int i = 0; i < bits.Length; i++)
                    {
                        invertedToOne[i] = !bits[i];
                    }
                    val = -1 * (bitsToUInt(invertedToOne) + 1);
                    return val;
                }
                val = bitsToUInt(bits);
                return val;
            }
            #endregion
            #region byteToStr

            public static string byteToStr(int b)
            {
                // Always yields 8 characters, from rollByteToBits.
                return bitsToStr(rollByteToBits(b));
            }
            #endregion
            #region bitsToUInt

            /// <summary>
            /// Converts bit array to unsigned int value
            /// </summary>
            /// <param name="bits"> the bit array</param>
            /// <returns> unsigned integer</returns>
            public static long bitsToUInt(bool[] bits)
            {
                // Reads bits exactly as bitsToULong does, and also returns a long. That lets
                // 32-bit unsigned fields keep values above int range.
                long val = 0;
                long curPower = 1;
                for (int i = bits.Length - 1; i >= 0; i--)
                {
                    if (bits[i])
                    {
                        val += curPower;
                    }
                    curPower *= 2;
                }
                return val;
            }
            #endregion
            #region compare

            public static bool compare(bool[] b1,bool[] b2)
            {
                // Two empty arrays compare as not equal. Otherwise the arrays must have the same
                // length, and the loop stops at the first differing element.
                bool equal = b1.Length != 0 && b1.Length == b2.Length;
                for (int i = 0; equal && i < b1.Length; i++)
                {
                    equal = b1[i] == b2[i];
                }
                return equal;
            }
            #endregion
            #region concat

            public static bool[] concat(bool[] b1, bool[] b2)
            {
                // b1 fills the first positions and b2 follows, so b1 supplies the high-order bits
                // when the result is read as a number.
                bool[] ret = new bool[b1.Length + b2.Length];

                for (int i = 0; i < b1.Length; i++)
                {
                    ret[i] = b1[i];
                }
                for (int i = 0; i < b2.Length; i++)
                {
                    ret[i + b1.Length] = b2[i];
                }

                return ret;
            }
            #endregion
            #region copy

            public static bool[] copy(bool[] b)
            {
                // Because subset requires start < b.Length, an empty array gives null rather than
                // an empty array.
                return subset(b, 0, b.Length);
            }
            #endregion

            #region byteToBits

            public static bool[] byteToBits(byte b, int length)
            {
                // Writes from the last position backwards, one low bit at a time. A length under 8
                // drops the high bits, and a length over 8 pads with leading false entries.
                int i = getUInt(b);

                bool[] ret = new bool[length];
                for (int j = 0; j < length; j++)
                {
                    ret[length - 1 - j] = (i % 2) == 1;
                    i /= 2;
                }
                return ret;
            }
            #endregion
            #region intToBits

            /// <summary>
            /// Same layout as byteToBits: length entries, most significant bit first. decode calls
            /// it with byte values 0..255 and length 8.
            /// </summary>
            public static bool[] intToBits(int i, int length)
            {
                bool[] ret = new bool[length];
                for (int j = 0; j < length; j++)
                {
                    ret[length - 1 - j] = i % 2 == 1;
                    i /= 2;
                }
                return ret;
            }
            #endregion

            #region rollByteToBits
            public static bool[] rollByteToBits(int i)
            {
                // Always exactly 8 entries, so only the low 8 bits of i are kept.
                bool[] ret = new bool[8];
                for (int j = 7; j > -1; j--)
                {
                    ret[j] = i % 2 == 1;
                    i /= 2;
                }
                return ret;
            }
           
            #endregion
            #region subset
            public static bool[] subset(bool[] b, int start, int length)
            {
                bool[] ret;
                // Returns null when the range runs past the end of the array. Callers that chain
                // into other helpers, such as bitsToUInt, would then throw NullReferenceException.
                if (start < b.Length && start + length <= b.Length)
                {
                    ret = new bool[length];
                    for (int j = 0; j < length; j++)
                    {
                        ret[j] = b[start + j];
                    }
                }
                else
                {
                    ret = null;
                }
                return ret;
            }
            #endregion
            #region tobytes
            public static byte[] tobytes(bool[] bits)
            {
                // Each group of 8 bits becomes one byte, reading from index 0. Trailing bits that
                // do not fill a whole byte are ignored, so 20 bits give 2 bytes.
                byte[] ret = new byte[bits.Length / 8];
                for (int j = 0, i = 0; j < bits.Length / 8; j++)
                {
                    ret[j] = (byte)Bits.bitsToUInt(Bits.subset(bits, i, 8));
                    i += 8;
                }
                return ret;
            }
            #endregion

            #region getUInt
            public static int getUInt(byte b)
            {
                // byte is unsigned in C#, so the result is always the plain value 0..255.
                if (b < 0)
                {
                    return 256 + b;
                }
                return b;
            }
            #endregion
            #region byteToLong
            public static long byteToLong(byte[] l)
            {
                long ret = 0;
                // Little-endian: the last element ends up most significant. For example, {0x01,
                // 0x02} gives 0x0201 = 513. With more than 8 bytes, the earliest bytes are shifted
                // out.
                for (int n = l.Length - 1; n >= 0; n--)
                {
                    ret <<= 8;
                    ret |= getUInt(l[n]);
                }
                return ret;
            }
            #endregion
            #region byteToInt
            public static int byteToInt(byte[] l)
            {
                // Same little-endian order as byteToLong, but into an int. A fourth byte of 0x80
                // or more makes the result negative, and bytes beyond four are shifted out.
                int ret = 0;
                for (int n = l.Length - 1; n >= 0; n--)
                {
                    ret <<= 8;
                    ret |= getUInt(l[n]);
                }
                return ret;
            }
            #endregion
        }
    }
}
