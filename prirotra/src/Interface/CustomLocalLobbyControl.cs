using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace prirotra.Interface
{
    /// <summary>
    /// Local Lobby control hack that enables adding custom player info to each slot. Pass a delegate a bool that determines how to 
    /// process player info.
    /// </summary>
    public class CustomLocalLobbyControl<T, PInfo> : LocalLobbyControl<T> where T : struct, IConvertible
    {
        /// <summary>
        /// Number of extra attributes each seat carries; only stored here, defaults to 0.
        /// </summary>
        public int CustomAttributes { get; private set; }
        // I know the next part is ugly as hell, but it works
        public new LocalLobbyControl<T>.PlayerInfoChange OnEditInfo { get; set; }
        public new LocalLobbyControl<T>.PlayerListEvent OnStart { get; set; }

        public CustomLocalLobbyControl(int slots, int minPlayers, InputScheme<T>.InputMap[] controlMaps, T joinCommand, T backCommand, int customAttributes = 0) : base(slots, minPlayers, controlMaps, joinCommand, backCommand)
        {
            CustomAttributes = customAttributes;
        }

        /// <summary>
        /// Player entry that also holds a PInfo value; Info has a private setter and this
        /// constructor leaves it at its default.
        /// </summary>
        public new class CustomPlayerInfo : LocalLobbyControl<T>.PlayerInfo
        {
            public PInfo Info { get; private set; }
            public CustomPlayerInfo(InputScheme<T>.InputMap input, string name) : base(input, name) { }
        }

        /// <summary>
        /// Returns a bool so the handler can decide how the change to seat index is processed.
        /// </summary>
        public new delegate bool CustomPlayerInfoChange(int index, CustomPlayerInfo info);
        public new delegate bool CustomPlayerList(CustomPlayerInfo[] info);
    }
}
