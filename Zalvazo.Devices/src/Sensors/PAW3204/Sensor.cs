/*
 * Describes the PAW3204 sensor with a 600 to 1600 DPI range in steps of 200, axes that cannot be
 * split, and only poll rate and DPI settings.
 */
namespace Zalvazo.Devices.Sensors.PAW3204
{
	public class Sensor : SensorBase, ISensor
	{
		//
		// statics
		//
		public const string NAME		  = "PAW3204";
		public const int	DPI_MINIMUM   = 600;
		public const int	DPI_MAXIMUM   = 1600;
		public const int	DPI_STEP	  = 200;

		public Sensor() : base( NAME, DPI_MAXIMUM, DPI_MINIMUM, DPI_STEP, false )
		{
			PollRate	= new PollRate();
			DpiValues	= new DpiValues( DPI_STEP   );
			Settings	= new object[] { PollRate	,DpiValues };
		}

		//
		// Properties
		//
		public PollRate PollRate { get; private set; }
		public DpiValues DpiValues { get; private set; }

		/// <summary>
		/// Five linked pairs with X equal to Y; these are the values the PAW3204 DpiValue
		/// serializer maps to and from its codes.
		/// </summary>
		public static readonly DpiValue[] ValidDpiValues = new DpiValue[]
		{
			new DpiValue(600,600,true),
			new DpiValue(800,800,true),
			new DpiValue(1000,1000,true),
			new DpiValue(1200,1200,true),
			new DpiValue(1600,1600,true)
		};
	}
}
