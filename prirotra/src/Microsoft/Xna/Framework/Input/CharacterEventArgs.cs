/*
 * Holds a character and a packed integer, and decodes a count and single-bit flags from that
 * integer on each read.
 */
using System;

namespace Microsoft.Xna.Framework.Input
{
    public class CharacterEventArgs : EventArgs
    {
        private readonly char character;
        private readonly int lParam;

        public CharacterEventArgs(char character, int lParam)
        {
            this.character = character;
            this.lParam = lParam;
        }

        public char Character
        {
            get { return character; }
        }

        public int Param
        {
            get { return lParam; }
        }

        public int RepeatCount
        {
            // Uses only the low 16 bits, so 0x00010003 gives 3.
            get { return lParam & 0xffff; }
        }

        public bool ExtendedKey
        {
            get { return (lParam & (1 << 24)) > 0; }
        }

        public bool AltPressed
        {
            get { return (lParam & (1 << 29)) > 0; }
        }

        public bool PreviousState
        {
            get { return (lParam & (1 << 30)) > 0; }
        }

        public bool TransitionState
        {
            // Bit 31 is the int sign bit, so a set bit masks to a negative value; that is why this
            // tests != 0 rather than > 0.
            get { return (lParam & (1 << 31)) != 0; }
        }
    }
}
