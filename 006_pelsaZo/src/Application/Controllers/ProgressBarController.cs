/*
 * Shows a progress window when constructed and updates its bar value and status text from each
 * SplashMessage received through the messenger, then closes the window on disposal.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Windows;
using System.Windows.Threading;

namespace pelsaZo.Application.Controllers
{
    public class ProgressBarController : Controller
    {
        private IMessenger messenger;
        private ProgressBarViewModel model;

        public ProgressBarController(ProgressBarViewModel model, IMessenger messenger)
        {
            this.messenger = messenger;
            this.model = model;
            this.messenger.Register<SplashMessage>(this, this.OnSplashMessage);
            // The window is shown as soon as the controller exists, before any message arrives.
            model.Show();

        }

        private void OnSplashMessage(SplashMessage message)
        {
            // Updates are queued on the window's dispatcher at Background priority; the null check
            // covers handling after the close action has cleared the model.
            ExecuteAction.OnUIThread(() =>
            {
                if (model != null)
                {
                    (model.View as Window).Dispatcher.BeginInvoke((Action)(() =>
                    {
                        model.ProgressValue = message.ProgressValue;
                        model.StatusMessage = message.StatusMessage;

                        model.View.UpdateLayout();
                    }), DispatcherPriority.Background);
                }
            }, true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                base.Dispose(disposing);
                messenger.Unregister<SplashMessage>(this);
                (model.View as Window).Dispatcher.BeginInvoke((Action)(() =>
                {
                    model.Close();
                    messenger = null;
                    model = null;
                }), DispatcherPriority.Background);
            }
        }
    }
}
