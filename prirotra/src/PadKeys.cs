namespace prirotra
{
	/// <summary>
	/// Gamepad buttons as keys; the thumbstick directions are down while the stick is pushed that
	/// way.
	/// </summary>
	public enum PadKeys
	{
		A,
		B,
		X,
		Y,
		Start,
		Back,
		DPadUp,
		DPadDown,
		DPadLeft,
		DPadRight,
		LeftThumbstickUp,
		LeftThumbstickDown,
		LeftThumbstickLeft,
		LeftThumbstickRight,
		RightThumbstickUp,
		RightThumbstickDown,
		RightThumbstickLeft,
		RightThumbstickRight,
	}
}
