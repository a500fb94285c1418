/*
 * Unpacks fields of binary observation records into small result objects, mostly by masking and
 * shifting single bytes or by joining big-endian byte runs. Several decoders pass the id they
 * extracted to get_Satellite_System_IDs or get_Observation_Code_IDs to attach a name string.
 * get_obscode takes the system id as a separate argument because the code lookup is chosen per
 * system. get_zhou rescales a phase value in place on the object it is given and returns that
 * object. No method here reads or writes a field of the class; results come only from the
 * arguments and the helper calls.
 */
using System;
namespace BRANOVO
{
    public partial class BinexDecoder
    {

        /// <summary>
        /// 将相位观测值换算为周
        /// </summary>
        /// <returns></returns>
        public phase get_zhou(phase c1, byte guangcezhi_id, byte xitong_id, sbyte frequency_channel_number)
        {
            // Each branch divides phase_range by a per-signal divisor to turn it into cycles. Any
            // system or observation id not listed leaves phase_range as it came in, and the value
            // is still returned.
            // Only systems 0, 1 and 4 are converted. Every other system id falls through with the
            // value unchanged.
            switch (xitong_id)
            {
                //GPS系统
                case 0:
                    // GPS ids fall into three groups, one divisor per group, so a phase_range
                    // equal to a group's divisor becomes exactly 1.0. For example, id 0 with
                    // phase_range 0.190293672798365 gives 1.0.
                    switch (guangcezhi_id)
                    {
                        case 0:
                        case 1:
                        case 2:
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                            c1.phase_range = c1.phase_range / 0.190293672798365;
                            break;
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                        case 15:
                        case 16:
                        case 17:
                        case 18:
                        case 19:
                        case 20:
                            c1.phase_range = c1.phase_range / 0.244210213424568;
                            break;
                        case 24:
                        case 25:
                        case 26:
                            c1.phase_range = c1.phase_range / 0.254828048790854;
                            break;
                    }
                    break;
                //GLONASS系统
                case 1:
                    switch (guangcezhi_id)
                    {
                        case 1:
                        case 2:
                            // For GLONASS the divisor depends on the channel, computed as Constant.C
                            // divided by the frequency in Hz. For example, channel -7 gives 1602 -
                            // 3.9375 = 1598.0625 MHz, and channel 0 gives 1602 MHz.
                            c1.phase_range = c1.phase_range / (Constant.C / ((1602.0 + frequency_channel_number * 0.5625) * Math.Pow(10, 6)));
                            break;
                        case 11:
                        case 12:
                            // The second GLONASS group uses a base of 1246 MHz and a step of
                            // 0.4375 MHz. Channel -7 gives 1246 - 3.0625 = 1242.9375 MHz, and
                            // channel +6 gives 1248.625 MHz.
                            c1.phase_range = c1.phase_range / (Constant.C / ((1246.0 + frequency_channel_number * 0.4375) * Math.Pow(10, 6)));
                            break;
                        case 14:
                        case 15:
                        case 16:
                            // Ids 14 to 16 use a fixed divisor whatever the channel, so
                            // frequency_channel_number affects only ids 1, 2, 11 and 12.
                            c1.phase_range = c1.phase_range / 0.249406175412325;
                            break;
                    }
                    break;
                //北斗卫星系统
                case 4:
                    // Four groups of three ids each have their own divisor. Ids 4, 8 and 12 are in
                    // no group, so their phase_range is left unchanged.
                    switch (guangcezhi_id)
                    {
                        case 1:
                        case 2:
                        case 3:
                            c1.phase_range = c1.phase_range / 0.192039486310276;
                            break;
                        case 5:
                        case 6:
                        case 7:
                            c1.phase_range = c1.phase_range / 0.248349369584307;
                            break;
                        case 9:
                        case 10:
                        case 11:
                            c1.phase_range = c1.phase_range / 0.236332464604421;
                            break;
                        case 13:
                        case 14:
                        case 15:
                            c1.phase_range = c1.phase_range / 0.188579315385767;
                            break;
                    }
                    break;

            }
            // Every path reaches this return, including the system and id combinations that were
            // not converted.
            return c1;
        }

