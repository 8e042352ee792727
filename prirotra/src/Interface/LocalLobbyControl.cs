using System;
using prirotra.Tools;
using Microsoft.Xna.Framework.Graphics;

namespace prirotra.Interface
{
    /// <summary> A lobby control for a predetermined amount of players, meant for local play. </summary>
    public class LocalLobbyControl<T> : Control where T : struct, IConvertible
    {
        /// <summary> The command to join the game (enter lobby). </summary>
        public T JoinCommand { get; private set; }
        /// <summary> The command to leave the game / lobby. </summary>
        public T BackCommand { get; private set; }
        /// <summary> The amount of playerslot. </summary>
        public int Slots { get; private set; }
        /// <summary> The minimum amount of players needed to start. </summary>
        public int MinPlayers { get; private set; }

        /// <summary> Amount of slots which are filled. </summary>
        public int JoinedPlayers { get; private set; }
        /// <summary> Amount of filled slots which are ready to play </summary>
        public int ReadyPlayers { get; private set; }

        /// <summary> True if joined players is equal to ready players. </summary>
        public bool AllPlayersReady { get; private set; }
        /// <summary> True if the minimum amount of players are ready. </summary>
        public bool CanStartGame { get; private set; }

        /// <summary> Displays status message. </summary>
        public TextControl StatusMessage { get; private set; }

        /// <summary> Called with the joined players when the game is started. </summary>
        public PlayerListEvent OnStart { get; set; }

        /// <summary> A combination of all controllers/keys that can be used to join the lobby. </summary>
        private InputKeyCollection joinKeys = new InputKeyCollection();
        /// <summary> The starting text prompt to join the game. </summary>
        private string joinMsg;

        /// <summary> Arr of all possible inputmaps that can join the game. </summary>
        private InputScheme<T>.InputMap[] controlMaps;

        /// <summary> Display a player slot for an amount of playerslots. </summary>
        /// <param name="slots"> Amount of playerslots. </param>
        /// <param name="minPlayers"> The minimum amount of players required to play. </param>
        /// <param name="controlMaps"> A collection of all the control maps which can be connected to this lobby (and hence join the game). </param>
        /// <param name="joinCommand"> The command to join this lobby. </param>
        /// <param name="backCommand"> The command to leave this lobby. </param>
        public LocalLobbyControl(int slots, int minPlayers, InputScheme<T>.InputMap[] controlMaps, T joinCommand, T backCommand)
        {
            // The numbers are stored as given; minPlayers above slots means the game can never
            // start.
            this.Slots = slots;
            this.MinPlayers = minPlayers;
            this.JoinCommand = joinCommand;
            this.BackCommand = backCommand;
            this.controlMaps = controlMaps;
            this.AnchorResizes = false;
            this.DrawBGBox = false; // No background box for this control
            
            // Make sure only unique keys are added
            foreach (var m in controlMaps)
            {
                // Gathers the join keys of every map, skipping keys equal to one already taken, so
                // the prompt lists each key once.
                var keys = m[joinCommand];
                if (keys != null)
                {
                    foreach (var k in keys)
                    {
                        bool skip = false;
                        foreach (var jk in this.joinKeys)
                        {
                            if (jk.KeyEquals(k))
                            {
                                skip = true;
                                break;
                            }
                        }
                        if (!skip)
                            this.joinKeys.Add(k);
                    }
                }
                else
                {
                    // A map with no join keys is only logged; update skips it.
                    Logger.Warning("Control map missing JoinCommand");
                }
            }

            this.joinMsg = "Press ";
            for (int i = 0; i < this.joinKeys.Count; i++)
            {
                // Gamepad keys are shown in brackets, others plain, joined with "/", for example
                // "Press (A)/Enter to join".
                if (this.joinKeys[i].Type == InputKey.InputKeyType.Gamepad)
                    this.joinMsg += string.Format("({0})", this.joinKeys[i].GetValueName());
                else
                    this.joinMsg += this.joinKeys[i].GetValueName();
                
                if (i + 1 < this.joinKeys.Count)
                    this.joinMsg += "/";
            }
            this.joinMsg += " to join";

            // With more than 4 slots, the box at slots / 2 starts a second row; with 6 slots,
            // boxes 0 to 2 and 3 to 5.
            for (int i = 0; i < slots; i++)
                this.Add(new PlayerBox(this, i), (slots > 4 && i == slots / 2) ? LayoutPositioning.NewRowBelowLastLeft : LayoutPositioning.RightOfLast);

            // Sizes the control to the boxes before the status label takes WidthInternal.
            this.AutoSize();

            this.Add(this.StatusMessage = Control.CreateLabel("Status...", HAlign.Center, VAlign.Top, this.WidthInternal, 30, true, Direction.NWE), LayoutPositioning.NewRowBelowLastCenter);
            
            Add(Control.CreateButton("Start", delegate(Point2 p, object s)
            {
                this.TryStart();
            }, 150, 30), LayoutPositioning.BottomRight);

            Add(Control.CreateButton("Back", delegate(Point2 p, object s)
            {
                this.MenuMoveBack();
            }, 150, 30), LayoutPositioning.BottomLeft);

            // Sets the counters and status text once before any player joins; PlayerBox cannot
            // call this earlier because StatusMessage is null until now.
            this.OnReadyChange();
            AutoSize();
        }

