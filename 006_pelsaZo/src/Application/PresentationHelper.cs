namespace pelsaZo.Application
{
    /// <summary>
    /// Settings of the run the program works on that the screens share, such as the EtCO2 data
    /// level the vitals show (PRIMARY_DATALOAD or SECONDARY_DATALOAD; the primary level when none
    /// is set).
    /// </summary>
    public static class PresentationHelper
    {
        public static RunSettings CurrentRun { get; } = new RunSettings();

        public class RunSettings
        {
            public string EtCo2LEVFLAG { get; set; }
        }
    }
}
