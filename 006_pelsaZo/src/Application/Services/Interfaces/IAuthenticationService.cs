using pelsaZo.Domain;
using System.Data;

namespace pelsaZo.Application.Services.Interfaces
{
	/// <summary>
	/// This service handles user validation.
	/// </summary>
	public interface IAuthenticationService
	{
		/// <summary>
		/// This method validates the user and password.
		/// </summary>
		bool ValidateUser(User user, string password, bool isToAuthenticate = false);

        /// <summary>
        /// Used to verify the user password.
        /// </summary>
        /// <param name="username">Username.</param>
        /// <param name="password">Password.</param>
        /// <returns>Returns the result of user and password.</returns>
		DataTable VerifyUserAccount(string username, string password);

        /// <summary>
        /// To verify sw internet and okta connection.
        /// </summary>
        /// <param name="isConnectionAlive">Flag to check CloseChart Connection.</param>
        /// <returns>Returns the connection response.</returns>
        bool InternetOktaConnectionStatus(bool isConnectionAlive);

        /// <summary>
        /// This method validates the user and password.
        /// </summary>
        bool ValidatePassword(User user, string password);

        /// <summary>
        /// This method validates the user and pin.
        /// </summary>
        bool ValidatePin(User user, string pin);
    }
}
