// Stand-in for evteZaDBSQLite.IevteZaDB (the maker's NEMSIS data access, absent): the chart source the NEMSIS builders read.
using System.Data;

namespace evteZaDBSQLite
{
    /// <summary>Gives the builders one chart's data.</summary>
    public interface IevteZaDB
    {
        /// <summary>The NEMSIS version the data is read for.</summary>
        string SchemaVersion { get; }

        /// <summary>One table for each table of the database that holds rows of this chart (PRID), named as that table.</summary>
        DataSet GetChart(int prid);
    }
}
