/*
 * Runs a dialog for attaching files to a chart record identified by PRID. The user picks an image
 * or PDF, its bytes go into one reusable PR_BLOB row, and the chart service saves that row. The
 * same dialog lists, previews and deletes saved attachments. AddCommand must fill NAME and
 * ATTACHMENTPATH before AttachCommand can read and save the file. After each save or delete, the
 * attachment list in Model.EkgImportAttachment is reloaded from the service. That list's IsChecked
 * flags decide which items Preview and Delete act on.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Services.Interfaces;
using Microsoft.Win32;
using DataTable = System.Data.DataTable;

#endregion

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Holds one editable PR_BLOB row that is filled for each attach, saved, and then emptied by
    /// ClearRecord so the next file starts from blank fields.
    /// </summary>
    public class EkgImportAttachmentController : BaseController<EkgImportAttachmentViewModel,
        IEkgImportAttachmentView>
    {
        /// <summary>
        /// Supplies the PRID that is stamped on new attachment rows and used to query the
        /// attachment list.
        /// </summary>
        private readonly ChartDetails chartDetails;
        private readonly IChartService chartService;
        private readonly IMessageBoxService messageBoxService;
        private const char quote = '\x0022';
        private const string end = "/></body></html>";

        /// <summary>
        /// Besides storing its dependencies, the constructor hands the lookup service to the base
        /// LookupService property and sets the dialog title.
        /// </summary>
        public EkgImportAttachmentController(EkgImportAttachmentViewModel model, ChartDetails chartDetails,
            IChartService chartService, ILookupService lookupService, IMessageBoxService messageBoxService)
        {
            this.Model = model;
            this.chartDetails = chartDetails;
            this.chartService = chartService;
            this.LookupService = lookupService;
            this.messageBoxService = messageBoxService;
            model.DisplayTitle = StringDeclarations.Attachments;

          
        }

        /// <summary>
        /// Returns false, not null, when there is no model, so callers treat that case as a
        /// dismissed dialog.
        /// </summary>
        public bool? ShowDialog()
        {
            if (Model != null)
            {
                return Model.ShowDialog();
            }

            return false;
        }

        /// <summary>
        /// Only Preview and Delete are given a can-execute check, and both depend on how many
        /// listed attachments are checked.
        /// </summary>
        protected override void CreateCommands()
        {
            this.Commands = new Dictionary<string, ICommand>
            {
                {StringDeclarations.AddCommand, new RelayCommand<EkgImportAttachmentViewModel>(o => AddCommand())},
                {StringDeclarations.CancelCommand, new RelayCommand<EkgImportAttachmentViewModel>(o => CancelCommand())},
                {StringDeclarations.AttachCommand, new RelayCommand<EkgImportAttachmentViewModel>(o => AttachCommand())},
                {
                    StringDeclarations.PreviewCommand,
                    new RelayCommand<EkgImportAttachmentViewModel>(o => PreviewCommand(), o => CanPreview())
                },

                {
                    StringDeclarations.DeleteCommand,
                    new RelayCommand<EkgImportAttachmentViewModel>(o => DeleteCommand(), o => CanDelete())
                }
            };
        }

        /// <summary>
        /// Sets PRID on the fresh editable row and then calls AcceptChanges, so the chart link is
        /// part of the row's baseline before any user edits.
        /// </summary>
        protected override void CreateTable()
        {
            Tables[TableStringDeclarations.PR_BLOB] = this.chartService.GetEditableAttachmentDetails();
            Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.PRID] = this.chartDetails.PRID;
            Tables[TableStringDeclarations.PR_BLOB].AcceptChanges();
        }

        protected override void CreateUniqueProperties()
        {
            
        }

        /// <summary>
        /// The key and the value are both ATTACHMENTCATEGORY, so the category lookup is requested
        /// under its own name.
        /// </summary>
        protected override void CreateLookups()
        {
            this.LookupsRequired = new Dictionary<string, string>()
            {
                {LookupStringDeclarations.ATTACHMENTCATEGORY, LookupStringDeclarations.ATTACHMENTCATEGORY}
            };
        }

        protected override void CreateConstantLookups()
        {
            
        }

        protected override void CreateViewModels()
        {
            
        }

        /// <summary>
        /// Binds the category combo's ATTACHMENTCATEGORYVALUE property to the row's CAT_ID, loads
        /// the existing attachments for this PRID, and subscribes OnSelectAll to the model's
        /// property changes.
        /// </summary>
        protected override void PerformSpecificAction()
        {
            AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_BLOB,
                PropertyStringDeclarations.ATTACHMENTCATEGORYVALUE, LookupStringDeclarations.ATTACHMENTCATEGORY,
                ColumnStringDeclarations.CAT_ID);

            Model.EkgImportAttachment = chartService.GetEkgImportAttachment(chartDetails.PRID);
            AddWeakEventListener(Model, OnSelectAll);
        }

        protected override void GetSelectedProcedureData()
        {
            
        }

        protected override void CreateFilterLookups()
        {
            
        }

        protected override void CreateProperties()
        {
          
        }
        
        /// <summary>
        /// Only records the chosen file: NAME gets the bare file name and ATTACHMENTPATH the full
        /// path. No bytes are read until AttachCommand runs, and a cancelled dialog leaves both
        /// fields unchanged.
        /// </summary>
        private void AddCommand()
        {
               var ofd = new OpenFileDialog
            {
                Title = StringDeclarations.FileOpenDialogTitle,
                FileName = string.Empty,
                Filter = "File (*.BMP;*.PNG;*.JPG;*.GIF;*.PDF)|*.BMP;*.PNG;*.JPG;*.GIF;*.PDF",
                Multiselect = false
            };
            var result = ofd.ShowDialog();
            if (result != null && result.Value)
            {
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_BLOB).SetValue(ColumnStringDeclarations.NAME,
                    ofd.SafeFileName);
                Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_BLOB)
                    .SetValue(ColumnStringDeclarations.ATTACHMENTPATH, ofd.FileName);
            }
        }
        /// <summary>
        /// When the model's IsSelected flag changes, its value is copied to every listed
        /// attachment's IsChecked, which in turn changes what CanPreview and CanDelete return.
        /// </summary>
        private void OnSelectAll(object source, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == StringDeclarations.IsSelected)
            {
                Model.EkgImportAttachment.ForEach(c => c.IsChecked = Model.IsSelected);
            }
        }

        /// <summary>
        /// Both preview sources are cleared before the dialog closes.
        /// </summary>
        private void CancelCommand()
        {
            if (this.Model!= null)
            {
                Model.AttachmentContent = null;
                Model.AttachmentPdfContent = null;
            }
            Model.Close();
        }

        /// <summary>
        /// Checks the file in three stages: a name must be present, the file must still exist, and
        /// it must open for reading. The existence and access failures also blank NAME and
        /// ATTACHMENTPATH, so the user has to pick the file again. Only after all three checks does
        /// it read the file, fill the upload columns, save, reload the list and clear the row.
        /// </summary>
        private void AttachCommand()
        {
            using (new Tracer("EkgImportAttachmentController-AttachCommand"))
            {
                
                // An empty name means no file has been picked yet, or an earlier failure cleared
                // the selection.
                if ((Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.NAME]).ToSafeString().Length == 0)
                {
                    this.messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.NoFileNameMessage,
                        CustomDialogIcon.Information);
                    return;
                }

                // Catches a file that was moved or deleted between being picked in AddCommand and
                // being attached.
                if (!File.Exists(Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.ATTACHMENTPATH]
                    .ToSafeString()))
                {
                    this.messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.InvalidFileMessage,
                        CustomDialogIcon.Information);
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_BLOB).SetValue(ColumnStringDeclarations.NAME,
                    string.Empty);
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_BLOB)
                        .SetValue(ColumnStringDeclarations.ATTACHMENTPATH, string.Empty);
                    return;
                }

                FileStream fs = null;
                try
                {
                    fs = new FileStream(Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.ATTACHMENTPATH]
                        .ToSafeString(), FileMode.Open, FileAccess.Read);
                }
                catch (UnauthorizedAccessException)
                {
                    // Only UnauthorizedAccessException is handled here; any other error from
                    // opening the file is not caught by this method.
                    this.messageBoxService.ShowOk(StringDeclarations.Information,
                        MessageDeclarations.FileAccessDenied, CustomDialogIcon.Information);
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_BLOB).SetValue(ColumnStringDeclarations.NAME,
                        string.Empty);
                    Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_BLOB)
                        .SetValue(ColumnStringDeclarations.ATTACHMENTPATH, string.Empty);
                    return;
                }

                // The whole file is read into memory in one buffer sized by its length.
                // Convert.ToInt32 throws OverflowException for a length above Int32.MaxValue.
                var fileData = new byte[fs.Length];
                fs.Read(fileData, 0, Convert.ToInt32(fs.Length));

                fs.Close();

                // FILE_SIZE is the byte count of the buffer; for example, a 2,048-byte PNG stores
                // 2048. DELETED is written as 0, and UPLOADED_BY takes the current user's id.
                Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.UPLOADED_DT] = DateTime.Now;
                Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.CONTENTS] = fileData;
                Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.FILE_SIZE] = fileData.Length;
                Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.DELETED] = 0;
                Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.UPLOADED_BY] =
                    OptiMobileContext.Current.CurrentUser.UserId;

                // The row is saved keyed on ID. The list is then re-read so the new attachment
                // appears, and only afterwards does ClearRecord wipe the row.
                chartService.SaveTableRow(Tables[TableStringDeclarations.PR_BLOB], TableStringDeclarations.PR_BLOB,
                    ColumnStringDeclarations.ID, ColumnStringDeclarations.ID);
                Model.EkgImportAttachment = chartService.GetEkgImportAttachment(chartDetails.PRID);
                ClearRecord();
            }
        }

        /// <summary>
        /// Nulls every column that AddCommand and AttachCommand set, plus CAT_ID and ID. NAME and
        /// the category go through the dynamic model, the same path AddCommand uses. The final
        /// AcceptChanges makes the emptied row the new baseline.
        /// </summary>
        private void ClearRecord()
        {
            Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.UPLOADED_DT] = null;
            Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.CONTENTS] = null;
            Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.FILE_SIZE] = null;
            Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.DELETED] = null;
            Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.UPLOADED_BY] = null;
            Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.CAT_ID] = null;
            Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.ID] = null;
            Tables[TableStringDeclarations.PR_BLOB][ColumnStringDeclarations.ATTACHMENTPATH] = null;
            Model.Tables.GetValue<DynamicModel>(TableStringDeclarations.PR_BLOB).SetValue(ColumnStringDeclarations.NAME,
                (string) null);
            var model =
                Model.Tables.GetValue<DynamicModel>(
                    TableStringDeclarations.PR_BLOB);
            model.SetValue(PropertyStringDeclarations.ATTACHMENTCATEGORYVALUE,
                (LookupValue) null);
            Tables[TableStringDeclarations.PR_BLOB].AcceptChanges();
        }

        /// <summary>
        /// Previews the first checked attachment; CanPreview allows this only when exactly one is
        /// checked. PDFs are shown through a generated html wrapper whose path goes to
        /// AttachmentPdfContent, while any other file's raw bytes go to AttachmentContent. Each
        /// branch nulls the other property, so only one preview source is set at a time.
        /// </summary>
        private void PreviewCommand()
        {
            if (this.Model!= null)
            {
                EkgImportAttachment eia = null;
                eia = Model.EkgImportAttachment.Where(c => c.IsChecked).FirstOrDefault();
                var imgBytes = chartService.GetAttachmentContent(eia.Id);

                if (imgBytes != null)
                {
                    // The match ignores case, so a name ending in ".PDF" is also shown as a document.
                    if (eia.Name.IndexOf(".pdf", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // For a name "scan.pdf" this gives BaseDirectory + "PdfTemp\scan.pdf" and
                        // "PdfTemp\scan.html". The PdfTemp folder must already exist, because
                        // WriteAllBytes does not create directories.
                        var pdfPath = AppDomain.CurrentDomain.BaseDirectory + "PdfTemp\\" + Path.GetFileName(eia.Name);
                        var htmlPath = Path.ChangeExtension(pdfPath, ".html");
                        // The PDF is always rewritten with the newly fetched bytes; the html
                        // wrapper is only created when it does not already exist.
                        File.WriteAllBytes(pdfPath, imgBytes);
                        if (!File.Exists(htmlPath))
                        {
                            // The iframe points at the PDF's absolute path, so a wrapper that is
                            // reused for the same file name still shows the freshly rewritten PDF.
                            var myContent =
                                "<html><body><iframe src=\"" + pdfPath + "\" scrolling=\"auto\" width=\"100%\" height=\"100%\"/></body></html>";
                            using (var fs = File.Create(htmlPath))
                            {
                                var info = new UTF8Encoding(true).GetBytes(myContent);
                                fs.Write(info, 0, info.Length);
                            }
                        }
                        // Clears the image bytes so the view has only the PDF source.
                        this.Model.AttachmentContent = null;
                        this.Model.AttachmentPdfContent = htmlPath;    
                    }
                    else
                    {
                        var check = 1;
                        // Clears any previous PDF path so only the image bytes are shown.
                        this.Model.AttachmentPdfContent = null;
                        if (check!=0)
                        {
                            this.Model.AttachmentContent = imgBytes;
                        }
                        else
                        {
                            this.Model.AttachmentContent = null;
                            this.messageBoxService.ShowOk(StringDeclarations.Information, "File is not valid image type.",
                                           CustomDialogIcon.Information);
                        }
                    }
                    // Remembers which attachment is on screen so DeleteCommand can clear the
                    // preview if that attachment is removed.
                    this.Model.AttachmentId = eia.Id;
                }
            }
        }

        /// <summary>
        /// Enabled only when exactly one attachment is checked: zero checked gives false, two give
        /// false, and one gives true.
        /// </summary>
        private bool CanPreview()
        {
            var enable = false;
            if (this.Model!= null)
            {
                var selectedCount = this.Model.EkgImportAttachment.Count(c => c.IsChecked);

                if (selectedCount > 1 || selectedCount == 0)
                {
                    enable = false;
                }
                else
                {
                    enable = true;
                }
            }

            return enable;
        }

        /// <summary>
        /// Deletion needs the confirmation dialog to be confirmed and the typed text to equal
        /// "DELETE" exactly. The comparison is case-sensitive, so "delete" is rejected and nothing
        /// is removed. Each checked attachment is then deleted by its Id.
        /// </summary>
        private void DeleteCommand()
        {
            if (this.Model!= null)
            {
                var userInput = string.Empty;

                var dialogResult = this.messageBoxService.ShowOkCancelWithText(StringDeclarations.DeleteConfirmation,
                    MessageDeclarations.DeleteAttachment, CustomDialogIcon.Warning, ref userInput);
                if (dialogResult == CustomDialogResult.Cancel)
                {
                    return;
                }
                if (userInput.ToSafeString() != "DELETE")
                {
                    this.messageBoxService.ShowMessage("Correct answer not provided. Attachment(s) has not been deleted.");
                    return;
                }

                EkgImportAttachment[] eia = null;
                eia = Model.EkgImportAttachment.Where(c => c.IsChecked).ToArray();
                for (var i = 0; i < eia.Length; i++)
                {
                    // The row filter is built from the Id; for example, Id 42 gives " ID = 42".
                    chartService.DeleteRow("PR_BLOB", " ID = " + eia[i].Id.ToString());
                    // If the deleted attachment is the one being previewed, the preview state is
                    // cleared so it no longer shows removed content.
                    if (eia[i].Id == Model.AttachmentId)
                    {
                        Model.AttachmentId = null;
                        Model.AttachmentContent = null;
                        Model.AttachmentPdfContent = null;
                    }
                }

                // The list is re-read once, after every checked row has been deleted.
                Model.EkgImportAttachment = chartService.GetEkgImportAttachment(chartDetails.PRID);
            }
        }

        /// <summary>
        /// Enabled when at least one attachment is checked, so several can be deleted in one pass.
        /// </summary>
        private bool CanDelete()
        {
            var enable = false;
            if (this.Model!= null)
            {
                if (this.Model.EkgImportAttachment.Count(c => c.IsChecked) > 0)
                {
                    enable = true;
                }
                else
                {
                    enable = false;
                }
            }

            return enable;
        }
    }
}
