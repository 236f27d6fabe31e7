using pelsaZo.Domain;
using System.Data;

namespace pelsaZo.Application.Services.Interfaces
{
	/// <summary>
	/// This service handles the get and save methods of chart details
	/// </summary>
	public interface IAddressService
	{
		/// <summary>
		/// To get the state and zip code based on the city selected.
		/// </summary>
		void GetStateZipBasedOnCity(bool isRaisedFromCity, LookupValue SelectedCity, out string stateCode, out string zipCode);

		/// <summary>
		/// To get the tstate and zip baased on the city text being modified.
		/// </summary>
		void GetStateZipBasedOnCityText(LookupValue[] cityZipPopupValue, bool isRaisedFromCity, string CityText, DataTable tbFips, out string stateCode, out string zipCode);
	}
}
