/*
 * Keeps a float setting for RegVarMaster: setting Value to a different number marks it Dirty so
 * the next save writes it, and loading replaces it through Parse.
 */
using System.Globalization;

namespace prirotra
{
	/// <summary>
	/// A registry-backed float, stored as invariant-culture text.
	/// </summary>
	public class RegFloat : RegVar
	{
		float value;

		public RegFloat(string name, float defaultValue) : base(name)
		{
			value = defaultValue;
			RegVarMaster.Register(this);
		}

		public float Value
		{
			get { return value; }
			set
			{
				if (this.value == value)
					return;
				this.value = value;
				Dirty = true;
			}
		}

		protected override void Parse(object stored)
		{
			float f;
			// An int from the registry is taken as a whole number; text that fails invariant
			// parsing leaves the current value.
			if (stored is int)
				value = (int)stored;
			else if (float.TryParse(stored.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				value = f;
		}

		protected override string Format()
		{
			return value.ToString("R", CultureInfo.InvariantCulture);
		}

		public static implicit operator float(RegFloat r)
		{
			return r.Value;
		}

		public override string ToString()
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
