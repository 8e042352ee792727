/*
 * Two random source choices, Random or Flux.
 */
namespace prirotra
{
    public enum RndType
    {
        Random,
        Flux
    }
}
