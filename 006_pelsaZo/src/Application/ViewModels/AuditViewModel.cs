using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Provides state and presentation for the interactions between the <see cref="pelsaZo.Application.Views.AuditView"/>
    /// and the rest of the application. Utilizes <see cref="IAuditView"/> contract for
    /// abstract definitions of intent for the view.
    /// </summary>
    public class AuditViewModel : ViewModel<IAuditView>
    {
        public AuditViewModel(IAuditView view)
            : base(view)
        {

        }
    }
}
