using System.Drawing;

namespace SaiPaint
{
    /// <summary>
    /// The colours and brushes the owner-drawn controls paint with, taken from the system colours
    /// so the controls follow the desktop theme.
    /// </summary>
    public static class UIColors
    {
        public static Color ButtonDark { get { return SystemColors.ControlDark; } }
        public static Color ButtonDarkDark { get { return SystemColors.ControlDarkDark; } }
        public static Color ButtonLight { get { return SystemColors.ControlLight; } }
        public static Color ButtonLightLight { get { return SystemColors.ControlLightLight; } }

        /// <summary>
        /// A faint white overlay laid over a resting button face.
        /// </summary>
        public static readonly Brush CellLightBlendBrushLess = new SolidBrush(Color.FromArgb(40, Color.White));
    }
}
