using System.Collections.Generic;
using pelsaZo.Domain;
using pelsaZo.Data.Repositories;

namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// The Lookup service is responsible for going to the database and pulling the necessaries of a lookup that 
    /// are based off of their aspects of a lookup type defined in the database and their respective different types of values
    /// </summary>
    public interface ILookupService
    {
        /// <summary>
        /// This method goes to the database and finds all of the lookup values for a specified lookupType and returns them as
        /// a IEnumerable of lookup values (which contain a key-value pair for its respective lookups in the database)
        /// </summary>
        /// <param name="lookupType">the lookup type to search for in the database containing the lookup table of values</param>
        /// <returns>an IEnumerable of LookupValues for the specificed lookupType</returns>
        IEnumerable<LookupValue> GetLookupFor(string lookupType);

        /// <summary>
        /// This method goes to the database and finds all of the filtered lookup values for a specified lookupType and returns them as
        /// a IEnumerable of lookup values (which contain a key-value pair for its respective lookups in the database)
        /// </summary>
        /// <param name="lookupType">the lookup type to search for in the database containing the lookup table of values</param>
        /// <returns>an IEnumerable of LookupValues for the specificed lookupType</returns>
        IEnumerable<FilteredLookupValue> GetFilteredLookupFor(string lookupType);

        /// <summary>
        /// Add Description field as well in this method for retriving the president values for Patient Demographics
        /// Earlier this was published in GetFilteredLookupFor method
        /// </summary>
        /// <param name="lookupType">the lookup type to search for in the database containing the lookup table of values</param>
        /// <returns>an IEnumerable of LookupValues for the specificed lookupType</returns>
        IEnumerable<LookupValue> GetFilteredLookupForOtherRefRec(string lookupType);

        /// <summary>
        /// Gets the Filtered Lookup Values based upon the criteria
        /// </summary>
        /// <param name="lookupType"></param>
        /// <param name="criteria"></param>
        /// <returns></returns>
        IEnumerable<LookupValue> GetFilteredLookupFor(string lookupType, object criteria);

        /// <summary>
        /// This method takes a lookup query string value and returns the IEnumerable of all
        /// lookup values based on the query designed to produce these with the form of key-value pairs
        /// </summary>
        /// <param name="lookupQuery">the lookup query containing the format needed for the key-value pair construction</param>
        /// <returns>an IEnumerable of lookup values for the specificed lookup query</returns>
        IEnumerable<LookupValue> GetLookupFromQuery(string lookupQuery);

        /// <summary>
        /// GetTableFromQuery is use make the query for checkbox list items and gets the multiselection object for checkbox display.
        /// </summary>
        /// <param name="lookupQuery">LookupQuery parameter automatically gets assigned from definition.xml file.</param>
        /// <returns>gets the multiselectiontable object and load the item in the datagrid</returns>
        IEnumerable<MultiSelectionTable> GetTableFromQuery(string lookupQuery);

        /// <summary>
        /// This method takes a lookup query string value and returns the IEnumerable of all
        /// lookup values based on the query designed to produce these with the form of key-value pairs
        /// The query also executes extra sql parameters represented in the input list(usually based upon 
        /// previous dependendcy values being passed to then alter the current produce
        /// </summary>
        /// <param name="lookupQuery">the lookup query containing the format needed for the key-value pair construction</param>
        /// <param name="inputParameters">the extra input parameters to parse into the sql query</param>
        /// <returns>an IEnumerable of lookup values for the specificed lookup query</returns>
        IEnumerable<LookupValue> GetLookupFromQuery(string lookupQuery, Dictionary<string, object> inputParameters);

        /// <summary>
        /// This method takes a lookup query string value and returns the IEnumerable of all
        /// lookup values based on the query to create chart page find chart pertinent negatives
        /// </summary>
        /// <param name="lookupQuery">the lookup query containing the format needed</param>
        /// <returns>an IEnumerable of lookup values for the specificed lookup query</returns>
        IEnumerable<MultiSelectionTable> GetPertinentTableFromQuery(string lookupQuery);

        /// <summary>
        /// This method takes a table name, columnName, and query to get an id based off of the needed
        /// database parameters in the query to then send back the id for a cell value
        /// from a lookup query, which is used for export values to the database that have
        /// a lookup type "$"
        /// </summary>
        /// <param name="tableName">the name of the table in the database to go to</param>
        /// <param name="columnName">the name of the column in the table name to search in</param>
        /// <param name="value">the value to search for in the column and table to retrieve: the respective id for this value in the database</param>
        /// <returns>the respective id value for the database and column that was searched for</returns>
        string GetLookupId(string tableName, string columnName, string value);

        /// <summary>
        /// Gets the Editable Row
        /// </summary>
        /// <param name="tableName">Table Name</param>
        /// <param name="conditions">Filter Condition</param>
        /// <returns></returns>
        TableRow GetTableRow(string tableName, Dictionary<string, object> conditions);
    }
}
