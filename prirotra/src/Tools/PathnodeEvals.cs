/*
 * Signature that computes a float from a pair of Pathnode instances.
 */
namespace prirotra.Tools
{
    public delegate float PathnodeEval(Pathnode a, Pathnode b);
}
