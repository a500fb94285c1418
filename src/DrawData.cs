/*
 * Groups an input file name, start and end GPS times, dt, and epoch-by-satellite lists of MpData;
 * the lists stay null until assigned.
 */
using System.Collections.Generic;

namespace BRANOVO
{
    public class DrawData
    {
        public string inputOFile;
        public GPSData.GPStime StartGPST, EndGPST;
        public double dt;
        public List<List<MpData>> mpDataAllSvs;//一个卫星列表对应一个历元下所有卫星的mp值//历元->svs->mp
        public DrawData()
        {
            inputOFile = "";
        }
    }
}
