/*
 * Decodes a byte stream of binary frames that begin with the sync bytes 0xB5 0x62 into GNSS
 * observation epochs and GPS, BeiDou and GLONASS ephemerides. Bytes enter UbloxBuffer through
 * ParseByte or ParseByteArray. Type_B5_62 then scans the buffer for complete frames, verifies
 * their checksums, and passes class 2 messages to DecodeObs (id 0x15) or DecodeNav (id 0x13).
 * DecodeNav gathers subframes for each satellite in static caches until a full set is held,
 * decodes the set, and appends the result to a list unless an equal entry is already there.
 * Callers poll the _bIs flags and drain results with the Get methods. GPS week resolution and
 * GLONASS timing read the static epoch and week set by the latest DecodeObs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using GPSData;
namespace BRANOVO
{
    /// <summary>
    /// The caches, epoch and week are static, so every instance of the decoder shares them. The
    /// byte buffer, scan indices and result lists belong to each instance.
    /// </summary>
    public class UBlox8TDecoder
    {
        /// <summary>
        /// These are powers of two used as scale factors. The name gives the exponent: P marks a
        /// positive power and N a negative one, so NUM_2P4 is 16 and NUM_2N5 is 1/32.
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
        public const double NUM_2N30 = 9.31322574615479E-10;
        public const double NUM_2N31 = 4.65661287307739E-10;
        public const double NUM_2N32 = 0.000000000232830643653869;
        public const double NUM_2N33 = 0.000000000116415321826935;
        public const double NUM_2N38 = 3.63797880709171E-12;
        public const double NUM_2N43 = 0.000000000000113686837721616;
        public const double NUM_2N50 = 0.000000000000000888178419700125;
        public const double NUM_2N55 = 0.0000000000000000277555756156289;
        public const double NUM_2N66 = 0.0000000000000000000135525271560688;

        /// <summary>
        /// Each flag is set when its decoder adds or confirms a result, and is cleared by the
        /// matching Get method. Observations use 3001, GPS 30031, GLONASS 30032 and BeiDou 30033.
        /// </summary>
        public bool _bIs_3001Finished;
        public bool _bIs_30031Finished;
        public bool _bIs_30032Finished;
        public bool _bIs_30033Finished;

        /// <summary>
        /// The lists collect decoded results until a Get method copies them out and empties them.
        /// The three navigation lists hold no two entries that match on the fields DecodeNav
        /// compares.
        /// </summary>
        List<EpochObserv> EpochObservlist;
        List<NavData> MaxDiff_GPSNavlist;
        List<GLONav> MaxDiff_GLONavlist;
        List<CMPNav> MaxDiff_CMPNavlist;
        /// <summary>
        /// epoch and week record the time of the most recent observation message. DecodeGPSNav uses
        /// week to resolve its 10-bit week, and DecodeGLONav uses both to build its reference time.
        /// </summary>
        static Epoch epoch = default(Epoch);
        public static int week = 0;

        /// <summary>
        /// The outer key is the PRN, with 35 added for BeiDou, so GPS and BeiDou D1 satellites
        /// share one dictionary. The inner key is the subframe number, and each value holds that
        /// subframe's raw words.
        /// </summary>
        static Dictionary<int, Dictionary<int, uint[]>> Cache_GPSPrn_Eph_Dic = new Dictionary<int, Dictionary<int, uint[]>>();
        /// <summary>
        /// Holds BeiDou PRN 1 to 5 separately, keyed by PRN and then by page number 1 to 10.
        /// </summary>
        static Dictionary<int, Dictionary<int, uint[]>> D2_Cache_Eph_Dic = new Dictionary<int, Dictionary<int, uint[]>>();
        static Dictionary<int, byte[]> GLO_Eph_Dic = new Dictionary<int, byte[]>();
        /// <summary>
        /// Holds GLONASS navigation strings, keyed by PRN and then by string number. Each value is
        /// the 10 byte-reordered bytes that DecodeNav builds.
        /// </summary>
        static Dictionary<int, Dictionary<int, byte[]>> Cache_GLOPrn_Eph_Dic = new Dictionary<int, Dictionary<int, byte[]>>();

        /// <summary>
        /// These scale factors are used by the decoders. Most of them equal the matching NUM_
        /// constants written as literals.
        /// </summary>
        static double Gps_2P3 = 8.0;
        static double Gps_2P4 = 16.0;
        static double Gps_2N5 = NUM_2N5;
        static double Gps_2N19 = NUM_2N19;
        static double Gps_2N20 = NUM_2N20;
        static double Gps_2N29 = 1.862645149230957E-09;
        static double Gps_2N31 = 4.656612873077393E-10;
        static double Gps_2N33 = 1.1641532182693481E-10;
        static double Gps_2N43 = 1.1368683772161603E-13;
        static double Gps_2N55 = 2.7755575615628914E-17;
        static double Gps_2N50 = NUM_2N50;
        static double Gps_2N66 = NUM_2N66;
        static double Gps_2N6 = NUM_2N6;
        static double PI = 3.141592653589793;
        static double Scale_2N5 = NUM_2N5;
        static double Scale_2N6 = NUM_2N6;
        static double Scale_2N11 = NUM_2N11;
        static double Scale_2N15 = 3.0517578125E-05;
        static double Scale_2N17 = 7.62939453125E-06;
        static double Scale_2N19 = NUM_2N19;
        static double Scale_2N20 = NUM_2N20;
        static double Scale_2N21 = NUM_2N21;
        static double Scale_2N23 = NUM_2N23;
        static double Scale_2N24 = 5.960464477539063E-08;
        static double Scale_2N27 = 7.450580596923828E-09;
        static double Scale_2N29 = 1.862645149230957E-09;
        static double Scale_2N30 = 9.313225746154785E-10;
        static double Scale_2N31 = 4.656612873077393E-10;
        static double Scale_2N32 = 2.328306436538696E-10;
        static double Scale_2N33 = 1.164153218269348E-10;
        static double Scale_2N35 = 2.91038304567337E-11;
        static double Scale_2N38 = NUM_2N38;
        static double Scale_2N39 = 1.818989403545856E-12;
        static double Scale_2N40 = 9.09494701772928E-13;
        static double Scale_2N43 = NUM_2N43;
        static double Scale_2N48 = 3.552713678800501E-15;
        static double Scale_2N50 = 8.881784197001252E-16;
        static double Scale_2N55 = 2.775557561562891E-17;

        /// <summary>
        /// UbloxBuffer holds bytes not yet consumed, and WriteIndex counts them. NowIndex is the
        /// scan position inside Type_B5_62, and PayloadLength is the payload length of the frame
        /// being examined.
        /// </summary>
        byte[] UbloxBuffer;
        int WriteIndex;
        int PayloadLength;
        int NowIndex;
        byte[] TempArray;

        /// <summary>
        /// The 60000-byte buffer leaves room above the 50000 trim threshold for one 10000-byte
        /// slice from ParseByteArray.
        /// </summary>
        public UBlox8TDecoder()
        {
            EpochObservlist = new List<EpochObserv>();
            MaxDiff_GPSNavlist = new List<NavData>();
            MaxDiff_GLONavlist = new List<GLONav>();
            MaxDiff_CMPNavlist = new List<CMPNav>();
            UbloxBuffer = new byte[60000];
            TempArray = new byte[3];
        }
        /// <summary>
        /// Returns every epoch gathered since the last call and empties the list, so each epoch is
        /// handed out once. The GPS, GLONASS and BeiDou getters below follow the same pattern.
        /// </summary>
        public EpochObserv[] GetGNSSEpochdatas()
        {
            EpochObserv[] EpochDatas = EpochObservlist.ToArray();
            EpochObservlist.Clear();
            _bIs_3001Finished = false;
            return EpochDatas;
        }
        public NavData[] GetGPSNdatas()
        {
            NavData[] NavDatas = MaxDiff_GPSNavlist.ToArray();
            MaxDiff_GPSNavlist.Clear();
            _bIs_30031Finished = false;
            return NavDatas;
        }
        public GLONav[] GetGLONdatas()
        {
            GLONav[] _data = MaxDiff_GLONavlist.ToArray();
            MaxDiff_GLONavlist.Clear();
            _bIs_30032Finished = false;
            return _data;
        }
        public CMPNav[] GetCMPNdatas()
        {
            CMPNav[] NavDatas = MaxDiff_CMPNavlist.ToArray();
            MaxDiff_CMPNavlist.Clear();
            _bIs_30033Finished = false;
            return NavDatas;
        }
        /// <summary>
        /// Appends one byte and then rescans the whole buffer, so a frame is decoded as soon as its
        /// last checksum byte arrives.
        /// </summary>
        public void ParseByte(byte ReadByt)
        {
            UbloxBuffer[WriteIndex] = ReadByt;
            WriteIndex++;
            // Past 50000 bytes, the oldest 30000 are dropped. For example, a WriteIndex of 50001
            // moves 20001 bytes down and leaves WriteIndex at 20001.
            if (WriteIndex > 50000)
            {
                for (int i = 0; i < WriteIndex - 30000; i++)
                {
                    UbloxBuffer[i] = UbloxBuffer[30000 + i];
                }
                WriteIndex -= 30000;
            }
            Type_B5_62();
        }
        public void ParseByteArray(byte[] ReadByts, int start, int length)
        {
            // A chunk is taken in slices of at most 10000 bytes, each decoded before the next is
            // buffered, so the 60000-byte buffer never overflows.
            for (; length > 10000; start += 10000, length -= 10000)
            {
                // This recursive call handles one full 10000-byte slice, including trimming and
                // scanning. The loop advances start so that only the tail of under 10000 bytes is
                // copied below.
                ParseByteArray(ReadByts, start, 10000);
            }
            for (int i = 0; i < length; i++)
            {
                UbloxBuffer[WriteIndex] = ReadByts[start + i];
                WriteIndex++;
            }
            // The same trim as in ParseByte. It runs after the copy, so WriteIndex can reach at
            // most 60000 before it.
            if (WriteIndex > 50000)
            {
                for (int j = 0; j < WriteIndex - 30000; j++)
                {
                    UbloxBuffer[j] = UbloxBuffer[30000 + j];
                }
                WriteIndex -= 30000;
            }
            Type_B5_62();
        }
        /// <summary>
        /// Frame layout: two sync bytes, class, id, a little-endian 16-bit payload length, the
        /// payload, and two checksum bytes, giving PayloadLength + 8 bytes in all. After each frame
        /// that decodes, the scan restarts at index 0 on the compacted buffer.
        /// </summary>
        private void Type_B5_62()
        {
            NowIndex = 0;
            while (NowIndex < WriteIndex)
            {
                // A sync pair can appear inside a payload. A false match like that usually fails
                // the checksum, and the scan then moves on by one byte.
                if ((UbloxBuffer[NowIndex + 0] == 0xB5) && (UbloxBuffer[NowIndex + 1] == 0x62))
                {
                    // Returns while there are too few bytes to read a length field. The bytes stay
                    // buffered for the next call.
                    if (WriteIndex - NowIndex + 1 <= 8)
                    {
                        return;
                    }
                    byte[] Header = new byte[2];
                    Array.Copy(UbloxBuffer, NowIndex + 4, Header, 0, 2);
                    PayloadLength = Header[1] * 256 + Header[0];
                    // This read replaces the value built by hand on the line above. BitConverter
                    // reads little-endian on the usual platforms, so bytes 0x64 0x00 give 100.
                    PayloadLength = BitConverter.ToUInt16(UbloxBuffer, NowIndex + 4);
                    // For a payload of 100, the test needs 108 bytes from the sync. An incomplete
                    // frame is skipped, and the whole buffer is scanned again once more bytes
                    // arrive.
                    if (WriteIndex - NowIndex + 1 >= PayloadLength + 8)
                    {
                        byte[] SingleDatas = new byte[PayloadLength + 6];
                        // SingleDatas runs from the class byte to the second checksum byte, which
                        // is the span GetCheckSum and DecodeMessage expect.
                        Array.Copy(UbloxBuffer, NowIndex + 2, SingleDatas, 0, PayloadLength + 6);
                        // A frame whose checksum fails stays in the buffer, and the scan moves
                        // past its first byte. Such bytes leave only through the size trim in
                        // ParseByte or ParseByteArray, or as garbage ahead of a later good frame.
                        if (GetCheckSum(SingleDatas) && DecodeMessage(SingleDatas))
                        {
                            // FrameLength is the end of the frame measured from the buffer start.
                            // Shifting by it drops both the frame and any unmatched bytes before
                            // it.
                            int FrameLength = NowIndex + 8 + PayloadLength;
                            for (int i = 0; i < WriteIndex - FrameLength; i++)
                            {
                                UbloxBuffer[i] = UbloxBuffer[FrameLength + i];
                            }
                            WriteIndex -= FrameLength;
                            if (WriteIndex < 0)
                            {
                                WriteIndex = 0;
                            }
                            if (WriteIndex <= 8)
                            {
                                return;
                            }
                            // Setting -1 makes the NowIndex++ below restart the scan at 0.
                            NowIndex = -1;
                        }
                    }
                }
                NowIndex++;
            }
        }

        /// <summary>
        /// Strips the four class, id and length bytes and the two checksum bytes, and passes only
        /// the payload on. Messages other than the two handled ones are removed from the buffer
        /// without being decoded.
        /// </summary>
        private bool DecodeMessage(byte[] INFOR)
        {
            bool isRight = true;
            int conclass = INFOR[0];
            int conid = INFOR[1];
            byte[] bytes = new byte[INFOR.Length - 6];
            Array.Copy(INFOR, 4, bytes, 0, bytes.Length);
            if (conclass == 2 && conid == 0x15)
            {
                DecodeObs(bytes);
            }
            if (conclass == 2 && conid == 0x13)
            {
                DecodeNav(bytes);
            }
            return isRight;
        }
        /// <summary>
        /// Builds one epoch from a raw measurement payload. The payload has a 16-byte header and
        /// then SigNum blocks of 32 bytes, one per signal. It returns 0 without changing any state
        /// when the payload is too short.
        /// </summary>
        public int DecodeObs(byte[] Infor)
        {
            EpochObserv EpochObservData = new EpochObserv();
            List<GpsObsev> GpsObsevlist = new List<GpsObsev>();
            List<CmpObsev> CmpObsevlist = new List<CmpObsev>();
            List<GlonassObsev> GlonassObsevlist = new List<GlonassObsev>();
            GpsObsev GpsObsevData;
            CmpObsev CmpObsevData;
            GlonassObsev GlonassObsevData;

            double dPseu; double dDoppler; double dCP;
            int sateId, freqId, cpLockTime, cno;
            long clockoffset;
            int gnss_id, SigNum;

            if (Infor.Length < 16)
            {
                return 0;
            }
            // The receiver time of week is a double at offset 0, and the week is a 16-bit value at
            // offset 8. Both are copied into the static epoch and week before any signal is read.
            EpochObservData.EpochTime.Second = BitConverter.ToDouble(Infor, 0);
            EpochObservData.EpochTime.Week = BitConverter.ToInt16(Infor, 8);
            epoch = GTime.Gpst2Epoch(EpochObservData.EpochTime.Week, EpochObservData.EpochTime.Second);
            week = EpochObservData.EpochTime.Week;
            // Byte 10 is read as a signed 8-bit value. For example, 0xEE gives -18.
            clockoffset = GetBitInt32(Infor[10], 1, 8);
            SigNum = Infor[11];
            // With SigNum 3, the payload must hold at least 16 + 96 = 112 bytes.
            if (16 + 32 * SigNum > Infor.Length)
            {
                return 0;
            }
            for (int j = 0; j < SigNum; j++)
            {
                // Field offsets within each 32-byte block: pseudorange at 0, carrier phase at 8,
                // Doppler as a float at 16, GNSS id at 20, satellite id at 21, frequency id at 23,
                // lock time as a little-endian 16-bit value at 24, and C/N0 at 26.
                dPseu = BitConverter.ToDouble(Infor, 16 + 32 * j);
                dCP = BitConverter.ToDouble(Infor, 24 + 32 * j);
                dDoppler = BitConverter.ToSingle(Infor, 32 + 32 * j);
                gnss_id = Infor[36 + 32 * j];
                sateId = Infor[37 + 32 * j];
                freqId = Infor[39 + 32 * j];
                cpLockTime = (Infor[41 + 32 * j] << 8) + Infor[40 + 32 * j];
                cno = Infor[42 + 32 * j];

                // Only GNSS ids 0, 3 and 6 are kept, as GPS, BeiDou and GLONASS. Signals with any
                // other id are dropped.
                if (gnss_id == 0)
                {
                    GpsObsevData = new GpsObsev();
                    GpsObsevData.C1 = dPseu;
                    GpsObsevData.L1 = dCP;
                    GpsObsevData.D1 = dDoppler;
                    GpsObsevData.Prn = (short)sateId;
                    GpsObsevData.S1 = cno;
                    GpsObsevData.Locktime1 = cpLockTime;
                    GpsObsevlist.Add(GpsObsevData);
                }
                else if (gnss_id == 3)
                {
                    CmpObsevData = new CmpObsev();
                    CmpObsevData.C1 = dPseu;
                    CmpObsevData.L1 = dCP;
                    CmpObsevData.D1 = dDoppler;
                    CmpObsevData.Prn = (short)sateId;
                    CmpObsevData.S1 = cno;
                    CmpObsevData.Locktime1 = cpLockTime;
                    CmpObsevlist.Add(CmpObsevData);
                }
                else if (gnss_id == 6)
                {
                    GlonassObsevData = new GlonassObsev();
                    GlonassObsevData.C1 = dPseu;
                    GlonassObsevData.L1 = dCP;
                    GlonassObsevData.D1 = dDoppler;
                    // The frequency id is offset by 7, so ids 0 to 13 become channels -7 to +6.
                    GlonassObsevData.channel = (short)(freqId - 7);
                    GlonassObsevData.Prn = (short)sateId;
                    GlonassObsevData.S1 = cno;
                    GlonassObsevData.Locktime1 = cpLockTime;
                    GlonassObsevlist.Add(GlonassObsevData);
                }
            }

            EpochObservData.Gps.Gpstime = EpochObservData.EpochTime;
            EpochObservData.Gps.obsnum = GpsObsevlist.Count;
            EpochObservData.Gps.GpsObsevN = GpsObsevlist.ToArray();

            EpochObservData.Cmp.Gpstime = EpochObservData.EpochTime;
            EpochObservData.Cmp.obsnum = CmpObsevlist.Count;
            EpochObservData.Cmp.CmpObsevN = CmpObsevlist.ToArray();

            EpochObservData.Glo.obsnum = GlonassObsevlist.Count;
            EpochObservData.Glo.GlonassObsevN = GlonassObsevlist.ToArray();

            EpochObservData.clockoffset = clockoffset;
            // Each valid message adds an epoch, even one with no signals.
            EpochObservlist.Add(EpochObservData);
            _bIs_3001Finished = true;
            return 1;
        }
        /// <summary>
        /// Decodes one navigation-data payload. Byte 0 holds the GNSS id, byte 1 the satellite id,
        /// byte 3 the frequency id, byte 4 the word count, and the words start at byte 8. It
        /// returns 0 on a short payload or an unfinished GLONASS string set, and 1 otherwise.
        /// </summary>
        public int DecodeNav(byte[] Infor)
        {
            if (Infor.Length < 8)
            {
                return 0;
            }
            int sys = Infor[0];
            int prn = Infor[1];
            int channel = Infor[3] - 7;
            int nwords = Infor[4];
            if (8 + nwords * 4 > Infor.Length)
            {
                return 0;
            }
            byte[] data = new byte[nwords * 4];
            Array.Copy(Infor, 8, data, 0, data.Length);
            uint[] words = new uint[nwords];
            // Each word is read as a little-endian 32-bit value from its 4 bytes.
            for (int i = 0; i < nwords; i++)
            {
                words[i] = BitConverter.ToUInt32(data, i * 4);
            }

            // GPS subframes are cached one at a time. Once subframes 1 to 5 are held in order, the
            // set is decoded and the cache is cleared, so the next ephemeris needs all five again.
            if (sys == 0 && nwords >= 10)
            {
                CacheEphBin(prn, words, NavSys.GPS);
                bool bSucess = JudgeEphFull(prn, NavSys.GPS);
                if (bSucess)
                {
                    NavData data1 = DecodeGPSNav(Cache_GPSPrn_Eph_Dic[prn], prn);
                    data1.ulPRN = (ulong)prn;
                    bool bMax = true;
                    // A decoded GPS set is a duplicate when some entry matches it on OmegaDot,
                    // PRN, Omega and Toe. Any mismatch skips to the next entry, and the flag is
                    // still raised when the set is a duplicate.
                    for (int i = 0; i < MaxDiff_GPSNavlist.Count; i++)
                    {
                        if (MaxDiff_GPSNavlist[i].dOmegaDot != data1.dOmegaDot)
                        {
                            continue;
                        }
                        if (MaxDiff_GPSNavlist[i].ulPRN != data1.ulPRN)
                        {
                            continue;
                        }
                        if (MaxDiff_GPSNavlist[i].dOmega != data1.dOmega)
                        {
                            continue;
                        }
                        if (MaxDiff_GPSNavlist[i].lToe != data1.lToe)
                        {
                            continue;
                        }
                        bMax = false;
                    }
                    if (bMax)
                    {
                        MaxDiff_GPSNavlist.Add(data1);
                    }
                    _bIs_30031Finished = true;
                    Cache_GPSPrn_Eph_Dic[prn].Clear();
                }
            }

            if (sys == 3 && nwords >= 10)
            {
                // PRN 1 to 5 go to the D2 page cache. Only words whose frame id, held in bits 12
                // to 14 of word 0, equals 1 are considered there.
                if (prn >= 1 && prn <= 5)
                {
                    int frameId = (int)(words[0] >> 12) & 0x07;
                    if (frameId == 1)
                    {
                        CacheEphBin_D2(prn, words);
                        bool bFull = JudgeEphFull_D2(prn);
                        if (bFull)
                        {
                            // The BeiDou duplicate test also compares the week, as the D1 branch
                            // below does.
                            CMPNav data3 = DecodeBDSNav_D2(D2_Cache_Eph_Dic[prn]);
                            data3.ulPRN = (ulong)prn;
                            bool bMax = true;
                            for (int i = 0; i < MaxDiff_CMPNavlist.Count; i++)
                            {
                                if (MaxDiff_CMPNavlist[i].dOmegaDot != data3.dOmegaDot)
                                {
                                    continue;
                                }
                                if (MaxDiff_CMPNavlist[i].ulPRN != data3.ulPRN)
                                {
                                    continue;
                                }
                                if (MaxDiff_CMPNavlist[i].dOmega != data3.dOmega)
                                {
                                    continue;
                                }
                                if (MaxDiff_CMPNavlist[i].lToe != data3.lToe)
                                {
                                    continue;
                                }
                                if (MaxDiff_CMPNavlist[i].lWeek != data3.lWeek)
                                {
                                    continue;
                                }
                                bMax = false;
                            }
                            if (bMax)
                            {
                                MaxDiff_CMPNavlist.Add(data3);
                            }
                            _bIs_30033Finished = true;
                            D2_Cache_Eph_Dic[prn].Clear();
                        }
                    }
                }
                // PRN 6 to 37 are cached under PRN + 35, which is the same offset CacheEphBin and
                // JudgeEphFull apply.
                if (prn >= 6 && prn <= 37)
                {
                    CacheEphBin(prn, words, NavSys.BDS);
                    bool bSucess = JudgeEphFull(prn, NavSys.BDS);
                    if (bSucess)
                    {
                        CMPNav data2 = DecodeBDSNav(Cache_GPSPrn_Eph_Dic[prn + 35]);
                        data2.ulPRN = (ulong)prn;
                        bool bMax = true;
                        for (int i = 0; i < MaxDiff_CMPNavlist.Count; i++)
                        {
                            if (MaxDiff_CMPNavlist[i].dOmegaDot != data2.dOmegaDot)
                            {
                                continue;
                            }
                            if (MaxDiff_CMPNavlist[i].ulPRN != data2.ulPRN)
                            {
                                continue;
                            }
                            if (MaxDiff_CMPNavlist[i].dOmega != data2.dOmega)
                            {
                                continue;
                            }
                            if (MaxDiff_CMPNavlist[i].lToe != data2.lToe)
                            {
                                continue;
                            }
                            if (MaxDiff_CMPNavlist[i].lWeek != data2.lWeek)
                            {
                                continue;
                            }
                            bMax = false;
                        }
                        if (bMax)
                        {
                            MaxDiff_CMPNavlist.Add(data2);
                        }
                        _bIs_30033Finished = true;
                        Cache_GPSPrn_Eph_Dic[prn + 35].Clear();
                    }
                }
            }

            // A GLONASS string arrives as four little-endian words. The bytes of the first two
            // words are reversed, followed by the top two bytes of the third word, giving 10 bytes
            // in transmission bit order for getbitu.
            if (sys == 6 && nwords == 4)
            {
                byte[] glodata = new byte[data.Length - 6];
                glodata[0] = data[3];
                glodata[1] = data[2];
                glodata[2] = data[1];
                glodata[3] = data[0];
                glodata[4] = data[7];
                glodata[5] = data[6];
                glodata[6] = data[5];
                glodata[7] = data[4];
                glodata[8] = data[11];
                glodata[9] = data[10];
                // The string number is the 4 bits after bit 0 of the reordered bytes.
                int fraId = (int)getbitu(glodata, 1, 4);
                CacheEphBin_GLonass(prn, fraId, glodata, NavSys.GLO);
                // The string is cached before this test. A full set is checked only when string 4
                // arrives, and it needs 15 distinct string numbers in the cache.
                if (fraId != 4)
                {
                    return 0;
                }
                // A GLONASS duplicate matches an existing entry on Tb, prn and TauN. After
                // decoding, the cache for that PRN is cleared.
                if (JudgeEphFull3(prn))
                {
                    GLONav data1 = DecodeGLONav(Cache_GLOPrn_Eph_Dic[prn], prn);
                    data1.channel = channel;
                    bool bMax = true;
                    for (int i = 0; i < MaxDiff_GLONavlist.Count; i++)
                    {
                        if (MaxDiff_GLONavlist[i].Tb != data1.Tb)
                        {
                            continue;
                        }
                        if (MaxDiff_GLONavlist[i].prn != data1.prn)
                        {
                            continue;
                        }
                        if (MaxDiff_GLONavlist[i].TauN != data1.TauN)
                        {
                            continue;
                        }
                        bMax = false;
                    }
                    if (bMax)
                    {
                        MaxDiff_GLONavlist.Add(data1);
                    }
                    Cache_GLOPrn_Eph_Dic[prn].Clear();
                    _bIs_30032Finished = true;
                }
            }
            return 1;
        }
        /// <summary>
        /// Decodes subframes 1 to 3 from the cache; subframes 4 and 5 are held but not read. Each
        /// field is read with its bit position counted from 1 at the word's least significant bit,
        /// and no field here starts below position 7. Signed fields are two's-complement values
        /// from GetBitInt32. Each raw field is then multiplied by its power-of-two scale, and by PI
        /// for angles.
        /// </summary>
        public static NavData DecodeGPSNav(Dictionary<int, uint[]> data, int prn)
        {
            NavData nav = new NavData();
            int iweek, health, iodc, iode;
            double toc, toe, toe2;
            double deltan, cus, cuc, cis, cic, crs, crc;
            double M0, ecc, A, i0, w, omega, omegadot, polyaf0, polyaf1, polyaf2, dtgd, IDOT;

            // Reads the 10 bits at positions 21 to 30 of word 2 in subframe 1.
            iweek = (int)GetBitUInt32(data[1][2], 21, 10);
            // The 10-bit week is put in the 1024-week cycle nearest the receiver's week from
            // RXM-RAWX; before any RXM-RAWX it is taken one cycle on.
            iweek += ((week > 0 ? week : iweek + 1024) - iweek + 512) / 1024 * 1024;
            health = (int)GetBitUInt32(data[1][2], 9, 6);
            iodc = (int)GetBitUInt32(data[1][2], 7, 2);
            // The TGD field occupies 8 signed bits. 0xFF reads as -1, which scales to -2^-31
            // seconds.
            dtgd = (GetBitInt32(data[1][6], 7, 8)) * Gps_2N31;
            int iodc1 = (int)GetBitUInt32(data[1][7], 23, 8);
            iodc = (iodc << 8) + iodc1;
            // toc is given in units of 16 seconds, so a field of 7200 means 115200 seconds.
            toc = (int)(GetBitUInt32(data[1][7], 7, 16)) * Gps_2P4;

            polyaf2 = (GetBitInt32(data[1][8], 23, 8)) * Gps_2N55;
            polyaf1 = (GetBitInt32(data[1][8], 7, 16)) * Gps_2N43;
            polyaf0 = (GetBitInt32(data[1][9], 9, 22)) * Gps_2N31;

            iode = (int)GetBitUInt32(data[2][2], 23, 8);
            crs = (GetBitInt32(data[2][2], 7, 16)) * Gps_2N5;
            deltan = (GetBitInt32(data[2][3], 15, 16)) * PI * Gps_2N43;
            // Fields of 32 bits are split across two words: 8 bits at positions 7 to 14 of one
            // word and 24 bits at positions 7 to 30 of the next. The high part is shifted up 24
            // bits and the low part added; GetBitInt32 with length 32 then only reinterprets the
            // result as signed.
            uint tmp32 = GetBitUInt32(data[2][3], 7, 8);
            tmp32 = (tmp32 << 24) + GetBitUInt32(data[2][4], 7, 24);
            M0 = GetBitInt32(tmp32, 1, 32) * PI * Gps_2N31;

            cuc = (GetBitInt32(data[2][5], 15, 16)) * Gps_2N29;
            tmp32 = GetBitUInt32(data[2][5], 7, 8);
            tmp32 = (tmp32 << 24) + GetBitUInt32(data[2][6], 7, 24);
            // Eccentricity and sqrt(A) are unsigned, so they are read with GetBitUInt32 rather
            // than GetBitInt32.
            ecc = GetBitUInt32(tmp32, 1, 32) * Gps_2N33;
            cus = (GetBitInt32(data[2][7], 15, 16)) * Gps_2N29;
            tmp32 = GetBitUInt32(data[2][7], 7, 8);
            tmp32 = (tmp32 << 24) + GetBitUInt32(data[2][8], 7, 24);
            A = GetBitUInt32(tmp32, 1, 32) * Gps_2N19;
            toe = (int)GetBitUInt32(data[2][9], 15, 16) * Gps_2P4;
            // Bit 14 of word 9 is stored as Fit_Interval.
            toe2 = (int)GetBitUInt32(data[2][9], 14, 1);

            cic = (GetBitInt32(data[3][2], 15, 16)) * Gps_2N29;
            tmp32 = GetBitUInt32(data[3][2], 7, 8);
            tmp32 = (tmp32 << 24) + GetBitUInt32(data[3][3], 7, 24);
            omega = GetBitInt32(tmp32, 1, 32) * PI * Gps_2N31;
            cis = (GetBitInt32(data[3][4], 15, 16)) * Gps_2N29;
            tmp32 = GetBitUInt32(data[3][4], 7, 8);
            tmp32 = (tmp32 << 24) + GetBitUInt32(data[3][5], 7, 24);
            i0 = GetBitInt32(tmp32, 1, 32) * PI * Gps_2N31;
            crc = (GetBitInt32(data[3][6], 15, 16)) * Gps_2N5;
            tmp32 = GetBitUInt32(data[3][6], 7, 8);
            tmp32 = (tmp32 << 24) + GetBitUInt32(data[3][7], 7, 24);
            w = GetBitInt32(tmp32, 1, 32) * PI * Gps_2N31;
            omegadot = (GetBitInt32(data[3][8], 7, 24)) * Gps_2N43 * PI;
            int iode3 = (int)GetBitUInt32(data[3][9], 23, 8);
            IDOT = (GetBitInt32(data[3][9], 9, 14)) * Gps_2N43 * PI;

            nav.lWeek = iweek;
            nav.iSatHealth = health;
            nav.dIODC = iodc;
            nav.dTGD = dtgd;
            nav.lToc = toc;
            nav.dAf0 = polyaf0;
            nav.dAf1 = polyaf1;
            nav.dAf2 = polyaf2;
            nav.iIODE = iode;
            nav.dCrs = crs;
            nav.dDlta_N = deltan;
            nav.dM0 = M0;
            nav.dCuc = cuc;
            nav.dE = ecc;
            nav.dCus = cus;
            nav.dSqr_A = A;
            nav.lToe = toe;
            nav.Fit_Interval = (long)toe2;
            nav.dCic = cic;
            nav.dW = w;
            nav.dCis = cis;
            nav.dI = i0;
            nav.dCrc = crc;
            nav.dOmega = omega;
            nav.dOmegaDot = omegadot;
            nav.iIODE = iode3;
            nav.dIdot = IDOT;
            nav.ulRefWeek = (ulong)iweek;
            nav.referenceTime = new GPStime(iweek, toc);
            return nav;
        }
        /// <summary>
        /// Decodes a BeiDou D1 ephemeris from subframes 1 to 3. Most fields are split across two
        /// words: each piece is extracted, the high piece is shifted left by the width of the low
        /// one, and the joined value is read again with GetBitUInt32 or GetBitInt32 at its full
        /// width so that the sign bit is in the right place.
        /// </summary>
        public static CMPNav DecodeBDSNav(Dictionary<int, uint[]> data)
        {
            CMPNav nav = new CMPNav();

            uint satH1, iweek, aode;
            double AODC, toc, tgd, tgd2, toe;
            double af0, af1, af2;
            double deltan, cuc, cus, cic, cis, crc, crs;
            double M0, ecc, sqrtA, w, omega, i0, omegadot, idot;

            satH1 = GetBitUInt32(data[1][1], 18, 1);
            AODC = GetBitUInt32(data[1][1], 13, 5);
            // The 13-bit week field is offset by a constant 1356.
            iweek = GetBitUInt32(data[1][2], 18, 13) + 1356u;
            uint toc1 = GetBitUInt32(data[1][2], 9, 9);
            uint toc2 = GetBitUInt32(data[1][3], 23, 8);
            // toc joins 9 bits and 8 bits into a 17-bit count of 8-second units. For example,
            // 12000 gives 96000 seconds.
            toc = GetBitUInt32((toc1 << 8) + toc2, 1, 17) * 8;
            // TGD is in units of 0.1 ns, so the division by 1E9 yields seconds. A raw value of -25
            // gives -2.5E-9.
            tgd = GetBitInt32(data[1][3], 13, 10) * 0.1 / 1E9;
            uint tgd21 = GetBitUInt32(data[1][3], 9, 4);
            uint tgd22 = GetBitUInt32(data[1][4], 25, 6);
            tgd2 = GetBitUInt32((tgd21 << 6) + tgd22, 1, 10) * 0.1 / 1E9;

            af2 = GetBitInt32(data[1][7], 16, 11) * NUM_2N66;
            uint af01 = GetBitUInt32(data[1][7], 9, 7);
            uint af02 = GetBitUInt32(data[1][8], 14, 17);
            af0 = GetBitInt32((af01 << 17) + af02, 1, 24) * NUM_2N33;
            uint af11 = GetBitUInt32(data[1][8], 9, 5);
            uint af12 = GetBitUInt32(data[1][9], 14, 17);
            af1 = GetBitInt32((af11 << 17) + af12, 1, 22) * NUM_2N50;
            aode = GetBitUInt32(data[1][9], 9, 5);

            uint deltan1 = GetBitUInt32(data[2][1], 9, 10);
            uint deltan2 = GetBitUInt32(data[2][2], 25, 6);
            deltan = GetBitInt32((deltan1 << 6) + deltan2, 1, 16) * NUM_2N43 * PI;
            uint cuc1 = GetBitUInt32(data[2][2], 9, 16);
            uint cuc2 = GetBitUInt32(data[2][3], 29, 2);
            cuc = GetBitInt32((cuc1 << 2) + cuc2, 1, 18) * NUM_2N31;
            ulong M01 = GetBitUInt32(data[2][3], 9, 20);
            uint M02 = GetBitUInt32(data[2][4], 19, 12);
            // M01 is a ulong, so the 20-bit part shifted by 12 bits is computed in 64 bits and
            // then cut back to uint.
            M0 = GetBitInt32((uint)((M01 << 12) + M02), 1, 32) * NUM_2N31 * PI;
            uint ecc1 = GetBitUInt32(data[2][4], 9, 10);
            uint ecc2 = GetBitUInt32(data[2][5], 9, 22);
            ecc = GetBitInt32((ecc1 << 22) + ecc2, 1, 32) * NUM_2N33;
            cus = GetBitInt32(data[2][6], 13, 18) * NUM_2N31;
            uint crc1 = GetBitUInt32(data[2][6], 9, 4);
            uint crc2 = GetBitUInt32(data[2][7], 17, 14);
            crc = GetBitInt32((crc1 << 14) + crc2, 1, 18) * NUM_2N6;
            uint crs1 = GetBitUInt32(data[2][7], 9, 8);
            uint crs2 = GetBitUInt32(data[2][8], 21, 10);
            crs = GetBitInt32((crs1 << 10) + crs2, 1, 18) * NUM_2N6;
            uint sqrtA1 = GetBitUInt32(data[2][8], 9, 12);
            uint sqrtA2 = GetBitUInt32(data[2][9], 11, 20);
            // sqrt(A) is unsigned and already spans 32 bits, so it is scaled without a bit read.
            sqrtA = ((sqrtA1 << 20) + sqrtA2) * NUM_2N19;
            uint toe1 = GetBitUInt32(data[2][9], 9, 2);

            uint toe2 = GetBitUInt32(data[3][1], 9, 10);
            uint toe3 = GetBitUInt32(data[3][2], 26, 5);
            // toe joins pieces of 2, 10 and 5 bits from two subframes into 17 bits, then
            // multiplies by 8.
            toe = GetBitUInt32((toe1 << 15) + (toe2 << 5) + toe3, 1, 17) * 8;
            uint i01 = GetBitUInt32(data[3][2], 9, 17);
            uint i02 = GetBitUInt32(data[3][3], 16, 15);
            i0 = GetBitInt32((i01 << 15) + i02, 1, 32) * NUM_2N31 * PI;
            uint cic1 = GetBitUInt32(data[3][3], 9, 7);
            uint cic2 = GetBitUInt32(data[3][4], 20, 11);
            cic = GetBitInt32((cic1 << 11) + cic2, 1, 18) * NUM_2N31;
            uint omegadot1 = GetBitUInt32(data[3][4], 9, 11);
            uint omegadot2 = GetBitUInt32(data[3][5], 18, 13);
            omegadot = GetBitInt32((omegadot1 << 13) + omegadot2, 1, 24) * NUM_2N43 * PI;
            uint cis1 = GetBitUInt32(data[3][5], 9, 9);
            uint cis2 = GetBitUInt32(data[3][6], 22, 9);
            cis = GetBitInt32((cis1 << 9) + cis2, 1, 18) * NUM_2N31;
            uint idot1 = GetBitUInt32(data[3][6], 9, 13);
            uint idot2 = GetBitUInt32(data[3][7], 30, 1);
            idot = GetBitInt32((idot1 << 1) + idot2, 1, 14) * NUM_2N43 * PI;
            uint omega1 = GetBitUInt32(data[3][7], 9, 21);
            uint omega2 = GetBitUInt32(data[3][8], 20, 11);
            omega = GetBitInt32((omega1 << 11) + omega2, 1, 32) * NUM_2N31 * PI;
            uint w1 = GetBitUInt32(data[3][8], 9, 11);
            uint w2 = GetBitUInt32(data[3][9], 10, 21);
            w = GetBitInt32((w1 << 21) + w2, 1, 32) * NUM_2N31 * PI;

            nav.dAf0 = af0;
            nav.dAf1 = af1;
            nav.dAf2 = af2;
            nav.dCic = cic;
            nav.dCis = cis;
            nav.dCrc = crc;
            nav.dCrs = crs;
            nav.dCuc = cuc;
            nav.dCus = cus;
            nav.dDlta_N = deltan;
            nav.dE = ecc;
            nav.dI = i0;
            nav.dIdot = idot;
            nav.dIODC = AODC;
            nav.dM0 = M0;
            nav.dOmega = omega;
            nav.dOmegaDot = omegadot;
            nav.dSqr_A = sqrtA;
            nav.dTGD = tgd;
            nav.dTGD2 = tgd2;
            nav.dW = w;
            nav.iIODE = (int)aode;
            nav.iSatHealth = (int)satH1;
            nav.lToc = toc;
            nav.lToe = toe;
            nav.lWeek = iweek;
            nav.referenceTime = new GPStime((int)iweek, toc);
            nav.ulRefWeek = iweek;
            return nav;
        }
        /// <summary>
        /// Decodes a BeiDou D2 ephemeris from pages 1 to 10. Only words 1 to 4 of each page are
        /// read. Fields cross page boundaries, so a single value can join up to four pieces; for
        /// example, i0 is built from 7 + 14 + 6 + 5 = 32 bits. The result fills the same CMPNav
        /// fields that DecodeBDSNav fills.
        /// </summary>
        public static CMPNav DecodeBDSNav_D2(Dictionary<int, uint[]> data)
        {
            CMPNav nav = new CMPNav();

            uint satH1, iweek, aode;
            double AODC, toc, tgd, tgd2, toe;
            double af0, af1, af2;
            double deltan, cuc, cus, cic, cis, crc, crs;
            double M0, ecc, sqrtA, w, omega, i0, omegadot, idot;

            // The health, AODC, week, toc and TGD fields come from page 1 at different bit
            // positions from those in D1.
            satH1 = GetBitUInt32(data[1][1], 14, 1);
            AODC = GetBitUInt32(data[1][1], 9, 5);
            iweek = GetBitUInt32(data[1][2], 14, 13) + 1356u;
            uint toc1 = GetBitUInt32(data[1][2], 9, 5);
            uint toc2 = GetBitUInt32(data[1][3], 19, 12);
            toc = GetBitUInt32((toc1 << 12) + toc2, 1, 17) * 8;
            tgd = GetBitInt32(data[1][3], 9, 10) * 0.1 / 1E9;
            tgd2 = GetBitUInt32(data[1][4], 21, 10) * 0.1 / 1E9;

            // af0 joins 12 bits from page 3 with 12 from its next word. af1 spans pages 3 and 4.
            uint af01 = GetBitUInt32(data[3][3], 9, 12);
            uint af02 = GetBitUInt32(data[3][4], 19, 12);
            af0 = GetBitInt32((af01 << 12) + af02, 1, 24) * NUM_2N33;
            uint af11 = GetBitUInt32(data[3][4], 15, 4);
            uint af12 = GetBitUInt32(data[4][1], 9, 6);
            uint af13 = GetBitUInt32(data[4][2], 19, 12);
            // af1 stacks its 4-, 6- and 12-bit pieces into 22 bits before sign extension.
            af1 = GetBitInt32((af11 << 18) + (af12 << 12) + af13, 1, 22) * NUM_2N50;
            uint af21 = GetBitUInt32(data[4][2], 9, 10);
            uint af22 = GetBitUInt32(data[4][3], 30, 1);
            af2 = GetBitInt32((af21 << 1) + af22, 1, 11) * NUM_2N66;
            aode = GetBitUInt32(data[4][3], 25, 5);
            deltan = GetBitInt32(data[4][3], 9, 16) * NUM_2N43 * PI;
            uint cuc1 = GetBitUInt32(data[4][4], 17, 14);
            uint cuc2 = GetBitUInt32(data[5][1], 11, 4);
            cuc = GetBitInt32((cuc1 << 4) + cuc2, 1, 18) * NUM_2N31;
            uint M01 = GetBitUInt32(data[5][1], 9, 2);
            uint M02 = GetBitUInt32(data[5][2], 9, 22);
            uint M03 = GetBitUInt32(data[5][3], 23, 8);
            M0 = GetBitInt32((M01 << 30) + (M02 << 8) + M03, 1, 32) * NUM_2N31 * PI;
            uint cus1 = GetBitUInt32(data[5][3], 9, 14);
            uint cus2 = GetBitUInt32(data[5][4], 27, 4);
            cus = GetBitInt32((cus1 << 4) + cus2, 1, 18) * NUM_2N31;
            uint ecc1 = GetBitUInt32(data[5][4], 17, 10);
            uint ecc2 = GetBitUInt32(data[6][1], 9, 6);
            uint ecc3 = GetBitUInt32(data[6][2], 15, 16);
            ecc = GetBitInt32((ecc1 << 22) + (ecc2 << 16) + ecc3, 1, 32) * NUM_2N33;
            uint sqrtA1 = GetBitUInt32(data[6][2], 9, 6);
            uint sqrtA2 = GetBitUInt32(data[6][3], 9, 22);
            uint sqrtA3 = GetBitUInt32(data[6][4], 27, 4);
            // sqrt(A) joins 6, 22 and 4 bits into 32, so the result is a full unsigned value.
            sqrtA = ((sqrtA1 << 26) + (sqrtA2 << 4) + sqrtA3) * NUM_2N19;
            uint cic1 = GetBitUInt32(data[6][4], 17, 10);
            uint cic2 = GetBitUInt32(data[7][1], 9, 6);
            uint cic3 = GetBitUInt32(data[7][2], 29, 2);
            cic = GetBitInt32((cic1 << 8) + (cic2 << 2) + cic3, 1, 18) * NUM_2N31;
            cis = GetBitInt32(data[7][2], 11, 18) * NUM_2N31;
            uint toe1 = GetBitUInt32(data[7][2], 9, 2);
            uint toe2 = GetBitUInt32(data[7][3], 16, 15);
            toe = GetBitUInt32((toe1 << 15) + toe2, 1, 17) * 8;
            uint i01 = GetBitUInt32(data[7][3], 9, 7);
            uint i02 = GetBitUInt32(data[7][4], 17, 14);
            uint i03 = GetBitUInt32(data[8][1], 9, 6);
            uint i04 = GetBitUInt32(data[8][2], 26, 5);
            i0 = GetBitInt32((i01 << 25) + (i02 << 11) + (i03 << 5) + i04, 1, 32) * NUM_2N31 * PI;
            uint crc1 = GetBitUInt32(data[8][2], 9, 17);
            uint crc2 = GetBitUInt32(data[8][3], 30, 1);
            crc = GetBitInt32((crc1 << 1) + crc2, 1, 18) * NUM_2N6;
            crs = GetBitInt32(data[8][3], 12, 18) * NUM_2N6;
            uint omegadot1 = GetBitUInt32(data[8][3], 9, 3);
            uint omegadot2 = GetBitUInt32(data[8][4], 15, 16);
            uint omegadot3 = GetBitUInt32(data[9][1], 10, 5);
            omegadot = GetBitInt32((omegadot1 << 21) + (omegadot2 << 5) + omegadot3, 1, 24) * NUM_2N43 * PI;
            uint omega1 = GetBitUInt32(data[9][1], 9, 1);
            uint omega2 = GetBitUInt32(data[9][2], 9, 22);
            uint omega3 = GetBitUInt32(data[9][3], 22, 9);
            omega = GetBitInt32((omega1 << 31) + (omega2 << 9) + omega3, 1, 32) * NUM_2N31 * PI;
            uint w1 = GetBitUInt32(data[9][3], 9, 13);
            uint w2 = GetBitUInt32(data[9][4], 17, 14);
            uint w3 = GetBitUInt32(data[10][1], 10, 5);
            w = GetBitInt32((w1 << 19) + (w2 << 5) + w3, 1, 32) * NUM_2N31 * PI;
            uint idot1 = GetBitUInt32(data[10][1], 9, 1);
            uint idot2 = GetBitUInt32(data[10][2], 18, 13);
            idot = GetBitInt32((idot1 << 13) + idot2, 1, 14) * NUM_2N43 * PI;

            nav.dAf0 = af0;
            nav.dAf1 = af1;
            nav.dAf2 = af2;
            nav.dCic = cic;
            nav.dCis = cis;
            nav.dCrc = crc;
            nav.dCrs = crs;
            nav.dCuc = cuc;
            nav.dCus = cus;
            nav.dDlta_N = deltan;
            nav.dE = ecc;
            nav.dI = i0;
            nav.dIdot = idot;
            nav.dIODC = AODC;
            nav.dM0 = M0;
            nav.dOmega = omega;
            nav.dOmegaDot = omegadot;
            nav.dSqr_A = sqrtA;
            nav.dTGD = tgd;
            nav.dTGD2 = tgd2;
            nav.dW = w;
            nav.iIODE = (int)aode;
            nav.iSatHealth = (int)satH1;
            nav.lToc = toc;
            nav.lToe = toe;
            nav.lWeek = iweek;
            nav.referenceTime = new GPStime((int)iweek, toc);
            nav.ulRefWeek = iweek;
            return nav;
        }
        /// <summary>
        /// Decodes GLONASS strings 1 to 4. getbitu and getbitg read from bit 1 onward, and each
        /// bare getbitu call only marks a field that is skipped while i advances past it. Position,
        /// velocity and acceleration are sign-magnitude values whose scales are multiplied by 1E3
        /// here and divided by 1000 when stored, so the stored values carry only the power-of-two
        /// scale.
        /// </summary>
        public static GLONav DecodeGLONav(Dictionary<int, byte[]> data, int prn)
        {
            double check1;
            int day, tk_h, tk_m, tk_sec, tb_sec;
            GLONav nav = new GLONav();
            int i;
            i = 1;
            getbitu(data[1], i, 4); i += 4 + 2;
            getbitu(data[1], i, 2); i += 2;
            tk_h = (int)getbitu(data[1], i, 5); i += 5;
            tk_m = (int)getbitu(data[1], i, 6); i += 6;
            tk_sec = (int)getbitu(data[1], i, 1) * 30; i += 1;
            // Velocity uses 24 bits, acceleration 5 and position 27. After the position, i also
            // skips 4 more bits.
            double vel_x = getbitg(data[1], i, 24) * Scale_2N20 * 1E3; i += 24;
            double acc_x = getbitg(data[1], i, 5) * Scale_2N30 * 1E3; i += 5;
            double pos_x = getbitg(data[1], i, 27) * Scale_2N11 * 1E3; i += 4 + 27;

            i = 1;
            getbitu(data[2], i, 4); i += 4;
            int status = (int)getbitu(data[2], i, 3); i += 3;
            getbitu(data[2], i, 1); i += 1;
            tb_sec = (int)getbitu(data[2], i, 7); i += 7 + 5;
            double vel_y = getbitg(data[2], i, 24) * Scale_2N20 * 1E3; i += 24;
            double acc_y = getbitg(data[2], i, 5) * Scale_2N30 * 1E3; i += 5;
            double pos_y = getbitg(data[2], i, 27) * Scale_2N11 * 1E3; i += 4 + 27;

            i = 1;
            getbitu(data[3], i, 4); i += 4;
            getbitu(data[3], i, 1); i += 1;
            double gamma = getbitg(data[3], i, 11) * Scale_2N40; i += 11 + 1;
            getbitu(data[3], i, 2); i += 2;
            getbitu(data[3], i, 1); i += 1;
            double vel_z = getbitg(data[3], i, 24) * Scale_2N20 * 1E3; i += 24;
            double acc_z = getbitg(data[3], i, 5) * Scale_2N30 * 1E3; i += 5;
            double pos_z = getbitg(data[3], i, 27) * Scale_2N11 * 1E3; i += 4 + 27;

            i = 1;
            getbitu(data[4], i, 4); i += 4;
            check1 = getbitg(data[4], i, 22) * Scale_2N30; i += 22;
            getbitg(data[4], i, 5); i += 5;
            day = (int)getbitu(data[4], i, 5); i += 5 + 14;
            getbitu(data[4], i, 1); i += 1;
            getbitu(data[4], i, 4); i += 4 + 3;
            getbitu(data[4], i, 11); i += 11;
            getbitu(data[4], i, 5); i += 5;
            getbitu(data[4], i, 2);

            double t, sec, toe, top;
            // week is passed by ref, so this call can change the shared static week that later GPS
            // decoding also reads.
            t = GTime.Epoch2Gpst(GTime.Gpst2Utc(epoch), ref week);
            // IEEERemainder gives a value between -43200 and 43200, so t - sec is the nearest day
            // boundary and not always the one before. For example, t = 100000 gives sec = 13600
            // and a day start of 86400.
            sec = Math.IEEERemainder(t, 86400.0);
            t -= sec;
            // tk is given in hours, minutes and 30-second steps and is shifted by 10800 seconds.
            // It is then wrapped by one day so that it lies within 12 hours of sec.
            toe = tk_h * 3600 + tk_m * 60 + tk_sec - 10800;
            if (toe < (sec - 43200.0)) toe += 86400.0;
            else if (toe > (sec + 43200.0)) toe -= 86400.0;

            // Example: with tb = 10 and sec = 13600, top is 9000 - 10800 = -1800. That falls
            // within 12 hours of sec, so the reference time becomes 86400 - 1800 = 84600.
            top = tb_sec * 900.0 - 10800.0;
            if (top < (sec - 43200.0)) top += 86400.0;
            else if (top > (sec + 43200.0)) top -= 86400.0;

            GPStime gps = new GPStime(week, t + top);
            nav.GammaN = gamma;
            nav.prn = prn;
            nav.referenceTime = gps;
            // referenceTime is on the UTC scale, so the GPS-UTC offset goes with it.
            nav.leapseconds = (int)Math.Round(GTime.EpochDiff(epoch, GTime.Gpst2Utc(epoch)));
            // The stored TauN is the 22-bit sign-magnitude field with its sign flipped.
            nav.TauN = -check1;
            nav.status = status;
            nav.x = pos_x / 1000.0; nav.u = vel_x / 1000.0; nav.xls = acc_x / 1000.0;
            nav.y = pos_y / 1000.0; nav.v = vel_y / 1000.0; nav.yls = acc_y / 1000.0;
            nav.rundays = day;
            nav.z = pos_z / 1000.0; nav.w = vel_z / 1000.0; nav.zls = acc_z / 1000.0;
            nav.Tb = tb_sec; nav.Tk = toe;

            return nav;
        }
        /// <summary>
        /// Reads a whole file into one array for ParseByteArray. The length is cast to int, so the
        /// file must fit in one array.
        /// </summary>
        public byte[] ReadBytes(string fPath)
        {
            FileStream fs = new FileStream(fPath, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs, Encoding.Default);
            byte[] bytes = new byte[fs.Length];
            br.Read(bytes, 0, (int)fs.Length);
            fs.Close();
            br.Close();
            return bytes;
        }
        /// <summary>
        /// Computes the 8-bit Fletcher checksum over every byte except the last two, and compares
        /// it with those two bytes. Byte addition wraps modulo 256. For example, bytes 0x02 and
        /// 0x15 give CK_A = 0x17 and CK_B = 0x19. The array must hold at least two bytes.
        /// </summary>
        public static bool GetCheckSum(byte[] data)
        {
            byte CK_A = 0;
            byte CK_B = 0;
            for (int i = 0; i < data.Length - 2; i++)
            {
                CK_A += data[i];
                CK_B += CK_A;
            }
            if (CK_A != data[data.Length - 2])
            {
                return false;
            }
            return CK_B == data[data.Length - 1];
        }
        /// <summary>
        /// Keeps only the first copy of each string number for a PRN. Repeated strings are ignored
        /// until DecodeNav clears the entry after a full decode.
        /// </summary>
        public static void CacheEphBin_GLonass(int Prn, int fraId, byte[] Words, NavSys Sys)
        {
            Dictionary<int, byte[]> mm_PrnDics;
            int mm__index = fraId;
            if (!Cache_GLOPrn_Eph_Dic.ContainsKey(Prn))
            {
                Cache_GLOPrn_Eph_Dic.Add(Prn, new Dictionary<int, byte[]>());
            }
            Cache_GLOPrn_Eph_Dic.TryGetValue(Prn, out mm_PrnDics);
            if (!mm_PrnDics.ContainsKey(mm__index))
            {
                mm_PrnDics.Add(mm__index, Words);
            }
            Cache_GLOPrn_Eph_Dic[Prn] = mm_PrnDics;
        }
        /// <summary>
        /// Adds a subframe only when its number is one more than the count already held, so
        /// subframes must arrive as 1, 2, 3 and onward. Any other number empties the cache and
        /// discards that word as well, even when it is subframe 1. For example, with subframes 1
        /// and 2 held, subframe 3 is added but subframe 5 clears the cache.
        /// </summary>
        public static void CacheEphBin(int Prn, uint[] Words, NavSys Sys)
        {
            Dictionary<int, uint[]> m_PrnDic;
            int mm_index = 0;

            // For BeiDou the subframe number is read from bits 12 to 14 of word 0 and the key is
            // PRN + 35. For GPS it is read from bits 8 to 10 of word 1.
            if (Sys == NavSys.BDS)
            {
                Prn += 35;
                mm_index = (int)(Words[0] >> 12) & 0x07;
            }
            else if (Sys == NavSys.GPS)
            {
                mm_index = (int)(Words[1] >> 8) & 0x07;
            }
            if (!Cache_GPSPrn_Eph_Dic.ContainsKey(Prn))
            {
                Cache_GPSPrn_Eph_Dic.Add(Prn, new Dictionary<int, uint[]>());
            }
            Cache_GPSPrn_Eph_Dic.TryGetValue(Prn, out m_PrnDic);
            if (mm_index != m_PrnDic.Count + 1)
            {
                m_PrnDic.Clear();
            }
            else
            {
                m_PrnDic.Add(mm_index, Words);
            }
            Cache_GPSPrn_Eph_Dic[Prn] = m_PrnDic;
        }
        /// <summary>
        /// Uses the same ordering rule as CacheEphBin, applied to D2 pages. The page number is
        /// taken from bits 14 to 17 of word 1, and pages must arrive in the order 1 to 10.
        /// </summary>
        public static void CacheEphBin_D2(int Prn, uint[] Words)
        {
            Dictionary<int, uint[]> m_PrnDic;
            int mm_index = (int)(Words[1] >> 14) & 0x0F;
            if (!D2_Cache_Eph_Dic.ContainsKey(Prn))
            {
                D2_Cache_Eph_Dic.Add(Prn, new Dictionary<int, uint[]>());
            }
            D2_Cache_Eph_Dic.TryGetValue(Prn, out m_PrnDic);
            if (mm_index != m_PrnDic.Count + 1)
            {
                m_PrnDic.Clear();
            }
            else
            {
                m_PrnDic.Add(mm_index, Words);
            }
            D2_Cache_Eph_Dic[Prn] = m_PrnDic;
        }
        /// <summary>
        /// Returns true only when 15 distinct string numbers are cached for the PRN.
        /// </summary>
        public bool JudgeEphFull3(int Prn)
        {
            bool bRt = false;
            if (Cache_GLOPrn_Eph_Dic.ContainsKey(Prn))
            {
                bRt = Cache_GLOPrn_Eph_Dic[Prn].Count == 15;
            }
            return bRt;
        }
        /// <summary>
        /// Applies the same key offset as CacheEphBin. Five cached subframes can only exist when
        /// numbers 1 to 5 arrived in order.
        /// </summary>
        public bool JudgeEphFull(int Prn, NavSys Sys)
        {
            bool bRt = false;
            if (Sys == NavSys.BDS)
            {
                Prn += 35;
            }
            if (Sys == NavSys.GLO)
            {
                Prn += 67;
            }
            if (Cache_GPSPrn_Eph_Dic.ContainsKey(Prn))
            {
                bRt = Cache_GPSPrn_Eph_Dic[Prn].Count == 5;
            }
            return bRt;
        }
        /// <summary>
        /// Returns true when all 10 D2 pages are held for the PRN.
        /// </summary>
        public bool JudgeEphFull_D2(int Prn)
        {
            if (!D2_Cache_Eph_Dic.ContainsKey(Prn))
            {
                return false;
            }
            if (D2_Cache_Eph_Dic[Prn].Count != 10)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Extracts bitsLength bits starting at bitStart, counted from 1 at the least significant
        /// bit. The left shift clears the bits above the field, and the two right shifts bring the
        /// field down to bit 0. For example, GetBitUInt32(0xABCD, 5, 8) keeps 0xBCD and returns
        /// 0xBC. bitStart - 1 + bitsLength must not exceed 32.
        /// </summary>
        public static uint GetBitUInt32(uint data, int bitStart, int bitsLength)
        {
            uint Outpt;
            Outpt = data << (32 - (bitStart - 1 + bitsLength));
            Outpt = Outpt >> (32 - (bitStart - 1 + bitsLength));
            Outpt >>= bitStart - 1;
            return Outpt;
        }
        /// <summary>
        /// Reads a sign-magnitude field: the first bit is the sign and the remaining len - 1 bits
        /// are the magnitude. For example, the 5 bits 10011 give -3. Zero with the sign bit set
        /// returns -0.0.
        /// </summary>
        public static double getbitg(byte[] buff, int pos, int len)
        {
            double value = getbitu(buff, pos + 1, len - 1);
            if (getbitu(buff, pos, 1) > 0)
            {
                value = -value;
            }
            return value;
        }
        /// <summary>
        /// Reads len bits starting at bit pos, counted from 0 at the most significant bit of
        /// buff[0]. Bits are read in order and returned with the first one highest. For example,
        /// the byte 0xB0 with pos 0 and len 3 gives 101, which is 5. len must not exceed 32.
        /// </summary>
        public static uint getbitu(byte[] buff, int pos, int len)
        {
            uint value = 0;
            for (int i = pos; i < (pos + len); i++)
            {
                value = ((value << 1) + ((uint)(((buff[i / 8] >> (7 - (i % 8))) & 0x1))));
            }
            return value;
        }
        /// <summary>
        /// Extracts the field as GetBitUInt32 does, then sign-extends it from its top bit. For
        /// example, the 8-bit field 0xF0 has its top bit set, so the bits above it are filled with
        /// ones and the result is -16. A 32-bit field is simply cast to int.
        /// </summary>
        public static int GetBitInt32(uint data, int bitStart, int bitsLength)
        {
            uint tem;
            uint Outpt;
            Outpt = data << (32 - (bitStart - 1 + bitsLength));
            Outpt = Outpt >> (32 - (bitStart - 1 + bitsLength));
            Outpt >>= bitStart - 1;
            tem = 1;
            tem <<= bitsLength - 1;
            tem = Outpt & tem;
            if (tem >= 1 && bitsLength != 32)
            {
                tem = uint.MaxValue << bitsLength;
                Outpt |= tem;
            }
            return (int)Outpt;
        }
        /// <summary>
        /// Selects the key offset in CacheEphBin and JudgeEphFull: 0 for GPS, 35 for BDS and 67 for
        /// GLO.
        /// </summary>
        public enum NavSys : int
        {
            GPS = 0,
            BDS = 1,
            GLO = 2,
        }
    }
}
