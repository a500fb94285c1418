/*
 * Exercises the real-time quality check in two ways. Whole runs go through StartTests.Run, and
 * their realtime.S summaries are set against the offline qc output for the same observation file.
 * Other tests drive Real_TimeQC epoch by epoch after setting the static ephemeris lists on
 * Satellite, GloSatellite and CmpSatellite by hand. Those lists are shared state read by the
 * check, so each direct test assigns all three before building its Real_TimeQC. Further tests
 * cover missing ephemerides, a forced phase slip and the count of frequency bands.
 */
using System.Collections.Generic;
using System.IO;
using GPSData;
using Xunit;

namespace BRANOVO.Tests
{
    public class RealtimeTests
    {
        /// <summary>
        /// Splits a summary file on a line of 86 asterisks, so n separators give n + 1 blocks.
        /// </summary>
        static string[] Blocks(string sFile)
        {
            return File.ReadAllText(sFile).Split(new string('*', 86));
        }

        [Fact]
        public void RealtimeChecksEpochByEpochAndAgreesWithOfflineCheck()
        {
            string dir = StartTests.NewDir();
            // GPS misses the 95 % completeness of the real-time check and BeiDou has no orbits.
            Assert.Equal(1, StartTests.Run(out string output, "realtime", RinexTests.Obs, "-o", dir));
            Assert.Contains("G result: -6", output);
            Assert.Contains("C result: -5", output);
            // Split yields one more piece than there are matches, so 60 means one status line per
            // epoch of the 60-epoch file.
            Assert.Equal(60, output.Split(" status ").Length - 1);
            Assert.Contains("2016-05-10 00:29:30 status 1 1 1", output);
            string[] rt = Blocks(Path.Combine(dir, "realtime.S"));
            // Four blocks means three separators; block 0 holds the GPS rows and block 1 the
            // GLONASS rows.
            Assert.Equal(4, rt.Length);

            string offline = StartTests.NewDir();
            // Restricting the offline run to GPS with a 10 degree mask makes its first block
            // comparable with rt[0].
            StartTests.Run(out _, "qc", RinexTests.Obs, "-sys", "G", "-mask", "10", "-o", offline);
            string gps = Blocks(Path.Combine(offline, "qc.S"))[0];
            // Epochs, satellites, completeness and slips as the offline check of the same file.
            foreach (string row in new[] { "0.49  30    455    389  85", "G05 60 0 41.89", "G15 54 0 38.00", "G20 60 60 0.00", "G24 35 0 11.47" })
            {
                Assert.Contains(row, gps);
                Assert.Contains(row, rt[0]);
            }
            // Real-time rows carry further columns after the offline ones; the regex accepts any
            // fraction in the first of them.
            Assert.Matches(@"G05 60 0 41\.89 0\.\d+ 0 1", rt[0]);
            Assert.Matches(@"G12 60 0 30\.07 0\.\d+ 0 1", rt[0]);
            Assert.Contains("R02 60 0", rt[1]);
            // Station from the real-time single point positions, within a few metres.
            Assert.Matches(@"STATION COORD -226774\d\.\d 500915\d\.\d 322129\d\.\d", rt[0]);
        }

        [Fact]
        public void SecondRealtimeCheckStartsClean()
        {
            // Both runs share one process, so identical files show that nothing from the first run
            // carries into the second.
            string first = StartTests.NewDir(), second = StartTests.NewDir();
            StartTests.Run(out _, "realtime", RinexTests.Obs, "-o", first);
            StartTests.Run(out _, "realtime", RinexTests.Obs, "-o", second);
            Assert.Equal(File.ReadAllText(Path.Combine(first, "realtime.S")), File.ReadAllText(Path.Combine(second, "realtime.S")));
        }

