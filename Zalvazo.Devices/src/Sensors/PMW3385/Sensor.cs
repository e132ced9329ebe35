/*
 * Describes the PMW3385 by passing its name and DPI limits to SensorBase, and creates its five
 * setting objects once in the constructor.
 */
namespace Zalvazo.Devices.Sensors.PMW3385
{
    public class Sensor : SensorBase, ISensor
    {
        public const string NAME = "PMW3385";
        public const int DPI_MINIMUM = 100;
        public const int DPI_MAXIMUM = 16000;
        public const int DPI_STEP = 100;

        public Sensor() : base(NAME, DPI_MAXIMUM, DPI_MINIMUM, DPI_STEP, true)
        {
            PollRate = new PollRate();
            // DpiValues gets the same step of 100 that the base constructor receives.
            DpiValues = new DpiValues(DPI_STEP);
            Rotax = new Rotax();
            AngleSnap = new AngleSnap();
            LiftHeight = new LiftHeight();
            // Settings lists the objects the properties expose, in this order, so its Rotax and
            // LiftHeight entries are the same instances as those properties.
            Settings = new object[] { PollRate, DpiValues, Rotax, AngleSnap, LiftHeight };
        }

        public PollRate PollRate { get; private set; }
        public DpiValues DpiValues { get; private set; }
        public Rotax Rotax { get; private set; }
        public AngleSnap AngleSnap { get; private set; }
        public LiftHeight LiftHeight { get; private set; }
    }
}
