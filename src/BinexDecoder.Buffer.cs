/*
 * Pulls framed records out of the receive buffer _data, checks and decodes each one, then turns
 * every entry of _epochdata_list into one EpochObserv appended to _epochdatas. Bytes are consumed
 * from the front of _data, so _buflength and _parsedlength always describe what is still unread. A
 * frame that has not fully arrived stays in place for a later call. During conversion, each
 * satellite's observation blocks are grouped into one GPS, GLONASS or BeiDou record, and the three
 * band helpers route each block by its observation code. The shared lists _gpsdata, _glodata and
 * _cmpdata hold only one epoch at a time.
 */
namespace BRANOVO
{
    public partial class BinexDecoder
    {
        //解析主要函数...
        private void DecodeBinexBuffer()
        {
			//-----------原始数据-----------------
			uint length = 0, length_z;
			// Scanning resumes at _parsedlength, which the shift below resets to 0 after every
			// record that is consumed.
			uint position = _parsedlength;

			//查找帧头(0xE2)与记录号,校验通过后解码,并把已解码的数据移出缓冲区
			while (position < _buflength - 1u)
			{
				// position < _buflength - 1 keeps position + 1 readable. A candidate needs 0xE2
				// followed by 0x01 or 0x7F, with at least 4 buffered bytes starting at position.
				if ((_data[position + 1u] == 0x01 || _data[position + 1u] == 0x7F) && _data[position] == 0xE2 && _buflength - position >= 4u)
				{
					// length_z comes back through out alongside length, and the frame spans length
					// + length_z + 1 bytes from position.
					length = getlength_big_endian(_data, position, out length_z);
					// Because of the &&, the decode step runs only when the CRC over that span
					// passes. If either check fails, the scan moves on by one byte, so a false
					// header inside data costs just one step.
					if (regular_crc_check(length + length_z + 1u, position, _data) && jiemawenjian_bigendian(length, length_z, position, _data))
					{
						// Example: position 10, length 100 and length_z 2 give 113, the first byte
						// after the frame.
						position = position + length + length_z + 1u;
						_parsedlength = position;
						// Moves every unread byte down to index 0, which also drops any skipped
						// bytes that came before the frame. With _buflength 150 and _parsedlength
						// 113, bytes 113..149 land at 0..36 and _buflength becomes 37.
						for (int P = 0; P < _buflength - _parsedlength; P++)
						{
							_data[P] = _data[_parsedlength + P];
						}
						_buflength -= _parsedlength;
						_parsedlength = 0;
						// The scan goes on at the start of the shifted buffer, where the next
						// record now begins.
						position = 0;
						continue;
					}
				}
				position++;
			}

			// These working records collect one satellite's blocks. Each is replaced by a fresh
			// object as soon as a satellite is stored, so no values carry from one satellite to
			// the next.
			GPSData.GpsObsev gpsephatandinfo = new GPSData.GpsObsev();
			GPSData.CmpObsev cmpephatandinfo = new GPSData.CmpObsev();
			GPSData.GlonassObsev gloephatandinfo = new GPSData.GlonassObsev();
			GPSData.Channel channel;

			//每条记录生成一个历元
			for (int k = 0; k < _epochdata_list.Count; k++)
			{
				var pro = _epochdata_list[k];
				GPSData.EpochObserv epochobs = new GPSData.EpochObserv();
				// Splits the time in seconds into week and seconds of week. For example, 1209700
				// gives week 2 (1209700 / 604800, truncated) with a 100 s remainder.
				epochobs.EpochTime = new GPSData.GPStime((int)(pro.time / 604800d), pro.time % 604800d);
				epochobs.clockoffset = pro.receiver_clock_offset.receiver_clock_offset;

				// Each guancezhi entry is one satellite with its own array of observation blocks.
				for (int nn = 0; nn < pro.guancezhi.Length; nn++)
				{
					for (int j = 0; j < pro.guancezhi[nn].obs_block.Length; j++)
					{
						var block = pro.guancezhi[nn].obs_block[j];
						byte code = block.Observation_code.obs_code_id;
						// Satellite system codes other than 0, 1 and 4 match no case, so their
						// blocks are ignored and the satellite is not stored below.
						switch (pro.guancezhi[nn].satellite_ID.Satellite_ID)
						{
							case 0://GPS
								// Band 0, which the helpers return for unknown codes, matches no
								// case, so that block is dropped.
								switch (GetGpsBand(code, out channel))
								{
									case 1:
										// The first block of a band fills the primary fields, and
										// once any of them is nonzero, a later block of the same
										// band goes to the A fields. Doppler has a single slot, so
										// the last block of the band keeps it. A measurement that
										// is exactly zero leaves the primary fields looking empty
										// to this test.
										if (gpsephatandinfo.C1 != 0d || gpsephatandinfo.L1 != 0d || gpsephatandinfo.D1 != 0d || gpsephatandinfo.S1 != 0d)
										{
											gpsephatandinfo.Ch1A = channel;
											gpsephatandinfo.P1 = block.weiju.weiju;
											gpsephatandinfo.L1A = block.xianwei.phase_range;
											gpsephatandinfo.D1 = block.doppler;
											gpsephatandinfo.S1A = block.cno;
										}
										else
										{
											gpsephatandinfo.Ch1 = channel;
											gpsephatandinfo.C1 = block.weiju.weiju;
											gpsephatandinfo.L1 = block.xianwei.phase_range;
											gpsephatandinfo.D1 = block.doppler;
											gpsephatandinfo.S1 = block.cno;
										}
										break;
									case 2:
										if (gpsephatandinfo.P2 != 0d || gpsephatandinfo.L2 != 0d || gpsephatandinfo.D2 != 0d || gpsephatandinfo.S2 != 0d)
										{
											gpsephatandinfo.Ch2A = channel;
											gpsephatandinfo.C2A = block.weiju.weiju;
											gpsephatandinfo.L2A = block.xianwei.phase_range;
											gpsephatandinfo.D2 = block.doppler;
											gpsephatandinfo.S2A = block.cno;
										}
										else
										{
											gpsephatandinfo.Ch2 = channel;
											gpsephatandinfo.P2 = block.weiju.weiju;
											gpsephatandinfo.L2 = block.xianwei.phase_range;
											gpsephatandinfo.D2 = block.doppler;
											gpsephatandinfo.S2 = block.cno;
										}
										break;
									case 5:
										if (gpsephatandinfo.P5 != 0d || gpsephatandinfo.L5 != 0d || gpsephatandinfo.D5 != 0d || gpsephatandinfo.S5 != 0d)
										{
											gpsephatandinfo.Ch5A = channel;
											gpsephatandinfo.P5A = block.weiju.weiju;
											gpsephatandinfo.L5A = block.xianwei.phase_range;
											gpsephatandinfo.D5 = block.doppler;
											gpsephatandinfo.S5A = block.cno;
										}
										else
										{
											gpsephatandinfo.Ch5 = channel;
											gpsephatandinfo.P5 = block.weiju.weiju;
											gpsephatandinfo.L5 = block.xianwei.phase_range;
											gpsephatandinfo.D5 = block.doppler;
											gpsephatandinfo.S5 = block.cno;
										}
										break;
								}
								break;
							case 1://GLONASS
								// GLONASS follows the same first-block, then A-fields scheme as
								// GPS for bands 1, 2 and 5.
								switch (GetGlonassBand(code, out channel))
								{
									case 1:
										if (gloephatandinfo.D1 != 0d || gloephatandinfo.C1 != 0d || gloephatandinfo.L1 != 0d || gloephatandinfo.S1 != 0d)
										{
											gloephatandinfo.Ch1A = channel;
											gloephatandinfo.D1 = block.doppler;
											gloephatandinfo.P1 = block.weiju.weiju;
											gloephatandinfo.L1A = block.xianwei.phase_range;
											gloephatandinfo.S1A = block.cno;
										}
										else
										{
											gloephatandinfo.Ch1 = channel;
											gloephatandinfo.D1 = block.doppler;
											gloephatandinfo.C1 = block.weiju.weiju;
											gloephatandinfo.L1 = block.xianwei.phase_range;
											gloephatandinfo.S1 = block.cno;
										}
										break;
									case 2:
										if (gloephatandinfo.D2 != 0d || gloephatandinfo.P2 != 0d || gloephatandinfo.L2 != 0d || gloephatandinfo.S2 != 0d)
										{
											gloephatandinfo.Ch2A = channel;
											gloephatandinfo.D2 = block.doppler;
											gloephatandinfo.C2A = block.weiju.weiju;
											gloephatandinfo.L2A = block.xianwei.phase_range;
											gloephatandinfo.S2A = block.cno;
										}
										else
										{
											gloephatandinfo.Ch2 = channel;
											gloephatandinfo.D2 = block.doppler;
											gloephatandinfo.P2 = block.weiju.weiju;
											gloephatandinfo.L2 = block.xianwei.phase_range;
											gloephatandinfo.S2 = block.cno;
										}
										break;
									case 5:
										if (gloephatandinfo.D5 != 0d || gloephatandinfo.P5 != 0d || gloephatandinfo.L5 != 0d || gloephatandinfo.S5 != 0d)
										{
											gloephatandinfo.Ch5A = channel;
											gloephatandinfo.D5 = block.doppler;
											gloephatandinfo.P5A = block.weiju.weiju;
											gloephatandinfo.L5A = block.xianwei.phase_range;
											gloephatandinfo.S5A = block.cno;
										}
										else
										{
											gloephatandinfo.Ch5 = channel;
											gloephatandinfo.D5 = block.doppler;
											gloephatandinfo.P5 = block.weiju.weiju;
											gloephatandinfo.L5 = block.xianwei.phase_range;
											gloephatandinfo.S5 = block.cno;
										}
										break;
								}
								break;
							case 4://北斗
								// BeiDou uses the same scheme again, with the codes translated by
								// its own table.
								switch (GetBeidouBand(code, out channel))
								{
									case 1:
										if (cmpephatandinfo.D1 != 0d || cmpephatandinfo.C1 != 0d || cmpephatandinfo.L1 != 0d || cmpephatandinfo.S1 != 0d)
										{
											cmpephatandinfo.Ch1A = channel;
											cmpephatandinfo.D1 = block.doppler;
											cmpephatandinfo.P1 = block.weiju.weiju;
											cmpephatandinfo.L1A = block.xianwei.phase_range;
											cmpephatandinfo.S1A = block.cno;
										}
										else
										{
											cmpephatandinfo.Ch1 = channel;
											cmpephatandinfo.D1 = block.doppler;
											cmpephatandinfo.C1 = block.weiju.weiju;
											cmpephatandinfo.L1 = block.xianwei.phase_range;
											cmpephatandinfo.S1 = block.cno;
										}
										break;
									case 2:
										if (cmpephatandinfo.D2 != 0d || cmpephatandinfo.P2 != 0d || cmpephatandinfo.L2 != 0d || cmpephatandinfo.S2 != 0d)
										{
											cmpephatandinfo.Ch2A = channel;
											cmpephatandinfo.D2 = block.doppler;
											cmpephatandinfo.C2A = block.weiju.weiju;
											cmpephatandinfo.L2A = block.xianwei.phase_range;
											cmpephatandinfo.S2A = block.cno;
										}
										else
										{
											cmpephatandinfo.Ch2 = channel;
											cmpephatandinfo.D2 = block.doppler;
											cmpephatandinfo.P2 = block.weiju.weiju;
											cmpephatandinfo.L2 = block.xianwei.phase_range;
											cmpephatandinfo.S2 = block.cno;
										}
										break;
									case 5:
										if (cmpephatandinfo.D5 != 0d || cmpephatandinfo.P5 != 0d || cmpephatandinfo.L5 != 0d || cmpephatandinfo.S5 != 0d)
										{
											cmpephatandinfo.Ch5A = channel;
											cmpephatandinfo.D5 = block.doppler;
											cmpephatandinfo.P5A = block.weiju.weiju;
											cmpephatandinfo.L5A = block.xianwei.phase_range;
											cmpephatandinfo.S5A = block.cno;
										}
										else
										{
											cmpephatandinfo.Ch5 = channel;
											cmpephatandinfo.D5 = block.doppler;
											cmpephatandinfo.P5 = block.weiju.weiju;
											cmpephatandinfo.L5 = block.xianwei.phase_range;
											cmpephatandinfo.S5 = block.cno;
										}
										break;
								}
								break;
						}
					}

					//一颗卫星的观测值收集完毕
					switch (pro.guancezhi[nn].satellite_ID.Satellite_ID)
					{
						case 0:
							// The PRN comes from sv_id and is set only here, after all of the
							// satellite's blocks have been routed.
							gpsephatandinfo.Prn = pro.guancezhi[nn].sv_id;
							_gpsdata.Add(gpsephatandinfo);
							gpsephatandinfo = new GPSData.GpsObsev();
							break;
						case 1:
							gloephatandinfo.Prn = pro.guancezhi[nn].sv_id;
							// The GLONASS frequency channel is read from the first block, so this
							// path expects obs_block to hold at least one entry.
							gloephatandinfo.channel = pro.guancezhi[nn].obs_block[0].obsflag_2.glonass_channel_number;
							_glodata.Add(gloephatandinfo);
							gloephatandinfo = new GPSData.GlonassObsev();
							break;
						case 4:
							cmpephatandinfo.Prn = pro.guancezhi[nn].sv_id;
							_cmpdata.Add(cmpephatandinfo);
							cmpephatandinfo = new GPSData.CmpObsev();
							break;
					}
				}

				// ToArray copies the lists before they are cleared below, so the epoch keeps its
				// own arrays while the lists are reused for the next record.
				epochobs.Gps.GpsObsevN = _gpsdata.ToArray();
				epochobs.Gps.obsnum = _gpsdata.Count;
				epochobs.Glo.GlonassObsevN = _glodata.ToArray();
				epochobs.Glo.obsnum = _glodata.Count;
				epochobs.Cmp.CmpObsevN = _cmpdata.ToArray();
				epochobs.Cmp.obsnum = _cmpdata.Count;
				_epochdatas.Add(epochobs);
				// The flag is set once for each epoch produced, and a call with no decoded records
				// leaves it unchanged.
				_bIs_3001Finished = true;
				_gpsdata.Clear();
				_cmpdata.Clear();
				_glodata.Clear();
			}

			// Decoded records are cleared after conversion, so the next call cannot emit the same
			// epochs again.
			_epochdata_list.Clear();
		}