        /// <summary>
        ///  获取详细卫星系统名称
        /// </summary>
        /// <param name="bianhao">卫星系统编号</param>
        /// <returns>卫星系统名称</returns>
        public string get_Satellite_System_IDs(byte bianhao)
        {
            // Numbers 0 to 5 each map to a fixed string. Every other byte value from 6 to 255 gets
            // the default string, which is also the fallback that get_Observation_Code_IDs
            // returns.
            switch (bianhao)
            {
                case 0:
                return "q́ƅȣ";
                case 1:
                return "q̀ƔȫʜͲ";
                case 2:
                return "q́ƏǅȽʥͽϻҩبהࢂݦ";
                case 3:
                return "q̈Ɔǜʻͽ";
                case 4:
                return "q̄ƅȣʾ";
                case 5:
                return "q̀ƅȣʾ";
                default:
                return "q̂Ɖǝɨͯϻ";
            }
        }




        /// <summary>
        /// 返回详细的观测值ID
        /// </summary>
        /// <param name="system_bianhao">卫星系统编号</param>
        /// <param name="obs_bianhao">观测值code编号</param>
        /// <returns>具体观测值编码</returns>
        public string get_Observation_Code_IDs(byte system_bianhao, byte obs_bianhao)
        {
            // Only systems 0, 1 and 4 have code tables. Any other system skips straight to the
            // fallback return at the end.
            switch (system_bianhao)
            {
                //GPS系统
                case 0:
                    switch (obs_bianhao)
                    {
                        case 1:
                        return "q̀ƅȣʾ";
                        case 2:
                        return "q̀ƅȣʾ";
                        case 3:
                        return "q̀ƅȣʾ";
                        case 4:
                        return "q̀ƅȣʾ";
                        case 5:
                        return "q̈ƅȣʾ";
                        case 6:
                        return "q̀ƅȣ";
                        case 7:
                        return "q̈ƅȣʾ";
                        case 11:
                        return "q̈ƅȣʾ";
                        case 12:
                        return "q̈ƅȣʾ";
                        case 13:
                        return "q̈ƅȣʾ";
                        case 14:
                        return "q̈ƅȣʾ";
                        case 15:
                        return "q̈ƅȣʾ";
                        case 16:
                        return "q̈ƅȣʾ";
                        case 17:
                        return "q̀ƅȣʾ";
                        case 18:
                        return "q̈ƅȣʾʿ";
                        case 19:
                        return "q̈ƅȣʾʿ";
                        case 20:
                        return "q̈ƅȣʾʿ";
                        case 24:
                        return "q̀ƅȣʾ";
                        case 25:
                        return "q̀ƅȣʾ";
                        case 26:
                        return "q̀ƅȣʾ";
                    }
                    // Every case above returns, so this break is reached only when obs_bianhao
                    // matches none of them. Control then falls through to the shared fallback.
                    break;
                //GLONASS系统
                case 1:
                    switch (obs_bianhao)
                    {
                        case 1:
                        return "q̀ƅȣʾ";
                        case 2:
                        return "q̀ƅȣʾ";
                        case 10:
                        return "q̀ƅȣ";
                        case 11:
                        return "q̈ƅȣʾ";
                        case 12:
                        return "q̈ƅȣʾ";
                        case 13:
                        return "q̈ƅȣʾ";
                        case 14:
                        return "q̈ƅȣʾ";
                        case 15:
                        return "q̈ƅȣʾ";
                        case 16:
                        return "q̈ƅȣʾ";
                    }
                    break;
                //北斗卫星系统
                case 4:
                    switch (obs_bianhao)
                    {
                        case 1:
                        return "q̀ƅȣ";
                        case 2:
                        return "q̀ƅȣ";
                        case 3:
                        return "q̀ƅȣ";
                        case 4:
                        return "q̀ƅȣʾ";
                        case 5:
                        return "q̈ƅȣʾ";
                        case 6:
                        return "q̀ƅȣ";
                        case 7:
                        return "q̈ƅȣʾ";
                        case 9:
                        return "q̈ƅȣʾ";
                        case 10:
                        return "q̈ƅȣʾ";
                        case 11:
                        return "q̈ƅȣʾ";
                        case 13:
                        return "q̈ƅȣʾ";
                        case 14:
                        return "q̈ƅȣʾ";
                        case 15:
                        return "q̈ƅȣʾ";
                    }
                    break;
            }
            // This fallback is reached for an unlisted system or an unlisted code within a listed
            // system.
            return "q̂Ɖǝɨͯϻ";
        }

