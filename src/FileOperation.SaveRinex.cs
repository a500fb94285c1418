/*
 * Saves RINEX observation data by passing the file name, header and epochs unchanged to
 * RinexBuilder.SaveRinexOfile.
 */
using Code;
using GPSData;

namespace BRANOVO
{
    public partial class FileOperation
    {
        internal static void SaveRinexOfile(string fileName, RinexHeader header, EpochObserv[] epochs)
        {
            RinexBuilder.SaveRinexOfile(fileName, header, epochs);
        }
    }
}
