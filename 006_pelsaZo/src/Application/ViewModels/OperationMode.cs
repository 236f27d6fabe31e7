/*
 * Drawing and annotation tool modes, with None as the zero default.
 */
namespace pelsaZo.Application.ViewModels
{
    public enum OperationMode
    {
        None,
        Pan,
        Annotate,
        Burn,
        Select,
        Pencil,
        Fill,
        Eraser,
        ColorPicker,
        Text,
        BurnPencil,
        BurnEraser,
        FreeLine,
        FreeShape,
        TypeText,
        DrawingFill,
        Stroke,
        Shape,
        /// <summary>
        /// Annotation and BurnAssessment are aliases holding the same values as Annotate and Burn.
        /// </summary>
        Annotation = Annotate,
        BurnAssessment = Burn,
    }
}
