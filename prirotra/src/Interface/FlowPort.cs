/*
 * Connection endpoints shown on flow boxes. A port with a connection box starts a connection when
 * the box is dragged and completes it when dropped on another port's box. While a drag is in
 * progress, static fields record the source port, text and pointer position so draw can paint a
 * guide line. Connect checks both ends, rejects duplicate links and clears any existing link on a
 * single-connection port. It then stores the new FlowConnection on both ports and raises
 * OnConnectionChanged on both.
 */
namespace prirotra.Interface
{
    using System;
    using System.Collections.Generic;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;

    using prirotra.Tools;

    public abstract class FlowPort : Control
    {
        public bool AllowMultipleConnections { get; set; }
        public FlowPortType Type { get; private set; }
        public string Name { get; private set; }
        public string Description { get; set; }
        public short SaveID;

        /// <summary>
        /// Static, so only one connection drag can be shown at a time across all ports. drag sets
        /// these fields and dragEnd clears the source port.
        /// </summary>
        private static FlowPort createConnectionPort;
        private static string createText;
        private static Point2 createPos;

        public Control ConnectionBox { get; private set; }
        public int Connections { get { return connections.Count; } }
        public FlowBox FlowParent
        {
            get { return Parent as FlowBox; }
        }
        public FlowBox TopFlowParent
        {
            get { return FlowParent.TopFlowParent; }
        }
        
        public EventVoid OnConnectionChanged { get; set; }     

        private List<FlowConnection> connections = new List<FlowConnection>();


        public FlowPort(string name, string description, FlowPortType type, HAlign align, bool hasConnectionBox)
        {
            DrawBGBox = false;

            Name = name;
            Type = type;
            Description = description;

            this.align = align;

            // Named ports are 80 wide and unnamed ones 16, each 12 high.
            Size = new Point2((name == null ? 16 : 80), 12);
            
            if (hasConnectionBox)
            {
                // The 16 by 8 box straddles the port's edge. With width 80, a right-aligned port
                // puts it at X 72 (half outside on the right), and a left-aligned one at X -8.
                var cSize = new Point2(16, 8);
                var control = new Control()
                {
                    Size = cSize, 
                    Position = new Point2((align == HAlign.Right ? Width - cSize.X + (cSize.X / 2) : (-cSize.X / 2)), 0),
                    OnDrag = drag,
                    OnDragEnd = dragEnd,
                    OnDropped = dropped
                };
                Add(ConnectionBox = control);
            }
            if (!string.IsNullOrEmpty(Name))
            {
                // The label is narrowed by half the connection box. On left-aligned ports it is
                // shifted right by the box width, so the box and the text do not overlap.
                Add(label = CreateLabel(Name, align, VAlign.Top, ConnectionBox == null ? Width : (Width - ConnectionBox.Width / 2), Size.Y, false, Direction.NW), new Point2((ConnectionBox != null && align == HAlign.Left ? ConnectionBox.Width : 0), -5));
                label.FontPath = label.Style.FontSmallPath;
                label.Anchor = Direction.NWE;
            }
        }
        public override string ToString()
        {
            return $"{nameof(FlowPort)} '{Name}' of {FlowParent.Name}:{FlowParent.CustomName} (top: {FlowParent.TopFlowParent.Name}:{FlowParent.TopFlowParent.CustomName})";
        }

        private TextControl label;
        private HAlign align;

        /// <summary>
        /// Ports without a connection box never start a drag guide, but the handler still reports
        /// the drag as handled.
        /// </summary>
        private bool drag(Pointer p)
        {
            if (ConnectionBox != null)
            {
                createConnectionPort = this;
                createText = connectText();
                createPos = p.Position;
            }
            return true;
        }
        private bool dragEnd(Pointer p)
        {
            createConnectionPort = null;
            return true;
        }
        private void dropped(Pointer p, Control c)
        {
            if (ConnectionBox != null)
                tryDrop(p, c);
        }
        /// <summary>
        /// A drop counts only when the control dropped on is a child of another FlowPort, that is,
        /// its connection box.
        /// </summary>
        protected virtual bool tryDrop(Pointer p, Control c)
        {
            return c.Parent != null && c.Parent is FlowPort && Connect(c.Parent as FlowPort);
        }
        protected virtual string connectText()
        {
            return "Connect";
        }

