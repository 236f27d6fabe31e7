/*
 * Abstracts a window: data context, window state, show, dialog, close and hide calls, closing
 * events, dialog result, and two settable flags.
 */
using System.ComponentModel;
using System.Windows;

namespace pelsaZo.Framework {
    public interface IView {
        object DataContext { get; set; }
        WindowState WindowState { get; set; }
        void Show();
        bool? ShowDialog();
        void Close();
        void Hide();
        event CancelEventHandler Closing;
        event System.EventHandler Closed;
        bool? DialogResult { get; set;  }
        void UpdateLayout();
        bool IsWithinSameProcess { get; set; }
        bool IsWindowSizeChanged { get; set; }
    }
}