        [Fact]
        public void EpochWithoutEphemerisKeepsTheMaskAndAnEmptyBatchGivesMinus4()
        {
            List<EpochObserv> obs = RinexTests.Read(RinexTests.Obs, out _);
            List<NavData> nav = RawFrames.ReadNav("data/SITE1310.16N");
            // GLONASS and BeiDou lists are emptied so that only the GPS list decides the outcome.
            GloSatellite.EphemerisLists = new List<GLONav>();
            CmpSatellite.broadcastEphemeris = new List<CMPNav>();
            Real_TimeQC qc = new Real_TimeQC(2, 2, 2);
            // Only the first entry of the system selector is set, and status[0] is the entry
            // checked below.
            short[] gps = { 1, 0, 0, 0 };
            int[] status = new int[4];
            SFileData[] results = null;
            for (int i = 0; i < obs.Count; i++)
            {
                // The GPS ephemerides are away for epoch 10 only.
                Satellite.broadcastEphemeris = i == 10 ? new List<NavData>() : nav;
                results = qc.BeginQulityCheck(ref status, obs[i], gps, 30);
                // Status is worked out again for each epoch: epoch 10 alone gives -5 and the
                // epochs after it return to 1.
                Assert.Equal(i == 10 ? -5 : 1, status[0]);
            }
            // The mask on the last result is still 10 after the epoch that had no ephemerides.
            Assert.Equal(10f, results[0].degElevationMask);
            // Passing an empty epoch list straight to the inner routine returns -4 in the first
            // slot; qc.qcresult is the instance's own field, passed by ref.
            Assert.Equal(-4, qc.branovo.InnerTriQCToRealTime(new List<EpochObserv>(), ref qc.qcresult, new[] { 1, 0, 0, 0 }, 2, 2, 2, 30, qc.qcpar)[0]);
        }

        [Fact]
        public void SingleFrequencyStreamFindsItsSlipAndCountsEveryEpoch()
        {
            List<EpochObserv> obs = RinexTests.Read(RinexTests.Obs, out _);
            // From epoch 30 onward every L1 of G02 is raised by 200, which makes a single step in
            // the phase. This relies on G02 being present in each of those epochs.
            for (int i = 30; i < obs.Count; i++)
            {
                System.Array.Find(obs[i].Gps.GpsObsevN, o => o.Prn == 2).L1 += 200;
            }
            // The check reads the static lists, so they are set here before the first epoch is
            // passed in.
            Satellite.broadcastEphemeris = RawFrames.ReadNav("data/SITE1310.16N");
            GloSatellite.EphemerisLists = new List<GLONav>();
            CmpSatellite.broadcastEphemeris = new List<CMPNav>();
            Real_TimeQC qc = new Real_TimeQC(1, 1, 1);
            int[] status = new int[4];
            SFileData[] results = null;
            foreach (EpochObserv epoch in obs)
            {
                results = qc.BeginQulityCheck(ref status, epoch, new short[] { 1, 0, 0, 0 }, 30);
            }
            // Each satellite's detector spans the epochs, so the one slip of G02 is found.
            Assert.Equal(1, results[0].numOfIodSlipAboveEM);
            // Every epoch's L1 counts once.
            Assert.Equal(60, results[0].svData.Find(sv => sv.prn == 2).numOfActualL1);
            // GLONASS slot 17 has the channel of slot 21.
            General.GetWaveLength(Constant.PRN_GLONASS_START + 16, 1, out double r17);
            General.GetWaveLength(Constant.PRN_GLONASS_START + 20, 1, out double r21);
            Assert.Equal(r21, r17);
        }

        [Fact]
        public void FrequencyCountFollowsTheBandsOfTheEpoch()
        {
            // Built by hand, the epoch lets the test say exactly which bands are present.
            Real_TimeQC qc = new Real_TimeQC(0, 0, 0);
            EpochObserv epoch = new EpochObserv();
            // G01 supplies band 1 and G02 supplies bands 2 and 5, so GPS counts 3. BeiDou's C1 and
            // P2 give 2, and the empty GLONASS part gives 0.
            epoch.Gps.GpsObsevN = new[] { new GpsObsev { Prn = 1, C1 = 2e7 }, new GpsObsev { Prn = 2, L2 = 1e8, L5 = 1e8 } };
            epoch.Gps.obsnum = 2;
            epoch.Cmp.CmpObsevN = new[] { new CmpObsev { Prn = 6, C1 = 2e7, P2 = 2e7 } };
            epoch.Cmp.obsnum = 1;
            qc.DetectFrequencyNum(epoch, out int gps, out int cmp, out int glo);
            Assert.Equal((3, 2, 0), (gps, cmp, glo));
            // With obsnum at 1 only G01 is scanned, so the count drops to 1 even though the array
            // still holds G02.
            epoch.Gps.obsnum = 1;
            qc.DetectFrequencyNum(epoch, out gps, out _, out _);
            Assert.Equal(1, gps);
        }
    }
}
