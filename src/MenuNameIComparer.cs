/*
 * Orders menus by name ignoring case, so "Options" and "options" compare equal.
 */
using System;
using System.Collections.Generic;

public class MenuNameIComparer : IComparer<Menu>
{
    public int Compare(Menu x, Menu y)
    {
        return string.Compare(x.name, y.name, StringComparison.OrdinalIgnoreCase);
    }
}
