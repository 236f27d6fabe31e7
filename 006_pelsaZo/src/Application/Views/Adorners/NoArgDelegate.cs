/*
 * Delegate type for callbacks that take no arguments and return nothing.
 */
namespace pelsaZo.Application.Views.Adorners
{
    internal delegate void NoArgDelegate();
}
