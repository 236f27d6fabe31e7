/*
 * Enters or views a comment on a patient followup record in a modal dialog and, on save, emails
 * subscribed users. The dialog is usable only after AttachModel(patientId) runs. That call loads
 * the followup row keyed by the given row's PRID and SEQ and the hospital-unit lookup, publishes
 * both to the view model, adds the unit combo-box property, and wires save, cancel and close
 * commands and a change listener. SaveCommand stamps the row, saves it, then notifies subscribers
 * using the stored patient id. ShowNewWindow switches between editable and read-only buttons
 * before showing the dialog.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using ValidationRules;

namespace pelsaZo.Application.Controllers
{
    public class FollowupCommentController : Controller
    {
        private FollowupCommentViewModel model;
        private IMessageBoxService messageBoxService;
        private ILookupService lookupService;
        private IFollowupService followupService;

        /// <summary>
        /// Supplies PRID and SEQ: AttachModel reads them to load the comment row, and SaveCommand
        /// writes them back onto it.
        /// </summary>
        private TableRow patientFollwoupRow;

        /// <summary>
        /// Lookup lists keyed by lookup name; the combo-box getter indexes this with the
        /// upper-cased name, so keys must already be upper case.
        /// </summary>
        private Dictionary<string, ObservableCollection<object>> Lookups = new Dictionary<string, ObservableCollection<object>>();
        private Dictionary<string, TableRow> Tables = new Dictionary<string, TableRow>();
        /// <summary>
        /// Kept from AttachModel only to fill the notification email body.
        /// </summary>
        private decimal? patientId;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">FollowupCommentViewModel</param>
        /// <param name="lookupService">ILookupService</param>
        /// <param name="followupService">IFollowupService</param>
        /// <param name="messageBoxService">IMessageBoxService</param>
        /// <param name="patientFollwoupRow">TableRow</param>
        public FollowupCommentController(FollowupCommentViewModel model, ILookupService lookupService,
            IFollowupService followupService, IMessageBoxService messageBoxService, TableRow patientFollwoupRow)
        {
            this.model = model;
            this.messageBoxService = messageBoxService;
            this.lookupService = lookupService;
            this.followupService = followupService;
            this.patientFollwoupRow = patientFollwoupRow;
        }

        /// <summary>
        /// Must run once after construction and before ShowNewWindow. Save, cancel and the
        /// modification check index Tables, which stays empty until this runs.
        /// </summary>
        internal void AttachModel(decimal? patientId)
        {
            this.patientId = patientId;

            Lookups[LookupStringDeclarations.HOSPITALUNIT] = new ObservableCollection<object>(lookupService.GetLookupFor(LookupStringDeclarations.HOSPITALUNIT));

            // Fetches the followup row matching the given row's PRID and SEQ, with both keys
            // converted to decimal by SafeConvert.
            Tables[TableStringDeclarations.PR_PT_FOLLOWUP] = followupService.GetTableRow(TableStringDeclarations.PR_PT_FOLLOWUP,
                new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.PRID, patientFollwoupRow[ColumnStringDeclarations.PRID].SafeConvert<decimal>()},
                    { ColumnStringDeclarations.SEQ, patientFollwoupRow[ColumnStringDeclarations.SEQ].SafeConvert<decimal>()}
                });

            Tables[TableStringDeclarations.PR_PT_FOLLOWUP][ColumnStringDeclarations.PRID] = patientFollwoupRow[ColumnStringDeclarations.PRID].SafeConvert<decimal>();

            // Publishing must precede AddComboBoxProperty, which looks the table up on
            // model.Tables by name.
            Tables.ForEach(t => model.Tables.AddTableProperty(t.Key, t.Value));
            Lookups.ForEach(t => model.Lookups.AddLookupsProperty(t.Key, t.Value));

            AddComboBoxProperty(model);

            model.SaveCommand = new RelayCommand<FollowupCommentViewModel>(o => { SaveCommand(); });
            model.CancelCommand = new RelayCommand<FollowupCommentViewModel>(o => { CancelCommand(); });
            // Close exits with no check for changes; ShowNewWindow makes it visible only in
            // read-only mode.
            model.CloseCommand = new RelayCommand<FollowupCommentViewModel>(o => { CloseCommand(); });

            AddWeakEventListener();
        }

        private void AddWeakEventListener()
        {
            AddWeakEventListener(Tables[TableStringDeclarations.PR_PT_FOLLOWUP], OnValueChanged);
        }

        private void OnValueChanged(object sender, PropertyChangedEventArgs args)
        {
            // Every property change resets the row state to Original; nothing else is recomputed.
            Tables[TableStringDeclarations.PR_PT_FOLLOWUP].RowState = TableRowState.Original;
        }

        /// <summary>
        /// This method will save the patient followup comment
        /// </summary>
        private void SaveCommand()
        {
            // Before saving, the row is stamped with the followup keys, the current user id, local
            // time from DateTime.Now and the fixed TYPE "S", overwriting any edits to those
            // columns.
            Tables[TableStringDeclarations.PR_PT_FOLLOWUP][ColumnStringDeclarations.PRID] = patientFollwoupRow[ColumnStringDeclarations.PRID];
            Tables[TableStringDeclarations.PR_PT_FOLLOWUP][ColumnStringDeclarations.SEQ] = patientFollwoupRow[ColumnStringDeclarations.SEQ];
            Tables[TableStringDeclarations.PR_PT_FOLLOWUP][ColumnStringDeclarations.USER_ID] = OptiMobileContext.Current.CurrentUser.UserId;
            Tables[TableStringDeclarations.PR_PT_FOLLOWUP][ColumnStringDeclarations.DT] = DateTime.Now;
            Tables[TableStringDeclarations.PR_PT_FOLLOWUP][ColumnStringDeclarations.TYPE] = "S";

            // Saves under the followup table name, with the same sequence-name constant passed
            // twice.
            followupService.SaveExtRptDetails(Tables[TableStringDeclarations.PR_PT_FOLLOWUP],
                ColumnStringDeclarations.SQL_PR_PT_FOLLOWUP_ID, TableStringDeclarations.PR_PT_FOLLOWUP, ColumnStringDeclarations.SQL_PR_PT_FOLLOWUP_ID);
            
            //to send email to subscribed users
            SendCommentsNotification(Convert.ToDecimal(Tables[TableStringDeclarations.PR_PT_FOLLOWUP][ColumnStringDeclarations.PRID]), patientId);
            // Runs after the notifications, so the dialog stays open until every email call
            // returns.
            model.Close();
        }

        /// <summary>
        /// This method will cancel the patient followup comment
        /// </summary>
        private void CancelCommand()
        {
            // Confirmation is asked only when a field differs from its original. Answering No
            // keeps the dialog open with the edits intact.
            if (IsRowModified())
            {
                if (messageBoxService.ShowYesNo(StringDeclarations.Confirmation, MessageDeclarations.WindowCancel,
                        CustomDialogIcon.Information, StringDeclarations.Yes, StringDeclarations.No) == CustomDialogResult.Yes)
                {
                    // RejectChanges restores the original values before the dialog closes.
                    Tables[TableStringDeclarations.PR_PT_FOLLOWUP].RejectChanges();
                    model.Close();
                }
            }
            else
            {
                model.Close();
            }
        }

        /// <summary>
        /// This method will close the patient followup comment popup
        /// </summary>
        private void CloseCommand()
        {
            // Closes without checking for changes; it is meant for the read-only view.
            model.Close();
        }

        /// <summary>
        /// This method is used to Send Comments Email Notification
        /// </summary>
        /// <param name="prId">PrId</param>
        /// <param name="ptId">PtId</param>
        private void SendCommentsNotification(decimal? prId, decimal? ptId)
        {
            // Each subscriber row gets an email only if hosp_pt_notes_opt_in is above zero, the
            // email is non-empty and the privilege string contains "USERHOSPALERT_S" (a
            // case-sensitive match). Privileges are fetched for every row before these checks. For
            // example, opt-in 1 with an address and that privilege sends; opt-in 0 skips.
            DataTable dt = followupService.GetFollowupCommentsEmailSubscribers(prId);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string privilegestring = followupService.GetPriviledges(Convert.ToDecimal(dt.Rows[i]["user_id"]), Convert.ToDecimal(dt.Rows[i]["service_id"]), "S", "UserHospAlert_S");
                if (dt.Rows[i]["hosp_pt_notes_opt_in"].GetDecimal() > 0 && String.IsNullOrEmpty(dt.Rows[i]["email"].ToSafeString()) == false
                    && privilegestring.Contains("USERHOSPALERT_S"))
                {
                    // send email with the text specified in the appSettings
                    string body = ConfigurationManager.AppSettings["FollowupCommentEmail"].ToSafeString();
                    // Fills the configured template with {0} = PRID, {1} = service name and {2} =
                    // patient id. A missing setting gives an empty body, and an index above 2 in
                    // the template makes String.Format throw FormatException.
                    body = String.Format(body, prId, dt.Rows[i]["service_name"].ToSafeString(), ptId);
                    string subject = String.Format("evteZa Patient Update for PRID: {0}", prId);
                    // Sends from the MAIL-FROM setting to the subscriber's address, with the
                    // remaining string arguments empty.
                    EmailController.SendEmail(ConfigurationManager.AppSettings["MAIL-FROM"], dt.Rows[i]["email"].ToSafeString(), "", "", subject, body, "");
                }
            }
        }

        /// <summary>
        /// This method is used to Check the Row Modification
        /// </summary>
        /// <returns>bool</returns>
        private bool IsRowModified()
        {
            // Compares current and original values as ToSafeString text, so equal text counts as
            // unchanged. PRID is skipped because AttachModel overwrites it, and null current
            // values are never reported.
            object origValue = null;
            object value = null;
            for (int i = 0; i < Tables[TableStringDeclarations.PR_PT_FOLLOWUP].PropertyNames.Length; i++)
            {
                origValue = Tables[TableStringDeclarations.PR_PT_FOLLOWUP].GetOriginalValue(Tables[TableStringDeclarations.PR_PT_FOLLOWUP].PropertyNames[i]); ;
                value = Tables[TableStringDeclarations.PR_PT_FOLLOWUP][Tables[TableStringDeclarations.PR_PT_FOLLOWUP].PropertyNames[i]];

                if (value != null && Tables[TableStringDeclarations.PR_PT_FOLLOWUP].PropertyNames[i] != ColumnStringDeclarations.PRID
                    && origValue.ToSafeString() != value.ToSafeString())
                {
                    return true;
                }
            }
            return false;
        }

        #region Combo box lookup

        /// <summary>
        /// This method is used to Add Property For ComboBox
        /// </summary>
        /// <param name="tables">TableRow</param>
        /// <param name="tableName">table name</param>
        /// <param name="propertyName">property name</param>
        /// <param name="lookupType">lookup type</param>
        /// <param name="lookupForProperty">lookup for property</param>
        private void AddPropertyForComboBox(DynamicModelBase tables, string tableName, string propertyName, string lookupType,
            string lookupForProperty)
        {
            tableName = tableName.ToUpper();
            lookupType = lookupType.ToUpper();

            // FirstOrDefault yields null when no table property has this name, so AttachModel must
            // publish the table before this runs.
            IPropertyDefinition properties = tables.Properties.Where(p => p.Name == tableName).FirstOrDefault();

            DynamicModel table = properties.Getter(tables) as DynamicModel;
            table.Property(propertyName, typeof(LookupValue), () => Lookups[lookupType].Where(l => (l as LookupValue).Value.Compare(Tables[tableName][lookupForProperty])).FirstOrDefault(),
                s =>
                {
                    Tables[tableName][lookupForProperty] = s != null ? (s as LookupValue).Value : null;
                    table.RaisePropertyChangedEvent(propertyName);
                    table.RaisePropertyChangedEvent(lookupForProperty);
                });
        }

        /// <summary>
        /// This method is used to Add combo box property
        /// </summary>
        /// <param name="model">FollowupCommentViewModel</param>
        private void AddComboBoxProperty(FollowupCommentViewModel model)
        {
            AddPropertyForComboBox(model.Tables, TableStringDeclarations.PR_PT_FOLLOWUP, PropertyStringDeclarations.HOSPITALUNITVALUE,
               LookupStringDeclarations.HOSPITALUNIT, ColumnStringDeclarations.HOSPUNIT);
        }
        #endregion

        /// <summary>
        /// This method is used to Show New Window
        /// </summary>
        /// <param name="parentWindow">parent window</param>
        /// <param name="chartTitle">chart title</param>
        /// <param name="isEditable">edit able</param>
        /// <returns>bool</returns>
        public bool? ShowNewWindow(IView parentWindow, string chartTitle, bool isEditable)
        {
            // An isEditable of true shows Save, Cancel and the keypad and hides Close; false shows
            // only Close, giving a read-only view.
            model.IsCancelVisible = isEditable;
            model.IsSaveVisible = isEditable;
            model.IsKeyPadVisible = isEditable;
            model.IsCloseVisible = !isEditable;
            model.DisplayTitle = chartTitle;
            // The dialog result is read with .Value, so a null result throws
            // InvalidOperationException; true returns true, and false returns false.
            if (model.ShowDialog(parentWindow).Value)
            {
                return true;
            }

            return false;
        }
    }
}
