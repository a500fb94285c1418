/*
 * Writes a plain-text quality-check summary for one GNSS observation run to the given path, taking
 * every value from an SFileData object. It builds the text in order: the satellites without
 * observations, a block of totals, a one-line SUM record with start and end time, one MP1 and one
 * MP2 table with a row per satellite, and two SNR tables. Each part is joined with string.Concat
 * and passed to a single StreamWriter. toStrChar right-aligns the header and SUM fields to fixed
 * widths, while the per-satellite rows are only separated by two spaces.
 */
using System;
using System.IO;

namespace BRANOVO
{
    public partial class FileOperation
    {
        /// <summary>
        /// サマリファイルへの出力
        /// </summary>
        public static void writeSFile(string sPath, SFileData sData)
        {
            int i;
            int j;
            int k;
            int l;
            int count;
            int satSys;
            string str;
            string strSv;
            string strSysLabel;
            string strThreshold;
            string strRowsMp1;
            string strRowsMp2;
            string[] strLabels;
            object[] items;
            DateTime dateTimeStart;
            DateTime dateTimeEnd;
            int yearStart;
            int monthStart;
            int dayStart;
            int hourStart;
            int minuteStart;
            int yearEnd;
            int monthEnd;
            int dayEnd;
            int hourEnd;
            int minuteEnd;
            double time;

            using StreamWriter file = new StreamWriter(sPath, false, U.getUTF8WOBOM());

            // 観測データのない衛星の一覧
            strSv = "";
            // count holds how many satellite labels sit on the current output line of the
            // no-observation list; it is reset after each wrap.
            count = 0;
            for (i = 0; i < sData.listOfSvWithNoObs.Count; i++)
            {
                // IdentifySatSys sets satSys by reference from the global index k; only 0, 1 and 2
                // get a label and an offset, and any other value leaves an empty label with offset
                // 0, so the raw index is printed.
                k = sData.listOfSvWithNoObs[i];
                satSys = 0;
                IdentifySatSys(k, ref satSys);
                strSysLabel = "";
                l = 0;
                if (satSys == 0)
                {
                    strSysLabel = "G";
                    l = Constant.PRN_GPS_START - 1;
                }
                else if (satSys == 1)
                {
                    strSysLabel = "R";
                    l = Constant.PRN_GLONASS_START - 1;
                }
                else if (satSys == 2)
                {
                    strSysLabel = "C";
                    l = Constant.PRN_COMPASS_START - 1;
                }
                // Subtracting the system's start minus one makes the first index of each system
                // print as 01; for example, k equal to PRN_GLONASS_START gives "R01 ". Each label
                // is followed by one space.
                strSv = strSv + strSysLabel + (k - l).ToString("00") + " ";
                count++;
                // The check runs after the increment, so a line break and a 44-space indent come
                // after every 16th label, and later labels continue on the indented line.
                if (count > 15)
                {
                    strSv = strSv + "\r\n";
                    for (j = 0; j < 44; j++)
                    {
                        strSv = strSv + " ";
                    }
                    count = 0;
                }
            }

            // string.Concat(object[]) calls ToString on each element, so the entries that hold
            // sData.degElevationMask or the slip counts directly, without their own ToString,
            // still appear as text. The literal pieces carry the line breaks between the totals.
            items = new object[66];
            items[0] = "TEXT FILE for GNSS observation data quality check\r\nObservation file : ";
            items[1] = sData.inputOFile;
            items[2] = "\r\nNavigation file : ";
            items[3] = sData.inputNFile;
            items[4] = "\r\nAntenna position XYZ [m] : ";
            items[5] = sData.X.ToString("0.0000");
            items[6] = "  ";
            items[7] = sData.Y.ToString("0.0000");
            items[8] = "  ";
            items[9] = sData.Z.ToString("0.0000");
            items[10] = "\r\n#SVs with observations : ";
            items[11] = sData.numOfSvsWithObs.ToString();
            items[12] = "\r\nSVs without observations : ";
            items[13] = strSv;
            items[14] = "\r\n#Epochs (possible obs.) : ";
            items[15] = sData.numOfPossObsEpoch.ToString();
            items[16] = "\r\n#Epochs (complete obs.) : ";
            items[17] = sData.numOfCompleteObsEpoch.ToString();
            items[18] = "\r\n#Possible obs. above ";
            items[19] = sData.degElevationMask.ToString();
            items[20] = " [deg.] : ";
            items[21] = sData.numOfPossObsAboveEM.ToString();
            items[22] = "\r\n#Complete obs. above ";
            items[23] = sData.degElevationMask.ToString();
            items[24] = " [deg.] : ";
            items[25] = sData.numOfCompleteObsAboveEM.ToString();
            items[26] = "\r\n#Missed obs. above ";
            items[27] = sData.degElevationMask;
            items[28] = " [deg.] : ";
            items[29] = sData.numOfMissedObsAboveEM.ToString();
            items[30] = "\r\n#Deleted obs. above ";
            items[31] = sData.degElevationMask.ToString();
            items[32] = " [deg.] : ";
            items[33] = sData.numOfDelObsAboveEM.ToString();
            items[34] = "\r\n#Epochs for moving ave(MP1) : ";
            items[35] = sData.moveAveMp1.ToString();
            items[36] = "\r\n#Epochs for moving ave(MP2) : ";
            items[37] = sData.moveAveMp2.ToString();
            items[38] = "\r\n#IOD slips below ";
            items[39] = sData.degElevationMask;
            items[40] = " [deg] : ";
            items[41] = sData.numOfIodSlipBelowEM.ToString();
            items[42] = "\r\n#IOD slips above ";
            items[43] = sData.degElevationMask;
            items[44] = " [deg] : ";
            items[45] = sData.numOfIodSlipAboveEM.ToString();
            items[46] = "\r\n#IOD or MP slips below ";
            items[47] = sData.degElevationMask;
            items[48] = " [deg] : ";
            items[49] = sData.numOfIODOrMpSlipBelowEM;
            items[50] = "\r\n#IOD or MP slips above ";
            items[51] = sData.degElevationMask;
            items[52] = ":";
            items[53] = sData.numOfIODOrMpSlipAboveEM;
            items[54] = "\r\n";
            // These header labels are right-aligned in fixed widths over the SUM record below; for
            // example, "RMS" in width 7 becomes four spaces followed by "RMS".
            items[55] = toStrChar("SV #Obs", 17);
            items[56] = toStrChar("#Deleted", 14);
            items[57] = toStrChar("Elv", 7);
            items[58] = toStrChar("[deg]", 5);
            items[59] = toStrChar("RMS", 7);
            items[60] = toStrChar("[m]", 7);
            items[61] = toStrChar("<", 4);
            items[62] = toStrChar("Slip", 6);
            items[63] = toStrChar(">", 6);
            items[64] = toStrChar("Slip", 7);
            items[65] = "\r\n";
            // The header ends with "\r\n" from items[65], so the SUM record that is appended next
            // starts on its own line.
            str = string.Concat(items);

            // 開始時刻
            dateTimeStart = U.toYMDHMSFromGPST(sData.startEpoch);
            yearStart = dateTimeStart.Year;
            monthStart = dateTimeStart.Month;
            dayStart = dateTimeStart.Day;
            // Years from 2000 on are cut to two digits, so 2023 prints as "23". An earlier year is
            // kept whole, because "00" formatting does not truncate, and 1999 prints as "1999".
            if (yearStart >= 2000)
            {
                yearStart -= 2000;
            }
            hourStart = dateTimeStart.Hour;
            minuteStart = dateTimeStart.Minute;

            // Each date field is padded to width 3, which puts one space before its two digits,
            // while the minute uses width 2 and sits right after the colon; 5 minutes past 14
            // prints as " 14:05".
            strLabels = new string[8];
            strLabels[0] = str;
            strLabels[1] = toStrChar("SUM", 3);
            strLabels[2] = toStrChar(yearStart.ToString("00"), 3);
            strLabels[3] = toStrChar(monthStart.ToString("00"), 3);
            strLabels[4] = toStrChar(dayStart.ToString("00"), 3);
            strLabels[5] = toStrChar(hourStart.ToString("00"), 3);
            strLabels[6] = ":";
            strLabels[7] = toStrChar(minuteStart.ToString("00"), 2);
            str = string.Concat(strLabels);

            // 終了時刻
            dateTimeEnd = U.toYMDHMSFromGPST(sData.endEpoch);
            yearEnd = dateTimeEnd.Year;
            monthEnd = dateTimeEnd.Month;
            dayEnd = dateTimeEnd.Day;
            // The end time is handled in the same way as the start time, and its fields are
            // appended to the same SUM line without a line break.
            if (yearEnd >= 2000)
            {
                yearEnd -= 2000;
            }
            hourEnd = dateTimeEnd.Hour;
            minuteEnd = dateTimeEnd.Minute;

            strLabels = new string[7];
            strLabels[0] = str;
            strLabels[1] = toStrChar(yearEnd.ToString("00"), 3);
            strLabels[2] = toStrChar(monthEnd.ToString("00"), 3);
            strLabels[3] = toStrChar(dayEnd.ToString("00"), 3);
            strLabels[4] = toStrChar(hourEnd.ToString("00"), 3);
            strLabels[5] = ":";
            strLabels[6] = toStrChar(minuteEnd.ToString("00"), 2);
            str = string.Concat(strLabels);

            // The epoch difference is divided by 3600 and shown with two decimals in width 6; a
            // difference of 86400 gives " 24.00".
            time = (sData.endEpoch - sData.startEpoch) / 3600d;

            strLabels = new string[15];
            strLabels[0] = str;
            strLabels[1] = toStrChar(time.ToString("0.00"), 6);
            strLabels[2] = toStrChar(sData.dt.ToString(), 4);
            strLabels[3] = toStrChar(sData.numOfPossObsAboveEM.ToString(), 7);
            strLabels[4] = toStrChar(sData.numOfCompleteObsAboveEM.ToString(), 7);
            strLabels[5] = toStrChar(sData.dataUseRatio.ToString("00"), 4);
            // Midpoint values round away from zero, so 0.125 becomes 0.13. The default ToString
            // that follows drops trailing zeros, so 0.5 prints as "0.5" and not "0.50".
            strLabels[6] = toStrChar(Math.Round(sData.meanRmsMp1, 2, MidpointRounding.AwayFromZero).ToString(), 6);
            strLabels[7] = toStrChar(Math.Round(sData.meanRmsMp2, 2, MidpointRounding.AwayFromZero).ToString(), 6);
            // Adding 0.5 and casting to int rounds non-negative ratios half up, so 12.5 becomes
            // 13. A negative value is truncated toward zero after the shift, so -0.7 becomes 0.
            strLabels[8] = toStrChar(((int)(sData.oSlipsRatio + 0.5)).ToString(), 7);
            // This heading ends the SUM record with a blank line, and WriteLine then adds the line
            // break after it.
            strLabels[9] = "\r\n\r\nMP1 RMS [m] per satellite (elevation mask ";
            strLabels[10] = sData.degElevationMask.ToString();
            strLabels[11] = " [deg.], display range ";
            strLabels[12] = Param.degElevationMask.ToString();
            strLabels[13] = " - ";
            strLabels[14] = Param.degElevationMask.ToString();
            str = string.Concat(strLabels);
            file.WriteLine(str);

            // 衛星ごとの統計
            strRowsMp1 = "";
            strRowsMp2 = "";
            for (i = 0; i < sData.svData.Count; i++)
            {
                // The global PRN index is converted to a number within its system, labelled "G",
                // "R" or "C" as in the list of satellites without observations.
                k = sData.svData[i].prn;
                satSys = 0;
                IdentifySatSys(k, ref satSys);
                strSysLabel = satSys == 1 ? "R" : satSys == 2 ? "C" : "G";
                k -= satSys == 1 ? Constant.PRN_GLONASS_START - 1 : satSys == 2 ? Constant.PRN_COMPASS_START - 1 : Constant.PRN_GPS_START - 1;

                strLabels = new string[16];
                strLabels[0] = strRowsMp1;
                strLabels[1] = strSysLabel;
                strLabels[2] = k.ToString("00");
                strLabels[3] = "  ";
                // The #Obs column is the sum of complete and deleted observations; for example,
                // 950 complete and 50 deleted prints as 1000.
                strLabels[4] = (sData.svData[i].numOfCompleteEM + sData.svData[i].numOfDeletedEM).ToString();
                strLabels[5] = "  ";
                strLabels[6] = sData.svData[i].numOfDeletedEM.ToString();
                strLabels[7] = "  ";
                strLabels[8] = sData.svData[i].aveElev.ToString("0.00");
                strLabels[9] = "  ";
                strLabels[10] = sData.svData[i].mp1Rms.ToString("0.000");
                strLabels[11] = "  ";
                strLabels[12] = sData.svData[i].numOfMp1SlipBelowEM.ToString();
                strLabels[13] = "  ";
                strLabels[14] = sData.svData[i].numOfMp1SlipsAboveEM.ToString();
                strLabels[15] = "\r\n";
                // Each pass rebuilds the whole accumulated string with the new row added, and
                // every row ends with "\r\n".
                strRowsMp1 = string.Concat(strLabels);

                strLabels = new string[16];
                strLabels[0] = strRowsMp2;
                strLabels[1] = strSysLabel;
                strLabels[2] = k.ToString("00");
                strLabels[3] = "  ";
                strLabels[4] = (sData.svData[i].numOfCompleteEM + sData.svData[i].numOfDeletedEM).ToString();
                strLabels[5] = "  ";
                strLabels[6] = sData.svData[i].numOfDeletedEM.ToString();
                strLabels[7] = "  ";
                strLabels[8] = sData.svData[i].aveElev.ToString("0.00");
                strLabels[9] = "  ";
                strLabels[10] = sData.svData[i].mp2Rms.ToString("0.000");
                strLabels[11] = "  ";
                strLabels[12] = sData.svData[i].numOfMp2SlipBelowEM.ToString();
                strLabels[13] = "  ";
                strLabels[14] = sData.svData[i].numOfMp2SlipsAboveEM.ToString();
                strLabels[15] = "\r\n";
                strRowsMp2 = string.Concat(strLabels);
            }
            // WriteLine adds its own line break after the final row's "\r\n", which leaves a blank
            // line before the MP2 heading. If svData is empty, only that line break is written.
            file.WriteLine(strRowsMp1);

            strLabels = new string[6];
            strLabels[0] = "\r\nMP2 RMS [m] per satellite (elevation mask ";
            strLabels[1] = sData.degElevationMask.ToString();
            strLabels[2] = " [deg.], display range ";
            strLabels[3] = Param.degElevationMask.ToString();
            strLabels[4] = " - ";
            strLabels[5] = Param.degElevationMask.ToString();
            str = string.Concat(strLabels);
            file.WriteLine(str);
            file.WriteLine(strRowsMp2);

            // SNR (L1)
            str = "SNR L1" + "\r\n  threshold   #obs   mean SNR\r\n";
            // In the SNR arrays, index 1 holds the row at or above the threshold and index 0 the
            // row below it. Each array therefore needs at least two elements, or the indexing
            // throws.
            strThreshold = sData.snr.degThreshold.ToString() + "+";
            strLabels = new string[5];
            strLabels[0] = str;
            // The threshold label is right-aligned in width 8, the count in width 7 and the mean
            // in width 9, which places them under the column heading.
            strLabels[1] = toStrChar(strThreshold, 8);
            strLabels[2] = toStrChar(sData.snr.snrCount1[1].ToString(), 7);
            strLabels[3] = toStrChar(sData.snr.snr1[1].ToString("0.00"), 9);
            strLabels[4] = "\r\n";
            str = string.Concat(strLabels);
            strThreshold = "<" + sData.snr.degThreshold.ToString();
            strLabels = new string[5];
            strLabels[0] = str;
            strLabels[1] = toStrChar(strThreshold, 8);
            strLabels[2] = toStrChar(sData.snr.snrCount1[0].ToString(), 7);
            strLabels[3] = toStrChar(sData.snr.snr1[0].ToString("0.00"), 9);
            strLabels[4] = "\r\n";
            str = string.Concat(strLabels);
            file.WriteLine(str);

            // SNR (L2)
            str = "SNR L2" + "\r\n  threshold   #obs   mean SNR\r\n";
            strThreshold = sData.snr.degThreshold.ToString() + "+";
            strLabels = new string[5];
            strLabels[0] = str;
            strLabels[1] = toStrChar(strThreshold, 8);
            strLabels[2] = toStrChar(sData.snr.snrCount2[1].ToString(), 7);
            strLabels[3] = toStrChar(sData.snr.snr2[1].ToString("0.00"), 9);
            strLabels[4] = "\r\n";
            str = string.Concat(strLabels);
            strThreshold = "<" + sData.snr.degThreshold.ToString();
            strLabels = new string[5];
            strLabels[0] = str;
            strLabels[1] = toStrChar(strThreshold, 8);
            strLabels[2] = toStrChar(sData.snr.snrCount2[0].ToString(), 7);
            strLabels[3] = toStrChar(sData.snr.snr2[0].ToString("0.00"), 9);
            strLabels[4] = "\r\n";
            str = string.Concat(strLabels);
            file.WriteLine(str);

            // The file is opened with append set to false, so an existing summary is overwritten.
            // Close flushes the text here, and the using declaration disposes the writer again
            // when the method ends.
            file.Close();
        }

        /// <summary>
        /// The text right-aligned in a field of the given width; longer text is kept whole.
        /// </summary>
        static string toStrChar(string text, int width)
        {
            // PadLeft adds spaces only on the left and never cuts text, so "SUM" in width 3 stays
            // "SUM". A null text throws here, before any padding.
            return text.PadLeft(width);
        }
    }
}
