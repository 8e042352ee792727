/*
 * Tracks one menu action's state across frames, from any of its bound inputs.
 */
namespace prirotra.Interface
{
    public class MenuKey
    {
        public InputKeyCollection Key { get; private set; } = new InputKeyCollection();
        public bool Down { get; private set; }
        public bool Last { get; private set; }
        public bool Pressed { get { return Down && !Last; } }
        public bool Released { get { return Last && !Down; } }

        /// <summary>
        /// Call once per frame; Pressed is true only on the first Update where the key is down.
        /// </summary>
        public void Update()
        {
            Last = Down;
            Down = Key.KeyDown();
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", "MenuKey", Key);
        }
    }

}
