using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Application.Views.Adorners
{
    /// <summary>
    /// A text note placed on the body diagram image. It is shown by an ImageAnnotationAdorner on
    /// the image's adorner layer: as text in the item style, or in a text box in the editor style
    /// while it is edited. A note left empty after editing, or clicked with the eraser, is deleted.
    /// </summary>
    public class ImageAnnotation : INotifyPropertyChanged
    {
        private readonly Image image;
        private readonly ImageAnnotationAdorner adorner;
        private string text;
        private bool isDeleted;

        private ImageAnnotation(Image image, HumanBodyView bodyView, string text, Point location, Style itemStyle, Style editorStyle)
        {
            this.image = image;
            this.text = text ?? string.Empty;
            Location = location;
            adorner = new ImageAnnotationAdorner(this, image, bodyView, itemStyle, editorStyle);
            AdornerLayer.GetAdornerLayer(image).Add(adorner);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A note with the given text at the location (image coordinates).
        /// </summary>
        public static ImageAnnotation Create(Image image, HumanBodyView bodyView, string text, Point location, Style itemStyle, Style editorStyle)
        {
            return new ImageAnnotation(image, bodyView, text, location, itemStyle, editorStyle);
        }

        /// <summary>
        /// A new empty note at the location, opened for typing.
        /// </summary>
        public static ImageAnnotation Create(Image image, HumanBodyView bodyView, Point location, Style itemStyle, Style editorStyle)
        {
            var annotation = new ImageAnnotation(image, bodyView, string.Empty, location, itemStyle, editorStyle);
            annotation.adorner.BeginEdit();
            return annotation;
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? string.Empty;
                OnPropertyChanged("Text");
            }
        }

        public Point Location { get; private set; }

        /// <summary>
        /// The body part the note was placed on, if any.
        /// </summary>
        public IAdorner UnderlyingBodyPart { get; set; }

        /// <summary>
        /// The current tool; Eraser and Delete remove the note when it is clicked.
        /// </summary>
        public TextOperationMode SelectedOperation { get; set; }

        public bool IsDeleted
        {
            get { return isDeleted; }
            private set
            {
                isDeleted = value;
                OnPropertyChanged("IsDeleted");
            }
        }

        /// <summary>
        /// The adorner that draws the note (rendered into the saved assessment image).
        /// </summary>
        public FrameworkElement ImageAdorner
        {
            get { return adorner; }
        }

        public void ShowHide(Visibility visibility)
        {
            adorner.Visibility = visibility;
            if (visibility == Visibility.Visible && System.Windows.Media.VisualTreeHelper.GetParent(adorner) == null)
            {
                // A note that was deleted and is brought back by undo gets its adorner again.
                AdornerLayer.GetAdornerLayer(image).Add(adorner);
                isDeleted = false;
            }
        }

        /// <summary>
        /// Takes the note off the image and reports IsDeleted.
        /// </summary>
        public void Delete()
        {
            var layer = AdornerLayer.GetAdornerLayer(image);
            if (layer != null && System.Windows.Media.VisualTreeHelper.GetParent(adorner) != null)
            {
                layer.Remove(adorner);
            }

            IsDeleted = true;
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
