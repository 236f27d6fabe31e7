/*
 * Mirrors the non-generic base for view models bound to a view of type T. It also hands the chart
 * model its invoked property names when that view closes.
 */
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using System.ComponentModel;

namespace pelsaZo.Application.ViewModels
{
    public abstract class BaseViewModel<T> : ViewModel<T> where T : IView
    {
        private ChartViewModel chartModel;

        protected BaseViewModel(T view) : base(view)
        {
            Lookups = new DynamicModel();
            Tables = new DynamicModel();
            Properties = new DynamicModel();
            Commands = new DynamicModel();

            // View is set by base(view) before this line runs, so the handler can be attached
            // here.
            View.Closing += View_Closing;
        }

        private void View_Closing(object sender, CancelEventArgs e)
        {
            // Does nothing when ChartModel was never assigned. The CancelEventArgs is never
            // touched, so this handler does not cancel the close.
            if (ChartModel != null)
                ChartModel.OnChangeHighlightProperty(sender, null, ChartModel.InvokedPropertyNames);
        }

        public DynamicModel Lookups { get; set; }
        public DynamicModel Tables { get; set; }
        public DynamicModel Properties { get; set; }
        public DynamicModel Commands { get; set; }
        public DynamicModel DataHighlightProperties { get; set; }
        public ChartViewModel ChartModel
        {
            get { return chartModel; }
            set
            {
                chartModel = value;
                RaisePropertyChanged(nameof(ChartModel));
            }
        }
    }
}
