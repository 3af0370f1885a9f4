using UnityEngine;
using Newtonsoft.Json.Linq;
using ClipperLib;

using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Results are rebuilt from sampled points only. Every returned shape has straight edges and
/// default closed and resolution settings.
/// </summary>
public class BezierUtilities
{
    /// <summary>
    /// Clipper works on integers, so coordinates are scaled and detail below 0.001 is lost, e.g.
    /// 1.2344 becomes 1234 and comes back as 1.234.
    /// </summary>
    public const float POINT_MULTIPLIER = 1000f;

    #region UNION STATIC
    public static IEnumerable<BezierShape> CombineShapes(IEnumerable<BezierShape> subjectShapes,
                                                               IEnumerable<BezierShape> clipShapes) {
        List<List<IntPoint>> resultingPaths = new List<List<IntPoint>>();
        Clipper clipper = CreateClipper(subjectShapes, clipShapes);
        clipper.Execute(ClipType.ctUnion, resultingPaths);
        // Lazily projected: each enumeration of the result creates new BezierShape instances.
        return resultingPaths.Select(s => new BezierShape(ConvertToVectorArray(s))); 
    }

    public static IEnumerable<BezierShape> SubtractShapes(IEnumerable<BezierShape> subjectShapes,
                                                                IEnumerable<BezierShape> clipShapes) {
        List<List<IntPoint>> resultingPaths = new List<List<IntPoint>>();
        Clipper clipper = CreateClipper(subjectShapes, clipShapes);
        clipper.Execute(ClipType.ctDifference, resultingPaths);
        return resultingPaths.Select(s => new BezierShape(ConvertToVectorArray(s))); 
    }

    public static IEnumerable<BezierShape> IntersectShapes(IEnumerable<BezierShape> subjectShapes,
                                                                 IEnumerable<BezierShape> clipShapes) {
        List<List<IntPoint>> resultingPaths = new List<List<IntPoint>>();
        Clipper clipper = CreateClipper(subjectShapes, clipShapes);
        clipper.Execute(ClipType.ctIntersection, resultingPaths);
        return resultingPaths.Select(s => new BezierShape(ConvertToVectorArray(s))); 
    }

    public static IEnumerable<BezierShape> OffsetShapes(IEnumerable<BezierShape> shapes, float offset) {
        List<List<IntPoint>> resultingPaths = new List<List<IntPoint>>();
        ClipperOffset clipper = new ClipperOffset();
        // Every input is offset as a closed polygon regardless of its Closed flag. Round joins
        // give rounded corners.
        clipper.AddPaths(shapes.Select(s => ConvertToIntList(s.GetShapePoints())).ToList(), 
            JoinType.jtRound, EndType.etClosedPolygon);
        // The offset is in world units: 0.25 becomes 250 Clipper units. A positive value grows
        // shapes, a negative one shrinks them.
        clipper.Execute(ref resultingPaths, (int)(offset * POINT_MULTIPLIER));
        return resultingPaths.Select(s => new BezierShape(ConvertToVectorArray(s))); 
    }

    /// <summary>
    /// Creates a clipper object from the specified list of shapes
    /// </summary>
    /// <param name="subjectShapes">Shapes to use as the subject (left) of the operation</param>
    /// <param name="clipShapes">Shapes to use as the clipping (right) of the operation</param>
    private static Clipper CreateClipper(IEnumerable<BezierShape> subjectShapes,
                                         IEnumerable<BezierShape> clipShapes) {
        Clipper clipper = new Clipper();
        // The final true marks the paths as closed.
        clipper.AddPaths(
            subjectShapes.Select(s => ConvertToIntList(s.GetShapePoints())).ToList(), 
            PolyType.ptSubject,
            true
        );
        clipper.AddPaths(
            clipShapes.Select(s => ConvertToIntList(s.GetShapePoints())).ToList(), 
            PolyType.ptClip,
            true
        );

        return clipper;
    }

    /// <summary>
    /// Converts the vector 2 points into clipper USIS points.
    /// </summary>
    /// <param name="points">IEnumerable of Vector2 points to convert</param>
    /// <returns>List of IntPoints which represent the passed Vector2s.</returns>
    private static List<IntPoint> ConvertToIntList(IEnumerable<Vector2> points) {
        return points.Select(p => new IntPoint(p.x * POINT_MULTIPLIER, p.y * POINT_MULTIPLIER)).ToList(); 
    }

    /// <summary>
    /// Converts the points to an array of Vector2s.
    /// </summary>
    /// <param name="points">Points to convert to an array of Vector2 points.</param> 
    /// <returns>An array of Vector2 points whose coordinates match the Vector2s</returns>
    private static Vector2[] ConvertToVectorArray(IEnumerable<IntPoint> points) {
        return points.Select(p => new Vector2(p.X / POINT_MULTIPLIER, p.Y / POINT_MULTIPLIER)).ToArray(); 
    }
    #endregion
    
    /// <summary>
    /// Returns the point in the shape points closest to a given position, within the threshold distance.
    /// </summary>
    /// <param name="shapePoints">Shape points</param>
    /// <param name="position">Position to check the distance to</param>
    /// <param name="thresholdDistance">Maximum distance a point may be from the position</param>
    /// <returns></returns>
    public static Vector2? GetClosestShapePoint(IEnumerable<Vector2> shapePoints, Vector2 position,
                                                float thresholdDistance) {
        // The distance must be strictly below the threshold. The cast makes "no match" return null
        // rather than Vector2.zero.
        return shapePoints.Where(p => Vector2.Distance(p, position) < thresholdDistance)
                          .OrderBy(p => Vector2.Distance(p, position)).Cast<Vector2?>().FirstOrDefault();
    }

    /// <summary>
    /// Returns the distance from the first point in the path to the path point.
    /// </summary>
    public static float GetPointPathDistance(IEnumerable<Vector2> shapePoints, Vector2 pathPoint) {
        float distance = 0;
        Vector2? last = null;
        foreach(Vector2 point in shapePoints) {
            if(last == null) 
                last = point;
            else {
                distance += Vector2.Distance(point, last.Value);
                last = point;
            }
            // Gives 0 when the first point matches and -1 when no point matches.
            if(point == pathPoint) return distance;
        }

        return -1;
    }
}
