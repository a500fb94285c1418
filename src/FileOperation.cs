/*
 * Reads a fixed-column GPS navigation text file into the caller's list of NavData, filling the
 * header's ionosphere coefficients and leap seconds into ion along the way. A first loop scans
 * header lines up to END OF HEADER. A second loop collects one GpsSat per satellite block of eight
 * lines. A final pass converts each GpsSat into a NavData. Any exception outside the per-block
 * parsing clears the list and returns false.
 */
using GPSData;
using System;
using System.Collections.Generic;
using System.IO;
namespace BRANOVO
{
    public partial class FileOperation
    {
        /// <summary>
        /// Both ref arguments are changed in place. The ion fields are only set for header lines
        /// that are actually found, so the others keep the values the caller passed in. The list is
        /// cleared only after the whole file has been read, or in the catch.
        /// </summary>
        public static bool Load_NFile(string FILESTRING, ref List<NavData> list, ref NFileHeader ion)
        {
            try
            {
                string line = "";
                bool flag = false;
                using StreamReader streamReader = new StreamReader(FILESTRING);
                // Stops at END OF HEADER or at end of file. On a file with no header end, the
                // record loop below never runs and the method returns true with an empty list.
                while (!flag)
                {
                    line = streamReader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }
                    if (line.IndexOf("END OF HEADER") != -1)
                    {
                        flag = true;
                    }
                    else
                    {
                        // Four 12-character fields start at column 2, so the line must be at least
                        // 50 characters long. A shorter line makes Substring throw into the outer
                        // catch. The Fortran-style exponent letter is swapped so the number can
                        // parse, for example "0.1118D-07" becomes "0.1118E-07".
                        if (line.IndexOf("ION ALPHA") != -1)
                        {
                            ion.A0 = GPSBasicCalculation.Str2Double(line.Substring(2, 12).Replace('D', 'E'));
                            ion.A1 = GPSBasicCalculation.Str2Double(line.Substring(14, 12).Replace('D', 'E'));
                            ion.A2 = GPSBasicCalculation.Str2Double(line.Substring(26, 12).Replace('D', 'E'));
                            ion.A3 = GPSBasicCalculation.Str2Double(line.Substring(38, 12).Replace('D', 'E'));
                        }
                        else if (line.IndexOf("ION BETA") != -1)
                        {
                            ion.B0 = GPSBasicCalculation.Str2Double(line.Substring(2, 12).Replace('D', 'E'));
                            ion.B1 = GPSBasicCalculation.Str2Double(line.Substring(14, 12).Replace('D', 'E'));
                            ion.B2 = GPSBasicCalculation.Str2Double(line.Substring(26, 12).Replace('D', 'E'));
                            ion.B3 = GPSBasicCalculation.Str2Double(line.Substring(38, 12).Replace('D', 'E'));
                        }
                        else if (line.IndexOf("LEAP SECONDS") != -1)
                        {
                            int leapSeconds = 0;
                            // Only the first six characters are parsed. If TryParse fails,
                            // ion.LeapSeconds keeps its previous value.
                            if (int.TryParse(line.Substring(0, 6), out leapSeconds))
                            {
                                ion.LeapSeconds = leapSeconds;
                            }
                        }
                    }
                }
                List<GpsSat> records = new List<GpsSat>();
                GpsSat gpsSat = new GpsSat();
                // Each pass reads one line. A line whose first two characters don't parse as a
                // short is skipped, so blank or stray lines between blocks are passed over.
                // short.TryParse accepts leading spaces, so " 3" gives PRN 3.
                while (!streamReader.EndOfStream)
                {
                    gpsSat = new GpsSat();
                    line = streamReader.ReadLine();
                    if (line.Length >= 2)
                    {
                        if (short.TryParse(line.Substring(0, 2), out gpsSat.Prn))
                        {
                            int year = GPSBasicCalculation.Str2Digit(line.Substring(2, 3));
                            // Two-digit years are split at 80, for example 05 becomes 2005 and 99
                            // becomes 1999.
                            if (year < 80)
                            {
                                year += 2000;
                            }
                            else
                            {
                                year += 1900;
                            }
                            int month = GPSBasicCalculation.Str2Digit(line.Substring(5, 3));
                            int day = GPSBasicCalculation.Str2Digit(line.Substring(8, 3));
                            int hour = GPSBasicCalculation.Str2Digit(line.Substring(11, 3));
                            int minute = GPSBasicCalculation.Str2Digit(line.Substring(14, 3));
                            double second = GPSBasicCalculation.Str2Double(line.Substring(17, 5));
                            // A seconds field of exactly 60 is carried into the minute. That
                            // minute can then carry into the hour, the hour into the day, and a
                            // day past the month's last into the next month.
                            if (second == 60.0)
                            {
                                second = 0.0;
                                minute++;
                            }
                            if (minute == 60)
                            {
                                minute = 0;
                                hour++;
                            }
                            if (hour == 24)
                            {
                                hour = 0;
                                day++;
                            }
                            // An invalid date throws here, outside the inner try. The outer catch
                            // then clears the list and the whole load returns false.
                            gpsSat.TOC = new DateTime(year, month, 1, hour, minute, (int)second).AddDays(day - 1);
                            // Seven more lines are consumed here, giving eight lines per satellite
                            // block. Fields are 19 characters wide at columns 22, 41 and 60.
                            // Continuation lines start at column 3. Once a block's first line is
                            // read, exceptions here are caught by the catch below instead of the
                            // outer one.
                            try
                            {
                                gpsSat.Clockd = GPSBasicCalculation.Str2Double(line.Substring(22, 19).Replace('D', 'E'));
                                gpsSat.Clockv = GPSBasicCalculation.Str2Double(line.Substring(41, 19).Replace('D', 'E'));
                                gpsSat.Clocka = GPSBasicCalculation.Str2Double(line.Substring(60, 19).Replace('D', 'E'));
                                // If the file ends mid-block, ReadLine returns null. The next
                                // Substring then throws, and the catch skips the record.
                                line = streamReader.ReadLine();
                                gpsSat.IODE = GPSBasicCalculation.Str2Double(line.Substring(3, 19).Replace('D', 'E'));
                                gpsSat.Crs = GPSBasicCalculation.Str2Double(line.Substring(22, 19).Replace('D', 'E'));
                                gpsSat.deltan = GPSBasicCalculation.Str2Double(line.Substring(41, 19).Replace('D', 'E'));
                                gpsSat.M0 = GPSBasicCalculation.Str2Double(line.Substring(60, 19).Replace('D', 'E'));
                                line = streamReader.ReadLine();
                                gpsSat.Cuc = GPSBasicCalculation.Str2Double(line.Substring(3, 19).Replace('D', 'E'));
                                gpsSat.E = GPSBasicCalculation.Str2Double(line.Substring(22, 19).Replace('D', 'E'));
                                gpsSat.Cus = GPSBasicCalculation.Str2Double(line.Substring(41, 19).Replace('D', 'E'));
                                gpsSat.sA = GPSBasicCalculation.Str2Double(line.Substring(60, 19).Replace('D', 'E'));
                                line = streamReader.ReadLine();
                                gpsSat.TOE = GPSBasicCalculation.Str2Double(line.Substring(3, 19).Replace('D', 'E'));
                                gpsSat.Cic = GPSBasicCalculation.Str2Double(line.Substring(22, 19).Replace('D', 'E'));
                                gpsSat.Omega = GPSBasicCalculation.Str2Double(line.Substring(41, 19).Replace('D', 'E'));
                                gpsSat.Cis = GPSBasicCalculation.Str2Double(line.Substring(60, 19).Replace('D', 'E'));
                                line = streamReader.ReadLine();
                                gpsSat.I0 = GPSBasicCalculation.Str2Double(line.Substring(3, 19).Replace('D', 'E'));
                                gpsSat.Crc = GPSBasicCalculation.Str2Double(line.Substring(22, 19).Replace('D', 'E'));
                                gpsSat.W = GPSBasicCalculation.Str2Double(line.Substring(41, 19).Replace('D', 'E'));
                                gpsSat.Omegadot = GPSBasicCalculation.Str2Double(line.Substring(60, 19).Replace('D', 'E'));
                                line = streamReader.ReadLine();
                                gpsSat.Idot = GPSBasicCalculation.Str2Double(line.Substring(3, 19).Replace('D', 'E'));
                                gpsSat.L2 = GPSBasicCalculation.Str2Double(line.Substring(22, 19).Replace('D', 'E'));
                                gpsSat.GpsWeek = GPSBasicCalculation.Str2Double(line.Substring(41, 19).Replace('D', 'E'));
                                gpsSat.L2P = GPSBasicCalculation.Str2Double(line.Substring(60, 19).Replace('D', 'E'));
                                line = streamReader.ReadLine();
                                gpsSat.SateN = GPSBasicCalculation.Str2Double(line.Substring(3, 19).Replace('D', 'E'));
                                gpsSat.SateHealth = GPSBasicCalculation.Str2Double(line.Substring(22, 19).Replace('D', 'E'));
                                gpsSat.TGD = GPSBasicCalculation.Str2Double(line.Substring(41, 19).Replace('D', 'E'));
                                gpsSat.IODC = GPSBasicCalculation.Str2Double(line.Substring(60, 19).Replace('D', 'E'));
                                line = streamReader.ReadLine();
                                gpsSat.Tom = GPSBasicCalculation.Str2Double(line.Substring(3, 19).Replace('D', 'E'));
                            }
                            catch (Exception)
                            {
                                // The partial record is dropped, and reading resumes after
                                // whatever lines were already consumed, so a malformed block does
                                // not abort the load.
                                continue;
                            }
                            // Only blocks whose eight lines all parsed reach the list.
                            records.Add(gpsSat);
                        }
                    }
                }
                streamReader.Close();
                // Earlier contents of the caller's list survive until this point, so they are
                // replaced only once the file has been fully read.
                list.Clear();
                for (int i = 0; i < records.Count; i++)
                {
                    NavData navData = new NavData();
                    navData.ulPRN = (ulong)records[i].Prn;
                    // The calendar clock time is turned into a GPStime, and its Second and Week
                    // values become lToc and lWeek.
                    GPStime gpstime = new GPStime(records[i].TOC.Year, records[i].TOC.Month, records[i].TOC.Day, records[i].TOC.Hour, records[i].TOC.Minute, (double)records[i].TOC.Second + (double)records[i].TOC.Millisecond / 1000.0);
                    navData.lToc = gpstime.Second;
                    navData.lWeek = gpstime.Week;
                    navData.dAf2 = records[i].Clocka;
                    navData.dAf1 = records[i].Clockv;
                    navData.dAf0 = records[i].Clockd;
                    // Integer-valued fields were parsed as doubles. The casts truncate toward
                    // zero, for example 45.0 gives 45.
                    navData.iIODE = (int)records[i].IODE;
                    navData.dCrs = records[i].Crs;
                    navData.dDlta_N = records[i].deltan;
                    navData.dM0 = records[i].M0;
                    navData.dCuc = records[i].Cuc;
                    navData.dE = records[i].E;
                    navData.dCus = records[i].Cus;
                    navData.dSqr_A = records[i].sA;
                    navData.lToe = records[i].TOE;
                    navData.dCic = records[i].Cic;
                    navData.dOmega = records[i].Omega;
                    navData.dCis = records[i].Cis;
                    navData.dI = records[i].I0;
                    navData.dCrc = records[i].Crc;
                    navData.dW = records[i].W;
                    navData.dOmegaDot = records[i].Omegadot;
                    navData.dIdot = records[i].Idot;
                    navData.iL2 = (int)records[i].L2;
                    // The reference week from the sixth block line is paired with lToe to build
                    // referenceTime below. This is separate from lWeek, which comes from the clock
                    // time.
                    navData.ulRefWeek = (ulong)records[i].GpsWeek;
                    navData.iL2p = (int)records[i].L2P;
                    navData.dSatPrec = records[i].SateN;
                    navData.iSatHealth = (int)records[i].SateHealth;
                    navData.dTGD = records[i].TGD;
                    navData.dIODC = (int)records[i].IODC;
                    navData.referenceTime = new GPStime((int)navData.ulRefWeek, navData.lToe);
                    list.Add(navData);
                }
                return true;
            }
            catch (Exception)
            {
                // Reached from the header parsing, from a bad block first line, or from the TOC
                // date. Every such failure empties the list, so callers see nothing partial.
                list.Clear();
                return false;
            }
        }
    }
}
