/*
 * Shows the splash view as soon as the controller is constructed and updates its status text and
 * progress from SplashMessage broadcasts, applying each update on the UI thread.
 * StartPMHXSearchDetailsForIcd9Layout copies a service collection and passes it to
 * TreeViewControl.OnLoaded on a new thread. Dispose unregisters from the messenger, closes the
 * view and drops both references.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.Views;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Messaging;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Application.Controllers
{
    public class SplashController : Controller
    {
        IMessenger messenger;
        SplashViewModel model;
        private IPMHXMedsAllergyService pMHXMedsAllergyService;

        public SplashController(SplashViewModel model, IMessenger messenger, IPMHXMedsAllergyService pmhxMedsAllergyService)
        {
            this.messenger = messenger;
            this.model = model;
            this.pMHXMedsAllergyService = pmhxMedsAllergyService;
            this.messenger.Register<SplashMessage>(this, OnSplashMessage);

            model.Show();
        }

        private void OnSplashMessage(SplashMessage message)
        {
            ExecuteAction.OnUIThread(() =>
            {
                model.StatusMessage = message.StatusMessage;
                model.ProgressValue = message.ProgressValue;
                // Forces a WPF layout pass so the new text and progress appear at once.
                model.View.UpdateLayout();
            }, false);
        }
        public void StartPMHXSearchDetailsForIcd9Layout()
        {
            // The new ObservableCollection copies the service's items, so the thread works on its
            // own collection.
            ObservableCollection<object> pmhxSearchDetailsForIcd9Layout = new ObservableCollection<object>(pMHXMedsAllergyService.PMHXSearchDetailsForIcd9Layout);
            Thread th = new Thread(TreeViewControl.OnLoaded);
            th.Start(pmhxSearchDetailsForIcd9Layout);
        }

        #region IDisposable Members
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Everything happens only on the disposing path; after this, messenger and model
                // are null.
                base.Dispose(disposing);

                messenger.Unregister<SplashMessage>(this);
                model.Close();

                messenger = null;
                model = null;
            }
        }
        #endregion
    }
}
