using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace prirotra.Tools
{
    public static class Enums
    {
        /// <summary>
        /// The value's [Description] text, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : field.GetCustomAttribute<DescriptionAttribute>();
            return description == null ? value.ToString() : description.Description;
        }

        /// <summary>
        /// The single-bit members of a flags enum in declaration order, without None and without
        /// combinations such as NSEW; names holds each one's description.
        /// </summary>
        public static void GetCleanFlagInfo(Type enumType, out int[] values, out object[] names)
        {
            var vals = new List<int>();
            var descs = new List<object>();
            foreach (Enum e in Enum.GetValues(enumType))
            {
                int v = (int)Convert.ToInt64(e);
                if (v == 0 || (v & (v - 1)) != 0 || vals.Contains(v))
                    continue;
                vals.Add(v);
                descs.Add(e.GetDescription());
            }
            values = vals.ToArray();
            names = descs.ToArray();
        }
    }
}
