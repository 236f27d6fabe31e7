/*
 * Sends support tickets and ticket attachments to the synchronization server as JSON POST bodies.
 * It builds its own UriBuilder from a base address passed in, rather than using a repository. It
 * fetches a fresh authorization string for each post. Submitting wraps any failure in one general
 * exception, while attaching lets failures pass through unchanged.
 */
using pelsaZo.emsWebApi.gateway.Requests;
using pelsaZo.RESTService;
using Newtonsoft.Json.Linq;
using System;

namespace pelsaZo.emsWebApi.gateway
{
    public class SupportService : ISupportService
    {
        private readonly IBasicAuthorizationService _basicAuthorizationService;
        private ISendHttpRequest SendHttpRequest { get; set; }
        private UriBuilder _uriBuilder;
        public SupportService(Uri baseSynchronizationUrl, ISendHttpRequest sendHttpRequest, IBasicAuthorizationService basicAuthorizationService)
        {
            this._basicAuthorizationService = basicAuthorizationService ?? throw new ArgumentNullException(nameof(basicAuthorizationService));
            // A null base address makes the UriBuilder constructor throw, so construction fails
            // before any request.
            _uriBuilder = new UriBuilder(baseSynchronizationUrl);
            this.SendHttpRequest = sendHttpRequest;
        }

        public SubmitSupportTicketResponse SubmitSupportTicket(SubmitSupportTicketRequest request)
        {
            // The path is set outside the try, so only building the body, fetching authorization
            // and posting are wrapped below.
            _uriBuilder.Path = "api/V1/Support/SubmitSupportTicket";

            try
            {
                // The anonymous object's property names become the JSON field names, so renaming
                // one changes what the server receives.
                JObject json = JObject.FromObject(new
                {
                    ContactMethod = request.ContactMethod,
                    DefineId = request.DefineId,
                    DefineLevel = request.DefineLevel,
                    DeviceId = request.DeviceId,
                    Email = request.Email,
                    MobileEnvironment = request.MobileEnvironment,
                    Module = request.Module,
                    OS = request.OS,
                    PhoneNumber = request.PhoneNumber,
                    Question = request.Question,
                    RequestorId = request.RequestorId
                });

                // Authorization is fetched here, inside the try, so a cancelled check is also
                // caught below.
                return SendHttpRequest.SendPost<SubmitSupportTicketResponse>(_uriBuilder.Uri, _basicAuthorizationService.GetBasicAuthorization(), json, 60);
            }
            catch (Exception e)
            {
                // Every failure, including the cancellation from GetBasicAuthorization and a
                // NullReferenceException for a null request, is rethrown as a plain Exception with
                // the original as InnerException.
                throw new Exception("SubmitSupportTicket has failed because of an internal error", e);
            }
        }

        public AttachFileToSupportTicketResponse AttachFileToSupportTicket(AttachFileToSupportTicketRequest request)
        {
            _uriBuilder.Path = "api/V1/Support/AttachSupportDoc";
            // TicketId is sent under the field name ChartSpanEventId, and FileContent becomes
            // whatever JSON Newtonsoft produces for its type.
            JObject json = JObject.FromObject(new
            {
                ChartSpanEventId = request.TicketId,
                FileName = request.FileName,
                FileContent = request.FileContent
            });
           // Unlike SubmitSupportTicket, errors here, including a cancelled authorization, reach
           // the caller unwrapped.
           return SendHttpRequest.SendPost<AttachFileToSupportTicketResponse>(_uriBuilder.Uri, _basicAuthorizationService.GetBasicAuthorization(), json, 60);
        }
    }
}
