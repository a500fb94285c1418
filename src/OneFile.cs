namespace BRANOVO
{
    /// <summary>
    /// 每次小组进行精度分析的文件类，包括：观测文件/星历文件/日志文件
    /// </summary>
    public class OneFile
    {
        /// <summary>
        /// 观测文件绝对路径
        /// </summary>
        public string obsFile;
        /// <summary>
        /// GPS 广播星历文件绝对路径
        /// </summary>
        public string gpsNavFile;
        /// <summary>
        /// GLONASS 广播星历文件绝对路径
        /// </summary>
        public string gloNavFile;
        /// <summary>
        /// 北斗  广播星历文件绝对路径
        /// </summary>
        public string cmpNavFile;
        /// <summary>
        /// 观测文件对象
        /// </summary>
        public SFileData sData;

        /// <summary>
        /// Paths start as empty strings rather than null, so string operations on them are safe
        /// before they are assigned. sData stays null until the observation file is loaded.
        /// </summary>
        public OneFile()
        {
            obsFile = "";
            gpsNavFile = "";
            gloNavFile = "";
            cmpNavFile = "";
        }
    }

}
