using System;

namespace DaltaFen.Maths
{
    /// <summary>
    /// An integer grid coordinate. Two points are equal when both coordinates are, so points serve
    /// as keys of sets and lists.
    /// </summary>
    [Serializable]
    public struct Point : IEquatable<Point>
    {
        public int x;
        public int y;

        public Point(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public bool Equals(Point other)
        {
            return x == other.x && y == other.y;
        }

        public override bool Equals(object obj)
        {
            return obj is Point && Equals((Point)obj);
        }

        public override int GetHashCode()
        {
            return (x * 397) ^ y;
        }
    }
}
