/*
 * Exposes both random sources an owner holds: a RandomFlux and a System.Random.
 */
using System;

namespace prirotra
{
    public interface IRndAttributeOwner
    {
        prirotra.Tools.RandomFlux Flux { get; }
        Random Random { get; }
    }
}
