/*
 * Holds the bindable state of an infusion calculator form. It covers a solve-for choice among five
 * modes and text inputs for dose, weight, concentration, volume, time and drip values, each with
 * its unit selections. It also holds three parallel result slots, each with value, text, unit and
 * per-unit parts and their own visibility flags, plus enable and visibility flags and three
 * commands. The constructor only fills the mode and unit lists through FillLookup, so selections,
 * inputs and commands start null and every flag starts false. Each setter stores its value and
 * calls RaisePropertyChanged with its own name. No setter reads or changes any other property.
 */
namespace pelsaZo.Application.ViewModels
{
    using pelsaZo.Domain;
    using pelsaZo.Framework;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

/// <summary>
/// Holds no calculation logic of its own, so every result value, unit and visibility flag shown by
/// a view has to be written into these properties by a caller.
/// </summary>
public class MedicalInfusionCalculatorViewModel : ViewModel
    {
        private ObservableCollection<object> solveForList;
        private string solveForText;
        /// <summary>
        /// The result properties form three parallel slots. The unsuffixed ResultText,
        /// ResultUnitText, ResultPerUnitText and ResultValue make up the first slot, suffix 1 the
        /// second and suffix 2 the third. Each part also has a matching Visibility flag further
        /// down, so keep the suffixes aligned when a slot part is added or renamed.
        /// </summary>
        private string resultText;
        private string resultText1;
        private string resultText2;
        private string resultUnitText;
        private string resultUnitText1;
        private string resultUnitText2;
        private string resultPerUnitText;
        private string resultPerUnitText1;
        private string resultPerUnitText2;
        /// <summary>
        /// Starts null because the constructor fills SolveForList but preselects no entry.
        /// </summary>
        private LookupValue selectedSolveFor;
        private string weight;
        private ObservableCollection<object> weightType;
        private LookupValue selectedWeightType;
        private ObservableCollection<object> doseUnitForConcentration;
        private LookupValue selectedDoseUnitForIVDripSet;
        private ObservableCollection<object> doseUnitForIVDripSet;
        private string selectedDosePerUnitValue;
        private LookupValue selectedDosePerUnit;
        private ObservableCollection<object> dosePerUnit;
        private ObservableCollection<object> concentrationUnit;
        private ObservableCollection<object> weightUnit;
        private string concentrationValue;
        private LookupValue selectedConcentrationUnit;
        private string selectedConcentrationPerUnitValue;
        private LookupValue selectedConcentrationPerUnit;
        private ObservableCollection<object> concentrationPerUnit;
        private string ivDripSetValue;
        private string ivDripSetPerValue;
        /// <summary>
        /// Enable and visibility are separate flags for the concentration and IV drip set inputs.
        /// Nothing here links them, so a section can be shown but disabled, or enabled but hidden.
        /// </summary>
        private bool enableConcentration;
        private bool enableIVDripSet;
        private bool isConcentrationVisible;
        private bool isIVDripSetVisible;
        private ICommand calculateCommand;
        private ICommand clearFieldsCommand;
        private string resultValue;
        private string resultValue1;
        private string resultValue2;
        /// <summary>
        /// Every bool field starts false, so all result parts, per-unit texts and optional sections
        /// begin hidden or unselected until a caller sets them.
        /// </summary>
        private bool isUseThisDoseVisible;
        private ICommand useThisDoseCommand;
        private bool isSelectedDose;
        private string selectedDoseUnitValue;
        private LookupValue selectedDoseUnitForConcentration;
        private string volumeOnHand;
        private string doseVolume;
        private bool isSelectDoseWeightBased;
        private string doseDesired;
        private LookupValue selectedUnitForDoseDesired;
        public LookupValue selectedWeightUnit;
        private string doseWeight;
        private bool isSelectedInfusion;
        private string overTime;
        private bool isSelectedInfusionWeigthBased;
        private bool isSelectedDrips;
        private string dripsKnowValue;
        private string dripsTime;
        private string dripfactor;
        private bool resultUnitText1Visibility;
        private bool resultValue1Visibility;
        private bool resultUnitTextVisibility;
        private bool resultValueVisibility;
        private bool resultUnitText2Visibility;
        private bool resultValue2Visibility;
        private bool perTextVisibility;
        private bool resultPerUnitTextVisibility;
        private bool perText1Visibility;
        private bool resultPerUnitText1Visibility;
        private bool perText2Visibility;
        private bool resultPerUnitText2Visibility;
        private bool isConcentrationForDoseVisible;

