/*
 * Holds the chosen template from a list and calls OnChangeTemplate after every assignment.
 */
using pelsaZo.Domain;
using System;
using System.Collections.ObjectModel;

namespace pelsaZo.Application.ViewModels
{
    public class TemplateListModel : BaseViewModel
    {
        private LookupValue selectedTemplate;
        /// <summary>
        /// Starts as a no-op so the setter can call it unconditionally; being internal, only this
        /// assembly can replace it.
        /// </summary>
        internal Action OnChangeTemplate = () => { };

        public TemplateListModel()
        {            
        }

        public LookupValue SelectedTemplate
        {
            get
            {
                return selectedTemplate;
            }
            set
            {
                selectedTemplate = value;
                RaisePropertyChanged("SelectedTemplate");
                // Runs after the notification and on every set, even when the same or a null
                // template is assigned.
                OnChangeTemplate();
            }
        }

        public ObservableCollection<LookupValue> Templates
        {
            get;
            set;
        }
    }
}
