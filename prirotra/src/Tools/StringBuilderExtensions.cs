/*
 * Joins any number of strings with string.Concat and appends them to the builder in one call.
 */
using System.Text;

namespace prirotra.Tools
{
    public static class StringBuilderExtensions
    {
        public static void Append(this StringBuilder str, params string[] strings)
        {
            str.Append(string.Concat(strings));
        }
    }
}
