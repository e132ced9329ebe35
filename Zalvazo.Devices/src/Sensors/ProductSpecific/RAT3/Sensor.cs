/*
 * Gives the RAT3 sensor fixed DPI limits and one DpiValues object, which the constructor builds
 * from the 200 DPI step.
 */
namespace Zalvazo.Devices.Sensors.ProductSpecific.RAT3
{
    public class Sensor
    {
        public const int DPI_STEP = 200;
        public const int DPI_MINIMUM = 400;
        public const int DPI_3200_MAXIMUM = 3200;
        public const int DPI_3500_MAXIMUM = 3500;

        DpiValues m_dpiValues;
        public Sensor()
        {
            DpiValues = new DpiValues(DPI_STEP);
        }

        /// <summary>
        /// The private setter means the constructor is the only place this class sets the value.
        /// </summary>
        public DpiValues DpiValues { get { return m_dpiValues; } private set { m_dpiValues = value; } }
    }
}
