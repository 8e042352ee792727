using prirotra.Tools;

namespace prirotra.Interface
{
    /// <summary> Stores a players name and input index,
    /// to be used in the LocalLobbyControl. 
    /// For more info on the input index see InputScheme. </summary>
    public class PlayerInfo
    {
        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public string Name { get; private set; }
        /// <summary> An optional custom tag. /// </summary>
        public object Tag { get; set; }

        /// <summary> Input object reference, from which to recieve playerinput. </summary>
        public PlayerIndexExt Index { get; set; }

        /// <summary>
        /// The name and input index are stored as given, without checks.
        /// </summary>
        public PlayerInfo(string name, PlayerIndexExt index)
        {
            this.Name = name;
            this.Index = index;
        }
    }
}
