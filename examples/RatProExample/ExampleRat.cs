using Zalvazo.RATPro;

namespace RatProExample
{
    /// <summary>
    /// The mouse as the example sees it: a RatProInterface with the PLN2037 sensor. ProfilerUi and
    /// ProfileLinker create their interface with new T(), so the sensor is set here.
    /// </summary>
    public class ExampleRat : RatProInterface
    {
        public ExampleRat()
        {
            Sensor = SupportedSensors.PLN2037;
        }
    }
}