        /// <summary>
        /// 返回标准时间，时间格式：秒
        /// </summary>
        /// <param name="time">需要转化的时间（6字节）</param>
        /// <returns>标准时间（秒）</returns>
        public double get_time(byte[] time)
        {
            // The array must hold at least 6 bytes, or the indexing below throws
            // IndexOutOfRangeException. Any bytes after index 5 are ignored.
            double millsecond;
            uint minuite;
            int minuite_k;
            millsecond = 0;
            // Bytes 0 to 3 are joined big-endian into a whole-minute count. Four bytes exactly
            // fill a uint, so the shift-and-add cannot overflow.
            for (minuite = 0, minuite_k = 0; minuite_k < 4; minuite_k++)
            {
                minuite = (minuite << 8) + time[minuite_k];
            }

            // Bytes 4 and 5 form a big-endian millisecond count from 0 to 65535, so this term
            // ranges from 0 to 65.535 s. For example, bytes 00 00 00 02 03 E8 give 2 minutes and
            // 1000 ms, which is 120 + 1.0 = 121 s.
            millsecond = ((time[4] << 8) + time[5]) / 1000.0;
            return millsecond + minuite * 60.0;
        }

        /// <summary>
        /// 获取POD从NSV0中得到的标志位
        /// </summary>
        /// <param name="nsv">nsv对应的原始数据</param>
        /// <returns>NSV标志位</returns>
        public nsv_flags get_nsv_flags(byte nsv)
        {
            nsv_flags BineXNSV_tmp;

            BineXNSV_tmp = new nsv_flags();
            // The low six bits count from zero, so the stored number ranges from 1 to 64. For
            // example, nsv 0x85 gives 5 + 1 = 6 satellites, timeoffset flag 0 and rxclkoff flag 1.
            BineXNSV_tmp.satellites_number = (byte)((nsv & 0x3f) + 1);
            BineXNSV_tmp.timeoffset_flags = (byte)((nsv & 0x40) >> 6);
            BineXNSV_tmp.rxclkoff_flags = (byte)((nsv & 0x80) >> 7);
            return BineXNSV_tmp;
        }

        /// <summary>
        /// 获取rxclkoff的标志位
        /// </summary>
        /// <param name="y">rxclkoff后面的四个字节</param>
        /// <returns>rxclkoff标志位</returns>
        public rxclkoff get_from_rxclkoff(int y)
        {
            rxclkoff BinexRxxlkoff_tmp;
            BinexRxxlkoff_tmp = new rxclkoff();
            // The low 22 bits are passed to get_buma with a width of 22, and its result is cast to
            // int.
            BinexRxxlkoff_tmp.receiver_clock_offset = (int)get_buma(y & 0x3fffff, 22);
            // Bits 22 and 23 give a value from 0 to 3. Bits 24 to 31 of y are not read.
            BinexRxxlkoff_tmp.millisecond_reset_flag = (byte)((y & 0xc00000) >> 22);

            return BinexRxxlkoff_tmp;
        }



        /// <summary>
        /// 提取systimeheader
        /// </summary>
        /// <param name="k">order中的一个子字符：k</param>
        /// <returns>systimeheader中的几个参数</returns>
        public systimeheader get_from_systimeheader(byte k)
        {
            systimeheader BINEX_systimeheader_tmp;
            BINEX_systimeheader_tmp = new systimeheader();
            // The high nibble gives number_n from 0 to 15, and the low nibble gives the system id.
            // For example, k = 0x21 gives number_n 2 and id 1. Ids 6 to 15 receive the default
            // name.
            BINEX_systimeheader_tmp.number_n = (byte)((k & 0xf0) >> 4);
            BINEX_systimeheader_tmp.referenced_time_Satellite_system_ID = (byte)(k & 0x0f);
            BINEX_systimeheader_tmp.referenced_time_Satellite_bianhao = get_Satellite_System_IDs(BINEX_systimeheader_tmp.referenced_time_Satellite_system_ID);
            return BINEX_systimeheader_tmp;
        }


