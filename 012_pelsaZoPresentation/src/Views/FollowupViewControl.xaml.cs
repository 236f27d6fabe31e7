/*
 * Follow-up view code-behind that copies the multi-row selections of two grids, external reports
 * and comments, into the FollowupViewModel taken from DataContext. It also enables or disables
 * three date-time pickers from "not applicable" check boxes. The grid handlers are attached in the
 * constructor. The check box handlers choose the picker by the sender's Name.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using System.Windows.Controls.Primitives;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for FollowupViewControl.xaml
    /// </summary>
    public partial class FollowupViewControl
    {
        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="FollowupViewControl"/> class.
        /// </summary>
        public FollowupViewControl()
        {
            InitializeComponent();
            // Subscribing after InitializeComponent, because extRpt and commentGrid are only
            // assigned once the XAML has loaded.
            extRpt.SelectionChanged += extRpt_SelectionChanged;
            commentGrid.SelectionChanged += commentGrid_SelectionChanged;
        }



        #endregion

        void extRpt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared, SelectedItem is null and fails this type test, so the
            // view model's enumerable keeps its last value.
            if (extRpt.SelectedItem is ExternalReportData)
            {
                var viewModel = DataContext as FollowupViewModel;
                // The whole selection is passed on only when the view model already has a single
                // selected report; otherwise nothing changes.
                if (viewModel.SelectedExternalReportData != null)
                {
                    // Cast is lazy, so the view model gets a live view over SelectedItems that is
                    // read each time it is enumerated, not a snapshot.
                    viewModel.SelectedExternalReportEnumerable = extRpt.SelectedItems.Cast<ExternalReportData>();
                }
            }

        }
        #region event handlers

        void commentGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same pattern as the report grid: a cleared selection or a non-comment item leaves
            // SelectedCommentEnumerable unchanged.
            if (commentGrid.SelectedItem is  FollowupCommentData)
            {
                var viewModel = DataContext as FollowupViewModel;
                if (viewModel.SelectedCommentData != null)
                {
                    viewModel.SelectedCommentEnumerable = commentGrid.SelectedItems.Cast<FollowupCommentData>();
                }
            }

        }
        #endregion

        /// <summary>
        /// Re-enables the picker that belongs to the unchecked box. A Name outside the three known
        /// ones does nothing.
        /// </summary>
        private void NotApplicable_UnChecked(object sender, RoutedEventArgs e)
        {
            CheckBox notApplicableCheckBox = sender as CheckBox;
            if (notApplicableCheckBox.Name == "AdmissionDtEnabled") {
                AdmissionDateTime.IsEnabled = true;
            } else if (notApplicableCheckBox.Name == "DischargeDtEnabled")
            {
                DischargeDateTime.IsEnabled = true;
            } else if (notApplicableCheckBox.Name == "EDAdmissionDtEnabled")
            {
                EDAdmissionDateTime.IsEnabled = true;
            }
        }

        /// <summary>
        /// Disables the matching picker and clears its value, so no date stays behind once an item
        /// is marked not applicable.
        /// </summary>
        private void NotApplicable_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox notApplicableCheckBox = sender as CheckBox;
            if (notApplicableCheckBox.Name == "AdmissionDtEnabled")
            {
                AdmissionDateTime.IsEnabled = false;
                AdmissionDateTime.SelectedDateTime = null;
            }
            else if (notApplicableCheckBox.Name == "DischargeDtEnabled")
            {
                DischargeDateTime.IsEnabled = false;
                DischargeDateTime.SelectedDateTime = null;
            }
            else if (notApplicableCheckBox.Name == "EDAdmissionDtEnabled")
            {
                EDAdmissionDateTime.IsEnabled = false;
                EDAdmissionDateTime.SelectedDateTime = null;
            }
           
        }
    }
}
