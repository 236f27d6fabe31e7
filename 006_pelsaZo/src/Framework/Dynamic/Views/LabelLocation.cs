/*
 * Where a label sits relative to its control, or None.
 */
namespace pelsaZo.Framework.Dynamic.Views
{
    public enum LabelLocation
    {
        Left,
        Right,
        Top,
        Bottom,
        None
    }
}
