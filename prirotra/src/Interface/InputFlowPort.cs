/*
 * Defines an input port that takes at most one connection and supplies a value on request.
 * GetInput reads the connected output port if there is one, otherwise calls the DefaultValue
 * delegate, and otherwise returns null. Its type is either fixed at construction or taken from the
 * runtime type of the default value. connectionCheck compares that type with the type of the
 * output or parameter port being linked.
 */
using System;
using prirotra.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace prirotra.Interface
{
	public class InputFlowPort : FlowPort
	{
		public InputFlowPort(string name, string description, Type defaultType)
			: base (name, description, FlowPortType.Input, HAlign.Left, true)
		{
			if (defaultType == null)
			{
				throw new System.NullReferenceException("defaultType cannot be null");
			}

			hardType = defaultType;
			AllowMultipleConnections = false;

			ConnectionBox.BackColorOverride = Color.Yellow;
		}

		public InputFlowPort(string name, string description, EventObject defaultValue)
			: base (name, description, FlowPortType.Input, HAlign.Left, true)
		{
			if (defaultValue == null)
			{
				throw new System.NullReferenceException("defaultValue cannot be null");
			}

			DefaultValue = defaultValue;
			AllowMultipleConnections = false;

			ConnectionBox.BackColorOverride = Color.Yellow;
		}
		
		public object GetInput()
		{
			// Only connection 0 is consulted, which matches AllowMultipleConnections being false.
			if (Connections == 0)
			{
				return DefaultValue == null ? null : DefaultValue();
			}
			else
			{
				var oport = GetConnection(0).OtherParent(this) as OutputFlowPort;

				if (oport != null)
				{
					return oport.GetOutput();
				}

				// A link whose far end is not an output port falls back to the default, just as an
				// unconnected port does.
				return DefaultValue == null ? null : DefaultValue();
			}
		}

		public Type GetInputType()
		{
			if (Connections == 0)
			{
				return InputType;
			}
			else
			{
				var oport = GetConnection(0).OtherParent(this) as OutputFlowPort;
				
				if (oport != null)
				{
					return oport.OutputType;
				}

				var paramPort = GetConnection(0).OtherParent(this) as ParameterFlowPort;

				if (paramPort != null)
				{
					return paramPort.OutputType;
				}

				return InputType;
			}
		}

		private Type hardType;
		/// <summary>
		/// When a default delegate exists, it is called on every read, and a null result gives a
		/// null type; only the fixed-type constructor leaves DefaultValue null so that hardType is
		/// used.
		/// </summary>
		public Type InputType
		{
			get
			{
				if (DefaultValue != null)
				{
					var val = DefaultValue();
					return val == null ? null : val.GetType();
				}

				return hardType;
			}
		}

		public EventObject DefaultValue { get; private set; }

		protected override bool connectionCheck(FlowPort port)
		{
			return ((port is OutputFlowPort
					&& IsCompatibleTypes(InputType, (port as OutputFlowPort).OutputType)) ||
					(port is ParameterFlowPort
					&& IsCompatibleTypes(InputType, (port as ParameterFlowPort).OutputType)));
		}

		protected override string connectText()
		{
			return string.Format("Connect to output type: {0}", InputType == null ? "NULL" : InputType.Name.ToString());
		}
	}
}
