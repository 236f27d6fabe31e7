/*
 * Contract with a single yes-or-no check over a UserCredentials value.
 */
namespace pelsaZo.emsWebApi.gateway
{
    public interface IOktaOnlineAuthenticationService 
    {
        bool CheckOktaAuthorizationEvent(UserCredentials userCredentials);
    }
}
