/*
 * Lets a crew member electronically sign a chart (identified by chartDetails.PRID) after
 * confirming and entering a PIN. AttachModel loads the chart's existing signatures and last signed
 * date, builds the crew list from the chart's assigned crew, and wires the save command. Saving
 * checks the selection, asks for confirmation, validates the PIN, and inserts a signature row. It
 * then reloads the list and date and clears the credential fields. The tables dictionary caches
 * the signature list under one key, and errors from the service are logged and shown in message
 * boxes rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Net;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common.Logger;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    public class ElectronicSignatureController : Controller
    {
        ElectronicSignatureViewModel model;
        IMessageBoxService messageBoxService;
        ILookupService lookupService;
        /// <summary>
        /// Holds the chart's signature list under the PR_ESIGNATURES key, and InsertSignature
        /// appends new signatures to it.
        /// </summary>
        Dictionary<string, List<ElectronicSignature>> tables = new Dictionary<string, List<ElectronicSignature>>();
        ChartDetails chartDetails;
        IElectronicSignatureService electronicSignatureService;
        IAuthenticationService authenticationService;
        ICrewService crewService;
        IUserService userService;

        public ElectronicSignatureController(ILookupService lookupService,
                                IMessageBoxService messageBoxService, IElectronicSignatureService electronicSignatureService,
                                IAuthenticationService authenticationService, ICrewService crewService, IUserService userService, ChartDetails chartDetails)
        {
            this.chartDetails = chartDetails;
            this.messageBoxService = messageBoxService;
            this.lookupService = lookupService;
            this.electronicSignatureService = electronicSignatureService;
            this.authenticationService = authenticationService;
            this.crewService = crewService;
            this.userService = userService;
        }
        public void AttachModel(ElectronicSignatureViewModel model)
        {
            this.model = model;

            this.tables[TableStringDeclarations.PR_ESIGNATURES] = GetSignatures();
            // The model gets the first fetched list, and the tables entry is then replaced by a
            // second fetch.
            this.model.SignatureList = this.tables[TableStringDeclarations.PR_ESIGNATURES];
            this.tables[TableStringDeclarations.PR_ESIGNATURES] = GetSignatures();

            RecalculateLastSignedDate();

            this.model.SignChartAsValue = "Crew";

            this.model.SaveSignatureCommand = new RelayCommand<ElectronicSignatureViewModel>(o => SaveSignatureCommand(model), o => CanSaveSignature(model));

            List<decimal> crewIDs = new List<decimal>();
            Crew crew = crewService.GetSelectedCrewUser(chartDetails.PRID);
            // Only crew slots holding an id above zero are kept: for example, slots 12, 0, 7 and 0
            // give the ids {12, 7}.
            if (crew != null)
            {
                if (crew.SelectedCrew1User > 0)
                    crewIDs.Add(crew.SelectedCrew1User);
                if (crew.SelectedCrew2User > 0)
                    crewIDs.Add(crew.SelectedCrew2User);
                if (crew.SelectedCrew3User > 0)
                    crewIDs.Add(crew.SelectedCrew3User);
                if (crew.SelectedCrew4User > 0)
                    crewIDs.Add(crew.SelectedCrew4User);
            }

            // The selectable crew is the subset of all users whose ids were collected above, so
            // with no crew record the list is empty.
            this.model.Crews = new ObservableCollection<LookupValue>(crewService.GetAllUsers().Where(c => crewIDs.Contains((decimal)c.Value)));

            // The current user is preselected only if they are one of the chart's crew; otherwise
            // the selection stays null.
            this.model.SelectedCrew = this.model.Crews.FirstOrDefault(c => c.Value.Equals(OptiMobileContext.Current.CurrentUser.UserId));

        }

        /// <summary>
        /// The order of checks matters: selection first, then confirmation, then PIN, so no insert
        /// happens unless all three pass.
        /// </summary>
        private void SaveSignatureCommand(ElectronicSignatureViewModel model)
        {
            if (model.SelectedCrew == null)
            {
                messageBoxService.ShowOk("No crew member selected", "Please select a user to sign the chart", CustomDialogIcon.Stop);
                return;
            }

            if (messageBoxService.ShowOkCancel("Sign chart?", "This will electronically sign the chart using your credentials", CustomDialogIcon.Question) == CustomDialogResult.Ok)
            {
                // If validation throws, AuthenticateUser has already shown its own failure box, so
                // the user also sees this Invalid PIN box.
                if (AuthenticateUser() == false)
                {
                    messageBoxService.ShowOk("Invalid PIN", "The credentials you entered did not match.", CustomDialogIcon.Stop);
                    return;
                }

                // The new signature carries the chart id, the fixed value 1, the selected user's
                // id, the local current time and null.
                ElectronicSignature signature = new ElectronicSignature(chartDetails.PRID, 1, (decimal)model.SelectedCrew.Value, DateTime.Now, null);
                InsertSignature(signature);

                // Reloaded from the service so the model reflects what was actually stored, not
                // just the local append.
                this.tables[TableStringDeclarations.PR_ESIGNATURES] = GetSignatures();
                this.model.SignatureList = this.tables[TableStringDeclarations.PR_ESIGNATURES];

                RecalculateLastSignedDate();
                // Both credential fields are replaced with empty secure strings so the entered PIN
                // is not kept for the next signing.
                this.model.Password = new SecureString();
                this.model.SSN = new SecureString();
                if (this.model.ClearButton != null)
                {
                    // Raising a Click on the clear button lets the view run its own clearing logic
                    // without the controller knowing it.
                    this.model.ClearButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                }


            }
        }

        /// <summary>
        /// Besides answering the command, this sets SaveSignatureEnabled on the model as a side
        /// effect, each time the command is queried.
        /// </summary>
        private bool CanSaveSignature(ElectronicSignatureViewModel model)
        {
            if (model == null || model.SelectedCrew == null)
                return false;

            this.model.SaveSignatureEnabled = this.crewService.IsCrewMember(chartDetails.PRID, (decimal)model.SelectedCrew.Value);
            return this.model.SaveSignatureEnabled;
        }

        private List<ElectronicSignature> GetSignatures()
        {
            return electronicSignatureService.GetSignatures(chartDetails.PRID);
        }

        private bool AuthenticateUser()
        {
            try
            {
                return ValidatePin();
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.LocalOnly).Error("Unable to authenticate user, please see local administrator", ex);
                messageBoxService.ShowOk("Authentication Failed", "Unable to authenticate user, please see local administrator", CustomDialogIcon.Stop);
                return false;
            }
        }

        private bool ValidatePin()
        {
            if (model == null || model.SelectedCrew == null)
                return false;

            User user = userService.GetAllUsers().FirstOrDefault(u => u.UserId == (decimal)model.SelectedCrew.Value);

            // The PIN is read from the SSN secure string, converted to plain text through
            // NetworkCredential.
            string pin = new NetworkCredential(string.Empty, model.SSN).Password;
            // The user lookup result is passed as is, so it can be null when no user matches the
            // selected id.
            return authenticationService.ValidatePin(user, pin);
        }

        /// <summary>
        /// The row is written through the service first, and the cached list is only extended if
        /// that write succeeds. A failure is logged and shown but not rethrown, so the caller
        /// carries on.
        /// </summary>
        public void InsertSignature(ElectronicSignature signature)
        {
            try
            {
                electronicSignatureService.InsertSignature(signature.ToTableRow());
                this.tables[TableStringDeclarations.PR_ESIGNATURES].Add(signature);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.LocalOnly).Error("Unable to save signature.", ex);
                messageBoxService.ShowOk("Error", "Unable to save signature, please see database administrator", CustomDialogIcon.Stop);
            }
        }

        public void DeleteTable()
        {
            // Asks the service to delete the signatures stored for this chart id; the cached list
            // is not touched.
            electronicSignatureService.DeleteSignature(chartDetails.PRID);
        }
        private void RecalculateLastSignedDate()
        {
            try
            {
                // Null means the service found no signature for the chart; an exception keeps the
                // previous date and shows an error.
                model.LastSignedDate = GetLastSignedDate();
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.LocalOnly).Error("Unable to recalculate the last signed date.", ex);
                messageBoxService.ShowOk("Sign Date Error", "Unable to recalculate the last signed date.", CustomDialogIcon.Stop);
            }
        }
        private DateTime? GetLastSignedDate()
        {
            return electronicSignatureService.GetLatestSignature(chartDetails.PRID);
        }
    }
}
