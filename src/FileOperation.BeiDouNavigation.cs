/*
 * Loads a navigation file in two stages over one reader. First, header lines are scanned up to an
 * end marker, filling the A and B coefficient sets and the leap seconds of the NFileHeader. Then
 * the body is read as eight-line records, each collected into a GpsSat. Only after the whole file
 * is read are those records copied into the caller's CMPNav list, with times passed through
 * GPStime. Marker texts, and the one substitution applied before every number is parsed, come from
 * the project's resource strings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.IO;
namespace BRANOVO
{
    public partial class FileOperation
    {
        /// <summary>
        /// Returns true with list holding one CMPNav per record that parsed, or false with list
        /// cleared. The fields of ion are written as their header lines are met, so they stay
        /// changed even when the method later returns false. list itself is untouched until every
        /// line has been read.
        /// </summary>
        public static bool Load_CFile(string FILESTRING, ref List<GPSData.CMPNav> list, ref NFileHeader ion)
        {
            // This outer try turns any failure outside a record's field lines into a false result.
            // That includes a short header line, a bad date field and an impossible calendar date.
            try
            {
                string line = "";
                bool isFinished = false;
                using StreamReader sr1 = new StreamReader(FILESTRING);
                // Receives the leap-second parse result; it is declared outside the loop but only
                // used inside the branch below.
                int hf;
                // The header loop ends on the end-marker line or at end of file. If no marker
                // appears, the stream is already at its end, so no records are read and the method
                // returns true with an empty list.
                while (!isFinished)
                {
                    line = sr1.ReadLine();
                    if (line == null) break;
                    // The end marker is tested first, so a line containing it never sets
                    // coefficients even if it also holds another marker. Among the other markers,
                    // only the first one found is acted on.
                    if (line.IndexOf(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1252")) != -1)
                        isFinished = true;
                    else if (line.IndexOf(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1299")) != -1)
                    {
                        // Each coefficient is a 12-character field at columns 2, 14, 26 and 38.
                        // The line must be at least 50 characters long, or Substring throws and
                        // the whole load fails.
                        ion.A0 = Convert.ToDouble(line.Substring(2, 12).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                        ion.A1 = Convert.ToDouble(line.Substring(14, 12).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                        ion.A2 = Convert.ToDouble(line.Substring(26, 12).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                        ion.A3 = Convert.ToDouble(line.Substring(38, 12).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                    }
                    else if (line.IndexOf(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1312")) != -1)
                    {
                        // The B set uses the same 12-character columns as the A set above.
                        ion.B0 = Convert.ToDouble(line.Substring(2, 12).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                        ion.B1 = Convert.ToDouble(line.Substring(14, 12).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                        ion.B2 = Convert.ToDouble(line.Substring(26, 12).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                        ion.B3 = Convert.ToDouble(line.Substring(38, 12).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                    }
                    else if (line.IndexOf(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1332")) != -1)
                    {
                        hf = 0;
                        // Columns 0 to 5 hold the value. If they don't parse as an integer,
                        // LeapSeconds keeps its earlier value rather than becoming 0. A line
                        // shorter than 6 characters throws and fails the load.
                        if (int.TryParse(line.Substring(0, 6), out hf))
                            ion.LeapSeconds = hf;
                    }
                }
                List<GpsSat> mMainGpsSats = new List<GpsSat>();
                // This first instance is replaced at the top of every pass. Each record therefore
                // starts from default fields, and a record dropped half-way leaves nothing behind
                // in the next one.
                GpsSat gpsSatTemp = new GpsSat();

                while (!sr1.EndOfStream)
                {
                    gpsSatTemp = new GpsSat();
                    line = sr1.ReadLine();
                    // A record starts only where the first two characters parse as a short. Other
                    // lines, such as continuation lines left after a skipped record or lines
                    // shorter than two characters, are passed over one at a time until the next
                    // such line.
                    if (line.Length >= 2 && short.TryParse(line.Substring(0, 2), out gpsSatTemp.Prn))
                    {
                        // The year is two digits in a 3-wide field: " 21" gives 2021, " 95" gives
                        // 1995, and 79 is the last value mapped into the 2000s. The date fields
                        // are parsed outside the inner try, so a bad one aborts the whole file
                        // rather than just this record.
                        int Year = Convert.ToInt32(line.Substring(2, 3));
                        if (Year < 80)
                            Year = Year + 2000;
                        else
                            Year = Year + 1900;
                        int month = Convert.ToInt32(line.Substring(5, 3));
                        int day = Convert.ToInt32(line.Substring(8, 3));
                        int hour = Convert.ToInt32(line.Substring(11, 3));
                        int minute = Convert.ToInt32(line.Substring(14, 3));
                        // Seconds take 5 characters from column 17. Only an exact 60 is carried.
                        // The (int) cast below drops any fraction, so 59.5 becomes 59 and TOC
                        // never has milliseconds.
                        double second = Convert.ToDouble(line.Substring(17, 5), CultureInfo.InvariantCulture);
                        // DateTime rejects 60 seconds, 60 minutes and hour 24, so each overflow is
                        // carried into the next unit in order. For example, 23:59:60.0 becomes
                        // 00:00:00 of the next day, in the next month past the month's last day.
                        if (second == 60)
                        {
                            second = 0;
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
                        // The date is built on day 1 and the day is added afterwards, so a day
                        // pushed one past the month end by the carry rolls into the next month.
                        // For example, 2021-01-31 24:00 becomes hour 0 and day 32, and January 1
                        // plus 31 days gives February 1.
                        gpsSatTemp.TOC = new DateTime(Year, month, 1, hour, minute, (int)second).AddDays(day - 1);
                        // Only the field lines are guarded here. A short line, an unparsable
                        // number, or a null line at end of file skips just this record. Lines
                        // already read are not re-read, and the outer loop resumes at the next
                        // unread line.
                        try
                        {
                            // The first line carries three 19-wide fields at columns 22, 41 and
                            // 60. The line must be at least 79 characters long, or Substring
                            // throws.
                            gpsSatTemp.Clockd = Convert.ToDouble(line.Substring(22, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.Clockv = Convert.ToDouble(line.Substring(41, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.Clocka = Convert.ToDouble(line.Substring(60, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);

                            // Each of the six full continuation lines has four 19-wide fields at
                            // columns 3, 22, 41 and 60, so it needs at least 79 characters.
                            line = sr1.ReadLine();
                            gpsSatTemp.IODE = Convert.ToDouble(line.Substring(3, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.Crs = Convert.ToDouble(line.Substring(22, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.deltan = Convert.ToDouble(line.Substring(41, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.M0 = Convert.ToDouble(line.Substring(60, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);

                            line = sr1.ReadLine();
                            gpsSatTemp.Cuc = Convert.ToDouble(line.Substring(3, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.E = Convert.ToDouble(line.Substring(22, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.Cus = Convert.ToDouble(line.Substring(41, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.sA = Convert.ToDouble(line.Substring(60, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);

                            line = sr1.ReadLine();
                            gpsSatTemp.TOE = Convert.ToDouble(line.Substring(3, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.Cic = Convert.ToDouble(line.Substring(22, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.Omega = Convert.ToDouble(line.Substring(41, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.Cis = Convert.ToDouble(line.Substring(60, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);

                            line = sr1.ReadLine();
                            gpsSatTemp.I0 = Convert.ToDouble(line.Substring(3, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.Crc = Convert.ToDouble(line.Substring(22, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.W = Convert.ToDouble(line.Substring(41, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.Omegadot = Convert.ToDouble(line.Substring(60, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);

                            line = sr1.ReadLine();
                            gpsSatTemp.Idot = Convert.ToDouble(line.Substring(3, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.L2 = Convert.ToDouble(line.Substring(22, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.GpsWeek = Convert.ToDouble(line.Substring(41, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.L2P = Convert.ToDouble(line.Substring(60, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);

                            line = sr1.ReadLine();
                            gpsSatTemp.SateN = Convert.ToDouble(line.Substring(3, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.SateHealth = Convert.ToDouble(line.Substring(22, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.TGD = Convert.ToDouble(line.Substring(41, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                            gpsSatTemp.IODC = Convert.ToDouble(line.Substring(60, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);

                            line = sr1.ReadLine();
                            // Only the first field of the last line is read, so this line needs
                            // just 22 characters.
                            gpsSatTemp.Tom = Convert.ToDouble(line.Substring(3, 19).Replace(BRANOVO.Properties.Resources.ResourceManager.GetString("str_1301"), BRANOVO.Properties.Resources.ResourceManager.GetString("str_1307")), CultureInfo.InvariantCulture);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        // This is reached only when all eight lines parsed. A skipped record never
                        // appears in the output.
                        mMainGpsSats.Add(gpsSatTemp);
                    }
                }
                sr1.Close();
                // The caller's list is emptied only now. Any exception before this point goes to
                // the catch below, which also clears it, so old contents never survive a call.
                list.Clear();
                for (int i = 0; i < mMainGpsSats.Count; i++)
                {
                    GPSData.CMPNav newone = new GPSData.CMPNav();
                    newone.ulPRN = (ulong)mMainGpsSats[i].Prn;
                    // TOC has no milliseconds (see the cast above), so the fractional term is
                    // always 0 here. The calendar time is handed to GPStime, whose Second and Week
                    // become lToc and lWeek.
                    GPSData.GPStime toc = new GPSData.GPStime(mMainGpsSats[i].TOC.Year, mMainGpsSats[i].TOC.Month, mMainGpsSats[i].TOC.Day,
                        mMainGpsSats[i].TOC.Hour, mMainGpsSats[i].TOC.Minute, mMainGpsSats[i].TOC.Second + mMainGpsSats[i].TOC.Millisecond / 1000.0);
                    newone.lToc = toc.Second;
                    newone.lWeek = toc.Week;
                    newone.dAf2 = mMainGpsSats[i].Clocka;
                    newone.dAf1 = mMainGpsSats[i].Clockv;
                    newone.dAf0 = mMainGpsSats[i].Clockd;
                    // The (int) and (ulong) casts below drop any fractional part of the parsed
                    // doubles. For example, an IODE read as 12.0 becomes 12.
                    newone.iIODE = (int)mMainGpsSats[i].IODE;
                    newone.dCrs = mMainGpsSats[i].Crs;
                    newone.dDlta_N = mMainGpsSats[i].deltan;
                    newone.dM0 = mMainGpsSats[i].M0;
                    newone.dCuc = mMainGpsSats[i].Cuc;
                    newone.dE = mMainGpsSats[i].E;
                    newone.dCus = mMainGpsSats[i].Cus;
                    newone.dSqr_A = mMainGpsSats[i].sA;
                    newone.lToe = mMainGpsSats[i].TOE;
                    newone.dCic = mMainGpsSats[i].Cic;
                    newone.dOmega = mMainGpsSats[i].Omega;
                    newone.dCis = mMainGpsSats[i].Cis;
                    newone.dI = mMainGpsSats[i].I0;
                    newone.dCrc = mMainGpsSats[i].Crc;
                    newone.dW = mMainGpsSats[i].W;
                    newone.dOmegaDot = mMainGpsSats[i].Omegadot;
                    newone.dIdot = mMainGpsSats[i].Idot;
                    newone.iL2 = (int)mMainGpsSats[i].L2;
                    newone.ulRefWeek = (ulong)mMainGpsSats[i].GpsWeek;
                    newone.iL2p = (int)mMainGpsSats[i].L2P;
                    newone.dSatPrec = mMainGpsSats[i].SateN;
                    newone.iSatHealth = (int)mMainGpsSats[i].SateHealth;
                    newone.dTGD = mMainGpsSats[i].TGD;
                    // dIODC also passes through an (int) cast, so its fraction is dropped too.
                    newone.dIODC = (int)mMainGpsSats[i].IODC;
                    // This must come after ulRefWeek and lToe are set above, because the reference
                    // time is built from those two values.
                    newone.referenceTime = new GPSData.GPStime((int)newone.ulRefWeek, newone.lToe);
                    list.Add(newone);
                }
                return true;
            }
            catch (Exception)
            {
                // The list is cleared on every failure path. The header values already written
                // into ion are not rolled back.
                list.Clear();
                return false;
            }
        }
    }
}
