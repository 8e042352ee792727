/*
 * Holds an ordered list of children and re-lays them out after each addition. Enumeration walks
 * only the children added through this class's Add.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using prirotra.Tools;

namespace prirotra.InterfaceOld
{
    public class ArrangedBox : JElement, IEnumerable
    {
        public ArrangementType Arrangement;
        public List<JElement> ArrangedChildren = new List<JElement>();
        public int Padding = 4;
        public int BorderPadding = 16;

        public ArrangedBox()
            : base()
        {

        }
        /// <summary>
        /// Records the element, attaches it as a child, then calls ArrangeChildren with the current
        /// Arrangement, Padding and BorderPadding. Editing those fields later has no effect until
        /// the next Add.
        /// </summary>
        public void Add(JElement element)
        {
            ArrangedChildren.Add(element);
            Add(element, -1);
            ArrangeChildren(Arrangement, Padding, BorderPadding, 0, 0);
        }
        /// <summary>
        /// Elements attached with the base Add(element, -1) do not appear here.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return ArrangedChildren.GetEnumerator();
        }
    }
}
