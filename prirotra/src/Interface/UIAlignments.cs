/*
 * Horizontal and vertical alignment choices, each with a centred option between its two edges.
 */
namespace prirotra.Interface
{
	public enum HAlign
	{
		Left,
		Center,
		Right,
	}
	public enum VAlign
	{
		Top,
		Center,
		Bottom,
	}
}