		//GPS观测码对应的频段与通道
		private static int GetGpsBand(byte code, out GPSData.Channel channel)
		{
			// Maps a GPS observation code to a band and the channel value the caller stores: codes
			// 1 to 7 give band 1, codes 11 to 20 give band 2, and codes 24 to 26 give band 5.
			switch (code)
			{
				case 1: channel = (GPSData.Channel)1; return 1;
				case 2: channel = (GPSData.Channel)2; return 1;
				case 3: channel = (GPSData.Channel)3; return 1;
				case 4: channel = (GPSData.Channel)4; return 1;
				case 5: channel = (GPSData.Channel)5; return 1;
				case 6: channel = (GPSData.Channel)6; return 1;
				case 7: channel = (GPSData.Channel)12; return 1;
				// Codes 1 and 11 share channel value 1 but differ in band, so the caller needs
				// both the band and the channel to place the data.
				case 11: channel = (GPSData.Channel)1; return 2;
				case 12: channel = (GPSData.Channel)0; return 2;
				case 13: channel = GPSData.Channel.L2C; return 2;
				case 14: channel = (GPSData.Channel)11; return 2;
				case 15: channel = GPSData.Channel.BLENDING; return 2;
				case 16: channel = (GPSData.Channel)2; return 2;
				case 17: channel = (GPSData.Channel)3; return 2;
				case 18: channel = (GPSData.Channel)4; return 2;
				case 19: channel = (GPSData.Channel)5; return 2;
				case 20: channel = (GPSData.Channel)12; return 2;
				case 24: channel = (GPSData.Channel)13; return 5;
				case 25: channel = (GPSData.Channel)14; return 5;
				case 26: channel = (GPSData.Channel)15; return 5;
				// Any other code returns band 0 with channel 0, and DecodeBinexBuffer skips that
				// block.
				default: channel = (GPSData.Channel)0; return 0;
			}
		}

