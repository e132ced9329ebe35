using System.Drawing;

namespace Zalvazo.Helpers
{
    /// <summary>
    /// Small helpers shared by the WinForms controls.
    /// </summary>
    public static class GeneralHelpers
    {
        /// <summary>
        /// Returns the requested style when the font's family supports it, else the first of
        /// Regular, Bold, Italic and Bold Italic that it does support (the request when none is).
        /// </summary>
        public static FontStyle CheckAndSetSupportedFontStyle(Font font, FontStyle style)
        {
            if (font.FontFamily.IsStyleAvailable(style))
                return style;
            foreach (FontStyle fallback in new[] { FontStyle.Regular, FontStyle.Bold, FontStyle.Italic, FontStyle.Bold | FontStyle.Italic })
            {
                if (font.FontFamily.IsStyleAvailable(fallback))
                    return fallback;
            }
            return style;
        }
    }
}
