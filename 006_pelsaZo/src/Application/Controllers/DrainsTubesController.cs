/*
 * Binds a drains-and-tubes view model to one PR_TUBES table row for the current chart and writes
 * user edits back to storage. AttachModel loads six lookup lists and the row, publishes both on
 * the view model, adds lookup-valued combo-box properties over row columns, and subscribes to row
 * and checkbox changes. Each change starts a new thread running SaveTableRowThread, whose shared
 * counter merges overlapping requests into repeated saves by a single thread. The PEG_CAPPED
 * column is mirrored into IsCappedCheck as 1 or 0.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace pelsaZo.Application.Controllers
{
    public class DrainsTubesController : Controller
    {
        /// <summary>
        /// Counts save requests for this instance only, so a save running for one screen does
        /// not affect saves started by another screen.
        /// </summary>
        private int _threadCount;
        private DrainsTubesViewModel _drainsTubesViewModel;

        private ISecondarySurveyService _secondarySurveyService;
        private ChartDetails _chartDetails;
        /// <summary>
        /// AttachModel replaces this with the caller's dictionary, so the PR_TUBES row it stores
        /// here is also visible to the caller.
        /// </summary>
        private Dictionary<string, TableRow> Tables = new Dictionary<string, TableRow>();
        /// <summary>
        /// Keys must already be upper case, because AddPropertyForComboBox upper-cases the lookup
        /// type before indexing this dictionary.
        /// </summary>
        private Dictionary<string, ObservableCollection<dynamic>> _lookups = new Dictionary<string, ObservableCollection<dynamic>>();

        private List<string> _properties = new List<string>();
        private ILookupService _lookupService;

        public DrainsTubesController(ISecondarySurveyService secondarySurveyService,
            ChartDetails chartDetails,
            ILookupService lookupService)
        {
            _secondarySurveyService = secondarySurveyService;
            _chartDetails = chartDetails;
            _lookupService = lookupService;
        }

        /// <summary>
        /// Order matters: lookups and the PR_TUBES table property must exist before
        /// AddComboBoxProperty, which finds the table on the view model by name and reads lookups
        /// from the combo getters.
        /// </summary>
        public void AttachModel(DrainsTubesViewModel model, Dictionary<string, TableRow> tables)
        {
            Tables = tables;
            _drainsTubesViewModel = model;

            _drainsTubesViewModel.ChartModel = OptiMobileContext.Current.GetChartModel(_chartDetails.PRID);

            _lookups[LookupStringDeclarations.SUCTION] = new ObservableCollection<dynamic>(_lookupService.GetLookupFor(LookupStringDeclarations.SUCTION));
            _lookups[LookupStringDeclarations.SUCTIONCHESTTUBE] = new ObservableCollection<dynamic>(_lookupService.GetLookupFor(LookupStringDeclarations.SUCTIONCHESTTUBE));
            _lookups[LookupStringDeclarations.ILEOSTOMY] = new ObservableCollection<dynamic>(_lookupService.GetLookupFor(LookupStringDeclarations.ILEOSTOMY));
            _lookups[LookupStringDeclarations.COLOSTOMY] = new ObservableCollection<dynamic>(_lookupService.GetLookupFor(LookupStringDeclarations.COLOSTOMY));
            _lookups[LookupStringDeclarations.CSFCOLOR] = new ObservableCollection<dynamic>(_lookupService.GetLookupFor(LookupStringDeclarations.CSFCOLOR));
            _lookups[LookupStringDeclarations.HEMATURIA] = new ObservableCollection<dynamic>(_lookupService.GetLookupFor(LookupStringDeclarations.HEMATURIA));

            // Replaces any PR_TUBES row the caller passed in with the row fetched for this chart's
            // PRID.
            Tables[TableStringDeclarations.PR_TUBES] = _secondarySurveyService.GetTableRow(TableStringDeclarations.PR_TUBES, new Dictionary<string, object>{{
                ColumnStringDeclarations.PRID, _chartDetails.PRID
            }});

            // The PRID is written onto the row so later saves carry the current chart's key
            // whatever the fetch returned.
            Tables[TableStringDeclarations.PR_TUBES][ColumnStringDeclarations.PRID] = _chartDetails.PRID;
            Tables.ForEach(t => _drainsTubesViewModel.Tables.AddTableProperty(t.Key, t.Value));

            _lookups.ForEach(t => ((IDynamicModel)_drainsTubesViewModel.Lookups).AddLookupsProperty(t.Key, t.Value));

            AddComboBoxProperty(_drainsTubesViewModel);

            // Removing before adding keeps a repeated AttachModel call from subscribing the
            // handler twice.
            RemoveWeakEventListener(Tables[TableStringDeclarations.PR_TUBES], OnChangedPR_TUBES);
            AddWeakEventListener(Tables[TableStringDeclarations.PR_TUBES], OnChangedPR_TUBES);

            // A stored 1 gives true; 0, any other number, or null (which Convert.ToDecimal turns
            // into 0) gives false.
            _drainsTubesViewModel.IsCappedCheck = Convert.ToDecimal(Tables[TableStringDeclarations.PR_TUBES][ColumnStringDeclarations.PEG_CAPPED]) == 1 ? true : false;

            // Subscribing after the initial assignment means that, on a first attach, loading the
            // stored value does not start a save.
            RemoveWeakEventListener(_drainsTubesViewModel, OnChangeCappedCheck, "IsCappedCheck");
            AddWeakEventListener(_drainsTubesViewModel, OnChangeCappedCheck, "IsCappedCheck");
        }

        private void OnChangeCappedCheck(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Converts the checkbox back to the numeric form the column holds before saving.
            Tables[TableStringDeclarations.PR_TUBES]["PEG_CAPPED"] = _drainsTubesViewModel.IsCappedCheck == true ? 1 : 0;
            new Thread(SaveTableRowThread).Start();
        }

        private void OnChangedPR_TUBES(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // A thread per change keeps the save off the caller's thread; SaveTableRowThread
            // collapses bursts of these into as few writes as possible.
            new Thread(SaveTableRowThread).Start();

            _drainsTubesViewModel.ChartModel.OnChangeHighlightProperty.Invoke(sender, args, _properties);
        }

        private void AddComboBoxProperty(DrainsTubesViewModel model)
        {
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_TUBES, PropertyStringDeclarations.NG_SUCTIONVALUE, LookupStringDeclarations.SUCTION, TableStringDeclarations.NG_SUCTION);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_TUBES, PropertyStringDeclarations.OG_SUCTIONVALUE, LookupStringDeclarations.SUCTION, TableStringDeclarations.OG_SUCTION);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_TUBES, PropertyStringDeclarations.CHEST_SUCTION_LVALUE, LookupStringDeclarations.SUCTIONCHESTTUBE, TableStringDeclarations.CHEST_SUCTION_L);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_TUBES, PropertyStringDeclarations.CHEST_SUCTION_RVALUE, LookupStringDeclarations.SUCTIONCHESTTUBE, TableStringDeclarations.CHEST_SUCTION_R);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_TUBES, PropertyStringDeclarations.HEMATURIAVALUE, LookupStringDeclarations.HEMATURIA, TableStringDeclarations.HEMATURIA);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_TUBES, PropertyStringDeclarations.ILEOSTOMYVALUE, LookupStringDeclarations.ILEOSTOMY, ColumnStringDeclarations.ILEOSTOMY);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_TUBES, PropertyStringDeclarations.COLOSTOMYVALUE, LookupStringDeclarations.COLOSTOMY, ColumnStringDeclarations.COLOSTOMY);
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_TUBES, PropertyStringDeclarations.CSFCOLORVALUE, LookupStringDeclarations.CSFCOLOR, ColumnStringDeclarations.VENTRICULOSTOMY_COLOR);
        }

        /// <summary>
        /// Adds a LookupValue-typed property to the named table's dynamic model: the getter returns
        /// the lookup entry whose Value matches the stored column, and the setter stores the chosen
        /// entry's Value, or null when cleared, then raises change for both the display property
        /// and the column so both bindings refresh.
        /// </summary>
        private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();

            // Requires that AttachModel already added the table under this upper-case name;
            // otherwise prop is null and the getter call fails.
            var prop = tables.Properties.FirstOrDefault(p => p.Name == tableName.ToUpper());
            var table = prop.Getter(tables) as DynamicModel;

            table.Property(propertyName, typeof(LookupValue),
                () => _lookups[lookupType].FirstOrDefault(l => ObjectExtensions.Compare((l as LookupValue).Value, Tables[tableName][lookupForProperty])),
                (s) =>
                {
                    Tables[tableName][lookupForProperty] = (s as LookupValue)?.Value;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(lookupForProperty);
                });
        }

        private void SaveTableRowThread(object obj)
        {
            // Only the first of any overlapping save threads writes; a save that starts while
            // another is running is counted, and the writing thread saves the row again until
            // no requested save is left.
            if (Interlocked.Increment(ref _threadCount) == 1)
            {
                // Example: thread A raises the counter to 1 and saves with pending 1; B and C
                // arrive meanwhile, making it 3, and return. A subtracts 1, leaving 2, saves again
                // with pending 2, subtracts 2 and stops, so three requests cost two writes.
                int pending;
                do
                {
                    // Read before the save so requests that arrive during the write stay in the
                    // counter and force another pass.
                    pending = Volatile.Read(ref _threadCount);
                    try
                    {
                        // The row is read from Tables on every pass, so each write carries the
                        // latest values.
                        _secondarySurveyService.SaveTableRow(Tables[TableStringDeclarations.PR_TUBES], TableStringDeclarations.PR_TUBES, TableStringDeclarations.SQL_PR_TUBES_ID, string.Empty);
                    }
                    catch (Exception ex)
                    {
                        // The row is written again by the next save request.
                        LogManager.GetLogger().Error(nameof(DrainsTubesController), ex);
                    }
                }
                while (Interlocked.Add(ref _threadCount, -pending) != 0);
            }
        }
    }
}
