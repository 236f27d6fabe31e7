/*
 * Encodes a user id and secret as UTF-8 "id:secret" and then as Base64, which is the credential
 * part of HTTP Basic authorization without the "Basic " prefix.
 */
using System;
using System.Text;

namespace pelsaZo.emsWebApi.gateway
{
    public static class BasicAuthorizationHelper
    {
        public static string CreateBasicAuthorization(UserCredentials userCredentials)
        {
            byte[] data;
            // The Okta flag picks the token rather than the password as the secret.
            if (userCredentials.IsOktaEnabled)
            {
                data = Encoding.UTF8.GetBytes(string.Format("{0}:{1}", userCredentials.UserId, userCredentials.Token));
            }
            else
            {
                data = Encoding.UTF8.GetBytes(string.Format("{0}:{1}", userCredentials.UserId, userCredentials.Password));
            }
            return Convert.ToBase64String(data);
        }
    }
}
