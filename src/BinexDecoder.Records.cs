/*
 * Decodes binary GNSS messages from a byte array into ephemeris records collected in lists on this
 * partial class. jiemawenjian_bigendian reads the record ID byte after index i and the subrecord
 * byte after the length field, then routes to a per-constellation decoder. Each decoder walks a
 * cursor through fixed-width big-endian fields, checks the final cursor against the declared
 * message length and, only on a match, appends the record to its list and sets a completion flag.
 * ReadBytes supplies a whole file as one array for this parsing.
 */
using GPSData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BRANOVO
{
    public partial class BinexDecoder
    {
        /// <summary>
        /// Creates every list empty so the decoders can append at once, and a 6000-byte working
        /// buffer in _data.
        /// </summary>
        public BinexDecoder()
        {
            _epochdata_list          = new List<obs_zhi>();
            _gpsnav          = new List<NavData>();
            _gpsnav_list          = new List<GPS_Ephemeris>();
            _glodata          = new List<GlonassObsev>();
            _glonav          = new List<GLONav>();
            _cmpdata          = new List<CmpObsev>();
            _cmpnav          = new List<CMPNav>();
            _BDSnav_list          = new List<Compass_Ephemeris>();
            _epochdatas          = new List<EpochObserv>();
            _gpsdata          = new List<GpsObsev>();
            _GLOnav_list = new List<GLONASS_Ephemeris>();
            _data = new byte[6000];
        }

        /// <summary>
        /// Loads the whole file into one array sized to its length; FileMode.Open throws if the
        /// file is missing, and the stream and reader are closed before the array is returned.
        /// </summary>
        public byte[] ReadBytes(string fPath)
        {
            FileStream stream = new FileStream(fPath, FileMode.Open, FileAccess.Read);
            BinaryReader binDec = new BinaryReader(stream, Encoding.Default);
            byte[] bytFileBuffer = new byte[stream.Length];
            binDec.Read(bytFileBuffer, 0, (int)stream.Length);
            stream.Close();
            binDec.Close();
            return bytFileBuffer;
        }

        /// <summary>
        /// i indexes the first byte of a message, i + 1 holds the record ID, and jishu is the byte
        /// count of the length field, so i + 2 + jishu is the subrecord byte; any unhandled ID pair
        /// returns false with nothing stored.
        /// </summary>
        public bool jiemawenjian_bigendian(uint mess_length, uint jishu, uint i, byte[] shuju)
        {
            byte m;
            byte k;

            m = shuju[i + 1];
            if (m == 1)
            {
                k = shuju[i + 2 + jishu];
                if (k == 1)
                { return gps_Ephemeris_decode(mess_length, jishu, i, shuju); }
                if (k == 2)
                { return GLONASS_Ephemeris_decode(mess_length, jishu, i, shuju); }
                if (k == 5)
                { return compass_Ephemeris_decode(mess_length, jishu, i, shuju); }
                return false;
            }
            // Record ID 127 is handled only for subrecord 5, which goes to f_05_decode.
            if (m == 127)
            {
                k = shuju[i + 2 + jishu];
                if (k == 5)
                { return f_05_decode(mess_length, jishu, i, shuju); }
                return false;
            }
            return false;
        }

        public bool compass_Ephemeris_decode(uint mess_length, uint jishu, uint i, byte[] shuju)
        {
            CMPNav navCompass = new CMPNav();
            uint tempValue;
            int ba_length;
            uint Temp_ULONG;

            // The cursor starts on the subrecord byte and steps past it to the PRN.
            ba_length = (int)(i + jishu) + 2;
            ba_length += 1;

            navCompass.ulPRN = shuju[ba_length++];

            // Big-endian 16-bit week plus 1356, for example bytes 0x02 0x9A give 666 + 1356 =
            // 2022.
            navCompass.ulRefWeek = (uint)((shuju[ba_length] << 8) + shuju[ba_length + 1] + 1356);
            navCompass.lWeek = navCompass.ulRefWeek;
            // Skips the two week bytes and then four bytes that are not read.
            ba_length += 2 + 4;

            // Adds 14 to the clock reference time; lToe is stored without this offset.
            navCompass.lToc = link_sint(shuju, ba_length, 4) + 14;
            ba_length += 4;

            navCompass.lToe = link_sint(shuju, ba_length, 4);
            ba_length += 4;

            navCompass.dAf2 = link_real(shuju, ba_length, 4);
            ba_length += 4;

            navCompass.dAf1 = link_real(shuju, ba_length, 4);
            ba_length += 4;

            navCompass.dAf0 = link_real(shuju, ba_length, 4);
            ba_length += 4;

            navCompass.dDlta_N = link_real(shuju, ba_length, 4) * Math.PI;
            ba_length += 4;

            navCompass.dM0 = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navCompass.dE = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navCompass.dSqr_A = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navCompass.dCic = link_real(shuju, ba_length, 4);
            ba_length += 4;

            navCompass.dCrc = link_real(shuju, ba_length, 4);
            ba_length += 4;

            navCompass.dCis = link_real(shuju, ba_length, 4);
            ba_length += 4;

            navCompass.dCrs = link_real(shuju, ba_length, 4);
            ba_length += 4;

            navCompass.dCuc = link_real(shuju, ba_length, 4);
            ba_length += 4;

            navCompass.dCus = link_real(shuju, ba_length, 4);
            ba_length += 4;

            navCompass.dOmega = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navCompass.dW = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navCompass.dI = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navCompass.dOmegaDot = link_real(shuju, ba_length, 4) * Math.PI;
            ba_length += 4;

            navCompass.dIdot = link_real(shuju, ba_length, 4) * Math.PI;
            ba_length += 4;

            // One big-endian 16-bit word packs health in bit 0, IODC in bits 1 to 5 and IODE in
            // bits 6 to 10; for 0x0043 this gives health 1, IODC 1 and IODE 1.
            Temp_ULONG = (uint)((shuju[ba_length] << 8) + shuju[ba_length + 1]);
            ba_length += 2;

            navCompass.iSatHealth = (byte)(Temp_ULONG & 0x00000001);
            navCompass.dIODC = (byte)((Temp_ULONG & 0x0000003E) >> 1);
            navCompass.iIODE = (byte)((Temp_ULONG & 0x000007c0) >> 6);

            tempValue = ((uint)shuju[ba_length] << 24) + ((uint)shuju[ba_length + 1] << 16) + ((uint)shuju[ba_length + 2] << 8) + ((uint)shuju[ba_length + 3]);
            ba_length += 4;

            // Both group delays come from one 32-bit word; bits 4 to 13 give TGD in units of 1e-10
            // and bits 14 to 23 give TGD2 in units of 1e-9.
            navCompass.dTGD = ((tempValue & 0x00003FF0) >> 4) * Math.Pow(10, -10);
            navCompass.dTGD2 = ((tempValue & 0x00FFC000) >> 14) * Math.Pow(10, -9);

            // Reference time pairs the shifted week with the shifted Toc from above.
            navCompass.referenceTime = new GPSData.GPStime((int)navCompass.lWeek, navCompass.lToc);

            // The fields take 118 bytes from the subrecord byte on, so this check passes only when
            // mess_length is 118; on a mismatch the record is dropped and the flag is left unset.
            if (ba_length - 1 != mess_length + i + 1 + jishu)
            { return false; }

            _cmpnav.Add(navCompass);
            _bIs_30033Finished = true;
            return true;
        }

        /// <summary>
        /// Uses the same cursor start as the Compass decoder and the same length check pattern, but
        /// compares the cursor itself rather than cursor minus one.
        /// </summary>
        public bool GLONASS_Ephemeris_decode(uint mess_length, uint jishu, uint i, byte[] shuju)
        {
            byte status_m, status_p, status_n, n;
            GPSData.GLONav navGLONASS;
            double dTime;
            int ba_length;
            uint sTemp_n, sTemp_tko;

            navGLONASS = new GPSData.GLONav();
            ba_length = (int)(i + jishu) + 2;
            ba_length++;

            navGLONASS.prn = shuju[ba_length++];
            // The PRN byte is incremented, so a raw 0 is stored as 1.
            navGLONASS.prn++;

            sTemp_n = ((uint)shuju[ba_length] << 8) + shuju[ba_length + 1];
            ba_length += 2;

            // Big-endian day count and seconds value, both combined into the reference time
            // further down.
            sTemp_tko = (uint)(shuju[ba_length] << 24) + (uint)(shuju[ba_length + 1] << 16) + (uint)(shuju[ba_length + 2] << 8) + (uint)shuju[ba_length + 3];
            ba_length += 4;

            navGLONASS.TauN = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navGLONASS.GammaN = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navGLONASS.Tk = (uint)((shuju[ba_length] << 24) + (shuju[ba_length + 1] << 16) + (shuju[ba_length + 2] << 8) + (shuju[ba_length + 3]));
            ba_length += 4;

            navGLONASS.x = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navGLONASS.u = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navGLONASS.xls = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navGLONASS.y = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navGLONASS.v = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navGLONASS.yls = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navGLONASS.z = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navGLONASS.w = link_real(shuju, ba_length, 8);
            ba_length += 8;

            navGLONASS.zls = link_real(shuju, ba_length, 8);
            ba_length += 8;

            // Only the low three bits of this byte count: status is 0 only when they read 110
            // (byte 0x06), and any other pattern, such as 0x07, gives 1.
            status_m = (byte)(shuju[ba_length] & 0x01);
            status_p = (byte)((shuju[ba_length] & 0x02) >> 1);
            status_n = (byte)((shuju[ba_length] & 0x04) >> 2);

            if (status_n == 1 && status_p == 1 && status_m == 0)
            {
                n = 0;
            }
            else
            {
                n = 1;
            }
            ba_length++;

            navGLONASS.status = n;

            // The channel goes through get_buma with width 8 into a signed byte, so it can hold a
            // negative number.
            navGLONASS.channel = (sbyte)get_buma(shuju[ba_length++], 8);
            navGLONASS.rundays = shuju[ba_length++];
            navGLONASS.leapseconds = shuju[ba_length++];
            // Fifteen trailing bytes are skipped unread; the fields then span 119 bytes, so the
            // check below passes only when mess_length is 120.
            ba_length += 8 + 7;

            // Builds a second count in uint arithmetic; for day count 1 and seconds 0, (11682 + 1)
            // * 86400 - 10800 gives 1009400400.
            dTime = (11682u + sTemp_n) * 86400u - 10800u + sTemp_tko;
            // Integer week and seconds within it; 1009400400 gives week 1668 with 594000 seconds
            // left over.
            navGLONASS.referenceTime = new GPSData.GPStime((int)(dTime / 604800), dTime % 604800);

            if (ba_length != mess_length + i + 1 + jishu)
            { return false; }

            // Reached only after the length check passes, so the list holds only fully consumed
            // messages.
            _glonav.Add(navGLONASS);
            _bIs_30032Finished = true;
            return true;
        }
    }
}
