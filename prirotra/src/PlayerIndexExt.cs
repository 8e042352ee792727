namespace prirotra
{
	/// <summary>
	/// An input source: One to Four are the gamepads, numbered like XNA's PlayerIndex (0 to 3);
	/// Keyboard is keyboard and mouse; All is every source at once; None is no source.
	/// </summary>
	public enum PlayerIndexExt
	{
		One,
		Two,
		Three,
		Four,
		Keyboard,
		All,
		None,
	}
}
