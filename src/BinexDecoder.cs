using System;
using System.Collections.Generic;
using GPSData;
namespace BRANOVO
{
    public partial class BinexDecoder
    {
        private UInt32 _buflength;
        private UInt32 _parsedlength;
        private UInt32 _datatail;
        public byte[] _data;                                //已经接收的码流数据
        private List<EpochObserv> _epochdatas;              //已经解码的基站观测数据
        private List<GpsObsev> _gpsdata;                    //已经解码的gps观测数据
        private List<CmpObsev> _cmpdata;                    //已经解码的北斗观测数据
        private List<GlonassObsev> _glodata;                //已经解码的格洛纳数据
        private List<GLONav> _glonav;                       //已经解码的格洛纳星历数据
        private List<NavData> _gpsnav;                      //已经解码的gps星历数据
        private List<CMPNav> _cmpnav;                       //已经解码的北斗星历数据
        public bool _bIs_30031Finished = false;             //解码是否完成
        public bool _bIs_30032Finished = false;             //解码是否完成
        public bool _bIs_30033Finished = false;             //解码是否完成
        public bool _bIs_3001Finished = false;              //解码是否完成

        private List<obs_zhi> _epochdata_list;
        private List<GPS_Ephemeris> _gpsnav_list;
        private List<GLONASS_Ephemeris> _GLOnav_list;
        private List<Compass_Ephemeris> _BDSnav_list;

        public int flag = 0;

        
        /// <summary>
        /// 逐字节解码
        /// </summary>
        /// <param name="ReadByt">当前字节</param>
        public void ParseByte(byte ReadByt)
        {
            UInt32 j1, i4;

            // Once more than 5990 bytes are held, the first 3000 bytes are discarded and the rest
            // are moved to the front. For example, a length of 5991 becomes 2991. The next byte is
            // then stored at index 2991.
            if (_buflength > 5990)      //当数据长度大于5990时，整体往前移动，防止数据采集过而导致数据溢出
            {
                j1 = 0;
                i4 = 3000;
                while (i4 < _buflength)
                {
                    _data[j1++] = _data[i4];
                    i4++;
                }

                _buflength = j1;
                // The parsed position is moved back by the same 3000 bytes, so it still points at
                // the same data after the shift. A position inside the discarded bytes becomes 0.
                _parsedlength = Math.Max(_parsedlength, 3000U) - 3000U;
            }

            _data[_buflength] = ReadByt;
            _buflength++;
            DecodeBinexBuffer();
        }

        /// <summary>
        /// 解码单个码流片段
        /// </summary>
        /// <param name="ReadByts">字节流数组，每次传进来几个字节，这几个字节称为一个segment</param>
        /// <param name="start">传进来的字节流数组有效数据的起始坐标</param>
        /// <param name="length">传进来的字节流数组有效数据的长度</param>
        public void ParseByteArray(byte[] ReadByts, int start, int length)
        {
            uint k1, j1;
            int k2 = 0;

            // The loop repeats until all length bytes from start have been buffered. It still runs
            // once when length is zero, so DecodeBinexBuffer is called at least once.
            do
            {
                // This also compacts when the array is full, so that the copy below always has
                // room for at least one byte. That applies even if _data holds 5990 bytes or
                // fewer.
                if (_buflength > 5990 || _buflength >= _data.Length)    //_buflength超出临界值，数组整体前移，并舍弃多余数据
                {
                    j1 = 0;
                    k1 = 3000;
                    while (k1 < _buflength)
                    {
                        _data[j1++] = _data[k1];
                        k1++;
                    }

                    _buflength = j1;
                    _parsedlength = Math.Max(_parsedlength, 3000U) - 3000U;
                }

                // Only as many bytes are copied as fit in the free tail of _data. Any remaining
                // input is handled by a later pass of the loop, after compaction and parsing.
                int count = Math.Min(length - k2, _data.Length - (int)_buflength);
                for (int k3 = 0; k3 < count; k3++, k2++)
                {
                    _data[_buflength++] = ReadByts[k2 + start];         //把接收到的字节流缓存到数组_data中

                }
                DecodeBinexBuffer();
            } while (k2 < length);
        }


        /// <summary>
        /// 获取观测数据
        /// </summary>
        /// <returns>返回伪距载波观测相关数据</returns>
        public EpochObserv[] GetGNSSEpochdatas()
        {
            EpochObserv[] epochObservs = null;
            if (_bIs_3001Finished)      //判断解码是否完成
            {
                epochObservs = _epochdatas.ToArray();

            }
            // The list is cleared even when the batch is not finished, so a partial batch is
            // discarded and the caller gets null.
            _epochdatas.Clear();
            _bIs_3001Finished = false;
            return epochObservs;
        }

        
        /// <summary>
        /// 获取GPS星历数据
        /// </summary>
        /// <returns>返回GPS星历数据</returns>         
        public NavData[] GetGPSNdatas()
        {
            NavData[] tempndata = null;
            if (_bIs_30031Finished)             //判断解码是否完成
            {
                tempndata = _gpsnav.ToArray();
                // Unlike the other getters, the flag is only reset when a finished batch was
                // returned. Clearing the list still happens either way.
                _bIs_30031Finished = false;
            }
            _gpsnav.Clear();
            return tempndata;
        }


        /// <summary>
        /// 获取格洛纳数据
        /// </summary>
        /// <returns>返回格洛纳数据</returns>
        public GLONav[] GetGLONdatas()
        {
            GLONav[] obsvp = null;
            if (_bIs_30032Finished)
            {
                obsvp = _glonav.ToArray();
            }
            // Data is handed out at most once, and the next batch starts from an empty list.
            _bIs_30032Finished = false;
            _glonav.Clear();
            return obsvp;
        }

        /// <summary>
        /// 获取北斗数据
        /// </summary>
        /// <returns>返回北斗数据</returns>
        public CMPNav[] GetCMPNdatas()
        {
            CMPNav[] cmpNavData = null;
            if (_bIs_30033Finished)
            {
                cmpNavData = _cmpnav.ToArray();
            }
            _bIs_30033Finished = false;
            _cmpnav.Clear();
            return cmpNavData;
        }

    }
}
