/*
 * Holds fixed event identifiers: three GUID categories plus string names for licensed and generic
 * events. Private constructors leave only the static and constant members usable from outside.
 */
using System;

namespace Zalvazo.Devices
{
   public sealed class MagicBusEvents
   {
      private MagicBusEvents()
      {
      }
	  /// <summary>
	  /// Each read parses the literal into a new Guid, so callers should compare by value, not by
	  /// reference.
	  /// </summary>
	  public static Guid AppLaunch
      {
			get{
				return new Guid("c9a025f1-b461-4e9d-a60a-911e02e080eb");
         }
		}
	  public static Guid LicensedEvent
      {
			get{
				// Guid parsing accepts braced and unbraced forms alike, so braces here do not
				// change the resulting value.
				return new Guid("{374a14dc-f6a0-4e28-a54c-cd6f31400975}");
         }
		}
	  public static Guid GenericEvent
      {
			get{
				return new Guid("{268f3b38-1e48-42f4-a1f5-cf7561b15dfa}");
         }
		}
   }

   public sealed class MagicBusLicensedEvents
   {
		  public const String ShowInstantViewer = "Microsoft.InstantViewer.Show";
		  public const String MagnifyKeyDown = "Microsoft.Magnify.KeyDown";
		  public const String MagnifyKeyUp = "Microsoft.Magnify.KeyUp";
		  private MagicBusLicensedEvents()
      {
      }
   }

   public sealed class MagicBusGenericEvents
   {
		  public const String HorizontalScrollLeft = "HorizontalScroll.Left";
		  public const String HorizontalScrollRight = "HorizontalScroll.Right";
		  private MagicBusGenericEvents()
      {
      }
   }
}
