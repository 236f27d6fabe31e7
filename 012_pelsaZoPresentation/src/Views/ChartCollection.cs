namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// The last chart-upload request the notification hub sent: the open charts ('*'-separated
    /// ids), the upload state (PARTIALOPENCHART, PARTIALUPLOADON, PARTIALUPLOADOFF) and the chart
    /// it concerns.
    /// </summary>
    public static class ChartCollection
    {
        public static string chartlist;
        public static string progressstatus;
        public static int prid;
    }
}
