/*
 * Placement rules for a control: relative to the previous control, to the parent's internal bounds
 * or corners, to the screen centre, or at a random spot within the parent.
 */
namespace prirotra.Interface
{
    public enum LayoutPositioning
    {
        None,
	    NewRowBelowLastLeft,
	    NewRowBelowLastLeftNoPadding,
	    NewRowBelowLastCenter,
	    RightOfLast,
	    LeftOfLast,
	    BelowLast,
        RightOfLastNoPadding,
	    RightOfInternalBounds,
	    BelowInternalBounds,
	    SameAsLast,
        NewRowCenter,
	    Center,
	    TopRight,
	    BottomRight,
	    TopLeft,
	    BottomLeft,
	    TopCenter,
	    BottomCenter,
	    TopCenterNoPadding,
	    BottomCenterNoPadding,
	    ScreenCenter,
	    RandomWithinParent,
	    AboveInternalBoundsLeft,
	    AboveInternalBoundsRight,
	    AboveInternalBoundsCenter,
        RandomTryNoCollision
    }
}
