/*
 * Delegates that either create an nSection from an nPortal or test an nPortal.
 */
using System.Linq;
using Microsoft.Xna.Framework;

namespace prirotra.Tools
{
    public delegate nSection NodeCreation(nPortal from);
    public delegate bool NodeCheck(nPortal from);
}
