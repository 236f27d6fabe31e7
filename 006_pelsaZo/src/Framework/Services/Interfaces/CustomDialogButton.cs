/*
 * Button sets for custom dialogs; OK and OKCancel are values distinct from Ok and OkCancel.
 */
namespace pelsaZo.Framework.Services.Interfaces {
    public enum CustomDialogButton {
        Ok,
        OkCancel,
        YesNo,
        YesNoCancel,
        Update,
        OkOnly,
        AbortOK,
        AbortOption,
        AbortRetryOption,
        OK,
        OKCancel
    }
}
