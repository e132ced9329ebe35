/*
 * Conversions for null-terminated strings and for 16- and 32-bit integers held as bytes.
 */
using System;

namespace Zalvazo.Devices
{
    /// <summary>
    /// Static utility class.
    /// </summary>
    internal static class Helpers
    {
        /// <summary>
		/// Converts a string contaning \0 terminated to a normal string.
		/// </summary>
        internal static string RemoveNulls( string str )
		{
			if ( str == null )
				return null;

			int i = 0;

			// Stops at the first '\0', so "ab\0cd" gives "ab"; with no '\0' the whole string comes
			// back.
			while ( i < str.Length )
			{
				if ( str[i]=='\0' )
					break;
				
				i++;
			}

			return str.Substring( 0, i );
		}
		
		/// <summary>
		/// Converts 4 bytes to a uint.
		/// </summary>
		internal static uint BytesTouint( byte b1, byte b2, byte b3, byte b4 )
		{
			uint i1 = b1 ;
			uint i2 = b2 ;
			uint i3 = b3 ;
			uint i4 = b4 ;

			// b1 is the least significant byte: (0x01, 0x02, 0x03, 0x04) gives 0x04030201.
			return i4 << 24 | i3 << 16 | i2 << 8 | i1;
		}

		/// <summary>
		/// Converts a uint into 4 bytes.
		/// </summary>
		internal static void UInt32ToBytes( uint value, ref byte b1, ref byte b2, ref byte b3, ref byte b4 )
		{
			byte[] retvals = BitConverter.GetBytes( value ) ;

			// BitConverter follows host byte order, so on a little-endian host 0x04030201 gives b1
			// = 0x04 and b4 = 0x01.
			b4 = retvals[0] ;
			b3 = retvals[1] ;
			b2 = retvals[2] ;
			b1 = retvals[3] ;
		}

        /// <summary>
        /// Returns the least significant byte first on any host.
        /// </summary>
        internal static byte[] UInt32ToBytes_LittleEndian(uint value)
        {
            byte[] buffer = BitConverter.GetBytes(value);

            if (BitConverter.IsLittleEndian)
            {
                return buffer;
            }

            byte[] b = new byte[4];
            b[0] = buffer[3];
            b[1] = buffer[2];
            b[2] = buffer[1];
            b[3] = buffer[0];
            return b;
        }

        internal static ushort BytesToUnsignedShort(byte[] bytes)
        {
            // Fewer than two bytes gives 0; otherwise the first two are read in host byte order.
            if (bytes.Length < 2)
                return 0;
            return BitConverter.ToUInt16(bytes, 0);
        }
    }
}
