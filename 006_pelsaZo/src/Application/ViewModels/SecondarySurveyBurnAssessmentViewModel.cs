using System;
using System.ComponentModel;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Burn assessment of the secondary survey: the burn figures of the body diagram, the
    /// patient's weight for the fluid estimate, and the switch between total body surface area and
    /// rule of nines, which the body view is told about through BurnAssessmentTypeChanged.
    /// </summary>
    public class SecondarySurveyBurnAssessmentViewModel : BaseViewModel
    {
        private BurnsAssessment assessment;
        private int bodyBurned;
        private int patientWeight;
        private object weightType;

        /// <summary>
        /// Told true when the assessment switches to total body surface area, false for rule of
        /// nines.
        /// </summary>
        public Action<bool> BurnAssessmentTypeChanged { get; set; }

        public BurnsAssessment Assessment
        {
            get { return assessment; }
            set
            {
                if (assessment != null)
                {
                    RemoveWeakEventListener(assessment, OnAssessmentChanged);
                }
                assessment = value;
                if (assessment != null)
                {
                    AddWeakEventListener(assessment, OnAssessmentChanged);
                }
                RaisePropertyChanged("Assessment");
            }
        }

        /// <summary>
        /// The burned share of the body in whole percent, following the assessment's TBSA.
        /// </summary>
        public int BodyBurned
        {
            get { return bodyBurned; }
            set
            {
                bodyBurned = value;
                RaisePropertyChanged("BodyBurned");
            }
        }

        public int PatientWeight
        {
            get { return patientWeight; }
            set
            {
                patientWeight = value;
                RaisePropertyChanged("PatientWeight");
            }
        }

        /// <summary>
        /// The patient's weight unit as its lookup entry.
        /// </summary>
        public object WeightType
        {
            get { return weightType; }
            set
            {
                weightType = value;
                RaisePropertyChanged("WeightType");
            }
        }

        /// <summary>
        /// Starts the burn figures over when the burns drawn on the body are cleared: the burned
        /// share and the share per degree go back to zero.
        /// </summary>
        public void ClearBurnCalculation()
        {
            if (assessment != null)
            {
                assessment.FirstDegree = 0;
                assessment.SecondDegree = 0;
                assessment.ThirdDegree = 0;
                assessment.TBSA = 0;
            }
            BodyBurned = 0;
        }

        private void OnAssessmentChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsTotalBody")
            {
                BurnAssessmentTypeChanged?.Invoke(assessment.IsTotalBody);
            }
            else if (e.PropertyName == "TBSA")
            {
                BodyBurned = (int)assessment.TBSA;
            }
        }
    }
}
