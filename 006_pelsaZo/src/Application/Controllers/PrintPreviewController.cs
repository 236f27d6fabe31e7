namespace pelsaZo.Application.Controllers
{
    using System;
    using System.Linq;
    using System.IO;
    using pelsaZo.Application.Services;
    using pelsaZo.Application.Services.Interfaces;
    using pelsaZo.Application.ViewModels;
    using pelsaZo.Common.Logger;
    using pelsaZo.Data.Repositories;
    using pelsaZo.Framework;
    using pelsaZo.Framework.Data.Sqlite;
    using pelsaZo.Framework.Services.Interfaces;
    using pelsaZo.Wrappers;
    using pelsaZo.emsWebApi.gateway;
    using System.Threading;
    using System.Windows.Forms;
    using System.Windows.Threading;

    using WebSupergoo.ABCpdf10;
    using pelsaZo;

    /// <summary>
    /// PrintPreviewController class
    /// </summary>
    public class PrintPreviewController : Controller
    {
        /// <summary>
        /// The print preview view model
        /// </summary>
        private PrintPreviewViewModel printPreviewViewModel;

        /// <summary>
        /// The communication
        /// </summary>
        private Communications communication;

        /// <summary>
        /// The current value of service id.
        /// </summary>
        private int serviceId;

        /// <summary>
        /// The current value of Database name.
        /// </summary>
        private string dataBaseName;

        /// <summary>
        /// The current value of index.
        /// </summary>
        private int index;

        /// <summary>
        /// The current value of chart id.
        /// </summary>
        private int chartId;

        /// <summary>
        /// The value of message box service.
        /// </summary>
        private IMessageBoxService messageBoxService;

        /// <summary>
        /// The IsPrinting flag.
        /// </summary>
        private bool isPrinting;

        /// <summary>
        /// The print Method.
        /// </summary>
        private int printMethod;

        /// <summary>
        /// The connection manager.
        /// </summary>
        private IConnectionManager _connectionManager;

        /// <summary>
        /// The _gateway controller
        /// </summary>
        private IGatewayController _gatewayController;


        /// <summary>
        /// Initializes a new instance of the <see cref="PrintPreviewController" /> class.
        /// </summary>
        /// <param name="printPreviewViewModel">The print preview view model.</param>
        /// <param name="connectionManager"></param>
        /// <param name="gatewayController">controller for gateway rest endpoints</param>
        public PrintPreviewController(PrintPreviewViewModel printPreviewViewModel, IConnectionManager connectionManager, IGatewayController gatewayController)
        {
            this._connectionManager = connectionManager;

            this.printPreviewViewModel = printPreviewViewModel;
            // Closing the view fires the temp PDF cleanup, so the file and folder do not outlive
            // the dialog on any close path.
            this.printPreviewViewModel.View.Closed += this.DeleteTempPdfFile;

            // Folder name under the user temp path. Both the PDF save and the delete on close
            // build their paths from it, so changing it here moves both.
            this.printPreviewViewModel.TempFolder = "MobileTemporaryPrintPreviewPdf";

            // Print is driven by the controller so the printMethod setting picks between PDF
            // printing and browser printing.
            this.printPreviewViewModel.PrintCommand = this.printPreviewViewModel.PrintCommand = new RelayCommand<PrintPreviewViewModel>(this.PrintCommand);
            this._gatewayController = gatewayController;

            // Setting the Print method flag in accordance with the value in config file.
            try
            {
                // The PrintMethod app setting wins over the database value. Only 1 selects the PDF
                // path; any other value, a value that does not parse, or no value leaves
                // printMethod at 0 (HTML).
                string mnProductValue = System.Configuration.ConfigurationManager.AppSettings.Get("PrintMethod");
                if (!string.IsNullOrEmpty(mnProductValue))
                {
                    int.TryParse(mnProductValue, out this.printMethod);
                }
                else
                {
                    // FirstOrDefault returns null when SERVICES has no rows, so the indexer throws
                    // here. The catch below logs that, and the HTML path stays in use.
                    var mobilePrintMethod = DataContext.Current.Query("SERVICES").Select("MOBILE_PRINT_METHOD").AsRows().FirstOrDefault()["MOBILE_PRINT_METHOD"].ToSafeString();
                    if (!string.IsNullOrEmpty(mobilePrintMethod))
                    {
                        int.TryParse(mobilePrintMethod, out this.printMethod);
                    }
                }
            }
            catch (Exception ex)
            {
                // Config failures are logged at Info level and never stop the dialog from opening.
                LogManager.GetLogger(LogType.FILE).Info("ValidationChartForPrintUpload", ex);
            }

            // The Communications instance must exist before AttachModel, which reads
            // CurrentServiceId from it.
            this.communication = Communications.GetInstanceOfEmsCommunication(connectionManager, this._gatewayController);
            this.AttachModel(this.printPreviewViewModel);
        }

        /// <summary>
        /// Attaches the model.
        /// </summary>
        /// <param name="printPreviewViewModel">The print preview view model.</param>
        internal void AttachModel(PrintPreviewViewModel printPreviewViewModel)
        {
            this.printPreviewViewModel.DisplayTitle = "Print Preview";
            // CurrentServiceId is nullable; .Value throws when no service has been chosen yet, so
            // this controller assumes device registration has already set it.
            this.serviceId = this.communication.CurrentServiceId.Value;
            this.dataBaseName = OptiMobileContext.Current.CurrentDatabaseName;
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="chartService">The chart service.</param>
        /// <param name="chartId">chart id</param>
        /// <param name="parentWindow">parent windows</param>
        /// <param name="exMsg">exception messages</param>
        /// <param name="messageBoxService">message box to show the information or error</param>
        /// <param name="chartTitle">Chart title.</param>
        /// <param name="header">chart header</param>
        /// <param name="footer">chart footer</param>
        internal void ShowDialog(IChartService chartService, int chartId, IView parentWindow, System.Exception exMsg, IMessageBoxService messageBoxService, string chartTitle, string header = "", string footer = "")
        {
            try
            {
                // Stored in a field because PrintThread runs on a worker thread and reads chartId
                // from there.
                this.chartId = chartId;

                this.messageBoxService = messageBoxService;
                Cursor.Current = Cursors.WaitCursor;
                // The chart is fetched on a background thread so the dialog can open first. All UI
                // work is marshalled back through the window Dispatcher.
                Thread t = new Thread(() =>
                {
                    try
                    {
                        // The one-second delay gives ShowDialog below time to create the window
                        // before any Dispatcher call is made.
                        Thread.Sleep(1000);
                        this.PrintThread();

                        // index equal to UploadWaitAttempts means every retry after an IOException
                        // was used up. With zero attempts allowed, index stays 0 and no message is
                        // shown.
                        if (this.index > 0 && this.index == OptiMobileContext.Current.UploadWaitAttempts && string.IsNullOrEmpty(this.printPreviewViewModel.HtmlString))
                        {
                            (this.printPreviewViewModel.View as System.Windows.Window).Dispatcher.BeginInvoke(
                                    DispatcherPriority.Background,
                                    new Action(() =>
                                    {
                                        this.messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.UploadPrintAvoidMessage, CustomDialogIcon.Information);
                                        this.printPreviewViewModel.Close();
                                    }));
                        }
                    }
                    catch (Exception ex)
                    {
                        // This only reassigns the captured parameter; the caller never sees the
                        // exception.
                        exMsg = ex;
                        (this.printPreviewViewModel.View as System.Windows.Window).Dispatcher.BeginInvoke(
                                DispatcherPriority.Background,
                                new Action(() =>
                                {
                                    this.messageBoxService.ShowOk(StringDeclarations.Information, ex.Message, CustomDialogIcon.Information);
                                    this.printPreviewViewModel.Close();
                                }));
                    }
                    finally
                    {
                        (this.printPreviewViewModel.View as System.Windows.Window).Dispatcher.BeginInvoke(
                                DispatcherPriority.Background,
                                new Action(() =>
                                {
                                    // Page header and footer should be one time property setting
                                    this.printPreviewViewModel.HeaderContent = header;
                                    // A page number footer is always requested. CreateDocContent
                                    // reads this flag to keep space for the footer.
                                    this.printPreviewViewModel.AddPageNum = true;
                                    if (this.printMethod == 1)
                                    {
                                        // Runs even after a failed fetch. The loaders see the
                                        // empty or null HtmlString and leave Print disabled.
                                        this.LoadPdfValueFromHtml(this.printPreviewViewModel.HtmlString);
                                    }
                                    else
                                    {
                                        this.LoadHtmlValue(this.printPreviewViewModel.HtmlString);
                                    }

                                    // Setting Cursor.Current from the Dispatcher resets the wait
                                    // cursor once loading has finished.
                                    Cursor.Current = Cursors.Default;
                                }));
                    }
                });
                t.Start();
                this.printPreviewViewModel.DisplayTitle = string.IsNullOrEmpty(chartTitle) ?
                                                            this.printPreviewViewModel.DisplayTitle
                                                            : string.Format("{0} {1}", chartTitle, this.printPreviewViewModel.DisplayTitle);
                // Modal call. It blocks until the window closes, while the worker thread keeps
                // loading.
                this.printPreviewViewModel.ShowDialog(parentWindow);
            }
            catch
            {
                // Swallows any failure and restores the cursor. The caller gets no signal that
                // something went wrong.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Prints the thread.
        /// </summary>
        private void PrintThread()
        {
            try
            {
                // PrintChart is called with the connection manager stored at construction, so the
                // fetch uses the same connection as this controller.
                this.printPreviewViewModel.HtmlString = this.communication.PrintChart(this.chartId, this.serviceId, this._connectionManager);
            }
            catch (IOException)
            {
                // Only IOException is retried. Every other exception propagates to the thread
                // lambda, which shows the message and closes the dialog.
                if (this.index < OptiMobileContext.Current.UploadWaitAttempts)
                {
                    // Sleeps for UploadWaitTime between tries. With 3 attempts, there are up to 4
                    // calls and 3 waits.
                    Thread.Sleep(OptiMobileContext.Current.UploadWaitTime);
                    // index is never reset, so a second ShowDialog on the same controller starts
                    // with the attempts already spent.
                    this.index++;
                    this.PrintThread();
                }
            }
        }

        /// <summary>
        /// Prints the command.
        /// </summary>
        /// <param name="model">The model.</param>
        private void PrintCommand(PrintPreviewViewModel model)
        {
            // Re-entrancy guard: a second click while a print is running does nothing.
            if (this.isPrinting)
            {
                return;
            }

            this.isPrinting = true;

            try
            {
                if (this.printMethod == 1)
                {
                    // Document is null when PDF generation failed; in that case nothing prints and
                    // no message is shown.
                    if (model.Document is Doc doc)
                    {
                        PdfPrintService.PrintPdf(doc, Path.GetTempPath() + this.printPreviewViewModel.TempFolder);
                        this.messageBoxService.ShowOk("Chart printed", "Chart has been printed", CustomDialogIcon.Information);
                    }
                }
                else
                {
                    // Asks the embedded browser to run window.print(), which opens the browser's
                    // own print dialog.
                    model.PreviewBrowser.InvokeScript("execScript", new object[] { "window.print();", "JavaScript" });
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FILE).Error("PrintCommand", ex);
                throw ex;
            }
            finally
            {
                // Reset in finally so that a failed print does not block any later print attempt.
                this.isPrinting = false;
            }
        }

        /// <summary>
        /// Loads the HTML value.
        /// </summary>
        /// <param name="htmlValue">The HTML value.</param>
        private void LoadHtmlValue(string htmlValue)
        {
            var viewModel = this.printPreviewViewModel;
            if (viewModel != null && !string.IsNullOrEmpty(viewModel.HtmlString))
            {
                // Reads the view model's HtmlString, not the htmlValue parameter; both hold the
                // same string at the only call site.
                printPreviewViewModel.PreviewBrowser.NavigateToString(viewModel.HtmlString);
                printPreviewViewModel.IsPrintEnabled = true;
            }
        }

        /// <summary>
        /// Loads the pdf value from HTML.
        /// </summary>
        /// <param name="htmlValue">The HTML value.</param>
        private void LoadPdfValueFromHtml(string htmlValue)
        {
            try
            {
                var viewModel = this.printPreviewViewModel;

                // The Doc is set on the view model before it is filled, so PrintCommand always
                // prints this same object.
                Doc doc = new Doc();
                viewModel.Document = doc;
                this.SetPdfDocumentInfo(doc);

                // Order matters. Content must paginate first, because header and footer loop over
                // the final PageCount.
                this.CreateDocContent(doc, htmlValue);
                this.CreateDocHeader(doc, viewModel.HeaderContent);
                this.CreateDocFooter(doc, viewModel.AddPageNum);

                //// Save the PDF to a temporary file
                var path = Path.GetTempPath() + viewModel.TempFolder + "/TempPrintPDF.pdf";
                try
                {
                    // CreateDirectory does nothing if the folder already exists. Hiding it keeps
                    // the temp folder out of normal view.
                    DirectoryInfo di = Directory.CreateDirectory(Path.GetTempPath() + viewModel.TempFolder);
                    di.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger(LogType.FILE).Error($"LoadPdfValueFromHtml could not create directory {Path.GetTempPath() + viewModel?.TempFolder}.", ex);
                    // Without a folder the PDF cannot be saved, so the preview closes instead of
                    // showing nothing.
                    this.printPreviewViewModel.Close();
                    return;
                }

                // Every call saves over the same file name, so only one preview PDF exists at a
                // time.
                doc.Save(path);

                if (viewModel != null && !string.IsNullOrEmpty(viewModel.HtmlString))
                {
                    this.printPreviewViewModel.PreviewBrowser.Navigate(path);
                    this.printPreviewViewModel.IsPrintEnabled = true;
                }

                // Set even when nothing was navigated, so a later delete still finds the file.
                viewModel.TempPdfPath = path;
            }
            catch (System.Exception ex)
            {
                LogManager.GetLogger(LogType.FILE).Error("LoadPdfValueFromHtml", ex);
                // Called with null sender and event args; the cleanup ignores both.
                this.DeleteTempPdfFile(null, null);
            }
        }

        /// <summary>
        /// Creates the document header.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="content">The content.</param>
        private void CreateDocHeader(Doc doc, string content)
        {
            // An empty header adds nothing, which leaves CreateDocContent's 10 point top
            // reservation as the only effect.
            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            // Determine the page height and width
            double pageHeight = doc.MediaBox.Height;
            double pageWidth = doc.MediaBox.Width;

            // Set the rect to the page area
            doc.Rect.String = "20 20 " + (pageWidth - 20).ToString() + " " + (pageHeight - 20).ToString();
            // The rect covers the whole page inset by 20 points. On a 612 by 792 page it is 20,20
            // to 592,772, and AddText starts at the top of it.
            doc.FontSize = 8;

            // Loop over pages after rendering only
            for (int i = 1; i <= doc.PageCount; i++)
            {
                //// Add the text to the rect
                doc.PageNumber = i;
                // Header text is written on every page, including the first.
                doc.AddText(content);
                doc.FrameRect();
            }
        }

        /// <summary>
        /// Creates the document footer.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="addPageNum">if set to <c>true</c> [add page number].</param>
        private void CreateDocFooter(Doc doc, bool addPageNum)
        {
            // When no page numbers are wanted, the footer is skipped entirely.
            if (!addPageNum)
            {
                return;
            }

            // Determine the page height and width
            double pageHeight = doc.MediaBox.Height;
            double pageWidth = doc.MediaBox.Width;

            // Set the rect to the footer height and width
            doc.Rect.String = "20 20 " + (pageWidth - 20).ToString() + " 30";
            doc.FontSize = 8;

            // Loop over pages after rendering only
            for (int i = 1; i <= doc.PageCount; i++)
            {
                // Add the text to the rect
                doc.PageNumber = i;
                // Example output: "Page 2 out of 5".
                doc.AddText("Page " + i.ToString() + " out of " + doc.PageCount.ToString());
                doc.FrameRect();
            }
        }

        /// <summary>
        /// Creates the doc content.
        /// </summary>
        /// <param name="doc">The document.</param>
        /// <param name="content">The content.</param>
        private void CreateDocContent(Doc doc, string content)
        {
            var viewModel = this.printPreviewViewModel;

            // Determine the page height and width
            double pageHeight = doc.MediaBox.Height;
            double pageWidth = doc.MediaBox.Width;

            // Set header, footer and content location
            double footerHeight = 0;
            if (!string.IsNullOrEmpty(viewModel.HeaderContent))
            {
                pageHeight -= 10;
            }

            if (viewModel.AddPageNum)
            {
                footerHeight += 10;
            }

            // Create an area on the page for writing text
            doc.Rect.String = "20 " + (pageHeight - 20).ToString() + " " + (pageWidth - 20).ToString() + " " + (footerHeight + 20).ToString();

            // Add the content to the page. Continue adding pages until all the content has been added.
            int theID = doc.AddImageHtml(content);
            while (true)
            {
                // Draws a border around each content rect.
                doc.FrameRect();

                // If no more pages are required, break
                if (!doc.Chainable(theID))
                {
                    break;
                }

                // Add a page and continue adding content
                doc.Page = doc.AddPage();
                theID = doc.AddImageToChain(theID);
            }

            // Loop over pages after rendering only
            for (int i = 1; i <= doc.PageCount; i++)
            {
                doc.PageNumber = i;

                // Flatten the page
                doc.Flatten();
            }
        }

        /// <summary>
        /// Deletes the temporary PDF file.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void DeleteTempPdfFile(object sender, EventArgs e)
        {
            try
            {
                // The browser is disposed first so it releases its hold on the PDF file before the
                // delete.
                if (this.printPreviewViewModel.PreviewBrowser != null)
                {
                    this.printPreviewViewModel.PreviewBrowser.Dispose();
                }

                var viewModel = this.printPreviewViewModel;
                // Only the PDF path sets TempPdfPath, so HTML previews skip the file cleanup.
                if (!string.IsNullOrEmpty(viewModel?.TempPdfPath))
                {
                    if (File.Exists(viewModel.TempPdfPath))
                    {
                        File.Delete(viewModel.TempPdfPath);
                    }

                    var path = Path.Combine(Path.GetTempPath(), viewModel.TempFolder);
                    if (Directory.Exists(path))
                    {
                        // A non-recursive delete throws if other files are left in the folder; the
                        // catch below logs that.
                        Directory.Delete(path);
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.FILE).Error("DeleteTempPdfFile", ex);
            }
        }

        /// <summary>
        /// Initializes the pdf document
        /// </summary>
        /// <param name="doc">Doc object</param>
        private void SetPdfDocumentInfo(Doc doc)
        {
            doc.SetInfo(0, "License", "YOUR-ABCPDF-LICENSE-KEY");
            XSettings.InstallLicense("YOUR-ABCPDF-LICENSE-KEY");
            // Script is enabled so the chart HTML can run its scripts before the page is captured.
            doc.HtmlOptions.UseScript = true;
            doc.HtmlOptions.PageLoadMethod = PageLoadMethodType.VirtualWindow;
            doc.HtmlOptions.DoMarkup = true;
        }
    }
}
