/*
 * Object callbacks: one maps an object to an object, and one produces an object.
 */
namespace prirotra.Tools
{
    public delegate object ObjectEventObject(object obj);
    public delegate object EventObject();
}
