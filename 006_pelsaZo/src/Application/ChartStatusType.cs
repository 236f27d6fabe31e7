namespace pelsaZo.Application
{
    /// <summary>
    /// The status of a chart.
    /// </summary>
    public enum ChartStatusType
    {
        /// <summary>
        /// Opening is the zero value, so a chart whose status was never set reads as Opening.
        /// </summary>
        Opening = 0,
        Opened = 1,
        Closed = 2,
        PartialUpload = 3,
        LOADED = Opened
    }
}
