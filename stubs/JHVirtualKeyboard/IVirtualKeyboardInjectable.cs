// Stand-in for JHVirtualKeyboard.IVirtualKeyboardInjectable (the JHVirtualKeyboard on-screen keyboard, not served).
using System.Windows.Controls;

namespace JHVirtualKeyboard
{
    /// <summary>A window that the keyboard types into: it names the control that receives the keys.</summary>
    public interface IVirtualKeyboardInjectable
    {
        Control ControlToInjectInto { get; set; }
    }
}
