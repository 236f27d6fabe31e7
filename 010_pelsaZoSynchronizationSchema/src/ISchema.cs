using System;

namespace pelsaZo.Synchronization.Schema
{
    /// <summary>
    /// Brings the local database's script tracker and version up to the running program's version.
    /// </summary>
    public interface ISchema
    {
        /// <summary>
        /// False when any step fails; the error is logged.
        /// </summary>
        bool InstallSchema(Version version);
    }
}
