using pelsaZo.Domain;
using System.Collections.Generic;

namespace pelsaZo.Application.Services.Interfaces
{
	/// <summary>
	/// This service handles the collection of NEMSIS and CAD Custom Elments
	/// </summary>
	public interface ICustomElementsService
	{
		/// <summary>
		/// To save custom elements for a given chart and a config dataset.
		/// </summary>
		bool SaveCustomElements(decimal prid, string dataset, IEnumerable<CustomElementsConfigValue> values);

		/// <summary>
		/// Gets all the available datasets for NEMSIS and CAD Config elements.
		/// </summary>
		IEnumerable<string> GetAvailableDatasets();
		

		/// <summary>
        /// Gets the custom elements config values for a chart
        /// </summary>
		IEnumerable<CustomElementsConfigValue> GetCustomConfigValues(decimal prid, IEnumerable<Data.Repositories.TableRow> customConfigIdList);

       
		/// <summary>
		/// Overload keyed by dataset name instead of by a list of config id rows.
		/// </summary>
		IEnumerable<CustomElementsConfigValue> GetCustomConfigValues(decimal prid, string dataset);
	}
}
