/*
 * Holds one DPI value. Assignment passes the new value to Copy on the held object, so the getter
 * always returns the same instance.
 */
namespace Zalvazo.Devices.Sensors
{
	public class PrecisionAim
	{
		// Private Data
		private DpiValue m_dpiValue	  = new DpiValue();

        //
        // Constructor
        //
		public PrecisionAim()
		{
		}

        //
        // Properties
        //
		public DpiValue Value
		{
            get { return m_dpiValue; }
            set { m_dpiValue.Copy( value ); }
		}

	}
}
