/*
 * Declares two delegate types over UserCredentials, one giving a yes-or-no answer and one
 * producing a string, plus the authorization gateway contract.
 */
using pelsaZo.RESTService.ResponseObjects;

namespace pelsaZo.emsWebApi.gateway
{

    public delegate bool CheckOktaAuthorizationEvent(UserCredentials userCredentials);

    public delegate string CreateBasicAuthorizationEvent(UserCredentials userCredentials);

    public interface IAuthorizationGateway
    {
        AuthorizationResponse GetAuthorization(string username, string encryptedPwd);
        AuthorizationServiceResponse CheckAuthorizationServiceStatus(int serviceId);
    }
}
