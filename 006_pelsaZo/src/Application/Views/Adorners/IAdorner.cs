using System.Windows;
using System.Windows.Media;

namespace pelsaZo.Application.Views.Adorners
{
    /// <summary>
    /// Clickable region of the body diagram tied to one body part.
    /// </summary>
    public interface IAdorner
    {
        /// <summary>
        /// Gets or sets a value indicating the body part Id of the adorner.
        /// </summary>
        ViewModels.HumanBodyPart BodyPartId { get; set; }

        /// <summary>
        /// Gets or sets the size of the adorner.
        /// </summary>
        Size Size { get; set; }

        /// <summary>
        /// Gets or sets a location of the adorner.
        /// </summary>
        Point Location { get; set; }

        /// <summary>
        /// Gets or sets the name of the body part for the adorner.
        /// </summary>
        string BodyPartName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the adorner is a sub body part.
        /// </summary>
        bool IsSubBodyPart { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the adorner has a sub body part.
        /// </summary>
        bool HasSubBodyPart { get; set; }

        /// <summary>
        /// Returns a value on wether the adorner contains a given location.
        /// </summary>
        /// <param name="location">The location to test.</param>
        /// <returns>True if the adorner contains the location, otherwise false.</returns>
        bool Contains(Point location);

        /// <summary>
        /// Resets the adorner's marking.
        /// </summary>
        void Clear();

        /// <summary>
        /// Gets or sets a value indicating what color the adorner is to be rendered.
        /// </summary>
        SolidColorBrush RenderBrush { get; set; }

        /// <summary>
        /// True once this region has been assessed.
        /// </summary>
        bool IsAssessed { get; set; }
    }
}
