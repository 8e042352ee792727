using System;

namespace prirotra.Tools
{
	/// <summary>
	/// Reference string object
	/// </summary>
	public class RefString
	{
		/// <summary>
		/// Class wrapper, so several holders share one string slot and see it reassigned.
		/// </summary>
		public String String;

		public RefString()
		{
			// default constructor
		}

		public RefString(String text)
		{
			String = text;
		}
	}
}
