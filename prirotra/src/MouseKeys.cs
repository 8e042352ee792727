namespace prirotra
{
	/// <summary>
	/// Mouse buttons as keys. Back is the first side button; ScrollUp and ScrollDown are down in
	/// a frame in which the wheel turned that way.
	/// </summary>
	public enum MouseKeys
	{
		Left,
		Right,
		Middle,
		Back,
		ScrollUp,
		ScrollDown,
	}
}