        // /// <summary>
        // /// Initializes a new instance of the <see cref="MedicalInfusionCalculatorViewModel"/> class.
        // /// </summary>
        public MedicalInfusionCalculatorViewModel()
        {
            // FillLookup is the only work done at construction, so the lists exist before a view
            // binds. Because it assigns through the properties, each list assignment also calls
            // RaisePropertyChanged.
            this.FillLookup();
        }


        /// <summary>
        /// Builds seven lists from new LookupValue objects. A call replaces every list with a fresh
        /// instance, so any selection still held in a Selected property points at an item of the
        /// old list and is no longer found in the new one by reference.
        /// </summary>
        private void FillLookup()
        {
            // Display and Value are identical strings, so code that branches on the chosen mode
            // must match these spellings exactly. For example, "Dose,weight based" has no space
            // after the comma. Items are typed as object, so the compiler would accept a
            // non-LookupValue item, but every item added here is a LookupValue, which matches the
            // type of SelectedSolveFor.
            this.SolveForList = new ObservableCollection<object>() 
            {
            new LookupValue { Display = "Dose", Value = "Dose" },
            new LookupValue { Display = "Dose,weight based", Value = "Dose,weight based" },
            new LookupValue { Display = "Infusion", Value = "Infusion" },
            new LookupValue { Display = "Infusion,weight based", Value = "Infusion,weight based" },
            new LookupValue { Display = "Drips", Value = "Drips" }
            };

            // Holds the same four mass units as ConcentrationUnit, but as separate LookupValue
            // objects. A reference comparison between SelectedDoseUnitForConcentration and
            // SelectedConcentrationUnit is therefore false even when both show mg, while comparing
            // their Value text gives true.
            this.DoseUnitForConcentration = new ObservableCollection<object>()
                {
                    new LookupValue { Display = "ng", Value = "ng" },
                    new LookupValue { Display = "mcg", Value = "mcg" },
                    new LookupValue { Display = "mg", Value = "mg" },
                    new LookupValue { Display = "grams", Value = "grams" }
                };

            // Volume units for the IV drip set. Note that "liters" here differs from "liter" in
            // ConcentrationPerUnit, so comparing Value text across the two lists will not match.
            this.DoseUnitForIVDripSet = new ObservableCollection<object>()
                {
                    new LookupValue { Display = "ml", Value = "ml" },
                    new LookupValue { Display = "liters", Value = "liters" }                 
                };

            // Time bases of minute and hour. Their Value text is "min" and "hour", and
            // SelectedDosePerUnit is typed to hold one of these LookupValue items.
            this.DosePerUnit = new ObservableCollection<object>()
                {
                    new LookupValue { Display = "min", Value = "min" },
                    new LookupValue { Display = "hour", Value = "hour" }                 
                };

            this.ConcentrationUnit = new ObservableCollection<object>()
                {
                    new LookupValue { Display = "ng", Value = "ng" },
                    new LookupValue { Display = "mcg", Value = "mcg" },
                    new LookupValue { Display = "mg", Value = "mg" },
                    new LookupValue { Display = "grams", Value = "grams" }
                };

            // Volume units, cc and liter, used as the denominator of a concentration.
            // ConcentrationUnit supplies the mass units, so the two selections together with
            // ConcentrationValue and SelectedConcentrationPerUnitValue describe an amount over a
            // volume.
            this.ConcentrationPerUnit = new ObservableCollection<object>()
                {
                    new LookupValue { Display = "cc", Value = "cc" },
                    new LookupValue { Display = "liter", Value = "liter" }
                };

            // Weight units. No conversion happens in this class: a Weight of 22 with lbs selected
            // is stored as "22" plus the lbs entry, and turning it into about 10 kg (1 kg is about
            // 2.2046 lbs) is up to the reader.
            this.WeightUnit = new ObservableCollection<object>()
                {
                    new LookupValue { Display = "kg", Value = "kg" },
                    new LookupValue { Display = "lbs", Value = "lbs" }
                };
        }

