/*
 * Groups injury assessments under one record, sequence and time, with a check flag; only IsChecked
 * raises PropertyChanged.
 */
using System;
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    /// <summary>
    /// Class for injuryAssessmentGroups
    /// </summary>
    public class InjuryAssessmentGroups : Model
    {
        private bool isChecked;

        public decimal PRID { get; set; }

        public string Summary { get; set; }

        public DateTime? AssessmentDateTime { get; set; }

        /// <summary>
        /// The collection is null until a caller assigns one.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<InjuryAssessment> Assessments { get; set; }

        public decimal Seq { get; set; }

        public bool IsChecked
        {
            get { return this.isChecked; }
            set { isChecked = value; RaisePropertyChanged("IsChecked"); }
        }
    }
}
