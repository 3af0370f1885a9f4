// Stand-in for Clipper 6 (ClipperLib): the old polygon clipping/offsetting API, handing the work on to Clipper2 (Clipper2Lib).
using System;
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
    public enum ClipType
    {
        ctIntersection,
        ctUnion,
        ctDifference
    }

    public enum PolyType
    {
        ptSubject,
        ptClip
    }

    public enum PolyFillType
    {
        pftEvenOdd
    }

    public enum JoinType
    {
        jtRound
    }

    public enum EndType
    {
        etClosedPolygon
    }

    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(double x, double y)
        {
            X = (long)x;
            Y = (long)y;
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ")";
        }
    }

    /// <summary>
    /// Boolean operations on closed integer polygons. Subject and clip paths are gathered, then
    /// Execute clears the solution and fills it with the result.
    /// </summary>
    public class Clipper
    {
        private readonly Clipper64 clipper = new Clipper64();

        /// <summary>
        /// InitOptions is ignored here. In Clipper 6 it sets options such as reversed or strictly
        /// simple output.
        /// </summary>
        public Clipper(int InitOptions = 0)
        {
        }

        public bool AddPaths(List<List<IntPoint>> ppg, PolyType polyType, bool closed)
        {
            Paths64 paths = PathConversion.ToPaths64(ppg);
            if (paths.Count == 0)
            {
                return false;
            }
            if (polyType == PolyType.ptClip)
            {
                if (!closed)
                {
                    // Clipper 6 throws its own ClipperException for an open clip path; this stub
                    // throws ArgumentException.
                    throw new ArgumentException("Clip paths must be closed.");
                }
                clipper.AddClip(paths);
            }
            else if (closed)
            {
                clipper.AddSubject(paths);
            }
            else
            {
                clipper.AddOpenSubject(paths);
            }
            return true;
        }

        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType FillType = PolyFillType.pftEvenOdd)
        {
            Clipper2Lib.ClipType type;
            switch (clipType)
            {
                case ClipType.ctIntersection:
                    type = Clipper2Lib.ClipType.Intersection;
                    break;
                case ClipType.ctUnion:
                    type = Clipper2Lib.ClipType.Union;
                    break;
                default:
                    type = Clipper2Lib.ClipType.Difference;
                    break;
            }
            Paths64 result = new Paths64();
            // FillType is ignored and the fill rule is always even-odd, where Clipper 6 applies
            // the fill type it is given.
            bool succeeded = clipper.Execute(type, FillRule.EvenOdd, result);
            solution.Clear();
            PathConversion.AddPaths(result, solution);
            return succeeded;
        }
    }

    /// <summary>
    /// Grows (positive delta) or shrinks (negative delta) closed polygons, in path units.
    /// </summary>
    public class ClipperOffset
    {
        private readonly Clipper2Lib.ClipperOffset offset;

        public ClipperOffset(double miterLimit = 2, double arcTolerance = 0.25)
        {
            offset = new Clipper2Lib.ClipperOffset(miterLimit, arcTolerance);
        }

        public void AddPaths(List<List<IntPoint>> paths, JoinType joinType, EndType endType)
        {
            offset.AddPaths(PathConversion.ToPaths64(paths), Clipper2Lib.JoinType.Round, Clipper2Lib.EndType.Polygon);
        }

        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            Paths64 result = new Paths64();
            offset.Execute(delta, result);
            // A null solution gets a new list here, where Clipper 6 would throw when it clears it.
            if (solution == null)
            {
                solution = new List<List<IntPoint>>();
            }
            solution.Clear();
            PathConversion.AddPaths(result, solution);
        }
    }

    internal static class PathConversion
    {
        internal static Paths64 ToPaths64(List<List<IntPoint>> paths)
        {
            Paths64 result = new Paths64(paths.Count);
            foreach (List<IntPoint> path in paths)
            {
                Path64 converted = new Path64(path.Count);
                foreach (IntPoint point in path)
                {
                    converted.Add(new Point64(point.X, point.Y));
                }
                result.Add(converted);
            }
            return result;
        }

        internal static void AddPaths(Paths64 paths, List<List<IntPoint>> target)
        {
            foreach (Path64 path in paths)
            {
                List<IntPoint> converted = new List<IntPoint>(path.Count);
                foreach (Point64 point in path)
                {
                    IntPoint intPoint;
                    intPoint.X = point.X;
                    intPoint.Y = point.Y;
                    converted.Add(intPoint);
                }
                target.Add(converted);
            }
        }
    }
}
