/*
 * Lets the user pick a dataset and edit its custom configuration values for one record (prid),
 * saving them back through the custom-elements service. AttachModel must run first: it stores the
 * record id and view model, fills the dataset list and initial values, and subscribes to the
 * model's property changes. Choosing a dataset reloads its values and subscribes to each one, so
 * any edit to a tracked property saves the whole current dataset. HasCustomElements stands apart
 * and needs no attached model.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace pelsaZo.Application.Controllers
{
    public class CustomElementsController : Controller
    {
        decimal prid;
        CustomElementsViewModel model;
        ICustomElementsService customElementsService;
        ILookupService lookupService;

        /// <summary>
        /// Only changes to these value properties on a config value trigger a save; changes to any
        /// other property are ignored.
        /// </summary>
        HashSet<string> customConfigValueNames = new HashSet<string> { "SelectedComboBoxItem", "CustomValueText", "SelectedListItems", "CustomValueTextList", "DateTimeValue" };
        Dictionary<string, DataTable> PRTables = new Dictionary<string, DataTable>();
        Dictionary<string, DataTable> CustomConfigTables = new Dictionary<string, DataTable>();

        public CustomElementsController(ICustomElementsService IcustomElementsService, ILookupService ILookupService)
        {
            customElementsService = IcustomElementsService;
            lookupService = ILookupService;
        }

        /// <summary>
        /// Checks the datasets one by one using record id 0 and stops at the first that has any
        /// config values; with no datasets, or none with values, it returns false.
        /// </summary>
        public bool HasCustomElements()
        {
            var availableDatasets = customElementsService.GetAvailableDatasets();
            foreach (var dataset in availableDatasets)
            {
                int count = customElementsService.GetCustomConfigValues(0, dataset).Count();
                if (count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        internal void AttachModel(CustomElementsViewModel model, decimal? prId)
        {
            using (Tracer t = new Tracer("CustomElements-AttachModel"))
            {
                // A missing record id is rejected before any state is set, so the controller never
                // holds a partial model.
                if (prId == null)
                {
                    throw new Exception("CustomElementsController error: No prId found");
                }
                this.prid = prId.Value;
                this.model = model;
                this.model.AvailableDatasets = customElementsService.GetAvailableDatasets();
                // The first load passes an empty row list rather than a dataset name, before any
                // dataset is selected.
                this.model.CustomConfigValues = customElementsService.GetCustomConfigValues(this.prid, new List<Data.Repositories.TableRow>());
                this.AddWeakEventListener(this.model, OnSelectedDatasetChanged);
            }
        }
        void OnSelectedDatasetChanged(object source, PropertyChangedEventArgs args)
        {
            // Every property change on the model arrives here, so only a change to SelectedDataset
            // reloads the values.
            if (args.PropertyName.Equals("SelectedDataset"))
            {
                this.model.CustomConfigValues = customElementsService.GetCustomConfigValues(this.prid, this.model.SelectedDataset);
                foreach (CustomElementsConfigValue customConfigValue in this.model.CustomConfigValues)
                {
                    // Each newly loaded value is subscribed individually, because edits raise
                    // change events on the value object, not on the model.
                    this.AddWeakEventListener(customConfigValue, OnCustomConfigValueChanged);
                }
            }
        }
        void OnCustomConfigValueChanged(object source, PropertyChangedEventArgs args)
        {
            if (customConfigValueNames.Contains(args.PropertyName))
            {
                this.SaveCurrentDataset(this.model.SelectedDataset);
            }
            return;
        }

        /// <summary>
        /// Saves every value in the model's current list under the given dataset name and the
        /// stored record id.
        /// </summary>
        void SaveCurrentDataset(string dataset)
        {
            customElementsService.SaveCustomElements(this.prid, dataset, model.CustomConfigValues);
        }

    }
}
