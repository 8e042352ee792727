/*
 * Turns a delegate into a flow box whose body is the graph wired to its inputs. The constructor
 * reads the default delegate and gets one ParameterFlowPort per parameter, followed by a final
 * "Function" input typed by the return type. GenerateDelegate binds a TDelegate to the RunEvent
 * method of the concrete EventFlowBox variant. Calling that delegate puts the arguments into the
 * parameter ports, evaluates whatever feeds the Function input, clears the ports and returns the
 * result as TReturn. The box's own output ignores the graph and calls the default delegate with
 * null arguments.
 */
using System;
using System.Reflection;
using prirotra.Tools;

namespace prirotra.Interface
{
	public abstract class EventFlowBase<TDelegate, TReturn> : EventFlowBase<TDelegate>
		where TDelegate : class
	{
		public EventFlowBase(string name, string description, TDelegate defaultValue)
			: base(name, description, defaultValue)
		{
			
		}

		/// <summary>
		/// Argument i goes to port i, so objs must follow the delegate's parameter order and hold
		/// at least Parameters.Length items; the ports are reset to null afterwards so they read as
		/// inactive outside a call.
		/// </summary>
		protected TReturn runEvent(params object[] objs)
		{
			for (int i = 0; i < Parameters.Length; i++)
			{
				(GetPort(i) as ParameterFlowPort).ActiveObject = objs[i];
			}

			// A null result casts only when TReturn can hold null; a value of any other unrelated
			// type throws InvalidCastException.
			TReturn val = (TReturn)eventInput.GetInput();

			for (int i = 0; i < Parameters.Length; i++)
			{
				(GetPort(i) as ParameterFlowPort).ActiveObject = null;
			}

			return val;
		}
	}
	
	public abstract class EventFlowBase<TDelegate> : FlowBox
		where TDelegate : class
	{
		protected InputFlowPort eventInput;

        private Delegate defaultDelegate;
        private TDelegate defaultValue;
        private Type type;

        public Type FunctionReturnType { get; private set; }
		public ParameterInfo[] Parameters { get; private set; }

		public EventFlowBase(string name, string description, TDelegate defaultValue)
			: base(name, description, null, createPorts(defaultValue as Delegate))
        {
            this.defaultValue = defaultValue;
			defaultDelegate = defaultValue as Delegate;
			Parameters = Delegates.GetParameters(defaultDelegate);
			// createPorts puts the Function input after all parameter ports, so the last port
			// index finds it.
			eventInput = GetPort(PortCount - 1) as InputFlowPort;

            for (int i = 0; i < Parameters.Length; i++)
            {
                GetPort(i).Description += string.Format(" (Type: {0})", Parameters[i].ParameterType);
            }

			FunctionReturnType = Delegates.GetReturnType(defaultDelegate);
            eventInput.Description += string.Format(" (Type: {0})", FunctionReturnType);

			// Every argument is null, so for a two-parameter delegate DynamicInvoke receives
			// {null, null} and the output is whatever the default delegate returns for that.
			AddOutput(b => 
			{
				object[] objs = new object[Parameters.Length];

				for (int i = 0; i < objs.Length; i++)
				{
					objs[i] = null;
				}

				var o = defaultDelegate.DynamicInvoke(objs);

				return o;
			});

			// GetType yields the runtime subclass, so GenerateDelegate finds the RunEvent declared
			// on the EventFlowBox variant rather than on this base.
			type = this.GetType();
        }

        /// <summary>
        /// Static because it runs inside the base constructor call before any field is set; a
        /// delegate taking (x, y) gives the ports [x, y, Function].
        /// </summary>
        private static FlowPort[] createPorts(Delegate function)
        {
            var infos = Delegates.GetParameters(function);
            var ports = new FlowPort[infos.Length + 1];

            for (int i = 0; i < infos.Length; i++)
            {
                ports[i] = new ParameterFlowPort(infos[i].Name, null, infos[i].ParameterType);
            }

            ports[ports.Length - 1] = new InputFlowPort("Function", null, Delegates.GetReturnType(function));

            return ports;
        }
        
        public TDelegate GenerateDelegate()
        {
            // The method is looked up by name alone, and CreateDelegate throws if the signature of
            // RunEvent does not fit TDelegate.
            return Delegate.CreateDelegate(typeof(TDelegate), this, type.GetMethod("RunEvent")) as TDelegate;
        }
	}

    /// <summary>
    /// Each variant declares exactly one RunEvent whose arity matches the delegate's, so the
    /// by-name lookup in GenerateDelegate is unambiguous.
    /// </summary>
    public class EventFlowBox<TDelegate, TReturn> : EventFlowBase<TDelegate, TReturn>
        where TDelegate : class
    {
        public EventFlowBox(string name, string description, TDelegate defaultValue)
            : base(name, description, defaultValue)
        {
        }

        public TReturn RunEvent()
        {
            return this.runEvent();
        }
    }

    public class EventFlowBox<TDelegate, TReturn, T> : EventFlowBase<TDelegate, TReturn>
        where TDelegate : class
    {
        public EventFlowBox(string name, string description, TDelegate defaultValue)
            : base(name, description, defaultValue)
        {
        }

        public TReturn RunEvent(T a)
        {
            return this.runEvent(a);
        }
    }

    public class EventFlowBox<TDelegate, TReturn, T1, T2> : EventFlowBase<TDelegate, TReturn>
        where TDelegate : class
    {
        public EventFlowBox(string name, string description, TDelegate defaultValue)
            : base(name, description, defaultValue)
        {
        }

        public TReturn RunEvent(T1 a, T2 b)
        {
            return this.runEvent(a, b);
        }
    }

    public class EventFlowBox<TDelegate, TReturn, T1, T2, T3> : EventFlowBase<TDelegate, TReturn>
        where TDelegate : class
    {
        public EventFlowBox(string name, string description, TDelegate defaultValue)
            : base(name, description, defaultValue)
        {
        }

        public TReturn RunEvent(T1 a, T2 b, T3 c)
        {
            return this.runEvent(a, b, c);
        }
    }

    public class EventFlowBox<TDelegate, TReturn, T1, T2, T3, T4> : EventFlowBase<TDelegate, TReturn>
        where TDelegate : class
    {
        public EventFlowBox(string name, string description, TDelegate defaultValue)
            : base(name, description, defaultValue)
        {
        }
        public TReturn RunEvent(T1 a, T2 b, T3 c, T4 d)
        {
            return this.runEvent(a, b, c, d);
        }
    }
}