    // /// <summary>
    // /// Gets or sets SolveForList
    // /// </summary>
    public ObservableCollection<object> SolveForList
        {
            get
            {
                return this.solveForList;
            }

            set
            {
                // No setter in this class compares the old and new values, so assigning the same
                // value again still calls RaisePropertyChanged. The name passed is a string
                // literal, so it must match the property name exactly; the compiler does not check
                // it.
                this.solveForList = value;
                this.RaisePropertyChanged("SolveForList");
            }
        }

        // /// <summary>
        // /// Gets or sets SolveForText
        // /// </summary>
    public string SolveForText
        {
            get
            {
                return this.solveForText;
            }

            set
            {
                this.solveForText = value;
                this.RaisePropertyChanged("SolveForText");
            }
        }

        // /// <summary>
        // /// Gets or sets ResultText
        // /// </summary>
    public string ResultText
        {
            get
            {
                return this.resultText;
            }

            set
            {
                // The first slot's text part. Setting it does not change ResultTextVisibility or
                // any other flag, so showing or hiding it is a separate assignment.
                this.resultText = value;
                this.RaisePropertyChanged("ResultText");
            }
        }

    // /// <summary>
    // /// Gets or sets ResultText1
    // /// </summary>
    public string ResultText1
        {
            get
            {
                return this.resultText1;
            }

            set
            {
                this.resultText1 = value;
                this.RaisePropertyChanged("ResultText1");
            }
        }

    // /// <summary>
    // /// Gets or sets ResultText2
    // /// </summary>
    public string ResultText2
        {
            get
            {
                return this.resultText2;
            }

            set
            {
                this.resultText2 = value;
                this.RaisePropertyChanged("ResultText2");
            }
        }

    // /// <summary>
    // /// Gets or sets ResultUnit
    // /// </summary>
    public string ResultUnitText
        {
            get
            {
                return this.resultUnitText;
            }

            set
            {
                this.resultUnitText = value;
                this.RaisePropertyChanged("ResultUnitText");
            }
        }

    // /// <summary>
    // /// Gets or sets ResultUnit
    // /// </summary>
    public string ResultUnitText1
        {
            get
            {
                return this.resultUnitText1;
            }

            set
            {
                this.resultUnitText1 = value;
                this.RaisePropertyChanged("ResultUnitText1");
            }
        }

    // /// <summary>
    // /// Gets or sets ResultUnit
    // /// </summary>
    public string ResultUnitText2
        {
            get
            {
                return this.resultUnitText2;
            }

            set
            {
                this.resultUnitText2 = value;
                this.RaisePropertyChanged("ResultUnitText2");
            }
        }

    // /// <summary>
    // /// Gets or sets ResultPerUnit
    // /// </summary>
    public string ResultPerUnitText
        {
            get
            {
                return this.resultPerUnitText;
            }

            set
            {
                this.resultPerUnitText = value;
                this.RaisePropertyChanged("ResultPerUnitText");
            }
        }

    // /// <summary>
    // /// Gets or sets ResultPerUnit1
    // /// </summary>
    public string ResultPerUnitText1
        {
            get
            {
                return this.resultPerUnitText1;
            }

            set
            {
                this.resultPerUnitText1 = value;
                this.RaisePropertyChanged("ResultPerUnitText1");
            }
        }

    // /// <summary>
    // /// Gets or sets ResultPerUnit2
    // /// </summary>
    public string ResultPerUnitText2
        {
            get
            {
                return this.resultPerUnitText2;
            }

            set
            {
                this.resultPerUnitText2 = value;
                this.RaisePropertyChanged("ResultPerUnitText2");
            }
        }

    // /// <summary>
    // /// Gets or sets SelectedSolveFor
    // /// </summary>
    public LookupValue SelectedSolveFor
        {
            get
            {
                return this.selectedSolveFor;
            }

            set
            {
                // Changing the mode here leaves IsSelectedDose and the other mode flags, the
                // result slots and the visibility flags untouched. Code that switches modes has to
                // update them itself.
                this.selectedSolveFor = value;
                this.RaisePropertyChanged("SelectedSolveFor");
            }
        }

