using System.Collections.Generic;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    /// <summary>
    /// Every property except MultipleRoles announces its change under its own name, so bound forms
    /// refresh on assignment.
    /// </summary>
    public class Crew : Model
    {
        private int crewId;
        /// <summary>
        /// Gets or sets a CrewId.
        /// </summary>
        public int CrewId
        {
            get { return this.crewId; }
            set
            {
                this.crewId = value;
                RaisePropertyChanged("CrewId");
            }
        }

        private string crewLevel;
        /// <summary>
        /// Gets or sets a CrewLevel.
        /// </summary>
        public string CrewLevel
        {
            get { return this.crewLevel; }
            set
            {
                this.crewLevel = value;
                RaisePropertyChanged("CrewLevel");
            }
        }

        /// <summary>
        /// Id is decimal while CrewId is int. Both read 0 until assigned, and neither setter
        /// changes the other.
        /// </summary>
        private decimal id;
        /// <summary>
        /// Gets or sets a Event Record Id.
        /// </summary>
        public decimal Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
                RaisePropertyChanged("Id");
            }
        }

        private string levelState;
        /// <summary>
        /// Gets or sets a LevelState.
        /// </summary>
        public string LevelState
        {
            get { return this.levelState; }
            set
            {
                this.levelState = value;
                RaisePropertyChanged("LevelState");
            }
        }

        private decimal prid;
        /// <summary>
        /// Gets or sets a PRID.
        /// </summary>
        public decimal PRID
        {
            get { return this.prid; }
            set { this.prid = value; RaisePropertyChanged("PRID"); }
        }

        private string ps;
        /// <summary>
        /// Gets or sets a PS.
        /// </summary>
        public string PS
        {
            get { return this.ps; }
            set
            {
                this.ps = value;
                RaisePropertyChanged("PS");
            }
        }

        /// <summary>
        /// Role is a decimal code. CrewLevel, LevelState and PS are free strings that nothing here
        /// checks against it.
        /// </summary>
        private decimal role;
        /// <summary>
        /// Gets or sets a Role.
        /// </summary>
        public decimal Role
        {
            get { return this.role; }
            set
            {
                this.role = value;
                RaisePropertyChanged("Role");
            }
        }

        /// <summary>
        /// CertificateId, CertificateName and CertificateState are independent strings. Nothing
        /// here keeps them consistent, so callers must set all three together.
        /// </summary>
        private string certificateId;
        /// <summary>
        /// Gets or sets a CertificateId.
        /// </summary>
        public string CertificateId
        {
            get { return this.certificateId; }
            set
            {
                this.certificateId = value;
                RaisePropertyChanged("CertificateId");
            }
        }

        private string certificateName;
        /// <summary>
        /// Gets or sets a CertificateName.
        /// </summary>
        public string CertificateName
        {
            get { return this.certificateName; }
            set
            {
                this.certificateName = value;
                RaisePropertyChanged("CertificateName");
            }
        }

        private string certificateState;
        /// <summary>
        /// Gets or sets a CertificateState.
        /// </summary>
        public string CertificateState
        {
            get { return this.certificateState; }
            set
            {
                this.certificateState = value;
                RaisePropertyChanged("CertificateState");
            }
        }

        /// <summary>
        /// Gets or sets a SelectedCrew1User.
        /// </summary>
        private decimal selectedCrew1User;
        /// <summary>
        /// The four SelectedCrew user slots are plain decimals that read 0 when empty, so a user id
        /// of 0 cannot be told apart from an unset slot.
        /// </summary>
        public decimal SelectedCrew1User
        {
            get
            {
                return selectedCrew1User;
            }
            set
            {
                this.selectedCrew1User = value;
                RaisePropertyChanged("SelectedCrew1User");
            }
        }

        /// <summary>
        /// Gets or sets a SelectedCrew2User.
        /// </summary>
        private decimal selectedCrew2User;
        public decimal SelectedCrew2User
        {
            get
            {
                return selectedCrew2User;
            }
            set
            {
                this.selectedCrew2User = value;
                RaisePropertyChanged("SelectedCrew2User");
            }
        }

        /// <summary>
        /// Gets or sets a SelectedCrew3User.
        /// </summary>
        private decimal selectedCrew3User;
        public decimal SelectedCrew3User
        {
            get
            {
                return selectedCrew3User;
            }
            set
            {
                this.selectedCrew3User = value;
                RaisePropertyChanged("SelectedCrew3User");
            }
        }

        /// <summary>
        /// Gets or sets a SelectedCrew4User.
        /// </summary>
        private decimal selectedCrew4User;
        public decimal SelectedCrew4User
        {
            get
            {
                return selectedCrew4User;
            }
            set
            {
                this.selectedCrew4User = value;
                RaisePropertyChanged("SelectedCrew4User");
            }
        }

        /// <summary>
        /// Gets or sets a Crew Other.
        /// </summary>
        private string crewOther;
        public string CrewOther
        {
            get
            {
                return crewOther;
            }
            set
            {
                this.crewOther = value;
                RaisePropertyChanged("CrewOther");
            }
        }

        /// <summary>
        /// Gets or sets a Multiple Roles.
        /// </summary>
        private IEnumerable<Crew> multipleRoles;
        /// <summary>
        /// MultipleRoles raises no change notice, so replacing the sequence does not refresh bound
        /// views. It holds the enumerable as given, may be null, and a lazily built sequence is
        /// re-evaluated on each enumeration.
        /// </summary>
        public IEnumerable<Crew> MultipleRoles
        {
            get
            {
                return multipleRoles;
            }
            set
            {
                multipleRoles = value;
            }
        }
    }
}
