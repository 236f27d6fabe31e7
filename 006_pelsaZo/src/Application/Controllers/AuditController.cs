/*
 * Writes an audit row through the audit service for a chart action and mirrors it as a line in the
 * file log; both methods do nothing while a chart upload is in progress. AddChartAuditLog takes
 * the ids from ChartDetails, which must be set first. AddChartDeleteAuditLog records zero ids
 * through the chart-delete insert.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Common.Logger;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using System;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// This method used to monitor Chart when user moves from one tap to another
    /// </summary>
    public class AuditController : Controller
    {
        private IAuditService auditService;
        public pelsaZo.Domain.ChartDetails ChartDetails { get; set; }

        public AuditController(IAuditService auditService)
        {
            this.auditService = auditService;
        }

        /// <summary>
        /// Used to insert current chart reference template to Audit table.
        /// </summary>
        /// <param name="templateName">string</param>
        public void AddChartAuditLog(String templateName)
        {
            // Returning here skips both the audit row and the file log line.
            if (OptiMobileContext.Current.IsChartUploading)
            {
                return;
            }
            // UserId and PTID are converted to int, and DT uses local time.
            var model = new AuditModel
            {
                UserId = Convert.ToInt32(OptiMobileContext.Current.CurrentUser.UserId),
                DT = DateTime.Now,
                Template = templateName,
                PRID = ChartDetails.ChartId,
                PTID = Convert.ToInt32(ChartDetails.PTID),
                DeviceId = ""
            };

            auditService.InsertAudit(model);

            // File Logs
            string messages = $"Action : {templateName.ToSafeString()}, PRID : {ChartDetails.ChartId}, PTID : {ChartDetails.PTID}";
            LogManager.GetLogger(LogType.FileLogger).Info(messages);
        }

        public void AddChartDeleteAuditLog(String templateName)
        {
            if (OptiMobileContext.Current.IsChartUploading)
            {
                return;
            }
            // PRID and PTID are written as 0, so the row is tied to the user and the template
            // only.
            var model = new AuditModel
            {
                UserId = Convert.ToInt32(OptiMobileContext.Current.CurrentUser.UserId),
                DT = DateTime.Now,
                Template = templateName,
                PRID = 0,
                PTID = 0,
                DeviceId = ""
            };
            auditService.InsertAuditForChartDelete(model);
            // File Logs
            string messages = $"Action : {templateName.ToSafeString()}, PRID : {0}, PTID : {0}";
            LogManager.GetLogger(LogType.FileLogger).Info(messages);
        }
    }
}
