
/*
 * Holds one medical-history entry as bindable properties on the shared base, and each setter
 * stores its field before raising PropertyChanged by name. Icd9Id and Icd9Type describe the code,
 * and Scode holds its code text.
 */
namespace pelsaZo.Domain
{
    /// <summary>
    /// A medical-history entry (ICD-9/ICD-10 coded or free), beside Allergy and Meds.
    /// </summary>
    public class PMHX : BasePMHXMedsAllergy
    {
        private long pmhxId;
        public long PmhxId
        {
            get { return this.pmhxId; }
            set
            {
                this.pmhxId = value;
                RaisePropertyChanged("PmhxId");
            }
        }

        /// <summary>
        /// Icd9Id is a non-nullable long, so it reads 0 until set.
        /// </summary>
        private long icd9Id;
        public long Icd9Id
        {
            get { return icd9Id; }
            set
            {
                icd9Id = value;
                RaisePropertyChanged("Icd9Id");
            }
        }

        private string icd9Type;
        public string Icd9Type
        {
            get { return icd9Type; }
            set
            {
                icd9Type = value;
                RaisePropertyChanged("Icd9Type");
            }
        }

        private string scode;
        public string Scode
        {
            get { return this.scode; }
            set
            {
                this.scode = value;
                RaisePropertyChanged("Scode");
            }
        }

        /// <summary>
        /// ParentId is not nullable, so it reads 0 until a value is assigned.
        /// </summary>
        private decimal parentId;
        public decimal ParentId
        {
            get { return this.parentId; }
            set
            {
                this.parentId = value;
                RaisePropertyChanged("ParentId");
            }
        }

        /// <summary>
        /// Hidden is a decimal rather than a bool, and this class gives no meaning to its values.
        /// </summary>
        private decimal hidden;
        public decimal Hidden
        {
            get { return this.hidden; }
            set
            {
                this.hidden = value;
                RaisePropertyChanged("Hidden");
            }
        }
    }
}
