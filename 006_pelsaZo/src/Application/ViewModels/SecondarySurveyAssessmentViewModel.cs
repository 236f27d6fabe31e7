/*
 * Holds the body-area assessments of a secondary survey along with the selected assessment and its
 * findings. The constructor listens to this object's own CurrentFindings change, and the handler
 * copies the new findings onto the entry in Assessments whose BodyPart matches CurrentAssessment.
 * SetClonedAssessment swaps an entry in Assessments for a fresh BodyAreaAssessment built from its
 * body part and findings plus the values and FindingsId of CurrentAssessment. Two settable Action
 * properties carry callbacks taking a FilteredLookupValue or an IAdorner.
 */
using pelsaZo.Application.Views.Adorners;
using pelsaZo.Domain;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace pelsaZo.Application.ViewModels
{
    public class SecondarySurveyAssessmentViewModel : BaseViewModel
    {
        private string bodyAssessment;
        private BodyAreaAssessment currentAssessment;
        private object currentFindings;
        private ObservableCollection<BodyAreaAssessment> assessments = new ObservableCollection<BodyAreaAssessment>();
        private ObservableCollection<object> pertinentBodyAssessment = new ObservableCollection<object>();
        private DateTime? _assessDateTime;
        private bool isPrnegativeApplied;
        private bool isAsseseementListVisible;

        public Action<FilteredLookupValue> OnBodyAssessmentSelection { get; set; }
        public Action<IAdorner> OnBodyPartAnnotationSelection { get; set; }

        public SecondarySurveyAssessmentViewModel()
        {
            // Links OnPropertyChanged to this instance's CurrentFindings notification, so setting
            // CurrentFindings is what pushes findings into Assessments.
            AddWeakEventListener(this, OnPropertyChanged, "CurrentFindings");
        }

        /// <summary>
        /// Its setter raises no notification, so replacing the collection goes unseen by listeners;
        /// changes within the collection are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<object> PERTINENTBODYASSESSMENT
        {
            get
            {
                return pertinentBodyAssessment;
            }
            set
            {
                pertinentBodyAssessment = value;
            }
        }

        public bool IsPRNEGATIVEApplied
        {
            get
            {
                return this.isPrnegativeApplied;
            }
            set
            {
                this.isPrnegativeApplied = value;
                this.RaisePropertyChanged("IsPRNEGATIVEApplied");
            }
        }

        public bool ISASSESEEMENTLISTVISIBLE
        {
            get
            {
                return this.isAsseseementListVisible;
            }
            set
            {
                this.isAsseseementListVisible = value;
                this.RaisePropertyChanged("ISASSESEEMENTLISTVISIBLE");
            }
        }

        public string BodyAssessment
        {
            get
            {
                return bodyAssessment;
            }
            set
            {
                bodyAssessment = value;
                RaisePropertyChanged("BodyAssessment");
            }
        }

        /// <summary>
        /// GetBodyAreaAssessment reads through this property, so after a replacement, later
        /// findings updates search the new collection.
        /// </summary>
        public ObservableCollection<BodyAreaAssessment> Assessments
        {
            get
            {
                return assessments;
            }
            set
            {
                assessments = value;
                RaisePropertyChanged("Assessments");
            }
        }


        public BodyAreaAssessment CurrentAssessment
        {
            get
            {
                return currentAssessment;
            }
            set
            {
                currentAssessment = value;
                RaisePropertyChanged("CurrentAssessment");
            }
        }

        public object CurrentFindings
        {
            get
            {
                return currentFindings;
            }
            set
            {
                currentFindings = value;
                RaisePropertyChanged("CurrentFindings");
            }
        }

        /// <summary>
        /// Builds a new list on every read holding the same item references as
        /// CurrentAssessment.Assessment, so adding or removing items does not touch the source; the
        /// list is empty when nothing is current.
        /// </summary>
        public IList ClonedCurrentAssessment
        {
            get
            {
                IList clonedAssesments = new List<FilteredLookupValue>();

                if (CurrentAssessment != null)
                {
                    foreach (var item in CurrentAssessment.Assessment)
                    {
                        clonedAssesments.Add(item);
                    }
                }

                return clonedAssesments;
            }
        }

        public DateTime? AssessDateTime
        {
            get { return _assessDateTime; }
            set
            {
                _assessDateTime = value;
                RaisePropertyChanged("AssessDateTime");
            }
        }

        /// <summary>
        /// Writes the field directly, so no CurrentAssessment notification is raised, and later
        /// findings changes are no longer copied anywhere.
        /// </summary>
        public void ClearCurrentAssessment()
        {
            currentAssessment = null;
        }

        public void SetClonedAssessment(BodyAreaAssessment assessment)
        {
            // Removing first means the clone goes to the end: for [A, B, C], passing A leaves [B,
            // C, A']. A null or unlisted argument removes nothing.
            assessments.Remove(assessment);

            if (assessment != null)
            {
                var clonedAssessment = new BodyAreaAssessment(assessment.BodyPart);
                clonedAssessment.Findings = assessment.Findings;
                IList values = new List<FilteredLookupValue>();

                // The copied values and FindingsId come from CurrentAssessment, not from the
                // argument; with no current assessment the clone gets an empty value list and
                // FindingsId stays as the constructor left it.
                if (CurrentAssessment != null)
                {
                    foreach (var item in CurrentAssessment.Assessment)
                    {
                        values.Add(item);
                    }

                    clonedAssessment.FindingsId = CurrentAssessment.FindingsId;
                }

                clonedAssessment.SetClonedAssessment(values);
                assessments.Add(clonedAssessment);
            }
        }

        /// <summary>
        /// Ignores source and args; nothing happens unless CurrentAssessment is set and its body
        /// part is listed in Assessments.
        /// </summary>
        private void OnPropertyChanged(object source, PropertyChangedEventArgs args)
        {
            if (CurrentAssessment != null)
            {
                var currentAssessment = GetBodyAreaAssessment(this, this.CurrentAssessment.BodyPart);

                if (currentAssessment != null)
                {
                    currentAssessment.Findings = CurrentFindings;
                }
            }
        }

        /// <summary>
        /// Returns the first entry whose BodyPart equals the given one by ==, or null when none
        /// matches; later entries with the same body part are never updated.
        /// </summary>
        private static BodyAreaAssessment GetBodyAreaAssessment(SecondarySurveyAssessmentViewModel viewModel, HumanBodyPart bodyAreaToBeAssessed)
        {
            BodyAreaAssessment assessment = null;
            foreach (var item in viewModel.Assessments)
            {
                if (item.BodyPart == bodyAreaToBeAssessed)
                {
                    assessment = item;
                    break;
                }
            }
            return assessment;
        }
    }
}
