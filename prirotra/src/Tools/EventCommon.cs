/*
 * Basic callbacks that take nothing, an object, or an int.
 */
namespace prirotra.Tools
{
    public delegate void EventVoid();
    public delegate void ObjectEvent(object obj);
    public delegate void IntEvent(int i);
}
