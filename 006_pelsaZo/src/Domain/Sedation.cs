/*
 * Holds one sedation scale entry as a bindable object: a scale id, a display text, a name and a
 * field name, text value and numeric value, each stored as given with no validation.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class Sedation : Model
    {
        public int ScaleId
        {
            get { return scaleId; }
            set
            {
                scaleId = value;
                RaisePropertyChanged("ScaleId");
            }
        }
        private int scaleId;
        /// <summary>
        /// Id, FieldName, Name, FieldValue and FieldNumeric only store their values and raise no
        /// PropertyChanged, unlike ScaleId and RamseyText. A bound view therefore does not see
        /// later changes to them.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        public string RamseyText
        {
            get { return ramseyText; }
            set
            {
                ramseyText = value;
                RaisePropertyChanged("RamseyText");
            }
        }
        private string ramseyText;

        public string FieldName
        {
            get { return fieldName; }
            set
            {
                fieldName = value;
            }
        }
        private string fieldValue;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
            }
        }
        public string FieldValue
        {
            get { return fieldValue; }
            set
            {
                fieldValue = value;
            }
        }
        public int FieldNumeric
        {
            get { return fieldNumeric; }
            set
            {
                fieldNumeric = value;
            }
        }

        private int fieldNumeric;
        private string fieldName;
        private int id;
        private string name;
    }
}
