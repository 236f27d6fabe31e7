/*
 * Eraser sizes with explicit values rising by five from zero.
 */
namespace pelsaZo.Application.Views.Adorners
{
    public enum EraserSize
    {
        None = 0,
        Small = 5,
        Medium = 10,
        Large = 15,
        ExtraLarge = 20,
    }
}
