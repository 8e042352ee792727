/*
 * Binary save contract, paired with a delegate that rebuilds an object from a BinaryReader.
 */
using System.IO;

namespace prirotra.Tools
{
    public interface ISavable
    {
        void Save(BinaryWriter msg);
    }
    public delegate ISavable ISavableCtor(BinaryReader msg);
}
