using pelsaZo.Domain;

namespace pelsaZo.Application.Services.Interfaces
{
	/// <summary>
	/// This service handles user validation.
	/// </summary>
	public interface IAuthorizationService
	{
		/// <summary>
		/// This method validates if the current user is an admin
		/// </summary>
		bool IsAdmin(decimal userId);

		/// <summary>
		/// Check if CAD Manual Entry is Disabled
		/// </summary>
		/// <returns></returns>
		bool IsCADManualEnabled();

		/// <summary>
		/// To check if a user can read all charts or user specific chart
		/// </summary>
		/// <param name="user">current user</param>
		/// <returns>True if the user has quality permission, false otherwise</returns>
		bool CanReadAllCharts(User user);
	}
}
