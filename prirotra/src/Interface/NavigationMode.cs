/*
 * Navigation choice between traversing items and using them instantly.
 */
namespace prirotra.Interface
{
	public enum NavigationMode
	{
		Traverse,
		InstantUse,	
	}
}
