namespace BRANOVO
{
    /// <summary>
    /// Kind of observation input, from BRANOVOCore.IdentifyObsType.
    /// </summary>
    public enum ObsFileType
    {
        RINEX_FORMAT,
        TAIDOU_FORMAT,
        UNKNOWN_FORMAT
    }

    /// <summary>
    /// Handler of BRANOVOCore.BranovoProcess progress events.
    /// </summary>
    public delegate void DelegateClassHandle(object sender, CustomEventArgs e);
}