        /// <summary>
        /// 获得systimeoffset所构成数组
        /// </summary>
        /// <param name="y">systimeoffset之后的原始数据</param>
        /// <returns>相关参数</returns>
        public systimeoffset[] get_systimeoffset(byte[] y)
        {
            systimeoffset[] BINEX_systimeoffset_tmp;
            uint tmp, tmp_systimeoffset;
            uint wz;
            int i_systimeoffset;

            // Integer division drops 1 to 3 trailing bytes that do not form a full group. An input
            // shorter than 4 bytes, including an empty one, yields an empty array.
            tmp = (uint)y.Length / 4;
            BINEX_systimeoffset_tmp = new systimeoffset[tmp];
            for (i_systimeoffset = 0; i_systimeoffset < tmp; i_systimeoffset++)
            {
                tmp_systimeoffset = 0;

                // This runs three times per group. It joins bytes 4i, 4i+1 and 4i+2 big-endian
                // into a 24-bit value.
                for (wz = 4 * (uint)i_systimeoffset; wz < 4 * (uint)i_systimeoffset + 3; wz++)
                {
                    tmp_systimeoffset = (tmp_systimeoffset << 8) + y[wz];
                }


                // Only the low nibble of each group's fourth byte is used as the system id. Its
                // high nibble is not read.
                BINEX_systimeoffset_tmp[i_systimeoffset].Satellite_system_ID = (byte)(y[i_systimeoffset * 4 + 3] & 0x0f);
                BINEX_systimeoffset_tmp[i_systimeoffset].Satellite_bianhao = get_Satellite_System_IDs(BINEX_systimeoffset_tmp[i_systimeoffset].Satellite_system_ID);
                // For example, the group 00 00 0A 01 gives a raw value of 10, passed to get_buma
                // with a width of 24, and a system id of 1.
                BINEX_systimeoffset_tmp[i_systimeoffset].Satellite_system_timeoffset = (int)get_buma(tmp_systimeoffset, 24);

            }
            return BINEX_systimeoffset_tmp;
        }



        /// <summary>
        /// 获取svid和obsnumber
        /// </summary>
        /// <param name="k">order后面的k</param>
        /// <returns>相关参数</returns>
        public svid get_svid_and_obsnumber(byte k)
        {
            svid BINEX_svid_tmp;
            BINEX_svid_tmp = new svid();
            // Bits 4 to 6 give a block number from 0 to 7, bit 7 is the health flag, and bits 0 to
            // 3 are the id. For example, k = 0xB2 gives block 3, health 1 and id 2.
            BINEX_svid_tmp.obs_block_number = (byte)((k & 0x70) >> 4);
            BINEX_svid_tmp.sv_healthy_flag = (byte)((k & 0x80) >> 7);
            BINEX_svid_tmp.Satellite_ID = (byte)(k & 0xf);

            // The low-nibble id is looked up as a system number, so values 6 to 15 get the default
            // name.
            BINEX_svid_tmp.Satellite_bianhao = get_Satellite_System_IDs(BINEX_svid_tmp.Satellite_ID);
            return BINEX_svid_tmp;
        }


        /// <summary>
        /// 提取obs_code
        /// </summary>
        /// <param name="k">obs_codes之后一个字符</param>
        /// <returns></returns>
        public obs_code get_obscode(byte k, byte system_bianma)
        {
            obs_code BINEX_OBS_CODE_tmp;
            BINEX_OBS_CODE_tmp = new obs_code();
            // Bits 0 to 4 give an id from 0 to 31, bit 5 is the slip flag and bit 7 is the follows
            // flag. Bit 6 is not read. For example, k = 0xA3 gives id 3, slip 1 and follows 1.
            BINEX_OBS_CODE_tmp.obs_code_id = (byte)(k & 0x1f);
            BINEX_OBS_CODE_tmp.cycle_slip_flag = (byte)((k & 0x20) >> 5);

            // The same id byte can name different codes depending on system_bianma. An id missing
            // from that system's table gets the fallback string.
            BINEX_OBS_CODE_tmp.obs_code_bianma = get_Observation_Code_IDs(system_bianma, BINEX_OBS_CODE_tmp.obs_code_id);
            BINEX_OBS_CODE_tmp.follows_flag = (byte)((k & 0x80) >> 7);

            return BINEX_OBS_CODE_tmp;
        }


