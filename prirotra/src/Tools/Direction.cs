using System;

namespace prirotra.Tools
{
    /// <summary>
    /// Compass directions as flags: the four cardinal bits and their combinations. Negative Y is
    /// North (see Directions.ToVector).
    /// </summary>
    [Flags]
    public enum Direction
    {
        None = 0,
        North = 1,
        South = 2,
        East = 4,
        West = 8,
        NorthEast = North | East,
        NorthWest = North | West,
        SouthEast = South | East,
        SouthWest = South | West,
        NE = NorthEast,
        NW = NorthWest,
        SE = SouthEast,
        SW = SouthWest,
        EW = East | West,
        NWE = North | West | East,
        SWE = South | West | East,
        NSEW = North | South | East | West,
        All = NSEW,
    }
}
