/*
 * Loads each compiled asset under the content root once and serves it by path. When constructed,
 * the nested game component stores itself and the game's ContentManager in static fields. Its
 * LoadContent then builds a 1x1 white Pixel texture and fills LoadedAssets with each .xnb, keyed
 * by lowercase relative path with backslashes and no extension. Get must run after that component
 * exists, and finds only assets already loaded.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace prirotra
{
	public static class Data
	{
		public class XnaInstance : DrawableGameComponent
		{
			public XnaInstance(Game game)
				: base(game)
			{
				instance = this;
				Content = this.Game.Content;
			}

			protected override void LoadContent()
			{
				LoadAllContentDirectory(Content);

				base.LoadContent();
			}
			
		}
		private static XnaInstance instance;

		public static Dictionary<string, Object> LoadedAssets = new Dictionary<string, object>();

		private static ContentManager contentField;

        public static ContentManager Content {
            get { return contentField; }            
            private set {contentField = value; }
        }
			
        
        private static Texture2D pixel;

        public static Texture2D Pixel {
            get { return pixel; }            
            private set {pixel = value; }
        }

		public static T Get<T>(string path) where T : class
		{
            if (Data.instance == null)
            {
                throw new Exception("No Xen Instance has been created yet.");
            }

			// Normalizes the path to the stored key form, e.g. "Fonts/Default" becomes
			// "fonts\default".
			path = path.ToLower().Replace('/', '\\');
			Object resource;

			if (LoadedAssets.TryGetValue(path, out resource))
			{
				// The runtime type must equal T exactly, so asking for a base type of the stored
				// asset throws.
				if (typeof(T) == resource.GetType())
					return resource as T;
				else
					throw new Exception("Different type than requested. Requested " + typeof(T) + " for asset path " + path);
			}
			else
			{
				throw new Exception("Unknown asset path " + path);
			}
		}

		public static void LoadAllContentDirectory(ContentManager content)
		{
			Pixel = new Texture2D(instance.Game.GraphicsDevice, 1, 1);
			Pixel.SetData(new Color[1] { Color.White });

			// Only compiled assets: the content folder also holds data files read straight from disk.
			var files = Directory.GetFiles(content.RootDirectory, "*.xnb", SearchOption.AllDirectories);

			LoadFilesFromArray(files, content);


		}

		public static void LoadFilesFromArray(string[] files, ContentManager content)
		{
			var rootLength = content.RootDirectory + Path.DirectorySeparatorChar;

			foreach (var file in files)
			{
				// E.g. root "Content" and file "Content/Fonts/default.xnb" give
				// "Fonts/default.xnb", and removing the four-character extension leaves
				// "Fonts/default".
				var key = file.Substring(file.IndexOf(rootLength) + rootLength.Length);
				key = key.Remove(key.LastIndexOf('.'), 4);
				// Loaded by the file's own name (file names are case-sensitive here), kept under the
				// lowercase backslash key that Get looks up.
				var value = content.Load<object>(key);
				key = key.ToLower().Replace(Path.DirectorySeparatorChar, '\\');

				// Keys that differ only in case map to one entry, and the later file overwrites
				// the earlier one.
				LoadedAssets[key] = value;
			}
		}




	}
}
