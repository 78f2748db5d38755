// Stand-in for the Daikon Forge GUI library (DFGUI): dfList<T> (the library's pooled list, here a
// plain List<T>) and dfRectExtensions (rectangle helpers).
using System;
using System.Collections.Generic;
using UnityEngine;

public class dfList<T> : List<T>
{
    public dfList<T> Where(Func<T, bool> predicate)
    {
        dfList<T> result = new dfList<T>();
        foreach (T item in this)
        {
            if (predicate(item))
            {
                result.Add(item);
            }
        }
        return result;
    }
}

public static class dfRectExtensions
{
    // True when the two rectangles share some area (touching edges do not count).
    public static bool Intersects(this Rect a, Rect b)
    {
        return a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax;
    }
}
