/*
 * Plain findings row whose ids and findings are typed object, plus a decimal Seq.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class AssessmentFindings
    {

        public object FindingsId { get; set; }
        public object LocationId { get; set; }
        public object Findings { get; set; }
        public decimal Seq { get; set; }
    }
}
