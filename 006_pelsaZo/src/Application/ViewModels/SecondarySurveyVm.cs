/*
 * Secondary survey sections; BSA and BodyPartAssessment alias the burn and body values.
 */
namespace pelsaZo.Application.ViewModels
{
    public enum SecondarySurveyVm
    {
        Information,
        BodyAssessment,
        BurnAssessment,
        BSA = BurnAssessment,
        BodyPartAssessment = BodyAssessment,
    }
}
