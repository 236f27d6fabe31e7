/*
 * A list item with display text and an object-typed Id that notify on change, plus Category and
 * Added_DT auto-properties that do not.
 */
using pelsaZo.Framework;
using System;

namespace pelsaZo.Domain
{
    public class CBDefault : Model
    {
        private string listBoxText;
        private object id;

        #region Properties

        public string ListBoxText
        {
            get
            {
                return listBoxText;
            }
            set
            {
                listBoxText = value;
                RaisePropertyChanged("ListBoxText");
            }
        }

        public object Id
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

        public object Category { get; set; }

        /// <summary>
        /// Not nullable, so it holds DateTime.MinValue until set.
        /// </summary>
        public DateTime Added_DT { get; set; }

        #endregion
    }
}
