/*
 * Holds three bindable values: the data set names, the chosen name and its config values. Each
 * setter replaces the value and raises PropertyChanged. Choosing a data set does not reload
 * CustomConfigValues here, so callers must refill it.
 */
using System.Collections.Generic;
using pelsaZo.Domain;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Custom elements section of the chart: the data sets to choose from and the configured
    /// values of the chosen one.
    /// </summary>
    public class CustomElementsViewModel : BaseViewModel
    {
        private IEnumerable<string> availableDatasets;
        private string selectedDataset;
        private IEnumerable<CustomElementsConfigValue> customConfigValues;

        public IEnumerable<string> AvailableDatasets
        {
            get { return availableDatasets; }
            set
            {
                availableDatasets = value;
                RaisePropertyChanged("AvailableDatasets");
            }
        }

        public string SelectedDataset
        {
            get { return selectedDataset; }
            set
            {
                selectedDataset = value;
                RaisePropertyChanged("SelectedDataset");
            }
        }

        /// <summary>
        /// Only replacing the whole sequence notifies the view; changes inside an existing sequence
        /// raise nothing from this class.
        /// </summary>
        public IEnumerable<CustomElementsConfigValue> CustomConfigValues
        {
            get { return customConfigValues; }
            set
            {
                customConfigValues = value;
                RaisePropertyChanged("CustomConfigValues");
            }
        }
    }
}