    public string Weight
        {
            get
            {
                return this.weight;
            }

            set
            {
                // Stored as typed text without parsing, and the same holds for every string input
                // in this class. Null, empty or non-numeric text is kept as is, and converting to
                // a number falls to whoever reads the value.
                this.weight = value;
                this.RaisePropertyChanged("Weight");
            }
        }


public ObservableCollection<object> WeightType
        {
            get
            {
                return this.weightType;
            }

            set
            {
                this.weightType = value;
                this.RaisePropertyChanged("WeightType");
            }
        }

    // /// <summary>
    // /// Gets or sets SelectedWeightType
    // /// </summary>
    public LookupValue SelectedWeightType
        {
            get
            {
                return this.selectedWeightType;
            }
            set
            {
                this.selectedWeightType = value;
                this.RaisePropertyChanged("SelectedWeightType");
            }
        }


        public ObservableCollection<object> DoseUnitForConcentration
        {
            get
            {
                return this.doseUnitForConcentration;
            }

            set
            {
                this.doseUnitForConcentration = value;
                this.RaisePropertyChanged("DoseUnitForConcentration");
            }
        }

        public LookupValue SelectedDoseUnitForIVDripSet
        {
            get
            {
                return this.selectedDoseUnitForIVDripSet;
            }
            set
            {
                // Expected to hold one of the ml or liters items from DoseUnitForIVDripSet. Being
                // typed LookupValue, it cannot be assigned directly from the object-typed list
                // without a cast.
                this.selectedDoseUnitForIVDripSet = value;
                this.RaisePropertyChanged("SelectedDoseUnitForIVDripSet");
            }
        }

        public ObservableCollection<object> DoseUnitForIVDripSet
        {
            get
            {
                return this.doseUnitForIVDripSet;
            }

            set
            {
                this.doseUnitForIVDripSet = value;
                this.RaisePropertyChanged("DoseUnitForIVDripSet");
            }
        }

        public ObservableCollection<object> WeightUnit
        {
            get
            {
                return this.weightUnit;
            }

            set
            {
                this.weightUnit = value;
                this.RaisePropertyChanged("WeightUnit");
            }
        }


    // /// <summary>
    // /// Gets or sets DosePerUnitValue
    // /// </summary>
    public string SelectedDosePerUnitValue
        {
            get
            {
                return this.selectedDosePerUnitValue;
            }

            set
            {
                // The numeric text and the SelectedDosePerUnit unit are set independently, so a
                // value can exist with no unit chosen, or the other way round.
                this.selectedDosePerUnitValue = value;
                this.RaisePropertyChanged("SelectedDosePerUnitValue");
            }
        }

    public LookupValue SelectedDosePerUnit
        {
            get
            {
                return this.selectedDosePerUnit;
            }
            set
            {
                this.selectedDosePerUnit = value;
                this.RaisePropertyChanged("SelectedDosePerUnit");
            }
        }

        public ObservableCollection<object> DosePerUnit
        {
            get
            {
                return this.dosePerUnit;
            }

            set
            {
                this.dosePerUnit = value;
                this.RaisePropertyChanged("DosePerUnit");
            }
        }

        public ObservableCollection<object> ConcentrationUnit
        {
            get
            {
                return this.concentrationUnit;
            }

            set
            {
                this.concentrationUnit = value;
                this.RaisePropertyChanged("ConcentrationUnit");
            }
        }

    public string ConcentrationValue
        {
            get
            {
                return this.concentrationValue;
            }
            set
            {
                // Paired with SelectedConcentrationUnit, while SelectedConcentrationPerUnitValue
                // and SelectedConcentrationPerUnit make up the other side of the ratio. Each of
                // the four is set independently.
                this.concentrationValue = value;
                this.RaisePropertyChanged("ConcentrationValue");
            }
        }

    public LookupValue SelectedConcentrationUnit
        {
            get
            {
                return this.selectedConcentrationUnit;
            }
            set
            {
                this.selectedConcentrationUnit = value;
                this.RaisePropertyChanged("SelectedConcentrationUnit");
            }
        }

        public string SelectedConcentrationPerUnitValue
        {
            get
            {
                return this.selectedConcentrationPerUnitValue;
            }
            set
            {
                this.selectedConcentrationPerUnitValue = value;
                this.RaisePropertyChanged("SelectedConcentrationPerUnitValue");
            }
        }

