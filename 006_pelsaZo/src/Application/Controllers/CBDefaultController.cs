/*
 * Loads and saves one PR_CBE row for the chart's record, keyed by the page that pageDisplayId
 * picks. The constructor registers a messenger handler, picks the arrow image for night or day
 * mode, then calls AttachModel. AttachModel maps the page id to a display name, looks up the
 * numeric page id, fetches the row and hands it to the view model, then fills the list. A row with
 * no PRID is treated as new: SaveRole stamps category, time and PRID and saves on a background
 * thread. Saves from every instance share one static lock.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;
using pelsaZo.Framework.Messaging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Windows;


namespace pelsaZo.Application.Controllers
{
    public class CBDefaultController : Controller
    {
        #region Fields
        internal CBDefaultViewModel defaultViewModel;
        private System.Collections.Generic.Dictionary<string, Data.Repositories.TableRow> Tables = new Dictionary<string, pelsaZo.Data.Repositories.TableRow>();
        private string pageDisplayName;
        private string pageDisplayId;
        private ICBDefaultService defaultService;
        private ChartDetails chartDetails;
        private IMessenger messenger;
        /// <summary>
        /// This is static, so each AttachModel call overwrites it for every instance; the last
        /// controller to attach sets the value all of them see.
        /// </summary>
        public static int SelectedPageId;
        private static readonly object saveLock = new object();
        #endregion  

        #region Constractor
        public CBDefaultController(CBDefaultViewModel defaultViewModel, String pageDisplayId, ICBDefaultService defaultService,
            ChartDetails chartDetails, IMessenger messenger)
        {
            this.defaultViewModel = defaultViewModel;
            this.pageDisplayId = pageDisplayId;
            this.defaultService = defaultService;
            this.chartDetails = chartDetails;
            this.messenger = messenger;
            // Only a boxed int triggers a save, and only after AttachModel has stored the row; for
            // example, a message of 7 re-stamps the row with category 7 and saves it.
            this.messenger.Register<Object>(this, message => { if (message is int && Tables.ContainsKey("PR_CBE")) SaveRole(message); });
              

            // The comparison ignores case, so "true" also selects the night-mode image; any other
            // value selects the default image.
            if (ConfigurationManager.AppSettings["IsNightMode"].ToSafeString().Equals("True", StringComparison.InvariantCultureIgnoreCase))
            {
                defaultViewModel.CBEArroeImagePath = @"/pelsaZo;component/NiteModeImages/ProtocolArrow.png";
            }
            else
            {
                defaultViewModel.CBEArroeImagePath = @"/pelsaZo;component/Images/ProtocolArrow.png";
            }

            AttachModel(defaultViewModel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unregistering stops the messenger from calling SaveRole on this controller after
                // disposal.
                messenger.Unregister<Object>(this);
                base.Dispose(disposing);
            }
        }
        #endregion

        #region MessageAction
        public void AttachModel(CBDefaultViewModel defaultViewModel)
        {
            // An id not listed here leaves pageDisplayName null, so the block below is skipped and
            // no row or list is loaded. "6.1" to "6.4" all map to the same name.
            if (pageDisplayId.Equals("5.3"))
            {
                pageDisplayName = "Cardiac";
            }
            else if (pageDisplayId.Equals("6.4") || pageDisplayId.Equals("6.2") || pageDisplayId.Equals("6.3") || pageDisplayId.Equals("6.1"))
            {
                pageDisplayName = "Secondary Exam";
            }
            else if (pageDisplayId.Equals("4.5"))
            {
                pageDisplayName = "Airway";
            }
            else if (pageDisplayId.Equals("4.1"))
            {
                pageDisplayName = "Neuro";
            }
            else if (pageDisplayId.Equals("5.1"))
            {
                pageDisplayName = "Respiratory";
            }
            if (defaultViewModel != null && pageDisplayName != null)
            {
                // This id serves as the row's CBE_CATEGORY key, as the list filter and as the
                // category stamped by SaveRole.
                SelectedPageId = defaultService.GetSelectedPageId(pageDisplayName).SafeConvert<int>();
            
                Tables["PR_CBE"] = defaultService.GetTableRow("PR_CBE",new Dictionary<string, object>()
                    {
                        {ColumnStringDeclarations.PRID, chartDetails.PRID},{ "CBE_CATEGORY", SelectedPageId } 
                        
                    });
                Tables.ForEach(t => this.defaultViewModel.Tables.AddTableProperty(t.Key, t.Value));
                // A null PRID means the fetched row is not yet stored for this record, so the full
                // list is shown and SaveRole records the first visit.
                if(Tables["PR_CBE"]["PRID"] == null)
                {
                    this.defaultViewModel.ListBoxUp = new ObservableCollection<CBDefault>(defaultService.GetValuesForSelectedId(SelectedPageId));
                    this.defaultViewModel.TextUp = pageDisplayName;
                    SaveRole(SelectedPageId);
                }
                else 
                {
                    // For a stored row, only items whose Added_DT is at or before the last access
                    // time are shown; an item added later is hidden.
                    DateTime added_date = Tables["PR_CBE"]["ACCESSED_DT"].SafeConvert<DateTime>();
                    this.defaultViewModel.ListBoxUp = new ObservableCollection<CBDefault>(defaultService.GetValuesForSelectedId(SelectedPageId).Where(c => c.Added_DT <= added_date));
                    this.defaultViewModel.TextUp = defaultService.GetPreviousSelectedPageName(SelectedPageId);
                }
                
            }
            
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Compares each column's original value to its current value as strings, skipping PRID,
        /// and returns true at the first difference.
        /// </summary>
        private bool IsRowModified()
        {
            object originalValue = null, currentValue = null;
            Boolean isRowModified = false;
           

            for (int index = 0; index < Tables["PR_CBE"].PropertyNames.Length; index++)
            {
                originalValue = Tables["PR_CBE"].GetOriginalValue(Tables["PR_CBE"].PropertyNames[index]);
                currentValue = Tables["PR_CBE"][Tables["PR_CBE"].PropertyNames[index]];


                if (Tables["PR_CBE"].PropertyNames[index] != ColumnStringDeclarations.PRID && originalValue.ToSafeString() != currentValue.ToSafeString())
                {
                    isRowModified = true;
                    break;
                }
            }

            return isRowModified;
        }

        /// <summary>
        /// The argument is ignored; the row is read from Tables when the lock is taken, so any
        /// changes made before then are saved.
        /// </summary>
        private void SaveTableRowThread(object obj)
        {
            using (Tracer tracer = new Tracer("CBEDefaultController-SaveTableRowThread"))
            {

                // One save runs at a time; a call that overlaps a save in progress waits for it
                // and then saves its own row. The lock is static, so this holds across every
                // instance of this controller.
                lock (saveLock)
                {
                    defaultService.SaveTableRow(this.Tables["PR_CBE"], "PR_CBE", "SQL_PR_CBE_ID", "SQL_PR_CBE_ID");
                }
            }
        }

        private void SaveRole(object intSelectedPageId)
        {
            // Setting category, access time and PRID here means the row holds all three before the
            // background save reads it. Besides the call from AttachModel, only a page id (int)
            // from the messenger runs this, and only once this controller has its row.
            Tables["PR_CBE"]["CBE_CATEGORY"] = intSelectedPageId;
            Tables["PR_CBE"]["ACCESSED_DT"] = DateTime.Now;
            Tables["PR_CBE"]["PRID"] = chartDetails.PRID;

            // The save runs on its own thread, so SaveRole returns before the row is stored.
            ParameterizedThreadStart start = new ParameterizedThreadStart(SaveTableRowThread);
            new Thread(start).Start();
        }
        #endregion
    }
}
