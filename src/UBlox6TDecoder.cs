/*
 * Decodes a stream of u-blox UBX binary messages into GPS observation epochs and GPS ephemerides,
 * which callers collect through the Get methods. Bytes passed to DecodeStream are appended to
 * listBuffer. Decode then scans the buffered bytes for the 0xB5 0x62 sync pair and checks each
 * complete RXM-RAW or RXM-EPH frame with the UBX checksum before decoding it. The consumed prefix
 * is then removed, so a partial frame waits for more input. Each decoded result goes into a list
 * and raises a public flag; the Get methods return the buffered results and lower their flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using GPSData;
namespace BRANOVO
{
    public class UBlox6TDecoder
    {
        List<double[]> stationBLHList;

        //全局的头文件 - 扩充一下
        List<NFileHeader> headerList;

        List<EpochObserv> epochList;

        List<NavData> gpsNavList;

        List<GLONav> gloNavList;

        /// <summary>
        /// Replaced by a new EpochObserv for each RXM-RAW frame; the object added to epochList is
        /// this same instance.
        /// </summary>
        EpochObserv currentEpoch;

        /// <summary>
        /// Decode sets these when it stores a message, and the Get methods clear them:
        /// _bIs_1004Finished marks an RXM-RAW epoch and _bIs_1019Finished an RXM-EPH ephemeris.
        /// </summary>
        public bool _bIs_1004Finished;
        public bool _bIs_1012Finished;
        public bool _bIs_1019Finished;
        public bool _bIs_1020Finished;
        public bool _bIs_1005Finished;
        public bool _bIs_POSBLHFinished;
        public bool _bIs_ION_Finished;

        /// <summary>
        /// Received bytes not yet consumed by Decode; DecodeStream appends to it and trims it from
        /// the front.
        /// </summary>
        public List<Byte> listBuffer;
        int bufferIndex;

        //获取电离层
        public NFileHeader[] GetIONdatas()
        {
            NFileHeader[] lsitNav = null;

            lsitNav = headerList.ToArray();
            headerList.Clear();
            _bIs_ION_Finished = false;

            return lsitNav;
        }

        /// <summary>
        /// Returns every buffered epoch and empties epochList.
        /// </summary>
        public EpochObserv[] GetGNSSEpochdatas()
        {
            EpochObserv[] Epoch = null;

            Epoch = epochList.ToArray();
            epochList.Clear();
            _bIs_1004Finished = false;

            return Epoch;
        }

        /// <summary>
        /// Takes the GPS part of each buffered epoch but leaves epochList as it is, so a repeated
        /// call or a later GetGNSSEpochdatas returns the same epochs again; only the flag is reset.
        /// </summary>
        public Observ[] GetGPSOdatas()
        {
            Observ[] OArray = null;
            List<Observ> l = new List<Observ>();
            for (int i = 0; i < epochList.Count; i++)
            {
                l.Add(epochList[i].Gps);
            }

            OArray = l.ToArray();
            l.Clear();
            _bIs_1004Finished = false;

            return OArray;
        }

        /// <summary>
        /// Like GetGPSOdatas but for the GLONASS part; epochList is not emptied and the 1012 flag
        /// is reset.
        /// </summary>
        public GloOneObserv[] GetGLOOdatas()
        {
            GloOneObserv[] OArray = null;

            List<GloOneObserv> l = new List<GloOneObserv>();
            for (int i = 0; i < epochList.Count; i++)
            {
                l.Add(epochList[i].Glo);
            }

            OArray = l.ToArray();
            _bIs_1012Finished = false;
            l.Clear();

            return OArray;
        }

        //获取NAV列表
        public NavData[] GetGPSNdatas()
        {
            NavData[] lsitNav = null;

            lsitNav = gpsNavList.ToArray();
            gpsNavList.Clear();
            _bIs_1019Finished = false;

            return lsitNav;
        }

        //获取NAV列表
        public GLONav[] GetGLONdatas()
        {
            GLONav[] lsitNav = null;

            lsitNav = gloNavList.ToArray();
            gloNavList.Clear();
            _bIs_1020Finished = false;

            return lsitNav;
        }

        /// <summary>
        /// The returned list is a new list, so clearing stationBLHList does not empty it; the
        /// double arrays inside are the same objects.
        /// </summary>
        public List<double[]> GetStationBLH()
        {
            List<double[]> stationBLH = new List<double[]>(stationBLHList);
            stationBLHList.Clear();
            _bIs_POSBLHFinished = false;
            return stationBLH;
        }

        /// <summary>
        /// Reads the whole file into one array sized from the stream length, for example to pass to
        /// DecodeStream(byte[]).
        /// </summary>
        public byte[] ReadBytes(string fPath)
        {
            byte[] readBytesFrmFile = null;
            using (FileStream fs = new FileStream(fPath, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs, Encoding.Default))
                {
                    readBytesFrmFile = new byte[fs.Length];
                    br.Read(readBytesFrmFile, 0, (int)fs.Length);
                    br.Close();
                }
                fs.Close();
            }
            return readBytesFrmFile;
        }

        /// <summary>
        /// Appends length bytes taken from index start, drops what Decode consumed, then caps the
        /// backlog: if 6500 bytes remain, the oldest 3000 are discarded, leaving 3500.
        /// </summary>
        public void DecodeStream(byte[] ReadByts, int start, int length)
        {
            for (int i = 0; i < length; i++)
            {
                listBuffer.Add(ReadByts[start + i]);
            }

            listBuffer.RemoveRange(0, Decode(listBuffer.ToArray()));

            if (listBuffer.Count() > 3000 * 2)
            {
                listBuffer.RemoveRange(0, 3000);
            }

        }

        /// <summary>
        /// Same as the ranged overload, but appends the whole array.
        /// </summary>
        public void DecodeStream(byte[] read)
        {
            for (int i = 0; i < read.Length; i++)
            {
                listBuffer.Add(read[i]);
            }
            int UBX = Decode(listBuffer.ToArray());

            listBuffer.RemoveRange(0, UBX);

            if (listBuffer.Count() > 3000 * 2)
            {
                listBuffer.RemoveRange(0, 3000);
            }
        }

        /// <summary>
        /// Returns how many leading bytes the caller may drop. The scan stops once fewer than 29
        /// bytes remain past i, or at a sync pair whose frame is incomplete. For example, 100 bytes
        /// with no sync pair end the loop at i = 72, and the method returns 71, keeping the last 29
        /// bytes.
        /// </summary>
        public int Decode(byte[] Buffer)
        {
            int dindex = 0;
            UInt16 classID;
            UInt16 qq;
            int payload = 0;
            int i = 0;
            while (i < Buffer.Length - 28)
            {
                if (Buffer[i] == 0xB5 && Buffer[i + 1] == 0x62)
                {
                    // The class and message ID bytes, followed by the payload length, which
                    // BitConverter reads from bytes 4 and 5 in host byte order.
                    classID = Buffer[i + 2];
                    qq = Buffer[i + 3];
                    payload = BitConverter.ToUInt16(Buffer, i + 4);

                    // The frame is handled only when all of it, 6 header bytes, the payload and 2
                    // checksum bytes, is already in the buffer; otherwise the scan stops here, so
                    // the frame stays buffered for the next call.
                    if (Buffer.Length - i < payload + 8)
                    {
                        break;
                    }
                    // Class 2, ID 16. If the checksum fails, i stays on the sync byte and the scan
                    // moves on by one byte.
                    if (classID == 2 && qq == 16 && Buffer.Length - i >= payload + 8)
                    {
                        // RXM-RAW
                        if (ubloxchecksum(Buffer, i, payload))
                        {
                            // The index moves to the start of the payload; once the message is
                            // decoded it moves past the whole frame.
                            i += 6;
                            // The time of week in milliseconds is scaled to seconds, so 345600000
                            // becomes 345600.0.
                            double st = BitConverter.ToInt32(Buffer, i) * 0.001;
                            double week = BitConverter.ToInt16(Buffer, i + 4);
                            // The satellite count byte is capped by what the payload can hold: a
                            // payload of 128 allows (128 - 8) / 24 = 5 blocks, so a count byte of
                            // 7 still reads only 5.
                            int satCount = Math.Min((int)Buffer[i + 6], (payload - 8) / 24);
                            i += 8;
                            // Each message is one epoch of GPS carrier phase (cycles), range (m)
                            // and Doppler (Hz), handed on to the epoch list.
                            currentEpoch = new EpochObserv();
                            currentEpoch.EpochTime = new GPStime((int)week, st);
                            List<GpsObsev> sats = new List<GpsObsev>();

                            for (int n = 0; n < satCount; n++)
                            {
                                // Each 24-byte block holds a double at offset 0 (phase), a double
                                // at 8 (range), a float at 16 (Doppler) and the satellite number
                                // at 20.
                                int svIndex = i + n * 24;
                                double t = BitConverter.ToDouble(Buffer, svIndex);
                                double x = BitConverter.ToDouble(Buffer, svIndex + 8);
                                double y = BitConverter.ToSingle(Buffer, svIndex + 16);
                                int sv = Buffer[svIndex + 20];
                                // C/N0 (dBHz) is the signed byte after the quality byte that follows sv.
                                sats.Add(new GpsObsev { Prn = (short)sv, L1 = t, C1 = x, D1 = y, S1 = (sbyte)Buffer[svIndex + 22] });
                            }
                            currentEpoch.Gps.GpsObsevN = sats.ToArray();
                            currentEpoch.Gps.obsnum = sats.Count;
                            currentEpoch.Gps.Gpstime = currentEpoch.EpochTime;
                            epochList.Add(currentEpoch);
                            _bIs_1004Finished = true;
                            // i is 14 bytes into the frame of payload + 8 bytes; the i++ below
                            // adds the last byte, so the scan resumes after the checksum.
                            i += payload - 7;
                        }
                    }
                    else if (classID == 2 && qq == 49 && Buffer.Length - i >= payload + 8)
                    {
                        // RXM-EPH
                        if (ubloxchecksum(Buffer, i, payload) && payload != 8)
                        {
                            i += 6;
                            // Only the payload is copied, so DecodeUbxEph.decode reads offsets
                            // from the start of the payload.
                            byte[] ieps = new byte[payload];
                            Array.Copy(Buffer, i, ieps, 0, payload);
                            gpsNavList.Add(DecodeUbxEph.decode(ieps));
                            _bIs_1019Finished = true;
                            // Past the payload and checksum, as for RXM-RAW.
                            i += payload + 1;
                        }
                    }
                }
                i++;
            }
            // The byte before the stop point is kept too: after a break at i = 40 the caller drops
            // 39 bytes, so that frame's sync pair sits at index 1 on the next call.
            dindex = Math.Max(0, i - 1);
            return dindex;
        }

        /// <summary>
        /// An 8-bit Fletcher sum over len + 4 bytes from start + 2 (class, ID, both length bytes
        /// and the payload), wrapping modulo 256. The two sums are compared with the bytes at start
        /// + len + 6 and start + len + 7. Decode calls it only once the whole frame is in the
        /// buffer.
        /// </summary>
        public static bool ubloxchecksum(byte[] buff, int start, int len)
        {
            byte checksum = 0;
            byte checksum2 = 0;
            for (int i = 0; i < len + 4; i++)
            {
                checksum += buff[start + i + 2];
                checksum2 += checksum;
            }
            if (checksum == buff[start + len + 8 - 2] && checksum2 == buff[start + len + 8 - 1])
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Creates every list empty; listBuffer has to exist before DecodeStream appends to it.
        /// </summary>
        public UBlox6TDecoder()
        {
            stationBLHList = new List<double[]>();
            headerList = new List<NFileHeader>();
            epochList = new List<EpochObserv>();
            gpsNavList = new List<NavData>();
            gloNavList = new List<GLONav>();
            currentEpoch = new EpochObserv();
            listBuffer = new List<Byte>();
        }

    }
}
