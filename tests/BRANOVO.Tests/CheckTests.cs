using System;
using System.Collections.Generic;
using Position;
using Xunit;

namespace BRANOVO.Tests
{
    public class CheckTests
    {
        static SFileData Check(string file, int[] sysMark, int expected)
        {
            BRANOVOCore.SetParam2(10, 1.0, 1.0, 0.5, 0.9, 200);
            int rc = BRANOVOCore.ExternalTriQCMultiFormat(file, out SFileData sData, sysMark, 1, true, 0, 0, 0);
            Assert.True(expected == rc, "rc " + rc + " use " + sData.dataUseRatio + " slips " + sData.numOfIODOrMpSlipAboveEM + " ratio " + sData.oSlipsRatio + " mp " + sData.meanRmsMp1);
            return sData;
        }

        static SvData Sv(SFileData sData, int prn)
        {
            return sData.svData.Find(sv => sv.prn == prn);
        }

        [Fact]
        public void SampleDefectsShowInTheCheck()
        {
            SFileData sData = Check(RinexTests.Obs, new[] { 1, 1, 1, 0 }, 1);
            Assert.Equal(60, sData.numOfPossObsEpoch);
            Assert.Equal(18, sData.numOfSvsWithObs);
            // BeiDou has no navigation reader, so only GPS and GLONASS satellites are checked.
            Assert.Equal(13, sData.svData.Count);
            Assert.True(SpatialPosition.Distance(new SpatialPosition(sData.X, sData.Y, sData.Z), new SpatialPosition(-2267750.0, 5009154.0, 3221290.0)) < 6);
            // G15 misses six epochs; G20 has no second band; G24 is under 10 degrees from epoch 35.
            Assert.Equal(54, Sv(sData, 15).numOfCompleteEM);
            Assert.Equal(6, sData.numOfMissedObsAboveEM);
            Assert.Equal(60, Sv(sData, 20).numOfDeletedEM);
            Assert.Equal(35, Sv(sData, 24).numOfPossEM);
            // The slips: G05 (L1, epoch 30) and G12 (L2, epoch 40), and no others.
            List<int> slipped = sData.svData.FindAll(sv => sv.numOfSlipsAboveEM > 0).ConvertAll(sv => (int)sv.prn);
            Assert.Equal(new List<int> { 5, 12 }, slipped);
            Assert.Equal(1, Sv(sData, 5).numOfIodSlipAboveEM);
            Assert.Equal(2, sData.numOfIodSlipAboveEM);
            // Multipath of 0.15 to 0.40 m amplitude plus code noise.
            foreach (SvData sv in sData.svData.FindAll(sv => sv.prn != 20))
            {
                Assert.InRange(sv.mp1Rms, 0.08, 0.35);
                Assert.InRange(sv.mp2Rms, 0.08, 0.35);
            }
        }

        [Fact]
        public void CleanGpsDataHasNoSlipsAndMissingSatellitesCountAsPossible()
        {
            string dir = StartTests.NewDir();
            string obs = System.IO.Path.Combine(dir, "SITE1310.16O");
            List<GPSData.EpochObserv> epochs = RinexTests.Read(RinexTests.Obs, out _);
            // Only GPS satellites complete in every epoch, with the G05 and G12 slips taken out again.
            for (int i = 0; i < epochs.Count; i++)
            {
                GPSData.EpochObserv epoch = epochs[i];
                epoch.Gps.GpsObsevN = Array.FindAll(epoch.Gps.GpsObsevN, o => o.Prn != 15 && o.Prn != 20);
                Array.Find(epoch.Gps.GpsObsevN, o => o.Prn == 5).L1 -= i >= 30 ? 5 : 0;
                Array.Find(epoch.Gps.GpsObsevN, o => o.Prn == 12).L2 += i >= 40 ? 3 : 0;
                epoch.Gps.obsnum = epoch.Gps.GpsObsevN.Length;
                epoch.Glo.obsnum = epoch.Cmp.obsnum = 0;
            }
            Code.RinexBuilder.SaveRinexOfile(obs, new Code.RinexHeader { start_C1 = 1, start_P1 = 1, start_L1 = 1, start_S1 = 1, start_P2 = 1, start_L2 = 1, start_S2 = 1 }, epochs.ToArray());
            System.IO.File.Copy("data/SITE1310.16N", System.IO.Path.Combine(dir, "SITE1310.16N"));
            SFileData sData = Check(obs, new[] { 1, 0, 0, 0 }, -6);
            Assert.Equal(8, sData.svData.Count);
            Assert.Equal(0, sData.numOfIODOrMpSlipAboveEM);
            // G15 and G20 are in the navigation file but not in the observations: the check
            // counts them as possible, so the data use ratio falls under 90 % and the check fails.
            Assert.True(sData.dataUseRatio < 90);
        }

        [Fact]
        public void AddedSlipIsCountedByTheCheck()
        {
            List<GPSData.EpochObserv> epochs = RinexTests.Read(RinexTests.Obs, out _);
            List<GPSData.NavData> nav = RawFrames.ReadNav("data/SITE1310.16N");
            int[] gps = { 1, 0, 0, 0 };
            CycleSlipTool.AddSlip(2, epochs[0].EpochTime, 0, epochs, 1, gps, out List<GPSData.EpochObserv> clean);
            CycleSlipTool.AddSlip(2, epochs[30].EpochTime, 200, epochs, 1, gps, out List<GPSData.EpochObserv> slipped);
            BRANOVOCore.SetParam2(10, 1.0, 1.0, 0.5, 0.9, 200);
            SFileData before = new SFileData(), after = new SFileData();
            BRANOVOCore.InnerTriQC2(clean, nav, null, null, null, null, ref before, gps, 1, 1, 1, 1);
            BRANOVOCore.InnerTriQC2(slipped, nav, null, null, null, null, ref after, gps, 1, 1, 1, 1);
            Assert.Equal(before.numOfIodSlipAboveEM + 1, after.numOfIodSlipAboveEM);

            // A GLONASS slip on L2: counted by the dual-frequency check, not by the L1 check.
            List<GPSData.GLONav> glo = new List<GPSData.GLONav>();
            double leap = 0;
            FileOperation.Load_GFile("data/SITE1310.16G", ref glo, ref leap);
            int[] glonass = { 0, 1, 0, 0 };
            CycleSlipTool.AddSlip(3, epochs[0].EpochTime, 0, epochs, 2, glonass, out clean);
            CycleSlipTool.AddSlip(3, epochs[30].EpochTime, 200, epochs, 2, glonass, out slipped);
            BRANOVOCore.SetDt(clean, 30, out _);
            foreach (int bands in new[] { 1, 2 })
            {
                before = new SFileData();
                after = new SFileData();
                BRANOVOCore.InnerTriQC2(clean, null, glo, null, null, null, ref before, glonass, bands, bands, bands, bands);
                BRANOVOCore.InnerTriQC2(slipped, null, glo, null, null, null, ref after, glonass, bands, bands, bands, bands);
                Assert.Equal(before.numOfIodSlipAboveEM + bands - 1, after.numOfIodSlipAboveEM);
            }
        }
    }
}
