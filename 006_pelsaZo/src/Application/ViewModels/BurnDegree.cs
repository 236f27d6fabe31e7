/*
 * Burn depth grades, with None as the zero default value.
 */
namespace pelsaZo.Application.ViewModels
{
    public enum BurnDegree
    {
        None,
        First,
        Second,
        Third,
    }
}
