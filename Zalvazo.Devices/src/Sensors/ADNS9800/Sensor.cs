/*
 * Describes the ADNS9800 sensor: DPI from 50 to 8200 in steps of 50 with splittable axes, plus
 * poll rate, lift height, angle snap and DPI setting objects.
 */
namespace Zalvazo.Devices.Sensors.ADNS9800
{
    public class Sensor : SensorBase, ISensor
    {
        //
        // statics
        //
        public const string NAME = "ADNS9800";
        public const int DPI_MINIMUM = 50;
        public const int DPI_MAXIMUM = 8200;
        public const int DPI_STEP = 50;

        public Sensor() : base( NAME, DPI_MAXIMUM, DPI_MINIMUM, DPI_STEP, true )
        {
            PollRate	   = new PollRate();
            LiftHeight	   = new LiftHeight();
            AngleSnap	   = new AngleSnap();
            DpiValues	   = new DpiValues( DPI_STEP );

            // FindSetting searches this array by exact type, so a setting left out of it cannot be
            // found that way.
            Settings	   = new object[] { PollRate, LiftHeight, AngleSnap, DpiValues };
        }

        //
        // Properties
        //
        public DpiValues DpiValues { get; private set; }
        public PollRate PollRate { get; private set; }
        public LiftHeight LiftHeight { get; private set; }
        public AngleSnap AngleSnap { get; private set; }
    }
}
