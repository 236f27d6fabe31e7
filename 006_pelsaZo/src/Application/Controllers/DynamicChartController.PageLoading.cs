/*
 * Builds the chart's page structure from XML metadata and adds computed lookup properties to
 * dynamic table models. LoadPagesFromXml chooses the full-chart metadata file, a template file or
 * an empty set. GetPageGroup and GetPage turn each PageGroup element into pages while filling
 * TableDictionary and PageGroupName. PageList is then rebuilt from the current PageGroups.
 * AddDatahighlightPropertiesInXmlData sets section visibility paths, asks the validation
 * controller for each control's field, and then hands off to AddDataHighlightPropertiesInPage. The
 * two AddPropertyFor methods attach properties whose getters and setters translate between Lookups
 * entries and the raw column value in Tables.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using System.IO;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Application.ViewModels;
using Newtonsoft.Json;
using System.Web;

namespace pelsaZo.Application.Controllers
{
    public abstract partial class DynamicChartController<T, TView> : Controller where T : BaseViewModel<TView> where TView : IView
    {

        protected void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty, string[] dependentProperties, object nullValue)
        {
            // Only tableName and lookupType are upper-cased. propertyName and lookupForProperty
            // are used exactly as given, so their case must match the model's property names.
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            // A table that is not in tables is skipped silently, with no property added and no
            // error.
            if (tables.Properties.Count(p => p.Name == tableName) == 0)
            {
                return;
            }

            DynamicModel table = tables.GetValue<DynamicModel>(tableName);

            if (table == null)
            {
                return;
            }

            // If the property already exists the call does nothing, so calling this twice for the
            // same name is harmless.
            if (table.Properties.Count(p => p.Name == propertyName) > 0)
            {
                return;
            }
            // The getter returns the first lookup whose Value compares equal to the raw column
            // value, or null if none does. Both accessors go through the Tables member, not the
            // tables argument.
            table.Property(propertyName, typeof(LookupValue),
                () => Lookups[lookupType].FirstOrDefault(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])),
                s =>
                {
                    // Clearing the selection stores the caller's nullValue rather than null.
                    Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : nullValue;
                    // The lookup property, the raw column and every dependent property raise
                    // change events, so bindings on any of them refresh.
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(lookupForProperty);
                    // A null dependentProperties array just means no extra events are raised.
                    if (dependentProperties != null)
                    {
                        dependentProperties.ForEach(dp =>
                        {
                            table.RaisePropertyChangedEvent(dp);
                        });
                    }
                });
        }

        protected void AddPropertyForMultipleSelection(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            if (tables.Properties.All(p => p.Name != tableName))
            {
                return;
            }

            DynamicModel table = tables.GetValue<DynamicModel>(tableName);

            if (table == null)
            {
                return;
            }

            if (table.Properties.Any(p => p.Name == propertyName))
            {
                return;
            }

            // The column holds a delimited string of lookup values, and the getter maps each piece
            // back to a LookupValue. An empty or null value yields an empty list.
            table.Property(propertyName, typeof(System.Collections.IEnumerable),
                () =>
                {
                    string lookups = Tables[tableName].Value<object>(lookupForProperty).ToSafeString();
                    if (string.IsNullOrEmpty(lookups))
                    {
                        return new List<LookupValue>();
                    }
                    string[] splitLookups = lookups.Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries);

                    // A comma anywhere in the value replaces the StringDelimiter split completely.
                    // For example, "1, 2,9" becomes "1", "2" and "9" after trimming. Any piece
                    // with no matching lookup is dropped by the null filter.
                    if (lookups.Contains(","))
                    {
                        splitLookups = lookups.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    }
                    return splitLookups.Select(v => v.Trim()).
                                        Select(v => Lookups[lookupType].FirstOrDefault(l => (l as LookupValue).Value.Compare(v))).Where(l => l != null).ToArray();
                },
                s =>
                {
                    // The setter always joins with StringDelimiter, never with commas, and it
                    // skips lookups whose Value is null. A null selection stores an empty string.
                    Tables[tableName][lookupForProperty] = s != null ? (s as System.Collections.IEnumerable).Cast<LookupValue>().Select(l => l.Value).Where(v => v != null).Select(v => v.ToString()).Join(StringDeclarations.StringDelimiter) : string.Empty;
                });
        }

        /// <summary>
        /// Sets PageGroups to either FullChartPageGroups or TemplatePageGroups and rebuilds
        /// PageList from it. Highlight and validation setup follow.
        /// </summary>
        protected void LoadPagesFromXml(ChartViewModel viewModel, bool isFullChart, LookupValue templateFileName)
        {
            try
            {
                // With no template chosen and no full chart requested, the result is an empty
                // template set. PageList and the highlight setup are still rebuilt, over zero
                // pages.
                if (!isFullChart && templateFileName == null)
                {
                    viewModel.TemplatePageGroups = new ObservableCollection<PageGroup>();
                    viewModel.PageGroups = viewModel.TemplatePageGroups;
                }
                else
                {
                    string metadataFileName = string.Empty;

                    if (isFullChart)
                    {
                        metadataFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, _pagemetadata);
                    }
                    else
                    {
                        // Template files are read from the Template folder under the application
                        // base directory, named by the lookup's Value.
                        metadataFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Template", templateFileName.Value.ToSafeString());
                    }

                    XDocument doc = XDocument.Parse(File.ReadAllText(metadataFileName));
                    // The command comes from the viewModel argument, but the data source passed
                    // down is the ViewModel member.
                    List<PageGroup> pageGroups = doc.Root.Elements("PageGroup").Select(pg => GetPageGroup(pg, viewModel.ChangeSectionCommand, ViewModel)).ToList();
                    //load extra properties from metadata file.
                    viewModel.ExtraProperties = doc.Root.Elements("ExtraProperties").SelectMany(pg => GetExtraColumns(pg)).ToList();
                    viewModel.DefaultValueColumns = doc.Root.Elements("DefaultValueColumns").SelectMany(pg => GetDefaultValueColumns(pg)).ToList();

                    if (isFullChart)
                    {
                        viewModel.FullChartPageGroups = new ObservableCollection<PageGroup>(pageGroups);
                        viewModel.PageGroups = viewModel.FullChartPageGroups;
                    }
                    else
                    {
                        viewModel.TemplatePageGroups = new ObservableCollection<PageGroup>(pageGroups);
                        viewModel.PageGroups = viewModel.TemplatePageGroups;
                    }
                }

                // PageList must be rebuilt after PageGroups is assigned so that it reflects
                // whichever collection is now current.
                PageList = new Collection<Page>();
                viewModel.PageGroups.ForEach(pageGroup => PageList.AddRange(pageGroup.Pages));
                AddDatahighlightPropertiesInXmlData(viewModel);
            }
            catch (Exception)
            {
                // Any exception, such as a missing or malformed file, makes a template load fall
                // back to a fixed error file. A failed full-chart load is swallowed, so fields
                // assigned before the failure keep their values. Exceptions raised while reading
                // the fallback file are not caught.
                if (!isFullChart )
                {
                    string templateBuilderFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TepmlateBuilderErrorFile.xml");
                    XDocument errorDoc = XDocument.Parse(File.ReadAllText(templateBuilderFilename));
                    List<PageGroup> pageGroups = errorDoc.Root.Elements("PageGroup").Select(pg => GetPageGroup(pg, viewModel.ChangeSectionCommand, ViewModel)).ToList();
                    //load extra properties from metadata file.
                    viewModel.ExtraProperties = errorDoc.Root.Elements("ExtraProperties").SelectMany(pg => GetExtraColumns(pg)).ToList();
                    viewModel.DefaultValueColumns = errorDoc.Root.Elements("DefaultValueColumns").SelectMany(pg => GetDefaultValueColumns(pg)).ToList();
                    viewModel.TemplatePageGroups = new ObservableCollection<PageGroup>(pageGroups);
                    viewModel.PageGroups = viewModel.TemplatePageGroups;

                    PageList = new Collection<Page>();
                    viewModel.PageGroups.ForEach(pageGroup => PageList.AddRange(pageGroup.Pages));
                    AddDatahighlightPropertiesInXmlData(viewModel);
                }
            }
        }

        private static void AddDatahighlightPropertiesInXmlData(ChartViewModel viewModel)
        {
            // AllDynamicControls is replaced with an empty collection before the validation pass
            // below runs.
            OptiMobileContext.Current.AllDynamicControls = new Collection<DynamicControlData>();

            foreach (Page page in viewModel.PageGroups.SelectMany(pg => pg.Pages).ToList())
            {
                foreach (SectionData sc in page.LayoutData.SectionsData)
                {
                    // Only sections that have a visibility path and exist in page.Sections are
                    // handled. A section that is not a SectionControl yields null from the cast
                    // and is skipped.
                    if (!string.IsNullOrEmpty(sc.SectionVisibleCollapsedPath) && page.Sections.ContainsKey(sc.SectionId))
                    {
                        (page.Sections[sc.SectionId] as SectionControl)?.Controls.ForEach(c =>
                        {
                            c.SectionVisibilityPath = sc.SectionVisibleCollapsedPath;

                        });
                    }
                }
            }
            // This pass works on every control in every section of every page, after the
            // visibility paths above have been set.
            foreach (DynamicControlData c in viewModel.PageGroups.SelectMany(pg => pg.Pages).SelectMany(p => p.Sections.Values.Cast<SectionControl>().SelectMany(s => s.Controls)).ToList())
            {
                string columnName = c.ColumnName.ToSafeString().Trim();
                string tableName = c.TableName.ToSafeString().Trim();
                if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(columnName))
                {
                    // To derive the table name and column name from the data source path. 
                    if (!string.IsNullOrEmpty(c.DataSourcePath))
                    {
                        // A three-part path supplies both names, replacing them even if only one
                        // was empty. For example, "X.ORDERS.STATUS" gives table ORDERS and column
                        // STATUS. Any other part count leaves the names as they were.
                        string[] parts = c.DataSourcePath.Split(".".ToCharArray());
                        if (parts != null && parts.Length == 3)
                        {
                            tableName = parts[1].ToSafeString().Trim();
                            columnName = parts[2].ToSafeString().Trim();
                        }
                    }
                }

                // Every control except the three listed types reaches the validation lookup here.
                if (c.DynamicControlDataType != ControlType.MultipleSelectionTextBox && c.DynamicControlDataType != ControlType.MultipleSelectionGridBox && c.DynamicControlDataType != ControlType.PertinentGridButton)
                {
                    OptiMobileContext.Current.ValidationController.GetValidationFieldForControl(c, viewModel, tableName, columnName);
                }
            }
            // Page highlight strings are built only after every control has gone through the
            // validation lookup.
            AddDataHighlightPropertiesInPage(viewModel);
        }

        private static void AddDataHighlightPropertiesInPage(ChartViewModel viewModel)
        {
            foreach (Page page in viewModel.PageGroups.SelectMany(pg => pg.Pages))
            {
                // This overwrites the value read from the XML attribute in GetPage. Control paths
                // are joined and every "Properties." is removed, so "Properties.A" and
                // "Properties.B" become "A,B".
                page.HighlightProperties = page.Sections.Values.Cast<SectionControl>().SelectMany(s => s.Controls).Where(c => !string.IsNullOrEmpty(c.HighlightPropertyPath)).Select(g => g.HighlightPropertyPath)
                       .Join(",").Replace("Properties.", "");
                // Static screen rules are matched by comparing each rule's Value with the page id
                // as a double. The names in each matching rule's Key are appended. For example,
                // "A,B" plus rules R1 and R2 gives "A,B,R1,R2".
                if (OptiMobileContext.Current.StaticScreenRulesCollections.Any(r => r.Value.Equals(page.PageId.GetDouble())))
                {
                    // To collecting rulenames.
                    if (string.IsNullOrEmpty(page.HighlightProperties))
                    {
                        page.HighlightProperties = OptiMobileContext.Current.StaticScreenRulesCollections.Where(r => r.Value.Equals(page.PageId.GetDouble())).SelectMany(k => k.Key).Select(g => g).Join(",").Replace("Properties.", "");
                    }
                    else
                    {
                        page.HighlightProperties = page.HighlightProperties + "," + OptiMobileContext.Current.StaticScreenRulesCollections.Where(r => r.Value.Equals(page.PageId.GetDouble())).SelectMany(k => k.Key).Select(g => g).Join(",").Replace("Properties.", "");
                    }
                }
                

            }
        }
        /// <summary>
        /// The Name attribute is required, since reading its Value throws when it is missing. Pages
        /// are built first, and their tables are then merged into the group and into
        /// TableDictionary.
        /// </summary>
        private PageGroup GetPageGroup(XElement pg, ICommand changeSectionCommand, object dataSource)
        {
            PageGroup group = new PageGroup
            {
                DisplayName = pg.Attribute("Name").Value,
                IsVisible = true,
                Tables = new ObservableCollection<DynamicTableDefinition>(),
                PageGroupId = GetAttributeValue(pg, "PageGroupId"),
                Pages = new ObservableCollection<Page>(pg.Elements("Page").Select(p => GetPage(pg, p, changeSectionCommand, dataSource)))
            };
            group.Pages.ForEach(p => group.Tables.AddRange(p.Tables));
            group.Tables.ForEach(t =>
            {
                // A new group id starts its list with the current table. The Contains check then
                // keeps that table, and any table shared by several pages, from being added twice.
                if (!TableDictionary.ContainsKey(group.PageGroupId))
                {
                    TableDictionary.Add(group.PageGroupId, new ObservableCollection<DynamicTableDefinition>() { t });
                }
                if (TableDictionary[group.PageGroupId].Count == 0 || !TableDictionary[group.PageGroupId].Contains(t))
                {
                    TableDictionary[group.PageGroupId].Add(t);
                }
            });
            // Each page id maps to its group id. A page id repeated in a later group is
            // overwritten by that later group.
            group.Pages.ForEach(p => PageGroupName[p.PageId] = group.PageGroupId);
            return group;
        }

        private Page GetPage(XElement pg, XElement p, ICommand changeSectionCommand, object dataSource)
        {
            // IsDynamic is false when the attribute is absent, and bool.Parse throws on text that
            // is not a boolean. For example, group "Vitals" with page "Summary" gives the
            // breadcrumb "Vitals > Summary".
            return new Page
            {
                IsDynamic = (p.Attribute("IsDynamic") != null && bool.Parse(p.Attribute("IsDynamic").Value)),
                BreadcrumbText = pg.Attribute("Name").Value + " > " + p.Attribute("Name").Value,
                DisplayName = p.Attribute("Name").Value,
                ChangeSectionCommand = changeSectionCommand,
                LayoutData = GetLayoutData(p, dataSource),
                Sections = GetSections(p, dataSource),
                IsEnabled = true,
                HighlightProperties = GetAttributeValue(p, "HighlightProperties"),
                VisibleCollapsedPropertyPath = GetAttributeValue(p, "VisibleCollapsedPropertyPath"),
                PageGroupId = GetAttributeValue(pg, "PageGroupId"),
                PageId = GetAttributeValue(p, "PageId"),
                Tables = GetTables(p, true),
            };
        }

        // Properties sort based on Ordinal value.
        private static int SortControlOrdinal(DynamicControlData x, DynamicControlData y)
        {
            // The result is 1, -1 or 0, so Comparison-based sorts order controls by ascending
            // Ordinal. For example, ordinals 3 and 5 give -1, which places x first.
            if (x.Ordinal > y.Ordinal)
            {
                return 1;
            }
            if (x.Ordinal < y.Ordinal)
            {
                return -1;
            }
            return 0;
        }

    }
}
