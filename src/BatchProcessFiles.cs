/*
 * Holds a list of OneFile entries, created empty so callers can add straight away.
 */
using System.Collections.Generic;

namespace BRANOVO
{
    public class BatchProcessFiles
    {
        public List<OneFile> fileN;
        public BatchProcessFiles()
        {
            fileN = new List<OneFile>();
        }
    }
}
