/*
 * Declares one call that returns table metadata; the SQLite provider implements it.
 */
using pelsaZo.Framework.Data.Metadata;

namespace pelsaZo.Framework.Data
{
    public interface IMetadataProvider
    {
        TableMetadata[] GetAllTables();
    }
}
