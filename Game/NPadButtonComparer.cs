/*
 * Equality comparer for nn.hid.NpadButton values: equal under ==, hashed by their int value.
 */
using System.Collections;
using System.Collections.Generic;

public struct NPadButtonComparer : IEqualityComparer<nn.hid.NpadButton>
{
    public bool Equals(nn.hid.NpadButton x, nn.hid.NpadButton y)
    {
        return x == y;
    }

    public int GetHashCode(nn.hid.NpadButton obj)
    {
        return (int)obj;
    }
}
