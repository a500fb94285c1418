/*
 * Writes per-satellite ionosphere and multipath series as tab-separated text, maps a PRN to a
 * satellite-system index, and writes an L1 RINEX observation file. Each series writer creates or
 * overwrites its file(s). For each satellite it writes a "***" line with the PRN, then one line
 * per epoch, then a sentinel line. The paired writers fill two files in lockstep, so their blocks
 * and rows line up. The RINEX writer sets header flags and passes the epochs to
 * RinexUtility.WriteRinexFile.
 */
using System.Collections.Generic;
using System.IO;
using System;
using Code;

namespace BRANOVO
{
    /// <summary>
    /// 文件操作类
    /// </summary>
    public partial class FileOperation
    {


        /// <summary>
        /// 把电离层和卫星位置、星历相关系数的数据写入文件
        /// </summary>
        /// <param name="ionPath">电离层文件地址</param>
        /// <param name="iodPath">卫星位置、星历相关系数的数据文件地址</param>
        /// <param name="ionSvs">电离层和卫星位置、星历相关系数的数据List</param>
        public static void writeIonFile(string ionPath, string iodPath, List<List<IonData>> ionSvs)
        {
            // Both files are opened up front and overwritten if present; an exception closes them
            // as they stand.
            using StreamWriter sw = File.CreateText(ionPath);
            using StreamWriter sw1 = File.CreateText(iodPath);

            // The outer list holds one entry per satellite. The block header reads element 0 of
            // each inner list, so an empty inner list throws ArgumentOutOfRangeException.
            int size2 = ionSvs.Count;
            for (int i = 0; i < size2; i++)
            {
                List<IonData> ionSv = ionSvs[i];
                int size1 = ionSv.Count;
                sw.WriteLine("***" + ionSv[0].prn);
                sw1.WriteLine("***" + ionSv[0].prn);

                for (int j = 0; j < size1; j++)
                {
                    // Both files get the same epoch Second column, followed by the ionosphere
                    // string or the IOD string.
                    sw.WriteLine(ionSv[j].epochTime.Second.ToString() + "\t" + ionSv[j].reIonStr);
                    sw1.WriteLine(ionSv[j].epochTime.Second.ToString() + "\t" + ionSv[j].iodStr);

                }
                // "-999" closes each satellite block so a reader can split the file by satellite.
                sw.WriteLine("-999");
                sw1.WriteLine("-999");
            }

            sw.Close();
            sw1.Close();
        }


        /// <summary>
        /// 把绝对电离层写入文件
        /// </summary>
        /// <param name="ionPath">绝对电离层文件</param>
        /// <param name="ion">绝对电离层List</param>
        public static void writeIonAbFile(string ionPath, List<IonData> ion)
        {
            using StreamWriter sw = File.CreateText(ionPath);

            int size2 = ion.Count;
            for (int j = 0; j < size2; j++)
            {
                // Writes one line per epoch with no PRN header or sentinel. The value has three
                // decimals, so 12.3456 becomes "12.346".
                sw.WriteLine(ion[j].epochTime.Second.ToString() + "\t" + ion[j].absoluteIon.ToString("f3"));
            }
            sw.Close();
        }

        /// <summary>
        /// 把机内符合伪距写入文件
        /// </summary>
        /// <param name="mp1Path">机内符合伪距1路径</param>
        /// <param name="mp2Path">机内符合伪距2路径</param>
        /// <param name="MpSVs">机内符合伪距List</param>
        public static void writeMPFile(string mp1Path, string mp2Path, List<List<MpData>> MpSVs)
        {

            using StreamWriter sw = File.CreateText(mp1Path);
            using StreamWriter sw1 = File.CreateText(mp2Path);
            int size2 = MpSVs.Count;
            for (int i = 0; i < size2; i++)
            {
                List<MpData> vmp = MpSVs[i];
                int size1 = vmp.Count;
                sw.WriteLine("***" + vmp[0].prn);
                sw1.WriteLine("***" + vmp[0].prn);

                for (int j = 0; j < size1; j++)
                {
                    // Each row holds the datetime, the Second value and the rounded multipath
                    // value. Math.Round with AwayFromZero settles the third decimal before "f3"
                    // formats it.
                    sw.WriteLine(vmp[j].epochTime.datetime.ToString() + "\t" + vmp[j].epochTime.Second.ToString() + "\t" + Math.Round(vmp[j].mp1, 3, MidpointRounding.AwayFromZero).ToString("f3"));
                    sw1.WriteLine(vmp[j].epochTime.datetime.ToString() + "\t" + vmp[j].epochTime.Second.ToString() + "\t" + Math.Round(vmp[j].mp2, 3, MidpointRounding.AwayFromZero).ToString("f3"));
                }
                // This writer closes each block with "-99999", not the "-999" used by the
                // ionosphere files.
                sw.WriteLine("-99999");
                sw1.WriteLine("-99999");
            }
            sw.Close();
            sw1.Close();
        }

        //RINEX第50-52列，以识别卫星系统  
        public static int IdentifySatSys(int prn, ref int satSys)
        {
            // The ranges are tested in order GPS, GLONASS, COMPASS, Galileo, and the first match
            // sets satSys to 0–3 and returns 1. A PRN outside every range returns -1 and leaves
            // satSys as passed in.
            if (prn >= Constant.PRN_GPS_START
               && prn <= Constant.PRN_GPS_END)
            {
                satSys = 0; //GPS;
                return 1;
            }
            else if (prn >= Constant.PRN_GLONASS_START
               && prn <= Constant.PRN_GLONASS_END)
            {
                satSys = 1;
                return 1;
            }
            else if (prn >= Constant.PRN_COMPASS_START
                    && prn <= Constant.PRN_COMPASS_END)
            {
                satSys = 2;
                return 1;
            }
            else if (prn >= Constant.PRN_GALILEO_START
                    && prn <= Constant.PRN_GALILEO_END)
            {
                satSys = 3;
                return 1;
            }
            else
            {
                return -1;
            }
        }

        public static int WriteRinexOFile_L1Data(GPSData.EpochObserv[] obsData, string fullPath)
        {
            // An empty array returns -1 before any file is created. Otherwise the method returns 1
            // after writing.
            if (obsData.Length <= 0)
            {
                return -1;
            }
            Code.RinexHeader hd = new RinexHeader();
            // Only these five start fields are set on a new header before it is handed to the
            // writer with the epochs.
            hd.start_C1 = 1;
            hd.start_P1 = 1;
            hd.start_S1 = 1;
            hd.start_D1 = 1;
            hd.start_L1 = 1;
            RinexUtility.WriteRinexFile(fullPath, hd, obsData);
            return 1;
        }

    }
}
