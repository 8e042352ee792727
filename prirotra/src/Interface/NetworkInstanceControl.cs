/*
 * Drives a networked game session from the menu: it owns one NetworkInstance, pumps it on every
 * update, and shows three named sub menus (host, join and status) that the buttons switch between
 * with MoveToMenu. The host and join forms pass the typed user and player names to the instance
 * before starting a listen server, searching for games or joining by IP, and a start or successful
 * join moves to the status view. The instance reports back through three events hooked in the
 * constructor: they rebuild the server list, rewrite the player list and append to the log box,
 * while update refreshes the status line each frame.
 */
using prirotra.Network;
using prirotra.Tools;
using Lidgren.Network;

namespace prirotra.Interface
{
    /// <summary> Default control so join/host network games and monitor network communication. </summary>
    public class NetworkInstanceControl : Control
    {
        /// <summary> Manages a collection of networking interfaces for this game-instance (host and client). </summary>
        public NetworkInstance Instance { get; private set; }

        #region Game start
        private TextControl cmdCreateServer;
        /// <summary>
        /// Host form inputs, read only at the moment Start Server is clicked.
        /// </summary>
        private TextControl txtServerName, txtServerUserName, txtServerPlayerName;
        #endregion

        #region Game lobby
        /// <summary>
        /// Container that updateServerList empties and refills with one clickable row per
        /// discovered server.
        /// </summary>
        private Control gameList;
        /// <summary>
        /// Join form inputs; every search and join button reads the user and player names at click
        /// time, so edits made after one search apply to the next action.
        /// </summary>
        private TextControl txtUserName, txtPlayerName, cmdSearchLAN, cmdSearchOnline, txtJoinIP; // Join menu
        #endregion

        #region Status + Join if possible
        /// <summary>
        /// Status view: txtStatus is rewritten on every update, txtNetLog grows through onLog, and
        /// txtPlayerList is replaced whenever OnConnectionsChanged fires.
        /// </summary>
        private TextControl txtStatus, txtNetLog, txtPlayerList;
        #endregion

        /// <summary> Initialize a networkinstance control. </summary>
        /// <param name="appIdentifier"> A unique applicationidentifier to use when connecting with other instances. </param>
        /// <param name="port"> The port on which to listen for incoming connections. </param>
        /// <param name="constructors"> Custom network constructors for customized data packets </param>
        public NetworkInstanceControl(string appIdentifier, ushort port, NetObjConstructorCollection constructors = null) : this(new NetPeerConfiguration(appIdentifier) { Port = port }, constructors) { }

        /// <summary> Initialize a networkinstance control. </summary>
        /// <param name="config"> The basic network configuration. </param>
        /// <param name="constructors"> Custom network constructors for customized data packets </param>
        public NetworkInstanceControl(NetPeerConfiguration config, NetObjConstructorCollection constructors = null)
        {
            // Each of the three instance events is routed to a private handler below, and each
            // handler rewrites one of the views that createControls builds.
            this.Instance = new NetworkInstance(config, constructors);
            this.Instance.OnServerListChanged += this.updateServerList;
            this.Instance.OnConnectionsChanged += this.updatePlayerList;
            this.Instance.OnLog += this.onLog;
            createControls();
        }

