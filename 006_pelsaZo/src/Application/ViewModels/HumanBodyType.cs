/*
 * Body figure types; Male and Child are aliases equal to Man and Boy.
 */
namespace pelsaZo.Application.ViewModels
{
    public enum HumanBodyType
    {
        Man,
        Female,
        Boy,
        Infant,
        OldAdult,
        YoungerAdult,
        OlderChild,
        Toddler,
        Girl,
        Adult,
        Adolescent,
        Male = Man,
        Child = Boy,
    }
}
