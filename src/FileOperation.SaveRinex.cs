using Code;
using GPSData;

namespace BRANOVO
{
    public partial class FileOperation
    {
        /// <summary>
        /// Arguments arrive as object and are cast without checks, so a wrong type throws
        /// InvalidCastException here; epochs must be an EpochObserv array.
        /// </summary>
        internal static void SaveRinexOfile(object fileName, object header, object epochs)
        {
            RinexBuilder.SaveRinexOfile((string)fileName, (RinexHeader)header, (EpochObserv[])epochs);
        }
    }
}
