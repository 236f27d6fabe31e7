/*
 * Defines three named enum values, implicitly numbered 0, 1 and 2 in declaration order.
 */
namespace pelsaZo.Application.ViewModels
{
    public enum SecondarySurveyVM
    {
        Information,
        BodyAssessment,
        BurnAssessment
    }
}
