/*
 * Callback that returns an int and takes no arguments.
 */
namespace prirotra.Tools
{
    public delegate int EventInt();
}
