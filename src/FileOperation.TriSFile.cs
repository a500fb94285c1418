/*
 * Writes a plain-text summary report with one block per SFileData record, overwriting any existing
 * file at sPath. Each block opens with a long header line: the input file names, station
 * coordinates, observation and slip counts, and the satellites that have no observations. Next
 * come a row with start and end times and mean statistics, then one list each for MP1, MP2 and MP3
 * giving per-satellite figures. Three SNR tables follow, and a row of asterisks ends the block.
 * Satellite numbers are shown as a system letter plus a two-digit number inside that system.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace BRANOVO
{
    public partial class FileOperation
    {
        /// <summary>
        /// 写三差分结果概要文本文件
        /// </summary>
        public static void writeTriSFile(string sPath, List<SFileData> listSData)
        {
            using StreamWriter sw = new StreamWriter(sPath, false, Encoding.Default);
            for (int k = 0, len = listSData.Count; k < len; k++)
            {
                SFileData sData = listSData[k];

                // Builds the list of satellites without observations by repeated string
                // concatenation. An empty list leaves this string empty in the header.
                string sListOfSv = "";
                int h1 = 0;
                for (int i = 0; i < sData.listOfSvWithNoObs.Count; i++)
                {
                    int prn = sData.listOfSvWithNoObs[i];
                    int iden = 0;
                    // IdentifySatSys reports the system through iden. Only 0, 1 and 2 get a letter
                    // and an offset. Any other value keeps an empty prefix and an offset of 0, so
                    // the raw prn is printed.
                    IdentifySatSys(prn, ref iden);

                    string strPre = "";
                    int iPrnStart = 0;
                    if (iden == 0)
                    {
                        strPre = "G"; iPrnStart = Constant.PRN_GPS_START - 1;
                    }
                    else if (iden == 1)
                    {
                        strPre = "R"; iPrnStart = Constant.PRN_GLONASS_START - 1;
                    }
                    else if (iden == 2)
                    {
                        strPre = "C"; iPrnStart = Constant.PRN_COMPASS_START - 1;
                    }

                    // Subtracting start - 1 renumbers from 1 within the system: a prn equal to
                    // PRN_GPS_START becomes "G01". The "00" format gives at least two digits, but
                    // a larger number prints in full.
                    sListOfSv += strPre + (prn - iPrnStart).ToString("00") + " ";
                    h1++;
                    // Wraps after every 16 entries. h1 reaches 16 on the sixteenth satellite, then
                    // a line break and a 44-space indent follow. For example, 20 satellites give
                    // 16 on the first line and 4 on an indented second line.
                    if (h1 > 15)
                    {
                        sListOfSv += "\r\n";
                        for (int j = 0; j < 44; j++) sListOfSv += " ";
                        h1 = 0;
                    }

                }

                // The header is one long line. Labels are joined straight to values, so some
                // separators are spaces and some are missing, such as before "STATION COORD".
                // After the column titles, PadLeft adds spaces only when a title is shorter than
                // its width. " START TIME " (12 characters) gains 5 spaces, while " EFF DATA LEN "
                // is already longer than 7 and stays unchanged.
                string str = "RINEX OBS FILE " + sData.inputOFile
                    + " RINEX NAV FILE " + sData.inputNFile
                    + "STATION COORD " + sData.X.ToString("0.0")
                    + " " + sData.Y.ToString("0.0") + " " + sData.Z.ToString("0.0")
                    + " NUMBER OF INVOLVED SATELLITES " + sData.numOfSvsWithObs.ToString()
                    + " SATELLITES WITHOUT OBSERVATIONS " + sListOfSv
                    + " POSSIBLE OBSERVATION OF EPOCH " + sData.numOfPossObsEpoch.ToString()
                    + " COMPLETED OBSERVATION OF EPOCH " + sData.numOfCompleteObsEpoch.ToString()
                    + " ELEVATION MASK " + sData.degElevationMask.ToString()
                    + " POSSIBLE OBSERVATON ABOVE EM " + sData.numOfPossObsAboveEM.ToString()
                    + " ELEVATION MASK " + sData.degElevationMask.ToString()
                    + " COMPLETED OBSERVATON ABOVE EM " + sData.numOfCompleteObsAboveEM.ToString()
                    + " ELEVATION MASK " + sData.degElevationMask.ToString()
                    + " MISSED OBSERVATON ABOVE EM " + sData.numOfMissedObsAboveEM.ToString()
                    + " ELEVATION MASK " + sData.degElevationMask.ToString()
                    + " DELETED OBSERVATON ABOVE EM " + sData.numOfDelObsAboveEM.ToString()
                    + " MP1 MOVING AVERAGE COUNT " + sData.moveAveMp1.ToString()
                    + " MP2 MOVING AVERAGE COUNT " + sData.moveAveMp2.ToString()
                    + " MP3 MOVING AVERAGE COUNT " + sData.moveAveMp3.ToString()
                    + " ELEVATION MASK " + sData.degElevationMask.ToString()
                    + " CYCLE SLIP CLUSTER # BELOW EM " + sData.numOfIodSlipBelowEM.ToString()
                    + " ELEVATION MASK " + sData.degElevationMask.ToString()
                    + " CYCLE SLIP CLUSTER # ABOVE EM " + sData.numOfIodSlipAboveEM.ToString()
                    + " ELEVATION MASK " + sData.degElevationMask.ToString()
                    + " MP1/MP2 SLIP CLUSTER # BELOW EM " + sData.numOfIODOrMpSlipBelowEM.ToString()
                    + " ELEVATION MASK " + sData.degElevationMask.ToString()
                    + ":" + sData.numOfIODOrMpSlipAboveEM.ToString()
                    + "\r\n" + " START TIME ".PadLeft(17) + " END TIME ".PadLeft(14) + " EFF DATA LEN ".PadLeft(7)
                    + " SAT ".PadLeft(5) + " AVE SV ".PadLeft(7) + " DATA USE RATIO ".PadLeft(7) + " USE RATIO ".PadLeft(4)
                    + " AVE RMS MP1 ".PadLeft(6) + " AVE RMS MP2 ".PadLeft(6) + " AVE RMS MP3 ".PadLeft(6)
                    + " SLP RATIO ".PadLeft(7) + "\r\n";

                // Only year, month, day, hour and minute of the start epoch are printed. Seconds
                // are dropped.
                int year = sData.startEpoch.datetime.Year;
                int month = sData.startEpoch.datetime.Month;
                int day = sData.startEpoch.datetime.Day;
                // Years from 2000 on are cut to their last part, so 2000 + 7 prints as "07".
                // Earlier years are left as four digits and widen the row.
                if (year >= 2000) year -= 2000;
                int hour = sData.startEpoch.datetime.Hour;
                int minute = sData.startEpoch.datetime.Minute;
                str += "".PadLeft(3) + year.ToString("00").PadLeft(3) + month.ToString("00").PadLeft(3)
                    + day.ToString("00").PadLeft(3) + hour.ToString("00").PadLeft(3)
                    + ":" + minute.ToString("00").PadLeft(2);

                // The end epoch is formatted like the start, except the three leading padding
                // spaces are left out.
                year = sData.endEpoch.datetime.Year;
                month = sData.endEpoch.datetime.Month;
                day = sData.endEpoch.datetime.Day;
                if (year >= 2000) year -= 2000;
                hour = sData.endEpoch.datetime.Hour;
                minute = sData.endEpoch.datetime.Minute;
                str += year.ToString("00").PadLeft(3) + month.ToString("00").PadLeft(3)
                    + day.ToString("00").PadLeft(3) + hour.ToString("00").PadLeft(3)
                    + ":" + minute.ToString("00").PadLeft(2);

                // Takes the absolute difference of the epochs, divides it by 3600 and prints two
                // decimals: a difference of 5400 prints "1.50". The RMS values are rounded to two
                // places with midpoint away from zero, then printed with default formatting, so
                // 0.4567 becomes "0.46" and 0.5 stays "0.5". Adding 0.5 before the int cast rounds
                // non-negative ratios half up (2.5 gives 3, 2.4 gives 2). dataUseRatio with "00"
                // gives at least two digits, so 7 prints "07". The trailing text mixes the
                // record's own mask with the global Param.degElevationMask, and the two can
                // differ.
                str += (Math.Abs(sData.endEpoch - sData.startEpoch) / 3600.0).ToString("0.00").PadLeft(6)
                    + sData.dt.ToString().PadLeft(4) + sData.numOfPossObsAboveEM.ToString().PadLeft(7)
                    + sData.numOfCompleteObsAboveEM.ToString().PadLeft(7) + sData.dataUseRatio.ToString("00").PadLeft(4)
                    + Math.Round(sData.meanRmsMp1, 2, MidpointRounding.AwayFromZero).ToString().PadLeft(6)
                    + Math.Round(sData.meanRmsMp2, 2, MidpointRounding.AwayFromZero).ToString().PadLeft(6)
                    + Math.Round(sData.meanRmsMp3, 2, MidpointRounding.AwayFromZero).ToString().PadLeft(6)
                    + ((int)(sData.oSlipsRatio + 0.5)).ToString().PadLeft(7)
                    + "SATELLITE ELEVATIONS >= " + sData.degElevationMask.ToString()
                    + " Degree" + "SATELLITE ELEVATIONS >= " + Param.degElevationMask.ToString()
                    + " Degree" + "SATELLITE ELEVATIONS <= " + Param.degElevationMask.ToString();
                sw.WriteLine(str);

                // Three parallel strings collect one line per satellite. The lines share the
                // label, observation total, deleted count and average elevation, and differ only
                // in the RMS value and the slip counts.
                string strMp1 = "", strMp2 = "", strMp3 = "";
                for (int i = 0; i < sData.svData.Count; i++)
                {
                    int prn = sData.svData[i].prn;
                    int iden = 0;
                    string strPre = "";
                    IdentifySatSys(prn, ref iden);
                    int iPrnStart = 0;
                    if (iden == 0)
                    {
                        strPre = "G"; iPrnStart = Constant.PRN_GPS_START - 1;
                    }
                    else if (iden == 1)
                    {
                        strPre = "R"; iPrnStart = Constant.PRN_GLONASS_START - 1;
                    }
                    else if (iden == 2)
                    {
                        strPre = "C"; iPrnStart = Constant.PRN_COMPASS_START - 1;
                    }
                    // From here prn holds the number inside the system, not the global prn.
                    prn = prn - iPrnStart;
                    // The observation total is complete plus deleted: 120 complete and 5 deleted
                    // give "125 5". RMS is printed to five decimals and elevation to two.
                    strMp1 +=
                        strPre + prn.ToString("00") + " "
                        + (sData.svData[i].numOfCompleteEM + sData.svData[i].numOfDeletedEM).ToString() + " "
                        + sData.svData[i].numOfDeletedEM.ToString() + " "
                        + sData.svData[i].aveElev.ToString("0.00") + " "
                        + sData.svData[i].mp1Rms.ToString("0.00000") + " "
                        + sData.svData[i].numOfMp1SlipBelowEM.ToString() + " "
                        + sData.svData[i].numOfMp1SlipsAboveEM.ToString() + "\r\n";

                    strMp2 +=
                        strPre + prn.ToString("00") + " "
                        + (sData.svData[i].numOfCompleteEM + sData.svData[i].numOfDeletedEM).ToString() + " "
                        + sData.svData[i].numOfDeletedEM.ToString() + " "
                        + sData.svData[i].aveElev.ToString("0.00") + " "
                        + sData.svData[i].mp2Rms.ToString("0.00000") + " "
                        + sData.svData[i].numOfMp2SlipBelowEM.ToString() + " "
                        + sData.svData[i].numOfMp2SlipsAboveEM.ToString() + "\r\n"

                        ;

                    strMp3 +=
                        strPre + prn.ToString("00") + " "
                        + (sData.svData[i].numOfCompleteEM + sData.svData[i].numOfDeletedEM).ToString() + " "
                        + sData.svData[i].numOfDeletedEM.ToString() + " "
                        + sData.svData[i].aveElev.ToString("0.00") + " "
                        + sData.svData[i].mp3Rms.ToString("0.00000") + " "
                        + sData.svData[i].numOfMp3SlipBelowEM.ToString() + " "
                        + sData.svData[i].numOfMp3SlipsAboveEM.ToString() + "\r\n"

                        ;
                }

                // WriteLine adds its own line break after the block's last "\r\n", which leaves a
                // blank line before the label line that follows.
                sw.WriteLine(strMp1);
                string strMp1Head = "SATELLITE PRN = , COMPLETED OBSERVATION NUMBER = "
                    + ", DELETED OBS NUMBER = "
                    + ", AVERAGE ELEVATION = "
                    + ", MULITIPATH RMS = "
                    + ", CYCLE SLIP BELOW EM = "
                    + ", CYCLE SLIP ABOVE EM = "
                    + ", ELEVATION MASK = " + sData.degElevationMask.ToString() + "Degree"
                    + ", ELEVATION MASK = " + Param.degElevationMask
                    + " Degree" + "SATELLITE ELEVATIONS <= " + Param.degElevationMask;
                // Each label line is written after its data block, not before it.
                sw.WriteLine(strMp1Head);
                sw.WriteLine(strMp2);
                string strMp2Head = "SATELLITE PRN = , COMPLETED OBSERVATION NUMBER = "
                    + ", DELETED OBS NUMBER = "
                    + ", AVERAGE ELEVATION = "
                    + ", MULITIPATH RMS = "
                    + ", CYCLE SLIP BELOW EM = "
                    + ", CYCLE SLIP ABOVE EM = "
                    + ", ELEVATION MASK = " + sData.degElevationMask.ToString() + "Degree"
                    + ", ELEVATION MASK = " + Param.degElevationMask
                    + " Degree" + "SATELLITE ELEVATIONS <= " + Param.degElevationMask;
                sw.WriteLine(strMp2Head);
                // The MP3 block is followed directly by the SNR tables, with no label line of its
                // own.
                sw.WriteLine(strMp3);
                #region SLR1 SLR2 SLR3
                // The three SNR tables differ only in which count and average arrays they read
                // (level 1, 2 or 3). degThreshold is shared by all three.
                string strSLR1Head = "SNR LEVEL = 1" + "OBSERVATIONS WITH SNR < " + " DEGREE";
                strSLR1Head += "NUMBER OF OBSERVATIONS"
                    + "  AVERAGE SNR VALUE";
                // Index 0 of the SNR arrays holds the figures below the threshold and index 1 those
                // at or above it. Each array therefore needs at least two elements.
                string strSLR1 = strSLR1Head + (sData.snr.degThreshold.ToString() + "SNR < ").PadLeft(8)
                    + sData.snr.snrCount1[0].ToString().PadLeft(7)
                    + sData.snr.snr1[0].ToString("0.00").PadLeft(9) + "\r\n";
                // This second row uses index 1. Its "SNR > " label is usually already 8 characters
                // or longer, so PadLeft(8) rarely adds anything.
                strSLR1 += ("SNR > " + sData.snr.degThreshold.ToString()).PadLeft(8) + sData.snr.snrCount1[1].ToString().PadLeft(7)
                    + sData.snr.snr1[1].ToString("0.00").PadLeft(9) + "\r\n";
                sw.WriteLine(strSLR1);

                string strSLR2Head = "SNR LEVEL = 2" + "OBSERVATIONS WITH SNR < " + " DEGREE";
                strSLR2Head += "NUMBER OF OBSERVATIONS"
                    + "  AVERAGE SNR VALUE";
                string strSLR2 = strSLR2Head + (sData.snr.degThreshold.ToString() + "SNR < ").PadLeft(8)
                    + sData.snr.snrCount2[0].ToString().PadLeft(7)
                    + sData.snr.snr2[0].ToString("0.00").PadLeft(9) + "\r\n";
                strSLR2 += ("SNR > " + sData.snr.degThreshold.ToString()).PadLeft(8) + sData.snr.snrCount2[1].ToString().PadLeft(7)
                    + sData.snr.snr2[1].ToString("0.00").PadLeft(9) + "\r\n";
                sw.WriteLine(strSLR2);

                string strSLR3Head = "SNR LEVEL = 3" + "OBSERVATIONS WITH SNR < " + " DEGREE";
                strSLR3Head += "NUMBER OF OBSERVATIONS"
                    + "  AVERAGE SNR VALUE";
                string strSLR3 = strSLR3Head + (sData.snr.degThreshold.ToString() + "SNR < ").PadLeft(8)
                    + sData.snr.snrCount3[0].ToString().PadLeft(7)
                    + sData.snr.snr3[0].ToString("0.00").PadLeft(9) + "\r\n";
                strSLR3 += ("SNR > " + sData.snr.degThreshold.ToString()).PadLeft(8) + sData.snr.snrCount3[1].ToString().PadLeft(7)
                    + sData.snr.snr3[1].ToString("0.00").PadLeft(9) + "\r\n";
                sw.WriteLine(strSLR3);
                // The asterisk line plus WriteLine's own break separates one record's block from
                // the next.
                sw.WriteLine("**************************************************************************************\r\n");
                #endregion
            }
            // Closes the writer before the using scope ends. The disposal at scope exit then has
            // nothing left to flush.
            sw.Close();
        }
    }

}
