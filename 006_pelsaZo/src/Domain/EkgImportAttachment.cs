/*
 * Lists an attachment offered for EKG import with its ids, name, category and upload time. Only
 * IsChecked raises PropertyChanged, so a bound check box tracks selection while changes to the
 * other values are not announced.
 */
using pelsaZo.Framework;
using System;
namespace pelsaZo.Domain
{
    /// <summary>
    /// Class for EKG Import attachement model
    /// </summary>
    public class EkgImportAttachment : Model
    {
        public decimal Id { get; set; }
        public decimal PRID { get; set; }
        public string Name { get; set; }
        public string CategoryName { get; set; }
        public DateTime UploadedDateTime { get; set; }
        private bool isChecked;
        public bool IsChecked
        {
            get { return this.isChecked; }
            set { isChecked = value; RaisePropertyChanged("IsChecked"); }
        }
    }
}
