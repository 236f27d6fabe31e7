using System.Collections.Generic;

namespace pelsaZo.Synchronization
{
    /// <summary>
    /// Defines methods that the local table repository must implement
    /// </summary>
    public interface ILocalTableRepository
    {
        /// <summary>
        /// Gets the collection of table names from the database
        /// </summary>
        IEnumerable<string> GetTables();
    }
}
