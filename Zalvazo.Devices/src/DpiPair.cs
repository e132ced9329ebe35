/*
 * Holds a mutable pair of integer X and Y values, set through the two-argument constructor or
 * later; the parameterless constructor leaves both zero.
 */
namespace Zalvazo.Devices
{
    public class DpiPair
    {
        private int xValue;
        private int yValue;
        public DpiPair()
        {
        }

        public DpiPair(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X
        {
            get => xValue;
            set => xValue = value;
        }

        public int Y
        {
            get => yValue;
            set => yValue = value;
        }
    }
}
