/*
 * Writes a plain-text report to sPath, with one block for each SFileData in the list, in list
 * order. Each block starts with a header giving the input file names, position, epoch and
 * observation counts, and slip totals. A summary line follows with the time span and the MP and
 * slip statistics. Then come per-satellite MP1 and MP2 tables, two signal summaries and an END
 * marker. IdentifySatSys and the Constant start values turn satellite numbers into a system letter
 * plus a number counted within that system. Elevation-mask figures come from each entry and also
 * from the shared Param.degElevationMask.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace BRANOVO
{
    public partial class FileOperation
    {
        /// <summary>
        /// The file is created before the list is read, so an empty list leaves an empty file, and
        /// a null list throws after the file has already been truncated.
        /// </summary>
        public static void writeSFile(string sPath, List<SFileData> listSData)
        {
            using StreamWriter outfile = new StreamWriter(sPath, false, Encoding.Default);

            int numOfData;
            numOfData = listSData.Count;

            for (int i = 0; i < numOfData; ++i)
            {
                SFileData sData;
                sData = listSData[i];

                String sSVWithNoObs;
                sSVWithNoObs = "";

                int nOutput;
                nOutput = 0;

                // Builds the list of satellites with no observations, each written as a system
                // letter, a two-digit number and a space.
                for (int j = 0; j < sData.listOfSvWithNoObs.Count; ++j)
                {
                    int iPrn;
                    iPrn = sData.listOfSvWithNoObs[j];

                    int iSatSys;
                    iSatSys = 0;
                    // IdentifySatSys sets iSatSys by ref, and only codes 0, 1 and 2 get a letter
                    // (G, R, C). Any other code leaves the prefix empty and the base 0, so the raw
                    // PRN is printed. Subtracting start minus one numbers each system from 1: with
                    // start S, PRN S prints as 01 and S+9 as 10.
                    FileOperation.IdentifySatSys(iPrn, ref iSatSys);

                    String strPRNHead;
                    strPRNHead = "";

                    int iBase = 0;
                    if (iSatSys == 0)
                    {
                        strPRNHead = "G";
                        iBase = Constant.PRN_GPS_START - 1;
                    }
                    else if (iSatSys == 1)
                    {
                        strPRNHead = "R";
                        iBase = Constant.PRN_GLONASS_START - 1;
                    }
                    else if (iSatSys == 2)
                    {
                        strPRNHead = "C";
                        iBase = Constant.PRN_COMPASS_START - 1;
                    }

                    // The "00" format pads to at least two digits but does not cut off a
                    // three-digit value.
                    sSVWithNoObs += strPRNHead + (iPrn - iBase).ToString("00") + " ";

                    ++nOutput;

                    // nOutput reaches 16 after the sixteenth entry, so the list wraps every 16
                    // satellites. The continuation line gets 2 + 44 spaces of indent, and the
                    // counter resets so the next wrap comes after another 16.
                    if (nOutput > 15)
                    {
                        sSVWithNoObs += "\n  ";
                        for (int k = 0; k < 44; ++k)
                        {
                            sSVWithNoObs += " ";
                        }
                        nOutput = 0;
                    }
                }

                // The G01 to G09 labels at the end are fixed column headings padded to set widths;
                // they are not taken from the data.
                String sdataLine1 = "INPUT O FILE: "
                                  + sData.inputOFile
                                  + "\nINPUT N FILE: "
                                  + sData.inputNFile
                                  + "\nXYZ [m] = " + sData.X.ToString("0.0000 ")
                                  + ", " + sData.Y.ToString("0.0000 ")
                                  + ", " + sData.Z.ToString("0.0000 ")
                                  + "\n#SV = " + sData.numOfSvsWithObs.ToString()
                                  + "\nSV WITH NO OBS = " + sSVWithNoObs
                                  + "\n#EPOCH #EPOCH-COMP " + sData.numOfPossObsEpoch.ToString()
                                  + " "
                                  + sData.numOfCompleteObsEpoch.ToString()
                                  + "\n#OT " + sData.degElevationMask.ToString() + " "
                                  + sData.numOfPossObsAboveEM.ToString()
                                  + " #OT " + sData.degElevationMask.ToString() + " "
                                  + sData.numOfCompleteObsAboveEM.ToString()
                                  + " #MISSED/LOST " + sData.degElevationMask + " "
                                  + sData.numOfMissedObsAboveEM.ToString()
                                  + " #DELETED " + sData.degElevationMask.ToString() + " "
                                  + sData.numOfDelObsAboveEM.ToString() + " "
                                  + "\n#DOWNSAMP-MP1 #DOWNSAMP-MP2 " + sData.moveAveMp1.ToString()
                                  + " " + sData.moveAveMp2.ToString()
                                  + "\nIOD "
                                  + "#SLIPS "
                                  + sData.degElevationMask + " "
                                  + sData.numOfIodSlipBelowEM.ToString()
                                  + " "
                                  + sData.degElevationMask + " "
                                  + sData.numOfIodSlipAboveEM.ToString()
                                  + " #SLIPS "
                                  + sData.degElevationMask + " "
                                  + sData.numOfIODOrMpSlipBelowEM + " "
                                  + sData.degElevationMask + " "
                                  + sData.numOfIODOrMpSlipAboveEM
                                  + "\n"
                                  + "G01".PadLeft(17)
                                  + "G02".PadLeft(14)
                                  + "G03".PadLeft(7)
                                  + " ".PadLeft(5)
                                  + "G04".PadLeft(7)
                                  + "G05".PadLeft(7)
                                  + "G06".PadLeft(4)
                                  + "G07".PadLeft(6)
                                  + "G08".PadLeft(6)
                                  + "G09".PadLeft(7)
                                  + "\n";


                int year;
                int month;
                int day;
                year = sData.startEpoch.datetime.Year;
                month = sData.startEpoch.datetime.Month;
                day = sData.startEpoch.datetime.Day;

                // Years from 2000 on become two digits (2013 gives 13), but earlier years are left
                // whole, so 1998 prints as 1998 and widens the line.
                if (year >= 2000)
                {
                    year -= 2000;
                }

                int hour;
                int min;
                hour = sData.startEpoch.datetime.Hour;
                min = sData.startEpoch.datetime.Minute;

                // Each field is padded to three characters. For example, 2013-05-07 00:30 gives "
                // YY 13 05 07 00-30", where the minutes' PadLeft(2) adds nothing because "00"
                // already yields two digits.
                sdataLine1 += ("YY".PadLeft(3))
                            + year.ToString("00").PadLeft(3)
                            + month.ToString("00").PadLeft(3)
                            + day.ToString("00").PadLeft(3)
                            + hour.ToString("00").PadLeft(3)
                            + "-"
                            + min.ToString("00").PadLeft(2);

                // The end epoch uses the same layout and is appended straight after the start,
                // without the YY label.
                year = sData.endEpoch.datetime.Year;
                month = sData.endEpoch.datetime.Month;
                day = sData.endEpoch.datetime.Day;

                if (year >= 2000)
                {
                    year -= 2000;
                }

                hour = sData.endEpoch.datetime.Hour;
                min = sData.endEpoch.datetime.Minute;

                sdataLine1 += year.ToString("00").PadLeft(3)
                            + month.ToString("00").PadLeft(3)
                            + day.ToString("00").PadLeft(3)
                            + hour.ToString("00").PadLeft(3)
                            + "-"
                            + min.ToString("00").PadLeft(2);

                String sdataline;
                // Math.Abs makes the span the same whichever epoch is later, and dividing by
                // 3600.0 scales it, so a difference of 5400 prints as "  1.50". The MP means are
                // rounded to two decimals away from zero (0.125 becomes 0.13) but printed without
                // a format, so 0.5 shows as "0.5". The slip ratio is rounded by adding 0.5 and
                // truncating, so 12.5 gives 13 and 12.49 gives 12. PadLeft only pads, so longer
                // values push later columns right.
                sdataline = sdataLine1 + (Math.Abs(sData.endEpoch - sData.startEpoch) / 3600.0).ToString("0.00").PadLeft(6)
                                       + sData.dt.ToString().PadLeft(4)
                                       + sData.numOfPossObsAboveEM.ToString().PadLeft(7)
                                       + sData.numOfCompleteObsAboveEM.ToString().PadLeft(7)
                                       + sData.dataUseRatio.ToString("0.0").PadLeft(4)
                                       + Math.Round(sData.meanRmsMp1, 2, MidpointRounding.AwayFromZero)
                                                  .ToString().PadLeft(6)
                                       + Math.Round(sData.meanRmsMp2, 2, MidpointRounding.AwayFromZero)
                                                  .ToString().PadLeft(6)
                                       + ((int)(sData.oSlipsRatio + 0.5))
                                                  .ToString().PadLeft(7)
                                       + " !"
                                       + sData.degElevationMask.ToString()
                                       + " above/below lines: elevation mask "
                                       + Param.degElevationMask.ToString()
                                       + " / "
                                       + Param.degElevationMask.ToString();

                // The header and summary go out in one WriteLine, and their embedded "\n"
                // characters split them into separate lines.
                outfile.WriteLine(sdataline);

                String sBodyMp1;
                sBodyMp1 = "";

                String sBodyMp2;
                sBodyMp2 = "";

                // One loop fills both tables, so their rows come in the same satellite order.
                for (int j = 0; j < sData.svData.Count; ++j)
                {
                    int prn;
                    prn = sData.svData[j].prn;

                    int iSatSys;
                    iSatSys = 0;
                    string strPRNHead;
                    strPRNHead = "";

                    FileOperation.IdentifySatSys(prn, ref iSatSys);
                    
                    int iBase;
                    iBase = 0;
                    if (iSatSys == 0)
                    {
                        strPRNHead = "G";
                        iBase = Constant.PRN_GPS_START - 1;
                    }
                    else if (iSatSys == 1)
                    {
                        strPRNHead = "R";
                        iBase = Constant.PRN_GLONASS_START - 1;
                    }
                    else if (iSatSys == 2)
                    {
                        strPRNHead = "C";
                        iBase = Constant.PRN_COMPASS_START - 1;
                    }

                    // prn is reused from here on as the number within its system. It is printed
                    // with the "0" format, so this table shows G5 where the no-observation list
                    // shows G05.
                    prn -= iBase;

                    // The #EPOCH column is complete plus deleted epochs, so 100 complete and 4
                    // deleted prints as 104.
                    sBodyMp1 += strPRNHead                                            //G, R, C
                              + prn.ToString("0")                                     //prn
                              + " "
                              + (sData.svData[j].numOfCompleteEM
                                    + sData.svData[j].numOfDeletedEM).ToString()           // #EPOCH
                              + " "
                              + sData.svData[j].numOfDeletedEM.ToString()             // #deleted
                              + " "
                              + sData.svData[j].aveElev.ToString("0.000")             // elevation
                              + " "
                              + sData.svData[j].mp1Rms.ToString("0.000")              // <MP1L1>
                              + " "
                              + sData.svData[j].numOfMp1SlipBelowEM.ToString()        // below
                              + " "
                              + sData.svData[j].numOfMp1SlipsAboveEM.ToString()       // above
                              + " \n";
                    
                    // This row matches the MP1 row field for field, except that it uses the mp2
                    // RMS and the MP2 slip counts.
                    sBodyMp2 += strPRNHead                                            // G, R, C
                              + prn.ToString("0")                                     // prn
                              + " "
                              + (sData.svData[j].numOfCompleteEM
                                    + sData.svData[j].numOfDeletedEM).ToString()           // #EPOCH
                              + " "
                              + sData.svData[j].numOfDeletedEM.ToString()             // #deleted
                              + " "
                              + sData.svData[j].aveElev.ToString("0.000")             // elevation
                              + " "
                              + sData.svData[j].mp2Rms.ToString("0.000")              // <MP2>
                              + " "
                              + sData.svData[j].numOfMp2SlipBelowEM.ToString()        // below
                              + " "
                              + sData.svData[j].numOfMp2SlipsAboveEM.ToString()       // above
                              + " \n";
                }

                // Each row already ends with "\n" and WriteLine adds another, so a blank line
                // follows the table.
                outfile.WriteLine(sBodyMp1);                                          // MP1

                String sLastLine1;
                // The statistics line sits between the MP1 and MP2 tables and repeats the entry
                // mask followed by the global mask twice.
                sLastLine1 = "[STAT] MP1(L1-L2) OUTLIERS " + sData.degElevationMask.ToString()
                                                           + " "
                                                           + Param.degElevationMask.ToString()
                                                           + " / "
                                                           + Param.degElevationMask.ToString();
                outfile.WriteLine(sLastLine1);

                outfile.WriteLine(sBodyMp2);                                          // MP2

                String sThreshold;

                String sLastLine2;
                sLastLine2 = "SIGNAL [RATIO] ";
                sLastLine2 += "SATR ";
                // The "DEG." line reads index 1 of snrCount1 and snr1, and the "#L1" line reads
                // index 0, so both arrays need at least two elements. A threshold of 10 gives
                // "10DEG. ", which is seven characters and is padded to eight.
                sThreshold = sData.snr.degThreshold.ToString() + "DEG. ";
                sLastLine2 += sThreshold.PadLeft(8)
                            + sData.snr.snrCount1[1].ToString("").PadLeft(7)
                            + sData.snr.snr1[1].ToString("0.00").PadLeft(9)
                            + "\n";

                sThreshold = "#L1 " + sData.snr.degThreshold.ToString();
                sLastLine2 += sThreshold.PadLeft(8)
                            + sData.snr.snrCount1[0].ToString("").PadLeft(7)
                            + sData.snr.snr1[0].ToString("0.00").PadLeft(9)
                            + " \n";
                outfile.WriteLine(sLastLine2);

                String sLastLine3;
                // The second signal's block uses the same index layout, with snrCount2 and snr2.
                sLastLine3 = "#L2 ";
                sLastLine3 += "SATR ";
                sThreshold = sData.snr.degThreshold.ToString() + "DEG. ";
                sLastLine3 += sThreshold.PadLeft(8)
                            + sData.snr.snrCount2[1].ToString("").PadLeft(7)
                            + sData.snr.snr2[1].ToString("0.00").PadLeft(9)
                            + " \n";

                sThreshold = "#L2 " + sData.snr.degThreshold.ToString();
                sLastLine3 += sThreshold.PadLeft(8)
                            + sData.snr.snrCount2[0].ToString("").PadLeft(7)
                            + sData.snr.snr2[0].ToString("0.00").PadLeft(9)
                            + " \n";

                outfile.WriteLine(sLastLine3);

                // END plus the extra newline leaves a blank line before the next entry's block.
                outfile.WriteLine("END\n");
            }

            // Close flushes the remaining buffered text; the using declaration then disposes the
            // writer at method exit.
            outfile.Close();
        }

    }
}
