/*
 * Float callbacks that receive a float, produce one, or map a float to a float.
 */
namespace prirotra.Tools
{
    public delegate void FloatEvent(float f);
    public delegate float EventFloat();
    public delegate float FloatEventFloat(float f);
}
