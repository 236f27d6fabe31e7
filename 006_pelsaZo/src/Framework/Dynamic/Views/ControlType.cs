/*
 * Lists the kinds of control a dynamic field can be drawn as. DynamicControlData keeps one of
 * these in DynamicControlDataType.
 */
namespace pelsaZo.Framework.Dynamic.Views
{
    /// <summary>
    /// Members take implicit integer values from 0 in the order written. Inserting or reordering a
    /// member shifts the number of every member after it.
    /// </summary>
    public enum ControlType
    {
        BuilderPropertyRepeaterControl,
        ButtonBorderControl,
        ReportTemplateControl,
        ButtonControl,
        CheckBoxControl,
        CheckBoxPertinentNegative,
        ComboBoxPertinentNegativeControl,
        ComboBoxControl,
        DatePickerControl,
        TextBlockControl,
        RadioButtonControl,
        RadioButtonPertinentNegativeControl,
        AutocompleteTextBoxControl,
        SearchControl,
        NumericTextBoxControl,
        ValidatingTextBoxControl,
        CustomControl,
        CustomPertinentNegativeControl,
        MultipleTextBoxControl,
        MultipleSelectControl,
        MultipleAutocompleteTextbox,
        UnitWithTextBoxControl,
        ConsoleControl,
        TimerControl,
        VialControl,
        RecommendationsControl,
        MultipleValidatingTextboxControl,
        UpDownControl,
        DateTimePickerControl,
        MultipleSelectTextBoxControl,
        EmptyControl,
        CloseControl,
		AutoIncrementTextBoxControl
    }
}
