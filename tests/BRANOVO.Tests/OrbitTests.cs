using System.Collections.Generic;
using GPSData;
using Position;
using Xunit;

namespace BRANOVO.Tests
{
    public class OrbitTests
    {
        /// <summary>
        /// Replaces the static GPS and GLONASS ephemeris pools, so every test that calls this reads
        /// these two files whatever ran before it.
        /// </summary>
        static void LoadPools()
        {
            List<NavData> gps = new List<NavData>();
            NFileHeader header = new NFileHeader();
            FileOperation.Load_NFile("data/SITE1310.16N", ref gps, ref header);
            List<GLONav> glo = new List<GLONav>();
            double leap = 0;
            FileOperation.Load_GFile("data/SITE1310.16G", ref glo, ref leap);
            Satellite.broadcastEphemeris = gps;
            GloSatellite.EphemerisLists = glo;
        }

        // Expected values: the sample generator's own checker (make_sample.py chk_sat) on the same files;
        // the GPS clock is the record's polynomial af0 + af1 (t - toc), the relativistic term being
        // the positioning's.
        [Theory]
        [InlineData(173700.0, -21526754.384606935, 15296193.53640661, 2671923.2677166127, 0.373773629477e-04 + 0.206094533942e-11 * 900)]
        public void GpsBroadcastOrbitMatchesGenerator(double sow, double x, double y, double z, double clk)
        {
            LoadPools();
            // The expected clock is af0 + af1 × 900, so t − toc is 900 s here and the record's toc
            // is 172800 s of week 1896.
            Assert.True(Satellite.GetPositionBRDC(new GPStime(1896, sow), 5, out SpatialPosition pos, out double satClk));
            Assert.True(SpatialPosition.Distance(pos, new SpatialPosition(x, y, z)) < 1e-3);
            Assert.Equal(clk, satClk, 12);
        }

        [Theory]
        [InlineData(173800.5, -14797472.363392642, 19753266.68891039, 6375791.657326255, 7.80879177335772e-05)]
        public void GlonassIntegratedOrbitMatchesGenerator(double sow, double x, double y, double z, double clk)
        {
            LoadPools();
            Assert.True(GloSatellite.GetGloSatPosInPZ90(3, new GPStime(1896, sow), out SpatialPosition pos, out double satClk, out short channel));
            // GLONASS gets a looser 5 cm tolerance than the 1 mm for the GPS Keplerian orbit
            // above.
            Assert.True(SpatialPosition.Distance(pos, new SpatialPosition(x, y, z)) < 0.05);
            Assert.Equal(clk, satClk, 12);
            Assert.Equal(5, channel);
        }

        [Fact]
        public void EvaluatorsRefuseWithoutRecord()
        {
            LoadPools();
            // One week after the test epoch, so no record in the GPS pool covers the time and the
            // evaluator must return false.
            Assert.False(Satellite.GetPositionBRDC(new GPStime(1897, 173700), 5, out _, out _));
        }

        static EpochGnssObserv FirstEpochWithOrbits()
        {
            LoadPools();
            List<EpochObserv> raw = RinexTests.Read(RinexTests.Obs, out _);
            List<EpochGnssObserv> epochs = new List<EpochGnssObserv>();
            // Only the first epoch is converted, which keeps the positioning tests to a single
            // fix.
            General.ChangeFormat(raw.GetRange(0, 1), ref epochs, new[] { 1, 1, 0, 0 });
            List<EpochGnssObserv> with = new List<EpochGnssObserv>(), without = new List<EpochGnssObserv>();
            General.GetGnssSatPosRealTime(epochs, ref with, ref without);
            return with[0];
        }

        [Fact]
        public void LeastSquaresFixesStationWithinMetres()
        {
            Param.degElevationMask = 10;
            EpochStationPostion sta = new EpochStationPostion();
            Assert.Equal(1, GnssSpp.LS(FirstEpochWithOrbits(), ref sta));
            Assert.True(SpatialPosition.Distance(sta.coor, new SpatialPosition(-2267750.0, 5009154.0, 3221290.0)) < 10);
            // The receiver clock is checked to six decimals, so 1.0e-4 must come back between
            // 0.9995e-4 and 1.0005e-4.
            Assert.Equal(1.0e-4, sta.gpsClk, 6);
            Assert.Equal(new[] { 1, 1, 0 }, sta.sysMark);
        }

        [Fact]
        public void LeastSquaresNeedsMoreSatellitesThanUnknowns()
        {
            EpochGnssObserv epoch = FirstEpochWithOrbits();
            // Keeps only the satellites numbered below the GLONASS range; obsnum is then set to
            // match a count of four.
            epoch.GnssObservN = System.Array.FindAll(epoch.GnssObservN, o => o.Prn < Constant.PRN_GLONASS_START);
            epoch.obsnum = 4;
            EpochStationPostion sta = new EpochStationPostion();
            // Four satellites must be refused with −1, so four is not enough for the unknowns this
            // solver estimates.
            Assert.Equal(-1, GnssSpp.LS(epoch, ref sta));
        }
    }
}
