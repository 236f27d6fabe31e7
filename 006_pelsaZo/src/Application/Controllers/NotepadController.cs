/*
 * Opens a sketch pad dialog for the chart's PRID, restores any saved ink strokes and background
 * image, and saves the drawing back to the PR_INKNOTES table. Show creates the view model on first
 * use and loads the stored row. It then listens for changes to SelectedBackgroundValue and wires
 * Save and Cancel before showing the dialog. Save builds a fresh row from the view's ink and image
 * data and hands it to the notepad service, matched on PRID.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;
using pelsaZo.Common;
using pelsaZo.Domain;
using pelsaZo.Data;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework.Services;

namespace pelsaZo.Application.Controllers
{
    public class NotepadController : Controller
    {
        #region Constant
        /// <summary>
        /// Column holding the serialized ink strokes, read in Show. SaveNotepadCommand writes the
        /// same column name as a literal.
        /// </summary>
        private const string INKNOTES = "INKNOTES";
        #endregion

        #region Declaration
        private NotepadViewModel model = null;

        /// <summary>
        /// Loaded in Show and replaced by a newly built row on save.
        /// </summary>
        private TableRow inkNotes;

        /// <summary>
        /// Factory for the view model. Show invokes it only while model is still null, so one
        /// instance is reused across calls.
        /// </summary>
        private Func<NotepadViewModel> lazyModel;

        private ILookupService lookupService;

        private INotepadService notepadService;

        private ChartDetails chartDetails;
        #endregion

        public NotepadController(Func<NotepadViewModel> lazyModel, INotepadService notepadService, ChartDetails chartDetails, ILookupService lookService)
        {
            this.lazyModel = lazyModel;
            this.notepadService = notepadService;
            this.chartDetails = chartDetails;
            this.lookupService = lookService;
        }

        #region Command
        private void SaveNotepadCommand(NotepadViewModel model)
        {
            using (new Tracer("NotepadController-SaveNotepadCommand"))
            {
                // A new row is built rather than reusing the loaded one. Only PRID, INKNOTES and
                // IMAGEDATA are set, and the service is told to match on the PRID column.
                this.inkNotes = new TableRow("PR_INKNOTES");
                // Null when the model has no view; see GetInkNotes.
                byte[] ImageByte = this.GetInkNotes();

                this.inkNotes[ColumnStringDeclarations.PRID] = this.chartDetails.PRID;
                this.inkNotes["INKNOTES"] = ImageByte;
                this.inkNotes["IMAGEDATA"] = this.model.View.GetImageData();
                this.notepadService.SaveNotepad(this.inkNotes, "PR_INKNOTES", ColumnStringDeclarations.PRID);

                this.model.Close();
            }
        }

        private void CancelCommand(NotepadViewModel model)
        {
            this.model.Close();
        }
        #endregion

        #region Public Method
        /// <summary>
        /// To show the sketch pad
        /// </summary>
        public void Show(IView parentWindow)
        {
            using (new Tracer("NotepadController-Show"))
            {
                if (this.model == null)
                {
                    this.model = this.lazyModel();
                }

                this.model.DisplayTitle = "Sketch Pad";
                this.inkNotes = this.notepadService.GetEditableNotepad(this.chartDetails.PRID);
                this.model.BackgroundImages = new ObservableCollection<LookupValue>(lookupService.GetLookupFor("BackgroundImage"));
                this.AddWeakEventListener(this.model, this.OnPropertyChanged, "SelectedBackgroundValue");

                this.model.SaveCommand = new RelayCommand<NotepadViewModel>(SaveNotepadCommand);
                this.model.CancelCommand = new RelayCommand<NotepadViewModel>(CancelCommand);

                // Both the column value and the cast result are checked. A row with no stored
                // strokes skips restoring and opens a blank pad.
                if (this.inkNotes[INKNOTES] != null)
                {
                    var inkStroke = (byte[])this.inkNotes[INKNOTES];
                    if (inkStroke != null)
                    {
                        INotepadView notepad = this.model.View;
                        ImageStroke notepadImage = notepad.DeserializedImageStroke(inkStroke);

                        // Only a positive background id triggers loading the image bytes and
                        // selecting the matching lookup entry.
                        if (notepadImage.BackgroundImageId > 0)
                        {
                            this.model.BackgroundImageBytes = notepadService.GetBackgroundImageBytes(notepadImage.BackgroundImageId);

                            // The search starts at index 1, so the first lookup entry is never
                            // selected here. A lookup value that is not an integer makes int.Parse
                            // throw.
                            for (int index = 1; index < this.model.BackgroundImages.Count; index++)
                            {
                                if (int.Parse(this.model.BackgroundImages[index].Value.ToSafeString()) == notepadImage.BackgroundImageId)
                                {
                                    this.model.SelectedBackgroundValue = this.model.BackgroundImages[index];
                                    break;
                                }
                            }
                        }

                        notepad.ShowExistingInkNotes(notepadImage);
                    }
                }

                this.model.ShowDialog(parentWindow);
            }
        }

        /// <summary>
        /// Runs when SelectedBackgroundValue changes. An empty value clears the background;
        /// otherwise the value is parsed as an image id and its bytes are fetched. The view
        /// rebuilds its bitmap in either case.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string castValue = this.model.SelectedBackgroundValue.Value.ToSafeString();
            if (string.IsNullOrEmpty(castValue))
            {
                this.model.BackgroundImageBytes = null;
            }
            else
            {
                this.model.BackgroundImageBytes = notepadService.GetBackgroundImageBytes(int.Parse(castValue));
            }

            this.model.View.ConstructBitmap(model.BackgroundImageBytes);
        }

        private byte[] GetInkNotes()
        {
            // Stays null when the model has no view, and that null is then written as the INKNOTES
            // value.
            byte[] returnBytes = null;

            if (this.model.View != null)
            {
                returnBytes = this.model.View.GetInkNotes();
            }

            return returnBytes;
        }
        #endregion

        #region Save
        /// <summary>
        /// To save the values in the given table
        /// </summary>
        public static bool SaveImage(TableRow row, string tableName, string criteriaColumn)
        {
            // Updates the rows of tableName whose criteriaColumn equals this row's own value for
            // that column. Returns true when at least one row was affected.
            return DataContext.Current.Query(tableName).Update(row).Where(new Dictionary<string, object>() 
            { 
                { criteriaColumn, row[criteriaColumn] }
            }).AsNonQuery() > 0;
        }
        #endregion
    }
}
