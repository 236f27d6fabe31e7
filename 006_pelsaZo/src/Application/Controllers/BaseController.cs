/*
 * Sets up and opens a screen. A subclass supplies its tables, lookups, commands, child view models
 * and properties through the abstract Create hooks. Initialization runs the Register methods in a
 * fixed order, and each one calls its hook and then publishes the results into the dynamic
 * property bags on Model. Every public Show or Open method runs Initialization first, so Model and
 * LookupService must already be set. The combo-box and multiple-selection helpers add computed
 * properties that convert between a raw column value in Tables and LookupValue objects from
 * Lookups.
 */
using pelsaZo.Application.Services;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace pelsaZo.Application.Controllers
{
    public abstract class BaseController<T, TView> : Controller where T : BaseViewModel<TView> where TView : IView
    {
        private T model;
        protected T Model
        {
            get { return model; }
            set { model = value; }
        }

        private ILookupService lookupService;
        protected ILookupService LookupService
        {
            get { return lookupService; }
            set { lookupService = value; }
        }

        /// <summary>
        /// Keyed by table name. The helpers upper-case tableName before indexing here, so keys must
        /// be upper case to be found.
        /// </summary>
        private Dictionary<string, TableRow> tables = new Dictionary<string, TableRow>();
        protected Dictionary<string, TableRow> Tables
        {
            get { return tables; }
            set { tables = value; }
        }

        /// <summary>
        /// Keyed by upper-cased lookup type. RegisterLookups uses Dictionary.Add, so a duplicate
        /// key throws, for example when LookupsRequired has both "status" and "STATUS".
        /// </summary>
        private Dictionary<string, ObservableCollection<object>> lookups = new Dictionary<string, ObservableCollection<object>>();
        protected Dictionary<string, ObservableCollection<object>> Lookups
        {
            get { return lookups; }
            set { lookups = value; }
        }

        /// <summary>
        /// Stays null until CreateViewModels assigns it, and RegisterViewModels skips its copying
        /// in that case.
        /// </summary>
        private Dictionary<string, BaseViewModel> viewModels;
        protected Dictionary<string, BaseViewModel> ViewModels
        {
            get { return viewModels; }
            set { viewModels = value; }
        }

        /// <summary>
        /// Each entry is exposed on Model.Commands by RegisterCommands through a getter and setter
        /// that index this dictionary.
        /// </summary>
        private Dictionary<string, System.Windows.Input.ICommand> commands;
        protected Dictionary<string, System.Windows.Input.ICommand> Commands
        {
            get { return commands; }
            set { commands = value; }
        }

        /// <summary>
        /// Maps a Lookups key to the lookup type passed to LookupService. RegisterLookups
        /// upper-cases both the key and the value.
        /// </summary>
        private Dictionary<string, string> lookupsRequired;
        protected Dictionary<string, string> LookupsRequired
        {
            get { return lookupsRequired; }
            set { lookupsRequired = value; }
        }

        #region - Overridden Methods -
        protected abstract void CreateLookups();

        protected abstract void CreateConstantLookups();

        protected abstract void CreateFilterLookups();

        protected virtual void PerformSpecificAction() { }

        protected abstract void CreateViewModels();

        /// <summary>
        /// Copies every property definition from Model's Tables, Lookups, Properties and Commands
        /// bags into each child view model, so children bind to the same tables, lookups and
        /// commands. In Initialization this runs after tables, lookups and commands are registered,
        /// so those bags are already filled.
        /// </summary>
        protected void RegisterViewModels()
        {
            CreateViewModels();
            if (this.viewModels != null)
            {
                this.viewModels.Keys.ForEach(k =>
                {
                    this.model.Tables.Properties.ForEach(p =>
                    {
                        this.viewModels[k].Tables.AddProperty(p);
                    });

                    this.model.Lookups.Properties.ForEach(p =>
                    {
                        this.viewModels[k].Lookups.AddProperty(p);
                    });

                    this.model.Properties.Properties.ForEach(p =>
                    {
                        this.viewModels[k].Properties.AddProperty(p);
                    });

                    this.model.Commands.Properties.ForEach(p =>
                    {
                        this.viewModels[k].Commands.AddProperty(p);
                    });
                });
            }
        }

        protected abstract void CreateCommands();

        protected void RegisterCommands()
        {
            CreateCommands();
            if (this.commands != null)
            {
                this.commands.Keys.ForEach(k =>
                {
                    // The lambdas capture k and index the dictionary on every access. A command
                    // replaced in the dictionary is therefore seen through the property, and
                    // setting the property writes back into the dictionary.
                    this.model.Commands.Property<System.Windows.Input.ICommand>(k, () => this.commands[k], c => this.commands[k] = c);
                });
            }
        }

        protected abstract void CreateTable();

        protected void RegisterTables()
        {
            CreateTable();
            this.tables.ForEach(t =>
            {
                this.model.Tables.AddTableProperty(t.Key, t.Value);
            });
        }

        /// <summary>
        /// Order matters here. Required lookups are loaded from the service first, then the filter
        /// and constant hooks run and can read or add to Lookups, and only then is every entry
        /// published to Model. Example: LookupsRequired {"status": "order_status"} produces
        /// Lookups["STATUS"] filled from GetLookupFor("ORDER_STATUS").
        /// </summary>
        protected void RegisterLookups()
        {
            CreateLookups();
            this.LookupsRequired.ForEach(l =>
            {
                // The service result is wrapped in a new ObservableCollection so bound views see
                // later adds and removes.
                this.Lookups.Add(l.Key.ToUpper(), new ObservableCollection<object>(this.lookupService.GetLookupFor(l.Value.ToUpper())));
            });

            CreateFilterLookups();

            CreateConstantLookups();

            this.Lookups.ForEach(l =>
            {
                this.model.Lookups.AddLookupsProperty(l.Key, l.Value);
            });
        }

        protected abstract void CreateProperties();

        /// <summary>
        /// Copies the properties built by CreateProperties into each child view model, as
        /// RegisterViewModels did for the other bags.
        /// </summary>
        protected void RegisterProperties()
        {
            CreateProperties();
            this.ViewModels.ForEach(v =>
            {
                this.model.Properties.Properties.ForEach(p =>
                {
                    v.Value.Properties.AddProperty(p);
                });
            });
        }

        protected abstract void CreateUniqueProperties();

        protected abstract void GetSelectedProcedureData();

        /// <summary>
        /// Runs last in Initialization, after all tables, lookups and properties exist.
        /// </summary>
        protected void RegisterSelectedProcedureData()
        {
            GetSelectedProcedureData();
        }

        /// <summary>
        /// These overloads forward to the full version with null for dependentProperties and
        /// nullValue.
        /// </summary>
        protected void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty)
        {
            AddPropertyForComboBox(tables, tableName, propertyName, lookupType, lookupForProperty, null, null);
        }

        protected void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty, string[] dependentProperties)
        {
            AddPropertyForComboBox(tables, tableName, propertyName, lookupType, lookupForProperty, dependentProperties, null);
        }

        protected void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty, object nullValue)
        {
            AddPropertyForComboBox(tables, tableName, propertyName, lookupType, lookupForProperty, null, nullValue);
        }

        /// <summary>
        /// Adds a LookupValue-typed property to the named table model. The getter returns the first
        /// lookup whose Value compares equal to the raw column in Tables, so a column holding 3
        /// yields the LookupValue with Value 3. The setter writes the chosen Value, or nullValue
        /// when the selection is cleared. It then raises change events for the combo property, the
        /// raw column and each dependent property so bound controls refresh.
        /// </summary>
        protected void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty, string[] dependentProperties, object nullValue)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            // tableName, once upper-cased, must name an existing property of tables. Otherwise
            // FirstOrDefault returns null and the call throws.
            DynamicModel table = tables.Properties.Where(p => p.Name == tableName).FirstOrDefault().Getter(tables) as DynamicModel;
            table.Property(propertyName, typeof(LookupValue), () =>
            {
                // Lookups[lookupType] is read at get time, so a missing lookup type only fails
                // when the property is first read.
                return Lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])).FirstOrDefault();
            },
            s =>
            {
                Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : nullValue;
                table.RaisePropertyChangedEvent(propertyName);
                table.RaisePropertyChangedEvent(lookupForProperty);
                if(dependentProperties != null)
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
            AddPropertyForMultipleSelection(tables, tableName, propertyName, lookupType, lookupForProperty, null, null);
        }

        protected void AddPropertyForMultipleSelection(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty, string[] dependentProperties)
        {
            AddPropertyForMultipleSelection(tables, tableName, propertyName, lookupType, lookupForProperty, dependentProperties, null);
        }

        protected void AddPropertyForMultipleSelection(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty, object nullValue)
        {
            AddPropertyForMultipleSelection(tables, tableName, propertyName, lookupType, lookupForProperty, null, nullValue);
        }

        /// <summary>
        /// Adds an IEnumerable property for a column that stores several lookup values in one
        /// delimited string.
        /// </summary>
        protected void AddPropertyForMultipleSelection(DynamicModelBase tables, string tableName, string propertyName, string lookupType, string lookupForProperty, string[] dependentProperties, object nullValue)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();
            tables.GetValue<DynamicModel>(tableName).Property(propertyName, typeof(IEnumerable),
                () =>
                {
                    // An empty or missing column yields an empty list rather than null.
                    string value = Tables[tableName].Value<object>(lookupForProperty).ToSafeString();
                    if (string.IsNullOrEmpty(value))
                    {
                        return new List<LookupValue>(); ;
                    }
                    else
                    {
                        // Splits on StringDeclarations.StringDelimiter, trims each piece, maps it
                        // to the first matching lookup and drops pieces with no match. Example:
                        // values "1" and "9" where only 1 is in the lookup return one LookupValue.
                        return value.Split(new string[] { StringDeclarations.StringDelimiter }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).Select(v => Lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(v)).FirstOrDefault()).Where(l => l != null).ToArray();
                    }
                },
                s =>
                {
                    // A null selection stores an empty string, not nullValue. Lookups whose Value
                    // is null are left out before joining.
                    Tables[tableName][lookupForProperty] = s != null ? (s as IEnumerable).Cast<LookupValue>().Select(l => l.Value).Where(v => v != null).Select(v => v.ToString()).Join(StringDeclarations.StringDelimiter) : string.Empty;
                }
            );
        }

        private static string GetDisplayMember(IEnumerable value)
        {
            string displayMember = string.Empty;
            foreach(LookupValue lookup in value)
            {
                displayMember += lookup.Value?.ToString();
            }
            return displayMember;
        }

        #endregion - Overridden Methods

        /// <summary>
        /// Opens the screen modally after a full Initialization.
        /// </summary>
        public void ShowAsMainWindow()
        {
            Initialization();
            this.model.ShowDialog();
        }

        public void ShowAsMainWindow(IView parentWindow)
        {
            Initialization();
            this.model.ShowDialog(parentWindow);
        }

        /// <summary>
        /// The view is hidden right after Show, so the screen is initialized and live without staying visible.
        /// </summary>
        public void OpenInHiddenMode()
        {
            Initialization();
            // Show must come before Hide so the view is actually created and running before it is
            // hidden.
            this.model.Show();
            this.model.View.Hide();
        }

        /// <summary>
        /// Expects Model to be a VitalsViewModel; any other type makes the cast null and the
        /// CurrentViewModel access throws. Protocol action and comments prefill the procedure row
        /// only when ProcedureEventId is 0 and the text is non-empty. After the dialog closes, it
        /// returns the PR_VITALS EVENTID read as a decimal.
        /// </summary>
        public decimal ShowAsMainWindowFromProtocol(IView parentWindow, ProtocolCommandViewModel command)
        {
            Initialization();
            ProcedureBaseViewModel currentVM = (this.Model as VitalsViewModel).CurrentViewModel as ProcedureBaseViewModel;
            if (currentVM != null)
            {
                if (!string.IsNullOrEmpty(command.ProcedureAction) && command.ProcedureEventId == 0)
                {
                    currentVM.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3] = command.ProcedureAction;
                }
                if (!string.IsNullOrEmpty(command.ProcedureComments) && command.ProcedureEventId == 0)
                {
                    currentVM.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.COMMENTS] = command.ProcedureComments;
                }
            }

            this.model.ShowDialog(parentWindow);

            return this.Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID].GetDecimal();
        }

        /// <summary>
        /// Prefills the current procedure from the Broselow model by ProcedureId. "1" sets FIELD3,
        /// FIELD1 and FIELD6; "3" sets FIELD5 and FIELD3. Any other id shows the dialog without
        /// prefill. The dialog result is returned cast to bool.
        /// </summary>
        public bool ShowAsMainWindowFromBroselow(IView parentWindow, BroselowToolModel broselowModel)
        {
            Initialization();
            ProcedureBaseViewModel currentVM = (this.Model as VitalsViewModel).CurrentViewModel as ProcedureBaseViewModel;
            if (broselowModel.ProcedureId == "1" && currentVM != null)
            {
                currentVM.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3] = broselowModel.MedEnergy;
                currentVM.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD1] = broselowModel.Value;               
                currentVM.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD6] = (broselowModel.UnitId);
            }
            else if(broselowModel.ProcedureId == "3" && currentVM != null)
            {
                currentVM.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD5] = broselowModel.MedEnergy;
                // FIELD5 is also set through the PR_PROCEDURES dynamic model, in addition to
                // TablesRequired.
                currentVM.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_PROCEDURES).SetValue<string>(ColumnStringDeclarations.FIELD5, broselowModel.MedEnergy);
                currentVM.TablesRequired[TableStringDeclarations.PR_PROCEDURES][ColumnStringDeclarations.FIELD3] = broselowModel.Name;

            }

            return (bool)this.model.ShowDialog(parentWindow);
        }

        /// <summary>
        /// RegisterCommands must precede RegisterViewModels so the commands are copied to the
        /// children. Lookups are never cleared, so running this twice on one instance makes
        /// Lookups.Add throw on the existing keys. Call a Show or Open method only once per
        /// controller.
        /// </summary>
        private void Initialization()
        {
            RegisterTables();
            RegisterLookups();
            RegisterCommands();
            RegisterViewModels();
            RegisterProperties();
            CreateUniqueProperties();
            PerformSpecificAction();
            RegisterSelectedProcedureData();
        }
    }
}
