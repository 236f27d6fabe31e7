using System;
using System.Linq;
using System.Xml;
using System.Data;

namespace meldaRel
{
    /// <summary>
    /// Contract for the local charting database. Create, Delete and DatabaseExists manage the store
    /// itself, while the remaining members read and change its tables, settings and user records.
    /// </summary>
    public interface IMobileDatabase
    {
        /// <summary>
        /// Creates a blank database if one doesn't already exist.
        /// </summary>
        void Create();

        /// <summary>
        /// Creates the database
        /// </summary>
        /// <param name="allowOverwrite">Will destroy and recreate the database if it already exists</param>
        void Create(bool allowOverwrite);

        /// <summary>
        /// Deletes the database
        /// </summary>
        void Delete();

        /// <summary>
        /// Returns true if the database file exists
        /// </summary>
        /// <returns></returns>
        bool DatabaseExists();

        /// <summary>
        /// Gets the database name
        /// </summary>
        /// <returns></returns>
        string GetName();

        /// <summary>
        /// Gets the connection string of the database
        /// </summary>
        /// <returns></returns>
        string GetConnectionString();

        /// <summary>
        /// Gets the command ID
        /// </summary>
        /// <returns></returns>
        int GetCommandID();

        /// <summary>
        /// Gets a collection of columns in a local table
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        DataColumnCollection GetColumnsFromLocalTable(string tableName);

        /// <summary>
        /// Gets a Data table from the local database 
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        DataTable GetDataTable(string tableName);

        /// <summary>
        /// Gets a Data Table from the local database with particular columns
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="columnNames">The columns to return from the table.</param>
        /// <returns></returns>
        DataTable GetDataTable(string tableName, string[] columnNames);

        /// <summary>
        /// Gets the rows of a local table that match a condition
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="where">The condition the rows have to match.</param>
        /// <returns></returns>
        DataRow[] Lookup(string tableName, string where = "1=1");

        /// <summary>
        /// Imports a data table into a local table. It is assumed that the schema matches 
        /// </summary>
        /// <param name="fillTable"></param>
        /// <returns></returns>
        int ImportLocalDataFromTable(DataTable fillTable);

        /// <summary>
        /// Gets the columns in local table as a parsable xml document.
        /// </summary>
        /// <param name="fillTable"></param>
        /// <returns></returns>
        XmlDocument GetColumnsInLocalTable(DataTable fillTable);

        /// <summary>
        /// Shows a log of all the mobile database activity
        /// </summary>
        /// <param name="message"></param>
        void LogDB(string message);

        /// <summary>
        /// Gets the logged in Username of a user in this database. Password is not stored locally.
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        string GetUsername(decimal userId);

        /// <summary>
        /// Get the secure password
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        string GetSecurePassword(decimal userId);

        /// <summary>
        /// Gets the service Id of the service this service is based on.
        /// </summary>
        /// <returns>ServiceID</returns>
        int GetServiceID();

        /// <summary>
        /// Checks wether the local mobile database currently has charts in it.
        /// </summary>
        /// <returns>True if a chart is found</returns>
        bool ChartExists(ulong localprid);

        /// <summary>
        /// Returns the number of charts in the current database.
        /// </summary>
        /// <returns></returns>
        int GetChartCount();

        /// <summary>
        /// Returns the regionId of the user of the database
        /// </summary>
        /// <returns></returns>
        int GetRegionID();

        /// <summary>
        /// Returns a single service setting as a datatable
        /// </summary>
        /// <returns></returns>
        DataTable GetServiceSettings();

        /// <summary>
        /// Returns true if the user has the given privilege
        /// </summary>
        /// <param name="privID"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        bool CheckPermission(int privID, int userID);

        /// <summary>
        /// Returns the ID of the last used user
        /// </summary>
        /// <returns></returns>
        int GetLastUser();

        /// <summary>
        /// Gets the ID column of a table
        /// </summary>
        /// <param name="tablename"></param>
        /// <returns></returns>
        string GetIdColumn(string tablename);

        /// <summary>
        /// Checks if a column exists in the local MDE
        /// </summary>
        /// <param name="tablename">The name of the table e.g. eScene.</param>
        /// <param name="columnname">The name of the column e.g. eScene.01.</param>
        /// <returns></returns>
        bool ColumnExists(string tablename, string columnname);

        /// <summary>
        /// Creates a column in the local MDE
        /// </summary>
        /// <param name="tablename">The name of the table e.g. eScene.</param>
        /// <param name="columnname">The name of the column e.g. eScene.01.</param>
        /// <param name="datatype">The type of variable to create it as e.g. double.</param>
        void CreateColumn(string tablename, string columnname, string datatype);

        /// <summary>
        /// Gets the login time for the user.
        /// </summary>
        /// <param name="userId"></param>
        string GetLoginTime(int userId);

        /// <summary>
        /// Gets the logout time for the user.
        /// </summary>
        /// <param name="userId"></param>
        string GetLogoutTime(int userId);

        /// <summary>
        /// Runs the conversion that some tables need to result in a proper XML document that might not match the XSD.
        /// </summary>
        /// <param name="localTables"></param>
        void SpecialCaseCorrectTable(DataSet localTables);
        /// <summary>
        /// Expected to throw when the database does not exist, so callers can fail early instead of
        /// checking DatabaseExists and branching themselves.
        /// </summary>
        void ThrowIfNotExists();

        /// <summary>
        /// Records the outcome of a mobile export at the given time against a version. The success
        /// flag is an int rather than a bool, so implementations decide which values count as
        /// success.
        /// </summary>
        void UpdateMobileExportStatus(DateTime timestamp, int success, Version version);

        /// <summary>
        /// Stores the machine identifier in the local database so GetMachineId can return it later.
        /// </summary>
        void SetMachineId(string machineId);

        /// <summary>
        /// Returns the machine identifier held in the local database, as stored by SetMachineId.
        /// </summary>
        string GetMachineId();

        /// <summary>
        /// Nullable result, so callers must handle the case where no successful update has been
        /// recorded. Leaving the version at its null default leaves the version choice to the
        /// implementation.
        /// </summary>
        DateTime? GetLastNEMSISSuccessfulUpdate(Version version = null);

    }

        
}
