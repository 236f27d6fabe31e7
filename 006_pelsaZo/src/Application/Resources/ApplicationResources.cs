namespace pelsaZo.Application.Resources
{
    /// <summary>
    /// Captions of the custom vital fields on the advanced vitals page.
    /// </summary>
    public static class ApplicationResources
    {
        public const string EtCO2Label = "EtCO2";
        public const string SPO2Label = "SpO2";
        public const string EtCO2MmHG = "mmHg";
        public const string SPO2Percent = "%";
    }
}
