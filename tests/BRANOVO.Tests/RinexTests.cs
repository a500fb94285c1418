/*
 * Covers FileOperation's readers for RINEX observation, GPS navigation and GLONASS navigation
 * files, and RinexBuilder's observation writer. Read wraps readGnssOFile, which fills a list and a
 * band count through ref arguments. The test file data/SITE1310.16O is shared with the real-time
 * tests. The cases check decoded values against the test files and that a written file reads back
 * equal. They also check that text which is not RINEX throws, and that navigation files parse
 * under a comma-decimal culture and past short trailing lines.
 */
using System.Collections.Generic;
using System.IO;
using Code;
using GPSData;
using Xunit;

namespace BRANOVO.Tests
{
    public class RinexTests
    {
        /// <summary>
        /// Relative path, resolved against the test run's working directory.
        /// </summary>
        public const string Obs = "data/SITE1310.16O";

        /// <summary>
        /// frequencyNum is set to 0 before both it and the list are handed to the reader by ref.
        /// </summary>
        public static List<EpochObserv> Read(string path, out int frequencyNum)
        {
            List<EpochObserv> obs = new List<EpochObserv>();
            frequencyNum = 0;
            FileOperation.readGnssOFile(path, ref obs, ref frequencyNum);
            return obs;
        }

        /// <summary>
        /// Returns null when the PRN is absent from the epoch, because Array.Find returns the
        /// default value.
        /// </summary>
        static GpsObsev Gps(EpochObserv epoch, int prn)
        {
            return System.Array.Find(epoch.Gps.GpsObsevN, o => o.Prn == prn);
        }

        [Fact]
        public void ObservationFileReadsEpochsSatellitesAndValues()
        {
            List<EpochObserv> obs = Read(Obs, out int frequencyNum);
            Assert.Equal(60, obs.Count);
            Assert.Equal(2, frequencyNum);
            Assert.Equal(new[] { 8, 5, 5 }, new[] { obs[0].Gps.obsnum, obs[0].Glo.obsnum, obs[0].Cmp.obsnum });
            Assert.Equal(1896, obs[0].EpochTime.Week);
            // The second epoch lies 30 s after 172800 s of week, which is the data interval.
            Assert.Equal(172830.0, obs[1].EpochTime.Second, 6);
            GpsObsev g02 = Gps(obs[0], 2);
            Assert.Equal(21023545.897, g02.C1, 3);
            Assert.Equal(21023545.961, g02.P1, 3);
            Assert.Equal(110444804.751, g02.L1, 3);
            Assert.Equal(21023548.078, g02.P2, 3);
            Assert.Equal(45.25, g02.S2, 3);
            // G20 has a blank second line: its band-2 fields read as 0.
            Assert.Equal(0, Gps(obs[0], 20).P2);
            Assert.NotEqual(0, Gps(obs[0], 20).C1);
            // G15 is missing at epochs 20 to 25.
            Assert.Equal(7, obs[20].Gps.obsnum);
            Assert.Null(Gps(obs[25], 15));
            // BeiDou satellites keep the order in which the file lists them.
            Assert.Equal(new short[] { 6, 8, 9, 11, 12 }, System.Array.ConvertAll(obs[0].Cmp.CmpObsevN, o => o.Prn));
        }

        [Fact]
        public void WrittenObservationsReadBackEqual()
        {
            List<EpochObserv> obs = Read(Obs, out _);
            // Each start flag set to 1 makes the writer emit that GPS field.
            RinexHeader header = new RinexHeader { start_C1 = 1, start_P1 = 1, start_L1 = 1, start_D1 = 1, start_S1 = 1, start_P2 = 1, start_L2 = 1, start_D2 = 1, start_S2 = 1 };
            // A fixed name in the temp folder, overwritten by every run.
            string path = Path.Combine(Path.GetTempPath(), "roundtrip.16O");
            RinexBuilder.SaveRinexOfile(path, header, obs.ToArray());
            List<EpochObserv> back = Read(path, out int frequencyNum);
            Assert.Equal(2, frequencyNum);
            Assert.Equal(obs.Count, back.Count);
            for (int i = 0; i < obs.Count; i++)
            {
                // EpochTime values are subtracted and the difference is compared to 9 decimals.
                Assert.Equal(0.0, obs[i].EpochTime - back[i].EpochTime, 9);
                // Only the total over the three systems is compared, not each system's count.
                Assert.Equal(obs[i].Gps.obsnum + obs[i].Glo.obsnum + obs[i].Cmp.obsnum, back[i].Gps.obsnum + back[i].Glo.obsnum + back[i].Cmp.obsnum);
                for (int j = 0; j < obs[i].Glo.obsnum; j++)
                {
                    GlonassObsev a = obs[i].Glo.GlonassObsevN[j], b = back[i].Glo.GlonassObsevN[j];
                    // Tuple equality compares the doubles exactly, so GLONASS values must survive
                    // writing without rounding.
                    Assert.Equal((a.Prn, a.C1, a.L1, a.D1, a.P2, a.L2, a.S2), (b.Prn, b.C1, b.L1, b.D1, b.P2, b.L2, b.S2));
                }
            }
            Assert.Equal(Gps(obs[59], 20).L1, Gps(back[59], 20).L1);
            // A band-2 value that was missing is still read back as 0 after the round trip.
            Assert.Equal(0, Gps(back[59], 20).L2);
        }

