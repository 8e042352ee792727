using System.Collections.Generic;

namespace prirotra.Tools
{
    /// <summary>
    /// Keeps pushed objects for reuse. Fetch hands out a kept one, or a new one when none is left;
    /// a reused object keeps the values it had, so the caller sets what it needs.
    /// </summary>
    public class Pool<T> where T : new()
    {
        private Stack<T> items = new Stack<T>();

        public T Fetch()
        {
            return items.Count > 0 ? items.Pop() : new T();
        }

        public void Push(T item)
        {
            items.Push(item);
        }
    }
}
