using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The parts of the page metadata reader the other partial files call: attribute reading, a
    /// page's layout, the tables of each page group and loading their rows, and the clicks of the
    /// buttons the pages declare.
    /// </summary>
    public abstract partial class DynamicChartController<T, TView>
    {
        /// <summary>
        /// The aliases whose rows depend on the assessment pick-list version.
        /// </summary>
        private readonly HashSet<string> _assessTables = new HashSet<string>
        {
            "PR_ASSESS_SELECT", "PR_ASSESSNEURO_SELECT", "PR_ASSESS_SELECT_NEGATIVE", "PR_ASSESSNEURO_SELECT_NEGATIVE"
        };

        /// <summary>
        /// The dispatch and turnaround factor lists show when the chart's pages declare them.
        /// </summary>
        private readonly Func<Dictionary<string, TableRow>, bool> _isvisibleDispFactors = tables => tables.ContainsKey(TableStringDeclarations.PR_FACTORS_DF);
        private readonly Func<Dictionary<string, TableRow>, bool> _isvisibleTurnFactors = tables => tables.ContainsKey(TableStringDeclarations.PR_FACTORS_TURF);

        /// <summary>
        /// Exam locations that are no body part: the pertinent negatives of the whole exam.
        /// </summary>
        protected enum ExamLocation
        {
            Pertinent = 0
        }

        /// <summary>
        /// The table definitions of each page group, by PageGroupId.
        /// </summary>
        protected Dictionary<string, ObservableCollection<DynamicTableDefinition>> TableDictionary { get; } = new Dictionary<string, ObservableCollection<DynamicTableDefinition>>();

        /// <summary>
        /// The page group of each page, by PageId.
        /// </summary>
        protected Dictionary<string, string> PageGroupName { get; } = new Dictionary<string, string>();

        /// <summary>
        /// An absent attribute reads as the empty string.
        /// </summary>
        protected static string GetAttributeValue(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? string.Empty : attribute.Value;
        }

        /// <summary>
        /// The LabelType the attribute names; an absent or unknown one gives the first member.
        /// </summary>
        protected static LabelType GetLabeType(XAttribute attribute)
        {
            LabelType labelType;
            return attribute != null && Enum.TryParse(attribute.Value, true, out labelType) ? labelType : default(LabelType);
        }

        /// <summary>
        /// Layout Rows/Columns give a grid of star rows and columns; each Layout/Sections/Section
        /// gives its cell (spans default to 1). A page without a Layout has no sections.
        /// </summary>
        protected LayoutData GetLayoutData(XElement page, object dataSource)
        {
            XElement layout = page.Element("Layout");
            LayoutData layoutData = layout == null ? new LayoutData()
                : new LayoutData(Convert.ToInt32(GetAttributeValue(layout, "Columns")), Convert.ToInt32(GetAttributeValue(layout, "Rows")));
            layoutData.SectionsData = page.Elements("Layout").Elements("Sections").Elements("Section").Select(s => new SectionData
            {
                SectionId = GetAttributeValue(s, "SectionId"),
                SectionHeader = GetAttributeValue(s, "SectionHeader"),
                Row = Convert.ToInt32(GetAttributeValue(s, "Row")),
                Column = Convert.ToInt32(GetAttributeValue(s, "Column")),
                RowSpan = s.Attribute("RowSpan") == null ? 1 : Convert.ToInt32(s.Attribute("RowSpan").Value),
                ColumnSpan = s.Attribute("ColumnSpan") == null ? 1 : Convert.ToInt32(s.Attribute("ColumnSpan").Value),
                SectionVisibleCollapsedPath = GetAttributeValue(s, "VisibleCollapsedPath"),
                SectionIsPertinentNegative = GetAttributeValue(s, "IsPertinentNegative"),
                DataSource = dataSource,
                Sections = new Dictionary<string, object>()
            }).ToList();
            return layoutData;
        }

        /// <summary>
        /// Loads the row of each table the page group declares (all groups for null) into Tables
        /// under its alias: the row matching the table's criteria (the chart's PRID, the signed-in
        /// crew member), an empty one when none is stored. Rows loaded before are kept. Each of
        /// these rows then carries the chart's PRID, so that a row made empty (or loaded before a
        /// new chart had its number) is saved as this chart's; a row that has it is not set again
        /// (that would raise its change and its page's save). The working fields the Situation
        /// pages set on the view model's rows (ComplaintHistoryController.AttachEvent and its pick handlers) and the Neuro pages
        /// set on PR_NABC and PR_NEGATIVE_GCSSCORE (NeuroController) are added, with
        /// each multi-row table's ValueProperty and TextProperty (which FillSelectedTextForMultiSelected
        /// fills later) and PR_CARDIAC_ARREST's unknown-time flags, and then each row the view model
        /// lacks, those loaded before included, goes onto it.
        /// </summary>
        protected void LoadTable(object pageGroup)
        {
            var definitions = (pageGroup == null
                ? TableDictionary.Values.SelectMany(d => d)
                : TableDictionary.ContainsKey(pageGroup.ToSafeString()) ? TableDictionary[pageGroup.ToSafeString()] : Enumerable.Empty<DynamicTableDefinition>()).ToList();
            foreach (var table in definitions)
            {
                if (!Tables.ContainsKey(table.AliasName))
                {
                    var row = ChartService.GetTableRow(table.TableName, OptiMobileContext.GetCriteriaForDynamicRows(table, ChartDetails.PRID.ToString()));
                    row.TableAliasName = table.AliasName;
                    Tables[table.AliasName] = row;
                }
                if (!Equals(Tables[table.AliasName][ColumnStringDeclarations.PRID], ChartDetails.PRID))
                {
                    CheckAndUpdatePrid(Tables[table.AliasName], ColumnStringDeclarations.PRID, ChartDetails.PRID);
                }
                if (table.HasMultipleRowsForCriteria)
                {
                    AddExtraProperty(table.AliasName, Tables, (string)null, table.ValueProperty);
                    AddExtraProperty(table.AliasName, Tables, (string)null, table.TextProperty);
                }
            }
            AddExtraProperty(TableStringDeclarations.PR_MAIN, Tables, false, PropertyStringDeclarations.ISCUSTOMBASEFREEVISIBLE);
            AddExtraProperty(TableStringDeclarations.PR_EXPOSURE, Tables, false, PropertyStringDeclarations.ISNAMESVISIBLE);
            AddExtraProperty(TableStringDeclarations.PR_EXPOSURE, Tables, (Domain.LookupValue)null, "FLUIDCONTACTVALUE");
            AddExtraProperty(TableStringDeclarations.PR_EXPOSURE, Tables, (Domain.LookupValue)null, "EXPOSEDTOVALUE");
            AddExtraProperty(TableStringDeclarations.PR_EXPOSURE_FLUIDTYPE, Tables, (System.Collections.IEnumerable)null, "SELECTED_TOE_VALUEVALUE");
            AddExtraProperty(TableStringDeclarations.PR_EXPOSURE_EQUIPMENT, Tables, (System.Collections.IEnumerable)null, "SELECTED_PE_VALUEVALUE");
            AddExtraProperty(TableStringDeclarations.PR_FACTORS_DF, Tables, false, PropertyStringDeclarations.ISOTHERDFVISIBLE);
            AddExtraProperty(TableStringDeclarations.PR_FACTORS_TURF, Tables, false, PropertyStringDeclarations.ISOTHERTURFVISIBLE);
            AddExtraProperty(TableStringDeclarations.PR_FACTORS_RF, Tables, false, PropertyStringDeclarations.ISOTHERRFVISIBLE);
            AddExtraProperty(TableStringDeclarations.PR_FACTORS_SF, Tables, false, PropertyStringDeclarations.ISOTHERSFVISIBLE);
            AddExtraProperty(TableStringDeclarations.PR_FACTORS_TRNF, Tables, false, PropertyStringDeclarations.ISOTHERTRNFVISIBLE);
            AddExtraProperty(TableStringDeclarations.PR_INJURY, Tables, false, "ISNEGATIVEINDICATORSVISIBLE");
            AddExtraProperty(TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE, Tables, 1, PropertyStringDeclarations.GINDICATORENABLED);
            AddExtraProperty(TableStringDeclarations.PR_DRUGALC_INDICATORS_NEGATIVE, Tables, (string)null, PropertyStringDeclarations.SELECTED_INDICATORS_NEGATIVE_VALUE);
            new[] { PropertyStringDeclarations.VISIBLEBROSELOWCOLOR, PropertyStringDeclarations.VISIBLECOLLAPSEDRTSCOLUMN, PropertyStringDeclarations.VISIBLECOLLAPSEDPRTSCOLUMN }.ForEach(flag => AddExtraProperty(TableStringDeclarations.PR_NABC, Tables, false, flag));
            new[] { PropertyStringDeclarations.LKWPERTINENTENABLED, PropertyStringDeclarations.GCSEYEENABLED, PropertyStringDeclarations.GCSVENABLED, PropertyStringDeclarations.GCSMENABLED, PropertyStringDeclarations.TOTSCOREENABLED }.ForEach(flag => AddExtraProperty(TableStringDeclarations.PR_NABC, Tables, 1, flag));
            AddExtraProperty(TableStringDeclarations.PR_NEGATIVE_GCSSCORE, Tables, (Domain.LookupValue)null, "CODEVALUE");
            new[]
            {
                PropertyStringDeclarations.ISALSINITIATEDUNKNOWN, PropertyStringDeclarations.ISWITNESSEDUNKNOWN, PropertyStringDeclarations.ISCPRSTARTEDUNKNOWN, PropertyStringDeclarations.ISFIRSTDEFIBUNKNOWN,
                PropertyStringDeclarations.ISCPRDISCONTINUEDUNKNOWN, PropertyStringDeclarations.ISCIRCULATIONRETURNEDUNKNOWN, PropertyStringDeclarations.ISVENTILATIONRETURNEDUNKNOWN
            }.ForEach(flag => AddExtraProperty(TableStringDeclarations.PR_CARDIAC_ARREST, Tables, true, flag));
            foreach (var table in definitions)
            {
                if (ViewModel != null && ViewModel.Tables.Properties.All(p => p.Name != table.AliasName))
                {
                    ViewModel.Tables.AddTableProperty(table.AliasName, Tables[table.AliasName]);
                }
            }
        }

        /// <summary>
        /// A page button (Type="button") was clicked; ButtonContent is its text.
        /// </summary>
        protected abstract void OnButtonClick(string buttonContent);

        /// <summary>
        /// A command button (Type="commandbutton") was clicked; Command names the chart command.
        /// </summary>
        protected abstract void OnCommandButtonClick(string command);

        /// <summary>
        /// A quick action button of a page was clicked.
        /// </summary>
        protected abstract void ActionCommand(DynamicControlData item);

        /// <summary>
        /// The history of a quick action button of a page was asked for.
        /// </summary>
        protected abstract void ShowHistory(DynamicControlData item);

        /// <summary>
        /// Timer callback of a quick action button: setting TimeLast again brings its "time since"
        /// text up to date.
        /// </summary>
        protected void UpdateTimeSince(object state)
        {
            var item = state as DynamicControlData;
            if (item != null && item.TimeLast.HasValue)
            {
                item.TimeLast = item.TimeLast;
            }
        }
    }
}
