using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Application.Services.Interfaces
{
    /// <summary>
    /// This service is responsible for defining a 
    /// contract to be used for creating and displaying
    /// a message box service view that displays
    /// on standard message
    /// </summary>
    public interface IMessageBoxServiceView 
    {


        /// <summary>
        /// This  method actually displays the
        /// on standard message
        /// </summary>
        /// <param name="windowTitle">The title of the message window</param>
        /// <param name="button">The button type to display</param>
        /// <param name="button1Label">The label for button 1 on the dialog</param>
        /// <param name="button2Label">The label for button 2 on the dialog</param>
        /// <param name="message">The message contents</param>
        /// <returns>An enumerated dialog result</returns>
        CustomDialogResult ShowMessage(string windowTitle, CustomDialogButton button, string button1Label, string button2Label, string message);

        /// <summary>
        /// This  method actually displays the
        /// on standard message
        /// </summary>
        /// <param name="windowTitle">The title of the message window</param>
        /// <param name="button">The button type to display</param>
        /// <param name="button1Label">The label for button 1 on the dialog</param>
        /// <param name="button2Label">The label for button 2 on the dialog</param>
        /// <param name="message">The message contents</param>
        /// <param name="icon">Icon Type to be displayed on the message</param>
        /// <returns>An enumerated dialog result</returns>
        CustomDialogResult ShowMessage(string windowTitle, CustomDialogButton button, string button1Label, string button2Label, 
            string message, CustomDialogIcon icon);

        /// <summary>
        /// This  method actually displays the
        /// on standard message
        /// </summary>
        /// <param name="windowTitle">The title of the message window</param>
        /// <param name="button">The button type to display</param>
        /// <param name="button1Label">The label for button 1 on the dialog</param>
        /// <param name="button2Label">The label for button 2 on the dialog</param>
        /// <param name="message">The message contents</param>
        /// <returns>An enumerated dialog result</returns>
        CustomDialogResult ShowMessageWithText(string windowTitle, CustomDialogButton button, string button1Label, 
            string button2Label, string message, ref string txtValue);

        /// <summary>
        /// This  method actually displays the
        /// on standard message
        /// </summary>
        /// <param name="windowTitle">The title of the message window</param>
        /// <param name="button">The button type to display</param>
        /// <param name="button1Label">The label for button 1 on the dialog</param>
        /// <param name="button2Label">The label for button 2 on the dialog</param>
        /// <param name="message">The message contents</param>
        /// <returns>An enumerated dialog result</returns>
        CustomDialogResult ShowMessageWithLabel(string windowTitle, CustomDialogButton button, string button1Label,
            string button2Label, string message, string RESPACTION, string RESPACTIONDESC, string msg, string msgs);

        /// <summary>
        /// This  method actually displays the
        /// on standard message
        /// </summary>
        /// <param name="windowTitle">The title of the message window</param>
        /// <param name="button">The button type to display</param>
        /// <param name="button1Label">The label for button 1 on the dialog</param>
        /// <param name="button2Label">The label for button 2 on the dialog</param>
        /// <param name="message">The message contents</param>
        /// <returns>An enumerated dialog result</returns>
        CustomDialogResult ShowMessageWithLabel(string windowTitle, CustomDialogButton button, string button1Label, 
            string button2Label, string message, string RESPACTION, string RESPACTIONDESC, int countDown, string msg, string msgs);

        /// <summary>
        /// This message is shown if there is an update for the application.
        /// </summary>
        /// <param name="windowTitle"></param>
        /// <param name="button"></param>
        /// <param name="button1Label"></param>
        /// <param name="button2Label"></param>
        /// <param name="button3Label"></param>
        /// <param name="message"></param>
        /// <returns> CustomDialogResult</returns>
        CustomDialogResult ShowUpdateQuestion(string windowTitle, CustomDialogButton button, string button1Label, string button2Label, string button3Label, string message);
    }
}
