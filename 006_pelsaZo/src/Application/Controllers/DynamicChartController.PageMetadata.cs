/*
 * Turns page-definition XML into the metadata objects a dynamic chart page needs: table
 * definitions, extra properties with their criteria columns, default-value columns, and layout
 * sections filled with controls. GetSections walks Layout/Sections/Section and calls
 * GetDynamicControls for each section. That method runs one builder per control type over the same
 * section element and concatenates the results, so controls end up grouped by type. GetSections
 * then sorts each section's list with SortControlOrdinal and keys the non-empty sections by
 * SectionId. Attributes read straight through `.Value` must exist, or a NullReferenceException is
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Views;
namespace pelsaZo.Application.Controllers
{
    public abstract partial class DynamicChartController<T, TView> : Controller
    where T : ViewModels.BaseViewModel<TView>
    where TView : IView
    {
        /// <summary>
        /// Reads the Tables/Table children of t and keeps only tables whose Name is non-empty. A
        /// Table with no Name attribute at all throws, because the filter dereferences `.Value`.
        /// AliasName falls back to Name when absent. HasMultipleRowsForCriteria is false when
        /// absent, and bool.Parse throws FormatException for anything other than true or false.
        /// PageName comes from s.Parent.Parent, which is t itself, since the path is
        /// t/Tables/Table.
        /// </summary>
        static ObservableCollection<DynamicTableDefinition> GetTables(XElement t, bool isPage)
        {
            ObservableCollection<DynamicTableDefinition> tables = new ObservableCollection<DynamicTableDefinition>();
            // The query is deferred, so the filter and the attribute reads only run when the
            // projection below is materialised with ToList.
            var source = from d in t.Elements("Tables").Elements("Table") where !string.IsNullOrEmpty(d.Attribute("Name").Value) select d;
            source.Select(s => new DynamicTableDefinition()
            {
                AliasName = s.Attribute("AliasName") == null ? s.Attribute("Name").Value : s.Attribute("AliasName").Value,
                TableName = s.Attribute("Name").Value,
                HasMultipleRowsForCriteria = ((s.Attribute("HasMultipleRowsForCriteria") != null) && bool.Parse(s.Attribute("HasMultipleRowsForCriteria").Value)),
                Lookup = s.Attribute("Lookup") != null ? s.Attribute("Lookup").Value : null,
                ValueProperty = s.Attribute("ValueProperty") != null ? s.Attribute("ValueProperty").Value : null,
                TextProperty = s.Attribute("TextProperty") != null ? s.Attribute("TextProperty").Value : null,
                Field = s.Attribute("Field") != null ? s.Attribute("Field").Value : null,
                FilterCriteria = s.Elements("TableColumns").Elements("TableColumn").ToDictionary(c => c.Attribute("Name").Value.ToUpper(), k => (object)k.Attribute("Value").Value),
                PageName = GetAttributeValue(s.Parent.Parent, "Name"),
                VersionProperty = s.Attribute("VersionProperty") != null ? s.Attribute("VersionProperty").Value : null,
                AlternateTable = s.Attribute("AlternateTable") != null ? s.Attribute("AlternateTable").Value : null,
                AlternateColumn = s.Attribute("AlternateColumn") != null ? s.Attribute("AlternateColumn").Value : null
            }).ToList().ForEach(r => tables.Add(r));
            return tables;
        }

        /// <summary>
        /// Builds one ExtraProperty per direct ExtraProperty child with a non-empty Name. Name is
        /// upper-cased, so callers matching on it must compare against upper-case text. Each
        /// property carries its own nested criteria columns, taken from GetCriteriaColumns.
        /// </summary>
        static IEnumerable<ExtraProperty> GetExtraColumns(XElement source)
        {
            // An ExtraProperty element with no Name attribute throws here, because `.Value` is
            // read before the emptiness check.
            IEnumerable<XElement> extraProperties = source.Elements("ExtraProperty").Where(x => !string.IsNullOrEmpty(x.Attribute("Name").Value));
            return extraProperties.Select(s => new ExtraProperty
            {
                Name = GetAttributeValue(s, "Name").ToUpper(),
                DefaultValue = GetAttributeValue(s, "DefaultValue"),
                PropertyDataType = GetAttributeValue(s, "PropertyDataType"),
                CriteriaColumns = GetCriteriaColumns(s),
                PropertyTableName = GetAttributeValue(s, "PropertyTableName"),
                PropertyColumnName = GetAttributeValue(s, "PropertyColumnName")


            }).ToList();
        }

        /// <summary>
        /// Reads CriteriaColumns/CriteriaColumn under the given element and skips entries whose
        /// TableName is empty. Only TableName and ColumnName are upper-cased. For example,
        /// CriteriaValue "Yes" with ColumnName "status" yields ColumnName "STATUS" while
        /// CriteriaValue stays "Yes".
        /// </summary>
        static IEnumerable<CriteriaColumn> GetCriteriaColumns(XElement source)
        {
            // A CriteriaColumn lacking the TableName attribute throws NullReferenceException,
            // since `.Value` is read directly.
            var col = from c in source.Elements("CriteriaColumns").Elements("CriteriaColumn") where !string.IsNullOrEmpty(c.Attribute("TableName").Value) select c;
            return col.Select(s => new CriteriaColumn()
            {
                TableName = GetAttributeValue(s, "TableName").ToUpper(),
                ColumnName = GetAttributeValue(s, "ColumnName").ToUpper(),
                CriteriaValue = GetAttributeValue(s, "CriteriaValue"),
                ComparisonOperator = GetAttributeValue(s, "ComparisonOperator"),
                CriteriaTypeWithOther = GetAttributeValue(s, "CriteriaTypeWithOther"),
                SpecialCondition = GetAttributeValue(s, "SpecialCondition"),
                SpecialParameter = GetAttributeValue(s, "SpecialParameter"),
                RelatedPageId = GetAttributeValue(s, "RelatedPageId")
            }).ToList();
        }
        /// <summary>
        /// Reads the DefaultValueColumn children that have a non-empty TableName. Every value
        /// except DefaultValue is upper-cased, including DependBlankConditionalValue and
        /// DefaultValueStyle. IsDependTableColumn is false when absent, and bool.Parse throws on
        /// values other than true or false.
        /// </summary>
        static IEnumerable<DefaultValueColumn> GetDefaultValueColumns(XElement source)
        {
            var col = source.Elements("DefaultValueColumn").Where(x => !string.IsNullOrEmpty(x.Attribute("TableName").Value));
            return col.Select(s => new DefaultValueColumn()
            {
                TableName = GetAttributeValue(s, "TableName").ToUpper(),
                ColumnName = GetAttributeValue(s, "ColumnName").ToUpper(),
                IsDependTableColumn = ((s.Attribute("IsDependTableColumn") != null) && bool.Parse(s.Attribute("IsDependTableColumn").Value)),
                DefaultValue = GetAttributeValue(s, "DefaultValue"),
                DependTableName = GetAttributeValue(s, "DependTableName").ToUpper(),
                DependColumnName = GetAttributeValue(s, "DependColumnName").ToUpper(),
                DependBlankConditionalValue = GetAttributeValue(s, "DependBlankConditionalValue").ToUpper(),
                DefaultValueStyle = GetAttributeValue(s, "DefaultValueStyle").ToUpper(),
            }).ToList();
        }
        /// <summary>
        /// Is an instance method because GetDynamicControls calls the instance control builders. A
        /// Section without a SectionId attribute gets an empty-string key.
        /// </summary>
        Dictionary<string, object> GetSections(XElement p, object dataSource)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            var filteredSections = p.Elements("Layout").SelectMany(l => l.Elements("Sections")).SelectMany(a => a.Elements("Section")).Select(s => new SectionControl() { SectionId = s.Attribute("SectionId") != null ? s.Attribute("SectionId").Value : string.Empty, Controls = GetDynamicControls(s, dataSource) }).ToList();
            // Sorting is required because GetDynamicControls appends controls type by type, not in
            // document order. A combo box with Ordinal 1 would otherwise follow a text box with
            // Ordinal 5.
            filteredSections.ForEach(s => s.Controls.Sort(SortControlOrdinal));
            // Sections with no controls are dropped. Duplicate SectionIds among the remaining
            // sections make dict.Add throw ArgumentException. That includes two non-empty sections
            // that both lack SectionId, since both map to "".
            filteredSections.Where(s => s.Controls.Count > 0).ToList().ForEach(s => dict.Add(s.SectionId, s));
            return dict;
        }

        /// <summary>
        /// Each builder rescans the section's Controls/Control elements and keeps only its own
        /// control type. The returned list therefore holds text boxes first, then textbox labels,
        /// combo boxes and so on, in call order. The list starts as the text-box builder's result
        /// and the others are appended to it.
        /// </summary>
        List<DynamicControlData> GetDynamicControls(XElement s, object dataSource)
        {
            List<DynamicControlData> dynamicControlObjects = GetTextBoxControl(s, dataSource);
            List<DynamicControlData> dynamicControlObjectsTextboxLabel = GetTextboxLabelControl(s, dataSource);
            dynamicControlObjects.AddRange(dynamicControlObjectsTextboxLabel);
            List<DynamicControlData> dynamicControlObjectsCombo = GetComboBoxControl(s, dataSource);
            dynamicControlObjects.AddRange(dynamicControlObjectsCombo);
            List<DynamicControlData> dynamicControlObjectslst = GetListBoxControl(s, dataSource);
            dynamicControlObjects.AddRange(dynamicControlObjectslst);
            List<DynamicControlData> dynamicControlObjectsunit = GetUnitControl(s, dataSource);
            dynamicControlObjects.AddRange(dynamicControlObjectsunit);
            List<DynamicControlData> dynamicControlObjectsDivider = GetDividerControl(s);
            dynamicControlObjects.AddRange(dynamicControlObjectsDivider);
            List<DynamicControlData> dynamicControlTextblock = GetTextBlockControl(s, dataSource);
            dynamicControlObjects.AddRange(dynamicControlTextblock);
            List<DynamicControlData> dynamicControlCheckBox = GetCheckBox(s, dataSource);
            dynamicControlObjects.AddRange(dynamicControlCheckBox);
            List<DynamicControlData> dynamicControlRadioButton = GetRadioButton(s, dataSource);
            dynamicControlObjects.AddRange(dynamicControlRadioButton);
            List<DynamicControlData> dynamicControlButton = GetButtonControl(s, dataSource);
            dynamicControlObjects.AddRange(dynamicControlButton);
            List<DynamicControlData> dynamicControlCommandButton = GetCommandButtonControl(s, dataSource);
            dynamicControlObjects.AddRange(dynamicControlCommandButton);
            List<DynamicControlData> dynamicControlActionButton = GetActionButtonControl(s, dataSource);
            dynamicControlObjects.AddRange(dynamicControlActionButton);
            List<DynamicControlData> dynamicControlSpace = GetSpaceControl(s);
            dynamicControlObjects.AddRange(dynamicControlSpace);
            List<DynamicControlData> dynamicControlComposite = GetCompositeControls(s, dataSource);
            dynamicControlObjects.AddRange(dynamicControlComposite);
            List<DynamicControlData> dynamicControlDynamicMultiSelectTextBox = GetMultiSelectTextBoxControls(s, dataSource);
            dynamicControlObjects.AddRange(dynamicControlDynamicMultiSelectTextBox);
            List<DynamicControlData> dynamicControlDateTime = GetDateTime(s, dataSource);
            dynamicControlObjects.AddRange(dynamicControlDateTime);
            List<DynamicControlData> dynamicControlAutoComplete = GetAutoCompleteComboboxControl(s, dataSource);
            dynamicControlObjects.AddRange(dynamicControlAutoComplete);
            List<DynamicControlData> dynamicMultiSelectGridBox = GetMultiSelectGridBoxControls(s, dataSource);
            dynamicControlObjects.AddRange(dynamicMultiSelectGridBox);
            List<DynamicControlData> dynamicPertinentItemsGridButtons = GetPertinentGridButtonControls(s, dataSource);
            dynamicControlObjects.AddRange(dynamicPertinentItemsGridButtons);
            List<DynamicControlData> dynamicPertinentItems = GetPertinentSingleSelectControl(s, dataSource);
            dynamicControlObjects.AddRange(dynamicPertinentItems);
            return dynamicControlObjects;
        }

        /// <summary>
        /// Picks Controls/Control elements whose Type is "space", compared case-insensitively via
        /// ToLower. Every Control in the section must carry a Type attribute, even non-space ones,
        /// because the filter reads it on each element.
        /// </summary>
        static List<DynamicControlData> GetSpaceControl(XElement s)
        {
            IEnumerable<XElement> controlsSource = s.Elements("Controls");
            IEnumerable<XElement> controlElements = controlsSource.SelectMany(cs => cs.Elements("Control")).Where(c => c.Attribute("Type").Value.ToLower() == "space");
            // LabelLocation, Label, ControlStyle and Ordinal are read with `.Value` and are
            // therefore required on space controls. int.Parse and Convert.ToInt32 throw
            // FormatException on non-numeric text such as "left".
            IEnumerable<DynamicControlData> dynamicControlObjects = controlElements.Select(c => new DynamicControlData()
            {
                InternalLabelLocation = int.Parse(c.Attribute("LabelLocation").Value),
                Label = c.Attribute("Label").Value,
                LabelType = GetLabeType(c.Attribute("LabelType")),
                DynamicControlDataType = ControlType.Space,
                ControlStyle = c.Attribute("ControlStyle").Value,
                Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value)
            });
            // ToList forces the deferred projection, so a missing attribute or bad number fails
            // here inside GetDynamicControls.
            return dynamicControlObjects.ToList();
        }

        /// <summary>
        /// Builds composite controls from Controls/Control elements of Type "compositecontrol".
        /// Column, LabelLocation, Label and Ordinal are mandatory because they use `.Value`, while
        /// the remaining attributes go through GetAttributeValue. The shared dataSource is attached
        /// to every control so it can bind to the page's data.
        /// </summary>
        static List<DynamicControlData> GetCompositeControls(XElement s, object dataSource)
        {
            IEnumerable<XElement> controlsSource = s.Elements("Controls");
            IEnumerable<XElement> controlElements = controlsSource.SelectMany(cs => cs.Elements("Control")).Where(c => c.Attribute("Type").Value.ToLower() == "compositecontrol");
            IEnumerable<DynamicControlData> dynamicControlObjects = controlElements.Select(c => new DynamicControlData()
            {
                InternalLabelLocation = int.Parse(c.Attribute("LabelLocation").Value),
                Label = c.Attribute("Label").Value,
                LabelType = GetLabeType(c.Attribute("LabelType")),
                DynamicControlDataType = ControlType.CompositeControl,
                ControlStyle = GetAttributeValue(c, "ControlStyle"),
                ButtonLabelStyle = GetAttributeValue(c, "ButtonLabelStyle"),
                Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                FieldLength = GetAttributeValue(c, "FieldLength"),
                ValidationType = GetAttributeValue(c, "ValidationType"),
                MaxValue = GetAttributeValue(c, "MaxValue"),
                MinValue = GetAttributeValue(c, "MinValue"),
                TableName = GetAttributeValue(c, "Table"),
                DataSource = dataSource,
                ColumnName = c.Attribute("Column").Value,
                ColumnLabel = GetAttributeValue(c, "ColumnLabel"),
                UnitColumn = GetAttributeValue(c, "UnitColumn"),
                UnitColumnLabel = GetAttributeValue(c, "UnitColumnLabel"),
                ControlWidth = GetAttributeValue(c, "ControlWidth"),
                LabelTextBinding = GetAttributeValue(c, "LabelTextBinding"),
                VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath")
            });
            return dynamicControlObjects.ToList();
        }
        /// <summary>
        /// Builds date-time controls from Controls/Control elements of Type "datetime". Table,
        /// Column, ButtonContent, LabelLocation and Ordinal must all be present, since they are
        /// read through `.Value`.
        /// </summary>
        static List<DynamicControlData> GetDateTime(XElement s, object dataSource)
        {
            IEnumerable<XElement> controlsSource = s.Elements("Controls");
            IEnumerable<XElement> controlElements = controlsSource.SelectMany(cs => cs.Elements("Control")).Where(c => c.Attribute("Type").Value.ToLower() == "datetime");
            IEnumerable<DynamicControlData> dynamicControlObjects = controlElements.Select(c => new DynamicControlData()
            {
                InternalLabelLocation = int.Parse(c.Attribute("LabelLocation").Value),
                DataSourcePath = "Tables." + c.Attribute("Table").Value + "." + c.Attribute("Column").Value,
                DataSource = dataSource,
                TableName = c.Attribute("Table").Value,
                ColumnName = c.Attribute("Column").Value,
                ButtonContent = c.Attribute("ButtonContent").Value,
                DynamicControlDataType = ControlType.DateTime,
                Ordinal = Convert.ToInt32(c.Attribute("Ordinal").Value),
                VisibleCollapsedPath = GetAttributeValue(c, "VisibleCollapsedPath"),
                EnableDisablePath = GetAttributeValue(c, "EnableDisablePath"),
                VisibleCollapsedPropertyPath = GetAttributeValue(c, "VisibleCollapsedPropertyPath"),
                HighlightPropertyPath = GetAttributeValue(c, "HighlightPropertyPath"),
                DefaultValue = GetAttributeValue(c, "DefaultValue")
            });
            // Materialised here like the other builders, so its exceptions are raised while
            // GetDynamicControls assembles the section.
            return dynamicControlObjects.ToList();
        }
    }
}
