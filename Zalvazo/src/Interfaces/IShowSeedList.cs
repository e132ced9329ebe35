using Zalvazo.DeviceSeeds;
using System.Collections.Generic;

namespace Zalvazo.Interfaces
{
	// Intended for Brands to set the text on the Display Seed Button
	public interface IShowSeedList
	{
        /// <summary>
        /// Seeds listed by the display seed button; both getter and setter are public, so the list
        /// can be replaced entirely.
        /// </summary>
        List<Seed> SeedList { get; set; }
	}
}
