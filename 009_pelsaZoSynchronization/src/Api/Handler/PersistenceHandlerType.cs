/*
 * Enumerates seven persistence handler kinds with implicit values, so SqlitePersistence is 0 and
 * SqlitePersistenceWithCleanup is 6.
 */
namespace pelsaZo.Synchronization.Api.Handler
{
    public enum PersistenceHandlerType
    {
        SqlitePersistence,
        TbRequiredCriteriaSqlitePersistence,
        TbRequiredFieldsSqlitePersistence,
        TbRptColumnsSqlitePersistence,
        PhysicalFilePersistance,
        ServiceMdtFilterAgencyPersistence,
        SqlitePersistenceWithCleanup
    }
}
