/*
 * Describes the PMW3330 sensor: DPI from 50 to 7200 in steps of 50 with splittable axes. It
 * creates poll rate, DPI, angle snap, lift height, LED brightness and DPI multiplier objects.
 */
namespace Zalvazo.Devices.Sensors.PMW3330
{
    public class Sensor : SensorBase, ISensor
    {
        //
        // statics
        //
        public const string NAME = "PMW3330";
        public const int DPI_MINIMUM = 50;
        public const int DPI_MAXIMUM = 7200;
        public const int DPI_STEP = 50;

        public Sensor() : base( NAME, DPI_MAXIMUM, DPI_MINIMUM, DPI_STEP, true )
        {
            PollRate = new PollRate();
            DpiValues = new DpiValues( DPI_STEP );
            AngleSnap = new AngleSnap();
            LiftHeight = new LiftHeight();
			IndicatorBrightness = new Settings.LedBrightness();
            DpiMultiplier = new DpiMultiply();

            // Only these four go into Settings, so FindSetting cannot return IndicatorBrightness
            // or DpiMultiplier; those are reached through their properties.
            Settings = new object[] { PollRate, DpiValues, AngleSnap, LiftHeight };
        }

        //
        // Properties
        //
        public DpiValues DpiValues { get; private set; }
        public PollRate PollRate { get; private set; }
        public AngleSnap AngleSnap { get; private set; }
        public LiftHeight LiftHeight { get; private set; }
        public Settings.LedBrightness IndicatorBrightness { get; private set; }
        /// <summary>
        /// Unlike the other properties this setter is public, so callers can replace the multiplier
        /// object.
        /// </summary>
        public DpiMultiply DpiMultiplier { get; set; }              
    }
}
