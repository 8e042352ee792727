/*
 * UI callback signatures: pointer events returning bool, control drops, point uses with a sender,
 * size changes, and flow-box object constructors.
 */
using prirotra.Tools;
using Microsoft.Xna.Framework;

namespace prirotra.Interface
{
    public delegate bool PointerEvent(Pointer p);
    public delegate void DropEvent(Pointer p, Control droppedControl);
    public delegate void UseEvent(Point2 point, object sender);
    public delegate void SizeChangedEvent(int x, int y);
    
    public delegate object ObjectFlowConstructor(FlowBox box);
}
