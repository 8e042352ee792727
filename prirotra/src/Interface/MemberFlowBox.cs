using System;
using System.Reflection;
using prirotra.Tools;

namespace prirotra.Interface
{
	public class MemberFlowBox : FlowBox, ISavable
	{
		public static ISavableCtor GetConstructor()
		{
			return m => FlowBox.Load(m, null);
		}

		private object val;
		private EventObject get;
		private EventObject getObj;
		private ObjectEvent set;

		public MemberInfo MemberInfo { get; private set; }

		private Type outtype;
		public Type OutputType
		{
			get
			{
				return outtype;
			}
			set
			{
				outtype = value;

				if (Output != null)
				{
					Output.OutputType = outtype;
				}
			}
		}

		/// <summary>
		/// A getter, when present, refreshes the cached value on each read.
		/// </summary>
		public object Value
		{
			get
			{
				if (get != null)
				{
					val = get();
				}

				return val;
			}
			set
			{
				// A value of OutputType or a subtype fits, and so does null.
				if (value != null && !OutputType.IsAssignableFrom(value.GetType()))
				{
					throw new Exception("Can't set different type");
				}

				if (set != null)
				{
					set(value);
				}

				val = value;
			}
		}

		public MemberFlowBox(FlowBoxTypes varType, string description, Type type, object defaultValue) : base(varType, description, o => (o as MemberFlowBox)?.Value, new InputFlowPort("Set", "", type))
		{
			val = defaultValue;
			// Setting OutputType also updates the output port once it exists.
			OutputType = type;
		}

		/// <summary>
		/// A row bound to a member of the object getTarget returns. A field or property is read by
		/// Value and written by setting it; a method gets one input port per parameter and is
		/// called with their inputs on each read.
		/// </summary>
		public MemberFlowBox(string name, string description, Type type, Func<object> getTarget, MemberInfo member)
			: base(name, description, o => (o as MemberFlowBox)?.Value, memberPorts(member, type))
		{
			MemberInfo = member;
			OutputType = type;
			getObj = () => getTarget();
			if (member is MethodInfo)
			{
				get = () => (member as MethodInfo).Invoke(getObj(), GetInputs());
				return;
			}
			get = () => member is PropertyInfo ? (member as PropertyInfo).GetValue(getObj()) : (member as FieldInfo).GetValue(getObj());
			set = v =>
			{
				if (member is PropertyInfo)
					(member as PropertyInfo).SetValue(getObj(), v);
				else
					(member as FieldInfo).SetValue(getObj(), v);
			};
		}

		private static FlowPort[] memberPorts(MemberInfo member, Type type)
		{
			var method = member as MethodInfo;
			if (method == null)
				return new FlowPort[] { new InputFlowPort("Set", "", type) };
			var parameters = method.GetParameters();
			var ports = new FlowPort[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
				ports[i] = new InputFlowPort(parameters[i].Name, parameters[i].ParameterType.Name, parameters[i].ParameterType);
			return ports;
		}

		/// <summary>
		/// Assumes every port is an input port; any other port type throws here.
		/// </summary>
		public object[] GetInputs()
		{
			object[] objs = new object[PortCount];

			for (int i = 0; i < PortCount; i++)
			{
				objs[i] = (GetPort(i) as InputFlowPort).GetInput();
			}

			return objs;
		}
	}
}
