/*
 * Boolean callbacks: one receives a bool, one returns a bool, and one tests an object.
 */
namespace prirotra.Tools
{
    public delegate void BoolEvent(bool b);
    public delegate bool EventBool();
    public delegate bool BoolEventObject(object obj);
}
