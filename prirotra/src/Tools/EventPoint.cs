/*
 * Point2 callbacks that either receive a point or produce one.
 */
namespace prirotra.Tools
{
    public delegate void Point2Event(Point2 p);
    public delegate Point2 EventPoint2();
}
