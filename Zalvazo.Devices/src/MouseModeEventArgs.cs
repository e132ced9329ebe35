/*
 * Passes an integer mouse mode to event handlers; it is fixed at construction and exposed
 * read-only.
 */
using System;
using System.Windows.Forms;

namespace Zalvazo.Devices
{
    public class MouseModeEventArgs : EventArgs
    {
        private int m_mode;
        public MouseModeEventArgs(int mode)
        {
            m_mode = mode;
        }
        public int Mode
        {
            get
            {
                return m_mode;
            }
        }
    }
}
