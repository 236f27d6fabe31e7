using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    /// <summary>
    /// Every setter announces its own name, so form fields bound to any member refresh on
    /// assignment.
    /// </summary>
    public class PatientBillingDetails : Model
    {
        /// <summary>
        /// Gets or sets a PatientId.
        /// </summary>
        private decimal? ptid;
        public decimal? PatientId
        {
            get { return ptid; }
            set { ptid = value; RaisePropertyChanged("PatientId"); }
        }
        /// <summary>
        /// Gets or sets a PatientRecordId.
        /// </summary>
        private decimal? prid;
        public decimal? PatientRecordId
        {
            get { return prid; }
            set { prid = value; RaisePropertyChanged("PatientRecordId"); }
        }

        /// <summary>
        /// Gets or sets a InsuredName.
        /// </summary>
        private string insuredName;
        public string InsuredName
        {
            get { return this.insuredName; }
            set { this.insuredName = value; RaisePropertyChanged("InsuredName"); }
        }

        /// <summary>
        /// Gets or sets a PolicyNumber.
        /// </summary>
        private string id;
        /// <summary>
        /// Id is a string, unlike the numeric PatientId, PatientRecordId and BillingId, and it is
        /// never derived from them.
        /// </summary>
        public string Id
        {
            get { return this.id; }
            set { this.id = value; RaisePropertyChanged("Id"); }
        }

        /// <summary>
        /// Gets or sets a GroupName.
        /// </summary>
        private string groupName;
        public string GroupName
        {
            get { return this.groupName; }
            set { this.groupName = value; RaisePropertyChanged("GroupName"); }
        }

        /// <summary>
        /// Gets or sets a GroupNumber.
        /// </summary>
        private string groupNumber;
        public string GroupNumber
        {
            get { return this.groupNumber; }
            set { this.groupNumber = value; RaisePropertyChanged("GroupNumber"); }
        }

        /// <summary>
        /// Gets or sets a CompanyCodedName.
        /// </summary>
        private string companyCodedName;
        public string CompanyCodedName
        {
            get { return this.companyCodedName; }
            set { this.companyCodedName = value; RaisePropertyChanged("CompanyCodedName"); }
        }

        /// <summary>
        /// Gets or sets a Company.
        /// </summary>
        private string company;
        public string Company
        {
            get { return this.company; }
            set { this.company = value; RaisePropertyChanged("Company"); }
        }

        /// <summary>
        /// Gets or sets a Active.
        /// </summary>
        private decimal? active;
        /// <summary>
        /// Active is nullable, so null, 0 and any other value are distinct states for callers to
        /// handle.
        /// </summary>
        public decimal? Active
        {
            get { return this.active; }
            set { this.active = value; RaisePropertyChanged("Active"); }
        }

        /// <summary>
        /// Defaults to false. Nothing here sets it, so whoever creates a new entry must flag it.
        /// </summary>
        private bool isNewBillingRecord;
        public bool IsNewBillingRecord
        {
            get { return this.isNewBillingRecord; }
            set { this.isNewBillingRecord = value; RaisePropertyChanged("IsNewBillingRecord"); }
        }

        /// <summary>
        /// BillingId is an int that reads 0 until assigned.
        /// </summary>
        private int billingId;
        public int BillingId
        {
            get { return this.billingId; }
            set { this.billingId = value; RaisePropertyChanged("BillingId"); }
        }

        private string priority;
        public string Priority
        {
            get { return this.priority; }
            set { this.priority = value; RaisePropertyChanged("Priority"); }
        }
    }
}
