/*
 * Lists the kinds of control a dynamic view can show.
 */
namespace pelsaZo.Framework.Dynamic.Views {
    public enum ControlType {
        TextBox,
        ComboBox,
        ListBox,
        CheckBox,
        CompositeControl,
        DateTime,
        UnitControl,
        Button,
        Divider,
        Space,
        TextBlock,
        /// <summary>
        /// Pinned to 12, so 11 is unused and the members below take 13 through 18.
        /// </summary>
        RadioButton = 12,
        MultipleSelectionTextBox,
        TextBoxLabel,
        AutoCompleteComboBox,
        MultipleSelectionGridBox,
        PertinentSingleSelect,
        PertinentGridButton
    }
}
