using pelsaZo.Domain;
using pelsaZo.Application.Services.Interfaces;
using System;
using System.Data;
using System.Linq;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// Address services.
    /// </summary>
    public class AddressService : IAddressService
    {
        #region Public Methods

        /// <summary>
        /// Capture zip & state based on CITY (Triggered from Picked CITY value)
        /// </summary>
        /// <param name="isRaisedFromCity"></param>
        /// <param name="SelectedCity"></param>
        /// <param name="stateCode"></param>
        /// <param name="zipCode"></param>
        public void GetStateZipBasedOnCity(bool isRaisedFromCity, LookupValue SelectedCity, out string stateCode, out string zipCode)
        {
            // Both outputs are set to empty before any early return, so callers always receive
            // non-null strings.
            stateCode = string.Empty; zipCode = string.Empty;
            // If the city has no Value, both outputs stay empty even when Display holds a state
            // and zip.
            if (string.IsNullOrEmpty(SelectedCity?.Value?.ToSafeString())) return;
            stateCode = SelectedCity.FilterValue.ToSafeString();
            string[] StCtwithStateCode = SelectedCity?.Display?.Split(',');
            if ((StCtwithStateCode != null && StCtwithStateCode.Count() > 0))
            {
                // The zip is the second space-separated token after the last comma. For example, a
                // Display of "Springfield, IL 62701" gives "IL 62701", then ["IL", "62701"], so
                // the zip is "62701".
                string[] ZipCodeList = StCtwithStateCode[StCtwithStateCode.Count() - 1].Trim()?.Split(' ');// Extracting zip code from Display member.

                // With only one token after the last comma there is no zip, and only the state is
                // filled in.
                if ((ZipCodeList != null && ZipCodeList.Count() >= 2))
                {
                    zipCode = ZipCodeList[1].ToSafeString().Trim();
                }
            }
        }

        /// <summary>
        /// Capture zip & state based on CITY (Triggered from TextChanged of City)
        /// </summary>
        /// <param name="cityZipPopupValue"></param>
        /// <param name="isRaisedFromCity"></param>
        /// <param name="CityText"></param>
        /// <param name="tbPrCity"></param>
        /// <param name="stateCode"></param>
        /// <param name="zipCode"></param>
        public void GetStateZipBasedOnCityText(LookupValue[] cityZipPopupValue, bool isRaisedFromCity, string CityText, DataTable tbPrCity, out string stateCode, out string zipCode)
        {
            stateCode = string.Empty; zipCode = string.Empty;
            // The typed text is matched case-insensitively against lookup Values. The first match
            // wins, and if nothing matches both outputs stay empty.
            var cityDisplayLookup = cityZipPopupValue.FirstOrDefault(l => l.Value.ToSafeString().Equals(CityText.ToSafeString(), StringComparison.InvariantCultureIgnoreCase));
            if (cityDisplayLookup == null) return;
            stateCode = cityDisplayLookup.FilterValue.ToSafeString();
            // The row must match both the city and the lookup's state, so a city of the same name
            // in another state is not used.
            var SelectedDataRow = tbPrCity.Select().Where(r => r["CITY"].ToSafeString().Equals(CityText.ToSafeString(), StringComparison.InvariantCultureIgnoreCase)
                                                        && r[ColumnStringDeclarations.STATE].ToSafeString().Equals(cityDisplayLookup.FilterValue.ToSafeString(), StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

            // The state is already set at this point. A missing row or an empty ZIPCODE leaves
            // only the zip empty.
            if (SelectedDataRow != null && !string.IsNullOrEmpty(SelectedDataRow["ZIPCODE"].ToSafeString()))
            {
                zipCode = SelectedDataRow["ZIPCODE"].ToSafeString();
            }
        }
        #endregion Public Methods
    }
}
