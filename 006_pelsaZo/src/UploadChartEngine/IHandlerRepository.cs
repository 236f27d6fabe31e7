/*
 * Gathers the operations the chart upload engine relies on: checking that a chart is complete and
 * may be closed, uploading it against a parent view, and closing it by prid. It also records
 * partial status, upload date and close errors, and covers logging and message display. A settable
 * ChartUploading flag is kept on the instance.
 */
using System;
using log4net;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Wrappers;

namespace pelsaZo.UploadChartEngine
{
    public interface IHandlerRepository
	{
		bool ChartUploading { get; set; }
		ILog Log { get; set; }

		bool ChartComplete(int chartId);
		int GetChartId(Chart chart);
		bool ResetUploadStatus(int prid);
		void HideChartBeingUploaded(int chartId);

		CloseChartResultType GetCloseChartAccess(int chartId);
		ValidationSummaryRecord GetValidateNfirsSummaryRecord(Chart chart);
		CustomDialogResult ShowMessage(ShowMessageType messageType, string title, string message, CustomDialogIcon icon);
		/// <summary>
		/// Reports a failure as a returned Exception value, which callers must inspect.
		/// </summary>
		Exception UploadChart(int chartId, IView parentWindow);
		int UpdateChartPrid(Chart chart);
		void ResetPrid();

		/// <summary>
		/// Returns CloseChartResults, which LogCloseChartErrors and ExtractCloseChartErrors both
		/// accept.
		/// </summary>
		CloseChartResults CloseChart(int serverPrid);
		void SetPartialChartStatus(int serverPrid, bool isPartialChart);
		void LogCloseChartErrors(int prid, CloseChartResults closeChartResults);
		void SetUploadDate(int serverPrid);
		void UpdateCloseChartValidationIssue(int prid, string value);

		/// <summary>
		/// Extracts the close chart validation errors into one presentable message.
		/// </summary>
		/// <param name="closeChartResults">The close chart results.</param>
		/// <returns></returns>
		string ExtractCloseChartErrors(CloseChartResults closeChartResults);
	}
}
