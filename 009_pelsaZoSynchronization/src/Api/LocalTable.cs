/*
 * Answers whether a table name exists in the local database, case-insensitively, using a name list
 * cached by LoadSchema.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace pelsaZo.Synchronization.Api
{
    public class LocalTable : ILocalTable
    {
        private ILocalTableRepository _localDatabaseRepository;
        private IEnumerable<string> allLocalTables;
        public LocalTable(ILocalTableRepository localDatabaseRepository)
        {
            _localDatabaseRepository = localDatabaseRepository ?? throw new ArgumentNullException(nameof(localDatabaseRepository));
        }

        public void LoadSchema()
        {
            allLocalTables = _localDatabaseRepository.GetTables();
        }

        public bool HasTable(string tableName)
        {
            // The cached names are upper-cased by the repository, so the argument is upper-cased
            // to match. LoadSchema must run first, or the null cache makes Contains throw.
            return allLocalTables.Contains(tableName.ToUpper());
        }
    }
}