        public LookupValue SelectedConcentrationPerUnit
        {
            get
            {
                return this.selectedConcentrationPerUnit;
            }
            set
            {
                this.selectedConcentrationPerUnit = value;
                this.RaisePropertyChanged("SelectedConcentrationPerUnit");
            }
        }

        public ObservableCollection<object> ConcentrationPerUnit
        {
            get
            {
                return this.concentrationPerUnit;
            }

            set
            {
                this.concentrationPerUnit = value;
                this.RaisePropertyChanged("ConcentrationPerUnit");
            }
        }



        // /// <summary>
        // /// Gets or sets IVDripSetValue
        // /// </summary>
    public string IVDripSetValue
        {
            get
            {
                return this.ivDripSetValue;
            }

            set
            {
                // IVDripSetValue and IVDripSetPerValue are two independent text parts.
                // DoseUnitForIVDripSet supplies the volume unit choices alongside them.
                this.ivDripSetValue = value;
                this.RaisePropertyChanged("IVDripSetValue");
            }
        }

    // /// <summary>
    // /// Gets or sets IVDripSetPerValue
    // /// </summary>
    public string IVDripSetPerValue
        {
            get
            {
                return this.ivDripSetPerValue;
            }

            set
            {
                this.ivDripSetPerValue = value;
                this.RaisePropertyChanged("IVDripSetPerValue");
            }
        }

    // /// <summary>
    // /// Gets or sets EnableConcentration
    // /// </summary>
    public bool EnableConcentration
        {
            get
            {
                return this.enableConcentration;
            }
            set
            {
                // Only stores the flag. It does not show or hide the concentration section, which
                // IsConcentrationVisible controls separately.
                this.enableConcentration = value;
                this.RaisePropertyChanged("EnableConcentration");
            }
        }
        public bool IsConcentrationVisible
        {
            get
            {
                return this.isConcentrationVisible;
            }
            set
            {
                this.isConcentrationVisible = value;
                this.RaisePropertyChanged("IsConcentrationVisible");
            }
        }

    // /// <summary>
    // /// Gets or sets EnableIVDripSet
    // /// </summary>
    public bool EnableIVDripSet
        {
            get
            {
                return this.enableIVDripSet;
            }
            set
            {
                this.enableIVDripSet = value;
                this.RaisePropertyChanged("EnableIVDripSet");
            }
        }
        public bool IsIVDripSetVisible
        {
            get
            {
                return this.isIVDripSetVisible;
            }
            set
            {
                this.isIVDripSetVisible = value;
                this.RaisePropertyChanged("IsIVDripSetVisible");
            }
        }

    // /// <summary>
    // /// Gets or sets command for calculate button click
    // /// </summary>
    public ICommand CalculateCommand
        {
            get
            {
                return this.calculateCommand;
            }
            set
            {
                // The commands start null and are assigned from outside the class. Unlike the
                // auto-property commands in BroselowToolViewModel, these setters call
                // RaisePropertyChanged, so a late assignment is announced the same way as other
                // state.
                this.calculateCommand = value;
                this.RaisePropertyChanged("CalculateCommand");
            }
        }

    // /// <summary>
    // /// Gets or sets command for Clear button click
    // /// </summary>
    public ICommand ClearFieldsCommand
        {
            get
            {
                return this.clearFieldsCommand;
            }
            set
            {
                this.clearFieldsCommand = value;
                this.RaisePropertyChanged("ClearFieldsCommand");
            }
        }

        public ICommand UseThisDoseCommand
        {
            get
            {
                return this.useThisDoseCommand;
            }
            set
            {
                this.useThisDoseCommand = value;
                this.RaisePropertyChanged("UseThisDoseCommand");
            }
        }
        public string ResultValue
        {
            get
            {
                return this.resultValue;
            }

            set
            {
                // The first slot's value text. It is held as a string, so any rounding or
                // formatting must be applied before it is assigned.
                this.resultValue = value;
                this.RaisePropertyChanged("ResultValue");
            }
        }
        public string ResultValue1
        {
            get
            {
                return this.resultValue1;
            }

            set
            {
                this.resultValue1 = value;
                this.RaisePropertyChanged("ResultValue1");
            }
        }
        public string ResultValue2
        {
            get
            {
                return this.resultValue2;
            }

            set
            {
                this.resultValue2 = value;
                this.RaisePropertyChanged("ResultValue2");
            }
        }


