/*
 * Orders elements by DisplayName using culture-sensitive String.Compare, for sorting the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class ElementComparer : IComparer<Element>
{
    public int Compare(Element x, Element y)
    {
        return String.Compare(x.DisplayName, y.DisplayName);
    }
}
