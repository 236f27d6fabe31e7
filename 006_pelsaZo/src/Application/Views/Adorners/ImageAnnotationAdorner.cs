/*
 * Shows one note over the image as a text block inside a single ContentControl host, the adorner's
 * only visual child. BeginEdit swaps the host's content for a text box. Enter or losing focus
 * commits the typed text, and Escape keeps the note's text. EndEdit then deletes the note if that
 * text is blank, or puts the text block back. A click on the text block deletes the note in Eraser
 * or Delete mode; otherwise a double click opens the editor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Application.Views.Adorners
{
    /// <summary>
    /// Draws one ImageAnnotation over the body diagram of one body view: a text block at the
    /// note's location, exchanged for a text box while the note is edited (double click).
    /// </summary>
    public class ImageAnnotationAdorner : Adorner
    {
        private readonly ImageAnnotation annotation;
        private readonly Style itemStyle;
        private readonly Style editorStyle;
        private readonly ContentControl host = new ContentControl();

        public ImageAnnotationAdorner(ImageAnnotation annotation, UIElement adornedElement, HumanBodyView bodyView, Style itemStyle, Style editorStyle)
            : base(adornedElement)
        {
            this.annotation = annotation;
            this.itemStyle = itemStyle;
            this.editorStyle = editorStyle;
            BodyView = bodyView;
            AddVisualChild(host);
            ShowText();
        }

        /// <summary>
        /// The body view the note belongs to; it is hidden while another view is shown.
        /// </summary>
        public HumanBodyView BodyView { get; private set; }

        /// <summary>
        /// Opens the note for typing.
        /// </summary>
        public void BeginEdit()
        {
            var editor = new TextBox { Text = annotation.Text, Style = editorStyle, AcceptsReturn = false };
            // Losing focus commits what was typed, so clicking elsewhere saves the note.
            editor.LostKeyboardFocus += (sender, e) => EndEdit(editor.Text);
            editor.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter || e.Key == Key.Escape)
                {
                    // Escape passes the note's current text, not the typed text; for a new note
                    // that text is empty, so Escape deletes it.
                    EndEdit(e.Key == Key.Enter ? editor.Text : annotation.Text);
                    e.Handled = true;
                }
            };
            host.Content = editor;
            // Focus is requested later, at Input priority, because the text box has only just been
            // set as the host's content.
            Dispatcher.BeginInvoke(new System.Action(() => editor.Focus()), System.Windows.Threading.DispatcherPriority.Input);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return host;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Measured without limits so the host takes the size of its text, while the adorner
            // itself spans the whole adorned image.
            host.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // The host's top-left corner goes at the note's location in image coordinates, at the
            // host's own size.
            host.Arrange(new Rect(annotation.Location, host.DesiredSize));
            return finalSize;
        }

        private void EndEdit(string text)
        {
            // Swapping in the text block removes the text box, which can raise LostKeyboardFocus
            // after an Enter commit; this check turns that second call into a no-op.
            if (!(host.Content is TextBox))
            {
                return;
            }

            annotation.Text = text;
            // Blank or whitespace-only text removes the note instead of leaving an empty text
            // block on the image.
            if (string.IsNullOrWhiteSpace(annotation.Text))
            {
                annotation.Delete();
                return;
            }

            ShowText();
        }

        private void ShowText()
        {
            var textBlock = new TextBlock { Text = annotation.Text, Style = itemStyle };
            textBlock.MouseLeftButtonDown += OnTextMouseLeftButtonDown;
            host.Content = textBlock;
        }

        private void OnTextMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (annotation.SelectedOperation == TextOperationMode.Eraser || annotation.SelectedOperation == TextOperationMode.Delete)
            {
                annotation.Delete();
                // Marking the click handled keeps it from reaching the image beneath the note.
                e.Handled = true;
            }
            else if (e.ClickCount == 2)
            {
                BeginEdit();
                e.Handled = true;
            }
        }
    }
}
