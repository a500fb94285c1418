using System;
using Algorithm;
using GPSData;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BRANOVO.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void GpsTimeArithmeticCrossesWeekBoundary()
        {
            GPStime t = new GPStime(1896, 604790.0);
            GPStime later = t + 20;
            Assert.Equal(1897, later.Week);
            Assert.Equal(10.0, later.Second, 9);
            Assert.Equal(20.0, later - t, 9);
            Assert.Equal(1896, t.Week);
            GPStime back = later - 30.0;
            Assert.Equal(1896, back.Week);
            Assert.Equal(604780.0, back.Second, 9);
            Assert.True(t <= later && later >= t && !(later <= t));
        }

        [Fact]
        public void CalendarConvertsToGpsWeekAndBack()
        {
            GPStime t = new GPStime(2016, 5, 10, 0, 0, 30.5);
            Assert.Equal(1896, t.Week);
            Assert.Equal(2 * 86400 + 30.5, t.Second, 9);
            Assert.Equal(2, t.GetDayofWeek());
            Assert.Equal(new DateTime(2016, 5, 10, 0, 0, 30, 500), t.datetime);
        }

        [Fact]
        public void MatrixInverseTimesMatrixIsIdentity()
        {
            Matrix a = new Matrix(3, 3);
            double[] values = { 4, 1, 2, 1, 3, 0, 2, 0, 5 };
            for (int i = 0; i < 9; i++)
            {
                a[i / 3, i % 3] = values[i];
            }
            Matrix product = a * a.InvertGaussJordan();
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    Assert.Equal(i == j ? 1.0 : 0.0, product[i, j], 12);
                }
            }
            Assert.Equal(2.0, a.Transpose()[0, 2]);
            Assert.Equal(3.0, a.Submatrix(0, 0)[0, 0]);
        }

        [Fact]
        public void SingularMatrixInverseThrows()
        {
            Matrix a = new Matrix(2, 2);
            a[0, 0] = 1;
            a[0, 1] = 2;
            a[1, 0] = 2;
            a[1, 1] = 4;
            Assert.ThrowsAny<Exception>(() => a.InvertGaussJordan());
        }

        [Fact]
        public void EpochCalendarConversionsAndLeapSeconds()
        {
            Epoch t = GTime.Gpst2Epoch(1896, 172830.5);
            Assert.Equal("2016/05/10 00:00:30.500", GTime.Epoch2Str(t, 3));
            Assert.Equal(-17.0, GTime.EpochDiff(GTime.Gpst2Utc(t), t), 9);
            Assert.Equal(0.0, GTime.EpochDiff(GTime.Str2Epoch("2016/05/10 00:00:30.5"), t), 9);
        }
    }
}