        public bool IsUseThisDoseVisible
        {
            get
            {
                return this.isUseThisDoseVisible;
            }
            set
            {
                // This flag is independent of UseThisDoseCommand. Hiding the button here does not
                // change whether the command can execute.
                this.isUseThisDoseVisible = value;
                this.RaisePropertyChanged("IsUseThisDoseVisible");
            }
        }

        public bool IsConcentrationForDoseVisible
        {
            get
            {
                return this.isConcentrationForDoseVisible;
            }
            set
            {
                // Separate from IsConcentrationVisible, so the concentration inputs for the dose
                // modes can be shown or hidden without affecting the general concentration
                // section.
                this.isConcentrationForDoseVisible = value;
                this.RaisePropertyChanged("IsConcentrationForDoseVisible");
            }
        }

        public bool IsSelectedDose
        {
            get
            {
                return this.isSelectedDose;
            }
            set
            {
                // The five IsSelected flags line up with the five SolveForList entries in name
                // only. They are independent bools, and nothing here keeps exactly one of them
                // true or ties them to SelectedSolveFor.
                this.isSelectedDose = value;
                this.RaisePropertyChanged("IsSelectedDose");
            }
        }
        public string SelectedDoseUnitValue
        {
            get
            {
                return this.selectedDoseUnitValue;
            }
            set
            {
                this.selectedDoseUnitValue = value;
                this.RaisePropertyChanged("SelectedDoseUnitValue");
            }
        }
        public string VolumeOnHand
        {
            get
            {
                return this.volumeOnHand;
            }
            set
            {
                // VolumeOnHand and DoseVolume are raw text like the other inputs. Clearing the
                // form means resetting each one, since no method in this class resets fields.
                this.volumeOnHand = value;
                this.RaisePropertyChanged("VolumeOnHand");
            }
        }
        public string DoseVolume
        {
            get
            {
                return this.doseVolume;
            }
            set
            {
                this.doseVolume = value;
                this.RaisePropertyChanged("DoseVolume");
            }
        }

