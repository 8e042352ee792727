/*
 * Holds the random ranges that drive generation and also acts as the owner every attribute draws
 * from. Lock binds each public attribute field or property to this object and points CurrentPlan
 * at the plan being built. Random and Flux read through CurrentPlan, so attributes can only draw
 * after a plan has locked the settings.
 */
using prirotra.Tools;
using Microsoft.Xna.Framework;

namespace prirotra.Generation
{
    public class PlanSettings : IRndAttributeOwner
    {
        internal bool Locked { get; private set; }
        internal void Lock(FloorPlan plan)
        {
            // CurrentPlan is replaced on every call, so settings reused for a new plan draw from
            // that plan's sources. The reflection pass runs only the first time, since Owner is
            // this same object each time.
            CurrentPlan = plan;

            if (!Locked)
            {
                foreach (var member in GetType().GetMembers(System.Reflection.BindingFlags.Instance |
                                            System.Reflection.BindingFlags.Public))
                {
                    if (member.MemberType == System.Reflection.MemberTypes.Property ||
                       member.MemberType == System.Reflection.MemberTypes.Field)
                    {
                        var fieldType = member.GetUnderlyingType();
                        if (typeof(RndAttribute).IsAssignableFrom(fieldType))
                        {
                            if (member is System.Reflection.PropertyInfo)
                                ((member as System.Reflection.PropertyInfo).GetValue(this, null)
                                    as RndAttribute).Owner = this;
                            else if (member is System.Reflection.FieldInfo)
                                ((member as System.Reflection.FieldInfo).GetValue(this)
                                    as RndAttribute).Owner = this;
                        }
                    }
                }
            }

            Locked = true;
        }

        public FloorPlan CurrentPlan;

        public System.Random Random
        {
            get { return CurrentPlan.Rn; }
        }

        public prirotra.Tools.RandomFlux Flux
        {
            get { return CurrentPlan.Flux; }
        }

        /// <summary>
        /// Size of one grid cell in world units: at the default 0.1, a room 40 cells wide spans 4
        /// units.
        /// </summary>
        public Vector3 GridScale = new Vector3(0.1f);
        public RndPoint2 LevelSize = new RndPoint2(8, 160, 8, 140);
        public RndVector2 LevelSizeRatio = new RndVector2(0.4f, 0.6f, 1.4f, 1.6f);
        /// <summary>
        /// Plain random draws use System.Random.Next, whose maximum is exclusive, so this gives 1
        /// to 3 levels and WallThickness gives 1 to 4.
        /// </summary>
        public RndInt LevelCount = new RndInt(1, 4);
        public RndPoint3 RoomSize = new RndPoint3(4, 40, 4, 40, 11, 12);
        public RndVector2 RoomSizeRatio = new RndVector2(0.4f, 0.6f, 1.4f, 1.6f, 5f);
        public RndInt WallThickness = new RndInt(1, 5);
        public RndBool AllowConnectedRooms = new RndBool(0.5f);
        public RndFloat RoomFill = new RndFloat(0.5f, 1f);
        public RndBool Filled = new RndBool(0.5f);
        public RndBool LevelsSameSize = new RndBool(0.5f);
        public RndFloat FirstDoorChance = new RndFloat(0.7f, 1f);
        public RndFloat MultipleDoorMultiplier = new RndFloat(0.2f, 0.4f);
        public RndInt DoorWidth = new RndInt(4, 8);
        public RndInt DoorHeight = new RndInt(8, 10);
        public RndInt WindowWidth = new RndInt(4, 6);
        public RndInt WindowHeight = new RndInt(7, 8);
        public RndInt WindowHeightLower = new RndInt(3, 4);
    }
}
