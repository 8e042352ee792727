/*
 * Takes any object on its single input and lets the user add rows for the object's public instance
 * properties, fields and non-void ordinary methods through a dropdown menu. When the input
 * connection changes to a different type, the old member rows and menu entries are discarded and
 * rebuilt for the new type. Save writes the member name of each row. While no object is connected,
 * loaded row names and connections to later ports are buffered, and objChanged replays them once
 * the type becomes known.
 */
using Lidgren.Network;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EventBool = prirotra.Tools.EventBool;
using EventInt = prirotra.Tools.EventInt;
using System.IO;

namespace prirotra.Interface
{
	public class ObjectBrowserFlowBox : FlowBox, ISavable
	{
		public static ISavableCtor GetConstructor()
		{
			return m => FlowBox.Load(m, null);
		}

		private InputFlowPort objInput;
		private DropDownMenuControl addMenu;
		private Type objType;

		public bool HasObject { get; private set; }

		public ObjectBrowserFlowBox(string description)
			: base(FlowBoxTypes.ObjBrowser, description, null, new InputFlowPort("Object", "", typeof(object)))
		{
			objInput = GetPort(0) as InputFlowPort;
			objInput.OnConnectionChanged += objChanged;

			Add(addMenu = new DropDownMenuControl("", null, DropDownMenuType.Vertical), LayoutPositioning.TopRight, 0, 0);

			addMenu.Size = new Point2(22, 22);
			addMenu.Position = new Point2(Width - addMenu.Width, 0);
		}

		private void objChanged()
		{
			// HasObject means a type could be resolved from the link, not that the current value
			// is non-null.
			var type = objInput.GetInputType();
			HasObject = type != null;

			// Reconnecting to something of the same type leaves the rows and buffers untouched.
			if (type != objType)
			{
				objType = type;

				// Walking backward keeps Remove from shifting the indices of children not yet
				// visited.
				for (int i = ChildrenCount - 1; i >= 0; i--)
				{
					var child = (this[i]);
					if (child is MemberFlowBox)
					{
						Remove(child);
					}
				}

				addMenu.ClearMenu();

				if (type != null)
				{
					Name = type.Name;

					BindingFlags access = BindingFlags.Public | BindingFlags.Instance;

					addMembers("Properties", type.GetProperties(access));

					addMembers("Fields", type.GetFields(access));

					// IsSpecialName drops property accessors and operator methods, and void
					// methods have no value to show.
					addMembers("Methods", type.GetMethods(access).Where(x => !x.IsSpecialName && x.ReturnType != typeof(void)));
				}

				// Rows are recreated before the buffered connections are replayed, so the port IDs
				// those connections refer to exist by then.
				if (memberBuffer != null)
				{
					for (int i = 0; i < memberBuffer.Count; i++)
					{
						createMemberRow(memberBuffer[i]);
					}
				}

				if (connectionBuffer != null)
				{
					for (int i = 0; i < connectionBuffer.Count; i++)
					{
						var c = connectionBuffer[i];

						if (!ConnectByID(c.PortID, c.Target, c.TargetPortID))
						{
							throw new Exception("Buffered connection was invalid!");
						}
					}
				}

				// Both buffers are dropped after a replay, so they are applied at most once.
				memberBuffer = null;
				connectionBuffer = null;
			}
		}

		private void addMembers(string name, IEnumerable members)
		{
			if (!Collections.HasItems(members))
			{
				return;
			}

			var box = addMenu.AddMenu(name, null);

			foreach (var obj in members)
			{

				createRow(box, obj as MemberInfo);
			}
		}

		private void createRow(DropDownMenuControl menu, MemberInfo info)
		{
			var name = info.GetDeclerationName();
			var atts = info.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false) as System.ComponentModel.DescriptionAttribute[];

			var item = menu.AddMenu(name, (p, s) => createMemberRow(info));
			// Using an entry removes it from the menu, so the menu offers each member only once.
			item.OnUse += (p, s) => menu.RemoveMenu(item);
		}

		private void createMemberRow(string memberName)
		{
			// GetMember can return several overloads that share a name; the first one is taken.
			var info = objInput.GetInputType().GetMember(memberName);
			createMemberRow(info[0]);
		}

		private void createMemberRow(MemberInfo info)
		{
			// The row calls objInput.GetInput on every read, so it follows whatever value is
			// connected at that time.
			AddRow(new MemberFlowBox(info.Name, string.Format("Type: {0}", info.Name), info.GetUnderlyingType(), () => objInput.GetInput(), info));
		}

		public void ConnectInput(FlowPort obj)
		{
			objInput.Connect(obj);
		}

		/// <summary>
		/// Port 0 is the object input and always connects directly; other port IDs belong to member
		/// rows that may not exist yet, so they are stored and reported as success.
		/// </summary>
		public override bool ConnectByID(short portID, FlowBox targetBox, short targetPortID)
		{
			if (!HasObject && portID != 0)
			{
				if (connectionBuffer == null)
				{
					connectionBuffer = new List<CInfo>();
				}

				connectionBuffer.Add(new CInfo(portID, targetBox, targetPortID));

				return true;
			}

			return base.ConnectByID(portID, targetBox, targetPortID);
		}

		private class CInfo
		{
			public short PortID;
			public FlowBox Target;
			public short TargetPortID;

			public CInfo(short portID, FlowBox target, short targetPortID)
			{
				this.PortID = portID;
				this.Target = target;
				this.TargetPortID = targetPortID;
			}
		}

		private List<CInfo> connectionBuffer;
		private List<string> memberBuffer;

		public override void Save(BinaryWriter msg)
		{
			base.Save(msg);

			// The count is cast to a byte, so 256 rows would be written as 0.
			msg.Write((byte)RowCount);
			for (int i = 0; i < RowCount; i++)
			{
				// Rows are only added by createMemberRow, so each one is a MemberFlowBox.
				var r = GetRow(i) as MemberFlowBox;

				msg.Write(r.MemberInfo.Name);
			}
		}

		public override void Read(BinaryReader msg)
		{
			base.Read(msg);

			var rows = msg.ReadByte();
			for (int i = 0; i < rows; i++)
			{
				var s = msg.ReadString();

				// During a load that happens before the input is connected, HasObject is still
				// false, so names are buffered for objChanged.
				if (HasObject)
				{
					createMemberRow(s);
				}
				else
				{
					if (memberBuffer == null)
					{
						memberBuffer = new List<string>();
					}

					memberBuffer.Add(s);
				}
			}
		}
	}
}
