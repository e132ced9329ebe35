/*
 * Describes the PMW3389 sensor by passing its DPI limits and step to SensorBase and creating one
 * instance of each adjustable setting.
 */
namespace Zalvazo.Devices.Sensors.PMW3389
{
    public class Sensor : SensorBase, ISensor
	{
        public const string NAME = "PMW3389";

        public const int DPI_MINIMUM = 100;
        public const int DPI_MAXIMUM = 12000;
        public const int DPI_STEP = 100;

        /// <summary>
        /// The DPI range is 100 to 12000 in steps of 100, and DpiValues is given the same step.
        /// </summary>
        public Sensor()
            : base(NAME, DPI_MAXIMUM, DPI_MINIMUM, DPI_STEP, true)
        {
            PollRate = new PollRate();
            DpiValues = new DpiValues(DPI_STEP);
            Rotax = new Rotax();
            AngleSnap = new AngleSnap();
            LiftHeight = new LiftHeight();

            // Settings holds the same instances the typed properties return, in this order, and
            // the private setters stop outside code from replacing one without the other.
            Settings = new object[] { PollRate, DpiValues, Rotax, AngleSnap, LiftHeight };
        }

        public PollRate PollRate { get; private set; }
        public DpiValues DpiValues { get; private set; }
        public Rotax Rotax { get; private set; }
        public AngleSnap AngleSnap { get; private set; }
        public LiftHeight LiftHeight { get; private set; }
	}
}
