/*
 * Extends the shared base with a long AllergyId that notifies on change, kept apart from the
 * inherited decimal Id.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class Allergy : BasePMHXMedsAllergy
    {
        private long allergyId;
        public long AllergyId
        {
            get { return allergyId; }
            set
            {
                allergyId = value;
                RaisePropertyChanged("AllergyId");
            }
        }        
    }
}
