/*
 * Shows dialogs by choosing a button set and its label texts, then handing them to the view passed
 * to the constructor. The view's result is returned unchanged. The Ok, OkCancel, YesNo and
 * YesNoCancel helpers go through ShowQuestionWithButton, which picks default labels from the
 * button kind. The other Show methods call the view directly with fixed labels.
 */
using pelsaZo.Application;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Framework.Services.Interfaces;

namespace pelsaZo.Framework.Services {
	public class MessageBoxService : Model, IMessageBoxService {
		/// <summary>
		/// Set only by the constructor; every Show method dereferences it.
		/// </summary>
		IMessageBoxServiceView View { get; set; }

		/// <summary>
		/// Virtual hook; the base version always returns true.
		/// </summary>
		protected virtual bool CanClose() {
			return true;
		}

		public CustomDialogResult ShowMessage(string message) {
			// The title is fixed to "Message", and both OK and Cancel are offered even for a plain
			// notice.
			var title = "Message";
			return View.ShowMessage(title, CustomDialogButton.OkCancel, StringDeclarations.Ok, StringDeclarations.Cancel, message);
		}

		public CustomDialogResult ShowMessage(string windowTitleMessage, string message) {
			var title = windowTitleMessage;
			return View.ShowMessage(title, CustomDialogButton.OkCancel, StringDeclarations.Ok, StringDeclarations.Cancel, message);
		}

		public CustomDialogResult ShowYesNo(string windowTitle, string message, CustomDialogIcon icon) {
			return ShowQuestionWithButton(windowTitle, message, icon, CustomDialogButton.YesNo);
		}

		public CustomDialogResult ShowYesNo(string windowTitle, string message, CustomDialogIcon icon, string button1Label, string button2Label) {
			return ShowQuestionWithButton(windowTitle, message, icon, CustomDialogButton.YesNo, button1Label, button2Label);
		}

		public CustomDialogResult ShowYesNoCancel(string windowTitle, string message, CustomDialogIcon icon) {
			return ShowQuestionWithButton(windowTitle, message, icon, CustomDialogButton.YesNoCancel);
		}

		public CustomDialogResult ShowOkCancel(string windowTitle, string message, CustomDialogIcon icon) {
			return ShowQuestionWithButton(windowTitle, message, icon, CustomDialogButton.OkCancel);
		}

		public CustomDialogResult ShowOkCancelWithText(string windowTitle, string message, CustomDialogIcon icon, ref string textValue) {
			// textValue is passed by ref, so the view can write the entered text back into the
			// caller's variable.
			return View.ShowMessageWithText(windowTitle, CustomDialogButton.OkCancel, StringDeclarations.Ok, "Cancel", message, ref textValue);
		}

		public CustomDialogResult ShowUpdateQuestion(string windowTitle, string message, CustomDialogIcon icon) {
			// Uses the Update button kind with three labels: "Yes", remind later and
			// do-not-remind.
			return View.ShowUpdateQuestion(windowTitle, CustomDialogButton.Update, "Yes", StringDeclarations.RemindLater, StringDeclarations.DoNotRemindLater, message);
		}

		private CustomDialogResult ShowQuestionWithButton(
			string windowTitle,
			string message,
			CustomDialogIcon icon,
			CustomDialogButton button
		) {
			// Default labels by button kind: Ok gets the OK label and an empty second label, and
			// OkCancel gets OK and "Cancel". Every other kind, including YesNo and YesNoCancel,
			// gets "Yes" and "No". For example, ShowYesNoCancel reaches the default branch and
			// passes only those two labels.
			switch (button) {
				case CustomDialogButton.Ok:
					return ShowQuestionWithButton(windowTitle, message, icon, button, StringDeclarations.Ok, string.Empty);
				case CustomDialogButton.OkCancel:
					return ShowQuestionWithButton(windowTitle, message, icon, button, StringDeclarations.Ok, "Cancel");
				default:
					return ShowQuestionWithButton(windowTitle, message, icon, button, "Yes", "No");
			}
		}
		private CustomDialogResult ShowQuestionWithButton(
			string windowTitle,
			string message,
			CustomDialogIcon icon,
			CustomDialogButton button,
			string button1Label, string button2Label
		) {
			// This is the only path in the class that passes an icon to the view.
			return View.ShowMessage(windowTitle, button, button1Label, button2Label, message, icon);
		}

		public MessageBoxService(IMessageBoxServiceView view) {
			View = view;
		}

		public CustomDialogResult ShowOk(string windowTitle, string message, CustomDialogIcon icon) {
			return ShowQuestionWithButton(windowTitle, message, icon, CustomDialogButton.Ok);
		}

		public CustomDialogResult ShowOkCancelWithLabel(
			string windowTitle,
			string message,
			CustomDialogIcon icon,
			string RESPACTION, string RESPACTIONDESC, string msg, string msgs
		) {
			// The four extra strings follow the message to the view unchanged; this overload has
			// no countdown.
			return View.ShowMessageWithLabel(
				windowTitle,
				CustomDialogButton.OkCancel,
				StringDeclarations.Ok,
				"Cancel",
				message,
				RESPACTION,
				RESPACTIONDESC, msg, msgs
			);
		}

		public CustomDialogResult ShowOkCancelWithLabel(string windowTitle, string message, CustomDialogIcon icon, string RESPACTION, string RESPACTIONDESC, int countDown, string msg, string msgs) {
			// Same as the overload above, but countDown is passed to the view between
			// RESPACTIONDESC and msg.
			return View.ShowMessageWithLabel(
				windowTitle,
				CustomDialogButton.OkCancel,
				StringDeclarations.Ok,
				"Cancel",
				message,
				RESPACTION,
				RESPACTIONDESC, countDown, msg, msgs
			);
		}
	}
}
