using System.Collections.Generic;
using System.IO.Ports;
using GPSData;

namespace BRANOVO
{
    public class BatchProcessFiles
    {
        /// <summary>
        /// Files to process in one batch run.
        /// </summary>
        public List<OneFile> fileN;
        public BatchProcessFiles()
        {
            fileN = new List<OneFile>();
        }
    }
}
