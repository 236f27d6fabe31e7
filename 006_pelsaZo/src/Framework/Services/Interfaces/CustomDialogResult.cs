/*
 * Custom dialog outcomes; OK is an alias of Ok, value 1.
 */
namespace pelsaZo.Framework.Services.Interfaces {
    public enum CustomDialogResult {
        None,
        Ok,
        Cancel,
        Yes,
        No,
        Abort,
        Close,
        OK = Ok
    }
}
