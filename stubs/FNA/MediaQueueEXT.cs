// Stands in for XNA/FNA's public MediaQueue.Count: MonoGame 3.8 has the property but keeps it
// internal, so it is read by reflection.
using System.Reflection;

namespace Microsoft.Xna.Framework.Media
{
	public static class MediaQueueEXT
	{
		static readonly PropertyInfo count = typeof(MediaQueue).GetProperty("Count", BindingFlags.NonPublic | BindingFlags.Instance);

		extension(MediaQueue queue)
		{
			public int Count
			{
				get { return (int)count.GetValue(queue); }
			}
		}
	}
}
