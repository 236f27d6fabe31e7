/*
 * Two label kinds: a plain label or a button.
 */
namespace pelsaZo.Framework.Dynamic.Views
{
    public enum LabelType
    {
        Label,
        Button
    }
}
