namespace prirotra.Generation
{
    /// <summary>
    /// An object placed in a room, kept in the room's Objects list.
    /// </summary>
    public class RoomObj : PlanEntity
    {
        internal RoomObj(PlanSettings settings, Room room) : base(settings, room) { }
    }
}
