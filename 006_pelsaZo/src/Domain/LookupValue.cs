using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    /// <summary>
    /// One entry of a pick list: the stored value, the text shown, and the value a dependent list filters on.
    /// </summary>
    public class LookupValue : Model
    {
        private object value;
        public object Value
        {
            get { return this.value; }
            set
            {
                this.value = value;
                RaisePropertyChanged("Value");
            }
        }

        private string display;
        public string Display
        {
            get { return this.display; }
            set
            {
                this.display = value;
                RaisePropertyChanged("Display");
            }
        }

        private object filterValue;
        public object FilterValue
        {
            get { return this.filterValue; }
            set
            {
                this.filterValue = value;
                RaisePropertyChanged("FilterValue");
            }
        }

        /// <summary>
        /// The shown text, as lists that match on text read it.
        /// </summary>
        public string Text
        {
            get { return Display; }
        }
    }
}
