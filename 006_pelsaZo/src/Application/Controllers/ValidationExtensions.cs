using pelsaZo.Application.Views.ValidationRules;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The field checks of the validation rules (018) as string extensions, for controllers that
    /// check a value outside a text box.
    /// </summary>
    internal static class ValidationExtensions
    {
        /// <summary>
        /// True when the value is empty or a valid USNG coordinate; otherwise message says why.
        /// </summary>
        public static bool IsValidUsng(this string value, out string message)
        {
            return USNGValidationRule.Validate(value, out message);
        }

        /// <summary>
        /// True when the value is empty or a valid ZIP / postal code of the given type.
        /// </summary>
        public static bool IsValidZipCode(this string value, ZipCodeType type)
        {
            return ZipCodeValidationRule.ValidateText(value, type);
        }
    }
}
