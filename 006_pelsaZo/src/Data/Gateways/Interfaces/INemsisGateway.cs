/*
 * Declares one write that logs a message with its prid, rule, user, dataset, version, text, type,
 * service, report type and request type, and returns a bool.
 */
using System;
using System.Data.SqlClient;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface INemsisGateway
    {
        bool InsertNemsisLogMessage(Decimal prid, String ruleID, Decimal userID,
                                     String dataset, String nemsisVersion, String reportText,
                                     String type, Decimal serviceID, String reportType,
                                     String requestType);
    }
}
