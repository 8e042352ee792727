/*
 * Builds the draggable boxes of a flow editor. Each box holds an optional output port, a set of
 * input ports fixed once, and nested row boxes. Presets for logic, math, object and variable
 * operations are created from a FlowBoxTypes value by CreatePreset. Ports are numbered depth-first
 * (output, then the box's own ports, then each row in turn), and ConnectByID uses those numbers to
 * find ports. Save writes the preset type, position and optional custom name, and Load rebuilds
 * the preset from that type before Read restores the rest. Static helpers fill a control's alt
 * menu with the defined presets, dropping a new box at the pointer when one is picked.
 */
namespace prirotra.Interface
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework;

    using prirotra.Tools;

    public class FlowBox : Control, ISavable
    {
        public FlowBoxTypes PresetType { get; private set; }
        /// <summary>
        /// Setting this relabels the box at once; while it is null the label shows only Name.
        /// </summary>
        public string CustomName
        {
            get
            {
                return customName;
            }
            set
            {
                customName = value;
                setLabel();
            }
        }
        /// <summary>
        /// The setter relabels the box, so it only has a visible effect once the label exists.
        /// </summary>
        public string Name
        {
            get 
            {
                return name;
            }
            protected set 
            {
                name = value;
                setLabel();
            }
        }
        public string Description { get; private set; }
        /// <summary>
        /// Counts the ports passed to setPorts only, not the output port or ports inside rows.
        /// </summary>
        public int PortCount
        {
            get
            {
                if (portArray != null)
                    return portArray.Length;
                return 0;
            }
        }
        public int RowCount
        {
            get
            {
                if (rows != null)
                    return rows.Count;
                return 0;
            }
        }
        public OutputFlowPort Output { get; private set; }
        public FlowBox FlowParent
        {
            get { return Parent as FlowBox; }
        }
        /// <summary>
        /// Walks up through FlowBox parents recursively; a box whose parent is not a FlowBox, or
        /// that has no parent, returns itself.
        /// </summary>
        public FlowBox TopFlowParent
        {
            get
            {
                if(FlowParent != null)
                    return FlowParent.TopFlowParent;
                return this;
            }
        }

        
        /// <summary>
        /// The name-taking overloads always use FlowBoxTypes.CustomType. The params FlowBox[] and
        /// params FlowPort[] forms differ only in whether the extra arguments become rows or ports.
        /// </summary>
        public FlowBox(string name, string description, ObjectFlowConstructor output = null, params FlowBox[] rows)
            : this(name, description, output, rows, null)
        { }
        public FlowBox(string name, string description, ObjectFlowConstructor output = null, params FlowPort[] ports)
            : this(name, description, output, null, ports)
        { }
        public FlowBox(string name, string description, ObjectFlowConstructor output, FlowBox[] rows, FlowPort[] ports)
            : this(FlowBoxTypes.CustomType, name, description, output, rows, ports)
        { }

        /// <summary>
        /// The type-taking overloads pass a null name, so the private constructor falls back to
        /// PresetName(type).
        /// </summary>
        public FlowBox(FlowBoxTypes type, string description, ObjectFlowConstructor output = null, params FlowBox[] rows)
            : this(type, description, output, rows, null)
        { }
        public FlowBox(FlowBoxTypes type, string description, ObjectFlowConstructor output = null, params FlowPort[] ports)
            : this(type, description, output, null, ports)
        { }
        public FlowBox(FlowBoxTypes type, string description, ObjectFlowConstructor output, FlowBox[] rows, FlowPort[] ports)
            : this(type, null, description, output, rows, ports)
        { }

        
        /// <summary>
        /// Lookup from port name to port for GetPort(string), filled by setPorts alongside
        /// portArray.
        /// </summary>
        private Dictionary<string, FlowPort> ports = new Dictionary<string, FlowPort>();

        /// <summary>
        /// Builds in a fixed order: label, rows, ports, output, then AutoSize. Rows are added
        /// before ports, so ports are laid out below the rows' internal bounds.
        /// </summary>
        private FlowBox(FlowBoxTypes type, string name, string description, ObjectFlowConstructor output, FlowBox[] rows, FlowPort[] ports)
        {
            if (name == null)
                name = PresetName(type);

            PresetType = type;

            // Width must be set before the label is created, because the label takes its width
            // from it.
            Width = 100;
            Moveable = true;
            ToolTip = description;
            // A null or empty name gives a box with no label, and setLabel then does nothing.
            if (!string.IsNullOrEmpty(name))
                Add(label = CreateLabel(name, HAlign.Center, VAlign.Top, Width, 18, false, Direction.NWE), LayoutPositioning.NewRowBelowLastLeft);
            // Assigned after the label exists, so the setter's setLabel call reaches it.
            Name = name;
            Description = description;
            BackColorOverride = Rnd.Color(60, 90);

            if (rows != null)
                foreach (var r in rows)
                    AddRow(r);

            setPorts(ports);
            
            if(output != null)
                AddOutput(output);

            AutoSize();
        }

        /// <summary>
        /// Puts CustomName in front of Name with a space; for example CustomName "Speed" and Name
        /// "Add" show "Speed Add".
        /// </summary>
        private void setLabel()
        {
            if (label != null)
                if(CustomName == null)
                    label.SetText(Name);
                else
                    label.SetText($"{CustomName} {Name}");
        }

        /// <summary>
        /// Can only succeed once with a non-null array, because a second call finds portArray set
        /// and throws. A call with null leaves portArray null, so a later call is still allowed.
        /// </summary>
        protected void setPorts(FlowPort[] ports)
        {
            if (portArray != null)
                throw new Exception("Ports already set!");
            portArray = ports;
            if (ports != null)
                foreach (var p in ports)
                {
                    // Keyed by port name. A repeated name overwrites the earlier dictionary entry
                    // while both stay in portArray, so GetPort(string) returns the later one. A
                    // null name would fail as a dictionary key.
                    this.ports[p.Name] = p;
                    Add(p, LayoutPositioning.BelowInternalBounds);
                }

            AutoSize();
        }

        /// <summary>
        /// Nested rows are inset by 3 on each side; with the default width of 100 a row gets Width
        /// 94 at Left 3. They are anchored to stretch with the parent and cannot be dragged on
        /// their own.
        /// </summary>
        public virtual void AddRow(FlowBox row)
        {
            if (rows == null)
                rows = new List<FlowBox>();
            Add(row, LayoutPositioning.NewRowBelowLastLeftNoPadding);
            rows.Add(row);
            // Grows the box so its bottom edge reaches the row just added.
            Height = LastChild.Bottom;
            row.Width = Width - 6;
            row.Left = 3;
            row.Anchor = Direction.NWE;
            row.Moveable = false;
        }

        /// <summary>
        /// Does nothing when no row was ever added. Otherwise it removes the row and shrinks the
        /// box to end at whatever child is now last.
        /// </summary>
        public void RemoveRow(FlowBox row)
        {
            if (rows == null)
                return;
            Remove(row);
            rows.Remove(row);
            Height = LastChild.Bottom;
        }

        List<FlowBox> rows;
        FlowPort[] portArray;
        /// <summary>
        /// Keeps the output port vertically centred. For example, Height 60 and an output Height of
        /// 12 give Top 24.
        /// </summary>
        protected override void sizeChanged(int deltaWidth, int deltaHeight)
        {
            base.sizeChanged(deltaWidth, deltaHeight);

            if (Output != null)
                Output.Top = Height / 2 - Output.Height / 2;
        }

        /// <summary>
        /// Returns the first row whose Name matches and throws when none does, including when there
        /// are no rows.
        /// </summary>
        public FlowBox GetRow(string name)
        {
            if (rows != null)
                foreach (FlowBox r in rows)
                    if (r.Name == name)
                        return r;
            throw new Exception($"Row {nameof(FlowBox)} named '{name}' doesn't exist in {nameof(FlowBox)}.");
        }

        public FlowBox GetRow(int index)
        {
            return rows[index];
        }
        

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);
        }

        string name;
        string customName;
        TextControl label;
        
        private bool dragConnection(Pointer p)
        {
            return true;
        }
        
        

        public FlowPort GetPort(int index)
        {
            return portArray[index];
        }
        /// <summary>
        /// Looks the name up in the dictionary and throws instead of returning null when it is
        /// missing.
        /// </summary>
        public FlowPort GetPort(string name)
        {
            FlowPort p;
            if (ports.TryGetValue(name, out p))
                return p;
            throw new Exception($"{nameof(FlowPort)} named '{name}' doesn't exist in {nameof(FlowBox)}.");
        }

        /// <summary>
        /// Finds the port's position in portArray by reference and throws if it is not one of this
        /// box's own ports.
        /// </summary>
        public int GetPortIndex(FlowPort port)
        {
            for (int i = 0; i < portArray.Length; i++)
                if (portArray[i] == port)
                    return i;

            throw new Exception("Port was not part of row!");
        }

        /// <summary>
        /// The output port is created without a name, so it goes into neither portArray nor the
        /// name dictionary. It can only be reached through Output and the ID lookups.
        /// </summary>
        public void AddOutput(ObjectFlowConstructor constructor)
        {
            Add(Output = new OutputFlowPort(null, null, constructor), LayoutPositioning.TopRight);
        }

        /// <summary>
        /// Detaches everything wired to this box's output and own ports when the box leaves its
        /// parent; ports inside rows are not visited here.
        /// </summary>
        protected override void onRemoved()
        {
            base.onRemoved();
            if (Output != null)
                Output.BreakConnections();
            if (portArray != null)
            {
                for (int i = portArray.Length - 1; i >= 0; i--)
                    portArray[i].BreakConnections();
            }
        }

        protected override void onAdded()
        {
            // Only top-level boxes get a Delete entry; rows, whose parent is a FlowBox, cannot be
            // deleted on their own from the menu.
            if (!(Parent is FlowBox))
                AddToAltMenu("Delete", (p, s) => Parent?.Remove(this));
            base.onAdded();
        }

        /// <summary>
        /// The copy's Output, rows, portArray and ports are re-pointed at the copy's own children,
        /// found at the same child index each source field held in this box.
        /// </summary>
        public override Control Clone(Control clonedFromParent = null)
        {
            FlowBox box = base.Clone(clonedFromParent) as FlowBox;

            if (Output != null)
                box.Output = box[IndexOfChild(Output)] as OutputFlowPort;

            if (rows != null)
            {
                 box.rows = new List<FlowBox>(rows.Count);
                 for (int i = 0; i < rows.Count; i++)
                     box.rows.Add(box[IndexOfChild(rows[i])] as FlowBox);
            }

            if (portArray != null)
            {
                box.portArray = new FlowPort[portArray.Length];
                // Rebuilt from portArray rather than copied, so it holds one entry per name
                // pointing at the cloned ports.
                box.ports = new Dictionary<string, FlowPort>(ports.Count);

                for (int i = 0; i < portArray.Length; i++)
                {
                    var port = portArray[i];
                    var clone = box[IndexOfChild(port)] as FlowPort;
                    box.portArray[i] = clone;
                    box.ports[port.Name] = clone;
                }
            }

            return box;
        }

        /// <summary>
        /// Adds each connection once, because a port only reports connections it owns as ParentA.
        /// The method then recurses into rows, so the list covers the whole nested box.
        /// </summary>
        public void AddConnections(ref List<FlowConnection> list)
        {
            if (Output != null)
                Output.AddOwnedConnections(ref list);
            if (portArray != null)
                foreach (var port in portArray)
                    port.AddOwnedConnections(ref list);
            if (rows != null)
                foreach (var row in rows)
                    row.AddConnections(ref list);
        }

        /// <summary>
        /// Resolves both IDs with the depth-first numbering described in getPortByID. It returns
        /// false when the target box is null or either ID matches no port; otherwise it reports
        /// whatever Connect returns.
        /// </summary>
        public virtual bool ConnectByID(short portID, FlowBox targetBox, short targetPortID)
        {
            if (targetBox == null)
                return false;
            var port = GetPortByID(portID);
            var targetPort = targetBox.GetPortByID(targetPortID);
            if (port == null || targetPort == null)
                return false;
            return port.Connect(targetPort);
        }

        /// <summary>
        /// The constructor delegate always loads with no existing instance, so Load creates the
        /// preset from the stored type.
        /// </summary>
        public static ISavableCtor GetConstructor()
        {
            return (m) => Load(m);
        }

        /// <summary>
        /// Layout: the ID from WriteID, the type as a single byte, the position, a bool flag, and
        /// the custom name only when the flag is true.
        /// </summary>
        public override void Save(BinaryWriter msg)
        {
            this.WriteID(msg);
            msg.Write((byte)PresetType);
            msg.Write(Position);

            msg.Write(CustomName != null);
            if (CustomName != null)
                msg.Write(CustomName);
        }

        /// <summary>
        /// Reads the fields that follow the type byte in the order Save wrote them; subclasses can
        /// override this to read more.
        /// </summary>
        public virtual void Read(BinaryReader msg)
        {
            Position = msg.ReadPoint2();
            if (msg.ReadBoolean())
                CustomName = msg.ReadString();
        }

        /// <summary>
        /// The type byte is always consumed, even when the caller passes an existing box, so the
        /// stream stays aligned for Read.
        /// </summary>
        public static FlowBox Load(BinaryReader msg, FlowBox customType = null)
        {
            FlowBoxTypes type = (FlowBoxTypes)msg.ReadByte();
            if (customType == null)
                customType = CreatePreset(type);
            customType.Read(msg);
            return customType;
        }

        /// <summary>
        /// Starts numbering at zero from this box and throws when the port is not found anywhere
        /// below it.
        /// </summary>
        public short GetPortID(FlowPort p)
        {
            short counter = 0;
            short id = getPortID(p, ref counter);
            if (id == -1)
                throw new Exception("Port was not part of object");
            return id;
        }
        /// <summary>
        /// Numbering example: a box with an output and two ports, plus one row with an output and
        /// one port, gives 0 for the output, 1 and 2 for its ports, 3 for the row's output and 4
        /// for the row's port. The counter is shared by reference, so each row continues where the
        /// previous part stopped.
        /// </summary>
        protected virtual short getPortID(FlowPort p, ref short counter)
        {
            if (Output != null)
            {
                if (Output == p)
                    return counter;
                counter++;
            }
            if (portArray != null)
            {
                for (int i = 0; i < portArray.Length; i++)
                {
                    if (portArray[i] == p)
                        return counter;
                    counter++;
                }
            }
            if (rows != null)
            {
                foreach (var row in rows)
                {
                    var id = row.getPortID(p, ref counter);
                    if (id >= 0)
                        return id;
                }
            }
            return -1;
        }

        public FlowPort GetPortByID(short id)
        {
            short counter = 0;
            return getPortByID(id, ref counter);
        }
        /// <summary>
        /// Walks in exactly the same order as getPortID, so an ID from one resolves to the same
        /// port in the other; changing the order in only one breaks ConnectByID. An ID past the
        /// last port returns null.
        /// </summary>
        protected virtual FlowPort getPortByID(short id, ref short counter)
        {
            if (Output != null)
            {
                if (counter == id)
                    return Output;
                counter++;
            }
            if (portArray != null)
            {
                for (int i = 0; i < portArray.Length; i++)
                {
                    if (counter == id)
                        return portArray[i];
                    counter++;
                }
            }
            if (rows != null)
            {
                foreach (var row in rows)
                {
                    var port = row.getPortByID(id, ref counter);
                    if (port != null)
                        return port;
                }
            }
            return null;
        }


        /// <summary>
        /// Each case creates its input ports first and passes an output lambda that captures those
        /// port instances. Evaluating the output therefore reads the current inputs of these exact
        /// ports.
        /// </summary>
        public static FlowBox CreatePreset(FlowBoxTypes type)
        {
            // Values at or above CustomType cannot be built here and throw; values below it with
            // no case throw NotImplementedException.
            if (type >= FlowBoxTypes.CustomType)
                throw new Exception("Type 100 and above is reserved for custom types, which can't be created here.");

            switch (type)
            {
                case FlowBoxTypes.LogicalNot:
                    {
                        // The boolean presets give each unconnected input a default of true.
                        var p0 = new InputFlowPort("Input", "True or False value to invert", () => true);
                        return new FlowBox(type, null, o => !(bool)p0.GetInput(), p0);
                    }
                case FlowBoxTypes.LogicalAnd:
                    {
                        var p0 = new InputFlowPort("A", "True-or-False value", () => true);
                        var p1 = new InputFlowPort("B", "True-or-False value", () => true);
                        return new FlowBox(type, null, o => (bool)p0.GetInput() && (bool)p1.GetInput(), p0, p1);
                    }
                case FlowBoxTypes.LogicalOr:
                    {
                        var p0 = new InputFlowPort("A", "True-or-False value", () => true);
                        var p1 = new InputFlowPort("B", "True-or-False value", () => true);
                        return new FlowBox(type, null, o => (bool)p0.GetInput() || (bool)p1.GetInput(), p0, p1);
                    }
                case FlowBoxTypes.LogicalXor:
                    {
                        var p0 = new InputFlowPort("A", "True-or-False value", () => true);
                        var p1 = new InputFlowPort("B", "True-or-False value", () => true);
                        return new FlowBox(type, null, o => (bool)p0.GetInput() ^ (bool)p1.GetInput(), p0, p1);
                    }

                case FlowBoxTypes.MathAdd:
                    {
                        var p0 = new InputFlowPort("A", "Value to be added to", () => 0d);
                        var p1 = new InputFlowPort("B", "Amount to add to A", () => 0d);
                        return new FlowBox(type, null, o => Convert.ToDouble(p0.GetInput()) + Convert.ToDouble(p1.GetInput()), p0, p1);
                    }
                case FlowBoxTypes.MathSubtract:
                    {
                        var p0 = new InputFlowPort("A", "Value to be subtracted from", () => 0d);
                        var p1 = new InputFlowPort("B", "Amount to subtract from A", () => 0d);
                        return new FlowBox(type, null, o => Convert.ToDouble(p0.GetInput()) - Convert.ToDouble(p1.GetInput()), p0, p1);
                    }
                case FlowBoxTypes.MathMultiply:
                    {
                        var p0 = new InputFlowPort("A", "Value to be multiplied by", () => 0d);
                        var p1 = new InputFlowPort("B", "Amount to multiply A by", () => 0d);
                        return new FlowBox(type, null, o => Convert.ToDouble(p0.GetInput()) * Convert.ToDouble(p1.GetInput()), p0, p1);
                    }
                case FlowBoxTypes.MathDivide:
                    {
                        var p0 = new InputFlowPort("Above", "Value to be divided", () => 0d);
                        var p1 = new InputFlowPort("Below", "Amount to divide above by", () => 0d);
                        // Double division does not throw on a zero divisor: 1 / 0 gives positive
                        // infinity and 0 / 0 gives NaN. Modulus by zero gives NaN.
                        return new FlowBox(type, null, o => Convert.ToDouble(p0.GetInput()) / Convert.ToDouble(p1.GetInput()), p0, p1);
                    }
                case FlowBoxTypes.MathModulus:
                    {
                        var p0 = new InputFlowPort("A", "Value to be divided", () => 0d);
                        var p1 = new InputFlowPort("B", "Value to divide A by", () => 0d);
                        return new FlowBox(type, null, o => Convert.ToDouble(p0.GetInput()) % Convert.ToDouble(p1.GetInput()), p0, p1);
                    }

                case FlowBoxTypes.MathEquals:
                    {
                        var p0 = new InputFlowPort("A", "Number value", () => 0d);
                        var p1 = new InputFlowPort("B", "Number value", () => 0d);
                        return new FlowBox(type, null, o => Convert.ToDouble(p0.GetInput()) == Convert.ToDouble(p1.GetInput()), p0, p1);
                    }
                case FlowBoxTypes.MathNotEquals:
                    {
                        var p0 = new InputFlowPort("A", "Number value", () => 0d);
                        var p1 = new InputFlowPort("B", "Number value", () => 0d);
                        return new FlowBox(type, null, o => Convert.ToDouble(p0.GetInput()) != Convert.ToDouble(p1.GetInput()), p0, p1);
                    }
                case FlowBoxTypes.MathGreaterThan:
                    {
                        var p0 = new InputFlowPort("Greater", "Number value", () => 0d);
                        var p1 = new InputFlowPort("Smaller", "Number value", () => 0d);
                        return new FlowBox(type, null, o => Convert.ToDouble(p0.GetInput()) > Convert.ToDouble(p1.GetInput()), p0, p1);
                    }
                case FlowBoxTypes.MathGreaterOrEquals:
                    {
                        var p0 = new InputFlowPort("Greater", "Number value", () => 0d);
                        var p1 = new InputFlowPort("Smaller", "Number value", () => 0d);
                        return new FlowBox(type, null, o => Convert.ToDouble(p0.GetInput()) >= Convert.ToDouble(p1.GetInput()), p0, p1);
                    }

                case FlowBoxTypes.MathMin:
                    {
                        var p0 = new InputFlowPort("A", "Number value", () => 0d);
                        var p1 = new InputFlowPort("B", "Number value", () => 0d);
                        return new FlowBox(type, null, o => Math.Min(Convert.ToDouble(p0.GetInput()), Convert.ToDouble(p1.GetInput())), p0, p1);
                    }
                case FlowBoxTypes.MathMax:
                    {
                        var p0 = new InputFlowPort("A", "Number value", () => 0d);
                        var p1 = new InputFlowPort("B", "Number value", () => 0d);
                        return new FlowBox(type, null, o => Math.Max(Convert.ToDouble(p0.GetInput()), Convert.ToDouble(p1.GetInput())), p0, p1);
                    }
                case FlowBoxTypes.MathAbsolute:
                    {
                        var p0 = new InputFlowPort("Value", "Number value to subtract", () => 0d);
                        return new FlowBox(type, null, o => Math.Abs(Convert.ToDouble(p0.GetInput())), p0);
                    }

                case FlowBoxTypes.ObjEquals:
                    {
                        var p0 = new InputFlowPort("A", "Object value to compare", typeof(object));
                        var p1 = new InputFlowPort("B", "Object value to compare", typeof(object));
                        return new FlowBox(type, null, o => p0.GetInput() == p1.GetInput(), p0, p1);
                    }
                case FlowBoxTypes.ObjNotEquals:
                    {
                        var p0 = new InputFlowPort("A", "Object value to compare", typeof(object));
                        var p1 = new InputFlowPort("B", "Object value to compare", typeof(object));
                        return new FlowBox(type, null, o => p0.GetInput() != p1.GetInput(), p0, p1);
                    }
                case FlowBoxTypes.ObjBrowser:
                    return new ObjectBrowserFlowBox(null);

                // Variable presets are MemberFlowBox instances named by PresetName, with the
                // type's default value as the starting value.
                case FlowBoxTypes.VarBool:
                    return new MemberFlowBox(type, PresetName(type), typeof(bool), false);
                case FlowBoxTypes.VarInt:
                    return new MemberFlowBox(type, PresetName(type), typeof(int), 0);
                case FlowBoxTypes.VarByte:
                    return new MemberFlowBox(type, PresetName(type), typeof(byte), (byte)0);
                case FlowBoxTypes.VarFloat:
                    return new MemberFlowBox(type, PresetName(type), typeof(float), 0f);
                case FlowBoxTypes.VarDouble:
                    return new MemberFlowBox(type, PresetName(type), typeof(double), 0d);
                case FlowBoxTypes.VarString:
                    return new MemberFlowBox(type, PresetName(type), typeof(string), "");
                case FlowBoxTypes.VarColor:
                    return new MemberFlowBox(type, PresetName(type), typeof(Color), Color.White);
                case FlowBoxTypes.VarObject:
                    return new MemberFlowBox(type, PresetName(type), typeof(object), null);
                case FlowBoxTypes.VarPoint2:
                    return new MemberFlowBox(type, PresetName(type), typeof(Point2), Point2.Zero);
                case FlowBoxTypes.VarPoint3:
                    return new MemberFlowBox(type, PresetName(type), typeof(Point3), Point3.Zero);
                case FlowBoxTypes.VarVector2:
                    return new MemberFlowBox(type, PresetName(type), typeof(Vector2), Vector2.Zero);
                case FlowBoxTypes.VarVector3:
                    return new MemberFlowBox(type, PresetName(type), typeof(Vector3), Vector3.Zero);
                case FlowBoxTypes.UserCode:
                    Logger.Event("Custom Code NotImplentedYet!", typeof(FlowBox), Logger.EventType.Default);
                    // Builds a plain box whose output always yields true, with no rows or ports.
                    return new FlowBox(type, "Custom user C# logic code", o => true, (FlowBox[])null);
                default:
                    throw new NotImplementedException();
            }
        }
        public static string PresetName(FlowBoxTypes type)
        {
            return type.GetDescription();
        }

        /// <summary>
        /// Types without their own variable preset fall back to VarObject.
        /// </summary>
        public static FlowBoxTypes FromVar(Type t)
        {
            // Matches by exact Type equality, so a subclass, or a nullable such as int?, falls
            // through to VarObject.
            if (t == typeof(bool))
                return FlowBoxTypes.VarBool;
            if (t == typeof(int))
                return FlowBoxTypes.VarInt;
            if (t == typeof(byte))
                return FlowBoxTypes.VarByte;
            if (t == typeof(float))
                return FlowBoxTypes.VarFloat;
            if (t == typeof(double))
                return FlowBoxTypes.VarDouble;
            if (t == typeof(string))
                return FlowBoxTypes.VarString;
            if (t == typeof(Color))
                return FlowBoxTypes.VarColor;
            if (t == typeof(Point2))
                return FlowBoxTypes.VarPoint2;
            if (t == typeof(Point3))
                return FlowBoxTypes.VarPoint3;
            if (t == typeof(Vector2))
                return FlowBoxTypes.VarVector2;
            if (t == typeof(Vector3))
                return FlowBoxTypes.VarVector3;

            return FlowBoxTypes.VarObject;
        }


        #region DefaultMenu
        /// <summary>
        /// Shared state for the menu helpers. AddOperatorsToAltMenu sets c and m before calling add
        /// and addRange, which read them.
        /// </summary>
        private static Control c;
        private static DropDownMenuControl m;

        private static void add(FlowBoxTypes b)
        {
            // Copied into a local so the menu action keeps this control even if the static field
            // changes later. m needs no copy because it is used right away.
            Control C = c;
            m.AddMenu(PresetName(b), (p, s) =>
            {
                // Places the new box where the pointer was, in coordinates relative to the
                // control. For example, a pointer at (300, 200) over a control at (100, 50) puts
                // the box at (200, 150).
                C.Add(CreatePreset(b), p - C.AbsPosition);
            });
        }

        private static void addRange(int start, int end)
        {
            for (int i = start; i <= end; i++)
            {
                // Stops the whole range at the first value that is not defined in FlowBoxTypes, so
                // no values after a gap in the enum are added.
                if (!Enum.IsDefined(typeof(FlowBoxTypes), ((FlowBoxTypes)i).ToString()))
                    return;
                add((FlowBoxTypes)i);
            }
        }

        /// <summary>
        /// Logic, Math and Object become submenus of Functions, covering enum values 1 to 19, 20 to
        /// 59 and 60 to 79. UserCode goes directly into Functions, and values 80 to 99 go under
        /// Variables.
        /// </summary>
        public static void AddOperatorsToAltMenu(Control control)
        {
            c = control;

            var f = control.AddToAltMenu("Functions", null);
            m = f.AddMenu("Logic", null);
            addRange(1, 19);
            m = f.AddMenu("Math", null);
            addRange(20, 59);
            m = f.AddMenu("Object", null);
            addRange(60, 79);
            m = f;
            add(FlowBoxTypes.UserCode);

            m = control.AddToAltMenu("Variables", null);
            addRange(80, 99);
        }
        #endregion
    }
}
