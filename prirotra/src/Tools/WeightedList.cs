using System.Collections.Generic;

namespace prirotra.Tools
{
    /// <summary>
    /// Items with their weights (Add(item, weight)); RandomElement picks an item with a chance
    /// in proportion to its weight.
    /// </summary>
    public class WeightedList<T> : Dictionary<T, float>
    {
        public T RandomElement()
        {
            float total = 0;
            foreach (var w in Values)
                total += w;

            float pick = Rnd.Float(total);
            T last = default(T);
            foreach (var pair in this)
            {
                last = pair.Key;
                if (pick < pair.Value)
                    return pair.Key;
                pick -= pair.Value;
            }
            // Rounding can leave pick just above the sum; the last item takes it.
            return last;
        }
    }
}
