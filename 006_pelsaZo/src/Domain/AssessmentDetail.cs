/*
 * Plain data row linking an optional ExamId to an exam value and location.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class AssessmentDetail
    {
        
        public decimal? ExamId { get; set; }
        public decimal ExamValueId { get; set; }
        public decimal LocationId { get; set; } 

    }
}
