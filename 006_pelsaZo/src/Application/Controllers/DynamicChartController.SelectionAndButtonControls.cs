/*
 * Builds lists of DynamicControlData from the "Control" children of every "Controls" element under
 * a given XML element, with one method for each control kind. Each method matches the Type
 * attribute after lower-casing it and copies attributes into the data object. Each method
 * materializes its query with ToList. The button builders attach RelayCommands that call
 * OnButtonClick, OnCommandButtonClick, ActionCommand or ShowHistory. Action buttons whose quick
 * action is found also look up quick action details and start a one-second timer that refreshes
 * them through UpdateTimeSince. Those timers are shared controller state, held in
 * _actionButtonTimers until Dispose(true) releases them.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Base dynmaic chart controller class creates dynamic chart controls from a given xml
    /// </summary>
    /// <typeparam name="T">This will be type of the view model object which contains the 
    /// properties related to the dynamic views</typeparam>
    /// <typeparam name="TView">This will be view type.</typeparam>
    public abstract partial class DynamicChartController<T, TView> : Controller
        where TView : IView
        where T : BaseViewModel<TView>
    {
        #region Private Members

        /// <summary>
        /// Keeps every action button timer referenced so each keeps firing.
        /// </summary>
        private readonly List<Timer> _actionButtonTimers = new List<Timer>();

        /// <summary>
        /// Gets the multi select text box controls.
        /// </summary>
        /// <param name="s">The xml element.</param>
        /// <param name="dataSource">The data source object.</param>
        /// <returns>List of dynamic control data.</returns>
        private static List<DynamicControlData> GetMultiSelectTextBoxControls(XElement s, object dataSource)
        {

            // Matches Type "MultipleSelectionTextBox" in any letter case. LabelLocation, Label,
            // Ordinal, Table, Column, Lookup and Type are read through .Value, so a control
            // without one of them throws a NullReferenceException when ToList runs. Int32.Parse
            // throws a FormatException on non-numeric text. For Table="Vitals" and Column="Pulse",
            // DataSourcePath becomes "Tables.Vitals.PulseVALUE". IsReadOnly is true when the
            // attribute is absent, and user entry is false when its attribute is absent.
            // Boolean.Parse takes "true" or "false" in any case and throws on anything else. Only
            // this builder copies the static _emsproceduretext into each item.
            var result = s.Elements("Controls")
                .SelectMany(cs => cs.Elements("Control"))
                .Where(c => c.Attribute("Type").Value.ToLower() == "multipleselectiontextbox")
                .Select(c => new DynamicControlData
                {
                    InternalLabelLocation = Int32.Parse(c.Attribute("LabelLocation").Value),
                    Label = c.Attribute("Label").Value,
                    LabelType = GetLabeType(c.Attribute("LabelType")),
                    DynamicControlDataType = ControlType.MultipleSelectionTextBox,
                    ControlStyle = GetAttributeValue(c, "ControlStyle"),
                    ButtonLabelStyle = GetAttributeValue(c, "ButtonLabelStyle"),
                    Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                    FieldLength = GetAttributeValue(c, "FieldLength"),
                    ValidationType = GetAttributeValue(c, "ValidationType"),
                    TableName = GetAttributeValue(c, "Table"),
                    DataSource = dataSource,
                    DataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("Column").Value + "VALUE",
                    Lookup = c.Attribute("Lookup").Value.ToUpper(),
                    ColumnName = c.Attribute("Column").Value,
                    ControlWidth = GetAttributeValue(c, "ControlWidth"),
                    MultipleTextBoxTextColumn = GetAttributeValue(c, "MultipleTextBoxTextColumn"),
                    PopupDisplayName = GetAttributeValue(c, "PopUpDisplayName"),
                    VisibleCollapsedPath = GetAttributeValue(c, "VisibleCollapsedPath"),
                    EnableDisablePath = GetAttributeValue(c, "EnableDisablePath"),
                    VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                    HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath"),
                    IsReadOnly = c.Attribute("IsReadOnly") == null ? true : Boolean.Parse(c.Attribute("IsReadOnly").Value),
                    IsUserEntryAllowedForMultiselectTextbox = c.Attribute("IsUserEntryAllowedForMultiselectTextbox") == null ? false : Boolean.Parse(c.Attribute("IsUserEntryAllowedForMultiselectTextbox").Value),
                    IsPertinentNegative = GetAttributeValue(c, "IsPertinentNegative"),
                    EMSProcedure = _emsproceduretext
                });
            // ToList runs the query once, so parse errors surface here and callers get a fixed
            // list instead of a query that would create new objects on every enumeration.
            return result.ToList();
        }

        /// <summary>
        /// Gets the multi select grid box controls.
        /// </summary>
        /// <param name="s">The xml element.</param>
        /// <param name="dataSource">The data source object.</param>
        /// <returns>List of dynamic control data.</returns>
        private static List<DynamicControlData> GetMultiSelectGridBoxControls(XElement s, object dataSource)
        {

            // Same mapping as the multi-select text box, with Type "MultipleSelectionGridBox". It
            // also copies DefaultValue, but does not set EnableDisablePath or EMSProcedure. The
            // same attributes are required, and the same defaults apply to IsReadOnly and user
            // entry.
            var result = s.Elements("Controls")
                .SelectMany(cs => cs.Elements("Control"))
                .Where(c => c.Attribute("Type").Value.ToLower() == "multipleselectiongridbox")
                .Select(c => new DynamicControlData
                {
                    InternalLabelLocation = Int32.Parse(c.Attribute("LabelLocation").Value),
                    Label = c.Attribute("Label").Value,
                    LabelType = GetLabeType(c.Attribute("LabelType")),
                    DynamicControlDataType = ControlType.MultipleSelectionGridBox,
                    ControlStyle = GetAttributeValue(c, "ControlStyle"),
                    ButtonLabelStyle = GetAttributeValue(c, "ButtonLabelStyle"),
                    Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                    FieldLength = GetAttributeValue(c, "FieldLength"),
                    ValidationType = GetAttributeValue(c, "ValidationType"),
                    TableName = GetAttributeValue(c, "Table"),
                    DataSource = dataSource,
                    DataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("Column").Value + "VALUE",
                    Lookup = c.Attribute("Lookup").Value.ToUpper(),
                    ColumnName = c.Attribute("Column").Value,
                    ControlWidth = GetAttributeValue(c, "ControlWidth"),
                    MultipleTextBoxTextColumn = GetAttributeValue(c, "MultipleTextBoxTextColumn"),
                    PopupDisplayName = GetAttributeValue(c, "PopUpDisplayName"),
                    VisibleCollapsedPath = GetAttributeValue(c, "VisibleCollapsedPath"),
                    VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                    HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath"),
                    IsReadOnly = c.Attribute("IsReadOnly") == null ? true : Boolean.Parse(c.Attribute("IsReadOnly").Value),
                    IsUserEntryAllowedForMultiselectTextbox = c.Attribute("IsUserEntryAllowedForMultiselectTextbox") == null ? false : Boolean.Parse(c.Attribute("IsUserEntryAllowedForMultiselectTextbox").Value),
                    IsPertinentNegative = GetAttributeValue(c, "IsPertinentNegative"),
                    DefaultValue = GetAttributeValue(c, "DefaultValue")
                });
            // Materializes the grid box list, so any missing required attribute throws here and
            // not later when the list is read.
            return result.ToList();
        }

        /// <summary>
        /// Gets the pertinent grid button.
        /// </summary>
        /// <param name="s">The XElement.</param>
        /// <param name="dataSource">The data source object.</param>
        /// <returns>List of dynamic control data</returns>
        private static List<DynamicControlData> GetPertinentGridButtonControls(XElement s, object dataSource)
        {
            // Matches Type "PertinentGridButton". It uses the same required attributes and the
            // same "Tables.{Table}.{Column}VALUE" path as the selection boxes, and IsReadOnly
            // defaults to true. It sets neither user entry, IsPertinentNegative nor DefaultValue,
            // so those keep whatever DynamicControlData gives them.
            var result = s.Elements("Controls")
                .SelectMany(cs => cs.Elements("Control"))
                .Where(c => c.Attribute("Type").Value.ToLower() == "pertinentgridbutton")
                .Select(c => new DynamicControlData
                {
                    InternalLabelLocation = Int32.Parse(c.Attribute("LabelLocation").Value),
                    Label = c.Attribute("Label").Value,
                    LabelType = GetLabeType(c.Attribute("LabelType")),
                    DynamicControlDataType = ControlType.PertinentGridButton,
                    ControlStyle = GetAttributeValue(c, "ControlStyle"),
                    ButtonLabelStyle = GetAttributeValue(c, "ButtonLabelStyle"),
                    Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                    FieldLength = GetAttributeValue(c, "FieldLength"),
                    ValidationType = GetAttributeValue(c, "ValidationType"),
                    TableName = GetAttributeValue(c, "Table"),
                    DataSource = dataSource,
                    DataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("Column").Value + "VALUE",
                    Lookup = c.Attribute("Lookup").Value.ToUpper(),
                    ColumnName = c.Attribute("Column").Value,
                    ControlWidth = GetAttributeValue(c, "ControlWidth"),
                    MultipleTextBoxTextColumn = GetAttributeValue(c, "MultipleTextBoxTextColumn"),
                    PopupDisplayName = GetAttributeValue(c, "PopUpDisplayName"),
                    VisibleCollapsedPath = GetAttributeValue(c, "VisibleCollapsedPath"),
                    VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                    HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath"),
                    IsReadOnly = c.Attribute("IsReadOnly") == null ? true : Boolean.Parse(c.Attribute("IsReadOnly").Value)
                });
            // Returns a materialized list, one item per matching control, or an empty list when
            // none match.
            return result.ToList();

        }

        /// <summary>
        /// Gets the button controls.
        /// </summary>
        /// <param name="s">The XElement.</param>
        /// <param name="dataSource">The data source object.</param>
        /// <returns>List of dynamic control data</returns>
        private List<DynamicControlData> GetButtonControl(XElement s, object dataSource)
        {
            // Instance method, because the command closure calls OnButtonClick on this controller.
            // ControlStyle, ButtonContent, LabelLocation and Ordinal are required here, while
            // other attributes go through GetAttributeValue. The lambda captures the XElement, so
            // ButtonContent is read again on each click and passed as the button's identity.
            var result = s.Elements("Controls")
                .SelectMany(cs => cs.Elements("Control"))
                .Where(c => c.Attribute("Type").Value.ToLower() == "button")
                .Select(c => new DynamicControlData
                {
                    InternalLabelLocation = Int32.Parse(c.Attribute("LabelLocation").Value),
                    DataSource = dataSource,
                    DynamicControlDataType = ControlType.Button,
                    ControlStyle = c.Attribute("ControlStyle").Value,
                    Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                    ButtonContent = c.Attribute("ButtonContent").Value,
                    EnableDisablePath = GetAttributeValue(c, "EnableDisablePath"),
                    ControlWidth = GetAttributeValue(c, "ControlWidth"),
                    Command = new RelayCommand<object>(o => OnButtonClick(c.Attribute("ButtonContent").Value)),
                    VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                    HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath")
                });
            // The RelayCommands in this list keep the controller and the XML elements referenced
            // for as long as the list lives.
            return result.ToList();
        }

        /// <summary>
        /// Gets the command button control.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="dataSource">The data source.</param>
        /// <returns></returns>
        private List<DynamicControlData> GetCommandButtonControl(XElement s, object dataSource)
        {
            // Like GetButtonControl, but a click calls OnCommandButtonClick with the Command
            // attribute. That attribute is read only when the command runs, so a control without
            // it builds without error and throws a NullReferenceException on the first click.
            var result = s.Elements("Controls")
                .SelectMany(cs => cs.Elements("Control"))
                .Where(c => c.Attribute("Type").Value.ToLower() == "commandbutton")
                .Select(c => new DynamicControlData
                {
                    InternalLabelLocation = Int32.Parse(c.Attribute("LabelLocation").Value),
                    DataSource = dataSource,
                    DynamicControlDataType = ControlType.Button,
                    ControlStyle = c.Attribute("ControlStyle").Value,
                    Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                    ButtonContent = c.Attribute("ButtonContent").Value,
                    EnableDisablePath = GetAttributeValue(c, "EnableDisablePath"),
                    ControlWidth = GetAttributeValue(c, "ControlWidth"),
                    Command = new RelayCommand<object>(o => OnCommandButtonClick(c.Attribute("Command").Value)),
                    VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                    HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath")
                });
            // Command buttons use ControlType.Button too, so later code tells them apart only by
            // their Command delegate.
            return result.ToList();
        }

        /// <summary>
        /// Get the action buttons
        /// </summary>
        /// <param name="s">The XElement.</param>
        /// <param name="dataSource">The data source object.</param>
        /// <returns></returns>
        private List<DynamicControlData> GetActionButtonControl(XElement s, object dataSource)
        {

            // The Command attribute is required for every action button. CategoryID and
            // QuickActionID are read only when Command is exactly "QUICKACTIONCOMMAND"
            // (case-sensitive); otherwise both become "0". No label, ButtonContent or ControlWidth
            // is read for this kind.
            var result = s.Elements("Controls")
                .SelectMany(cs => cs.Elements("Control"))
                .Where(c => c.Attribute("Type").Value.ToLower() == "actionbutton")
                .Select(c => new DynamicControlData
                {
                    InternalLabelLocation = Int32.Parse(c.Attribute("LabelLocation").Value),
                    DataSource = dataSource,
                    DynamicControlDataType = ControlType.Button,
                    ControlStyle = c.Attribute("ControlStyle").Value,
                    Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                    EnableDisablePath = GetAttributeValue(c, "EnableDisablePath"),
                    VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                    HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath"),
                    CategoryID = c.Attribute("Command").Value == "QUICKACTIONCOMMAND" ? GetAttributeValue(c, "CategoryID") : "0",
                    QuickActionID = c.Attribute("Command").Value == "QUICKACTIONCOMMAND" ? GetAttributeValue(c, "QuickActionID") : "0"
                });
            // Materialized before the loop so the commands, titles and timers are attached to the
            // same objects that are returned. Enumerating the lazy query again would build fresh
            // objects without them.
            var actionButtonControls = result.ToList();
            // Each pass sets up one button. The foreach variable is a new variable on each pass,
            // so each lambda below captures its own item.
            foreach (var item in actionButtonControls)
            {
                // The command passes the DynamicControlData item, not the XML element, to
                // ActionCommand.
                item.ActionClicked = new RelayCommand<object>(o => ActionCommand(item));
                // ShowHistory likewise receives the item the button belongs to.
                item.ShowHistory = new RelayCommand<object>(o => ShowHistory(item));
                // QuickActionID is converted to decimal, so a non-quick-action button asks for ID
                // 0 and a non-numeric ID throws a FormatException. Only the first record returned
                // for this ID and ChartDetails.PRID is used.
                var quickActionDetails = QuickActionService.GetQuickActionDetailsByID(Convert.ToDecimal(item.QuickActionID), ChartDetails.PRID).FirstOrDefault();
                // With no matching record, the button keeps its default titles and gets no timer.
                if (quickActionDetails != null)
                {
                    // Copies the display fields from the found record onto the button.
                    item.MajorTitle = quickActionDetails.MajorTitle;
                    item.MinorTitle = quickActionDetails.MinorTitle;
                    item.TimeLast = quickActionDetails.TimeLast;
                    item.ProcCount = quickActionDetails.ProcCount;
                    item.ProcedureCategory = quickActionDetails.ProcedureCategory;
                    // ProcedureAction takes MajorTitle, the same value as item.MajorTitle above.
                    item.ProcedureAction = quickActionDetails.MajorTitle;
                    // Each button whose quick action is found gets a timer that calls
                    // UpdateTimeSince with that button as state. The first call comes after one
                    // second and then every second, on a thread pool thread. The same field
                    // receives a new timer on each pass, and every timer is also kept in a list.
                    _threadTimer = new Timer(new TimerCallback(UpdateTimeSince), item, 1000, 1000);
                    // The list holds every timer, including those whose field value was later
                    // replaced, so Dispose can stop them all.
                    _actionButtonTimers.Add(_threadTimer);
                    // Called once on the current thread so the time-since value is filled in at
                    // once, without waiting for the timer's first one-second tick.
                    UpdateTimeSince(item);

                }
            }
            // Returns the same objects that were wired above, in document order.
            return actionButtonControls;

        }

        /// <summary>
        /// Stops the action button timers when the chart closes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Timers are released only on an explicit Dispose. When disposing is false they are
            // left alone.
            if (disposing)
            {
                // Disposing each timer stops further scheduling. A callback already queued on the
                // thread pool can still run once after this.
                _actionButtonTimers.ForEach(t => t.Dispose());
                // Clearing drops the references, so a second Dispose call finds an empty list.
                _actionButtonTimers.Clear();
            }
            // The base controller's dispose runs whether or not timers were released.
            base.Dispose(disposing);
        }
        /// <summary>
        /// Gets the check box controls.
        /// </summary>
        /// <param name="s">The XElement.</param>
        /// <param name="dataSource">The data source object.</param>
        /// <returns>List of dynamic control data</returns>
        private static List<DynamicControlData> GetCheckBox(XElement s, object dataSource)
        {

            // Matches Type "CheckBox". Label, Table, Column, ControlStyle and Ordinal are
            // required, and LabelLocation is not read for check boxes. The checked and enabled
            // states are copied as raw attribute strings and not parsed here.
            var result = s.Elements("Controls")
                .SelectMany(cs => cs.Elements("Control"))
                .Where(c => c.Attribute("Type").Value.ToLower() == "checkbox")
                .Select(c => new DynamicControlData
                {
                    Label = c.Attribute("Label").Value,
                    DataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("Column").Value + "VALUE",
                    DataSource = dataSource,
                    TableName = c.Attribute("Table").Value,
                    ColumnName = c.Attribute("Column").Value,
                    DynamicControlDataType = ControlType.CheckBox,
                    ControlStyle = c.Attribute("ControlStyle").Value,
                    Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                    CheckBoxContent = GetAttributeValue(c, "CheckBoxContent"),
                    IsCheckBoxChecked = GetAttributeValue(c, "IsCheckBoxChecked"),
                    IsCheckBoxEnabled = GetAttributeValue(c, "IsCheckBoxEnabled")
                });
            // Returns one item per check box control, or an empty list when none match.
            return result.ToList();

        }

        /// <summary>
        /// Gets the radio button controls.
        /// </summary>
        /// <param name="s">The XElement.</param>
        /// <param name="dataSource">The data source object.</param>
        /// <returns>
        /// List of dynamic control data</returns>
        private static List<DynamicControlData> GetRadioButton(XElement s, object dataSource)
        {
            // Matches Type "RadioButton". ButtonLabelStyle and Isboolean are required here,
            // besides the usual label, table, column, lookup and ordinal attributes.
            // IsRadioButtonChecked is set only when Isboolean is exactly "true"; "True" or "TRUE"
            // give false, since this comparison is case-sensitive.
            var result = s.Elements("Controls")
                .SelectMany(cs => cs.Elements("Control"))
                .Where(c => c.Attribute("Type").Value.ToLower() == "radiobutton")
                .Select(c => new DynamicControlData
                {
                    InternalLabelLocation = Int32.Parse(c.Attribute("LabelLocation").Value),
                    Label = c.Attribute("Label").Value,
                    LabelType = GetLabeType(c.Attribute("LabelType")),
                    DataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("Column").Value + "VALUE",
                    DataSource = dataSource,
                    Lookup = c.Attribute("Lookup").Value.ToUpper(),
                    TableName = c.Attribute("Table").Value,
                    ColumnName = c.Attribute("Column").Value,
                    DynamicControlDataType = ControlType.RadioButton,
                    ButtonLabelStyle = c.Attribute("ButtonLabelStyle").Value,
                    ControlStyle = c.Attribute("ControlStyle").Value,
                    Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                    IsRadioButtonChecked = c.Attribute("Isboolean").Value == "true" ? true : false
                });
            // Materializes the radio buttons so parse errors surface here.
            return result.ToList();

        }

        /// <summary>
        /// Gets the text block controls.
        /// </summary>
        /// <param name="s">The XElement.</param>
        /// <param name="dataSource">The data source object.</param>
        /// <returns>List of dynamic control data</returns>
        private static List<DynamicControlData> GetTextBlockControl(XElement s, object dataSource)
        {
            // Matches Type "TextBlock". Unlike the other bound controls, DataSourcePath has no
            // "VALUE" suffix: Table="Vitals", Column="Pulse" gives "Tables.Vitals.Pulse".
            // TextBlockText, ControlStyle and ButtonLabelStyle are required, and the alignment
            // string is converted by GetHorizontalAlignment.
            var result = s.Elements("Controls")
                .SelectMany(cs => cs.Elements("Control"))
                .Where(c => c.Attribute("Type").Value.ToLower() == "textblock")
                .Select(c => new DynamicControlData
                {
                    InternalLabelLocation = Int32.Parse(c.Attribute("LabelLocation").Value),
                    DataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("Column").Value,
                    DataSource = dataSource,
                    Label = c.Attribute("Label").Value,
                    LabelType = GetLabeType(c.Attribute("LabelType")),
                    TextBlockText = c.Attribute("TextBlockText").Value,
                    DynamicControlDataType = ControlType.TextBlock,
                    ControlStyle = c.Attribute("ControlStyle").Value,
                    ButtonLabelStyle = c.Attribute("ButtonLabelStyle").Value,
                    Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                    VisibleCollapsedPath = GetAttributeValue(c, "VisibleCollapsedPath"),
                    ControlHorizontalAlignment = GetHorizontalAlignment(GetAttributeValue(c, "ControlHorizontalAlignment")),
                    Color = GetAttributeValue(c,"Color"),
                    VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                    HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath")
                });
            // Returns the text blocks in the order they appear in the XML, not sorted by Ordinal.
            return result.ToList();
        }
        #endregion Private Members
    }
}
