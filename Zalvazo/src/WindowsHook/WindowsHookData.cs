using System;

namespace Zalvazo.WindowsHook
{
    /// <summary>   Values that represent Hook scope.  </summary>
	public enum HookScope
	{
        /// <summary>   On local.   </summary>
        Local,
        
        /// <summary>   On all aplications.   </summary>
		Global
	}

    /// <summary>
    ///     A delegate for Hooks. When a hook gets received, this 'procedure' is called. So attach a function
    ///     with this prototype, to the hook, to be able to process messages that the hook received.
    /// </summary>
    /// <param name="code">     Will 'HC_ACTION'.       </param>
    /// <param name="wParam">   Depends on the hook.    </param>
    /// <param name="lParam">   Pointer to the event which has been received. This depends on the hook.    </param>
    /// <returns>   A System.IntPtr. </returns>

	[CLSCompliant(false)]
	public delegate IntPtr HookProc(int code, UIntPtr wParam, IntPtr lParam);
}
