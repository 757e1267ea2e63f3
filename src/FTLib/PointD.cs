/*
 * Holds a mutable pair of double coordinates, set through the constructor or Set and read back
 * through GetX and GetY.
 */
namespace FTLib
{
    public class PointD
    {
        private double _x = 0;
        private double _y = 0;

        public PointD(double x, double y)
        {
            Set(x, y);
        }

        public double GetX()
        {
            return _x;
        }

        public double GetY()
        {
            return _y;
        }

        public void Set(double x, double y)
        {
            _x = x;
            _y = y;
        }
    }
}
