/*
 * Base for view models without a view reference. It gives each subclass four DynamicModel bags for
 * lookups, tables, properties and commands, created at construction, and a chart model that
 * announces changes.
 */
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.ViewModels
{
    public abstract class BaseViewModel : ViewModel
    {
        private ChartViewModel chartModel;
        
        protected BaseViewModel()
        {
            Lookups = new DynamicModel();
            Tables = new DynamicModel();
            Properties = new DynamicModel();
            Commands = new DynamicModel();
            
        }
        public DynamicModel Lookups { get; set; }
        public DynamicModel Tables { get; set; }
        public DynamicModel Properties { get; set; }
        public DynamicModel Commands { get; set; }
        /// <summary>
        /// The constructor does not create this one, so it stays null until a subclass or caller
        /// assigns it.
        /// </summary>
        public DynamicModel DataHighlightProperties { get; set; }
        public ChartViewModel ChartModel
        {
            get { return chartModel; }
            set
            {
                chartModel = value;
                RaisePropertyChanged("ChartModel");
            }
        }
    }
}
