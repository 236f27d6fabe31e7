using pelsaZo.Domain;
using pelsaZo.Data.Repositories;

namespace pelsaZo.Data.Gateways.Interfaces
{
    /// <summary>
    /// helps in handling audit trails data
    /// </summary>
    public interface IAuditGateway
    {
        /// <summary>
        /// insert into audits.
        /// </summary>
        /// <param name="model">auditmodel</param>
        /// <returns> if inserted.</returns>
        bool InsertAudit(AuditModel model);

        /// <summary>
        /// insert into audits when a chart is deleted.
        /// </summary>
        /// <param name="model">auditmodel</param>
        /// <returns> if inserted.</returns>
        bool InsertAuditForChartDelete(AuditModel model);
    }
}
