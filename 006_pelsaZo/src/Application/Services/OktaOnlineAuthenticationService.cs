using pelsaZo.Application.Controllers;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.emsWebApi.gateway;
using System;

namespace pelsaZo.Application.Services
{
    public class OktaOnlineAuthenticationService : IOktaOnlineAuthenticationService
    {
        private static OktaOnlineAuthenticationService _oktaOnlineAuthenticationService;
        private readonly OktaOnlineAuthenticationController _oktaOnlineAuthenticationController;

        /// <summary>
        /// The first controller passed in wins; later calls only publish the same instance again.
        /// </summary>
        public static void Start(OktaOnlineAuthenticationController controller)
        {
            if (_oktaOnlineAuthenticationService == null)
            {
                _oktaOnlineAuthenticationService = new OktaOnlineAuthenticationService(controller);
            }

            meldaRel.Communications.OktaOnlineAuthenticationService =
                _oktaOnlineAuthenticationService;
        }

        public static void Close()
        {
             // After Close the check below lets every user through until Start is called again.
             _oktaOnlineAuthenticationService = null;
        }

        public OktaOnlineAuthenticationService(OktaOnlineAuthenticationController controller)
        {
            _oktaOnlineAuthenticationController = controller ?? throw new ArgumentNullException(nameof(controller));
        }

        public bool CheckOktaAuthorizationEvent(UserCredentials userCredentials)
        {
            //If OktaAuthorizationService isn't set or the user is no longer logged in or the user isn't supposed to have Okta enabled, just return true to let the user go on their way
            if (_oktaOnlineAuthenticationService == null
                || !userCredentials.IsOktaEnabled
                || OptiMobileContext.Current.LogoutClicked
                || (userCredentials.IsOktaEnabled && !string.IsNullOrWhiteSpace(userCredentials.Token)))
            {
                return true;
            }

            //Needs a valid Okta token

            //Show Okta authorization window.
            return _oktaOnlineAuthenticationController.ShowLoginWindow();
        }

        public CheckOktaAuthorizationEvent OnCheckOktaAuthorization { get; set; }
    }
}
