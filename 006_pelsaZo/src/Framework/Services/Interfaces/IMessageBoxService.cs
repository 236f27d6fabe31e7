/*
 * Dialog contract in which every call returns a CustomDialogResult. It covers plain messages,
 * yes/no, yes/no/cancel, ok/cancel, ok and update prompts, and most calls take a title and a
 * CustomDialogIcon.
 */
namespace pelsaZo.Framework.Services.Interfaces
{
    public interface IMessageBoxService
    {
        CustomDialogResult ShowMessage(string message);
        CustomDialogResult ShowMessage(string windowTitleMessage, string message);

        CustomDialogResult ShowYesNo(string windowTitle, string message, CustomDialogIcon icon);
        CustomDialogResult ShowYesNo(string windowTitle, string message, CustomDialogIcon icon, string button1Label, string button2Label);
        CustomDialogResult ShowYesNoCancel(string windowTitle, string message, CustomDialogIcon icon);
        CustomDialogResult ShowOkCancel(string windowTitle, string message, CustomDialogIcon icon);
        CustomDialogResult ShowOk(string windowTitle, string message, CustomDialogIcon icon);
        /// <summary>
        /// textValue is passed by ref, so the caller's string serves as the initial text and also
        /// receives any change.
        /// </summary>
        CustomDialogResult ShowOkCancelWithText(string windowTitle, string message, CustomDialogIcon icon, ref string textValue);
        CustomDialogResult ShowOkCancelWithLabel(string windowTitle, string message, CustomDialogIcon icon, string RESPACTION, string RESPACTIONDESC, string msg, string msgs);
        /// <summary>
        /// Same as the overload above, plus an int countDown between the description and message
        /// strings.
        /// </summary>
        CustomDialogResult ShowOkCancelWithLabel(string windowTitle, string message, CustomDialogIcon icon, string RESPACTION, string RESPACTIONDESC, int countDown, string msg, string msgs);
        
        CustomDialogResult ShowUpdateQuestion(string windowTitle, string message, CustomDialogIcon icon);
          
    }
}
