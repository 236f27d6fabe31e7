/*
 * Edits one blood administration entry by loading three rows for the selected event (the
 * procedure, a complication selection and the blood product) and writing them back when the vitals
 * entry is saved. The constructor fills TablesRequired and publishes each row on Tables, then
 * fills LookupsRequired and publishes each list on Lookups, and only then attaches the *VALUE
 * properties, which fetch those published table models by name. Each loaded row is accepted once
 * its starting values are set, so RemoveProcedure's RejectChanges returns to that point. Saving
 * writes the procedure, then its complications, then the blood product.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// View model for one blood administration entry: the unit given, kept in the blood product
    /// row of the event (PR_BLOOD_PRODUCTS: product, blood type, patient verified, cross-matched,
    /// transfusion order, clinical indicator; PTA 0 as it is given during the call), and the usual
    /// success, response, complication and authorization fields.
    /// </summary>
    public class ProcedureBloodAdministrationViewModel : ProcedureBaseViewModel
    {
        /// <summary>
        /// The complication used as the default when the service enables one.
        /// </summary>
        private const int CompValue = 4500;

        private readonly ILookupService _lookupService;
        private readonly IVitalService _vitalService;
        private readonly ChartDetails _chartDetails;

        /// <summary>
        /// Lookups fetched by name from the lookup service; CREWID and AUTHORIZATION are built
        /// separately in RegisterLookups.
        /// </summary>
        private readonly string[] _lookupsRequired =
        {
            LookupStringDeclarations.SUCCESSFUL, LookupStringDeclarations.COMPLICATIONS, LookupStringDeclarations.RESPONSE,
            LookupStringDeclarations.ROLEPERFORMED, LookupStringDeclarations.BLOODPRODUCT, LookupStringDeclarations.BLOODTYPE,
            LookupStringDeclarations.YESNO, LookupStringDeclarations.TRANSFUSIONORDER, LookupStringDeclarations.CLINICALINDICATOR
        };

        public ProcedureBloodAdministrationViewModel(ILookupService lookupService, IVitalService vitalService, ChartDetails chartDetails)
        {
            _lookupService = lookupService;
            _vitalService = vitalService;
            _chartDetails = chartDetails;

            // The order matters: RegisterAttachedLookup fetches the table models that
            // RegisterTables publishes on Tables, and its getters read the lists RegisterLookups
            // fills. RegisterProperties and RegisterCommands are not called here.
            RegisterTables();
            RegisterLookups();
            RegisterAttachedLookup();

        }

        #region Properties

        #endregion

        #region Public Methods

        public override void SaveProcedure(object vitalsTable)
        {
            TableRow procedure = TablesRequired[TableStringDeclarations.PR_PROCEDURES];
            // The default is applied again here because the user may have cleared every
            // complication after opening; when PR_COMPLICATION_DEFAULT is off the column stays
            // empty, so no complication rows are inserted.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }
            // vitalsTable must be a TableRow: any other object becomes null here and the next line
            // throws.
            TablesRequired[TableStringDeclarations.PR_VITALS] = vitalsTable as TableRow;
            // The procedure takes the vitals entry's event and time, replacing the DT it was
            // loaded with; EVENTID has to be set before SaveSelection, whose inserted complication
            // rows copy the procedure's PRID and EVENTID.
            procedure[ColumnStringDeclarations.EVENTID] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.EVENTID];
            procedure[ColumnStringDeclarations.DT] = TablesRequired[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.DT];
            procedure[ColumnStringDeclarations.PROCEDURE] = StringDeclarations.BloodAdministration;
            // COMMENTS is rebuilt on every save as the user's text, one space, then the generated
            // summary of the procedure, its complications and the blood product; empty user text
            // leaves the result starting with that space.
            procedure[ColumnStringDeclarations.COMMENTS] = procedure[ColumnStringDeclarations.USER_COMMENTS].ToSafeString() + " "
                + CommentGenerator.GetBloodAdministrationComment(procedure, TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS],
                    TablesRequired[TableStringDeclarations.PR_BLOOD_PRODUCTS]);
            _vitalService.SaveVitals(procedure, TableStringDeclarations.PR_PROCEDURES, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID, ColumnStringDeclarations.SQL_PR_PROCEDURES_ID);

            // Compares the chosen complications with the rows stored when the editor opened: with
            // "a" stored and "a;b" chosen only b is inserted, and with nothing chosen the stored a
            // row is deleted.
            SaveSelection(TableStringDeclarations.PR_PROC_COMPLICATIONS, ColumnStringDeclarations.COMPLICATION, _vitalService.InsertComplications, _vitalService.DeleteComplications);

            TableRow bloodProduct = TablesRequired[TableStringDeclarations.PR_BLOOD_PRODUCTS];
            // The blood product row shares the procedure's event and time; its PRID and PTA were
            // set when it was loaded.
            bloodProduct[ColumnStringDeclarations.EVENTID] = procedure[ColumnStringDeclarations.EVENTID];
            bloodProduct[ColumnStringDeclarations.DT] = procedure[ColumnStringDeclarations.DT];
            _vitalService.SaveVitals(bloodProduct, TableStringDeclarations.PR_BLOOD_PRODUCTS, ColumnStringDeclarations.SQL_PR_BLOOD_PRODUCTS_ID, ColumnStringDeclarations.SQL_PR_BLOOD_PRODUCTS_ID);
        }

        public override bool RemoveProcedure()
        {
            // Rolls every loaded row, SERVICES included, back to the state accepted in
            // RegisterTables; PR_VITALS belongs to the vitals window and is skipped, as are null
            // entries. Always reports that removal may go ahead.
            TablesRequired.Where(t => t.Key != TableStringDeclarations.PR_VITALS && t.Value != null).ForEach(t => t.Value.RejectChanges());
            return true;
        }

        #endregion

        #region Registration

        protected override void RegisterTables()
        {
            decimal prId = _chartDetails.PRID;
            decimal eventId = _chartDetails.SelectedEventId;

            TablesRequired[TableStringDeclarations.SERVICES] = _vitalService.Services;
            // Accepting SERVICES gives RemoveProcedure a baseline for it;
            // GetComplicationDefaultValue reads PR_COMPLICATION_DEFAULT from this row.
            TablesRequired[TableStringDeclarations.SERVICES].AcceptChanges();

            TableRow procedure = _vitalService.GetEditableProcedures(eventId, _chartDetails.SelectedProcedure.ToSafeString());
            procedure[ColumnStringDeclarations.PRID] = prId;
            // With no selected event (id 0) the row gets the current time; otherwise it keeps the
            // DT it was loaded with.
            if (eventId == 0)
            {
                procedure[ColumnStringDeclarations.DT] = DateTime.Now;
            }
            // Accepting here keeps PRID and the new DT in the baseline, so RejectChanges does not
            // clear them.
            procedure.AcceptChanges();
            TablesRequired[TableStringDeclarations.PR_PROCEDURES] = procedure;

            LoadSelection(TableStringDeclarations.PR_PROC_COMPLICATIONS, ColumnStringDeclarations.COMPLICATION, prId,
                _vitalService.GetEditableComplications(eventId, prId), _vitalService.GetComplications(eventId, prId));
            // The default is written after LoadSelection has accepted the row, so it counts as an
            // unsaved change that RemoveProcedure rolls back.
            if (string.IsNullOrEmpty(TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION].ToSafeString()))
            {
                TablesRequired[TableStringDeclarations.PR_PROC_COMPLICATIONS][ColumnStringDeclarations.COMPLICATION] = GetComplicationDefaultValue();
            }
            TableRow bloodProduct = _vitalService.GetEditableBloodProducts(eventId);
            bloodProduct[ColumnStringDeclarations.PRID] = prId;
            bloodProduct[ColumnStringDeclarations.PTA] = 0;
            bloodProduct.AcceptChanges();
            TablesRequired[TableStringDeclarations.PR_BLOOD_PRODUCTS] = bloodProduct;

            // Runs last so the complication and blood product rows are published too; PR_VITALS is
            // not in the dictionary yet and is not published.
            TablesRequired.ForEach(t => Tables.AddTableProperty(t.Key, t.Value));
        }

        protected override void RegisterLookups()
        {
            _lookupsRequired.ForEach(l => LookupsRequired.Add(l, new ObservableCollection<object>(_lookupService.GetLookupFor(l))));
            LookupsRequired.Add(LookupStringDeclarations.CREWID, new ObservableCollection<object>(_vitalService.GetProcedureCrewId(_chartDetails.PRID)));
            // A blank entry with a null Value comes first, so choosing it writes null into
            // CONSULT_EVENTID through AUTHORIZATIONVALUE; entries filtered for the chart's PRID
            // follow, then every row of the query, ordered by NAME.
            LookupsRequired.Add(LookupStringDeclarations.AUTHORIZATION, new ObservableCollection<object> { new LookupValue { Display = "", Value = null } });
            LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(
                _lookupService.GetFilteredLookupFor(LookupStringDeclarations.AUTHORIZATION, _chartDetails.PRID)));
            LookupsRequired[LookupStringDeclarations.AUTHORIZATION].AddRange(new ObservableCollection<object>(
                _lookupService.GetLookupFromQuery("select NAME as Display, ID as value from TB_PRPROCEDURE_AUTH order by NAME")));
            LookupsRequired.ForEach(l => Lookups.AddLookupsProperty(l.Key, l.Value));
        }

        protected override void RegisterAttachedLookup()
        {
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "CREWIDVALUE", LookupStringDeclarations.CREWID, ColumnStringDeclarations.ID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "SUCCESSFULVALUE", LookupStringDeclarations.SUCCESSFUL, ColumnStringDeclarations.S);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "RESPONSEVALUE", LookupStringDeclarations.RESPONSE, ColumnStringDeclarations.RESPONSE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "AUTHORIZATIONVALUE", LookupStringDeclarations.AUTHORIZATION, ColumnStringDeclarations.CONSULT_EVENTID);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_PROCEDURES, "ROLEPERFORMEDVALUE", LookupStringDeclarations.ROLEPERFORMED, ColumnStringDeclarations.ROLE_PERFORMED);
            AddPropertyForMultipleSelection(Tables, TableStringDeclarations.PR_PROC_COMPLICATIONS, "COMPLICATIONSVALUE", LookupStringDeclarations.COMPLICATIONS, ColumnStringDeclarations.COMPLICATION);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "BLOODPRODUCTVALUE", LookupStringDeclarations.BLOODPRODUCT, ColumnStringDeclarations.BLOOD_PRODUCT);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "BLOODTYPEVALUE", LookupStringDeclarations.BLOODTYPE, ColumnStringDeclarations.BLOOD_TYPE);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "PTVERIFIEDVALUE", LookupStringDeclarations.YESNO, ColumnStringDeclarations.PT_VERIFIED);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "CROSSMATCHEDVALUE", LookupStringDeclarations.YESNO, ColumnStringDeclarations.CROSS_MATCHED);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "TRANSFUSIONORDERVALUE", LookupStringDeclarations.TRANSFUSIONORDER, ColumnStringDeclarations.TRANSFUSION_ORDER);
            AddPropertyForComboBox(Tables, TableStringDeclarations.PR_BLOOD_PRODUCTS, "CLINICALINDICATORVALUE", LookupStringDeclarations.CLINICALINDICATOR, ColumnStringDeclarations.CLINICAL_INDICATOR);
        }

        #endregion

        #region Methods

        private string GetComplicationDefaultValue()
        {
            object compDefault = TablesRequired[TableStringDeclarations.SERVICES]["PR_COMPLICATION_DEFAULT"];
            // An empty or null setting gives "", 1 gives "4500", any other integer gives ""; text
            // that is not a number makes Convert.ToInt32 throw.
            return !string.IsNullOrEmpty(compDefault.ToSafeString()) && Convert.ToInt32(compDefault) == 1 ? CompValue.ToSafeString() : string.Empty;
        }

        #endregion
    }
}
