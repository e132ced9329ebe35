/*
 * Holds the editor's user-facing text as read-only static properties. Each property returns a
 * fixed English literal, and two of them are composite format strings to be filled with
 * string.Format.
 */
namespace Pr0fileEditorForms
{
    /// <summary>
    /// The editor's string resources, as plain English text. The screens read them again when
    /// the language changes.
    /// </summary>
    public static class Localize
    {
        /// <summary>
        /// Every read returns the same literal. Nothing is built, cached or looked up.
        /// </summary>
        public static string AngleSnapDescription { get { return "Angle snapping straightens small wobbles in the pointer's path, so lines drawn by hand come out straight."; } }
        /// <summary>
        /// Short labels such as Apply, Clear, Off and Reset are bare words, while the
        /// ...Description properties are full sentences.
        /// </summary>
        public static string Apply { get { return "Apply"; } }
        public static string Calibrated { get { return "Calibrated"; } }
        public static string Clear { get { return "Clear"; } }
        public static string DpiControlDescriptionGeneric { get { return "Set the sensor resolution (DPI) of each mode. A higher value moves the pointer further for the same hand movement."; } }
        public static string Dynamic { get { return "Dynamic"; } }
        /// <summary>
        /// The same text without placeholders. For LiftOffHeightDescription below, string.Format
        /// with "1 mm", "2 mm", "3 mm" gives "…from 1 mm to 3 mm. 2 mm suits most surfaces." In
        /// that text, {2} appears before {1}.
        /// </summary>
        public static string LiftHeight_PMW3310_Description { get { return "Sets how high the mouse can be lifted before the sensor stops tracking. Calibrate on your own surface, or use the factory setting."; } }
        /// <summary>Format: {0} the lowest height, {1} the height that suits most surfaces, {2} the highest.</summary>
        public static string LiftOffHeightDescription { get { return "Sets how high the mouse can be lifted before the sensor stops tracking, from {0} to {2}. {1} suits most surfaces."; } }
        /// <summary>
        /// Plain text with no placeholders. StoredProfileTooManyActions, by contrast, needs
        /// string.Format with one argument for {0}, or the braces show as written.
        /// </summary>
        public static string NoProfileSelected { get { return "No profile slot is selected."; } }
        public static string Off { get { return "Off"; } }
        public static string PollRateDescription { get { return "The poll rate is how often the mouse reports to the computer each second."; } }
        public static string PowerConsumptionDescription { get { return "Sets the power the sensor may use. Less power lowers the tracking performance."; } }
        public static string Profiles { get { return "Profiles"; } }
        public static string Reset { get { return "Reset"; } }
        public static string ResetToDefaults { get { return "Reset to defaults"; } }
        public static string Rotax_Description { get { return "Rotates the sensor's axes to match the angle at which you hold the mouse."; } }
        public static string SensorDampingDescription { get { return "Sensor damping smooths the pointer's movement at the cost of response."; } }
        /// <summary>Format: {0} the detail of the failure.</summary>
        public static string StoredProfileTooManyActions { get { return "The profile has too many actions to be stored on the device. {0}"; } }
        public static string SurfaceCalibration_Description { get { return "Calibrates the sensor to the surface it is on, or lets it adapt to the surface dynamically."; } }
        public static string Upload { get { return "Upload"; } }
        public static string UploadProfileDescription { get { return "Choose a slot on the device, then upload the current profile into it or clear it."; } }
    }
}
