/*
 * Records findings for one HumanBodyPart, given at construction, with a list of assessment values
 * and a sequence. Clone is a shallow MemberwiseClone, so a clone shares the assessment list with
 * its source until one of the SetClonedAssessment overloads replaces it.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework;
using System;
using System.Collections;
using System.Collections.Generic;

namespace pelsaZo.Domain
{
    public class BodyAreaAssessment : Model,ICloneable
    {
        private HumanBodyPart bodyPart;
        private decimal? findingsId;
        private object findings;
        private decimal seq;

        /// <summary>
        /// Starts as an empty List of FilteredLookupValue but is typed IList, so the setter and the
        /// IList overload can place any list here.
        /// </summary>
        private IList assessment = new List<FilteredLookupValue>();

        public BodyAreaAssessment(HumanBodyPart bodyPart)
        {
            BodyPart = bodyPart;
        }

        public HumanBodyPart BodyPart
        {
            get { return bodyPart; }
            set
            {
                bodyPart = value;
                RaisePropertyChanged("BodyPart");
            }
        }
        public object Findings
        {
            get { return findings; }
            set
            {
                findings = value;
                RaisePropertyChanged("Findings");
            }
        }

        /// <summary>
        /// Unlike the other properties, setting this raises no change notification.
        /// </summary>
        public decimal? FindingsId
        {
            get { return findingsId; }
            set { findingsId = value; }
        }

        public IList Assessment
        {
            get { return assessment; }
            set
            {
                assessment = value;
                RaisePropertyChanged("Assessment");
            }
        }

        public decimal Seq
        {
            get { return seq; }
            set
            {
                seq = value;
                RaisePropertyChanged("Seq");
            }
        }

        /// <summary>
        /// Copies the items of the given assessment into a new list and writes it to the field
        /// without notification; a null argument leaves an empty list.
        /// </summary>
        public void SetClonedAssessment(BodyAreaAssessment assessment)
        {
            IList lstFiltered = new List<FilteredLookupValue>();
            if (assessment != null)
            {
                foreach (var item in assessment.Assessment)
                {
                    lstFiltered.Add(item); 
                }
            }
            this.assessment = lstFiltered;
        }
		/// <summary>
		/// Stores the given list itself, with no copy and no notification, so later changes to that
		/// list show here.
		/// </summary>
		public void SetClonedAssessment(IList assessment)
		{
			
			this.assessment = assessment;
			
		}


		public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
