using System;

namespace prirotra
{
	/// <summary>
	/// A registry-backed bool (stored as "True"/"False"). onChange hears every change of the
	/// value, onLoad every value read from the registry.
	/// </summary>
	public class RegBool : RegVar
	{
		bool value;
		readonly Action<bool> onChange;
		readonly Action<bool> onLoad;

		public RegBool(string name, bool defaultValue, Action<bool> onChange = null, Action<bool> onLoad = null) : base(name)
		{
			value = defaultValue;
			this.onChange = onChange;
			this.onLoad = onLoad;
			RegVarMaster.Register(this);
		}

		public bool Value
		{
			get { return value; }
			set
			{
				if (this.value == value)
					return;
				this.value = value;
				Dirty = true;
				onChange?.Invoke(value);
			}
		}

		protected override void Parse(object stored)
		{
			bool b;
			if (stored is int)
				value = (int)stored != 0;
			else if (bool.TryParse(stored.ToString(), out b))
				value = b;
			onLoad?.Invoke(value);
		}

		protected override string Format()
		{
			return value.ToString();
		}

		public static implicit operator bool(RegBool r)
		{
			return r.Value;
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}
}
