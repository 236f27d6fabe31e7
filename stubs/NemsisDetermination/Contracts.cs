// Stand-in for NemsisDetermination.Contracts (the maker's NEMSIS determination library, absent): its configuration and
// the dataset determination contract.
using System.Collections.Generic;
using System.Data;

namespace NemsisDetermination.Contracts
{
    /// <summary>What the determination engine works on: the open or closed local database connection.</summary>
    public class ClientConfiguration
    {
        public IDbConnection Connection { get; set; }
    }

    /// <summary>Determines the NEMSIS datasets a chart is exported for.</summary>
    public interface IDatasetDetermination
    {
        IEnumerable<string> GetNemsisDatasetInfoCollection(ulong prid);
    }
}
