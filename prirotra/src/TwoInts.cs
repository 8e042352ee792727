/*
 * A mutable pair of integers with public fields, set by the constructor.
 */
namespace prirotra
{
    public class TwoInts
    {
        public int One;

        public int Two;

        public TwoInts(int one, int two)
        {
            One = one;
            Two = two;
        }
    }
}