        /// <summary>
        /// 求为o的obsflag
        /// </summary>
        /// <param name="k">obsflag后的一个字节</param>
        /// <returns>obsflag的相关参数</returns>
        public obsflag0 get_obsflag0(byte k)
        {
            obsflag0 BINEX_OBSFLAGS_tmp;
            BINEX_OBSFLAGS_tmp = new obsflag0();
            // Bits 0 and 1 form the id, and bits 2 to 7 each fill one flag, so all eight bits are
            // consumed. For example, k = 0x85 gives id 1, doppler 1, follows 1 and all other flags
            // 0.
            BINEX_OBSFLAGS_tmp.obsflag_id = (byte)(k & 0x3);
            BINEX_OBSFLAGS_tmp.slip_count_flag = (byte)((k & 0x8) >> 3);

            BINEX_OBSFLAGS_tmp.ExpandedDelta = (byte)((k & 0x40) >> 6);
            BINEX_OBSFLAGS_tmp.doppler_flag = (byte)((k & 0x4) >> 2);
            BINEX_OBSFLAGS_tmp.ReducedPhaseAccuracy = (byte)((k & 0x20) >> 5);
            BINEX_OBSFLAGS_tmp.slip_count_big = (byte)((k & 0x10) >> 4);
            BINEX_OBSFLAGS_tmp.follows_flag = (byte)((k & 0x80) >> 7);

            return BINEX_OBSFLAGS_tmp;
        }


        /// <summary>
        /// 提取obs_id
        /// </summary>
        /// <param name="k">obsflag后面的字节</param>
        /// <returns>obsflag的相关参数</returns>
        public obsflag1 get_obsflag1(byte k)
        {
            obsflag1 BINEX_OBSFLAG_TMP;
            BINEX_OBSFLAG_TMP = new obsflag1();
            // Bits 0 and 1 give the aux block id, bits 2 to 4 and bit 7 are single flags, and bits
            // 5 and 6 are not read.
            BINEX_OBSFLAG_TMP.aux_block_id = (byte)(k & 0x3);
            BINEX_OBSFLAG_TMP.rang_smoothed = (byte)((k & 0x4) >> 2);
            BINEX_OBSFLAG_TMP.phase_smoothed = (byte)((k & 0x8) >> 3);
            BINEX_OBSFLAG_TMP.Multipath_reduction_flag = (byte)((k & 0x10) >> 4);
            BINEX_OBSFLAG_TMP.follows_flag = (byte)((k & 0x80) >> 7);
            return BINEX_OBSFLAG_TMP;
        }


        /// <summary>
        /// 获取obsflag2
        /// </summary>
        /// <param name="k">obsflag2后面的字节</param>
        /// <returns></returns>
        public obsflag2 get_obsflag2(byte k)
        {
            obsflag2 BINEX_OBSFLAG_tmp;
            BINEX_OBSFLAG_tmp = new obsflag2();
            BINEX_OBSFLAG_tmp.aux_block_id = (byte)(k & 0x3);
            // Masking keeps bits 0 to 5, and the shift drops bits 0 and 1, leaving bits 2 to 5 as
            // a 4-bit value. That value is passed to get_buma with a width of 4, and its result is
            // cast to sbyte. For example, k = 0x3C gives the raw value 15. Bit 6 is not read.
            BINEX_OBSFLAG_tmp.glonass_channel_number = (sbyte)get_buma((k & 0x3f) >> 2, 4);
            BINEX_OBSFLAG_tmp.follows_flag = (byte)((k & 0x80) >> 7);
            return BINEX_OBSFLAG_tmp;
        }
    }
}