        protected override void update()
        {
            foreach (var m in controlMaps)
            {
                // Every map is checked each update; one map can both join a free box and ready up
                // in separate frames. A map without the join or back binding never joins or leaves.
                if (m[this.JoinCommand] == null || m[this.BackCommand] == null)
                    continue;
                bool joinIsDown = m[this.JoinCommand].KeyPressed();
                bool backIsDown = m[this.BackCommand].KeyPressed();

                if (joinIsDown || backIsDown)
                {
                    // Check if we have this controller-map already
                    PlayerBox existingBox = null;
                    foreach (Control c in this)
                        if (c is PlayerBox && (c as PlayerBox).HasPlayer && (object)(c as PlayerBox).PlayerInfo.Input == (object)m)
                        {
                            existingBox = c as PlayerBox;
                            break;
                        }

                    if (joinIsDown)
                    {
                        if (existingBox == null)
                        {
                            foreach (Control c in this)
                                if (c is PlayerBox && !(c as PlayerBox).HasPlayer)
                                {
                                    (c as PlayerBox).SetPlayer(m);
                                    // Returns at once after filling a box, so the other maps and
                                    // base.update are skipped for this frame.
                                    return;
                                }
                        }
                        else
                            existingBox.ReadyUp();
                    }
                    else if(backIsDown)
                        if(existingBox != null)
                            if(existingBox.Ready)
                                existingBox.ReadyOff();
                            else
                                existingBox.SetPlayer(null);
                }
            }
            base.update();
        }

        /// <summary> Try to start the game, possibly it wont be success. </summary>
        /// <returns> True if the game can be started. </returns>
        public bool TryStart()
        {
            if (CanStartGame)
            {
                // Create a collection of playerinfo objects for all playerboxes with an active player
                PlayerInfo[] players = new PlayerInfo[this.ReadyPlayers];
                int n = 0;
                foreach (var c in this)
                    if (c is PlayerBox && (c as PlayerBox).PlayerInfo != null)
                        players[n++] = (c as PlayerBox).PlayerInfo;

                if (this.OnStart != null)
                    this.OnStart(players);
                return true;
            }
            return false;
        }

        /// <summary> Recalculate all the statistics in this control. </summary>
        protected void OnReadyChange()
        {
            int joined = 0;
            int ready = 0;
            foreach (var c in this)
            {
                var p = c as PlayerBox;

                if (p != null && p.HasPlayer)
                {
                    joined++;
                    if (p.Ready)
                        ready++;
                }
            }
            this.JoinedPlayers = joined;
            this.ReadyPlayers = ready;
            // With no players joined, joined equals ready, so this is true.
            this.AllPlayersReady = joined == ready;
            // Needs every joined player to be ready and at least MinPlayers joined.
            this.CanStartGame = this.AllPlayersReady && this.JoinedPlayers >= this.MinPlayers;

            if (this.CanStartGame)
                this.StatusMessage.SetText(string.Format("{0} player game is ready to start!", JoinedPlayers));
            else if (this.JoinedPlayers < this.MinPlayers)
            {
                // For example MinPlayers 2 and 1 joined gives "You need 1 more player to start".
                int n = this.MinPlayers - this.JoinedPlayers;
                this.StatusMessage.SetText(string.Format("You need {0} more player{1} to start", n, n > 1 ? "s" : ""));
            }
            else if (!this.AllPlayersReady)
            {
                int n = this.JoinedPlayers - ReadyPlayers;
                this.StatusMessage.SetText(string.Format("{0} player{1} not ready yet", n, n > 1 ? "s are" : " is"));
            }
        }


        /// <summary>
        /// Subclasses override this to give each joined player a custom PlayerInfo.
        /// </summary>
        protected virtual PlayerInfo createInfo(InputScheme<T>.InputMap input, string name)
        {
            return new PlayerInfo(input, name);
        }