        [Fact]
        public void FileThatIsNotRinexObservationThrows()
        {
            string path = Path.Combine(Path.GetTempPath(), "notrinex.16O");
            File.WriteAllText(path, "hello\nworld\n");
            // ThrowsAny accepts any exception type, including derived ones.
            Assert.ThrowsAny<System.Exception>(() => Read(path, out _));
        }

        [Fact]
        public void NavigationFilesReadWithTheirValues()
        {
            List<NavData> gps = new List<NavData>();
            NFileHeader header = new NFileHeader();
            Assert.True(FileOperation.Load_NFile("data/SITE1310.16N", ref gps, ref header));
            Assert.Equal(8, gps.Count);
            NavData g05 = gps.Find(n => n.ulPRN == 5);
            // The third argument is the number of decimal places compared.
            Assert.Equal(0.373773629477E-04, g05.dAf0, 15);
            Assert.Equal(116, g05.iIODE);
            Assert.Equal(0.515367914834E+04, g05.dSqr_A, 8);
            Assert.Equal(1896UL, g05.ulRefWeek);
            Assert.Equal(172800.0, g05.lToe);
            Assert.Equal(172800.0, g05.lToc);

            List<GLONav> glo = new List<GLONav>();
            double leap = 0;
            Assert.True(FileOperation.Load_GFile("data/SITE1310.16G", ref glo, ref leap));
            Assert.Equal(15, glo.Count);
            Assert.Equal(17.0, leap);
            // Picks the R03 record whose reference second is 2 × 86400 + 900 = 173700.
            GLONav r03 = glo.Find(n => n.prn == 3 && n.referenceTime.Second == 2 * 86400 + 900);
            Assert.Equal(-0.147558894314E+05, r03.x, 9);
            Assert.Equal(0.780881455620E-04, r03.TauN, 15);
            Assert.Equal(5, r03.channel);
            Assert.Equal(17, r03.leapseconds);
        }

        [Fact]
        public void NavigationFilesReadUnderAnyCultureAndPastShortLines()
        {
            string dir = StartTests.NewDir();
            // A GLONASS file ending in a one-character and a blank line, read where the decimal
            // separator is a comma.
            string gFile = Path.Combine(dir, "SITE1310.16G");
            File.WriteAllText(gFile, File.ReadAllText("data/SITE1310.16G") + "x\n\n");
            List<GLONav> glo = new List<GLONav>();
            double leap = 0;
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // de-DE uses a comma as decimal separator, so parsing that follows the current culture
            // would misread the file. The finally block restores the culture so later code on this
            // thread is unaffected.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.True(FileOperation.Load_GFile(gFile, ref glo, ref leap));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
            Assert.Equal(15, glo.Count);
            Assert.Equal(0.780881455620E-04, glo.Find(n => n.prn == 3 && n.referenceTime.Second == 2 * 86400 + 900).TauN, 15);

            // A GPS record at 23:59:60 on the last day of May is one of 1 June 00:00:00, and a
            // one-character line is passed over.
            string[] lines = File.ReadAllLines("data/SITE1310.16N");
            int first = System.Array.FindIndex(lines, l => l.Contains("END OF HEADER")) + 1;
            // Keeps the first two characters and everything from column 22 on, replacing only the
            // epoch fields of the first record after the header with a 60-second time.
            lines[first] = lines[first].Substring(0, 2) + " 16  5 31 23 59 60.0" + lines[first].Substring(22);
            string nFile = Path.Combine(dir, "SITE1310.16N");
            File.WriteAllText(nFile, string.Join("\n", lines) + "\nx\n");
            List<NavData> gps = new List<NavData>();
            NFileHeader header = new NFileHeader();
            Assert.True(FileOperation.Load_NFile(nFile, ref gps, ref header));
            Assert.Equal(8, gps.Count);
            // The 60 seconds roll into the next day, so the original 172800 s becomes 3 × 86400 =
            // 259200 s.
            Assert.Equal(3 * 86400.0, gps[0].lToc);
        }
    }
}
