namespace pelsaZo
{
    /// <summary>
    /// Chart columns that the default chart controls bind to.
    /// </summary>
    public static class DefaultChartUIControls
    {
        public const string DT_DISP = "DT_DISP";
    }
}
