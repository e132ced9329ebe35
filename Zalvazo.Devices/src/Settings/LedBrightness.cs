/*
 * Keeps one brightness byte per LED and copies them to or from a buffer one byte each, in list
 * order; Size is the entry count, cut to 16 bits.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Zalvazo.WPF_ControlLib.MVVM;

namespace Zalvazo.Devices.Settings
{
    public class LedBrightness : List<byte>
    {
        public UInt16 Size
        {
            get
            {
                return (UInt16)Count;
            }
        }

        public static void Serialize(ref byte[] data, int start, LedBrightness values)
        {
            int index = start;
            foreach (var val in values)
            {
                data[index] = val;
                ++index;
            }
        }

        /// <summary>
        /// Reads count bytes from start onward; the buffer must reach start + count or indexing
        /// throws.
        /// </summary>
        public static LedBrightness Deserialize(byte[] data, int start, UInt16 count)
        {
            var values = new LedBrightness();
            for (int i = start; i < start + count; ++i)
            {
                values.Add(data[i]);
            }
            return values;
        }

        public void Serialize(ref byte[] data, int start)
        {
            LedBrightness.Serialize(ref data, start, this);
        }
    }
}
