namespace pelsaZo.Domain
{
    /// <summary>
    /// What a new chart takes from an associated patient's chart: the related patient's chart and
    /// patient ids, the relationship and the dispatch.
    /// </summary>
    public class DispatchDetails
    {
        public decimal PRID { get; set; }
        public decimal PTID { get; set; }
        public decimal RelationshipId { get; set; }
        public string DispatchId { get; set; }
    }
}
