using System.Collections.Generic;
using Microsoft.Win32;
using Microsoft.Xna.Framework;

namespace prirotra
{
	/// <summary>
	/// Keeps every RegVar of the program and the registry key they live in. Variables made
	/// before the game exists keep their defaults until its Component arrives with the key; a
	/// variable changed before then keeps the change and writes it.
	/// </summary>
	public static class RegVarMaster
	{
		static readonly List<RegVar> vars = new List<RegVar>();
		static RegistryKey key;

		internal static void Register(RegVar var)
		{
			vars.Add(var);
			if (key != null)
				var.Load(key);
		}

		static void setKey(RegistryKey regKey)
		{
			key = regKey;
			foreach (var var in vars)
			{
				if (var.Dirty)
					var.Save(key);
				else
					var.Load(key);
			}
		}

		/// <summary>
		/// Writes the variables changed since the last save.
		/// </summary>
		static void save()
		{
			if (key == null)
				return;
			foreach (var var in vars)
				if (var.Dirty)
					var.Save(key);
		}

		/// <summary>
		/// GameBase adds it in its constructor, after RegKey is set. It saves changes once per
		/// update and when the game exits.
		/// </summary>
		public class Component : GameComponent
		{
			public Component(Game game) : base(game)
			{
				setKey(((GameBase)game).RegKey);
				game.Exiting += (sender, e) => save();
			}

			public override void Update(GameTime gameTime)
			{
				save();
				base.Update(gameTime);
			}
		}
	}
}
