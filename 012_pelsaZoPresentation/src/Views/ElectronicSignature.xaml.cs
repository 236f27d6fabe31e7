/*
 * Connects the signature control to its ElectronicSignatureViewModel. The save handler hands the
 * clear button to the model once, selection changes copy the SSN box's SecurePassword into the
 * model, and the clear handler empties that box. The save handler casts DataContext directly, so
 * it must be an ElectronicSignatureViewModel.
 */
using pelsaZo.Application.ViewModels;
using System;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    ///     Interaction logic for ElectronicSignature.xaml
    /// </summary>
    public partial class ElectronicSignature : UserControl
    {


        #region Constructor

        public ElectronicSignature()
        {
            InitializeComponent();
            
        }

        public void SaveSigButton_Clicked(object sender, EventArgs e)
        {
            // Assigned only while the model's ClearButton is null, so later clicks keep the first
            // reference.
            if (((ElectronicSignatureViewModel)DataContext).ClearButton == null)
            {
                ((ElectronicSignatureViewModel)DataContext).ClearButton = this.clearBtn;
            }
        }

        public void SSNTextBox_SelectionChanged(object sender, EventArgs e)
        {
            if (this.DataContext != null)
            {
                ((ElectronicSignatureViewModel)DataContext).SSN = ssnTextBox.SecurePassword;
            }
        }

        public void ClearButton_Clicked(object sender, EventArgs e)
        {
            ssnTextBox.Clear();
        }
        #endregion
    }
}
