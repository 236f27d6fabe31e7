/*
 * Holds the bindable state for the Broselow tool screen: patient length and weight as raw text,
 * the unit chosen for each, a collection of section data with a view over it, a color model, the
 * selected item and three commands. Every setter stores its value and then calls
 * RaisePropertyChanged with the property's name. The constructor fills the length-unit list and
 * preselects the inches entry. Nothing in the class parses the inputs or computes a result, and
 * its commands are null until a caller assigns them.
 */
namespace pelsaZo.Application.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Data;
    using System.Windows.Input;
    using pelsaZo.Domain;
    using pelsaZo.Framework;

    /// <summary>
    /// Derives from ViewModel, whose RaisePropertyChanged is what every property setter below
    /// calls.
    /// </summary>
    public class BroselowToolViewModel : ViewModel
    {
        /// <summary>
        /// Length and weight are kept as the text entered, so a null, empty or non-numeric value is
        /// stored as is and any parsing falls to whoever reads them.
        /// </summary>
        private string patientLength;
        private string patientWeight;
        /// <summary>
        /// The unit selections are LookupValue objects, so a bound selection has to be one of the
        /// entries in LengthUnitLookup or WeightUnitLookup.
        /// </summary>
        private LookupValue selectedLengthUnit;
        private LookupValue selectedWeightUnit;
        private ObservableCollection<BroselowToolModel> broselowSectionData;
        private CollectionView broselowCollections;
        private BroselowColorModel colorModel;
        private BroselowToolModel selectedItem;

        /// <summary>
        /// The constructor only builds the unit lists and picks a default length unit; every other
        /// property keeps its default, so strings, models and commands start null.
        /// </summary>
        public BroselowToolViewModel()
        {
            this.LengthUnitLookup = new ObservableCollection<LookupValue>();
            // The first entry has an empty Display and a null Value, ahead of the four real units.
            this.LengthUnitLookup.Add(new LookupValue() { Display = string.Empty, Value = null });
            this.LengthUnitLookup.Add(new LookupValue() { Display = StringDeclarations.Inches, Value = StringDeclarations.Inches });
            this.LengthUnitLookup.Add(new LookupValue() { Display = StringDeclarations.Feet, Value = StringDeclarations.Feet });
            this.LengthUnitLookup.Add(new LookupValue() { Display = StringDeclarations.Centimeters, Value = StringDeclarations.Centimeters });
            this.LengthUnitLookup.Add(new LookupValue() { Display = StringDeclarations.Meters, Value = StringDeclarations.Meters });
            // FirstOrDefault checks the entries in order: the blank entry does not match, so the
            // inches entry (the second one) becomes the selection. If no Display matched, the
            // selection would be null rather than an exception being thrown.
            this.SelectedLengthUnit = this.LengthUnitLookup.FirstOrDefault(l => l.Display.Equals(StringDeclarations.Inches, StringComparison.InvariantCultureIgnoreCase));

            this.WeightUnitLookup = new ObservableCollection<LookupValue>();
        }

        public string PatientLength
        {
            get
            {
                return this.patientLength;
            }
            set
            {
                // The field is assigned before RaisePropertyChanged runs, so anything that reads
                // the property in response sees the new value. No equality check is made, so
                // assigning the same value still raises the notification.
                this.patientLength = value;
                this.RaisePropertyChanged("PatientLength");
            }
        }

        public string PatientWeight
        {
            get
            {
                return this.patientWeight;
            }
            set
            {
                this.patientWeight = value;
                this.RaisePropertyChanged("PatientWeight");
            }
        }

        public LookupValue SelectedLengthUnit
        {
            get
            {
                return this.selectedLengthUnit;
            }
            set
            {
                this.selectedLengthUnit = value;
                this.RaisePropertyChanged("SelectedLengthUnit");
            }
        }

        public LookupValue SelectedWeightUnit
        {
            get
            {
                return this.selectedWeightUnit;
            }
            set
            {
                this.selectedWeightUnit = value;
                this.RaisePropertyChanged("SelectedWeightUnit");
            }
        }

        /// <summary>
        /// Auto-properties like this one call no change notification, so replacing the whole
        /// collection is not announced the way the other setters announce changes.
        /// </summary>
        public ObservableCollection<LookupValue> LengthUnitLookup { get; set; }

        public ObservableCollection<LookupValue> WeightUnitLookup { get; set; }

        public ObservableCollection<BroselowToolModel> BroselowSectionData
        {
            get
            {
                return this.broselowSectionData;
            }
            set
            {
                this.broselowSectionData = value;
                this.RaisePropertyChanged("BroselowSectionData");
            }
        }

        /// <summary>
        /// A CollectionView over the section data. It is held separately from BroselowSectionData,
        /// so replacing one does not rebuild or replace the other.
        /// </summary>
        public CollectionView BroselowCollections
        {
            get
            {
                return this.broselowCollections;
            }
            set
            {
                this.broselowCollections = value;
                this.RaisePropertyChanged("BroselowCollections");
            }
        }

        public BroselowColorModel ColorModel
        {
            get
            {
                return this.colorModel;
            }
            set
            {
                this.colorModel = value;
                this.RaisePropertyChanged("ColorModel");
            }
        }

        public BroselowToolModel SelectedItem
        {
            get
            {
                return this.selectedItem;
            }
            set
            {
                this.selectedItem = value;
                this.RaisePropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// The three commands are plain auto-properties that stay null until assigned. Because no
        /// notification is raised, a command assigned after a view has bound may not be picked up.
        /// </summary>
        public ICommand ColorCalculateCommand { get; set; }

        public ICommand ColorClearCommand { get; set; }

        public ICommand SelectProcedureCommand { get; set; }
    }
}