        /// <summary> Displays a single player WITHIN the localslotcontrol. </summary>
        public class PlayerBox : Control
        {
            /// <summary> Shows a message that invites players to the game. </summary>
            public TextControl JoinMessage { get; private set; }
            /// <summary> Shows a message telling players how to leave the game. </summary>
            public TextControl LeaveMessage { get; private set; }

            /// <summary> The textbox containing playername. </summary>
            public TextControl NameBox { get; private set; }
            /// <summary> The textbox containing the status info of the player. </summary>
            public TextControl StatusMessage { get; private set; }

            public PlayerInfo PlayerInfo { get; private set; }

            /// <summary> True if player is ready to play. </summary>
            public bool Ready { get; private set; }

            /// <summary> The lobby for this playerbox. </summary>
            public LocalLobbyControl<T> Lobby { get; private set; }

            /// <summary> True if this playerbox has a inputsource attached. </summary>
            public bool HasPlayer { get { return this.PlayerInfo != null; } }

            public PlayerBox(LocalLobbyControl<T> lobby, int index)
            {
                this.Lobby = lobby;
                this.Width = 220;
                this.Height = 200;

                this.Add(this.JoinMessage = CreateLabel(lobby.joinMsg, HAlign.Center, VAlign.Center, this.WidthInternal, this.HeightInternal), LayoutPositioning.TopCenter);
                this.Add(this.LeaveMessage = CreateLabel("", HAlign.Center, VAlign.Bottom, this.WidthInternal, this.HeightInternal), LayoutPositioning.TopCenter);

                this.Add(this.NameBox = CreateLabel("Name", HAlign.Center, VAlign.Top, this.WidthInternal, 30, true), LayoutPositioning.TopCenter);
                this.Add(this.StatusMessage = CreateLabel("Status", HAlign.Center, VAlign.Top, this.WidthInternal, 30, true), LayoutPositioning.NewRowBelowLastCenter);
                
                this.LeaveMessage.Visible = this.NameBox.Visible = this.StatusMessage.Visible = false;
            }

            public void SetPlayer(InputScheme<T>.InputMap map)
            {
                // Passing null frees the box and hides the name and status.
                if(map != null)
                    this.PlayerInfo = Lobby.createInfo(map, "NAME");
                else
                    this.PlayerInfo = null;

                bool b = map != null;
                this.JoinMessage.Visible = !b;
                this.LeaveMessage.Visible = this.NameBox.Visible = this.StatusMessage.Visible = b;
                
                if (b)
                    this.NameBox.SetText(string.Format("Player-{0}", map.Index));

                // Every join or leave resets Ready, and ReadyOff refreshes the lobby counts.
                this.ReadyOff();
            }

            public void ReadyUp()
            {
                this.Ready = true;
                // The lobby counts are updated before the status text is set.
                this.Lobby.OnReadyChange();
                this.StatusMessage.SetText("Ready!");
                this.LeaveMessage.SetText(string.Format("Press {0} if not ready", backKey()));
            }

            public void ReadyOff()
            {
                this.Ready = false;
                if (this.PlayerInfo != null)
                {
                    this.StatusMessage.SetText(string.Format("Press {0} when ready!", joinKey()));
                    this.LeaveMessage.SetText(string.Format("Press {0} to leave", backKey()));
                }
                // Called even with no player, so freeing a box also updates the lobby counts.
                this.Lobby.OnReadyChange();
            }

            private string joinKey()
            {
                // Indexes 0 to 3 get brackets, as gamepad keys do in the join prompt; only the
                // first key of the command is shown.
                if ((int)PlayerInfo.Input.Index <= 3)
                    return string.Format("({0})", this.PlayerInfo.Input[Lobby.JoinCommand][0].GetValueName());
                else
                    return this.PlayerInfo.Input[Lobby.JoinCommand][0].GetValueName();
            }
            private string backKey()
            {
                if ((int)PlayerInfo.Input.Index <= 3)
                    return string.Format("({0})", this.PlayerInfo.Input[Lobby.BackCommand][0].GetValueName());
                else
                    return this.PlayerInfo.Input[Lobby.BackCommand][0].GetValueName();
            }
        }
        /// <summary> Stores a players info. </summary>
        public class PlayerInfo : Interface.PlayerInfo
        {
            /// <summary> Input object reference, from which to recieve playerinput. </summary>
            public InputScheme<T>.InputMap Input { get; private set; }

            /// <summary>
            /// input must not be null, since its Index is read for the base constructor.
            /// </summary>
            public PlayerInfo(InputScheme<T>.InputMap input, string name)
                : base(name, input.Index)
            {
                this.Input = input;
            }
        }

        public delegate bool PlayerInfoChange(int index, PlayerInfo info);
        public delegate void PlayerListEvent(PlayerInfo[] info);
    }
}
