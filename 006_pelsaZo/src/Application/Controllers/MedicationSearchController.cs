/*
 * Drives a modal dialog that adds a new medication or edits an existing one for the owner
 * identified by the prid value. The constructor stores the services, the record and four lookup
 * lists, then wires the view model's commands. ShowWindow fills the view model from the record,
 * takes a snapshot of its coded ids and dose, and opens the dialog. Both save commands copy the
 * selections back into the record and either insert or update it through the service, depending on
 * the _isAdded flag. Cancel compares the snapshot with the current selections and asks for
 * confirmation only when they differ.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using pelsaZo.Framework;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.Controllers;
using pelsaZo.Domain;
using pelsaZo.Common;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    public class MedicationSearchController : Controller
    {
        #region Declaration

        private MedicationSearchViewModel _medicationSearchViewModel;
        private IPMHXMedsAllergyService _pmhxMedsAllergyService;
        /// <summary>
        /// Passed only to the insert call; updates identify the row by the record's MedsId instead.
        /// </summary>
        private decimal _prid;
        /// <summary>
        /// Starts as an empty delegate, so it can be invoked without a null check.
        /// SaveAddAnotherCommand calls it after each save so the owner can refresh.
        /// </summary>
        public Action UpdateRecord = delegate { };
        /// <summary>
        /// The record being edited. Null at construction means add mode, and ShowWindow then
        /// replaces it with a new Meds.
        /// </summary>
        private Meds _selectedMedicationRecord;
        private ObservableCollection<object> _lookupForMedicationSearch;
        private ObservableCollection<object> _lookupForDoseUnitSearch;
        private ObservableCollection<object> _lookupForRouteSearch;
        private ObservableCollection<object> _lookupForMedicationFrequencyCodedSearch;
        /// <summary>
        /// True when the next save must insert rather than update. ShowWindow sets it, and it is
        /// forced to true after Save and Add Another.
        /// </summary>
        private bool _isAdded = false;

        /// <summary>
        /// Snapshot of the values shown when the dialog opened, or after the last Save and Add
        /// Another. ConfirmClose compares these with the current selections to detect edits.
        /// </summary>
        decimal? _coded;
        decimal? _doseUnit;
        decimal? _route;
        decimal? _dose;
        decimal? _frequencyCoded;
        #endregion

        private IMessageBoxService _messageBoxService;
        public MedicationSearchController(MedicationSearchViewModel model,
        IPMHXMedsAllergyService pmhxMedsAllergyService, decimal prid,
        Meds selectedMedicationRecord, ObservableCollection<object> lookupForMedicationSearch,
        ObservableCollection<object> lookupForDoseUnitSearch, ObservableCollection<object> lookupForRouteSearch, ObservableCollection<object> lookupForMedicationFrequencyCodedSearch, IMessageBoxService messageBoxService)
        {
            this._medicationSearchViewModel = model;
            this._pmhxMedsAllergyService = pmhxMedsAllergyService;
            this._prid = prid;
            this._selectedMedicationRecord = selectedMedicationRecord;
            this._lookupForMedicationSearch = lookupForMedicationSearch;
            this._lookupForDoseUnitSearch = lookupForDoseUnitSearch;
            this._lookupForRouteSearch = lookupForRouteSearch;
            this._messageBoxService = messageBoxService;
            this._lookupForMedicationFrequencyCodedSearch = lookupForMedicationFrequencyCodedSearch;
            // Commands are wired once here, so they exist before ShowWindow opens the dialog.
            AttachModel();
        }

        public void ShowWindow(IView parentWindow, string displayTitle)
        {

            // The lookups are assigned to the view model first because the record's names are
            // matched against the view model's copies below.
            _medicationSearchViewModel.DisplayTitle = displayTitle;
            _medicationSearchViewModel.LookupForMedicationSearch = _lookupForMedicationSearch;
            _medicationSearchViewModel.LookupForDoseUnitSearch = _lookupForDoseUnitSearch;
            _medicationSearchViewModel.LookupForRouteSearch = _lookupForRouteSearch;
            _medicationSearchViewModel.LookupForMedicationFrequencyCodedSearch = _lookupForMedicationFrequencyCodedSearch;
            if (_selectedMedicationRecord != null)
            {
                _isAdded = false; 
                // Lookup entries are matched by display name, not by id. A record whose CodedName
                // is absent from the medication list therefore gets no selection and lands in the
                // second branch below.
                _medicationSearchViewModel.SelectedMedication = _medicationSearchViewModel.LookupForMedicationSearch.Cast<BasePMHXMedsAllergy>()
                    .FirstOrDefault(m => m.Name == _selectedMedicationRecord.CodedName);

                if (_medicationSearchViewModel.SelectedMedication != null)
                {
                    _medicationSearchViewModel.IsMedsDropDownVisible = true;
                }
                else if(_medicationSearchViewModel.SelectedMedication == null && _selectedMedicationRecord.CodedName != null)
                {
                    _medicationSearchViewModel.IsMedsDropDownVisible = false;
                    _medicationSearchViewModel.ModifiedMedicationValue = _selectedMedicationRecord.CodedName;
                }
                else
                {
                    // No match and no name at all: the dropdown is shown, with nothing selected.
                    _medicationSearchViewModel.IsMedsDropDownVisible = true;
                }

                _medicationSearchViewModel.SelectedDose = _selectedMedicationRecord.Dose;

                _medicationSearchViewModel.SelectedDoseUnit = _medicationSearchViewModel.LookupForDoseUnitSearch.Cast<BasePMHXMedsAllergy>()
                    .FirstOrDefault(d => d.Name == _selectedMedicationRecord.DoseUnitName);

                _medicationSearchViewModel.SelectedRoute = _medicationSearchViewModel.LookupForRouteSearch.Cast<BasePMHXMedsAllergy>()
                    .FirstOrDefault(r => r.Name == _selectedMedicationRecord.RouteName);

                _medicationSearchViewModel.SelectedFrequency = _medicationSearchViewModel.LookupForMedicationFrequencyCodedSearch.Cast<BasePMHXMedsAllergy>()
                   .FirstOrDefault(r => r.Name == _selectedMedicationRecord.Frequency);

                // The snapshot uses the matched lookup Id when one is found, otherwise the id
                // stored on the record. For example, a route name missing from the route lookup
                // leaves the record's stored Route value in _route.
                _coded = _medicationSearchViewModel.SelectedMedication != null ? (decimal?)_medicationSearchViewModel.SelectedMedication.SafeConvert<BasePMHXMedsAllergy>().Id : _selectedMedicationRecord.Coded;
                _doseUnit = _medicationSearchViewModel.SelectedDoseUnit != null ? (decimal?)_medicationSearchViewModel.SelectedDoseUnit.SafeConvert<BasePMHXMedsAllergy>().Id : _selectedMedicationRecord.DoseUnit;
                _route = _medicationSearchViewModel.SelectedRoute != null ? (decimal?)_medicationSearchViewModel.SelectedRoute.SafeConvert<BasePMHXMedsAllergy>().Id : _selectedMedicationRecord.Route;
                _dose = _medicationSearchViewModel.SelectedDose;
                _frequencyCoded = _medicationSearchViewModel.SelectedFrequency != null ? (decimal?)_medicationSearchViewModel.SelectedFrequency.SafeConvert<BasePMHXMedsAllergy>().Id : _selectedMedicationRecord.FrequencyCoded;
            }
            else
            {
                // In add mode the snapshot is all null, and the record is a fresh Meds with
                // nothing to fall back on.
                _isAdded = true;
                _selectedMedicationRecord = new Meds();
                _coded = null;
                _doseUnit = null;
                _route = null;
                _dose = null;
                _frequencyCoded = null;
                _medicationSearchViewModel.IsMedsDropDownVisible = true;
            }

            _medicationSearchViewModel.ShowDialog(parentWindow);

        }

        private void AttachModel()
        {
            _medicationSearchViewModel.SaveCommand = new RelayCommand<MedicationSearchViewModel>(SaveAddAnotherCommand);
            _medicationSearchViewModel.SaveCloseCommand = new RelayCommand<MedicationSearchViewModel>(SaveCloseCommand);
            _medicationSearchViewModel.CancelCommand = new RelayCommand<MedicationSearchViewModel>(CancelCommand);
            _medicationSearchViewModel.ToggleMedsDropDownVisibleCommand = new RelayCommand<MedicationSearchViewModel>(ToggleMedsDropdownCommand);
        }

        /// <summary>
        /// Saves the current entry, then resets the dialog while the window stays open, so the next
        /// save inserts another new record.
        /// </summary>
        private void SaveAddAnotherCommand(MedicationSearchViewModel model)
        {
            // Clearing these first makes the fallbacks below yield null. For example, with no
            // route selected, Route is saved as null instead of keeping its earlier value.
            // CodedName is not cleared here.
            _selectedMedicationRecord.Coded = null;
            _selectedMedicationRecord.DoseUnit = null;
            _selectedMedicationRecord.Route = null;
            _selectedMedicationRecord.Dose = null;
            _selectedMedicationRecord.MedName = null;
            _selectedMedicationRecord.FrequencyCoded = null;
            // A hidden dropdown means free-text entry. The typed text becomes both MedName and
            // CodedName, and Coded is set to 0 instead of a lookup Id.
            if (!model.IsMedsDropDownVisible)
            {
                _selectedMedicationRecord.MedName = model.ModifiedMedicationValue;
                _selectedMedicationRecord.CodedName = model.ModifiedMedicationValue;
                _selectedMedicationRecord.Coded = 0;
            }
            else
            {
                _selectedMedicationRecord.MedName = _medicationSearchViewModel.SelectedMedication != null ? _medicationSearchViewModel.SelectedMedication.SafeConvert<BasePMHXMedsAllergy>().Name : _selectedMedicationRecord.MedName;
                _selectedMedicationRecord.Coded = _medicationSearchViewModel.SelectedMedication != null ? (decimal?)_medicationSearchViewModel.SelectedMedication.SafeConvert<BasePMHXMedsAllergy>().Id : _selectedMedicationRecord.Coded;
            }
            _selectedMedicationRecord.DoseUnit = _medicationSearchViewModel.SelectedDoseUnit != null ? (decimal?)_medicationSearchViewModel.SelectedDoseUnit.SafeConvert<BasePMHXMedsAllergy>().Id : _selectedMedicationRecord.DoseUnit;
            _selectedMedicationRecord.Route = _medicationSearchViewModel.SelectedRoute != null ? (decimal?)_medicationSearchViewModel.SelectedRoute.SafeConvert<BasePMHXMedsAllergy>().Id : _selectedMedicationRecord.Route;
            _selectedMedicationRecord.FrequencyCoded = _medicationSearchViewModel.SelectedFrequency != null ? (decimal?)_medicationSearchViewModel.SelectedFrequency.SafeConvert<BasePMHXMedsAllergy>().Id : _selectedMedicationRecord.FrequencyCoded;
            _selectedMedicationRecord.Dose = _medicationSearchViewModel.SelectedDose;

            // Insert takes the prid owner value, while update takes the record's MedsId.
            if (_isAdded)
            {
                _pmhxMedsAllergyService.InsertMedsDetailsForExtendedLayout(_selectedMedicationRecord.MedName, _selectedMedicationRecord.Coded,
               _selectedMedicationRecord.Dose, _selectedMedicationRecord.DoseUnit, _prid, _selectedMedicationRecord.Route,_selectedMedicationRecord.FrequencyCoded);
            }
            else
            {
                _pmhxMedsAllergyService.UpdateMedsDetailsForExtendedLayout(_selectedMedicationRecord.MedsId, _selectedMedicationRecord.MedName, _selectedMedicationRecord.Coded,
               _selectedMedicationRecord.Dose, _selectedMedicationRecord.DoseUnit, _selectedMedicationRecord.Route, _selectedMedicationRecord.FrequencyCoded);
            }

            // After any save the dialog is in add mode with a new Meds, so a second save never
            // overwrites the record just written.
            _isAdded = true;
            _selectedMedicationRecord = new Meds();
            // Raised before the view model's selections are cleared.
            UpdateRecord();
            _medicationSearchViewModel.SelectedMedication = null;
            _medicationSearchViewModel.SelectedDose = null;
            _medicationSearchViewModel.SelectedDoseUnit = null;
            _medicationSearchViewModel.SelectedRoute = null;
            _medicationSearchViewModel.SelectedFrequency = null;
            _medicationSearchViewModel.ModifiedMedicationValue = null;
            // The snapshot is reset along with the selections, so ConfirmClose compares against
            // the cleared dialog rather than the entry just saved.
            _coded = null;
            _doseUnit = null;
            _route = null;
            _dose = null;
            _frequencyCoded = null;
        }

        /// <summary>
        /// Performs the same copy and insert-or-update steps as SaveAddAnotherCommand. It then
        /// closes the dialog instead of resetting it, and does not call UpdateRecord.
        /// </summary>
        private void SaveCloseCommand(MedicationSearchViewModel model)
        {
            _selectedMedicationRecord.Coded = null;
            _selectedMedicationRecord.DoseUnit = null;
            _selectedMedicationRecord.Route = null;
            _selectedMedicationRecord.Dose = null;
            _selectedMedicationRecord.FrequencyCoded = null;
            _selectedMedicationRecord.MedName = null;
            if (!model.IsMedsDropDownVisible)
            {
                _selectedMedicationRecord.MedName = model.ModifiedMedicationValue;
                _selectedMedicationRecord.CodedName = model.ModifiedMedicationValue;
                _selectedMedicationRecord.Coded = 0;
            }
            else
            {
                _selectedMedicationRecord.MedName = _medicationSearchViewModel.SelectedMedication != null ? _medicationSearchViewModel.SelectedMedication.SafeConvert<BasePMHXMedsAllergy>().Name : _selectedMedicationRecord.MedName;
                _selectedMedicationRecord.Coded = _medicationSearchViewModel.SelectedMedication != null ? (decimal?)_medicationSearchViewModel.SelectedMedication.SafeConvert<BasePMHXMedsAllergy>().Id : _selectedMedicationRecord.Coded;
            }
            _selectedMedicationRecord.DoseUnit = _medicationSearchViewModel.SelectedDoseUnit != null ? (decimal?)_medicationSearchViewModel.SelectedDoseUnit.SafeConvert<BasePMHXMedsAllergy>().Id : _selectedMedicationRecord.DoseUnit;
            _selectedMedicationRecord.Route = _medicationSearchViewModel.SelectedRoute != null ? (decimal?)_medicationSearchViewModel.SelectedRoute.SafeConvert<BasePMHXMedsAllergy>().Id : _selectedMedicationRecord.Route;
            _selectedMedicationRecord.FrequencyCoded = _medicationSearchViewModel.SelectedFrequency != null ? (decimal?)_medicationSearchViewModel.SelectedFrequency.SafeConvert<BasePMHXMedsAllergy>().Id : _selectedMedicationRecord.FrequencyCoded;
            _selectedMedicationRecord.Dose = _medicationSearchViewModel.SelectedDose;

            if (_isAdded)
            {
                _pmhxMedsAllergyService.InsertMedsDetailsForExtendedLayout(_selectedMedicationRecord.MedName, _selectedMedicationRecord.Coded,
               _selectedMedicationRecord.Dose, _selectedMedicationRecord.DoseUnit, _prid, _selectedMedicationRecord.Route,_selectedMedicationRecord.FrequencyCoded);
            }
            else
            {
                _pmhxMedsAllergyService.UpdateMedsDetailsForExtendedLayout(_selectedMedicationRecord.MedsId, _selectedMedicationRecord.MedName, _selectedMedicationRecord.Coded,
               _selectedMedicationRecord.Dose, _selectedMedicationRecord.DoseUnit, _selectedMedicationRecord.Route, _selectedMedicationRecord.FrequencyCoded);
            }
            _medicationSearchViewModel.Close();
        }

        private void CancelCommand(MedicationSearchViewModel model)
        {
            // The Yes/No prompt appears only when ConfirmClose reports a change. Answering No
            // leaves the dialog open with its edits.
            if (ConfirmClose())
            {
                if (_messageBoxService.ShowYesNo(StringDeclarations.WindowClose,
                    MessageDeclarations.WindowCancel, CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
                {
                    _medicationSearchViewModel.Close();
                }
            }
            else
            {
                _medicationSearchViewModel.Close();
            }
        }

        private bool ConfirmClose()
        {
            // Returns true when any of the five snapshot values differs from the current
            // selection. Lookup selections are compared by Id, and the free-text
            // ModifiedMedicationValue is not part of the comparison. The lifted == on decimal?
            // treats null against null as equal and null against a value as different.
            return !(_coded == _medicationSearchViewModel.SelectedMedication.SafeConvert<BasePMHXMedsAllergy>()?.Id &&
                   _doseUnit == _medicationSearchViewModel.SelectedDoseUnit.SafeConvert<BasePMHXMedsAllergy>()?.Id &&
                   _route == _medicationSearchViewModel.SelectedRoute.SafeConvert<BasePMHXMedsAllergy>()?.Id &&
                   _frequencyCoded == _medicationSearchViewModel.SelectedFrequency.SafeConvert<BasePMHXMedsAllergy>()?.Id &&
                  _dose == _medicationSearchViewModel.SelectedDose);
        }

        private void ToggleMedsDropdownCommand(MedicationSearchViewModel model)
        {
            // Switches between choosing from the medication lookup and typing a free-text name.
            // Both save commands read this flag to decide which source supplies MedName and Coded.
            _medicationSearchViewModel.IsMedsDropDownVisible = !_medicationSearchViewModel.IsMedsDropDownVisible;
        }
    }
}
