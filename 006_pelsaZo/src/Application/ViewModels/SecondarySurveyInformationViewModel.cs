/*
 * Holds only two settable callbacks, one taking a FilteredLookupValue and one taking an IAdorner;
 * both stay null until assigned.
 */
using pelsaZo.Application.Views.Adorners;
using pelsaZo.Domain;
using System;

namespace pelsaZo.Application.ViewModels
{
    public class SecondarySurveyInformationViewModel : BaseViewModel
    {
        public Action<FilteredLookupValue> OnBodyAssessmentSelection { get; set; }
        public Action<IAdorner> OnBodyPartAnnotationSelection { get; set; }
    }
}
