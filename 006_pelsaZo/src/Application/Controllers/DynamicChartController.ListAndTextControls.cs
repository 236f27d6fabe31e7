/*
 * Turns the Control elements of a chart layout XML into DynamicControlData descriptors, with one
 * reader per control kind. Every reader walks the same path: the direct Controls children of the
 * element passed in, then their Control children. It keeps those whose lowercased Type attribute
 * equals one fixed keyword and copies attributes onto a new descriptor tagged with the matching
 * ControlType. The readers keep no state of their own and each returns a fresh list, so they can
 * be called in any order and their results merged by the caller. Data-bound readers put the same
 * dataSource reference on each descriptor they build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using pelsaZo.Framework;
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework.Dynamic.Views;

namespace pelsaZo.Application.Controllers
{
    public abstract partial class DynamicChartController<T, TView> : Controller where T : BaseViewModel<TView> where TView : IView
    {
        /// divider control
        private static List<DynamicControlData> GetDividerControl(XElement s)
        {
            // Only direct children are searched, so a Controls element nested deeper under s is
            // not seen. The Type test is equality after ToLower, so "Divider" and "DIVIDER" both
            // match. A Control with no Type attribute makes .Value throw NullReferenceException
            // when the query runs, whichever reader is scanning.
            var dControls = (from cs in s.Elements("Controls")
                             from c in cs.Elements("Control")
                             where c.Attribute("Type").Value.ToLower() == "divider"
                             select new DynamicControlData
                             {
                                 // LabelLocation, Label, ControlStyle and Ordinal are read with
                                 // .Value directly, so each must be present. int.Parse and
                                 // Convert.ToInt32 throw FormatException on text such as "2a".
                                 // GetLabeType receives the XAttribute itself, which is null when
                                 // LabelType is absent, so that helper decides the fallback.
                                 // Dividers carry no table, column or data source.
                                 InternalLabelLocation = int.Parse(c.Attribute("LabelLocation").Value),
                                 Label = c.Attribute("Label").Value,
                                 LabelType = GetLabeType(c.Attribute("LabelType")),
                                 DynamicControlDataType = ControlType.Divider,
                                 ControlStyle = c.Attribute("ControlStyle").Value,
                                 Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                                 VisibleCollapsedPath = GetAttributeValue(c, "VisibleCollapsedPath"),
                                 VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                                 HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath")
                             }).ToList();
            // ToList has already run the query, so attribute and parse errors surface inside this
            // call rather than later. When no divider is present, the result is an empty list, not
            // null. Items keep document order; Ordinal is copied but not used for sorting here.
            return dControls;
        }

        /// unit control
        private static List<DynamicControlData> GetUnitControl(XElement s, object dataSource)
        {
            // Same two-level walk, matching the keyword "unitcontrol" only. A Type such as "unit"
            // is skipped because the test is full equality, not a prefix or substring match.
            var dControls = (from cs in s.Elements("Controls")
                             from c in cs.Elements("Control")
                             where c.Attribute("Type").Value.ToLower() == "unitcontrol"
                             select new DynamicControlData
                             {
                                 // The value and its unit are bound to two separate paths. With
                                 // Table="Dose", UnitColumn="Amount" and
                                 // UnitTypeColumn="AmountUnit", the paths become
                                 // "Tables.Dose.AmountVALUE" and "Tables.Dose.AmountUnitVALUE",
                                 // because the suffix is appended with no separator. ColumnName
                                 // records UnitColumn, not UnitTypeColumn. Table, UnitColumn,
                                 // UnitTypeColumn, UnitTypeLookup, ControlStyle and
                                 // ButtonLabelStyle are dereferenced directly and must exist.
                                 InternalLabelLocation = int.Parse(c.Attribute("LabelLocation").Value),
                                 Label = c.Attribute("Label").Value,
                                 LabelType = GetLabeType(c.Attribute("LabelType")),
                                 DynamicControlDataType = ControlType.UnitControl,
                                 UnitColumnDataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("UnitColumn").Value + "VALUE",
                                 TableName = c.Attribute("Table").Value,
                                 ColumnName = c.Attribute("UnitColumn").Value,
                                 UnitTypeColumnDataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("UnitTypeColumn").Value + "VALUE",
                                 DataSource = dataSource,
                                 UnitTypeLookup = c.Attribute("UnitTypeLookup").Value,
                                 ControlStyle = c.Attribute("ControlStyle").Value,
                                 ButtonLabelStyle = c.Attribute("ButtonLabelStyle").Value,
                                 Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                                 VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                                 HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath")
                             }).ToList();
            // Every descriptor in the list holds the same dataSource reference that was passed in,
            // so state reached through one descriptor's DataSource is the same state seen by all
            // the others.
            return dControls;
        }


        /// listbox control
        private static List<DynamicControlData> GetListBoxControl(XElement s, object dataSource)
        {
            // Matches Type "listbox" after lowercasing, using the same Controls/Control walk as
            // the other readers.
            var dControls = (from cs in s.Elements("Controls")
                             from c in cs.Elements("Control")
                             where c.Attribute("Type").Value.ToLower() == "listbox"
                             select new DynamicControlData
                             {
                                 // Unlike the combo-style readers, this one reads ControlHeight
                                 // with .Value, so it is required here, while ControlWidth and
                                 // DefaultValue go through GetAttributeValue. Lookup is
                                 // upper-cased, so Lookup="States" is stored as "STATES".
                                 // DataSourcePath has the Tables.<Table>.<Column>VALUE shape; for
                                 // example, Table="Addr" and Column="State" give
                                 // "Tables.Addr.StateVALUE".
                                 InternalLabelLocation = int.Parse(c.Attribute("LabelLocation").Value),
                                 Label = c.Attribute("Label").Value,
                                 LabelType = GetLabeType(c.Attribute("LabelType")),
                                 DynamicControlDataType = ControlType.ListBox,
                                 DataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("Column").Value + "VALUE",
                                 DataSource = dataSource,
                                 TableName = c.Attribute("Table").Value,
                                 ColumnName = c.Attribute("Column").Value,
                                 Lookup = c.Attribute("Lookup").Value.ToUpper(),
                                 ControlStyle = c.Attribute("ControlStyle").Value,
                                 ButtonLabelStyle = c.Attribute("ButtonLabelStyle").Value,
                                 ControlHeight = c.Attribute("ControlHeight").Value,
                                 Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                                 ControlWidth = GetAttributeValue(c, "ControlWidth"),
                                 VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                                 HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath"),
                                 DefaultValue = GetAttributeValue(c, "DefaultValue"),
                             }).ToList();
            // The list is already materialized, so every listbox descriptor shares the one
            // dataSource passed in. An XML with no listbox entries yields an empty list.
            return dControls;
        }

        /// combo box control
        private static List<DynamicControlData> GetComboBoxControl(XElement s, object dataSource)
        {
            // Matches only "combobox". Entries typed "autocompletecombobox" go to
            // GetAutoCompleteComboboxControl instead, because equality rather than a substring
            // test is used.
            var dControls = (from cs in s.Elements("Controls")
                             from c in cs.Elements("Control")
                             where c.Attribute("Type").Value.ToLower() == "combobox"
                             select new DynamicControlData
                             {
                                 // IsEditable is false only when the attribute is absent. When the
                                 // attribute is present, bool.Parse accepts "true" or "False" in
                                 // any casing and throws FormatException on values such as "yes"
                                 // or "1". The enable, visibility and selection paths are copied
                                 // through as raw strings, with no checking here.
                                 InternalLabelLocation = int.Parse(c.Attribute("LabelLocation").Value),
                                 Label = c.Attribute("Label").Value,
                                 LabelType = GetLabeType(c.Attribute("LabelType")),
                                 DynamicControlDataType = ControlType.ComboBox,
                                 DataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("Column").Value + "VALUE",
                                 DataSource = dataSource,
                                 TableName = c.Attribute("Table").Value,
                                 ColumnName = c.Attribute("Column").Value,
                                 Lookup = c.Attribute("Lookup").Value.ToUpper(),
                                 ControlStyle = c.Attribute("ControlStyle").Value,
                                 ButtonLabelStyle = c.Attribute("ButtonLabelStyle").Value,
                                 Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                                 EnableDisablePath = GetAttributeValue(c, "EnableDisablePath"),
                                 VisibleCollapsedPath = GetAttributeValue(c, "VisibleCollapsedPath"),
                                 CompleteControlSelectedPath = GetAttributeValue(c, "CompleteControlSelectedPath"),
                                 ControlWidth = GetAttributeValue(c, "ControlWidth"),
                                 CompleteControlVisibleCollapsedPath = GetAttributeValue(c, "CompleteControlVisibleCollapsedPath"),
                                 VisibleValue = GetAttributeValue(c, "VisibleValue"),
                                 VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                                 HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath"),
                                 IsEditable = c.Attribute("IsEditable") == null ? false : bool.Parse(c.Attribute("IsEditable").Value)
                             }).ToList();
            // This mapping matches GetPertinentSingleSelectControl and
            // GetAutoCompleteComboboxControl attribute for attribute; only the keyword and
            // ControlType differ. An attribute added to one of these readers is not picked up by
            // the other two unless it is copied to them as well.
            return dControls;
        }

        /// pertinentsingleselect control
        private static List<DynamicControlData> GetPertinentSingleSelectControl(XElement s, object dataSource)
        {
            // Matches "pertinentsingleselect" exactly after lowercasing. Every other Control under
            // the same Controls element is skipped by this reader.
            var dControls = (from cs in s.Elements("Controls")
                             from c in cs.Elements("Control")
                             where c.Attribute("Type").Value.ToLower() == "pertinentsingleselect"
                             select new DynamicControlData
                             {
                                 // Builds DataSourcePath and the upper-cased Lookup the same way
                                 // as the combo box. For example, Table="Visit" and Column="Kind"
                                 // give "Tables.Visit.KindVALUE". Only the ControlType tag sets
                                 // these descriptors apart from combo box ones.
                                 InternalLabelLocation = int.Parse(c.Attribute("LabelLocation").Value),
                                 Label = c.Attribute("Label").Value,
                                 LabelType = GetLabeType(c.Attribute("LabelType")),
                                 DynamicControlDataType = ControlType.PertinentSingleSelect,
                                 DataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("Column").Value + "VALUE",
                                 DataSource = dataSource,
                                 TableName = c.Attribute("Table").Value,
                                 ColumnName = c.Attribute("Column").Value,
                                 Lookup = c.Attribute("Lookup").Value.ToUpper(),
                                 ControlStyle = c.Attribute("ControlStyle").Value,
                                 ButtonLabelStyle = c.Attribute("ButtonLabelStyle").Value,
                                 Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                                 EnableDisablePath = GetAttributeValue(c, "EnableDisablePath"),
                                 VisibleCollapsedPath = GetAttributeValue(c, "VisibleCollapsedPath"),
                                 CompleteControlSelectedPath = GetAttributeValue(c, "CompleteControlSelectedPath"),
                                 ControlWidth = GetAttributeValue(c, "ControlWidth"),
                                 CompleteControlVisibleCollapsedPath = GetAttributeValue(c, "CompleteControlVisibleCollapsedPath"),
                                 VisibleValue = GetAttributeValue(c, "VisibleValue"),
                                 VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                                 HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath"),
                                 IsEditable = c.Attribute("IsEditable") == null ? false : bool.Parse(c.Attribute("IsEditable").Value)
                             }).ToList();
            // Returns the materialized list in document order. Any parse failure in LabelLocation,
            // Ordinal or IsEditable has already thrown before this point.
            return dControls;
        }

        /// auto complete combobox control
        private static List<DynamicControlData> GetAutoCompleteComboboxControl(XElement s, object dataSource)
        {
            // Matches "autocompletecombobox" only, so a plain "combobox" entry is never picked up
            // twice by this reader and the combo box reader.
            var dControls = (from cs in s.Elements("Controls")
                             from c in cs.Elements("Control")
                             where c.Attribute("Type").Value.ToLower() == "autocompletecombobox"
                             select new DynamicControlData
                             {
                                 // Same attribute set and required fields as the combo box. Lookup
                                 // is upper-cased, the path ends in VALUE, and a missing
                                 // IsEditable means false.
                                 InternalLabelLocation = int.Parse(c.Attribute("LabelLocation").Value),
                                 Label = c.Attribute("Label").Value,
                                 LabelType = GetLabeType(c.Attribute("LabelType")),
                                 DynamicControlDataType = ControlType.AutoCompleteComboBox,
                                 DataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("Column").Value + "VALUE",
                                 DataSource = dataSource,
                                 TableName = c.Attribute("Table").Value,
                                 ColumnName = c.Attribute("Column").Value,
                                 Lookup = c.Attribute("Lookup").Value.ToUpper(),
                                 ControlStyle = c.Attribute("ControlStyle").Value,
                                 ButtonLabelStyle = c.Attribute("ButtonLabelStyle").Value,
                                 Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                                 EnableDisablePath = GetAttributeValue(c, "EnableDisablePath"),
                                 VisibleCollapsedPath = GetAttributeValue(c, "VisibleCollapsedPath"),
                                 CompleteControlSelectedPath = GetAttributeValue(c, "CompleteControlSelectedPath"),
                                 ControlWidth = GetAttributeValue(c, "ControlWidth"),
                                 CompleteControlVisibleCollapsedPath = GetAttributeValue(c, "CompleteControlVisibleCollapsedPath"),
                                 VisibleValue = GetAttributeValue(c, "VisibleValue"),
                                 VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                                 HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath"),
                                 IsEditable = c.Attribute("IsEditable") == null ? false : bool.Parse(c.Attribute("IsEditable").Value)
                             }).ToList();
            // Every descriptor shares the passed dataSource reference. When no auto-complete
            // entries exist, the result is an empty list.
            return dControls;
        }

        /// textbox label control
        private static List<DynamicControlData> GetTextboxLabelControl(XElement s, object dataSource)
        {
            // Matches "textboxlabel" only. Plain "textbox" entries are handled by
            // GetTextBoxControl, since the comparison is full equality.
            var dControls = (from cs in s.Elements("Controls")
                             from c in cs.Elements("Control")
                             where c.Attribute("Type").Value.ToLower() == "textboxlabel"
                             select new DynamicControlData
                             {
                                 // The binding path has no VALUE suffix: Table="Lab" and
                                 // Column="Result" give "Tables.Lab.Result". ControlStyle and
                                 // ButtonLabelStyle go through GetAttributeValue here instead of
                                 // .Value, while LabelLocation, Label, Table, Column and Ordinal
                                 // stay required. TableName, ColumnName and Lookup are left unset
                                 // on these descriptors.
                                 InternalLabelLocation = int.Parse(c.Attribute("LabelLocation").Value),
                                 Label = c.Attribute("Label").Value,
                                 LabelType = GetLabeType(c.Attribute("LabelType")),
                                 DynamicControlDataType = ControlType.TextBoxLabel,
                                 DataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("Column").Value,
                                 DataSource = dataSource,
                                 ControlStyle = GetAttributeValue(c, "ControlStyle"),
                                 ButtonLabelStyle = GetAttributeValue(c, "ButtonLabelStyle"),
                                 Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                                 EnableDisablePath = GetAttributeValue(c, "EnableDisablePath"),
                                 CompleteControlSelectedPath = GetAttributeValue(c, "CompleteControlSelectedPath"),
                                 FieldLength = GetAttributeValue(c, "FieldLength"),
                                 ValidationType = GetAttributeValue(c, "ValidationType"),
                                 CompleteControlVisibleCollapsedPath = GetAttributeValue(c, "CompleteControlVisibleCollapsedPath"),
                                 VisibleValue = GetAttributeValue(c, "VisibleValue"),
                                 UnitColumnLabel = GetAttributeValue(c, "UnitColumnLabel"),
                                 LabelTextBinding = GetAttributeValue(c, "LabelTextBinding"),
                                 VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                                 HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath"),
                                 ValidationDependantPropertyPath = GetAttributeValue(c, "ValidationDependantPropertyPath"),
                             }).ToList();
            // Returns the text-label descriptors in document order, each bound through the shared
            // dataSource.
            return dControls;
        }

        /// text box control
        private static List<DynamicControlData> GetTextBoxControl(XElement s, object dataSource)
        {
            // Matches "textbox" exactly. "textboxlabel" entries are not included, because the
            // comparison is equality rather than a prefix test.
            var dControls = (from cs in s.Elements("Controls")
                             from c in cs.Elements("Control")
                             where c.Attribute("Type").Value.ToLower() == "textbox"
                             select new DynamicControlData
                             {
                                 // Builds the same unsuffixed path as the label variant and adds
                                 // range and dependency inputs. MinValue, MaxValue,
                                 // CompleteControlSelectedValue, ControlHeight,
                                 // VisibleCollapsedPath and ValidationDependantFieldLength are
                                 // read here but not by GetTextboxLabelControl, which instead
                                 // reads UnitColumnLabel. Min and max are kept as strings; nothing
                                 // parses them in this reader.
                                 InternalLabelLocation = int.Parse(c.Attribute("LabelLocation").Value),
                                 Label = c.Attribute("Label").Value,
                                 LabelType = GetLabeType(c.Attribute("LabelType")),
                                 DynamicControlDataType = ControlType.TextBox,
                                 DataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("Column").Value,
                                 DataSource = dataSource,
                                 ControlStyle = GetAttributeValue(c, "ControlStyle"),
                                 ButtonLabelStyle = GetAttributeValue(c, "ButtonLabelStyle"),
                                 Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                                 EnableDisablePath = GetAttributeValue(c, "EnableDisablePath"),
                                 CompleteControlSelectedPath = GetAttributeValue(c, "CompleteControlSelectedPath"),
                                 CompleteControlSelectedValue = GetAttributeValue(c, "CompleteControlSelectedValue"),
                                 FieldLength = GetAttributeValue(c, "FieldLength"),
                                 ValidationType = GetAttributeValue(c, "ValidationType"),
                                 MaxValue = GetAttributeValue(c, "MaxValue"),
                                 MinValue = GetAttributeValue(c, "MinValue"),
                                 CompleteControlVisibleCollapsedPath = GetAttributeValue(c, "CompleteControlVisibleCollapsedPath"),
                                 VisibleValue = GetAttributeValue(c, "VisibleValue"),
                                 ControlHeight = GetAttributeValue(c, "ControlHeight"),
                                 LabelTextBinding = GetAttributeValue(c, "LabelTextBinding"),
                                 VisibleCollapsedPath = GetAttributeValue(c, "VisibleCollapsedPath"),
                                 VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                                 HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath"),
                                 ValidationDependantPropertyPath = GetAttributeValue(c, "ValidationDependantPropertyPath"),
                                 ValidationDependantFieldLength = GetAttributeValue(c, "ValidationDependantFieldLength"),
                             }).ToList();
            // ToList has evaluated the query, so a missing required attribute or a bad number
            // fails inside this call. The list keeps document order and is not sorted by Ordinal.
            return dControls;
        }
    }
}
