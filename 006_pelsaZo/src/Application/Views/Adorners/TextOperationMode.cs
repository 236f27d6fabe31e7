/*
 * Modes for text editing actions, with None as the default.
 */
namespace pelsaZo.Application.Views.Adorners
{
    public enum TextOperationMode
    {
        None,
        Select,
        Edit,
        Delete,
        Move,
        Eraser,
    }
}