        /// <summary>
        /// Fails when either side's connectionCheck refuses, or when the two ports are already
        /// linked. The port this is called on becomes the first end of the new FlowConnection.
        /// </summary>
        public virtual bool Connect(FlowPort port)
        {
            if (!connectionCheck(port) || !port.connectionCheck(this))
                return false;
            
            foreach (var c in connections)
                if (c.OtherParent(this) == port)
                    return false;

            // A port that allows only one connection loses its current one first, so connecting
            // replaces rather than adds.
            if (!AllowMultipleConnections && connections.Count > 0)
                BreakConnection(connections[0]);
            if (!port.AllowMultipleConnections && port.connections.Count > 0)
                port.BreakConnection(port.connections[0]);

            var connection = new FlowConnection(this, port);
            connections.Add(connection);
            port.connections.Add(connection);

            connectionChanged(port);

            return true;
        }

        protected virtual bool connectionCheck(FlowPort port)
        {
            return true;
        }


        /// <summary>
        /// This throws if the connection is not on this port. Otherwise it removes the connection
        /// from both ends and raises OnConnectionChanged on each, as Connect does.
        /// </summary>
        public void BreakConnection(FlowConnection connection)
        {
            if (!connections.Remove(connection))
                throw new Exception("Connection must be connected to this row!");
            var port = connection.OtherParent(this);
            port.connections.Remove(connection);

            connectionChanged(port);
        }

        /// <summary>
        /// Raises OnConnectionChanged on this port and on the other end.
        /// </summary>
        void connectionChanged(FlowPort port)
        {
            if (OnConnectionChanged != null)
                OnConnectionChanged();
            if (port.OnConnectionChanged != null)
                port.OnConnectionChanged();
        }

        public void BreakConnections()
        {
            // Goes backwards because each BreakConnection removes an entry from this list.
            for (int i = connections.Count - 1; i >= 0; i--)
                BreakConnection(connections[i]);
        }


        /// <summary>
        /// An index out of range gives null rather than throwing.
        /// </summary>
        public FlowPort GetConnectedPort(int index)
        {
            if (index < 0 || index >= connections.Count)
                return null;

            return connections[index].OtherParent(this);
        }

        public FlowConnection GetConnection(int index)
        {
            if (index < 0 || index >= connections.Count)
                return null;

            return connections[index];
        }

        protected override void draw(SpriteBatch sb)
        {
            // Only the port that is ParentA draws a connection, so each link is drawn once.
            foreach (var c in connections)
                if(c.ParentA == this)
                    c.Draw(sb);

            // Draws the red guide and the "Connect" text while this port is the drag source.
            if (createConnectionPort == this)
            {
                Draw2D.DrawLine(sb, ConnectionBox.AbsBounds.Center.ToVector2(), createPos, Color.Red, 2f);
                sb.DrawString(Style.FontDefault, createText, createPos, Color.White);
            }

            base.draw(sb);
        }

        public override void AbsPosChanged()
        {
            base.AbsPosChanged();

            // Keeps the connection curves attached when the port moves.
            foreach (var c in connections)
                c.UpdateSpline();
        }

        public override Control Clone(Control clonedFromParent = null)
        {
            FlowPort port = base.Clone(clonedFromParent) as FlowPort;
            // A clone starts with no connections. Its connection box handlers are re-pointed at
            // the clone's own drag, dragEnd and dropped methods.
            port.connections = new List<FlowConnection>();
            if (ConnectionBox != null)
            {
                port.ConnectionBox = port[IndexOfChild(ConnectionBox)];
                port.ConnectionBox.OnDrag = port.drag;
                port.ConnectionBox.OnDragEnd = port.dragEnd;
                port.ConnectionBox.OnDropped = port.dropped;
            }
            if (label != null)
                port.label = port[IndexOfChild(label)] as TextControl;

            return port;
        }

        /// <summary>
        /// Null on either side is incompatible. Otherwise the types match if the output is
        /// assignable to the input, or if both pass IsNumericType.
        /// </summary>
        public static bool IsCompatibleTypes(Type input, Type output)
        {
            if (input == null || output == null)
                return false;
            if (input.IsAssignableFrom(output))
                return true;
            if (input.IsNumericType() && output.IsNumericType())
                return true;
            return false;
        }

        /// <summary>
        /// Adds only connections this port owns as ParentA, so gathering from every port lists each
        /// link once.
        /// </summary>
        public void AddOwnedConnections(ref List<FlowConnection> list)
        {
            foreach (var c in connections)
                if (c.ParentA == this)
                    list.Add(c);
        }
    }
}
