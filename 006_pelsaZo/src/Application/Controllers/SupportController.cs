/*
 * Connects the support screen's view model to commands for clearing the form, submitting a ticket
 * and starting a remote support session. Submitting saves the ticket through the support service,
 * then looks up the machine id and builds a request with contact method, service id, OS text and
 * assembly version. It attaches the error log's bytes and sends both through the shared
 * communications object, then shows the returned number zero-padded. Any exception during
 * submission is logged and shown as a failure, and the submit button is re-enabled in every case.
 * A session opens the configured URL with the entered code appended.
 */
using System;
using System.Diagnostics;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.emsWebApi.gateway.Requests;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Wrappers;
using System.Reflection;
using System.IO;
using System.Management;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Common.Logger;

namespace pelsaZo.Application.Controllers
{
    public class SupportController : Controller
    {
        private SupportViewModel supportModel;
        private readonly pelsaZo.Application.Services.Interfaces.ISupportService supportService;
        private readonly IMessageBoxService messageBoxService;
        private readonly Func<IConfigurationService> lazyConfigurationService;
        /// <summary>
        /// Sends tickets, and supplies the ConnectionException message when the support service
        /// fails to save.
        /// </summary>
        private readonly Communications communication;
        private readonly IGatewayController _gatewayController;
        private IConnectionManager _connectionManager;

        public SupportController(pelsaZo.Application.Services.Interfaces.ISupportService supportService,IMessageBoxService messageBoxService, Func<IConfigurationService> configurationService, IConnectionManager connectionManager, IGatewayController gatewayController)
        {
            this.supportService = supportService;
            this.messageBoxService = messageBoxService;
            this.lazyConfigurationService = configurationService;
           _gatewayController = gatewayController;
            _connectionManager = connectionManager;
            this.communication = Communications.GetInstanceOfEmsCommunication(_connectionManager, _gatewayController);

        }

        /// <summary>
        /// Must run before the commands exist; each call replaces SupportDetail with a fresh object
        /// and rebuilds all three commands.
        /// </summary>
        public void AttachModel(SupportViewModel model)
        {
            this.supportModel = model;
            supportModel.PreferredContactOptions = supportService.GetContactOptions();
            supportModel.SupportDetail = new Domain.Support();
            supportModel.ClearFieldsCommand = new RelayCommand<SupportViewModel>(ClearFields, CanClearFields);
            supportModel.SubmitTicketCommand = new RelayCommand<SupportViewModel>(SubmitTicket, CanSubmitTicket);

            supportModel.LaunchSupportSessionCommand = new RelayCommand<SupportViewModel>(SupportSession, CanLaunchSupportSession);
            // SubmitTicket turns this off while a submission runs and back on in its finally
            // block.
            supportModel.SubmitButtonEnabled = true;
        }

        private void ClearFields(SupportViewModel model)
        {
            if (model != null && model.SupportDetail != null)
            {
                // SupportSessionCode is not cleared.
                model.SupportDetail.ContactOption = null;
                model.SupportDetail.EmailAddress = null;
                model.SupportDetail.PhoneNumber = null;
                model.SupportDetail.QuestionOrProblem = null;

                model.ConfirmationMessage = null;
            }
        }

        private bool CanClearFields(SupportViewModel model)
        {
            bool returnValue = false;
            if (model != null && model.SupportDetail != null)
            {
                // Any non-null field counts, so an empty EmailAddress "" still enables Clear.
                if (model.SupportDetail.ContactOption != null || model.SupportDetail.EmailAddress != null ||
                    model.SupportDetail.PhoneNumber != null || model.SupportDetail.QuestionOrProblem != null)
                {
                    returnValue = true;
                }
            }

            return returnValue;
        }

