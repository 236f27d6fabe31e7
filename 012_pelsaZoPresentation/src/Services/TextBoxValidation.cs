using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using pelsaZo.Application.Views.ValidationRules;

namespace pelsaZo.Presentation.Services
{
    /// <summary>
    /// Checks what is typed or pasted into a text box against the rule its ValidationType names.
    /// A key or paste that would make the text invalid is refused. The keys of the on-screen
    /// keyboard reach the same check through KeyboardService.TextInputChanged.
    /// </summary>
    public static class TextBoxValidation
    {
        /// <summary>
        /// Length given to the rules when the text box sets no MaxLength.
        /// </summary>
        public const int DefaultMaxLength = 10;

        public static readonly DependencyProperty ValidationTypeProperty = DependencyProperty.RegisterAttached(
            "ValidationType", typeof(TextValidationType), typeof(TextBoxValidation),
            new PropertyMetadata(TextValidationType.None, OnValidationTypeChanged));

        public static TextValidationType GetValidationType(DependencyObject element)
        {
            return (TextValidationType)element.GetValue(ValidationTypeProperty);
        }

        public static void SetValidationType(DependencyObject element, TextValidationType value)
        {
            element.SetValue(ValidationTypeProperty, value);
        }

        /// <summary>
        /// The rule the text box is checked by (None when it sets none).
        /// </summary>
        public static TextValidationType GetTextBoxValidationType(TextBox textBox)
        {
            return GetValidationType(textBox);
        }

        /// <summary>
        /// Refuses (Handled) a typed key that its text box's rule does not allow at the caret. The
        /// sender is the text box, or the keyboard window, in which case the focused text box is
        /// checked.
        /// </summary>
        public static void ValidateKeyInput(object sender, TextCompositionEventArgs e)
        {
            var textBox = sender as TextBox ?? e.OriginalSource as TextBox ?? Keyboard.FocusedElement as TextBox;
            if (textBox == null || string.IsNullOrEmpty(e.Text))
            {
                return;
            }

            if (!IsKeyValid(textBox, GetTextBoxValidationType(textBox), e.Text))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Whether a whole value is valid for the type (the rules' value check; empty is valid).
        /// </summary>
        public static bool IsValid(TextValidationType type, string value, int maxLength)
        {
            switch (type)
            {
                case TextValidationType.Numeric:
                case TextValidationType.NumericVital:
                    return NumericValidationRule.Validate(value, maxLength);
                case TextValidationType.NumericSSN:
                    return SSNValidationRule.Validate(value);
                case TextValidationType.NegativeDecimal:
                    return NegativeDecimalValidationRule.Validate(value, maxLength);
                case TextValidationType.Decimal:
                    return VariableDecimalValidationRule.Validate(value, maxLength);
                case TextValidationType.DecimalFixedLength:
                    return FixedDecimalValidationRule.Validate(value, maxLength);
                case TextValidationType.Gps:
                    return GPSValidationRule.Validate(value, maxLength);
                default:
                    return true;
            }
        }

        /// <summary>
        /// The text after inserting insert at start in place of length characters.
        /// </summary>
        public static string ReplaceText(string text, int start, int length, string insert)
        {
            text = text ?? string.Empty;
            start = System.Math.Max(0, System.Math.Min(start, text.Length));
            length = System.Math.Max(0, System.Math.Min(length, text.Length - start));
            return text.Remove(start, length).Insert(start, insert ?? string.Empty);
        }

        private static bool IsKeyValid(TextBox textBox, TextValidationType type, string key)
        {
            var maxLength = MaxLength(textBox);
            switch (type)
            {
                case TextValidationType.Numeric:
                case TextValidationType.NumericVital:
                    return NumericValidationRule.ValidateKey(textBox, key, maxLength);
                case TextValidationType.NumericSSN:
                    return SSNValidationRule.ValidateKey(textBox, key);
                case TextValidationType.NegativeDecimal:
                    return NegativeDecimalValidationRule.ValidateKey(textBox, key, maxLength);
                case TextValidationType.Decimal:
                    return VariableDecimalValidationRule.ValidateKey(textBox, key, maxLength);
                case TextValidationType.DecimalFixedLength:
                    return FixedDecimalValidationRule.ValidateKey(textBox, key, maxLength);
                case TextValidationType.Gps:
                    return GPSValidationRule.ValidateKey(textBox, key, maxLength);
                default:
                    return true;
            }
        }

        private static int MaxLength(TextBox textBox)
        {
            return textBox.MaxLength > 0 ? textBox.MaxLength : DefaultMaxLength;
        }

        private static void OnValidationTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBox = d as TextBox;
            if (textBox == null)
            {
                return;
            }

            textBox.PreviewTextInput -= ValidateKeyInput;
            DataObject.RemovePastingHandler(textBox, OnPasting);
            if ((TextValidationType)e.NewValue != TextValidationType.None)
            {
                textBox.PreviewTextInput += ValidateKeyInput;
                DataObject.AddPastingHandler(textBox, OnPasting);
            }
        }

        /// <summary>
        /// A paste is checked as the whole text it would leave in the box.
        /// </summary>
        private static void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            var textBox = (TextBox)sender;
            var pasted = e.DataObject.GetData(DataFormats.UnicodeText) as string;
            var text = ReplaceText(textBox.Text, textBox.SelectionStart, textBox.SelectionLength, pasted);
            if (!IsValid(GetTextBoxValidationType(textBox), text, MaxLength(textBox)))
            {
                e.CancelCommand();
            }
        }
    }
}
