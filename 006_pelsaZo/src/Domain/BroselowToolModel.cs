namespace pelsaZo.Domain
{
    /// <summary>
    /// One row of tape data for a color section.
    /// </summary>
    public class BroselowToolModel
    {
        /// <summary>
        /// ProcedureId is a string while the section and color ids are decimals.
        /// </summary>
        public string ProcedureId { get; set; }
        public string MedEnergy { get; set; }
        public decimal SectionId { get; set; }
        public string SectionName { get; set; }
        public decimal ColorId { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Unit { get; set; } // medication unit (for lidocaine: mg, mcg, ml, units)
        public decimal UnitId { get; set; } // medication unit (for lidocaine: mg, mcg, ml, units)
        public string ValueUnit { get; set; } // '250ml @ 0.5 mg/ml (25mg-250mg)'
    }
}
