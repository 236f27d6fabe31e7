/*
 * A popup window listing pertinent choices. It reports its outcome by raising Changed when an item
 * is clicked, when Enter is pressed (or through DialogResult when shown modally), or when the
 * window loses activation. Choosing the "Delete" value asks for confirmation first, and cancelling
 * clears the chosen value. When WarningMessageFlag is "true", a warning prompt appears first, and
 * CancelFlag tells the Changed handler the prompt was dismissed. The DataContext must be a
 * PopupDataContext.
 */
using System;
using System.Windows.Controls;
using pelsaZo.UserControlModel;
using pelsaZo.Domain;
using pelsaZo.Presentation.Views;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using System.Windows;
using System.Windows.Input;


namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Interaction logic for PertinentListBox.xaml
    /// </summary>
    public partial class PertinentListBox : WindowBase
    {
        /// <summary>
        /// Styles from resources, looked up once in the constructor. TryFindResource yields null
        /// when a key is missing.
        /// </summary>
        public Style UNSELECTSTYLE;
        public Style SELECTSTYLE;

        public delegate void DilaogResultHandler(object sender, EventArgs e);
        public event DilaogResultHandler Changed;

        public PertinentListBox()
        {
            InitializeComponent();
            UNSELECTSTYLE = this.TryFindResource("EMSPERTINENTUNSELECT") as Style;
            SELECTSTYLE = this.TryFindResource("EMSPERTINENTSELECT") as Style;
        }
        /// <summary>
        /// True while the delete confirmation box is open. Opening it deactivates this window, and
        /// the flag keeps that deactivation from raising Changed.
        /// </summary>
        bool isMsgAlert = false;
        /// <summary>
        /// Enter handling is active only after this is called; the constructor does not attach it.
        /// </summary>
        public void HookEvents()
        {
            lstBox.PreviewKeyDown += lstBox_PreviewKeyDown; 
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Brings an existing selection into view and gives the list focus, so Enter works at
            // once.
            if (this.lstBox.SelectedItem != null)
            {
                this.lstBox.ScrollIntoView(this.lstBox.SelectedItem);
                this.lstBox.Focus();
            }
        }

        void lstBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    this.DialogResult = true;
                }
                catch (InvalidOperationException)
                {
                    // Shown with Show: confirm through Changed, as a mouse click does.
                    Changed(this, e);
                }
            }
        }

        public string WarningMessageFlag { get; set; }
        public string WarningMessage { get; set; }

        public bool CancelFlag { get; set; }
        private void lstBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((this.DataContext as PopupDataContext).Value != null)
            {
                if (this.IsVisible)
                {
                    // On Cancel or Close the value is set to null before Changed is raised, so the
                    // handler sees no selection.
                    if (((this.DataContext as PopupDataContext).Value as LookupValue).Value.ToSafeString() == "Delete")
                    {
                        var msgboxDelete = new MessageBoxWindow(StringsResource.Information, CustomDialogButton.OKCancel, StringsResource.Ok, StringsResource.Cancel, "Are you sure you want to delete this pertinent negative?", false, ""
                        , "", "", "");
                        isMsgAlert = true;
                        if (msgboxDelete.ShowMessageWindow() == CustomDialogResult.OK)
                        {
                            isMsgAlert = false;
                            Changed(this, e);
                        }
                        else
                        {
                            isMsgAlert = false;
                            (this.DataContext as PopupDataContext).Value = null;
                            Changed(this, e);
                        }
                    }
                    else
                    {

                        // The match is exact and case-sensitive; only the string "true" shows the
                        // warning.
                        if (WarningMessageFlag == "true")
                        {
                            MessageBoxWindow prompt = new MessageBoxWindow(StringsResource.Information, CustomDialogButton.OKCancel, StringsResource.Ok.ToUpper(), StringsResource.Cancel, WarningMessage, false, ""
                            , "", "", "");
                            CustomDialogResult res = prompt.ShowMessageWindow();

                            // CancelFlag is true only while Changed runs, so handlers must read it
                            // right away.
                            if (res == CustomDialogResult.Cancel || res == CustomDialogResult.Close)
                            {
                                CancelFlag = true;
                                Changed(this, e);
                                CancelFlag = false;
                            }
                            else Changed(this, e);
                        }
                        else Changed(this, e);
                    }
                }
            }
        }

        /// <summary>
        /// The warning prompt does not set isMsgAlert, so deactivation while the prompt is open can
        /// raise Changed.
        /// </summary>
        private void WindowBase_Deactivated(object sender, EventArgs e)
        {
            if (this.IsVisible && !isMsgAlert)
            {
                Changed(this, e);
            }
        }
    }
}
