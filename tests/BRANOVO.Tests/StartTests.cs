/*
 * These tests run the command-line entry point Start.Main end to end through Run, which captures
 * everything printed to the console. They then check the exit code, the per-file status printed as
 * "name: code", and the report files written into a fresh temporary directory from NewDir.
 * Parallel test runs are disabled for the whole assembly. Run swaps the process-wide Console.Out,
 * and one test changes the static Param.showExtendInfo, so concurrent tests would capture each
 * other's output or see each other's setting.
 */
using System;
using System.IO;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BRANOVO.Tests
{
    public class StartTests
    {
        public static string NewDir()
        {
            // The "N" format gives 32 hex digits without dashes. Each call therefore gets its own
            // empty directory, and a report read by one test can never come from another test.
            string dir = Path.Combine(Path.GetTempPath(), "branovo-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Console.Out is put back and output is assigned in the finally block. So the console is
        /// restored and the captured text is still set even when Main throws.
        /// </summary>
        public static int Run(out string output, params string[] args)
        {
            TextWriter saved = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                // Main's return value is the exit code. These tests expect 0 when every file
                // succeeds and 1 when any input file fails.
                return Start.Main(args);
            }
            finally
            {
                Console.SetOut(saved);
                output = writer.ToString();
            }
        }

        [Fact]
        public void QcWritesSummaryHtmlReportAndOneSFilePerObservationFile()
        {
            string dir = NewDir();
            Assert.Equal(0, Run(out string output, "qc", RinexTests.Obs, "-mask", "10", "-ratio", "0.9", "-slip", "5", "-o", dir));
            Assert.Contains("data/SITE1310.16O: 1", output);
            Assert.Contains("step 6/6", output);
            Assert.Contains("SITE1310.16O", File.ReadAllText(Path.Combine(dir, "qc.S")));
            string html = File.ReadAllText(Path.Combine(dir, "qc.html"));
            // The report may begin with a byte-order mark, so it is trimmed before checking the
            // doctype.
            Assert.StartsWith("<!doctype html>", html.TrimStart('\uFEFF'));
            Assert.EndsWith("</html>", html.TrimEnd());
            string sFile = File.ReadAllText(Path.Combine(dir, "SITE1310.16S"));
            Assert.Contains("#SVs with observations : 18", sFile);
            Assert.Contains("R02  60  0", sFile);
        }

        [Fact]
        public void QcSeriesWritesIonosphereAndMultipathBlocksPerSatellite()
        {
            string dir = NewDir();
            Run(out _, "qc", RinexTests.Obs, "-mask", "10", "-series", "-o", dir);
            string mp1 = File.ReadAllText(Path.Combine(dir, "SITE1310.16O.mp1"));
            string ion = File.ReadAllText(Path.Combine(dir, "SITE1310.16O.ion"));
            // Splitting on a marker and subtracting one counts its occurrences. For example, 12
            // markers yield 13 pieces, so each series file is expected to hold 12 blocks.
            Assert.Equal(12, mp1.Split("***").Length - 1);
            Assert.Equal(12, ion.Split("-999").Length - 1);
            Assert.Contains("***5\n", mp1);
            Assert.True(File.Exists(Path.Combine(dir, "SITE1310.16O.5.ionab")));
        }

        [Fact]
        public void Qc2WritesSingleAndListReports()
        {
            string dir = NewDir();
            Assert.Equal(0, Run(out string single, "qc2", RinexTests.Obs, "-mask", "10", "-ratio", "0.9", "-slip", "5", "-o", dir));
            string s = File.ReadAllText(Path.Combine(dir, "qc2.S"));
            Assert.Contains("Observation file : data/SITE1310.16O", s);
            Assert.Contains("R02", s);
            Assert.Contains("GLO  R2<", File.ReadAllText(Path.Combine(dir, "qc2.html")));

            string two = NewDir();
            File.Copy(RinexTests.Obs, Path.Combine(two, "SITF1310.16O"));
            // Two observation files are given with explicit navigation files (-n and -g), so the
            // list report must name both sites.
            Assert.Equal(0, Run(out _, "qc2", RinexTests.Obs, Path.Combine(two, "SITF1310.16O"), "-n", "data/SITE1310.16N", "-g", "data/SITE1310.16G",
                "-mask", "10", "-ratio", "0.9", "-slip", "5", "-o", two));
            s = File.ReadAllText(Path.Combine(two, "qc2.S"));
            Assert.Contains("SITE1310.16O", s);
            Assert.Contains("SITF1310.16O", s);
            // Each label stands by its own count.
            string list = File.ReadAllText(Path.Combine(two, "qc2.html"));
            Assert.Contains("Possible epochs above 10°/<td>755</td>Complete epochs above 10°/<td>689</td>", list);
            Assert.Contains("IOD slips above mask</td>10°/<td>2</td><td>IOD slips below mask</td>10°/<td>0</td>", list);
        }

        [Fact]
        public void ExtendedReportsCloseEachTableAndListTheL2Counts()
        {
            string dir = NewDir();
            // This static flag affects every later run in the process. The finally block resets it
            // so other tests get the default reports even if a run throws.
            Param.showExtendInfo = true;
            try
            {
                Run(out _, "qc", RinexTests.Obs, "-mask", "10", "-o", dir);
                Run(out _, "qc2", RinexTests.Obs, "-mask", "10", "-o", dir);
            }
            finally
            {
                Param.showExtendInfo = false;
            }
            string html = File.ReadAllText(Path.Combine(dir, "qc.html"));
            // Opening and closing tags are counted separately. Nine of each shows that every table
            // in the extended report is closed.
            Assert.Equal(9, html.Split("<table").Length - 1);
            Assert.Equal(9, html.Split("</table>").Length - 1);
            // G20 has no second band: 60 possible L2 observations, none present.
            Assert.Contains("<td class=\"warningtd\">60</td>  <td class=\"warningtd\">0</td>  <td class=\"warningtd\">0.0</td>", File.ReadAllText(Path.Combine(dir, "qc2.html")));
        }

        [Fact]
        public void BadInputsPrintTheReasonAndExitNonZero()
        {
            string dir = NewDir();
            // Each failing case checks the status code printed after the file name as well as the
            // exit code 1.
            Assert.Equal(1, Run(out string noSystem, "qc", RinexTests.Obs, "-sys", "X", "-o", dir));
            Assert.Contains("SITE1310.16O: -5", noSystem);
            Assert.Equal(1, Run(out string notObs, "qc", "data/SITE1310.16N", "-o", dir));
            Assert.Contains("SITE1310.16N: -8", notObs);
            string notRinex = Path.Combine(dir, "TEXT1310.16O");
            File.WriteAllText(notRinex, "not rinex\n");
            Assert.Equal(1, Run(out string unreadable, "qc", notRinex, "-o", dir));
            Assert.Contains("TEXT1310.16O: -7", unreadable);
            string headerOnly = Path.Combine(dir, "HEAD1310.16O");
            string[] lines = File.ReadAllLines(RinexTests.Obs);
            // The range keeps lines from the start through the END OF HEADER line. The result is a
            // file with a complete header and no epochs.
            File.WriteAllLines(headerOnly, lines[..(Array.FindIndex(lines, l => l.Contains("END OF HEADER")) + 1)]);
            Assert.Equal(1, Run(out string noEpochs, "qc", headerOnly, "-o", dir));
            Assert.Contains("HEAD1310.16O: -4", noEpochs);
            // A file with no navigation beside it stops at -5 and leaves the mask to the next file.
            string noNav = Path.Combine(dir, "NONV1310.16O");
            File.Copy(RinexTests.Obs, noNav);
            Assert.Equal(1, Run(out string both, "qc", noNav, RinexTests.Obs, "-mask", "10", "-o", dir));
            Assert.Contains("NONV1310.16O: -5", both);
            // The second file's report exists and reflects the elevation mask, even though the
            // earlier file failed.
            Assert.Contains("G24  35  0", File.ReadAllText(Path.Combine(dir, "SITE1310.16S")));
        }
    }
}
