namespace pelsaZo
{
    /// <summary>
    /// Unit captions and temperature limits of the vitals pages.
    /// </summary>
    public static class GlobalResources
    {
        public const string Kpa = "kPa";
        public const string Mmhg = "mmHg";
        public const string PercentCaption = "%";
        public const string TEMPMAXVALUE = "50";
        public const string TEMPMINVALUE = "0";
    }
}
