/*
 * Holds one epoch's station coordinates, per-system receiver clock terms and flags for which
 * systems joined the solution.
 */
namespace BRANOVO
{
    public class EpochStationPostion
    {
        public GPSData.GPStime epochTime;
        public Position.SpatialPosition coor;
        /// <summary>
        /// 为0，表示该系统不参与定位解算; 第一个数表示是否使用 G卫星，依次CER =0, 1, 2
        /// </summary>
        public int[] sysMark;
        public double gpsClk;
        public double gloClk = 0;
        public double cmpClk = 0;

        public EpochStationPostion()
        {
            // Fixed at three entries, one per system flag.
            sysMark = new int[3];
            coor = new Position.SpatialPosition();
        }
    }
}
