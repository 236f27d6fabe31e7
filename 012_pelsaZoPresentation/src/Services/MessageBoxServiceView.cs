/*
 * Registered by ServiceRegistrar as the IMessageBoxServiceView, each method builds a fresh
 * MessageBoxWindow from its arguments and returns what that window's show call returns, so no
 * window or state is kept between calls. The overloads differ only in which MessageBoxWindow
 * constructor they pick and which show method they call: plain, with text, or with label.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Presentation.UserControls;

namespace pelsaZo.Presentation.Services
{
    /// <summary>
    /// Shows the dialogs that 006's MessageBoxService asks for: each call opens a new modal
    /// MessageBoxWindow with the given title, buttons, labels and text, and returns the button the
    /// user chose.
    /// </summary>
    public class MessageBoxServiceView : IMessageBoxServiceView
    {
        public CustomDialogResult ShowMessage(string windowTitle, CustomDialogButton button, string button1Label, string button2Label, string message)
        {
            // No icon is passed here; the overload below picks the constructor that takes a
            // CustomDialogIcon.
            return new MessageBoxWindow(windowTitle, button, button1Label, button2Label, message).ShowMessageWindow();
        }

        public CustomDialogResult ShowMessage(string windowTitle, CustomDialogButton button, string button1Label, string button2Label,
            string message, CustomDialogIcon icon)
        {
            return new MessageBoxWindow(windowTitle, button, icon, button1Label, button2Label, message).ShowMessageWindow();
        }

        public CustomDialogResult ShowMessageWithText(string windowTitle, CustomDialogButton button, string button1Label,
            string button2Label, string message, ref string txtValue)
        {
            // txtValue goes to ShowMessageWindowWithText by ref, so a value that method writes
            // into it reaches the caller's variable along with the returned result.
            return new MessageBoxWindow(windowTitle, button, button1Label, button2Label, message).ShowMessageWindowWithText(ref txtValue);
        }

        public CustomDialogResult ShowMessageWithLabel(string windowTitle, CustomDialogButton button, string button1Label,
            string button2Label, string message, string RESPACTION, string RESPACTIONDESC, string msg, string msgs)
        {
            return new MessageBoxWindow(windowTitle, button, button1Label, button2Label, message, false, RESPACTION, RESPACTIONDESC, msg, msgs).ShowMessageWindowWithLabel();
        }

        /// <summary>
        /// countDown (seconds) closes the dialog by itself when RESPACTION is SHUTDOWN or msg is
        /// CHARTCLOSEDOK, as MessageBoxWindow does.
        /// </summary>
        public CustomDialogResult ShowMessageWithLabel(string windowTitle, CustomDialogButton button, string button1Label,
            string button2Label, string message, string RESPACTION, string RESPACTIONDESC, int countDown, string msg, string msgs)
        {
            // Same call as the overload above, with countDown inserted after message; the other
            // arguments keep their order.
            return new MessageBoxWindow(windowTitle, button, button1Label, button2Label, message, countDown, false, RESPACTION, RESPACTIONDESC, msg, msgs).ShowMessageWindowWithLabel();
        }

        public CustomDialogResult ShowUpdateQuestion(string windowTitle, CustomDialogButton button, string button1Label, string button2Label, string button3Label, string message)
        {
            // A third label goes to the constructor, between button2Label and message; the result
            // comes from the same ShowMessageWindow as a plain message.
            return new MessageBoxWindow(windowTitle, button, button1Label, button2Label, button3Label, message).ShowMessageWindow();
        }
    }
}
