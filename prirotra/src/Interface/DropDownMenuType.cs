/*
 * Orientation of a drop-down menu, vertical or horizontal.
 */
namespace prirotra.Interface
{
    public enum DropDownMenuType
    {
        Vertical,
        Horizontal
    }
}
