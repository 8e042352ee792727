/*
 * Defines an output port that computes its value on demand by passing its owning flow box to a
 * constructor delegate, and that allows any number of connections. Its reported type is the
 * runtime type of the current output, falling back to a set type when the output is null. When the
 * base drop fails and the output type has standard fields or properties, dropping the port creates
 * an ObjectBrowserFlowBox wired to it.
 */
using System;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace prirotra.Interface
{
	public class OutputFlowPort : FlowPort
	{
		public OutputFlowPort(string name, string description, ObjectFlowConstructor output)
			: this(name, description, output, FlowPortType.Output, HAlign.Right)
		{
		}

		internal OutputFlowPort(string name, string description, ObjectFlowConstructor output, FlowPortType type, HAlign align)
			: base(name, description, type, align, true)
		{
			OutputConstructor = output;

			if (Description == null)
			{
				Description = "";
			}

			if (Description.Length > 0)
			{
				Description += "\n";
			}

			// Reading OutputType here runs the output once during construction, and string
			// concatenation prints a null type as nothing.
			Description += "Outputs type: " + OutputType;

			ConnectionBox.BackColorOverride = Color.Green;
			AllowMultipleConnections = true;
		}
		
		public virtual object GetOutput()
		{
			return OutputConstructor(FlowParent);
		}

		private Type hardType;
		/// <summary>
		/// Each read evaluates the output, so the type follows the value; an object-typed output
		/// currently holding a string reports String.
		/// </summary>
		public Type OutputType
		{
			get
			{
				object o = GetOutput();
				if (o != null)
				{
					return o.GetType();
				}

				return hardType;
			}
			set
			{
				hardType = value;
			}
		}

		public ObjectFlowConstructor OutputConstructor { get; private set; }

		protected override bool tryDrop(Pointer p, Control c)
		{
			if (!base.tryDrop(p, c))
			{
				if (OutputType.CountStandardFieldsAndProperties() > 0)
				{
					var box = new ObjectBrowserFlowBox("");
					// The pointer position is converted to coordinates relative to the target
					// control before the box is placed.
					c.Add(box, p.Position - c.AbsPosition);
					box.ConnectInput(this);

					return true;
				}
			}

			return false;
		}

		protected override bool connectionCheck(FlowPort port)
		{
			return (port is InputFlowPort
					&& IsCompatibleTypes((port as InputFlowPort).InputType, OutputType));
		}

		protected override string connectText()
		{
			return string.Format("Connect to input type: {0}{1}", OutputType == null ? "NULL" : OutputType.Name.ToString(),
				this.OutputType.CountStandardFieldsAndProperties() > 0 ? "\nOn drop to create ObjectBrowser" : "");
		}
	}
}
