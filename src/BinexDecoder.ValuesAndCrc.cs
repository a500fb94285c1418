/*
 * Turns packed bit fields from a binary record stream into numbers. get_buma reads
 * two's-complement fields as signed values, and get_rang and get_phase use it to build range and
 * phase values. get_cno joins split bits into a 10-bit value. The two getlength methods decode a
 * one-to-four-byte length field whose bytes flag continuation in bit 7. The crc8, crc16 and crc32
 * methods each fold one byte into a running register that the caller keeps and passes back, and
 * md5 hashes a whole buffer, so nothing is held between calls.
 */
using System;
using System.Security.Cryptography;

namespace BRANOVO
{
    public partial class BinexDecoder
    {
        /// <summary>
        /// Bits 0-1 give aux_block_id and bit 7 gives follows_flag; bits 2-6 are not read. Example:
        /// 0x83 gives 3 and 1.
        /// </summary>
        public obsflag3 get_obsflag3(byte k)
        {
            obsflag3 result = new obsflag3();
            result.aux_block_id = (byte)(k & 3);
            result.follows_flag = (byte)((k & 128) >> 7);
            return result;
        }

        public rang get_rang(byte[] k, double chankao_rang)
        {
            rang result = new rang();
            // The field width picks the layout, and any length other than 2, 3 or 5 returns a rang
            // with default values only. The 2- and 3-byte forms are signed offsets in thousandths
            // added to chankao_rang. The 5-byte form is an unsigned 38-bit value that ignores
            // chankao_rang.
            switch (k.Length)
            {
                case 2:
                {
                    result.range_and_reference_range_2bit = get_buma((k[0] << 8) + k[1], 16);
                    result.weiju = result.range_and_reference_range_2bit / 1000.0 + chankao_rang;
                    break;
                }
                case 3:
                {
                    // Only the low 4 bits of k[0] belong to the 20-bit offset; its top two bits go
                    // to cno_ls and bits 4-5 are dropped.
                    result.range_and_reference_range_3bit = get_buma(((k[0] & 15) << 16) + (k[1] << 8) + k[2], 20);
                    result.weiju = result.range_and_reference_range_3bit / 1000.0 + chankao_rang;
                    result.cno_ls = (k[0] & 192) >> 6;
                    break;
                }
                case 5:
                {
                    // The long casts keep the shifts by 24 and 32 from overflowing int. Example:
                    // bytes 00 00 00 03 E8 give 1000 / 1000.0 = 1.0.
                    result.weiju = (k[4] + (k[3] << 8) + (k[2] << 16) + ((long)k[1] << 24) + ((long)(k[0] & 63) << 32)) / 1000.0;
                    result.cno_ls = (k[0] & 192) >> 6;
                    break;
                }
            }
            return result;
        }

        public phase get_phase(byte[] k, byte bit6, byte bit5, double weiju, byte guangcezhi_id, byte xitong_id, sbyte frequency_channel_number)
        {
            phase result = new phase();
            // bit6 chooses between a 22-bit field, whose top two bits of k[0] carry cno_lsb, and a
            // full 24-bit field. bit5 picks a step of 0.1 or 0.02 per count before dividing by
            // 1000, so a count of -500 with bit5 clear adds -0.01 to weiju. Any bit6 other than 0
            // or 1 leaves phase_range at its default before get_zhou runs.
            if (bit6 == 0)
            {
                result.phase_range_bit6_0 = get_buma((k[1] << 8) + ((k[0] & 63) << 16) + k[2], 22);
                result.cno_lsb_bit6_0 = (k[0] & 192) >> 6;
                if (bit5 != 0)
                {
                    result.phase_range = result.phase_range_bit6_0 * 0.1 / 1000.0 + weiju;
                }
                else
                {
                    result.phase_range = result.phase_range_bit6_0 * 0.02 / 1000.0 + weiju;
                }
            }
            else if (bit6 == 1)
            {
                result.phase_range_bit6_1 = get_buma(k[2] + (k[1] << 8) + (k[0] << 16), 24);
                if (bit5 != 0)
                {
                    result.phase_range = result.phase_range_bit6_1 * 0.1 / 1000.0 + weiju;
                }
                else
                {
                    result.phase_range = result.phase_range_bit6_1 * 0.02 / 1000.0 + weiju;
                }
            }
            result = get_zhou(result, guangcezhi_id, xitong_id, frequency_channel_number);
            return result;
        }

