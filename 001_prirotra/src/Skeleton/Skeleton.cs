// SKELETON: temporary, see the other files of this folder.
namespace prirotra
{
	static class Skeleton
	{
		public static System.NotImplementedException Missing() { return new System.NotImplementedException("skeleton member"); }
	}
}
