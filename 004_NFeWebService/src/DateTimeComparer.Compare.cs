/*
 * Orders boxed DateTime values, earlier first, for untyped comparers.
 */
using System;

internal partial class DateTimeComparer
{
    public int Compare(object x, object y)
    {
        return DateTime.Compare((DateTime)x, (DateTime)y);
    }
}
