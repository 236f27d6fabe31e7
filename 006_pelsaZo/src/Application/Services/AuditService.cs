using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// Writes the audit trail of a chart (opened, closed, printed, deleted ...) through the audit
    /// gateway.
    /// </summary>
    class AuditService : IAuditService
    {
        IAuditGateway _auditGateway;

        public AuditService(IAuditGateway auditGateway)
        {
            _auditGateway = auditGateway;
        }

        public bool InsertAudit(AuditModel model)
        {
            return _auditGateway.InsertAudit(model);
        }

        public bool InsertAuditForChartDelete(AuditModel model)
        {
            return _auditGateway.InsertAuditForChartDelete(model);
        }
    }
}