        private void SubmitTicket(SupportViewModel model)
        {
            model.SubmitButtonEnabled = false;

            try
            {
            // A missing contact option or empty question shows the failure message without calling
            // the service.
            if (model != null && model.SupportDetail != null && 
                model.SupportDetail.ContactOption != null && !string.IsNullOrEmpty(model.SupportDetail.QuestionOrProblem))
            {
                // Submit back service "SubmitSupportTicket"
                if (supportService.SaveSupportTicket(OptiMobileContext.Current.CurrentUser, model.SupportDetail))
                {
                    var deviceId = string.Empty;
                    // With no machine id the ticket is not sent.
                    if (!meldaRel.Communications.TryGetMachineId(_connectionManager, out deviceId))
                    {
                        // Thrown inside the try, so it ends in the catch below, which logs it and
                        // shows the failure message.
                        throw new meldaRel.ComCommunicationsException(
                            "This device is not properly registered, Both a MachineId and DeviceId could not be located.");
                    }
                    // Contact option Id 0 becomes "email" and any other id becomes "phone".
                    var submitSupportTicketRequest = new SubmitSupportTicketRequest
                    {
                        ContactMethod = (supportModel.SupportDetail.ContactOption.Id == 0) ? "email" : "phone",
                        DefineId = (int)supportService.ServiceId,
                        DeviceId = deviceId,
                        DefineLevel = StringDeclarations.define_level,
                        Question = supportModel.SupportDetail.QuestionOrProblem,
                        Email = supportModel.SupportDetail.EmailAddress,
                        PhoneNumber = supportModel.SupportDetail.PhoneNumber,
                        RequestorId = (int)OptiMobileContext.Current.CurrentUser.UserId,
                        OS = GetSystemName(),
                        MobileEnvironment = Assembly.GetExecutingAssembly().GetName().Version.ToString()
                    };
                    // The content is null when the log file is missing or unreadable.
                    var attachFileToSupportTicketRequest = new AttachFileToSupportTicketRequest()
                    {

                        FileContent = GetByteFromFile(StringDeclarations.ApplicationErrorLog),
                        FileName = "ApplicationErrorLog.txt"
                    };
                    // Submit to back service "SubmitSupportTicket"
                    int ticketNumber = communication.SubmitSupportTicket(submitSupportTicketRequest, attachFileToSupportTicketRequest);
                    // Ticket 1234 shows as "00001234"; numbers with more than eight digits are not
                    // cut.
                    model.ConfirmationMessage = MessageDeclarations.SubmitTicket + " " + Convert.ToString(ticketNumber).PadLeft(8, '0');
                }
                else
                {
                    // Reached when SaveSupportTicket returns false; nothing is sent to the server.
                    messageBoxService.ShowOk(MessageDeclarations.ConnectionFailedTitle, communication.ConnectionException.Message.ToSafeString(),
                            CustomDialogIcon.Information);
                }
            }
            else
                model.ConfirmationMessage = MessageDeclarations.SubmitTicketFailed;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Error).Error("SubmitTicket", ex);
                model.ConfirmationMessage = MessageDeclarations.SubmitTicketFailed;
            }
            finally
            {
                // Runs on success, failure and exception alike, so the button is always
                // re-enabled.
                model.SubmitButtonEnabled = true;
            }
        }

        /// <summary>
        /// This method is for converting file to byte array
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private static byte[] GetByteFromFile(string fileName)
        {
            // Resolved against the application base directory; null when the file is absent, and
            // any read error is logged and also yields null.
            byte[] fileContents = null;
            try
            {
                var filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);

                fileContents = File.Exists(filePath) ? File.ReadAllBytes(filePath) : null;
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Error).Error("GetByteFromFile", ex);
            }
            return fileContents;
        }

        /// <summary>
        /// This method is to get OS name and version
        /// </summary>
        /// <returns></returns>
        private static string GetSystemName()
        {
            // Reads the WMI operating-system class and keeps only the first result as "Operating
            // System Name: <Caption>, Version: <Version>"; if the query returns nothing, the
            // result is an empty string.
            ManagementObjectSearcher managementObjSearcher = new ManagementObjectSearcher("select Caption ,Version from win32_OperatingSystem");

            string operatingSystem = string.Empty;
            foreach (var managementObj in managementObjSearcher.Get())
            {
                operatingSystem = "Operating System Name: " + Convert.ToString(managementObj["Caption"]) + ", Version: " + Convert.ToString(managementObj["Version"]);
                break;
            }
            return operatingSystem;
        }
        private bool CanSubmitTicket(SupportViewModel model)
        {
            bool returnValue = false;
            // Each Validate method returns null or empty when valid. A contact option is also
            // required, but the question's presence is checked again in SubmitTicket.
            if (model != null && model.SupportDetail != null && model.SupportDetail.ContactOption != null && 
                string.IsNullOrEmpty(model.SupportDetail.ValidateQuestion()) &&
                string.IsNullOrEmpty(model.SupportDetail.ValidateEmailAddress()) && string.IsNullOrEmpty(model.SupportDetail.ValidatePhoneNumber()))
            {
                returnValue = true;
            }

            return returnValue;
        }

        private void SupportSession(SupportViewModel model)
        {
            // An empty code and an invalid code both show the same message.
            if (model != null && model.SupportDetail != null && !string.IsNullOrEmpty(model.SupportDetail.SupportSessionCode))
            {
                if (!string.IsNullOrEmpty(model.SupportDetail.ValidateSupportSessionCode()))
                {
                    messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.ValidSessionCode,
                    CustomDialogIcon.Exclamation);
                    return;
                }

                string conStr = lazyConfigurationService().GetSetting("SupportSessionUrl");
                // The code is appended directly after the setting value with no separator, and the
                // result is started as a process.
                Process.Start(string.Format("{0}{1}", conStr, model.SupportDetail.SupportSessionCode));
            }
            else
            {
                messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.ValidSessionCode,
                    CustomDialogIcon.Exclamation);
            }
        }

        private bool CanLaunchSupportSession(SupportViewModel model)
        {
            // Always enabled; the code is validated only when the command runs.
            return true;
        }
    }
}
