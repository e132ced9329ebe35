using System;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Win32.SafeHandles;
using Zalvazo;
using Zalvazo.CustomArgs;
using Zalvazo.Interfaces;
using System.Windows.Interop;

namespace Zalvazo.Interfaces
{
	// This interface can be used to gain access to a profile device (also comparable 
	// to the profileDevice class on the backend)
	[ System.CLSCompliant( false ) ]
	public interface IProfileDevice
	{
		/// <summary>
		/// Views of this device, with and without a skin id to filter by.
		/// </summary>
		ReadOnlyCollection< IProfileView > Views();
		ReadOnlyCollection< IProfileView > Views( String skinId );
	    /// <summary>
	    /// The application view belonging to the given skin.
	    /// </summary>
	    IApplicationView ApplicationView( String skinId);
	}
}
