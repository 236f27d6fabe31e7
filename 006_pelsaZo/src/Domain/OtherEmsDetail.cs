using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    /// <summary>
    /// Setters announce changes one property at a time. The pairs EmsName and EmsNameValue,
    /// TypeofService and TypeOfServiceName, and FirstAgencyOnScene and FirstAgencyOnSceneName are
    /// set independently, and nothing here keeps a code and its name in step.
    /// </summary>
    public class OtherEmsDetail : Model
    {
        /// <summary>
        /// Gets or sets a Name.
        /// </summary>
        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; RaisePropertyChanged("Name"); }
        }

        /// <summary>
        /// Gets or sets a Id.
        /// </summary>
        private decimal _id;
        /// <summary>
        /// Id, Prid, EmsNameValue and SqlId are not nullable and read 0 until assigned.
        /// TypeofService, EventId, UnitId, Coded and FirstAgencyOnScene stay null to mark an unset
        /// value.
        /// </summary>
        public decimal Id
        {
            get { return _id; }
            set { _id = value; RaisePropertyChanged("Id"); }
        }

        /// <summary>
        /// Gets or sets a Prid.
        /// </summary>
        private decimal _prid;
        public decimal Prid
        {
            get { return _prid; }
            set { _prid = value; RaisePropertyChanged("Prid"); }
        }

        /// <summary>
        /// Gets or sets a AgencyNumber.
        /// </summary>
        private string _agencyNumber;
        public string AgencyNumber
        {
            get { return _agencyNumber; }
            set { _agencyNumber = value; RaisePropertyChanged("AgencyNumber"); }
        }

        /// <summary>
        /// Gets or sets a TypeofService.
        /// </summary>
        private long? _typeofService;
        /// <summary>
        /// TypeofService and EventId are long?, UnitId and Coded are decimal?, and
        /// FirstAgencyOnScene is int?. Copying a long? or decimal? into the int? needs an explicit
        /// cast.
        /// </summary>
        public long? TypeofService
        {
            get { return _typeofService; }
            set { _typeofService = value; RaisePropertyChanged("TypeofService"); }
        }

        /// <summary>
        /// Gets or sets a EventId.
        /// </summary>
        private long? _eventId;
        public long? EventId
        {
            get { return _eventId; }
            set { _eventId = value; RaisePropertyChanged("EventId"); }
        }

        /// <summary>
        /// Gets or sets a UnitId.
        /// </summary>
        private decimal? _unitId;
        public decimal? UnitId
        {
            get { return _unitId; }
            set { _unitId = value; RaisePropertyChanged("UnitId"); }
        }

        /// <summary>
        /// Gets or sets a Coded.
        /// </summary>
        private decimal? _coded;
        public decimal? Coded
        {
            get { return _coded; }
            set { _coded = value; RaisePropertyChanged("Coded"); }
        }

        /// <summary>
        /// Gets or sets a EmsName.
        /// </summary>
        private string _emsName;
        public string EmsName
        {
            get { return _emsName; }
            set { _emsName = value; RaisePropertyChanged("EmsName"); }
        }

        /// <summary>
        /// Gets or sets a EmsNameValue.
        /// </summary>
        private decimal _emsNameValue;
        public decimal EmsNameValue
        {
            get { return _emsNameValue; }
            set { _emsNameValue = value; RaisePropertyChanged("EmsName_value"); }
        }

        /// <summary>
        /// Gets or sets a TypeOfServiceName.
        /// </summary>
        private string _typeOfServiceName;
        public string TypeOfServiceName
        {
            get { return _typeOfServiceName; }
            set { _typeOfServiceName = value; RaisePropertyChanged("type_of_service_Name"); }
        }

        /// <summary>
        /// Gets or sets a Scode.
        /// </summary>
        private string _scode;
        public string Scode
        {
            get { return _scode; }
            set { _scode = value; RaisePropertyChanged("Scode"); }
        }

        /// <summary>
        /// Gets or sets a SQLId.
        /// </summary>
        private long _sqlId;
        public long SqlId
        {
            get { return _sqlId; }
            set { _sqlId = value; RaisePropertyChanged("SqlId"); }
        }
        
        /// <summary>
        /// Gets or sets a First Agency On Scene Name.
        /// </summary>
        private string _firstAgencyOnSceneName;
        public string FirstAgencyOnSceneName
        {
            get { return _firstAgencyOnSceneName; }
            set { _firstAgencyOnSceneName = value; RaisePropertyChanged("FirstAgencyOnSceneName"); }
        }

        /// <summary>
        /// Gets or sets a First Agency On Scene.
        /// </summary>
        private int? _firstAgencyOnScene;
        public int? FirstAgencyOnScene
        {
            get { return _firstAgencyOnScene; }
            set { _firstAgencyOnScene = value; RaisePropertyChanged("FirstAgencyOnScene"); }
        }
    }
}
