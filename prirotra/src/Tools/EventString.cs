/*
 * String callbacks that receive, produce or map a string, or map it to a string array.
 */
using System;

namespace prirotra.Tools
{
    public delegate void StringEvent(String str);
    public delegate string EventString();
    public delegate string StringEventString(string str);
    public delegate string[] StringEventStringArray(string str);
}