        /// <summary>
        /// Reads the low bit_number bits of shu as two's complement. With the sign bit clear, shu
        /// is returned whole, so callers must already have masked higher bits. Otherwise it
        /// subtracts one, inverts the remaining bit_number-1 bits into xx and negates. Example with
        /// 16 bits: 0xFFFE becomes 0xFFFD, its low 15 bits invert to 2, giving -2.
        /// </summary>
        public long get_buma(long shu, uint bit_number)
        {
            long xx = 0L;
            long ii;
            if ((shu & (long)Math.Pow(2.0, bit_number - 1)) != (long)Math.Pow(2.0, bit_number - 1))
            {
                xx = shu;
                return xx;
            }
            shu--;
            ii = bit_number - 1;
            while (ii > 0)
            {
                if ((shu & (long)Math.Pow(2.0, ii - 1)) != (long)Math.Pow(2.0, ii - 1))
                {
                    xx = (xx << 1) + 1;
                }
                else
                {
                    xx <<= 1;
                }
                ii--;
            }
            xx = -xx;
            return xx;
        }

        /// <summary>
        /// Returns msb*4 + lsb, cut to 10 bits by the final shift pair. When bit 1 of cno_lsb is
        /// set, adding 1020 equals subtracting 4 modulo 1024. So cno_msb 5 and cno_lsb 2 give 20 +
        /// 1022 = 1042, which wraps to 18.
        /// </summary>
        public double get_cno(byte cno_msb, byte cno_lsb)
        {
            uint msb = (uint)(cno_msb) << 2;
            uint lsb;
            if ((cno_lsb & 2) == 2)
            {
                lsb = 1020 + (uint)cno_lsb;
            }
            else
            {
                lsb = cno_lsb;
            }
            uint sum = msb + lsb;
            return sum << 22 >> 22;
        }

        /// <summary>
        /// Scans at most four bytes starting two after i and stops after the first byte whose bit 7
        /// is clear; jishu reports how many were consumed. Each earlier byte gives 7 bits, most
        /// significant group first, and a fourth byte is used whole, for at most 29 bits. Example:
        /// 81 05 gives (1 &lt;&lt; 7) | 5 = 133.
        /// </summary>
        public uint getlength_big_endian(byte[] shuju, uint i, out uint jishu)
        {
            uint ll = 0;
            uint[] bb = new uint[4];
            jishu = 0;
            for (uint ii = i + 2; ii < (i + 6); ii++)
            {
                bb[jishu] = shuju[ii];
                jishu++;
                if ((shuju[ii] & 128) != 128)
                {
                    break;
                }
            }
            switch (jishu)
            {
                case 1:
                {
                    ll = bb[0];
                    break;
                }
                case 2:
                {
                    // The low bit of the higher group becomes bit 7 of the next byte before the
                    // flag is removed and the group shifted down.
                    if ((bb[0] & 1) == 1)
                    {
                        bb[1] += 128;
                    }
                    bb[0] = (bb[0] - 128) >> 1;
                    ll = (bb[0] << 8) + bb[1];
                    break;
                }
                case 3:
                {
                    if ((bb[1] & 1) == 1)
                    {
                        bb[2] += 128;
                    }
                    bb[1] = (bb[1] - 128) >> 1;
                    if ((bb[0] & 3) >= 1)
                    {
                        bb[1] += (bb[0] & 3) << 6;
                    }
                    bb[0] = (bb[0] - 128) >> 2;
                    ll = (bb[0] << 16) + (bb[1] << 8) + bb[2];
                    break;
                }
                case 4:
                {
                    ll = ((bb[0] - 128) << 22) + ((bb[1] - 128) << 15) + ((bb[2] - 128) << 8) + bb[3];
                    break;
                }
            }
            return ll;
        }

