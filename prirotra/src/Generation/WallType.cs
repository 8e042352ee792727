/*
 * Classifies wall pieces as horizontal, vertical or corner; with no access modifier the enum is
 * internal.
 */
namespace prirotra.Generation
{
    enum WallType{
		Horizontal,
		Vertical,
		Corner
    }
}
