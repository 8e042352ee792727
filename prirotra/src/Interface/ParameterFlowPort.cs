/*
 * Defines an output-like port for delegate parameters that yields whatever ActiveObject currently
 * holds, and whose type is fixed when it is built.
 */
using System;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace prirotra.Interface
{
	public class ParameterFlowPort : OutputFlowPort
	{
		public ParameterFlowPort(string name, string description, Type type)
			: base(name, description, null, FlowPortType.Parameter, HAlign.Left)
		{
			OutputType = type;

			ConnectionBox.BackColorOverride = Color.Pink;
		}

		public object ActiveObject { get; set; }

		/// <summary>
		/// A null argument also reads as inactive, since only null is tested.
		/// </summary>
		public bool IsActive { get { return ActiveObject != null; } }

		public override object GetOutput()
		{
			return ActiveObject;
		}
	}
}