        /// <summary>
        /// Uses the same scan and continuation rule as getlength_big_endian, but the first byte
        /// holds the lowest 7 bits. The swaps reverse the bytes so the same shift-and-carry packing
        /// applies, and a byte keeps its flag bit only when the next group's low bit belongs there.
        /// Example: 85 01 gives (1 &lt;&lt; 7) | 5 = 133; with four bytes the last supplies the top
        /// 8 bits.
        /// </summary>
        public uint getlength_little_endian(byte[] shuju, uint i, out uint jishu)
        {
            uint ll = 0;
            uint[] bb = new uint[4];
            uint tt;
            jishu = 0;
            for (uint ii = i + 2; ii < (i + 6); ii++)
            {
                bb[jishu] = shuju[ii];
                jishu++;
                if ((shuju[ii] & 128) != 128)
                {
                    break;
                }
            }
            switch (jishu)
            {
                case 1:
                {
                    ll = bb[0];
                    break;
                }
                case 2:
                {
                    tt = bb[0];
                    bb[0] = bb[1];
                    bb[1] = tt;
                    if ((bb[0] & 1) == 0)
                    {
                        bb[1] = bb[1] - 128;
                    }
                    bb[0] = bb[0] >> 1;
                    ll = (bb[0] << 8) + bb[1];
                    break;
                }
                case 3:
                {
                    tt = bb[0];
                    bb[0] = bb[2];
                    bb[2] = tt;
                    if ((bb[1] & 1) == 0)
                    {
                        bb[2] = bb[2] - 128;
                    }
                    bb[1] = (bb[1] - 128) >> 1;
                    bb[1] += (bb[0] & 3) << 6;
                    bb[0] = bb[0] >> 2;
                    ll = (bb[0] << 16) + (bb[1] << 8) + bb[2];
                    break;
                }
                case 4:
                {
                    tt = bb[0];
                    bb[0] = bb[3];
                    bb[3] = tt;
                    tt = bb[1];
                    bb[1] = bb[2];
                    bb[2] = tt;
                    if ((bb[2] & 1) == 0)
                    {
                        bb[3] = bb[3] - 128;
                    }
                    bb[2] = (bb[2] - 128) >> 1;
                    bb[2] += (bb[1] & 3) << 6;
                    bb[1] = (bb[1] - 128) >> 2;
                    bb[1] += (bb[0] & 7) << 5;
                    bb[0] = bb[0] >> 3;
                    ll = (bb[0] << 24) + (bb[1] << 16) + (bb[2] << 8) + bb[3];
                    break;
                }
            }
            return ll;
        }

        /// <summary>
        /// Plain XOR of one byte into the running value; fed byte by byte, it yields the XOR of the
        /// whole span.
        /// </summary>
        public uint crc8(byte crc, uint reg)
        {
            reg = crc ^ reg;
            return reg;
        }

        /// <summary>
        /// MSB-first CRC step with polynomial 0x1021 for one byte. The byte enters the top of the
        /// 16-bit register, then eight shift-and-conditional-XOR rounds follow. The caller picks
        /// the starting register and passes each result back for the next byte.
        /// </summary>
        public uint crc16(uint crc, uint reg)
        {
            uint xx;
            uint poly;
            uint ii;
            poly = 0x1021;
            ii = crc << 8;
            reg = reg ^ ii;
            for (ii = 0; ii < 8; ii++)
            {
                xx = reg & 0x8000;
                // The ushort cast drops the bit shifted out above bit 15, keeping reg within 16
                // bits.
                reg = (ushort)(reg << 1);
                if (xx == 0x8000)
                {
                    reg = reg ^ poly;
                }
            }
            return reg;
        }

        /// <summary>
        /// The same step widened to 32 bits with polynomial 0x04C11DB7. The shift itself discards
        /// bit 31, and no reflection or final XOR is applied here.
        /// </summary>
        public uint crc32(uint crc, uint reg)
        {
            uint xx;
            uint poly;
            uint ii;
            poly = 0x04c11db7;
            ii = crc << 24;
            reg = reg ^ ii;
            for (ii = 0; ii < 8; ii++)
            {
                xx = reg & 0x80000000;
                reg = reg << 1;
                if (xx == 0x80000000)
                {
                    reg = reg ^ poly;
                }
            }
            return reg;
        }

        public byte[] md5(byte[] data)
        {
            using MD5 md5 = MD5.Create();//实例化一个md5对像 
            // Returns the 16-byte digest of the entire array; the using declaration disposes the
            // hasher on return.
            return md5.ComputeHash(data);
        }
    }
}