		//GLONASS观测码对应的频段与通道
		private static int GetGlonassBand(byte code, out GPSData.Channel channel)
		{
			// Codes 1 and 2 give band 1, and codes 11 and 12 give band 2. Codes 14, 15 and 16 all
			// give band 5 with channel 0, so a second one within a satellite fills the A fields.
			// Any other code returns band 0.
			switch (code)
			{
				case 1: channel = (GPSData.Channel)1; return 1;
				case 2: channel = (GPSData.Channel)2; return 1;
				case 11: channel = (GPSData.Channel)1; return 2;
				case 12: channel = (GPSData.Channel)2; return 2;
				case 14:
				case 15:
				case 16: channel = (GPSData.Channel)0; return 5;
				default: channel = (GPSData.Channel)0; return 0;
			}
		}

		//北斗观测码对应的频段与通道
		private static int GetBeidouBand(byte code, out GPSData.Channel channel)
		{
			// BeiDou codes come in groups of three per band: 1 to 3 give band 1, 5 to 7 give band
			// 2, and 9 to 11 give band 5. Each group maps in order to channel values 13, 14 and
			// 15, while codes 4 and 8 fall to the default and return band 0.
			switch (code)
			{
				case 1: channel = (GPSData.Channel)13; return 1;
				case 2: channel = (GPSData.Channel)14; return 1;
				case 3: channel = (GPSData.Channel)15; return 1;
				case 5: channel = (GPSData.Channel)13; return 2;
				case 6: channel = (GPSData.Channel)14; return 2;
				case 7: channel = (GPSData.Channel)15; return 2;
				case 9: channel = (GPSData.Channel)13; return 5;
				case 10: channel = (GPSData.Channel)14; return 5;
				case 11: channel = (GPSData.Channel)15; return 5;
				default: channel = (GPSData.Channel)0; return 0;
			}
		}
	}
}
