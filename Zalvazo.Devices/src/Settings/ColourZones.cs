/*
 * Keeps an ordered list of colours and packs them back to back into a byte buffer, Colour.SIZE
 * bytes each, reading a given number of zones back the same way; Size is the byte length this
 * takes.
 */
using System;
using System.Collections.Generic;

namespace Zalvazo.Devices.Settings
{
    public class ColourZones : List<Colour>
    {
        public UInt16 Size
        {
            get { return (UInt16)(Count * Colour.SIZE); }
        }

        static public void Serialize(ref byte[] data, int start, ColourZones values)
        {
            int index = start;
            foreach (Colour colour in values)
            {
                Colour.Serialize(ref data, index, colour.Values);
                index += Colour.SIZE;
            }
        }

        /// <summary>
        /// Reads exactly zoneCount entries from start, so the buffer must hold zoneCount times
        /// Colour.SIZE bytes from there; zero gives an empty list.
        /// </summary>
        static public ColourZones Deserialize(byte[] data, int start, UInt16 zoneCount)
        {
            var values = new ColourZones();
            int index = start;

            for (int i = 0; i < zoneCount; i++)
            {
                var c = new Colour();
                c.Values = Colour.Deserialize(data, index);
                values.Add(c);

                index += Colour.SIZE;
            }
            return values;
        }

        public void Serialize(ref byte[] data, int start)
        {
            ColourZones colours = new ColourZones();
            foreach (var col in this)
            {
                colours.Add(col);
            }
            Serialize(ref data, start, colours);
        }

    }
}
