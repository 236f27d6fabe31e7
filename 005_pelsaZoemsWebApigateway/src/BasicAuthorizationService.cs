/*
 * Produces the authorization string for a gateway request by running two pluggable callbacks over
 * one stored set of user credentials. The first callback may veto the request, and the second
 * builds the value that is returned. Close removes both callbacks.
 */
using System;

namespace pelsaZo.emsWebApi.gateway
{
    public class BasicAuthorizationService:IBasicAuthorizationService
    {
        private readonly UserCredentials _userCredentials;

        public BasicAuthorizationService(UserCredentials userCredentials)
        {
            // A null argument is replaced by empty credentials with IsOktaEnabled false, so the
            // callbacks never receive null from here.
            this._userCredentials = userCredentials ?? new UserCredentials() { IsOktaEnabled = false };
        }

        public CheckOktaAuthorizationEvent OnBasicAuthorizationRequired { get; set; }
        public CreateBasicAuthorizationEvent OnCreateAuthorization { get; set; }
        public string GetBasicAuthorization()
        {
            bool? authorizationAllowed = OnBasicAuthorizationRequired?.Invoke(this._userCredentials);
            // Only an explicit false cancels the request. With no check handler the result is
            // null, and the call goes on.
            if (authorizationAllowed.HasValue && !authorizationAllowed.Value)
            {
                throw new Exception("User cancelled authentication.");
            }
            // With no create handler the result is null, which is what every call returns after
            // Close.
            return OnCreateAuthorization?.Invoke(this._userCredentials);
        }

        public void Close()
        {
            // After both handlers are dropped, later calls skip the check and return null.
            if (OnBasicAuthorizationRequired != null)
            {
                OnBasicAuthorizationRequired = null;
            }
            if (OnCreateAuthorization != null)
            {
                OnCreateAuthorization = null;
            }
        }
    }
}
