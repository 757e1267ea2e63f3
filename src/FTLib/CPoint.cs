namespace FTLib
{
    /// <summary>
    /// Point of a contour handed to the triangulation (FTTriangulate, CFaceTriangulate).
    /// </summary>
    public class CPoint
    {
        private readonly double xValue;
        private readonly double yValue;

        public CPoint(double x, double y)
        {
            xValue = x;
            yValue = y;
        }

        public double x()
        {
            return xValue;
        }

        public double y()
        {
            return yValue;
        }
    }
}
