/*
 * Holds a bindable X/Y DPI pair with a linked flag and converts it to and from a 5-byte record:
 * each axis as a big-endian count of dpiStep units, then a linked byte. While Linked is true,
 * setting either axis copies it into the other and raises notification for both. Equality, hashing
 * and copying all use the same three values.
 */
using System;
using System.Windows;
using Zalvazo.WPF_ControlLib.MVVM;

namespace Zalvazo.Devices.Sensors
{
    public class DpiValue : BindableBase
    {
        public const int SIZE = 5;

        private bool m_linked;
        private UInt16 m_x, m_y;

        public DpiValue()
        {
        }

        /// <summary>
        /// Assigns Linked first, so for a linked source each axis setter mirrors into the other and
        /// both end up at the source's YAxis.
        /// </summary>
        public DpiValue(DpiValue origonal)
        {
            this.Linked = origonal.Linked;
            this.XAxis = origonal.XAxis;
            this.YAxis = origonal.YAxis;
        }

        /// <summary>
        /// Writes the fields directly, so no notification is raised and a linked pair with unequal
        /// axes is kept as given.
        /// </summary>
        public DpiValue(UInt16 x, UInt16 y, bool linked)
        {
            m_linked = linked;
            m_x = x;
            m_y = y;
        }

        public UInt16 XAxis
        {
            get { return m_x; }
            set
            {
                Set<UInt16>("XAxis", ref m_x, value);
                if (Linked)
                {
                    m_y = m_x;
                    OnPropertyChanged("YAxis");
                }
            }
        }

        public UInt16 YAxis
        {
            get { return m_y; }
            set
            {
                Set<UInt16>("YAxis", ref m_y, value);
                if (Linked)
                {
                    m_x = m_y;
                    OnPropertyChanged("XAxis");
                }
            }
        }

        public bool Linked
        {
            get { return m_linked; }
            set
            {
                Set<bool>("Linked", ref m_linked, value);
                // Turning the link on makes Y follow X; turning it off leaves both axes as they
                // are.
                if (Linked)
                {
                    m_y = m_x;
                    OnPropertyChanged("YAxis");
                }
            }
        }

        static public DpiValue Clone(DpiValue origonal)
        {
            return new DpiValue(origonal);
        }

        /// <summary>
        /// Both operands are dereferenced, so a null on either side throws NullReferenceException.
        /// </summary>
        public static bool operator ==(DpiValue a, DpiValue b)
        {
            return a.XAxis == b.XAxis && a.YAxis == b.YAxis && a.Linked == b.Linked;
        }

        public static bool operator !=(DpiValue a, DpiValue b)
        {
            return !(a == b);
        }

        static public void Serialize(ref byte[] data, int start, int dpiStep, DpiValue value)
        {
            // Axes are stored as whole multiples of dpiStep, and integer division drops any
            // remainder: 1625 with dpiStep 50 gives 32, written as 0x00 0x20. A dpiStep of zero
            // throws DivideByZeroException.
            int x = value.XAxis / dpiStep;
            int y = value.YAxis / dpiStep;
            data[start] = (byte)((x >> 8) & 0xff);
            data[start + 1] = (byte)(x & 0xff);
            data[start + 2] = (byte)((y >> 8) & 0xff);
            data[start + 3] = (byte)(y & 0xff);
            data[start + 4] = value.Linked == true ? (byte)1 : (byte)0;
        }

        static public void Deserialize(byte[] data, int start, int dpiStep, ref DpiValue value)
        {
            UInt16 x = (UInt16)((data[start] << 8) | data[start + 1]);
            UInt16 y = (UInt16)((data[start + 2] << 8) | data[start + 3]);
            // Linked is set before the axes, so for a linked record the XAxis setter mirrors into
            // Y and the YAxis setter then mirrors back, leaving both at the decoded Y. Bytes 0x00
            // 0x20 with dpiStep 50 give 1600.
            value.Linked = (data[start + 4] & 1) > 0;
            value.XAxis = (UInt16)(x * dpiStep);
            value.YAxis = (UInt16)(y * dpiStep);
        }

        public void Copy(DpiValue value)
        {
            this.Linked = value.Linked;
            this.XAxis = value.XAxis;
            this.YAxis = value.YAxis;
        }

        public virtual DpiValue Clone()
        {
            return new DpiValue(this);
        }

        public override bool Equals(object obj)
        {
            return (obj is DpiValue) && this == (DpiValue)obj;
        }
        public override int GetHashCode()
        {
            return XAxis ^ YAxis ^ (UInt16)(Linked == true ? 1 : 0);
        }

        public virtual void Serialize(ref byte[] data, int start, int dpiStep)
        {
            Serialize(ref data, start, dpiStep, this);
        }

        public virtual void Deserialize(byte[] data, int start, int dpiStep)
        {
            DpiValue val = new DpiValue();
            Deserialize(data, start, dpiStep, ref val);
            this.Copy(val);
        }
    }
}
