/*
 * Watches tab changes in a signature screen and saves pending work in tabs the user is leaving.
 * When the selection changes, the non-PDF, PDF and standard signature areas are each checked for
 * unsaved signature changes. Any area with changes whose tab is no longer selected has its save
 * command executed, and the event is marked handled. The handler is attached on load, and only
 * when the DataContext is a SignatureViewModel; a generic depth-first search for a visual
 * descendant of a given type is also provided.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    ///  Signature View Control Class, which is casting from UserControl
    /// </summary>
    public partial class SignatureViewControl : UserControl
    {
        #region "Constructor"

        /// <summary>
        /// Initializes a new instance of the <see cref="SignatureViewControl"/> class.
        /// </summary>
        public SignatureViewControl()
        {
            InitializeComponent();
        }

        #endregion "Constructor"

        #region " Private methods "

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a SignatureViewModel DataContext no handler is attached, so tab changes
            // trigger no saves.
            if (this.DataContext is SignatureViewModel)
            {
                signatureTab.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(signatureTab_SelectionChanged);
            }
        }

        /// <summary>
        /// SelectionChanged is a bubbling routed event, so selectors nested inside the tabs also
        /// reach this handler, not only the tab control itself.
        /// </summary>
        private void signatureTab_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            bool isNonPdfTabData = false;
            var viewModel = this.DataContext as SignatureViewModel;
            NonPdfSignatureViewModel nonPdfViewModel = NonPdfContent.Content as NonPdfSignatureViewModel;
            // The non-PDF area counts as changed when any of its signature tabs has
            // IsTabSignatureChanged set; the loop stops at the first such tab.
            if (nonPdfViewModel != null)
            for (int i = 0; i < nonPdfViewModel.SignatureTab.Count; i++)
            {
                if (nonPdfViewModel.SignatureTab[i].IsTabSignatureChanged)
                {
                    isNonPdfTabData = true;
                    break;
                }
            }
            // Saving runs only when the changed area's tab is not the one now selected, meaning
            // the user has moved away from it. Marking the event handled stops it from bubbling
            // further.
            if (isNonPdfTabData)
                if (!NonPdfSignature.IsSelected)
                {
                    if (nonPdfViewModel != null) nonPdfViewModel.SaveFormCommand.Execute(this);
                    e.Handled = true;
                }

            // The PDF area has a single changed flag instead of one flag per tab.
            var pdfViewModel = PdfContent.Content as PdfSignatureViewModel;
            bool isPdfTabData = false;
            if (pdfViewModel != null && pdfViewModel.IsPdfSignatureChanged)
            {
                    isPdfTabData = true;
            }

            if (isPdfTabData)
                if (!PdfSignature.IsSelected)
                {
                    if (pdfViewModel != null) pdfViewModel.SaveFormCommand.Execute(this);
                    e.Handled = true;
                }

            #region
            // Patient Signature Check Data Changes. So that they can't change tabs without prompting the save data.
            var standardViewModel = ((StandardSignature.Content as Border).Child as ContentControl).Content as StandardSignatureViewModel;
            bool isStandardTabData = false;
            // The standard view model is reached through the tab's content Border and that
            // Border's child ContentControl. The as-casts give null instead of throwing when a
            // type differs, but the Border itself must be present for Child to be read.
            if (standardViewModel != null)
            {
                var currentView = standardViewModel.CurrentView;
                // The current view is matched by its full type name. The three branches form one
                // else-if chain, so at most one applies: the patient and crew views count as
                // changed when any of their signature tabs is, and the representative view when
                // its single representative signature is.
                if (currentView != null && currentView.GetType().ToString() == "pelsaZo.Application.ViewModels.PatientSignatureViewModel")
                {
                    var PatientSignAvModel =
                        (currentView as PatientSignatureViewModel);
                    // Set condtion for getting or pass on save data.
                    for (int i = 0; i < PatientSignAvModel.SignatureTab.Count; i++)
                    {
                        if (PatientSignAvModel.SignatureTab[i].IsTabSignatureChanged)
                        {
                            isStandardTabData = true;
                            break;
                        }
                    }

                }
                else
                    if (currentView != null && currentView.GetType().ToString() == "pelsaZo.Application.ViewModels.AuthorizedRepresentativeSignatureViewModel")
                    {
                        if ((currentView as AuthorizedRepresentativeSignatureViewModel).RepresentativeSignature.IsTabSignatureChanged)
                        {
                            isStandardTabData = true;
                        }
                    }
                else
                        if (currentView != null && currentView.GetType().ToString() == "pelsaZo.Application.ViewModels.CrewAndVisitingFacilitySignaturesViewModel")
                        {
                            var CrewAndVisitingFacilitySignaturesViewModel =
                                (currentView as CrewAndVisitingFacilitySignaturesViewModel);

                            // Set condtion for getting or pass on save data.
                            for (int i = 0; i < CrewAndVisitingFacilitySignaturesViewModel.SignatureTab.Count; i++)
                            {
                                if (CrewAndVisitingFacilitySignaturesViewModel.SignatureTab[i].IsTabSignatureChanged)
                                {
                                    isStandardTabData = true;
                                    break;
                                }
                            }
                        }
            }
            #endregion

            // standardViewModel is non-null here, because the flag can only be set inside the
            // null-checked block.
            if (isStandardTabData)
                if (!StandardSignature.IsSelected)
                {
                    standardViewModel.SaveCommand.Execute(this);
                    e.Handled = true;
                }
        }

        /// <summary>
        /// The search is depth-first and pre-order: each child is tested, then its own subtree is
        /// searched before the next sibling. The first match in that order is returned, or null if
        /// there is none, and obj itself is never tested.
        /// </summary>
        childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        #endregion " Private methods "
    }
}
