/*
 * Decodes a byte stream of length-prefixed binary frames into satellite observation epochs and
 * orbit records. Bytes are pushed one at a time through ParseByte into a fixed buffer.
 * ParseAllFrame scans for a sync byte, waits until a whole frame is buffered, checks its 24-bit
 * CRC and hands it to DecodeFrame. DecodeFrame dispatches on the 12-bit message number to
 * DecodeObs or DecodeEphemeris. Those decoders read fields from a '0'/'1' string built by
 * GetRawBitString, append results to internal lists and raise the matching _bIs_ flag. Callers
 * poll the flags and drain the lists with the Get methods, which clear both list and flag.
 */
using GPSData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BRANOVO
{
    public class TaidouDecoder
    {
        /// <summary>
        /// Angle fields in DecodeEphemeris are multiplied by this after their power-of-two scale.
        /// </summary>
        public const double PI = 3.1415926535898;
        /// <summary>
        /// pi/2常数
        /// </summary>
        public const double PI_2 = PI / 2.0;

        /// <summary>
        /// 一分钟秒数
        /// </summary>
        public const int SEC_OF_MIN = 60;
        /// <summary>
        /// 一个小时秒数
        /// </summary>
        public const int SEC_OF_HOUR = SEC_OF_MIN * 60;
        /// <summary>
        /// 一天秒数
        /// </summary>
        public const int SEC_OF_DAY = SEC_OF_HOUR * 24;
        /// <summary>
        /// 一周秒数
        /// </summary>
        public const int SEC_OF_WEEK = SEC_OF_DAY * 7;

        /// <summary>
        /// 1980年1月6日的儒略日
        /// </summary>
        public const double JD_19800106 = 2444244.5;
        /// <summary>
        /// 2006年1月1日的儒略日
        /// </summary>
        public const double JD_20060101 = 2453736.5;

        /// <summary>
        /// Scale factors named by exponent: NUM_2Pk is 2 to the k and NUM_2Nk is 2 to the minus k;
        /// decoded integer fields are multiplied by these to get their values.
        /// </summary>
        public const double NUM_2P3 = 8.0;
        public const double NUM_2P4 = 16.0;
        public const double NUM_2P6 = 64.0;
        public const double NUM_2P11 = 2048.0;
        public const double NUM_2P12 = 4096.0;
        public const double NUM_2P14 = 16384.0;
        public const double NUM_2P15 = 32768.0;
        public const double NUM_2P16 = 65536.0;
        public const double NUM_2P17 = 131072.0;
        public const double NUM_2P24 = 16777216.0;
        public const double NUM_2P26 = 67108864.0;
        public const double NUM_2P28 = 268435456.0;
        public const double NUM_2P32 = 4294967296.0;
        public const double NUM_2P60 = 1152921504606847000.0;
        public const double NUM_2N0 = 1.0;
        public const double NUM_2N5 = 0.03125;
        public const double NUM_2N6 = 0.015625;
        public const double NUM_2N11 = 0.00048828125;
        public const double NUM_2N19 = 0.0000019073486328125;
        public const double NUM_2N20 = 0.00000095367431640625;
        public const double NUM_2N21 = 0.000000476837158203125;
        public const double NUM_2N23 = 0.000000119209289550781;
        public const double NUM_2N24 = 0.0000000596046447753906;
        public const double NUM_2N27 = 0.00000000745058059692383;
        public const double NUM_2N29 = 0.00000000186264514923096;
        public const double NUM_2N30 = 0.000000000931322574615479;
        public const double NUM_2N31 = 0.000000000465661287307739;
        public const double NUM_2N32 = 0.000000000232830643653869;
        public const double NUM_2N33 = 0.000000000116415321826935;
        public const double NUM_2N38 = 3.63797880709171E-12;
        public const double NUM_2N43 = 0.000000000000113686837721616;
        public const double NUM_2N50 = 0.000000000000000888178419700125;
        public const double NUM_2N55 = 0.0000000000000000277555756156289;
        public const double NUM_2N66 = 0.000000000000000000013552527156068800;

        /// <summary>
        /// Generator polynomial for InitCRC24Table; it is above 2^24, so bit 24 is set, and only
        /// the low 24 bits of any result are kept.
        /// </summary>
        public const UInt64 POLY24 = 25578747;
        /// <summary>
        /// Set when a decoder appends to the matching list and cleared by the matching Get method:
        /// 3001 for epochs, 30031 for LstNavData, 30033 for LstCMPNav, 30032 by GetGLONdatas.
        /// </summary>
        public bool _bIs_3001Finished;
        public bool _bIs_30031Finished;
        public bool _bIs_30032Finished;
        public bool _bIs_30033Finished;
        /// <summary>
        /// Epochs queued by DecodeObs until GetGNSSEpochdatas drains them.
        /// </summary>
        private List<GPSData.EpochObserv> GNSSEpochObserv;

        private List<NavData> LstNavData;
        private List<GLONav> LstGLONav;
        private List<CMPNav> LstCMPNav;
        /// <summary>
        /// Receive buffer of 60000 bytes; valid data occupies indices 0 to AllFrameNumber - 1.
        /// </summary>
        byte[] PackData;
        /// <summary>
        /// Count of bytes held in PackData, which is also the index where the next byte is written.
        /// </summary>
        private int AllFrameNumber;
        /// <summary>
        /// Bytes before this index are known not to start a frame; ParseAllFrame restarts its scan
        /// here and ParseByte drops everything before it when compacting.
        /// </summary>
        private int FirstIndex;
        /// <summary>
        /// Scan position shared with DecodeFrame and both decoders, which read the frame starting
        /// at this index.
        /// </summary>
        private int FrameIndex;
        // 电文长度
        private int FrameLen;
        /// <summary>
        /// Copy of the current frame, header through CRC.
        /// </summary>
        private byte[] UnpackByte;

        /// <summary>
        /// The three CRC bytes carried at the end of the frame.
        /// </summary>
        private byte[] ChkSum;
        /// <summary>
        /// CRC computed over the frame's header and payload.
        /// </summary>
        private byte[] _data;
        /// <summary>
        /// Time of the last stored epoch; DecodeObs rejects epochs that are not later than it.
        /// </summary>
        private GPSData.GPStime LastEpochTime;

        /// <summary>
        /// A frame is decoded on the call that delivers its last CRC byte, because every byte
        /// triggers a rescan.
        /// </summary>
        public void ParseByte(byte ReadByt)
        {
            // When the buffer is nearly full, bytes before FirstIndex are discarded by shifting
            // the rest down; e.g. FirstIndex 59000 leaves 999 bytes at indices 0 to 998.
            if (AllFrameNumber == 59999)
            {
                AllFrameNumber = 59999 - FirstIndex;
                for (int i = 0; i < AllFrameNumber; i++)
                {
                    PackData[i] = PackData[FirstIndex + i];
                }
                FirstIndex = 0;
            }
            PackData[AllFrameNumber] = ReadByt;
            AllFrameNumber++;
            ParseAllFrame();
        }

        /// <summary>
        /// Returns when not enough bytes remain, leaving a partial frame buffered for later calls.
        /// </summary>
        private void ParseAllFrame()
        {
            FrameIndex = FirstIndex;
            while (FrameIndex < AllFrameNumber)
            {
                // Stops when six or fewer bytes remain past the scan position; they are checked
                // again on a later call.
                if (FrameIndex >= AllFrameNumber - 6)
                {
                    return;
                }
                // A frame starts with byte 211 followed by a byte whose top six bits are zero;
                // anything else is skipped and FirstIndex moves past it.
                if (PackData[FrameIndex] != 211 || PackData[FrameIndex + 1] >> 2 != 0)
                {
                    FirstIndex = FrameIndex + 1;
                    FrameLen = 0;
                }
                else
                {
                    // Payload length is the 10 bits formed by the low two bits of the second byte
                    // and all of the third; e.g. 0x01, 0x2C gives 300, so the whole frame is 306
                    // bytes: 3 header, payload, 3 CRC.
                    FrameLen = (PackData[FrameIndex + 1] & 3) * 256 + PackData[FrameIndex + 2];
                    // Incomplete frame: FirstIndex is left at the sync byte so the frame is
                    // retried when its remaining bytes arrive.
                    if (AllFrameNumber - FrameIndex < FrameLen + 6)
                    {
                        return;
                    }
                    UnpackByte = new byte[FrameLen + 6];
                    Array.Copy(PackData, FrameIndex, UnpackByte, 0, FrameLen + 6);
                    // The CRC covers the three header bytes plus the payload, FrameLen + 3 bytes,
                    // and is compared with the frame's last three bytes.
                    _data = CalcCRC24(UnpackByte, FrameLen + 3);
                    ChkSum[0] = UnpackByte[UnpackByte.Length - 3];
                    ChkSum[1] = UnpackByte[UnpackByte.Length - 2];
                    ChkSum[2] = UnpackByte[UnpackByte.Length - 1];
                    // DecodeFrame runs only after the CRC matches; a message number it does not
                    // handle is treated like a bad CRC, and the scan moves on by one byte.
                    if (isCRCValid(_data, ChkSum) && DecodeFrame())
                    {
                        // On success, everything up to the end of the frame, including skipped
                        // bytes before it, is dropped by shifting the rest to index 0.
                        int num = FrameIndex + FrameLen + 6;
                        for (int i = 0; i < AllFrameNumber - num; i++)
                        {
                            PackData[i] = PackData[num + i];
                        }
                        AllFrameNumber -= num;
                        FirstIndex = 0;
                        if (AllFrameNumber < 6)
                        {
                            return;
                        }
                        // Set to -1 so the increment below restarts the scan at index 0 of the
                        // compacted buffer.
                        FrameIndex = FirstIndex - 1;
                    }
                    else
                    {
                        // The next scan starts one byte later, so a 211 inside this rejected frame
                        // can still be found as a start.
                        FirstIndex = FrameIndex + 1;
                    }
                }
                FrameIndex++;
            }
        }

        /// <summary>
        /// The message number is the first 12 bits of the payload; e.g. payload bytes 0xBB 0x90
        /// give 0xBB90 &gt;&gt; 4 = 3001. Returns true only for 3001 and 3003; 3002 and every other
        /// number return false.
        /// </summary>
        private bool DecodeFrame()
        {
            bool result = false;
            int MsgType = (PackData[FrameIndex + 3] * 256 + PackData[FrameIndex + 4]) >> 4;
            switch (MsgType)
            {
                case 3001:
                    DecodeObs();
                    result = true;
                    break;
                case 3002:
                    break;
                case 3003:
                    DecodeEphemeris();
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Decodes an observation message: a 73-bit header (message number, a 12-bit field not
        /// read, 10-bit week, 30-bit time of week, 9 skipped bits), then one 122-bit record per
        /// satellite.
        /// </summary>
        public int DecodeObs()
        {
            // The bit string covers the payload only, starting after the 3-byte header.
            string BitData = GetRawBitString(PackData, FrameIndex + 3, FrameLen);
            int pos = 12;
            pos += 12;
            // Padding with '0' reads a field as unsigned; fields padded with their own first bit,
            // as phaseRangeDiff and doppler are, become sign-extended two's complement values.
            int Week = Convert.ToInt32(BitData.Substring(pos, 10).PadLeft(32, '0'), 2);
            pos += 10;
            uint TimeOfWeek = Convert.ToUInt32(BitData.Substring(pos, 30).PadLeft(32, '0'), 2);
            pos += 30;
            pos += 5;
            pos++;
            pos += 3;

            List<GPSData.CmpObsev> CmpObsevList = new List<GPSData.CmpObsev>();
            List<GPSData.GpsObsev> GpsObsevList = new List<GPSData.GpsObsev>();
            // Leftover bits shorter than one record, such as padding to a byte boundary, are
            // ignored.
            while (pos <= BitData.Length - 122)
            {
                int prn = Convert.ToInt32(BitData.Substring(pos, 8).PadLeft(32, '0'), 2);
                pos += 8;
                int codeIndicator = BitData[pos] - 48;
                pos++;
                uint pseudoRangeMod = Convert.ToUInt32(BitData.Substring(pos, 24).PadLeft(32, '0'), 2);
                pos += 24;
                // e.g. a 28-bit field starting with '1' is padded with '1's to 32 bits, so
                // Convert.ToInt32 yields a negative number.
                int phaseRangeDiff = Convert.ToInt32(BitData.Substring(pos, 28).PadLeft(32, BitData[pos]), 2);
                pos += 28;
                uint pseudoRangeAmb = Convert.ToUInt32(BitData.Substring(pos, 8).PadLeft(32, '0'), 2);
                pos += 8;
                int cnr = Convert.ToInt32(BitData.Substring(pos, 8).PadLeft(32, '0'), 2);
                pos += 8;
                long doppler = Convert.ToInt64(BitData.Substring(pos, 38).PadLeft(64, BitData[pos]), 2);
                pos += 38;
                pos += 7;

                // PRNs up to 160 are stored as GPS observations; larger ones go to the Cmp list
                // with 160 subtracted, e.g. 161 becomes 1.
                if (prn < 161)
                {
                    GPSData.GpsObsev gpsObs = new GPSData.GpsObsev();
                    gpsObs.Prn = (short)prn;
                    double L1 = 0d;
                    if (codeIndicator != 0)
                    {
                        // The code indicator picks P1 or C1 as the target. Example: mod 1000000
                        // and ambiguity 70 give 20000 + 20985472.06 = 21005472.06.
                        gpsObs.P1 = pseudoRangeMod * 0.02 + pseudoRangeAmb * 299792.458;
                        // The phase range is the pseudorange plus a signed correction in 0.0005
                        // steps; it is then divided by the per-system constant below.
                        L1 = gpsObs.P1 + phaseRangeDiff * 0.0005;
                    }
                    else
                    {
                        gpsObs.C1 = pseudoRangeMod * 0.02 + pseudoRangeAmb * 299792.458;
                        L1 = gpsObs.C1 + phaseRangeDiff * 0.0005;
                    }
                    L1 /= 0.19029367279836487;
                    gpsObs.L1 = L1;
                    // Doppler is stored in steps of 0.0001.
                    gpsObs.D1 = doppler * 0.0001;
                    // cnr is in steps of 0.25 dB-Hz, so 47 gives 11.75.
                    gpsObs.S1 = cnr / 4.0;
                    GpsObsevList.Add(gpsObs);
                }
                else
                {
                    GPSData.CmpObsev cmpObs = new GPSData.CmpObsev();
                    // Cmp records use the same field scales as GPS; only the PRN offset and the
                    // phase divisor differ.
                    prn -= 160;
                    cmpObs.Prn = (short)prn;
                    double L1 = 0d;
                    if (codeIndicator != 0)
                    {
                        cmpObs.P1 = pseudoRangeMod * 0.02 + pseudoRangeAmb * 299792.458;
                        L1 = cmpObs.P1 + phaseRangeDiff * 0.0005;
                    }
                    else
                    {
                        cmpObs.C1 = pseudoRangeMod * 0.02 + pseudoRangeAmb * 299792.458;
                        L1 = cmpObs.C1 + phaseRangeDiff * 0.0005;
                    }
                    L1 /= 0.19203948631027648;
                    cmpObs.L1 = L1;
                    cmpObs.D1 = doppler * 0.0001;
                    cmpObs.S1 = cnr / 4.0;
                    CmpObsevList.Add(cmpObs);
                }
            }

            GPSData.EpochObserv observed = new GPSData.EpochObserv();
            if (CmpObsevList.Count > 0)
            {
                observed.Cmp.CmpObsevN = CmpObsevList.ToArray();
                // Week gets 1024 added. Time of week is integer-divided by 1000 before becoming a
                // double, so the remainder is dropped: 345600500 gives 345600.
                observed.Cmp.Gpstime = new GPSData.GPStime(Week + 1024, (double)((int)TimeOfWeek / 1000));
            }
            if (GpsObsevList.Count > 0)
            {
                observed.Gps.GpsObsevN = GpsObsevList.ToArray();
                observed.Gps.Gpstime = new GPSData.GPStime(Week + 1024, (double)((int)TimeOfWeek / 1000));
            }
            // An epoch without any records is not stored, yet it returns 1 like a stored one.
            if (CmpObsevList.Count <= 0 && GpsObsevList.Count <= 0)
            {
                return 1;
            }
            observed.EpochTime = new GPSData.GPStime(Week + 1024, (double)((int)TimeOfWeek / 1000));
            observed.Gps.obsnum = GpsObsevList.Count;
            observed.Cmp.obsnum = CmpObsevList.Count;
            // Uses GPStime subtraction. An epoch not later than the last stored one (difference
            // below 1e-7) is dropped and -1 is returned, so a repeated frame does not add a
            // duplicate epoch.
            if (observed.EpochTime - LastEpochTime < 1e-07)
            {
                return -1;
            }
            // Store the epoch, raise the flag and remember its time for the next duplicate check.
            GNSSEpochObserv.Add(observed);
            _bIs_3001Finished = true;
            LastEpochTime = new GPSData.GPStime(Week + 1024, (double)((int)TimeOfWeek / 1000));
            return 1;
        }

        /// <summary>
        /// Decodes an orbit message: after the 12-bit message number come 474-bit satellite
        /// records. The record count is payload bytes divided by 59; e.g. a 61-byte payload (12 +
        /// 474 bits rounded up to bytes) gives 1.
        /// </summary>
        public int DecodeEphemeris()
        {
            string BitData = GetRawBitString(PackData, FrameIndex + 3, FrameLen);
            int pos = 0;
            pos += 12;
            int SatCount = FrameLen / 59;
            for (int n = 0; n < SatCount; n++)
            {
                int prn = Convert.ToUInt16(BitData.Substring(pos, 8).PadLeft(16, '0'), 2);
                pos += 8;
                int week = Convert.ToUInt16(BitData.Substring(pos, 10).PadLeft(16, '0'), 2);
                pos += 10;
                int ura = Convert.ToUInt16(BitData.Substring(pos, 4).PadLeft(16, '0'), 2);
                pos += 4;
                // Signed fields shorter than their target type are sign-extended by padding with
                // their own first bit.
                int idot = Convert.ToInt16(BitData.Substring(pos, 14).PadLeft(16, BitData[pos]), 2);
                pos += 14;
                int iode = Convert.ToUInt16(BitData.Substring(pos, 8).PadLeft(16, '0'), 2);
                pos += 8;
                int toc = Convert.ToInt32(BitData.Substring(pos, 16).PadLeft(32, '0'), 2);
                pos += 16;
                int af2 = Convert.ToInt16(BitData.Substring(pos, 8).PadLeft(16, BitData[pos]), 2);
                pos += 8;
                int af1 = Convert.ToInt32(BitData.Substring(pos, 16).PadLeft(32, BitData[pos]), 2);
                pos += 16;
                int af0 = Convert.ToInt32(BitData.Substring(pos, 22).PadLeft(32, BitData[pos]), 2);
                pos += 22;
                uint iodc = Convert.ToUInt32(BitData.Substring(pos, 10).PadLeft(32, '0'), 2);
                pos += 10;
                int crs = Convert.ToInt32(BitData.Substring(pos, 16).PadLeft(32, BitData[pos]), 2);
                pos += 16;
                int deltaN = Convert.ToInt32(BitData.Substring(pos, 16).PadLeft(32, BitData[pos]), 2);
                pos += 16;
                // A full 32-character string needs no padding: Convert.ToInt32 with base 2 reads
                // it as two's complement, so values with a leading '1' come out negative.
                int m0 = Convert.ToInt32(BitData.Substring(pos, 32), 2);
                pos += 32;
                int cuc = Convert.ToInt32(BitData.Substring(pos, 16).PadLeft(32, BitData[pos]), 2);
                pos += 16;
                // Eccentricity and sqrtA are read as unsigned 32-bit values.
                uint eccentricity = Convert.ToUInt32(BitData.Substring(pos, 32), 2);
                pos += 32;
                int cus = Convert.ToInt32(BitData.Substring(pos, 16).PadLeft(32, BitData[pos]), 2);
                pos += 16;
                uint sqrtA = Convert.ToUInt32(BitData.Substring(pos, 32), 2);
                pos += 32;
                uint toe = Convert.ToUInt32(BitData.Substring(pos, 16).PadLeft(32, '0'), 2);
                pos += 16;
                int cic = Convert.ToInt32(BitData.Substring(pos, 16).PadLeft(32, BitData[pos]), 2);
                pos += 16;
                int omega0 = Convert.ToInt32(BitData.Substring(pos, 32), 2);
                pos += 32;
                int cis = Convert.ToInt32(BitData.Substring(pos, 16).PadLeft(32, BitData[pos]), 2);
                pos += 16;
                int i0 = Convert.ToInt32(BitData.Substring(pos, 32), 2);
                pos += 32;
                // This crc is an orbit correction term, not the frame checksum.
                int crc = Convert.ToInt32(BitData.Substring(pos, 16).PadLeft(32, BitData[pos]), 2);
                pos += 16;
                int omega = Convert.ToInt32(BitData.Substring(pos, 32), 2);
                pos += 32;
                int omegaDot = Convert.ToInt32(BitData.Substring(pos, 24).PadLeft(32, BitData[pos]), 2);
                pos += 24;
                int tgd = Convert.ToInt32(BitData.Substring(pos, 8).PadLeft(32, BitData[pos]), 2);
                pos += 8;
                int health = Convert.ToInt32(BitData.Substring(pos, 6).PadLeft(32, '0'), 2);
                pos += 6;

                // Same PRN split as observations: up to 160 goes to LstNavData, above 160 to
                // LstCMPNav with 160 subtracted.
                if (prn <= 160)
                {
                    GPSData.NavData nav = new GPSData.NavData();
                    nav.ulPRN = (ulong)prn;
                    // Each integer is scaled by a power of two; angle terms are also multiplied by
                    // PI.
                    nav.dAf0 = Convert.ToDouble(af0) * NUM_2N31;
                    nav.dAf1 = Convert.ToDouble(af1) * NUM_2N43;
                    nav.dAf2 = Convert.ToDouble(af2) * NUM_2N55;
                    nav.dCic = Convert.ToDouble(cic) * NUM_2N29;
                    nav.dCis = cis * NUM_2N29;
                    nav.dCrc = crc * NUM_2N5;
                    nav.dCrs = crs * NUM_2N5;
                    nav.dCuc = cuc * NUM_2N29;
                    nav.dCus = cus * NUM_2N29;
                    // e.g. deltaN 1000 gives 1000 × 2^-43 × PI.
                    nav.dDlta_N = deltaN * NUM_2N43 * PI;
                    nav.dE = eccentricity * NUM_2N33;
                    nav.dIdot = idot * NUM_2N43 * PI;
                    nav.dI = i0 * NUM_2N31 * PI;
                    nav.dIODC = Convert.ToUInt16(iodc);
                    nav.iIODE = iode;
                    nav.dM0 = m0 * NUM_2N31 * PI;
                    nav.dOmegaDot = omegaDot * NUM_2N43 * PI;
                    nav.dOmega = omega0 * NUM_2N31 * PI;
                    nav.dSqr_A = sqrtA * NUM_2N19;
                    nav.dTGD = tgd * NUM_2N31;
                    // Times are in steps of 16: toc or toe 450 becomes 7200.
                    nav.lToc = Convert.ToUInt32(toc) * NUM_2P4;
                    nav.lToe = Convert.ToUInt32(toe) * NUM_2P4;
                    nav.dSatPrec = Convert.ToUInt16(ura);
                    nav.dW = omega * NUM_2N31 * PI;
                    nav.iSatHealth = health;
                    // The week offset here is 1024; the Cmp branch below adds 1356 instead.
                    nav.lWeek = week + 1024;
                    nav.ulRefWeek = (ulong)(week + 1024);
                    // The reference time is built from the adjusted week and the scaled toe.
                    nav.referenceTime = new GPSData.GPStime((int)nav.ulRefWeek, nav.lToe);
                    LstNavData.Add(nav);
                    _bIs_30031Finished = true;
                }
                else
                {
                    GPSData.CMPNav nav = new GPSData.CMPNav();
                    nav.ulPRN = (ulong)(prn - 160);
                    nav.dAf0 = Convert.ToDouble(af0) * NUM_2N31;
                    nav.dAf1 = Convert.ToDouble(af1) * NUM_2N43;
                    nav.dAf2 = Convert.ToDouble(af2) * NUM_2N55;
                    nav.dCic = Convert.ToDouble(cic) * NUM_2N29;
                    nav.dCis = cis * NUM_2N29;
                    nav.dCrc = crc * NUM_2N5;
                    nav.dCrs = crs * NUM_2N5;
                    nav.dCuc = cuc * NUM_2N29;
                    nav.dCus = cus * NUM_2N29;
                    nav.dDlta_N = deltaN * NUM_2N43 * PI;
                    nav.dE = eccentricity * NUM_2N33;
                    nav.dIdot = idot * NUM_2N43 * PI;
                    nav.dI = i0 * NUM_2N31 * PI;
                    nav.dIODC = Convert.ToUInt16(iodc);
                    nav.iIODE = iode;
                    nav.dM0 = m0 * NUM_2N31 * PI;
                    nav.dOmegaDot = omegaDot * NUM_2N43 * PI;
                    nav.dOmega = omega0 * NUM_2N31 * PI;
                    nav.dSqr_A = sqrtA * NUM_2N19;
                    nav.dTGD = tgd * NUM_2N31;
                    nav.lToc = Convert.ToUInt32(toc) * NUM_2P4;
                    nav.lToe = Convert.ToUInt32(toe) * NUM_2P4;
                    nav.dSatPrec = Convert.ToUInt16(ura);
                    nav.dW = omega * NUM_2N31 * PI;
                    nav.iSatHealth = Convert.ToUInt16(health);
                    // The Cmp week offset is 1356, so a raw week of 0 becomes 1356.
                    nav.lWeek = week + 1356;
                    nav.ulRefWeek = (ulong)(week + 1356);
                    nav.referenceTime = new GPSData.GPStime((int)nav.ulRefWeek, nav.lToe);
                    LstCMPNav.Add(nav);
                    _bIs_30033Finished = true;
                }
            }
            return 1;
        }

        /// <summary>
        /// Expands bytes into '0'/'1' characters, eight per byte, most significant bit first; e.g.
        /// 0x05 becomes "00000101". Returns an empty string if the range runs past the array or
        /// starts below zero.
        /// </summary>
        public static string GetRawBitString(byte[] raw_data, int startIndex, int length)
        {
            StringBuilder BitString = new StringBuilder();
            if (startIndex + length > raw_data.Length)
            {
                return BitString.ToString();
            }
            if (startIndex < 0)
            {
                return BitString.ToString();
            }
            for (int IndexByte = startIndex; IndexByte < startIndex + length; IndexByte++)
            {
                byte OneByte = raw_data[IndexByte];
                BitString.Append(Convert.ToString(OneByte, 2).PadLeft(8, '0'));
            }
            return BitString.ToString();
        }

        /// <summary>
        /// 读取二进制文件
        /// </summary>
        public byte[] ReadBytes(string fPath)
        {
            // Reads the whole file into one array; the encoding given to BinaryReader does not
            // affect raw byte reads.
            FileStream stream = new FileStream(fPath, FileMode.Open, FileAccess.Read);
            BinaryReader reader = new BinaryReader(stream, Encoding.Default);
            byte[] ReturnByte = new byte[stream.Length];
            reader.Read(ReturnByte, 0, (int)stream.Length);
            stream.Close();
            reader.Close();
            return ReturnByte;
        }

        /// <summary>
        /// 校验传入的二进制数组是否与CRC校验码相符
        /// </summary>
        /// <param name="crc1"></param>
        /// <param name="crc2"></param>
        /// <returns></returns>
        public bool isCRCValid(byte[] crc1, byte[] crc2)
        {
            // Returns true only if both arrays hold exactly three bytes and they match byte for
            // byte.
            bool isValid = true;
            if (crc1.Length != 3)
            {
                return false;
            }
            if (crc2.Length != 3)
            {
                return false;
            }
            for (int i = 0; i < 3; i++)
            {
                if (crc1[i] != crc2[i])
                {
                    isValid = false;
                    break;
                }
            }
            return isValid;
        }

        /// <summary>
        /// Builds the 256-entry table for a byte-wise 24-bit CRC. Entries at 1, 2, 4 up to 128 are
        /// the polynomial shifted left and reduced when bit 24 is set. Every other entry is the XOR
        /// of the highest power-of-two entry below it and the entry for the remaining bits; e.g.
        /// table[5] = table[4] ^ table[1].
        /// </summary>
        private static void InitCRC24Table(ulong[] crcTable)
        {
            crcTable[0] = 0UL;
            crcTable[1] = POLY24;
            ulong crc = POLY24;
            for (uint i = 2u; i < 256u; i *= 2u)
            {
                crc <<= 1;
                if ((crc & 16777216ul) == 16777216ul)
                {
                    crc ^= POLY24;
                }
                for (uint j = 0u; j < i; j++)
                {
                    crcTable[i + j] = crcTable[j] ^ crc;
                }
            }
        }

        /// <summary>
        /// Computes the CRC of the first length bytes of data, starting from zero. The result comes
        /// back as three bytes, high byte first.
        /// </summary>
        private static byte[] CalcCRC24(byte[] data, int length)
        {
            // The array is new on each call, so the check below is always true and the table is
            // rebuilt every time.
            ulong[] crcTable = new ulong[256];
            byte[] ret = new byte[3];
            ulong crc = 0UL;
            if (crcTable[1] == 0UL)
            {
                InitCRC24Table(crcTable);
            }
            int i = 0;
            while (length-- != 0)
            {
                // The table index is the next data byte XOR bits 16 to 23 of the running value.
                // Higher bits build up in the ulong but never feed back into bits 16 to 23, and
                // the 24-bit mask below removes them.
                crc = crc << 8 ^ crcTable[data[i] ^ (byte)(crc >> 16)];
                i++;
            }
            ret[0] = (byte)((crc & 16777215ul) >> 16 & 255ul);
            ret[1] = (byte)((crc & 16777215ul) >> 8 & 255ul);
            ret[2] = (byte)(crc & 16777215ul & 255ul);
            return ret;
        }

        /// <summary>
        /// Each Get method returns everything queued so far, then clears the list and its flag, so
        /// every item is handed out once.
        /// </summary>
        public GPSData.EpochObserv[] GetGNSSEpochdatas()
        {
            GPSData.EpochObserv[] GNSSEpochN = GNSSEpochObserv.ToArray();
            GNSSEpochObserv.Clear();
            _bIs_3001Finished = false;
            return GNSSEpochN;
        }

        /// <summary>
        /// Drains the orbit records that DecodeEphemeris stored for PRNs up to 160.
        /// </summary>
        public GPSData.NavData[] GetGPSNdatas()
        {
            GPSData.NavData[] GPSNdata = LstNavData.ToArray();
            LstNavData.Clear();
            _bIs_30031Finished = false;
            return GPSNdata;
        }

        public GPSData.GLONav[] GetGLONdatas()
        {
            GPSData.GLONav[] GLONdata = LstGLONav.ToArray();
            LstGLONav.Clear();
            _bIs_30032Finished = false;
            return GLONdata;
        }

        /// <summary>
        /// Drains the Cmp orbit records, whose PRNs already have 160 subtracted.
        /// </summary>
        public GPSData.CMPNav[] GetCMPNdatas()
        {
            GPSData.CMPNav[] CMPNdata = LstCMPNav.ToArray();
            LstCMPNav.Clear();
            _bIs_30033Finished = false;
            return CMPNdata;
        }

        /// <summary>
        /// LastEpochTime starts at 1980-01-06 so that the first decoded epoch passes the duplicate
        /// check in DecodeObs.
        /// </summary>
        public TaidouDecoder()
        {
            GNSSEpochObserv = new List<GPSData.EpochObserv>();
            LstNavData = new List<GPSData.NavData>();
            LstGLONav = new List<GPSData.GLONav>();
            LstCMPNav = new List<GPSData.CMPNav>();
            PackData = new byte[60000];
            ChkSum = new byte[3];
            LastEpochTime = new GPSData.GPStime(1980, 1, 6, 0, 0, 0.0);
        }
    }
}
