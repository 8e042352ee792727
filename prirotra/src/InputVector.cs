namespace prirotra
{
	/// <summary>
	/// Two-axis inputs. WASD is the keyboard's, with y pointing down the screen. DPad is a
	/// gamepad's: its directional pad, or its left thumbstick while the pad is not pressed, with y
	/// pointing up as XNA's thumbsticks do.
	/// </summary>
	public enum InputVector
	{
		WASD,
		DPad,
	}
}
