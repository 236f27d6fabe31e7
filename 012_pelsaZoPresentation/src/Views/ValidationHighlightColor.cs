using System.Windows.Media;

namespace pelsaZo.Presentation.Views
{
    // Color and thickness values for various control validation types and resolution types
    public static class ValidationHighlightColor
    {

        // Generic control colors with review and normal mode colors
        public static Color GenericRequired = (Color)ColorConverter.ConvertFromString("#FF0000");
        /// <summary>
        /// A malformed hex string in any of these fields throws while the type initializes, which
        /// makes every member of this class unusable.
        /// </summary>
        public static Color GenericWarning = (Color)ColorConverter.ConvertFromString("#FEE227");
        /// <summary>
        /// Only the default colour changes between modes: grey here and dark blue at night.
        /// Required stays red and warning stays yellow in both.
        /// </summary>
        public static Color GenericDefault = (Color)ColorConverter.ConvertFromString("#54585A");
        /// <summary>
        /// The resolution colours repeat the normal colours value for value, in both modes.
        /// </summary>
        public static Color GenericResolutionRequired = (Color)ColorConverter.ConvertFromString("#FF0000");
        public static Color GenericResolutionWarning = (Color)ColorConverter.ConvertFromString("#FEE227");
        public static Color GenericResolutionDefault = (Color)ColorConverter.ConvertFromString("#54585A");
        // Night Mode colors
        public static Color GenericsNightModeRequired = (Color)ColorConverter.ConvertFromString("#FF0000");                                        // red
        public static Color GenericsNightModeWarning = (Color)ColorConverter.ConvertFromString("#FEE227");                                         // yellow
        public static Color GenericsNightModeDefault = (Color)ColorConverter.ConvertFromString("#2C4161");                                         // dark blue
        public static Color GenericsNightModeResolutionRequired = (Color)ColorConverter.ConvertFromString("#FF0000");                              // red
        public static Color GenericsNightModeResolutionWarning = (Color)ColorConverter.ConvertFromString("#FEE227");                               // yellow
        public static Color GenericsNightModeResolutionDefault = (Color)ColorConverter.ConvertFromString("#2C4161");                               // dark blue
        // End Night Mode colors

    }
}
