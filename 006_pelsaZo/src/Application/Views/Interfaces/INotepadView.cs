using pelsaZo.Domain;
using pelsaZo.Framework;
using System.Windows.Ink;

namespace pelsaZo.Application.Views.Interfaces
{
    /// <summary>
    /// the interface for the note pad view model
    /// </summary>
    public interface INotepadView : IView
    {
        /// <summary>
        /// Gets the stroke of ink
        /// </summary>
        StrokeCollection GetInkStrokes { get; }

        /// <summary>
        /// Gets the ink notes
        /// </summary>
        byte[] GetInkNotes();

        /// <summary>
        /// Constructs Bitmap
        /// </summary>
        void ConstructBitmap(byte[] imageData);

        /// <summary>
        /// Shows the existing ink notes
        /// </summary>
        /// <param name="imageStrokeObject">deserialized ink stroke</param>
        void ShowExistingInkNotes(ImageStroke imageStrokeObject);

        /// <summary>
        /// Deserializes image stroke
        /// </summary>
        /// <param name="imageStrokes"> the ink strokes saved in database </param>
        /// <returns>deserialized object</returns>
        ImageStroke DeserializedImageStroke(byte[] imageStrokes);

        /// <summary>
        /// Get the saved ink
        /// </summary>
        /// <returns>returns the serialized version</returns>
        byte[] GetImageData();
    }
}
