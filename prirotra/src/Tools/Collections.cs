using System;
using System.Collections;

namespace prirotra.Tools
{
    public static class Collections
    {
        /// <summary>
        /// False for null or empty.
        /// </summary>
        public static bool HasItems(IEnumerable items)
        {
            if (items == null)
                return false;
            var e = items.GetEnumerator();
            bool any = e.MoveNext();
            (e as IDisposable)?.Dispose();
            return any;
        }

        /// <summary>
        /// Resizes the array to size, keeping the items that fit and setting every new slot to
        /// fill. A null array becomes a new one filled throughout.
        /// </summary>
        public static void ResizeSet<T>(ref T[] array, int size, T fill)
        {
            int old = array == null ? 0 : array.Length;
            Array.Resize(ref array, size);
            for (int i = old; i < size; i++)
                array[i] = fill;
        }
    }
}
