/*
 * Base for sensor descriptions: it stores the name, DPI limits and step, whether the axes can
 * split, and a Settings array that subclasses fill and FindSetting searches.
 */
using System;

namespace Zalvazo.Devices.Sensors
{
	public abstract class SensorBase
	{
		public SensorBase( string name = "NoSensor", int max = 0, int min = 0, int step = 0, bool canAxesSplit = true )
		{
			Name		 = name;
			DpiMaximum		 = max;
			DpiMinimum		 = min;
			DpiStep			 = step;
			CanAxesSplit	 = canAxesSplit;
		}

		public object[] Settings { get; protected set; }
		public string Name { get; private set; }
		public int DpiMaximum { get; private set; }
		public int DpiMinimum { get; private set; }
		public int DpiStep { get; private set; }
		public bool CanAxesSplit { get; protected set; }

		public object FindSetting( Type type )
		{
			object setting = null;

			foreach ( var config in Settings )
			{
				// The match is on the exact type, so an instance of a subclass does not match its
				// base type. The first match wins and null means none. Settings must be assigned
				// before this call, or the loop throws.
				if ( config.GetType() == type )
				{
					setting = config;
					break;
				}
			}
			return setting;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
