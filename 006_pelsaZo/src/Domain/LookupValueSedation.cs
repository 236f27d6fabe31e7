using System.Linq;
using pelsaZo.Data;

namespace pelsaZo.Domain
{
    /// <summary>
    /// Represents a lookup value (from database) for custom sedation.
    /// </summary>
    public class LookupValueSedation : LookupValue
    {
        private int _fieldnumeric;
        /// <summary>
        /// Plain value with no change notice. It reads 0 until assigned.
        /// </summary>
        public int FieldNumeric
        {
            get
            {
                return _fieldnumeric;
            }
            set
            {
                _fieldnumeric = value;
            }
        }
    }
}
