/*
 * Decodes two kinds of binary record from the byte buffer, starting at offset i + jishu. The first
 * decoder builds a GPSData.NavData ephemeris and appends it to _gpsnav. The second builds an
 * observation epoch with per-satellite observation blocks and appends it to _epochdata_list. Both
 * read fields one after another with a moving cursor, and any multi-byte integer assembled by
 * shifts here is big-endian. Each result is kept only if the cursor ends exactly on buffer index i
 * + jishu + mess_length + 1; otherwise the method returns false and stores nothing. A stored
 * ephemeris also sets _bIs_30031Finished.
 */
using System;
namespace BRANOVO
{
    public partial class BinexDecoder
    {
        /// <summary>
        /// The cursor starts three bytes past i + jishu and fields span offsets 3 through 129,
        /// ending on the fit-interval byte, so only a mess_length of exactly 128 passes the end
        /// check.
        /// </summary>
        public bool gps_Ephemeris_decode(uint mess_length, uint jishu, uint i, Byte[] shuju)
        {
            GPSData.NavData temp_navdataGPS_Week = new GPSData.NavData();
            int leng_add = (int)(i + jishu) + 2;
            leng_add++;
            temp_navdataGPS_Week.ulPRN = shuju[leng_add++];
            // The stored PRN is the raw byte plus one, so a raw 0 becomes PRN 1.
            temp_navdataGPS_Week.ulPRN++;
            // Two bytes read high byte first; for example 0x08, 0x1A gives 2074.
            temp_navdataGPS_Week.lWeek = (uint)((shuju[leng_add] << 8) + shuju[leng_add + 1]);
            temp_navdataGPS_Week.ulRefWeek = (ulong)temp_navdataGPS_Week.lWeek;
            leng_add += 2;
            // The week's two bytes and then four more unread bytes are skipped, so Toc starts ten
            // bytes past i + jishu.
            leng_add += 4;
            temp_navdataGPS_Week.lToc = link_sint(shuju, leng_add, 4);
            // Toe is not read from the buffer; it takes the Toc value.
            temp_navdataGPS_Week.lToe = temp_navdataGPS_Week.lToc;
            leng_add += 4;
            temp_navdataGPS_Week.dTGD = link_real(shuju, leng_add, 4);
            leng_add += 4;
            temp_navdataGPS_Week.dIODC = link_sint(shuju, leng_add, 4);
            leng_add += 4;
            temp_navdataGPS_Week.dAf2 = link_real(shuju, leng_add, 4);
            leng_add += 4;
            temp_navdataGPS_Week.dAf1 = link_real(shuju, leng_add, 4);
            leng_add += 4;
            temp_navdataGPS_Week.dAf0 = link_real(shuju, leng_add, 4);
            leng_add += 4;
            temp_navdataGPS_Week.iIODE = link_sint(shuju, leng_add, 4);
            leng_add += 4;
            temp_navdataGPS_Week.dDlta_N = link_real(shuju, leng_add, 4) * Math.PI;
            leng_add += 4;
            temp_navdataGPS_Week.dM0 = link_real(shuju, leng_add, 8);
            leng_add += 8;
            temp_navdataGPS_Week.dE = link_real(shuju, leng_add, 8);
            leng_add += 8;
            temp_navdataGPS_Week.dSqr_A = link_real(shuju, leng_add, 8);
            leng_add += 8;
            temp_navdataGPS_Week.dCic = link_real(shuju, leng_add, 4);
            leng_add += 4;
            temp_navdataGPS_Week.dCrc = link_real(shuju, leng_add, 4);
            leng_add += 4;
            temp_navdataGPS_Week.dCis = link_real(shuju, leng_add, 4);
            leng_add += 4;
            temp_navdataGPS_Week.dCrs = link_real(shuju, leng_add, 4);
            leng_add += 4;
            temp_navdataGPS_Week.dCuc = link_real(shuju, leng_add, 4);
            leng_add += 4;
            temp_navdataGPS_Week.dCus = link_real(shuju, leng_add, 4);
            leng_add += 4;
            temp_navdataGPS_Week.dOmega = link_real(shuju, leng_add, 8);
            leng_add += 8;
            temp_navdataGPS_Week.dW = link_real(shuju, leng_add, 8);
            leng_add += 8;
            temp_navdataGPS_Week.dI = link_real(shuju, leng_add, 8);
            leng_add += 8;
            temp_navdataGPS_Week.dOmegaDot = link_real(shuju, leng_add, 4) * Math.PI;
            leng_add += 4;
            temp_navdataGPS_Week.dIdot = link_real(shuju, leng_add, 4) * Math.PI;
            leng_add += 4;
            // Four bytes between IDOT and the health word are skipped.
            leng_add += 4;
            // Both bytes are consumed, moving the cursor by two, but the mask keeps only the low
            // six bits, which all come from the second byte; 0x01, 0xC5 yields 5.
            temp_navdataGPS_Week.iSatHealth = (byte)(((shuju[leng_add++] << 8) + shuju[leng_add++]) & 63);
            // The cursor now rests on the byte with the L2 bits; the fit interval is the byte
            // after it and is read without advancing the cursor.
            temp_navdataGPS_Week.Fit_Interval = shuju[leng_add + 1];
            temp_navdataGPS_Week.iL2p = (byte)(shuju[leng_add] & 1);
            // Bit 0 goes to iL2p and bits 1–2 to iL2; a byte of 0x05 gives iL2p 1 and iL2 2.
            temp_navdataGPS_Week.iL2 = (byte)((shuju[leng_add] >> 1) & 3);
            temp_navdataGPS_Week.referenceTime = new GPSData.GPStime((int)temp_navdataGPS_Week.lWeek, temp_navdataGPS_Week.lToc);
            // leng_add + 1 is the fit-interval index; if it is not the expected last byte, the
            // record is rejected and _gpsnav and the finished flag stay unchanged.
            if (leng_add + 1 != mess_length + i + 1 + jishu)
            {
                return false;
            }
            _gpsnav.Add(temp_navdataGPS_Week);
            _bIs_30031Finished = true;
            return true;
        }
        /// <summary>
        /// Each section's presence and size depend on flags decoded earlier, so cursor b must
        /// advance in exactly this order or every later field is misread.
        /// </summary>
        public bool f_05_decode(uint mess_length, uint jishu, uint i, Byte[] shuju)
        {
            obs_zhi chaogui = default(obs_zhi);
            uint b = 0;
            uint l;
            uint f;
            int k;
            int j;
            int u;
            bool first_block;
            chaogui.id = "";

            //epoch time
            byte[] shijian = new byte[6];
            // The six epoch-time bytes begin three bytes past i + jishu.
            for (f = 0; f < 6; f++)
            {
                shijian[f] = shuju[i + jishu + 3 + f];
            }
            chaogui.time = get_time(shijian);
            // The byte after the epoch holds the satellite count and the flags that decide whether
            // the clock-offset and time-offset sections are present.
            chaogui.nsv = get_nsv_flags(shuju[i + jishu + 9]);
            if (chaogui.nsv.rxclkoff_flags == 1)//wether the clock offset has, to get the value
            {
                // A 24-bit value from three bytes; b then lands 13 bytes past i + jishu, or 10
                // when no clock offset is present.
                int rxclk = (shuju[i + jishu + 10] << 16) + (shuju[i + jishu + 11] << 8) + shuju[i + jishu + 12];
                chaogui.receiver_clock_offset = get_from_rxclkoff(rxclk);
                b = i + jishu + 13;
            }
            else
            {
                b = i + jishu + 10;
            }
            if (chaogui.nsv.timeoffset_flags == 1)
            {
                // The header byte gives number_n, followed by number_n four-byte entries, so b
                // advances 1 + 4n; n = 2 moves it 9 bytes.
                chaogui.timeheader = get_from_systimeheader(shuju[b]);
                chaogui.timeoffset = new systimeoffset[(int)chaogui.timeheader.number_n];
                Byte[] thans = new Byte[chaogui.timeheader.number_n * 4];
                for (l = 0; l < chaogui.timeheader.number_n * 4; l++)
                {
                    thans[l] = shuju[b + 1 + l];
                }
                chaogui.timeoffset = get_systimeoffset(thans);
                b = (uint)(b + chaogui.timeheader.number_n * 4 + 1);
            }

            chaogui.guancezhi = new each_sv[(int)chaogui.nsv.satellites_number];
            for (k = 0; k < chaogui.nsv.satellites_number; k++)
            {
                first_block = true;
                // Each satellite starts with an id byte, then a byte decoded into its Satellite_ID
                // and the number of observation blocks that follow.
                chaogui.guancezhi[k].sv_id = shuju[b++];
                chaogui.guancezhi[k].satellite_ID = get_svid_and_obsnumber(shuju[b++]);//to get the satellite global id and obs 
                chaogui.guancezhi[k].obs_block = new each_obs_block[(int)chaogui.guancezhi[k].satellite_ID.obs_block_number]; //recatio memory of each satellite
                for (j = 0; j < chaogui.guancezhi[k].satellite_ID.obs_block_number; j++)
                {
                    chaogui.guancezhi[k].obs_block[j].Observation_code = get_obscode(shuju[b++], chaogui.guancezhi[k].satellite_ID.Satellite_ID);

                    // Flag bytes appear only when the obs-code byte's follows flag is 1; the low
                    // two bits of each flag byte choose which of four flag structs it fills, and
                    // reading continues while that byte's own follows flag is 1, so a repeated
                    // kind overwrites the earlier one.
                    if (1 == chaogui.guancezhi[k].obs_block[j].Observation_code.follows_flag)
                    {
                        u = 0;
                        do
                        {
                            switch (shuju[b] & 3)
                            {
                                case 0:
                                    chaogui.guancezhi[k].obs_block[j].obsflag_0 = get_obsflag0(shuju[b++]);
                                    u = chaogui.guancezhi[k].obs_block[j].obsflag_0.follows_flag;
                                    break;
                                case 1:
                                    chaogui.guancezhi[k].obs_block[j].obsflag_1 = get_obsflag1(shuju[b++]);
                                    u = chaogui.guancezhi[k].obs_block[j].obsflag_1.follows_flag;
                                    break;
                                case 2:
                                    chaogui.guancezhi[k].obs_block[j].obsflag_2 = get_obsflag2(shuju[b++]);
                                    u = chaogui.guancezhi[k].obs_block[j].obsflag_2.follows_flag;
                                    break;
                                case 3:
                                    chaogui.guancezhi[k].obs_block[j].obsflag_3 = get_obsflag3(shuju[b++]);
                                    u = chaogui.guancezhi[k].obs_block[j].obsflag_3.follows_flag;
                                    break;
                            }
                        }
                        while (u == 1);
                    }
                    // The raw CNO byte is kept here and rescaled once range and phase have been
                    // read.
                    chaogui.guancezhi[k].obs_block[j].cno = shuju[b++];

                    //range
                    if (first_block)
                    {
                        first_block = false;
                        // Only the first block of a satellite carries a full five-byte range,
                        // decoded from a base of zero; later blocks are decoded relative to block
                        // 0's range.
                        byte[] wider_xianwei = new byte[5];
                        for (l = 0; l < 5; l++)
                        {
                            wider_xianwei[l] = shuju[b++];
                        }
                        chaogui.guancezhi[k].obs_block[j].weiju = get_rang(wider_xianwei, 0d);
                    }
                    else
                    {
                        // A later block uses three range bytes when both its follows flag and
                        // ExpandedDelta are 1.
                        if (1 == chaogui.guancezhi[k].obs_block[j].Observation_code.follows_flag && 1 == chaogui.guancezhi[k].obs_block[j].obsflag_0.ExpandedDelta)
                        {
                            byte[] weiju_3 = new byte[3];
                            for (l = 0; l < 3; l++)
                            {
                                weiju_3[l] = shuju[b++];
                            }
                            chaogui.guancezhi[k].obs_block[j].weiju = get_rang(weiju_3, chaogui.guancezhi[k].obs_block[0].weiju.weiju);
                        }
                        // This test is the complement of the one above when both flags are 0 or 1,
                        // so exactly one of the two reads runs; otherwise two bytes are read.
                        if (0 == chaogui.guancezhi[k].obs_block[j].Observation_code.follows_flag || 0 == chaogui.guancezhi[k].obs_block[j].obsflag_0.ExpandedDelta)
                        {
                            byte[] weiju_2 = new byte[2];
                            for (l = 0; l < 2; l++)
                            {
                                weiju_2[l] = shuju[b++];
                            }
                            chaogui.guancezhi[k].obs_block[j].weiju = get_rang(weiju_2, chaogui.guancezhi[k].obs_block[0].weiju.weiju);
                        }
                    }

                    //phase
                    byte[] xianweidenum_8 = new byte[3];//a encode pahse value;
                    // Phase always takes three bytes; get_phase combines them with the block's
                    // range, ExpandedDelta, ReducedPhaseAccuracy, the obs code, the Satellite_ID
                    // and the glonass_channel_number from block 0's obsflag_2.
                    for (l = 0; l < 3; l++)
                    {
                        xianweidenum_8[l] = shuju[b++];
                    }
                    chaogui.guancezhi[k].obs_block[j].xianwei = get_phase(xianweidenum_8, chaogui.guancezhi[k].obs_block[j].obsflag_0.ExpandedDelta,
                        chaogui.guancezhi[k].obs_block[j].obsflag_0.ReducedPhaseAccuracy, chaogui.guancezhi[k].obs_block[j].weiju.weiju,
                       chaogui.guancezhi[k].obs_block[j].Observation_code.obs_code_id, chaogui.guancezhi[k].satellite_ID.Satellite_ID, chaogui.guancezhi[k].obs_block[0].obsflag_2.glonass_channel_number);

                    //cno
                    if (chaogui.guancezhi[k].obs_block[j].weiju.cno_ls != 0)
                    {
                        // Extra CNO bits, taken from the range first and otherwise from the phase,
                        // are merged with the raw byte by get_cno and scaled by 0.1; without them
                        // the raw byte is scaled by 0.4, so 100 becomes 40.
                        chaogui.guancezhi[k].obs_block[j].cno = get_cno((Byte)chaogui.guancezhi[k].obs_block[j].cno, (Byte)chaogui.guancezhi[k].obs_block[j].weiju.cno_ls) * 0.1;
                    }
                    else if (chaogui.guancezhi[k].obs_block[j].xianwei.cno_lsb_bit6_0 != 0)
                    {
                        chaogui.guancezhi[k].obs_block[j].cno = get_cno((Byte)chaogui.guancezhi[k].obs_block[j].cno, (Byte)chaogui.guancezhi[k].obs_block[j].xianwei.cno_lsb_bit6_0) * 0.1;
                    }
                    else
                    {
                        chaogui.guancezhi[k].obs_block[j].cno = chaogui.guancezhi[k].obs_block[j].cno * 0.4;
                    }

                    if (chaogui.guancezhi[k].obs_block[j].obsflag_0.doppler_flag == 1)
                    {
                        // Three bytes form a 24-bit value that get_buma handles with width 24
                        // before division by 256; a decoded 512 gives 2.0.
                        chaogui.guancezhi[k].obs_block[j].doppler = get_buma((shuju[b] << 16) + (shuju[b + 1] << 8) + shuju[b + 2], 24) / 256.0;
                        b = b + 3;
                    }
                    if (1 == chaogui.guancezhi[k].obs_block[j].obsflag_0.slip_count_flag)
                    {
                        // The slip count takes two bytes, high first, when slip_count_big is 1,
                        // and one byte when it is 0.
                        if (1 == chaogui.guancezhi[k].obs_block[j].obsflag_0.slip_count_big)
                        {
                            chaogui.guancezhi[k].obs_block[j].slip_count = (UInt16)((shuju[b] << 8) + shuju[b + 1]);
                            b += 2;
                        }
                        else if (0 == chaogui.guancezhi[k].obs_block[j].obsflag_0.slip_count_big)
                        {
                            chaogui.guancezhi[k].obs_block[j].slip_count = shuju[b++];
                        }
                    }
                }
            }

            // b - 1 is the last byte consumed and must equal i + jishu + mess_length + 1, the same
            // end index the ephemeris decoder requires; on a mismatch the decoded epoch is dropped
            // and false returned.
            if ((b - 1) == (mess_length + i + 1 + jishu))
            {
                _epochdata_list.Add(chaogui);
                return (true);
            }
            return (false);
        }


    }
}