        public LookupValue SelectedDoseUnitForConcentration
        {
            get
            {
                return this.selectedDoseUnitForConcentration;
            }
            set
            {
                this.selectedDoseUnitForConcentration = value;
                this.RaisePropertyChanged("SelectedDoseUnitForConcentration");
            }
        }
        public bool IsSelectDoseWeightBased
        {
            get
            {
                return this.isSelectDoseWeightBased;
            }
            set
            {
                this.isSelectDoseWeightBased = value;
                this.RaisePropertyChanged("IsSelectDoseWeightBased");
            }
        }
        public string DoseDesired
        {
            get
            {
                return this.doseDesired;
            }
            set
            {
                // Paired with SelectedUnitForDoseDesired, which is a LookupValue chosen
                // independently of this text.
                this.doseDesired = value;
                this.RaisePropertyChanged("DoseDesired");
            }
        }
        public LookupValue SelectedUnitForDoseDesired
        {
            get
            {
                return this.selectedUnitForDoseDesired;
            }
            set
            {
                this.selectedUnitForDoseDesired = value;
                this.RaisePropertyChanged("SelectedUnitForDoseDesired");
            }
        }
        public string DoseWeight
        {
            get
            {
                return this.doseWeight;
            }
            set
            {
                // A separate weight input from Weight, with its own unit in SelectedWeightUnit.
                // Setting one weight property does not copy its value to the other.
                this.doseWeight = value;
                this.RaisePropertyChanged("DoseWeight");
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

        public bool IsSelectedInfusion
        {
            get
            {
                return this.isSelectedInfusion;
            }
            set
            {
                this.isSelectedInfusion = value;
                this.RaisePropertyChanged("IsSelectedInfusion");
            }
        }
        public string OverTime
        {
            get
            {
                return this.overTime;
            }
            set
            {
                // Raw text for a duration. Its unit is not stored alongside it in this class.
                this.overTime = value;
                this.RaisePropertyChanged("OverTime");
            }
        }

        public bool IsSelectedInfusionWeigthBased
        {
            get
            {
                return this.isSelectedInfusionWeigthBased;
            }
            set
            {
                this.isSelectedInfusionWeigthBased = value;
                this.RaisePropertyChanged("IsSelectedInfusionWeigthBased");
            }
        }

        public bool IsSelectedDrips
        {
            get
            {
                return this.isSelectedDrips;
            }
            set
            {
                this.isSelectedDrips = value;
                this.RaisePropertyChanged("IsSelectedDrips");
            }
        }
        public string DripsKnowValue
        {
            get
            {
                return this.dripsKnowValue;
            }
            set
            {
                // The drip inputs (DripsKnowValue, DripsTime and Dripfactor) are three independent
                // strings. No drip result is derived from them here.
                this.dripsKnowValue = value;
                this.RaisePropertyChanged("DripsKnowValue");
            }
        }

        public string DripsTime
        {
            get
            {
                return this.dripsTime;
            }
            set
            {
                this.dripsTime = value;
                this.RaisePropertyChanged("DripsTime");
            }
        }

        public string Dripfactor
        {
            get
            {
                return this.dripfactor;
            }
            set
            {
                this.dripfactor = value;
                this.RaisePropertyChanged("Dripfactor");
            }
        }

        public bool ResultValueVisibility
        {
            get
            {
                return this.resultValueVisibility;
            }
            set
            {
                // The visibility flags are bool rather than the WPF Visibility type, so a binding
                // that drives an element's Visibility needs a converter.
                this.resultValueVisibility = value;
                this.RaisePropertyChanged("ResultValueVisibility");
            }
        }

        public bool ResultValue1Visibility
        {
            get
            {
                return this.resultValue1Visibility;
            }
            set
            {
                this.resultValue1Visibility = value;
                this.RaisePropertyChanged("ResultValue1Visibility");
            }
        }

        public bool ResultValue2Visibility
        {
            get
            {
                return this.resultValue2Visibility;
            }
            set
            {
                this.resultValue2Visibility = value;
                this.RaisePropertyChanged("ResultValue2Visibility");
            }
        }

        public bool ResultUnitTextVisibility
        {
            get
            {
                return this.resultUnitTextVisibility;
            }
            set
            {
                this.resultUnitTextVisibility = value;
                this.RaisePropertyChanged("ResultUnitTextVisibility");
            }
        }

        public bool ResultUnitText1Visibility
        {
            get
            {
                return this.resultUnitText1Visibility;
            }
            set
            {
                this.resultUnitText1Visibility = value;
                this.RaisePropertyChanged("ResultUnitText1Visibility");
            }
        }

        public bool ResultUnitText2Visibility
        {
            get
            {
                return this.resultUnitText2Visibility;
            }
            set
            {
                this.resultUnitText2Visibility = value;
                this.RaisePropertyChanged("ResultUnitText2Visibility");
            }
        }

        public bool PerTextVisibility
        {
            get
            {
                return this.perTextVisibility;
            }
            set
            {
                // The PerText flags are separate from the ResultPerUnitText flags, so a caller
                // showing a per-unit result usually sets both flags of a slot.
                this.perTextVisibility = value;
                this.RaisePropertyChanged("PerTextVisibility");
            }
        }

        public bool PerText1Visibility
        {
            get
            {
                return this.perText1Visibility;
            }
            set
            {
                this.perText1Visibility = value;
                this.RaisePropertyChanged("PerText1Visibility");
            }
        }

        public bool PerText2Visibility
        {
            get
            {
                return this.perText2Visibility;
            }
            set
            {
                this.perText2Visibility = value;
                this.RaisePropertyChanged("PerText2Visibility");
            }
        }

        public bool ResultPerUnitTextVisibility
        {
            get
            {
                return this.resultPerUnitTextVisibility;
            }
            set
            {
                this.resultPerUnitTextVisibility = value;
                this.RaisePropertyChanged("ResultPerUnitTextVisibility");
            }
        }

        public bool ResultPerUnitText1Visibility
        {
            get
            {
                return this.resultPerUnitText1Visibility;
            }
            set
            {
                this.resultPerUnitText1Visibility = value;
                this.RaisePropertyChanged("ResultPerUnitText1Visibility");
            }
        }

        public bool ResultPerUnitText2Visibility
        {
            get
            {
                return this.resultPerUnitText2Visibility;
            }
            set
            {
                this.resultPerUnitText2Visibility = value;
                this.RaisePropertyChanged("ResultPerUnitText2Visibility");
            }
        }
    }
}
