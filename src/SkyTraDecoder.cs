/*
 * Turns a raw receiver byte stream into GPS and BeiDou observation epochs and broadcast
 * ephemerides. Bytes are appended to a rolling buffer by ParseByte or ParseByteArray. Each append
 * rescans the buffer with ParseFrames, which finds frames (0xA0 0xA1 sync, two-byte length,
 * payload, XOR checksum) and dispatches complete frames with a matching checksum to DecodeMessage
 * by their first payload byte. A time message stores the week, seconds and an issue byte, and
 * later observation messages must carry the same issue byte. Navigation subframes and pages are
 * gathered per satellite until a full set exists, then decoded by the nested DecodeRawEph bit
 * readers. Results pile up in lists that the caller drains with the Get methods, which also clear
 * the matching Finished flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
namespace BRANOVO
{
/// <summary>
/// Holds the parse state for one byte stream. Frame offsets in the decode methods are taken from
/// m_lPos, so they only give correct results while ParseFrames has m_lPos on the frame's first sync
/// byte.
/// </summary>
public class SkyTraDecoder
{
	/// <summary>
	/// NUM_2Pn holds 2 to the power n and NUM_2Nn holds 2 to the power -n; the nested decoder uses
	/// several of them as scale factors.
	/// </summary>
	public const Double PI = 3.1415926535898;
	public const Double PI_2 = 1.5707963267949;

	public const Int32 SEC_OF_MIN = 60;
	public const Int32 SEC_OF_HOUR = 3600;
	public const Int32 SEC_OF_DAY = 86400;
	public const Int32 SEC_OF_WEEK = 604800;

	public const Double JD_19800106 = 2444244.5;
	public const Double JD_20060101 = 2453736.5;

	public const Double NUM_2P3 = 8.0;
	public const Double NUM_2P4 = 16.0;
	public const Double NUM_2P6 = 64.0;
	public const Double NUM_2P11 = 2048.0;
	public const Double NUM_2P12 = 4096.0;
	public const Double NUM_2P14 = 16384.0;
	public const Double NUM_2P15 = 32768.0;
	public const Double NUM_2P16 = 65536.0;
	public const Double NUM_2P17 = 131072.0;
	public const Double NUM_2P24 = 16777216.0;
	public const Double NUM_2P26 = 67108864.0;
	public const Double NUM_2P28 = 268435456.0;
	public const Double NUM_2P32 = 4294967296.0;
	public const Double NUM_2P60 = 1152921504606847000.0;

	public const Double NUM_2N0 = 1.0;
	public const Double NUM_2N5 = 0.03125;
	public const Double NUM_2N6 = 0.015625;
	public const Double NUM_2N11 = 0.00048828125;
	public const Double NUM_2N19 = 0.0000019073486328125;
	public const Double NUM_2N20 = 0.00000095367431640625;
	public const Double NUM_2N21 = 0.000000476837158203125;
	public const Double NUM_2N23 = 0.000000119209289550781;
	public const Double NUM_2N24 = 0.0000000596046447753906;
	public const Double NUM_2N27 = 0.00000000745058059692383;
	public const Double NUM_2N29 = 0.00000000186264514923096;
	public const Double NUM_2N30 = 0.000000000931322574615479;
	public const Double NUM_2N31 = 0.000000000465661287307739;
	public const Double NUM_2N32 = 0.000000000232830643653869;
	public const Double NUM_2N33 = 0.000000000116415321826935;
	public const Double NUM_2N38 = 0.00000000000363797880709171;
	public const Double NUM_2N43 = 0.000000000000113686837721616;
	public const Double NUM_2N50 = 0.000000000000000888178419700125;
	public const Double NUM_2N55 = 0.0000000000000000277555756156289;
	public const Double NUM_2N66 = 0.0000000000000000000135525271560688;

	/// <summary>
	/// Each flag is set to true when a decode adds an item to the matching list, and reset to false
	/// by the matching Get method. A caller can poll a flag before draining: 3001 covers epochs,
	/// 30031 GPS, 30032 GLONASS and 30033 BeiDou.
	/// </summary>
	public Boolean _bIs_3001Finished;
	public Boolean _bIs_30031Finished;
	public Boolean _bIs_30032Finished;
	public Boolean _bIs_30033Finished;

	/// <summary>
	/// Decoded results wait here until a Get method copies them out and clears the list. Nothing in
	/// this class adds to the GLONASS list.
	/// </summary>
	private System.Collections.Generic.List<GPSData.EpochObserv> m_listGNSSEpochdata;
	private System.Collections.Generic.List<GPSData.NavData> m_listGPSEph;
	private System.Collections.Generic.List<GPSData.GLONav> m_listGLOEph;
	private System.Collections.Generic.List<GPSData.CMPNav> m_listBDSEph;

	/// <summary>
	/// Rolling receive buffer of 60000 bytes. Only the first _dataLen bytes are valid, and the
	/// trimming in the Parse methods keeps the count from going past that size.
	/// </summary>
	private Byte[] _theBytes;
	private Int32 _dataLen;//算法里用到的，解码数据的长度

	private Int32 _payloadLen;//当前消息的有效载荷长度

	/// <summary>
	/// One 150-byte block per PRN index, holding five 30-byte subframes at offsets 0, 30, 60, 90
	/// and 120. The PRN index is a single payload byte, so the 300 slots cover every value it can
	/// take.
	/// </summary>
	public List<Byte[]> listEphBuff;

	/// <summary>
	/// Static, so the expected-subframe counters are shared by every SkyTraDecoder instance, while
	/// listEphBuff belongs to each instance. A value of 0 means no sequence is in progress; a value
	/// of n means subframe n is expected next.
	/// </summary>
	public static Byte[] EphemerisStartFlag = new Byte[300];//对应表格，每一颗卫星的当前接收星历桢号

	//BDS-1星历缓存
	public List<Byte[]> BDS1_5=new List<Byte[]>();
	/// <summary>
	/// Indexed by PRN minus 201, so only PRNs 201 to 205 are kept. Each entry holds ten 30-byte
	/// pages, with page n stored at index n-1.
	/// </summary>
	public List<List<Byte[]>> listEphBuff_BDS1_5;
	public static Byte[] EphemerisStartFlag1_5 = new Byte[5];//对应表格，每一颗卫星的当前接收星历桢号

	private Int32 m_lPos; //当前解码命令超始地址
	private Byte[] bArray;
	private Byte[] eph_Data_HexArray = new Byte[3];
	private Byte[] dataFP;

	/// <summary>
	/// lToc, lWeek and dSecond are written by DecodeTime and read by DecodeObs. lToc holds the
	/// issue byte of the last time message, and an observation message is kept only when its own
	/// issue byte equals it.
	/// </summary>
	private Int32 lToc;
	private Int32 lWeek;

	private Double dSecond;

	/// <summary>
	/// Every per-satellite buffer is allocated up front, so the update methods can index them by
	/// PRN without checking for null. After the loop, BDS1_5 refers to the last of the five page
	/// lists.
	/// </summary>
	public SkyTraDecoder()
	{
		_theBytes = new Byte[60000];
		m_listGNSSEpochdata = new System.Collections.Generic.List<GPSData.EpochObserv>();
		m_listGPSEph = new System.Collections.Generic.List<GPSData.NavData>();
		m_listGLOEph = new System.Collections.Generic.List<GPSData.GLONav>();
		m_listBDSEph = new System.Collections.Generic.List<GPSData.CMPNav>();

		listEphBuff = new List<Byte[]>();

		for (int prn = 0; prn < 300; prn++)
		{
			listEphBuff.Add(new Byte[150]);
		}

		//实例化BDS-1星历缓存
		listEphBuff_BDS1_5 = new List<List<Byte[]>>();
		for (int prn = 0; prn < 5; prn++)
		{
			BDS1_5 = new List<Byte[]>();
			for (int page = 0; page < 10; page++)
			{
				BDS1_5.Add(new Byte[30]);
			}
			listEphBuff_BDS1_5.Add(BDS1_5);
		}
	}

	/// <summary>
	/// Hands back a snapshot of the queued epochs and empties the queue. A second call with no new
	/// data in between returns an empty array.
	/// </summary>
	public GPSData.EpochObserv[] GetGNSSEpochdatas()
	{
		GPSData.EpochObserv[] GNSSEpochdatas;

		GNSSEpochdatas = m_listGNSSEpochdata.ToArray();
		m_listGNSSEpochdata.Clear();
		_bIs_3001Finished = false;
		return GNSSEpochdatas;
	}

	public GPSData.NavData[] GetGPSNdatas()
	{
		GPSData.NavData[] GPSEphs;

		GPSEphs = m_listGPSEph.ToArray();
		m_listGPSEph.Clear();
		_bIs_30031Finished = false;
		return GPSEphs;
	}

	public GPSData.GLONav[] GetGLONdatas()
	{
		GPSData.GLONav[] GLOEphs;

		GLOEphs = m_listGLOEph.ToArray();
		m_listGLOEph.Clear();
		_bIs_30032Finished = false;
		return GLOEphs;
	}

	public GPSData.CMPNav[] GetCMPNdatas()
	{
		GPSData.CMPNav[] BDSEphs;

		BDSEphs = m_listBDSEph.ToArray();
		m_listBDSEph.Clear();
		_bIs_30033Finished = false;
		return BDSEphs;
	}

	/// <summary>
	/// Feeds one byte and rescans the whole buffer from its start. A frame that is still incomplete
	/// therefore stays buffered and is picked up on a later call.
	/// </summary>
	public void ParseByte(Byte ReadByt)
	{
		int i;
		_theBytes[_dataLen] = ReadByt;
		_dataLen++;
		// Past 50000 bytes, the oldest 30000 are dropped, including any partial frame among them.
		// For example, a count of 50001 falls to 20001, which leaves room below the 60000-byte
		// buffer size.
		if (_dataLen > 50000)
		{
			for (i = 0; i < _dataLen - 30000; ++i)
			{
				_theBytes[i] = _theBytes[30000 + i];
			}
			_dataLen -= 30000;
		}
		ParseFrames();
	}

	/// <summary>
	/// For example, a length of 25000 recurses twice with 10000 bytes each and then buffers the
	/// last 5000 here. Every slice is followed by its own trim and frame scan.
	/// </summary>
	public void ParseByteArray(Byte[] ReadByts, int start, int length)
	{
		Int32 i;
		Int32 j;
		// A chunk is taken in slices of at most 10000 bytes, each parsed before the next is
		// buffered, so the 60000-byte buffer never overflows.
		for (; length > 10000; start += 10000, length -= 10000)
		{
			ParseByteArray(ReadByts, start, 10000);
		}
		for (j = 0; j < length; j++)
		{
			_theBytes[_dataLen] = ReadByts[start + j];
			_dataLen++;
		}
		// Uses the same trim rule as ParseByte: beyond 50000 bytes, the oldest 30000 are
		// discarded.
		if (_dataLen > 50000)
		{
			for (i = 0; i < _dataLen - 30000; ++i)
			{
				_theBytes[i] = _theBytes[30000 + i];
			}
			_dataLen -= 30000;
		}
		ParseFrames();
	}

	/// <summary>
	/// Scans from offset 0 for the sync pair. A complete frame with a matching checksum is decoded,
	/// and then it and every byte before it are removed from the buffer. Incomplete frames, bad
	/// checksums and stray bytes only advance the scan by one byte, so they are either completed by
	/// later input or trimmed away.
	/// </summary>
	private void ParseFrames()
	{
		Int32 i;
		Int32 frameLen;
		Byte[] lenBytes;
		Byte[] payload;

		m_lPos = 0;
		while (m_lPos < _dataLen)
		{
			if (_theBytes[m_lPos] == 0xA0 && _theBytes[m_lPos + 1] == 0xA1)
			{
				// Fewer than two bytes after the sync pair means the length field has not arrived
				// yet, so scanning stops until more data comes.
				if (_dataLen - m_lPos - 2 < 2)
				{
					return;
				}
				lenBytes = new Byte[2];
				Array.Copy(_theBytes, m_lPos + 2, lenBytes, 0, 2);
				// The length is big-endian: bytes 0x00 0x09 give a nine-byte payload.
				_payloadLen = lenBytes[0] * 256 + lenBytes[1];

				//判断是否是完整的一桢
				if (_dataLen - m_lPos - 4 >= _payloadLen + 3)
				{
					// The copy takes the payload plus the checksum byte after it. A whole frame
					// needs payload + 3 bytes past the length field (checksum and two trailing
					// bytes), so a nine-byte payload makes a 16-byte frame.
					payload = new Byte[_payloadLen + 1];
					Array.Copy(_theBytes, m_lPos + 4, payload, 0, _payloadLen + 1);
					// XOR of the payload and its checksum byte is zero exactly when the checksum
					// equals the XOR of the payload. For example, payload 0x01 0x02 with checksum
					// 0x03 passes. DecodeMessage returns true in every case, so only the checksum
					// decides whether the frame is consumed.
					if (GetCheckSum(payload) == 0 && DecodeMessage())
					{
						//移除已解码的数据
						frameLen = m_lPos + 2 + 2 + _payloadLen + 1 + 2;
						// frameLen counts from buffer start to frame end, so the shift also
						// discards any unmatched bytes that came before the frame.
						for (i = 0; i < _dataLen - frameLen; i++)
						{
							_theBytes[i] = _theBytes[frameLen + i];
						}
						_dataLen -= frameLen;
						// With seven bytes or fewer left, no frame with a payload can be complete,
						// since framing alone takes seven bytes.
						if (_dataLen <= 7)
						{
							return;
						}
						// Setting the position to -1 restarts the scan at offset 0 after the
						// increment below, because the remaining bytes have just moved to the
						// front.
						m_lPos = -1;
					}
				}
			}
			//移动一个字节判断继续
			m_lPos++;
		}
	}

	/// <summary>
	/// The message id is the first payload byte, four bytes past the sync. Ids that are not listed
	/// are accepted and ignored.
	/// </summary>
	private bool DecodeMessage()
	{
		bool result = true;
		Int32 msgId;
		Int32 prn;
		GPSData.CMPNav aCMPEphemeris;

		msgId = _theBytes[m_lPos + 4];
		switch (msgId)
		{
			case 0xDC:
				DecodeTime();
				break;
			case 0xDD:
				DecodeObs();
				break;
			// Ids 0xE0 and 0xE2 share one path. Decoding runs only when UpdateEphemerisBuff has
			// just completed all five subframes, because any other arrival either leaves a zero
			// subframe or clears the block.
			case 0xE0:
				prn = UpdateEphemerisBuff();
				if (JudgeFrame(listEphBuff[prn]))
				{
					DecodeEphemeris(prn);
				}
				break;
			case 0xE2:
				prn = UpdateEphemerisBuff();
				if (JudgeFrame(listEphBuff[prn]))
				{
					DecodeEphemeris(prn);
				}
				break;
			case 0xE3:
				prn = UpdateEphemerisBuff_BDS1_5();
				// Repeats the 201 to 205 range check, because the update method returns PRNs
				// outside that range without touching any buffer. Decoding needs all ten pages to
				// be non-zero.
				if (prn < 201 || prn - 201 >= listEphBuff_BDS1_5.Count || !JudgeFrame(listEphBuff_BDS1_5[prn - 201]))
				{
					break;
				}
				aCMPEphemeris = DecodeRawEph.decodeBDS_D2(listEphBuff_BDS1_5[prn - 201]);
				// PRNs above 200 are BeiDou, so 203 is stored as satellite 3.
				aCMPEphemeris.ulPRN = (ulong)(prn - 200);
				m_listBDSEph.Add(aCMPEphemeris);
				_bIs_30033Finished = true;
				break;
		}
		return result;
	}

	/// <summary>
	/// Payload layout: id, issue byte, big-endian week in two bytes, then time of week in
	/// milliseconds as a big-endian four-byte value.
	/// </summary>
	public void DecodeTime()
	{
		Byte[] strGpsWeek = new Byte[2];
		Byte[] bTow = new Byte[4];
		Int32 lPos;
		Int32 lIOD;
		Int32 lGpsWeek;
		double fSecond;
		lPos = m_lPos + 4;
		lPos++;
		lIOD = _theBytes[lPos];
		lPos++;
		Array.Copy(_theBytes, lPos, strGpsWeek, 0, 2);
		lGpsWeek = strGpsWeek[0] * 256 + strGpsWeek[1];
		lPos += 2;

		//解析GPS接收时间（毫秒）
		Array.Copy(_theBytes, lPos, bTow, 0, 4);
		Array.Reverse(bTow);
		// Reversing lets BitConverter, on a little-endian host, read the big-endian field. Bytes
		// 00 00 03 E8 give 1000 ms, which is 1.0 s.
		fSecond = BitConverter.ToUInt32(bTow, 0) * 0.001;

		lToc = lIOD;
		lWeek = lGpsWeek;
		dSecond = fSecond;
	}

	/// <summary>
	/// Builds the ten-page set for PRNs 201 to 205 from messages whose payload is id, PRN, one
	/// skipped byte, then a 30-byte page. Only subframe 1 pages change the state, and they must
	/// arrive in page order 1 to 10.
	/// </summary>
	public int UpdateEphemerisBuff_BDS1_5()
	{
		Int32 PRN;
		Int32 Start;
		Int32 BitPos;
		Int32 FraID;
		Int32 page_num;
		Int32 j;

		Start = m_lPos + 4;
		Start++;
		PRN = _theBytes[Start];
		Start++;
		Start++;

		if (PRN < 201 || PRN - 201 >= listEphBuff_BDS1_5.Count || PRN - 201 >= EphemerisStartFlag1_5.Length)
		{
			return PRN;
		}

		// Bit offsets are absolute within _theBytes. The subframe number lies at bits 15 to 17 of
		// the page and the page number at bits 38 to 41, the same layout that decodeBDS_D2 reads.
		BitPos = Start * 8;
		BitPos += 15;
		FraID = (Int32)DecodeRawEph.GetBitUInt64(_theBytes, BitPos, 3);//子帧号
		BitPos += 23;
		page_num = (Int32)DecodeRawEph.GetBitUInt64(_theBytes, BitPos, 4);//页号

		// Page 1 always starts a fresh set, even if one was half built. The next check then finds
		// counter 1 equal to page 1 and stores it.
		if ((FraID == 1) && (page_num == 1))
		{
			for (j = 0; j < listEphBuff_BDS1_5[PRN - 201].Count; j++)
			{
				listEphBuff_BDS1_5[PRN - 201][j] = new Byte[30];
			}
			EphemerisStartFlag1_5[PRN - 201] = 1;
		}

		if (FraID == 1)
		{
			// An out-of-order page discards the whole set. For example, pages 1, 2, 4 clear
			// everything when 4 arrives because 3 was expected.
			if (EphemerisStartFlag1_5[PRN - 201] == page_num)
			{
				EphemerisStartFlag1_5[PRN - 201]++;
				if ((page_num >= 1) && (page_num <= 10))
				{
					Array.Copy(_theBytes, Start, listEphBuff_BDS1_5[PRN - 201][page_num - 1], 0, 30);
				}
			}
			else
			{
				for (j = 0; j < listEphBuff_BDS1_5[PRN - 201].Count; j++)
				{
					listEphBuff_BDS1_5[PRN - 201][j] = new Byte[30];
				}
				EphemerisStartFlag1_5[PRN - 201] = 0;
			}
		}

		// After page 10 the counter reads 11. It is reset to 0, but the ten pages stay in place,
		// so the caller sees a complete set right away.
		if (EphemerisStartFlag1_5[PRN - 201] == 11)
		{
			EphemerisStartFlag1_5[PRN - 201] = 0;
		}

		return PRN;
	}

	/// <summary>
	/// Payload layout is id, PRN, subframe number 1 to 5, then 30 bytes of subframe data. Subframe
	/// 1 starts a block, and each later subframe is kept only if it is the next one expected. For
	/// PRN 5, the sequence 1 to 5 moves the counter 1, 2, 3, 4, 5, 6 and fills bytes 0 to 149.
	/// </summary>
	public int UpdateEphemerisBuff()
	{
		Int32  PRN;
		Int32 Eph_Tse;
		Int32 Start;

		Start=m_lPos+4;
		Start++;
		PRN = _theBytes[Start];
		Start++;
		Eph_Tse = _theBytes[Start];
		Start++;
		// Subframe 1 clears the block and sets the counter to 1, so the check below accepts it.
		if (Eph_Tse == 1)
		{
			listEphBuff[PRN] = new Byte[150];
			EphemerisStartFlag[PRN] = 1;
		}
		if (Eph_Tse >= 1 && Eph_Tse <= 5 && EphemerisStartFlag[PRN] == Eph_Tse)
		{
			EphemerisStartFlag[PRN]++;
			Array.Copy(_theBytes, Start, listEphBuff[PRN], (Eph_Tse-1)*30, 30);
		}
		else
		{
			// A subframe that arrives out of sequence, or carries a number outside 1 to 5, wipes
			// the partial block and the counter. Collection then waits for the next subframe 1.
			listEphBuff[PRN] = new Byte[150];
			EphemerisStartFlag[PRN] = 0;
		}
		// Reaching 6 means subframe 5 has just been stored. The counter goes back to 0 while the
		// full block stays for JudgeFrame and DecodeEphemeris.
		if (EphemerisStartFlag[PRN] == 6)//形成整个星历块
		{
			EphemerisStartFlag[PRN] = 0;
		}

		return PRN;
	}

	/// <summary>
	/// Decodes a clone of the block, so a later reset of the slot cannot change the data being
	/// parsed. PRNs up to 35 are decoded as GPS and PRNs 206 to 214 as BeiDou D1; any other PRN
	/// produces nothing. The method always returns 1.
	/// </summary>
	public int DecodeEphemeris(Int32 prn)
	{
		Byte[] ephemeris_block;
		GPSData.NavData aEphemeris;
		GPSData.CMPNav aCMPEphemeris;

		ephemeris_block = (Byte[])listEphBuff[prn].Clone();
		//GPS
		if (prn <= 35)
		{
			aEphemeris = DecodeRawEph.decodeGPS(ephemeris_block);
			aEphemeris.ulPRN = (ulong)prn;
			m_listGPSEph.Add(aEphemeris);
			_bIs_30031Finished = true;
			return 1;
		}
		//BDS D1
		if ((prn >= 206) && (prn <= 214))
		{
			aCMPEphemeris = DecodeRawEph.decodeBDS_D1(ephemeris_block);
			aCMPEphemeris.ulPRN = (ulong)(prn - 200);
			m_listBDSEph.Add(aCMPEphemeris);
			_bIs_30033Finished = true;
		}
		return 1;
	}

	/// <summary>
	/// Reverses eight bytes so that BitConverter, on a little-endian host, reads a big-endian
	/// double.
	/// </summary>
	private Byte[] SwapBytes8(Byte[] a)
	{
		Byte[] natRes = new Byte[8];
		natRes[0] = a[7];
		natRes[1] = a[6];
		natRes[2] = a[5];
		natRes[3] = a[4];
		natRes[4] = a[3];
		natRes[5] = a[2];
		natRes[6] = a[1];
		natRes[7] = a[0];
		return natRes;
	}

	/// <summary>
	/// Each satellite record is 23 bytes: PRN, C/N0 byte, 8-byte pseudorange, 8-byte carrier phase,
	/// 4-byte Doppler, then a status byte. The status byte is read first, at PRN + 22, because it
	/// decides which values are zeroed.
	/// </summary>
	public int DecodeObs()
	{
		Byte[] bDoppler = new Byte[4];
		Byte[] bValue = new Byte[8];
		Int32 lPos;
		Int32 lIOD;
		Int32 lNumPerFrame;
		Int32 i;
		Int32 lPRN;
		Int32 lChannelOrder;
		Double dCNR;
		Double dPseudoRange;
		Double dCarrierPhase;
		Single fDoppler;
		System.Collections.Generic.List<GPSData.CmpObsev> listBDSObsev;
		System.Collections.Generic.List<GPSData.GpsObsev> listGPSObsev;
		GPSData.GpsObsev GpsData;
		GPSData.CmpObsev CmpData;
		GPSData.EpochObserv GNSSEpochData;

		lPos = m_lPos + 4;
		lPos++;
		lIOD = _theBytes[lPos];
		lPos++;
		lNumPerFrame = _theBytes[lPos];
		// Observations are kept only when their issue byte matches the last time message, so each
		// epoch is stamped with its own time. A mismatch, or an observation message before any
		// time message, discards the frame.
		if (lIOD != lToc)
		{
			return 1;
		}

		listBDSObsev = new System.Collections.Generic.List<GPSData.CmpObsev>();
		listGPSObsev = new System.Collections.Generic.List<GPSData.GpsObsev>();
		for (i = 0; i < lNumPerFrame; i++)
		{
			lPos++;
			lPRN = _theBytes[lPos];//接收卫星的PRN号,1字节
			lChannelOrder = _theBytes[lPos + 22];//通道状态标志字

			//载噪比
			lPos++;
			// Works out to 2*b - 64. A byte of 45 gives ((5 * 0.5) + 4) * 4 = 26.
			dCNR = ((_theBytes[lPos] - 40.0) * 0.5 + 4.0) * 4.0;

			//伪距
			lPos++;
			Array.Copy(_theBytes, lPos, bValue, 0, 8);
			bValue = SwapBytes8(bValue);
			dPseudoRange = BitConverter.ToDouble(bValue, 0);
			// Status bit 0 clear zeroes the pseudorange, bit 2 clear zeroes the carrier phase, and
			// bit 1 clear zeroes the Doppler.
			if ((lChannelOrder & 1) == 0)
			{
				dPseudoRange = 0.0;
			}

			//载波相位
			lPos += 8;
			Array.Copy(_theBytes, lPos, bValue, 0, 8);
			bValue = SwapBytes8(bValue);
			dCarrierPhase = BitConverter.ToDouble(bValue, 0);
			if ((lChannelOrder & 4) == 0)
			{
				dCarrierPhase = 0.0;
			}

			//多普勒
			lPos += 8;
			Array.Copy(_theBytes, lPos, bDoppler, 0, 4);
			Array.Reverse(bDoppler);
			fDoppler = BitConverter.ToSingle(bDoppler, 0);
			if ((lChannelOrder & 2) == 0)
			{
				fDoppler = 0f;
			}
			// After this step lPos sits on the status byte, so the increment at the top of the
			// next pass lands on the next record's PRN.
			lPos += 4;

			// PRNs 36 to 200 match neither branch and are dropped.
			if (lPRN <= 35)
			{
				GpsData = new GPSData.GpsObsev();
				GpsData.Prn = (short)lPRN;
				GpsData.C1 = dPseudoRange;
				GpsData.L1 = dCarrierPhase;
				GpsData.D1 = fDoppler;
				GpsData.S1 = dCNR;
				listGPSObsev.Add(GpsData);
			}
			else if (lPRN >= 201)
			{
				CmpData = new GPSData.CmpObsev();
				CmpData.Prn = (short)(lPRN - 200);
				CmpData.C1 = dPseudoRange;
				CmpData.L1 = dCarrierPhase;
				CmpData.D1 = fDoppler;
				CmpData.S1 = dCNR;
				listBDSObsev.Add(CmpData);
			}
		}

		GNSSEpochData = new GPSData.EpochObserv();
		if (listBDSObsev.Count > 0)
		{
			GNSSEpochData.Cmp.CmpObsevN = listBDSObsev.ToArray();
			GNSSEpochData.Cmp.Gpstime = new GPSData.GPStime(lWeek, dSecond);
		}
		if (listGPSObsev.Count > 0)
		{
			GNSSEpochData.Gps.GpsObsevN = listGPSObsev.ToArray();
			GNSSEpochData.Gps.Gpstime = new GPSData.GPStime(lWeek, dSecond);
		}
		// An epoch with no GPS or BeiDou satellites is not queued, and the flag stays unchanged.
		if (listBDSObsev.Count <= 0 && listGPSObsev.Count <= 0)
		{
			return 1;
		}

		GNSSEpochData.EpochTime = new GPSData.GPStime(lWeek, dSecond);
		GNSSEpochData.Gps.obsnum = listGPSObsev.Count;
		GNSSEpochData.Cmp.obsnum = listBDSObsev.Count;
		m_listGNSSEpochdata.Add(GNSSEpochData);   //在这里加数据
		_bIs_3001Finished = true;
		return 1;
	}

	/// <summary>
	/// Reads a whole file into memory as raw bytes. The encoding given to BinaryReader has no
	/// effect on Read into a byte array.
	/// </summary>
	public Byte[] ReadBytes(String fPath)
	{
		//打开文件
		FileStream fs;
		fs = new FileStream(fPath, FileMode.Open, FileAccess.Read);

		BinaryReader br = new BinaryReader(fs, Encoding.Default); //设置文件流的编码方式
		Byte[] EPhBytes = new byte[fs.Length];
		br.Read(EPhBytes, 0, (int) (fs.Length)); //表示从0开始读取，到最后

		fs.Close();
		br.Close();
		return EPhBytes;
	}

	/// <summary>
	/// XOR of all bytes. An empty array gives 0.
	/// </summary>
	public static Byte GetCheckSum(Byte[] data)
	{
		Byte ckSum = 0;
		Byte[] Block = data;
		int j;

		for (j = 0; j < Block.Length; ++j)
		{
			ckSum = Convert.ToByte(ckSum ^ Block[j]);
		}
		return ckSum;
	}

	/// <summary>
	/// Returns false as soon as any 30-byte entry is all zeros. Entries of other lengths are
	/// skipped, and an empty list returns true. The comparison is done on the hyphenated hex
	/// strings.
	/// </summary>
	public bool JudgeFrame(System.Collections.Generic.List<Byte[]> Data)
	{
		Boolean OK = true;
		Byte[] str = new Byte[30];
		String str2 = BitConverter.ToString(new Byte[30]);
		for (Int32 i = 0; i < Data.Count; ++i)
		{
			str = Data[i];
			if (str.Length == 30)
			{
				if (BitConverter.ToString(str) == str2)
				{
					OK = false;
					return OK;
				}
			}
		}
		return OK;
	}

	/// <summary>
	/// Checks the five 30-byte subframes of a 150-byte block and fails if any of them is all zeros.
	/// The block must hold at least 150 bytes.
	/// </summary>
	public bool JudgeFrame(Byte[] Data)
	{
		Boolean OK = true;
		Byte[] str = new Byte[30];
		String str2 = BitConverter.ToString(new Byte[30]);
		for (Int32 i = 0; i < 5; i++)
		{
			Array.Copy(Data, i * 30, str, 0, 30);
			if (BitConverter.ToString(str) == str2)
			{
				OK = false;
				return OK;
			}
		}
		return OK;
	}

	/// <summary>
	/// Static field decoders for assembled navigation data. Bit positions count from the most
	/// significant bit of byte 0, and each raw integer is scaled by powers of two. Angles are
	/// multiplied by GPS_PI to turn semicircles into radians.
	/// </summary>
	public class DecodeRawEph
	{
		//Define the coefficient
		private static double TWO_P3 = (8.0);
		private static double TWO_P4 = NUM_2P4;
		private static double TWO_N5 = NUM_2N5;
		private static double TWO_N19 = NUM_2N19;
		private static double TWO_N20 = NUM_2N20;
		private static double TWO_N29 = (1.862645149230957e-09);
		private static double TWO_N31 = (4.656612873077393e-10);
		private static double TWO_N33 = (1.1641532182693481e-10);
		private static double TWO_N43 = (1.1368683772161603e-13);
		private static double TWO_N55 = (2.7755575615628914e-17);
		private static double TWO_N50 = NUM_2N50;
		private static double TWO_N66 = NUM_2N66;
		private static double TWO_N6 = NUM_2N6;
		private static double GPS_PI = 3.141592653589793;

		//解码GPS星历参数
		public static GPSData.NavData decodeGPS(Byte[] dat)
		{
			// Expects five 30-byte subframes of 240 bits each (ten 24-bit words), so subframe 2
			// starts at bit 240 and subframe 3 at bit 480. The first 48 bits of each subframe are
			// skipped, and only subframes 1 to 3 are read.
			GPSData.NavData gpsephdata = new GPSData.NavData();
			Int32 PositionPoint = 0, week = 0;
			Int32 health = 0;
			Int32 iodc_msb = 0, iodc_lsb = 0, iodc = 0;
			Int32 iode = 0, iode3 = 0;
			double fit = 0;

			double af0 = 0, af1 = 0, af2 = 0;
			double crs = 0, crc = 0;
			double cic = 0, cis = 0, cuc = 0, cus = 0;
			double deta_n = 0, M0 = 0, ecc = 0, sqrtA = 0, I0 = 0, omg = 0, OMG0 = 0;
			double omgdot = 0;
			double dot = 0, toe = 0, toc = 0;
			double tgd = 0;

			//子帧1
			PositionPoint = 48;
			// The 10-bit week number is raised by 1024. Raw 200 gives 1224.
			week = (Int32) GetBitUInt64(dat, PositionPoint, 10) + 1024; PositionPoint += 10;//参考周
			GetBitUInt64(dat, PositionPoint, 2); PositionPoint += 2;
			GetBitUInt64(dat, PositionPoint, 4); PositionPoint += 4;//URA值
			health = (Int32) GetBitUInt64(dat, PositionPoint, 6); PositionPoint += 6;//健康状态
			iodc_msb = (Int32) GetBitUInt64(dat, PositionPoint, 2); PositionPoint += 2;//时钟数据发行高2位
			GetBitUInt64(dat, PositionPoint, 1); PositionPoint += 1;
			PositionPoint = 160;
			tgd = (int) GetBitInt64(dat, PositionPoint, 8)*TWO_N31; PositionPoint += 8;//偏差
			iodc_lsb = (Int32) GetBitUInt64(dat, PositionPoint, 8); PositionPoint += 8;//时钟数据发行低8位
			// A 16-bit value in units of 16 s: raw 3600 gives 57600 s.
			toc = (int) GetBitUInt64(dat, PositionPoint, 16)*TWO_P4; PositionPoint += 16;//时钟数据参考时间
			af2 = (int) GetBitInt64(dat, PositionPoint, 8)*TWO_N55; PositionPoint += 8;//钟漂计算多项式系数a2
			af1 = (int) GetBitInt64(dat, PositionPoint, 16)*TWO_N43; PositionPoint += 16;//本地钟修正计算多项式系数a1
			af0 = (int) GetBitInt64(dat, PositionPoint, 22)*TWO_N31; PositionPoint += 22;//本地钟修正计算多项式系数a0
			// Ten-bit IODC: high bits 2 and low byte 0x10 give 528.
			iodc = (iodc_msb << 8) + iodc_lsb;

			//子帧2
			PositionPoint = 240;
			PositionPoint += 48;
			iode = (Int32) GetBitUInt64(dat, PositionPoint, 8); PositionPoint += 8;//星历数据发行
			crs = (int) GetBitInt64(dat, PositionPoint, 16)*TWO_N5; PositionPoint += 16;//卫星轨道半径的正弦调和改正项振幅
			deta_n = (int) GetBitInt64(dat, PositionPoint, 16)*GPS_PI*TWO_N43; PositionPoint += 16;//计算星历参考时刻的平均角速度与卫星运动平均角速度
			M0 = (int) GetBitInt64(dat, PositionPoint, 32)*GPS_PI*TWO_N31; PositionPoint += 32;//历书计算参考时刻的平近点角
			// The jumps to 360, 408 and 456 skip to the word boundaries where the next fields
			// begin.
			PositionPoint = 360;
			cuc = (int) GetBitInt64(dat, PositionPoint, 16)*TWO_N29; PositionPoint += 16;//卫星纬度幅角余弦调和正改项振幅
			ecc = (int) GetBitUInt64(dat, PositionPoint, 32)*TWO_N33; PositionPoint += 32;//卫星轨道偏心率
			PositionPoint = 408;
			cus = (int) GetBitInt64(dat, PositionPoint, 16)*TWO_N29; PositionPoint += 16;//卫星纬度幅角正弦调和正改项振幅
			sqrtA = GetBitUInt64(dat, PositionPoint, 32)*TWO_N19; PositionPoint += 32;//卫星轨道长半轴平方根
			PositionPoint = 456;
			toe = (int) GetBitUInt64(dat, PositionPoint, 16)*TWO_P4; PositionPoint += 16;//星历参数参考时间
			fit = (int) GetBitUInt64(dat, PositionPoint, 1);//Fit Interval Flag

			//子帧3
			PositionPoint = 480;
			PositionPoint += 48;
			cic = (int) GetBitInt64(dat, PositionPoint, 16)*TWO_N29; PositionPoint += 16;//轨道倾角的余弦调和改正项振幅
			OMG0 = (int) GetBitInt64(dat, PositionPoint, 32)*GPS_PI*TWO_N31; PositionPoint += 32;//历书计算参考时刻的升交点赤经
			cis = (int) GetBitInt64(dat, PositionPoint, 16)*TWO_N29; PositionPoint += 16;//轨道倾角的正弦调和改正项振幅
			I0 = (int) GetBitInt64(dat, PositionPoint, 32)*GPS_PI*TWO_N31; PositionPoint += 32;//历书计算参考时刻的卫星轨道倾角
			crc = (int) GetBitInt64(dat, PositionPoint, 16)*TWO_N5; PositionPoint += 16;//卫星轨道半径的余弦调和改正项振幅
			omg = (int) GetBitInt64(dat, PositionPoint, 32)*GPS_PI*TWO_N31; PositionPoint += 32;//卫星轨道近地点角距
			omgdot = (int) GetBitInt64(dat, PositionPoint, 24)*TWO_N43*GPS_PI; PositionPoint += 24;//升交点赤经变化率
			iode3 = (Int32) GetBitUInt64(dat, PositionPoint, 8); PositionPoint += 8;//星历数据发行
			dot = (int) GetBitInt64(dat, PositionPoint, 14)*TWO_N43*GPS_PI;//轨道倾角变化率

			gpsephdata.lWeek = week;
			gpsephdata.iSatHealth = health;
			gpsephdata.dIODC = iodc;
			gpsephdata.dTGD = tgd;
			gpsephdata.lToc = toc;
			gpsephdata.dAf0 = af0;
			gpsephdata.dAf1 = af1;
			gpsephdata.dAf2 = af2;
			gpsephdata.iIODE = iode;
			gpsephdata.dCrs = crs;
			gpsephdata.dDlta_N = deta_n;
			gpsephdata.dM0 = M0;
			gpsephdata.dCuc = cuc;
			gpsephdata.dE = ecc;
			gpsephdata.dCus = cus;
			gpsephdata.dSqr_A = sqrtA;
			gpsephdata.lToe = toe;
			gpsephdata.Fit_Interval = (long)fit;
			gpsephdata.dCic = cic;
			gpsephdata.dW = omg;
			gpsephdata.dCis = cis;
			gpsephdata.dI = I0;
			gpsephdata.dCrc = crc;
			gpsephdata.dOmega = OMG0;
			gpsephdata.dOmegaDot = omgdot;
			// Because iIODE is assigned twice, it ends up holding the subframe 3 copy read into
			// iode3.
			gpsephdata.iIODE = iode3;
			gpsephdata.dIdot = dot;
			gpsephdata.ulRefWeek = (ulong)week;
			gpsephdata.referenceTime = new GPSData.GPStime(week, gpsephdata.lToe);

			return gpsephdata;

		}

		//解码BDS D1星历参数
		public static GPSData.CMPNav decodeBDS_D1(Byte[] dat)
		{
			// Reads BeiDou D1 subframes 1 to 3 from a 150-byte block laid out like the GPS one:
			// 240 bits per subframe, with subframe 2 at bit 240 and subframe 3 at bit 480.
			GPSData.CMPNav cmpephdata = new GPSData.CMPNav();
			Int32 PositionPoint = 0, week = 0;
			Int32 health = 0;
			Int32 iode = 0;
			Int32 toe_msb = 0, toe_lsb = 0, toe = 0;

			double af0 = 0, af1 = 0, af2 = 0;
			double crs = 0, crc = 0;
			double cic = 0, cis = 0, cuc = 0, cus = 0;
			double deta_n = 0, M0 = 0, ecc = 0, sqrtA = 0, I0 = 0, omg = 0, OMG0 = 0;
			double omgdot = 0;
			double dot = 0, toc = 0;
			double tgd1 = 0, tgd2 = 0;

			//子帧1
			PositionPoint = 18;
			GetBitUInt64(dat, PositionPoint, 20);
			PositionPoint += 20;
			health = (Int32) GetBitUInt64(dat, PositionPoint, 1);//卫星健康状况
			PositionPoint += 1;
			PositionPoint += 5;
			GetBitUInt64(dat, PositionPoint, 4);
			PositionPoint += 4;
			PositionPoint = 48;
			// Adds 1356, the offset from BeiDou week numbers to GPS week numbers, so lWeek and
			// referenceTime use GPS week numbering.
			week = (Int32) GetBitUInt64(dat, PositionPoint, 13) + 1356;//参考周
			PositionPoint += 13;
			toc = (Int32) GetBitUInt64(dat, PositionPoint, 17)*TWO_P3;//时钟数据参考时间
			PositionPoint += 17;
			PositionPoint = 78;
			// Group delays are stored in units of 0.1 ns and divided by 1e9 below to give seconds.
			// Raw 25 gives 2.5 ns, or 2.5e-9 s.
			tgd1 = (Int32) GetBitInt64(dat, PositionPoint, 10)*0.1;
			PositionPoint += 10;
			tgd2 = (Int32) GetBitInt64(dat, PositionPoint, 10)*0.1;
			PositionPoint += 10;
			// Skips 64 bits between the second group delay and af2.
			PositionPoint += 64;
			af2 = (Int32) GetBitInt64(dat, PositionPoint, 11)*TWO_N66;
			PositionPoint += 11;
			af0 = (Int32) GetBitInt64(dat, PositionPoint, 24)*TWO_N33;
			PositionPoint += 24;
			af1 = (Int32) GetBitInt64(dat, PositionPoint, 22)*TWO_N50;
			PositionPoint += 22;
			iode = (Int32) GetBitUInt64(dat, PositionPoint, 5);//星历数据龄期
			PositionPoint += 5;

			//子帧2
			PositionPoint = 240;
			PositionPoint += 38;
			deta_n = (Int32) GetBitInt64(dat, PositionPoint, 16)*GPS_PI*TWO_N43;
			PositionPoint += 16;
			cuc = (Int32) GetBitInt64(dat, PositionPoint, 18)*TWO_N31;
			PositionPoint += 18;
			M0 = (Int32) GetBitInt64(dat, PositionPoint, 32)*GPS_PI*TWO_N31;
			PositionPoint += 32;
			ecc = (Int32) GetBitUInt64(dat, PositionPoint, 32)*TWO_N33;
			PositionPoint += 32;
			PositionPoint = 376;
			cus = (Int32) GetBitInt64(dat, PositionPoint, 18)*TWO_N31;
			PositionPoint += 18;
			crc = (Int32) GetBitInt64(dat, PositionPoint, 18)*TWO_N6;
			PositionPoint += 18;
			crs = (Int32) GetBitInt64(dat, PositionPoint, 18)*TWO_N6;
			PositionPoint += 18;
			sqrtA = GetBitUInt64(dat, PositionPoint, 32)*TWO_N19;
			PositionPoint += 32;
			toe_msb = (Int32) GetBitUInt64(dat, PositionPoint, 2);
			PositionPoint += 2;

			//子帧3
			PositionPoint = 480;
			PositionPoint += 38;
			toe_lsb = (Int32) GetBitUInt64(dat, PositionPoint, 15);
			PositionPoint += 15;
			// toe is split across subframes, with 2 bits at the end of subframe 2 and 15 bits in
			// subframe 3. High bits 1 and low bits 0 give 32768, which becomes 262144 s after
			// scaling by 8.
			toe = (toe_msb << 15) + toe_lsb;
			toe *= 8;
			PositionPoint = 533;
			I0 = (Int32) GetBitInt64(dat, PositionPoint, 32)*GPS_PI*TWO_N31;
			PositionPoint += 32;
			cic = (Int32) GetBitInt64(dat, PositionPoint, 18)*TWO_N31;
			PositionPoint += 18;
			omgdot = (Int32) GetBitInt64(dat, PositionPoint, 24)*TWO_N43*GPS_PI;
			PositionPoint += 24;
			cis = (Int32) GetBitInt64(dat, PositionPoint, 18)*TWO_N31;
			PositionPoint += 18;
			dot = (Int32) GetBitInt64(dat, PositionPoint, 14)*TWO_N43*GPS_PI;
			PositionPoint += 14;
			OMG0 = (Int32) GetBitInt64(dat, PositionPoint, 32)*GPS_PI*TWO_N31;
			PositionPoint += 32;
			omg = GetBitInt64(dat, PositionPoint, 32)*GPS_PI*TWO_N31;
			PositionPoint += 32;

			cmpephdata.lWeek = week;
			cmpephdata.iSatHealth = health;
			cmpephdata.dTGD = tgd1/1000000000.0;
			cmpephdata.dTGD2 = tgd2/1000000000.0;
			cmpephdata.lToc = toc;
			cmpephdata.dAf0 = af0;
			cmpephdata.dAf1 = af1;
			cmpephdata.dAf2 = af2;
			cmpephdata.iIODE = iode;
			cmpephdata.dCrs = crs;
			cmpephdata.dDlta_N = deta_n;
			cmpephdata.dM0 = M0;
			cmpephdata.dCuc = cuc;
			cmpephdata.dE = ecc;
			cmpephdata.dCus = cus;
			cmpephdata.dSqr_A = sqrtA;
			cmpephdata.lToe = toe;
			cmpephdata.dCic = cic;
			cmpephdata.dW = omg;
			cmpephdata.dCis = cis;
			cmpephdata.dI = I0;
			cmpephdata.dCrc = crc;
			cmpephdata.dOmega = OMG0;
			cmpephdata.dOmegaDot = omgdot;
			cmpephdata.dIdot = dot;
			cmpephdata.ulRefWeek = (ulong)week;
			cmpephdata.iIODE = iode;
			cmpephdata.referenceTime = new GPSData.GPStime(week, cmpephdata.lToe);
			return cmpephdata;
		}

		//解码BDS D2星历参数
		public static GPSData.CMPNav decodeBDS_D2(System.Collections.Generic.List<Byte[]> Data)
		{
			// Data holds the ten subframe 1 pages in page order. Each page carries a 3-bit
			// subframe number at bit 15 and a 4-bit page number at bit 38, with its fields
			// starting at bit 42. Several parameters are split across consecutive pages, so their
			// pieces are collected as unsigned parts and joined afterwards.
			var cmpephdatas = new GPSData.CMPNav();
			Byte[] str = new Byte[30];
			int A = 0;
			int PageNum = 0;
			int svhealth = 0;
			int IODC = 0;
			int week = 0;
			int TOC = 0;
			int T_GD1 = 0;
			int T_GD2 = 0;
			int a0 = 0;
			int a1_1 = 0;
			int a1_2 = 0;
			int a1_3 = 0;
			int a2 = 0;
			int IODE = 0;
			int delta_n = 0;
			ulong Cuc1 = 0;
			ulong Cuc2 = 0;
			ulong e1 = 0;
			long M0 = 0;
			long Cus = 0;
			int Cic1 = 0;
			ulong sqrtA = 0;
			ulong e2 = 0;
			ulong e3 = 0;
			int Cic2 = 0;
			int Cic3 = 0;
			int Cis = 0;
			int toe = 0;
			ulong i1 = 0;
			ulong i2 = 0;
			int Crc = 0;
			int Crs = 0;
			int omega_dot1 = 0;
			int omega_dot2 = 0;
			ulong i3 = 0;
			ulong i4 = 0;
			int omega_dot3 = 0;
			long omega0 = 0;
			ulong omega1 = 0;
			ulong omega2 = 0;
			ulong omega3 = 0;
			int i_dot = 0;

			for (int j = 0; j < Data.Count; j++)
			{
				str = Data[j];
				int m_PositionPoint = 0;
				GetBitUInt64(str, m_PositionPoint, 11); m_PositionPoint += 11;
				m_PositionPoint += 4;
				A = (int) GetBitUInt64(str, m_PositionPoint, 3); m_PositionPoint += 3; //子帧号
				GetBitUInt64(str, m_PositionPoint, 20); m_PositionPoint += 20;
				PageNum = (int) GetBitUInt64(str, m_PositionPoint, 4); m_PositionPoint += 4; //页号

				// Pages from other subframes are skipped. The page number picks which fields to
				// read, so the order of the list does not matter.
				if (A == 1)
				{
					switch (PageNum)
					{
						case 1:
							svhealth = (int) GetBitUInt64(str, m_PositionPoint, 1); m_PositionPoint += 1; //卫星自主健康状况
							IODC = (int) GetBitUInt64(str, m_PositionPoint, 5); m_PositionPoint += 5; //时钟数据龄期
							GetBitUInt64(str, m_PositionPoint, 4); m_PositionPoint += 4; //URAI
							week = (int) GetBitUInt64(str, m_PositionPoint, 13) + 1356; m_PositionPoint += 13;
							TOC = (int) GetBitUInt64(str, m_PositionPoint, 17); m_PositionPoint += 17;
							T_GD1 = (int) GetBitInt64(str, m_PositionPoint, 10); m_PositionPoint += 10;
							T_GD2 = (int) GetBitInt64(str, m_PositionPoint, 10); m_PositionPoint += 10;
							continue;
						case 2:
							GetBitInt64(str, m_PositionPoint, 8); m_PositionPoint += 8;
							GetBitInt64(str, m_PositionPoint, 8); m_PositionPoint += 8;
							GetBitInt64(str, m_PositionPoint, 8); m_PositionPoint += 8;
							GetBitInt64(str, m_PositionPoint, 8); m_PositionPoint += 8;
							GetBitInt64(str, m_PositionPoint, 8); m_PositionPoint += 8;
							GetBitInt64(str, m_PositionPoint, 8); m_PositionPoint += 8;
							GetBitInt64(str, m_PositionPoint, 8); m_PositionPoint += 8;
							GetBitInt64(str, m_PositionPoint, 8); m_PositionPoint += 8;
							continue;
						case 3:
							// On page 3, the 38 bits before a0 are skipped.
							m_PositionPoint += 38;
							a0 = (int) GetBitInt64(str, m_PositionPoint, 24); m_PositionPoint += 24;
							a1_1 = (int) GetBitUInt64(str, m_PositionPoint, 4); m_PositionPoint += 4;
							continue;
						case 4:
							a1_2 = (int) GetBitUInt64(str, m_PositionPoint, 6); m_PositionPoint += 6;
							a1_3 = (int) GetBitUInt64(str, m_PositionPoint, 12); m_PositionPoint += 12;
							a2 = (int) GetBitInt64(str, m_PositionPoint, 11); m_PositionPoint += 11;
							IODE = (int) GetBitUInt64(str, m_PositionPoint, 5); m_PositionPoint += 5; //星历龄期
							delta_n = (int) GetBitInt64(str, m_PositionPoint, 16); m_PositionPoint += 16;
							Cuc1 = GetBitUInt64(str, m_PositionPoint, 14); m_PositionPoint += 14;
							continue;
						case 5:
							Cuc2 = GetBitUInt64(str, m_PositionPoint, 4); m_PositionPoint += 4;
							M0 = GetBitInt64(str, m_PositionPoint, 32); m_PositionPoint += 32;
							Cus = GetBitInt64(str, m_PositionPoint, 18); m_PositionPoint += 18;
							e1 = GetBitUInt64(str, m_PositionPoint, 10); m_PositionPoint += 10; //轨道偏心率
							continue;
						case 6:
							e2 = GetBitUInt64(str, m_PositionPoint, 6); m_PositionPoint += 6;
							e3 = GetBitUInt64(str, m_PositionPoint, 16); m_PositionPoint += 16;
							sqrtA = GetBitUInt64(str, m_PositionPoint, 32); m_PositionPoint += 32; //轨道长半轴
							Cic1 = (int) GetBitUInt64(str, m_PositionPoint, 10); m_PositionPoint += 10;
							continue;
						case 7:
							Cic2 = (int) GetBitUInt64(str, m_PositionPoint, 6); m_PositionPoint += 6;
							Cic3 = (int) GetBitUInt64(str, m_PositionPoint, 2); m_PositionPoint += 2;
							Cis = (int) GetBitInt64(str, m_PositionPoint, 18); m_PositionPoint += 18;
							toe = (int) GetBitUInt64(str, m_PositionPoint, 17); m_PositionPoint += 17; //星历参考历元
							i1 = GetBitUInt64(str, m_PositionPoint, 7); m_PositionPoint += 7;
							i2 = GetBitUInt64(str, m_PositionPoint, 14); m_PositionPoint += 14;
							continue;
						case 8:
							i3 = GetBitUInt64(str, m_PositionPoint, 6); m_PositionPoint += 6;
							i4 = GetBitUInt64(str, m_PositionPoint, 5); m_PositionPoint += 5;
							Crc = (int) GetBitInt64(str, m_PositionPoint, 18); m_PositionPoint += 18;
							Crs = (int) GetBitInt64(str, m_PositionPoint, 18); m_PositionPoint += 18;
							omega_dot1 = (int) GetBitUInt64(str, m_PositionPoint, 3); m_PositionPoint += 3;
							omega_dot2 = (int) GetBitUInt64(str, m_PositionPoint, 16); m_PositionPoint += 16;
							continue;
						case 9:
							omega_dot3 = (int) GetBitUInt64(str, m_PositionPoint, 5); m_PositionPoint += 5;
							omega0 = GetBitInt64(str, m_PositionPoint, 32); m_PositionPoint += 32; //升交点经度
							omega1 = GetBitUInt64(str, m_PositionPoint, 13); m_PositionPoint += 13;
							omega2 = GetBitUInt64(str, m_PositionPoint, 14); m_PositionPoint += 14;
							continue;
						case 10:
							omega3 = GetBitUInt64(str, m_PositionPoint, 5); m_PositionPoint += 5;
							i_dot = (int) GetBitInt64(str, m_PositionPoint, 14); m_PositionPoint += 14;
							continue;
						default:
							continue;
					}
				}
			}

			cmpephdatas.dAf0 = a0*TWO_N33;
			// af1 is rebuilt from 4 + 6 + 12 bits, using shifts of 18 and 12, into a 22-bit two's
			// complement value. Cic (10 + 6 + 2) and Cuc (14 + 4) are joined the same way into 18
			// bits.
			cmpephdatas.dAf1 = GetTwoComplement((a1_1 << 18) + (a1_2 << 12) + a1_3, 22u)*TWO_N50;
			cmpephdatas.dAf2 = a2*TWO_N66;
			cmpephdatas.dCic = GetTwoComplement((Cic1 << 8) + (Cic2 << 2) + Cic3, 18u) * TWO_N31;
			cmpephdatas.dCis = Cis * TWO_N31;
			cmpephdatas.dCrc = Crc * TWO_N6;
			cmpephdatas.dCrs = Crs * TWO_N6;
			cmpephdatas.dCuc = GetTwoComplement(((long)Cuc1 << 4) + (long)Cuc2, 18u) * TWO_N31;
			cmpephdatas.dCus = Cus * TWO_N31;
			cmpephdatas.dDlta_N = delta_n * TWO_N43 * GPS_PI;
			// The eccentricity pieces total 10 + 6 + 16 = 32 bits and stay unsigned.
			cmpephdatas.dE = ((e1 << 22) + (e2 << 16) + e3) * TWO_N33;
			// The inclination pieces total 7 + 14 + 6 + 5 = 32 bits, using shifts of 25, 11 and 5.
			// The argument of perigee (13 + 14 + 5) and the Omega rate (3 + 16 + 5 = 24) are
			// joined the same way below.
			cmpephdatas.dI = GetTwoComplement(((long)i1 << 25) + ((long)i2 << 11) + ((long)i3 << 5) + (long)i4, 32u) * TWO_N31 * GPS_PI;
			cmpephdatas.dIdot = i_dot * TWO_N43 * GPS_PI;
			cmpephdatas.dIODC = IODC;
			cmpephdatas.dM0 = M0 * TWO_N31 * GPS_PI;
			cmpephdatas.dOmega = omega0 * TWO_N31 * GPS_PI;
			cmpephdatas.dOmegaDot = GetTwoComplement((omega_dot1 << 21) + (omega_dot2 << 5) + omega_dot3, 24u) * TWO_N43 * GPS_PI;
			cmpephdatas.dSqr_A = sqrtA * TWO_N19;
			cmpephdatas.dTGD = T_GD1 * 0.1 / 1000000000.0;
			cmpephdatas.dTGD2 = T_GD2 * 0.1 / 1000000000.0;
			cmpephdatas.dW = GetTwoComplement(((long)omega1 << 19) + ((long)omega2 << 5) + (long)omega3, 32u) * TWO_N31 * GPS_PI;
			cmpephdatas.iIODE = IODE;
			cmpephdatas.iSatHealth = svhealth;
			cmpephdatas.lToc = TOC * TWO_P3;
			cmpephdatas.lToe = toe * TWO_P3;
			cmpephdatas.lWeek = week;
			cmpephdatas.referenceTime = new GPSData.GPStime(week, cmpephdatas.lToe);
			cmpephdatas.ulRefWeek = (ulong)week;

			return cmpephdatas;
		}

		//按补码解释有符号数
		public static long GetTwoComplement(long shu, uint bit_number)
		{
			// Reads shu as a signed value bit_number bits wide. With the sign bit clear, the value
			// comes back unchanged. Otherwise the method subtracts one, inverts the lower
			// bit_number - 1 bits and negates the result.
			long a = 0;
			long b;
			if ((shu & (long) Math.Pow(2, bit_number - 1)) != Math.Pow(2, bit_number - 1))
			{
				a = shu;
				return a;
			}
			// For example, 22-bit 0x3FFFFF becomes 0x3FFFFE. Bits 20 to 1 are ones and invert to
			// zero, while bit 0 is zero and inverts to one, so a = 1 and the result is -1.
			shu--;
			b = bit_number - 1;
			while (b > 0)
			{
				if ((shu & (long) Math.Pow(2, b - 1)) != Math.Pow(2, b - 1))
				{
					a = (a << 1) + 1;
				}
				else
				{
					a = a << 1;
				}
				b--;
			}
			a = -a;
			return a;
		}

		//从GPS数据帧中提取所需要的数据
		public static UInt64 GetBitUInt64(Byte[] data, int bitStart, int bitsLength)
		{
			// Reads bitsLength bits starting at bitStart, most significant bit first, as an
			// unsigned value. Bits outside the array give 0 rather than an exception. bitsLength
			// must be at least 1, and bitStart % 8 plus bitsLength must be at most 64 so that the
			// bytes read fit in 64 bits.
			int start = bitStart/8;
			int bitUsedOff = bitStart%8;
			int sizeOfRead = (bitUsedOff + bitsLength + 7)/8;
			if (start + sizeOfRead > data.Length)
			{
				return 0;
			}

			UInt64 result = 0;
			int i = 0;
			while (i < sizeOfRead)
			{
				result = (result << 8) | data[start + i];
				i++;
			}
			// The left shift removes the bits before the field and the right shift removes the
			// bits after it. For bitStart 15 and length 3, two bytes are read, shifted left by 55
			// and right by 61, which leaves bits 15 to 17.
			result = (result << (64 - sizeOfRead*8 + bitUsedOff)) >> (64 - bitsLength);
			return result;
		}

		/// <summary>
		/// Same extraction as GetBitUInt64, with the field's top bit then copied into every higher
		/// bit, so the value comes back as signed. An 8-bit 0xFF gives -1, and 0x7F gives 127.
		/// </summary>
		public static long GetBitInt64(Byte[] data, int bitStart, int bitsLength)
		{
			int start = bitStart/8;
			int bitUsedOff = bitStart%8;
			int sizeOfRead = (bitUsedOff + bitsLength + 7)/8;
			if (start + sizeOfRead > data.Length)
			{
				return 0;
			}
			long temp;
			UInt64 result = 0;
			int i = 0;
			while (i < sizeOfRead)
			{
				result = (result << 8) | data[start + i];
				i++;
			}
			result = (result << (64 - sizeOfRead*8 + bitUsedOff)) >> (64 - bitsLength);
			UInt64 m2;
			m2 = (UInt64) (1) << (bitsLength - 1);
			m2 = result & m2;
			if (m2 >= 1)
			{
				result |= UInt64.MaxValue << bitsLength;
			}

			temp = (Int64) result;
			return temp;
		}
	}
}
}
