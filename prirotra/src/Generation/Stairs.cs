namespace prirotra.Generation
{
    /// <summary>
    /// Stairs kept in a room's Stairs list.
    /// </summary>
    public class Stairs : PlanEntity
    {
        internal Stairs(PlanSettings settings, Room room) : base(settings, room) { }
    }
}
