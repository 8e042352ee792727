namespace prirotra
{
	public static class PlayerIndexExtended
	{
		/// <summary>
		/// True for One to Four.
		/// </summary>
		public static bool IsGamepad(PlayerIndexExt index)
		{
			return index >= PlayerIndexExt.One && index <= PlayerIndexExt.Four;
		}
	}
}
