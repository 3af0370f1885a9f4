/*
 * Equality comparer for nn.hid.NpadId values: equal under ==, hashed by their int value.
 */
using System.Collections;
using System.Collections.Generic;

public class NpadIdComparer : IEqualityComparer<nn.hid.NpadId>
{
    public bool Equals(nn.hid.NpadId x, nn.hid.NpadId y)
    {
        return x == y;
    }

    public int GetHashCode(nn.hid.NpadId obj)
    {
        return (int)obj;
    }
}
