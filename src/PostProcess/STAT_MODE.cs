namespace PostProcess
{
    /// <summary>
    /// Which absolute multipath series a float mean is taken of.
    /// </summary>
    public static class STAT_MODE
    {
        public const int MODE_MP1 = 1;
        public const int MODE_MP2 = 2;
    }
}
