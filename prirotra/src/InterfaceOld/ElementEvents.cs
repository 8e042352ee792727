/*
 * Callback signatures for legacy UI elements, pointers and sliders; SliderRGBEvent alone is
 * internal, and all the others are public.
 */
using prirotra.Interface;

namespace prirotra.InterfaceOld
{
    public delegate void ElementEvent(JElement e);
    public delegate bool ElementEventBool(JElement e);
    public delegate void ElementPointerEvent(JElement e, JPointer p);
    public delegate void JPointerEvent(JPointer p);
    internal delegate void SliderRGBEvent(SliderRGB slider);
    public delegate void SliderEvent(Slider slider);
}
