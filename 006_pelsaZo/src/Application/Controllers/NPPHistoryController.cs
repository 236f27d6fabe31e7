/*
 * Shows a history table in a dialog. The constructor hands the DataTable to the view model and
 * wires its close command, then ShowNewWindow sets the title and opens the dialog over a parent
 * view.
 */
using pelsaZo.Application.Controllers;
using pelsaZo.Application.ViewModels;
using pelsaZo.Framework;
using System.Data;

namespace pelsaZo.Application.Controllers
{
    public class NPPHistoryController : Controller
    {
        NPPHistoryViewModel model = null;
        DataTable nppHistoryInformation = null;
        public NPPHistoryController(NPPHistoryViewModel model, DataTable nppHistoryInformation)
        {
            this.model = model;
            this.nppHistoryInformation = nppHistoryInformation;
            AttachModel();
        }

        internal void AttachModel()
        {

            this.model.NPPHistoryInformation = nppHistoryInformation;
            this.model.CloseCommand = new RelayCommand<NPPHistoryViewModel>(o => { CloseCommand(); });
        }

        private void CloseCommand()
        {
            model.Close();
        }

        public bool? ShowNewWindow(Framework.IView parentWindow, string chartTitle)
        {
            this.model.DisplayTitle = chartTitle;
            // A null or false dialog result both come back as false, so callers never receive
            // null.
            return model.ShowDialog(parentWindow) == true ? true : false; // return the dialog result
        }

    }
}
