/*
 * Creates empty instances of the class's three shared static lists once, before the class is first
 * used.
 */
using System.Collections.Generic;

namespace BRANOVO
{
    /// <summary>
    /// 该类用于统计测站各颗卫星的P1P2和L1L2数据。
    /// </summary>
    public partial class GnssIonMp
    {
        static GnssIonMp()
        {
            floatMpList = new List<FloatMp>();
            // The outer lists start empty; any inner lists must be created and added separately.
            mpDataAllSvs = new List<List<MpData>>();
            ionAllSvs = new List<List<IonData>>();
        }
    }
}