        /// <summary>
        /// Builds every child once; the first argument of Add names the menu a control belongs to,
        /// and only the Host Game and Join Game buttons are added without a menu name.
        /// </summary>
        private void createControls()
        {
            // Shared sizes: wide controls span a whole row, medium ones fill the label or text box
            // half of a row.
            int widthL = 250;   // Wide width
            int widthM = 120;   // Medium width
            int height = 30;    // Control height

            // Make a random name for the default hostname
            string rndname = Strings.RandomName();

            // NewRowBelowLastLeft starts a new row and RightOfLast puts the next control after it,
            // so these two buttons share one row.
            this.Add(Control.CreateButton("Host Game", delegate(Point2 p, object s)
            {
                this.MoveToMenu("host");
            }, widthM, height), LayoutPositioning.NewRowBelowLastLeft);
            this.Add(Control.CreateButton("Join Game", delegate(Point2 p, object s)
            {
                this.MoveToMenu("join");
            }, widthM, height), LayoutPositioning.RightOfLast);

            #region Host menu
            // Each host row is a label followed by a text box to its right.
            this.Add("host", Control.CreateLabel("Servername:", HAlign.Left, VAlign.Center, widthM, height, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
            this.Add("host", this.txtServerName = Control.CreateTextBox("myServer", widthM, height, VAlign.Center, HAlign.Left), LayoutPositioning.RightOfLast);

            this.Add("host", Control.CreateLabel("Username:", HAlign.Left, VAlign.Center, widthM, height, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
            this.Add("host", this.txtServerUserName = Control.CreateTextBox("user", widthM, height, VAlign.Center, HAlign.Left), LayoutPositioning.RightOfLast);
            
            this.Add("host", Control.CreateLabel("Playername:", HAlign.Left, VAlign.Center, widthM, height, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
            // The host and join forms start with the same random player name from rndname.
            this.Add("host", this.txtServerPlayerName = Control.CreateTextBox(rndname, widthM, height, VAlign.Center, HAlign.Left), LayoutPositioning.RightOfLast);

            // After the server starts, the view switches to status, where the status line, log and
            // player list follow the instance.
            this.Add("host", this.cmdCreateServer = Control.CreateButton("Start Server", delegate(Point2 p, object s)
            {
                // The user and player names are handed over before the listen server starts.
                this.Instance.SetPlayer(this.txtServerUserName.Text, this.txtServerPlayerName.Text);
                this.Instance.StartListenServer(this.txtServerName.Text);
                this.MoveToMenu("status");
            }, widthL, height), LayoutPositioning.NewRowBelowLastLeft);
            #endregion

            #region Join menu
            this.Add("join", Control.CreateLabel("Username:", HAlign.Left, VAlign.Center, widthM, height, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
            this.Add("join", this.txtUserName = Control.CreateTextBox("user", widthM, height, VAlign.Center, HAlign.Left), LayoutPositioning.RightOfLast);
            this.Add("join", Control.CreateLabel("Playername:", HAlign.Left, VAlign.Center, widthM, height, true, Direction.NW), LayoutPositioning.NewRowBelowLastLeft);
            this.Add("join", this.txtPlayerName = Control.CreateTextBox(rndname, widthM, height, VAlign.Center, HAlign.Left), LayoutPositioning.RightOfLast);

            // Servers that are found show up only when OnServerListChanged fires and
            // updateServerList rebuilds gameList.
            this.Add("join", this.cmdSearchLAN = Control.CreateButton("Search LAN", delegate(Point2 p, object s)
            {
                this.Instance.SetPlayer(txtUserName.Text, txtPlayerName.Text);
                this.Instance.DiscoverLocalGames();
            }, widthL, height), LayoutPositioning.NewRowBelowLastLeft);
            this.Add("join", this.cmdSearchLAN = Control.CreateButton("Search Online", delegate(Point2 p, object s)
            {
                this.Instance.SetPlayer(txtUserName.Text, txtPlayerName.Text);
                this.Instance.DiscoverOnlineGames();
            }, widthL, height), LayoutPositioning.NewRowBelowLastLeft);

            // A box 100 pixels high, anchored north, west and east, whose rows are added by
            // updateServerList.
            this.Add("join", this.gameList = new Control() { Size = new Point2(widthL, 100), Anchor = Direction.NWE }, LayoutPositioning.NewRowBelowLastLeft);
            
            this.Add("join", this.txtJoinIP = Control.CreateTextBox("192.168.", widthM, height, VAlign.Center, HAlign.Left), LayoutPositioning.NewRowBelowLastLeft);
            this.Add("join", Control.CreateButton("Join IP", delegate(Point2 p, object s)
            {
                this.Instance.SetPlayer(txtUserName.Text, txtPlayerName.Text);
                // If JoinGame returns false, a message box appears and the join form stays open;
                // otherwise the view moves to status.
                if (!this.Instance.JoinGame(this.txtJoinIP.Text))
                    this.MessageBox("Invalid IP adress!");
                else
                    this.MoveToMenu("status");
            }, widthM, height), LayoutPositioning.RightOfLast);
            #endregion

            #region Status menu
            this.Add("status", this.txtStatus = Control.CreateLabel("Status", HAlign.Center, VAlign.Center, widthL, height, true), LayoutPositioning.NewRowBelowLastLeft);
            this.Add("status", this.txtNetLog = Control.CreateTextBox("Log", widthL, 100, VAlign.Bottom, HAlign.Left), LayoutPositioning.NewRowBelowLastLeft);
            this.Add("status", this.txtPlayerList = Control.CreateTextBox("Players", widthL, 100, VAlign.Bottom, HAlign.Left), LayoutPositioning.NewRowBelowLastLeft);
            // AutoSize runs before the close button is added, so the TopRight button is placed
            // against the size computed from the menus above.
            this.AutoSize();
            this.Add("status", Control.CreateButton("X", delegate(Point2 p, object s)
            {
                // The instance is shut down first, then MoveToMenu gets null, so no named menu is
                // selected.
                this.Instance.Shutdown();
                this.MoveToMenu(null);
            }, 20, 20), LayoutPositioning.TopRight);
            #endregion
        }

        protected override void update()
        {
            // The instance is updated before its Status is read, so the label shows the state
            // after this frame's network work; base.update then runs for the children.
            this.Instance.Update();
            this.txtStatus.SetText("Network: "+this.Instance.Status);
            base.update();
        }

        #region Network Events
        private void updateServerList()
        {
            // The list is rebuilt from scratch on each change: all rows are removed, then one row
            // per ServerListInfo is added in ServerList order. Each row is as wide as gameList
            // minus padding on both sides, so a 250 wide list with padding 5 gives 240.
            this.gameList.RemoveAllChildren();
            foreach(ServerListInfo sli in this.Instance.ServerList)
                this.gameList.Add(
                    new TextControl(string.Format("{0}: {1} ({2})", sli.Servername, sli.GameSettings, sli.ExtIP)) 
                    { 
                        Size = new Point2(this.gameList.Width - this.gameList.Style.Padding * 2, 22), 
                        VAlign = VAlign.Center, 
                        Anchor = Direction.EW, 
                        OnUse = delegate(Point2 p, object n)
                        {
                            // Each row's delegate captures its own sli, so clicking a row joins
                            // that server's ExtIP.
                            this.Instance.JoinGame(sli.ExtIP);
                            this.MoveToMenu("status");
                        }
                    }, LayoutPositioning.NewRowBelowLastLeft);
        }
        
        private void updatePlayerList()
        {
            // A running server takes precedence over a client; with neither, the list is cleared.
            if(this.Instance.Server != null)
                this.txtPlayerList.SetText(this.Instance.Server.GetPlayerList());
            else if(this.Instance.Client != null)
                this.txtPlayerList.SetText(this.Instance.Client.GetPlayerList());
            else
                this.txtPlayerList.SetText("");
        }

        private void onLog(string s)
        {
            // The new line is appended after a newline, and the combined text goes through
            // Strings.CutRows with 7 before it replaces the box contents.
            this.txtNetLog.SetText(Strings.CutRows(this.txtNetLog.Text+"\n"+s,7));
        }
        #endregion
    }
}
