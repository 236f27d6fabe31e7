/*
 * Copies the state, county and zip of a chosen EMS row into the referring or receiving address
 * rows, and handles change events from the ref/rec and hospital rows. Each update method detaches
 * the row listeners, looks up the EMS row by its id prefix, sets the lookup-backed state and
 * county values and the zip, optionally loads the MCD lookup, saves the address row, and then
 * reattaches the listeners. The change handlers first wait on a gate from the chart model's state
 * gate manager before doing their work.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using static pelsaZo.Application.ViewModels.ReferringReceivingViewModel;

namespace pelsaZo.Application.Controllers
{
    public partial class ReferringReceivingController : Controller
    {
        #region Private Methods

        /// <summary>
        /// Fills the referring address from the EMS row whose ID starts with PR_MAIN's REF_ID, or
        /// clears the state, county and zip when there is no match or no id.
        /// </summary>
        private void UpdateEmsDetails()
        {
            // Detaching these handlers stops the values set below from firing
            // OnPR_ADDRESSREFChanged and OnPRMAINChanged again. They are reattached at the end.
            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_ADDRESSREF], OnPR_ADDRESSREFChanged);
            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_MAIN], OnPRMAINChanged);

            // This is a prefix match, and the first row in table order wins. For example, REF_ID
            // "12" matches both ID "12" and ID "123".
            var dr = _allEms.Select().FirstOrDefault(r => r[ColumnStringDeclarations.ID].ToSafeString().StartsWith(_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ID].ToSafeString()));
            _lookups[LookupStringDeclarations.COUNTYWITHSTATE].Clear();
            // The blank-id check matters because StartsWith with an empty string is true for every
            // row, so dr would otherwise be the first EMS row.
            if (dr != null && !string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ID].ToSafeString()))
            {
                //only update state lookup on initial selection
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREF).SetValue(PropertyStringDeclarations.STATEOTHERVALUE, _lookups[LookupStringDeclarations.ALLSTATE].Cast<LookupValue>().Where(l => ObjectExtensions.Compare(l.Value, dr[ColumnStringDeclarations.STATE])).FirstOrDefault());

                // The county lookup is filled from the address row's STATE column, so this step
                // must come after the state value is set and before the county value is picked
                // from the lookup.
                FillCountyLookupFromState(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE], LookupStringDeclarations.COUNTYWITHSTATE, TableStringDeclarations.PR_ADDRESSREF);

                //only update state and county lookups on initial selection, other values should clear
                //set view values directly to avoid oldvalue that lose focus events throw error 
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue(PropertyStringDeclarations.REF_COUNTYEMSVALUE, _lookups[LookupStringDeclarations.COUNTYWITHSTATE].Cast<LookupValue>().Where(l => ObjectExtensions.Compare(l.Value, dr[ColumnStringDeclarations.COUNTY])).FirstOrDefault());
                // The EMS zip is cut to five characters with ToFiveCharZip before it is written to
                // REF_ZIP.
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue<string>(ColumnStringDeclarations.REF_ZIP, dr[ColumnStringDeclarations.ZIP].ToFiveCharZip());
            }
            else
            {
                // Comparing against null selects the lookup entry with a null value as the blank
                // choice. If there is no such entry, FirstOrDefault gives null.
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREF).SetValue(PropertyStringDeclarations.STATEOTHERVALUE, _lookups[LookupStringDeclarations.ALLSTATE].Cast<LookupValue>().Where(l => ObjectExtensions.Compare(l.Value, null)).FirstOrDefault());
                //set view values directly to avoid oldvalue that lose focus events throw error 
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue(PropertyStringDeclarations.REF_COUNTYEMSVALUE, _lookups[LookupStringDeclarations.COUNTYWITHSTATE].Cast<LookupValue>().Where(l => ObjectExtensions.Compare(l.Value, null)).FirstOrDefault());
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_MAIN).SetValue<string>(ColumnStringDeclarations.REF_ZIP, null);
            }

            //if a valid visible mcd county, load the mcd lookup
            if (_model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_REFREC).GetValue<bool>(ColumnStringDeclarations.ISMCDVISIBLE))
            {
                // The MCD lookup is keyed on the state and county values that the branches above
                // have just written.
                FillMcdLookup(_tables[TableStringDeclarations.PR_ADDRESSREF][ColumnStringDeclarations.STATE].ToSafeString(), _tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_COUNTY].GetDecimal());
            }

            // The address row is saved while the listeners are still detached, so the save itself
            // raises no handler calls.
            SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREF);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_MAIN] as INotifyPropertyChanged, OnPRMAINChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_ADDRESSREF] as INotifyPropertyChanged, OnPR_ADDRESSREFChanged);



        }



        /// <summary>
        /// Does the same work as UpdateEmsDetails for the receiving side. It matches on REC_ID and
        /// writes the county and zip into PR_ADDRESSREC instead of PR_MAIN, using the
        /// COUNTYWITHSTATEOTHERREC lookup.
        /// </summary>
        private void UpdateReceivingEmsDetails()
        {
            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_ADDRESSREC], OnPR_ADDRESSRECChanged);
            RemoveWeakEventListener(_tables[TableStringDeclarations.PR_MAIN], OnPRMAINChanged);

            // The same prefix rule applies here, and the first matching row in table order is
            // used.
            var dr = _allEms.Select().Where(r => r[ColumnStringDeclarations.ID].ToSafeString().StartsWith(_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_ID].ToSafeString())).FirstOrDefault();
            if (dr != null && !string.IsNullOrWhiteSpace(_tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REC_ID].ToSafeString()))
            {
                //only update state lookup on initial selection
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC).SetValue(PropertyStringDeclarations.STATEOTHERVALUE, _lookups[LookupStringDeclarations.ALLSTATE].Cast<LookupValue>().Where(l => ObjectExtensions.Compare(l.Value, dr[ColumnStringDeclarations.STATE])).FirstOrDefault());

                // The state must already be set at this point, because the county list is built
                // from PR_ADDRESSREC's STATE column.
                FillCountyLookupFromState(_tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.STATE], LookupStringDeclarations.COUNTYWITHSTATEOTHERREC, TableStringDeclarations.PR_ADDRESSREC);
                
                //only update state and county lookups on initial selection, other values should clear
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC).SetValue(PropertyStringDeclarations.REC_COUNTYOTHERVALUE, _lookups[LookupStringDeclarations.COUNTYWITHSTATEOTHERREC].Cast<LookupValue>().Where(l => ObjectExtensions.Compare(l.Value, dr[ColumnStringDeclarations.COUNTY])).FirstOrDefault());
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC).SetValue<string>(ColumnStringDeclarations.ZIP, dr[ColumnStringDeclarations.ZIP].ToFiveCharZip());
            }
            else
            {
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC).SetValue(PropertyStringDeclarations.STATEOTHERVALUE, _lookups[LookupStringDeclarations.ALLSTATE].Cast<LookupValue>().Where(l => ObjectExtensions.Compare(l.Value, null)).FirstOrDefault());
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC).SetValue(PropertyStringDeclarations.REC_COUNTYOTHERVALUE, _lookups[LookupStringDeclarations.COUNTYWITHSTATE].Cast<LookupValue>().Where(l => ObjectExtensions.Compare(l.Value, null)).FirstOrDefault());
                _model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_ADDRESSREC).SetValue<string>(ColumnStringDeclarations.ZIP, null);
            }

            //if a valid visible mcd county, load the mcd lookup
            if (_model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_REFREC).GetValue<bool>(ColumnStringDeclarations.ISMCDVISIBLE))
            {
                // Here the county comes from PR_ADDRESSREC's REC_COUNTYOTHERVALUE rather than from
                // a PR_MAIN column.
                FillMcdLookup(_tables[TableStringDeclarations.PR_ADDRESSREC][ColumnStringDeclarations.STATE].ToSafeString(), _tables[TableStringDeclarations.PR_ADDRESSREC][PropertyStringDeclarations.REC_COUNTYOTHERVALUE].GetDecimal());
            }

            SaveTableRowThread(TableStringDeclarations.PR_ADDRESSREC);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_MAIN] as INotifyPropertyChanged, OnPRMAINChanged);
            AddWeakEventListener(_tables[TableStringDeclarations.PR_ADDRESSREC] as INotifyPropertyChanged, OnPR_ADDRESSRECChanged);
        }

        /// <summary>
        /// Saves the ref/rec row and highlights the changed property after the chart model's change
        /// gate opens.
        /// </summary>
        private void OnPR_REFRECChanged(object sender, PropertyChangedEventArgs e)
        {
            // If there is no chart model, the gate is null. A using block on null simply disposes
            // nothing.
            using (var gate = _chartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                // Waits for the gate so that this change is handled in step with other state
                // changes. The gate is released when the using block ends.
                gate?.Wait();
                SaveTableRowThread(TableStringDeclarations.PR_REFREC);
                _chartModel.OnChangeHighlightProperty(sender, e, _properties);
            }
        }


        /// <summary>
        /// Works out which hospital table raised the change and picks the matching lookup name,
        /// once the change gate allows it.
        /// </summary>
        private void OnHOSPITALREFERRINGChanged(object sender, PropertyChangedEventArgs e)
        {
            using (var gate = _chartModel?.StateGateManager.GetChangedGate.CreateGate())
            {
                gate?.Wait();
                var tableDisplayName = String.Empty;
                var lookupDictionaryName = String.Empty;
                var changedTable = string.Empty;
                // The sender is compared by reference against the rows in _tables. A sender that
                // is not a TableRow becomes null here.
                if (_tables.ContainsValue(sender as TableRow))
                {
                    // This is a reverse lookup from row to dictionary key. If the same row is
                    // stored under several keys, the first one found is used.
                    changedTable = _tables.FirstOrDefault(t => t.Value == (sender as TableRow)).Key;
                    if (changedTable == TableStringDeclarations.HOSPITALREFERRING)
                    {
                        lookupDictionaryName = LookupStringDeclarations.HOSPITALSREFERRING;
                    }
                    // Checking for the receiving table as well lets one handler serve both
                    // hospital rows.
                    if (changedTable == TableStringDeclarations.HOSPITALRECEIVING)
                    {
                        lookupDictionaryName = LookupStringDeclarations.HOSPITALSRECEIVING;
                    }
                }
            }
        }

        #endregion Private Methods
    }
}
