/*
 * Defines label arrangement styles and, in LabelLocation, the side a label sits on.
 * DynamicControlData casts an integer to LabelLocation.
 */
namespace pelsaZo.Framework.Dynamic.Views
{
    public enum LabelType
    {
        None,
        Stack,
        Inline,
        Internal
    }

    public enum LabelLocation {
        Top,
        Bottom,
        Left,
        Right
    }
}
