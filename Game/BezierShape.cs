using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// Each edge runs from a line point to the next one and is shaped by the Second handle of its start
/// point and the First handle of its end point. When closed, the last point also joins back to
/// point 0.
/// </summary>
[Serializable]
public class BezierShape
{
    public enum ControlPointType {
        First = 0, Second = 1, Both = 2
    }

    #region INSTANCE PROPERTIES
    [SerializeField]
    private List<Vector2> linePoints = new List<Vector2>();
    /// <summary>
    /// Invariant: controlPoints.Count == 2 * linePoints.Count. Entry 0 holds the Second handle of
    /// point 0. Entries 2i-1 and 2i hold the First and Second handles of point i for i &gt;= 1. The
    /// last entry holds the First handle of point 0.
    /// </summary>
    [SerializeField]
    private List<Vector2> controlPoints = new List<Vector2>();

    /// <summary>
    /// Spacing in world units between samples on a curved edge, not a sample count.
    /// </summary>
    [SerializeField]
    private float resolution = 0.5f;
    [SerializeField]
    private bool closed = true;
    #endregion

    #region INITIALIZATION
    public BezierShape() {}

    /// <summary>
    /// Initializes a basic shape by instantiating points. The edges of the shape are straight by default.
    /// </summary>
    /// <param name="points">A list of points in the shape</param>
    public BezierShape(params Vector2[] points) {
        // Each added point starts with both handles on itself, so every edge of a shape built this
        // way is straight.
        foreach(Vector2 vert in points) {
            this.AddPoint(vert);
        }
    }
    #endregion

    #region INSTANCE GETTER/SETTERS
    public int PointsCount
    {
        get { return this.linePoints.Count; }
    }

    public ReadOnlyCollection<Vector2> LinePoints
    {
        get { return this.linePoints.AsReadOnly(); }
    }

    public ReadOnlyCollection<Vector2> ControlPoints
    {
        get { return this.controlPoints.AsReadOnly(); }
    }

    public float Resolution {
        get { return this.resolution; }
        set { this.resolution = value; }
    }

    public bool Closed {
        get { return this.closed; }
        set { this.closed = value; }
    }
    #endregion

    #region INSTANCE METHODS
    public BezierShape Clone() {
        BezierShape clone = new BezierShape();
        clone.linePoints = new List<Vector2>(this.linePoints);
        clone.controlPoints = new List<Vector2>(this.controlPoints);
        clone.resolution = this.resolution;
        clone.closed = this.closed;
        return clone;
    }

    public List<Vector2> GetShapePoints() {
        List<Vector2> points = new List<Vector2>();
        for(int i = 0; i < this.linePoints.Count; i++) {
            Vector2 current = linePoints[i];
            
            Vector2 next = (i >= this.linePoints.Count - 1) ? 
                this.linePoints[0] : this.linePoints[i + 1];
            
            // For the last point the edge wraps to point 0, whose First handle is the last list
            // entry.
            Vector2 first = GetControlPoints(i, ControlPointType.Second);
            Vector2 second = (i >= this.LinePoints.Count - 1) ?
                GetControlPoints(0, ControlPointType.First) :
                GetControlPoints(i + 1, ControlPointType.First);
            
            //Check if its a straight edge, if so, dont draw curve, just add point
            if(current == first && next == second) {
                // On a straight edge only the start point is emitted. The end point arrives as the
                // next edge's start, or through the closing segment.
                points.Add(current);   
                continue;
            }

            // A curved edge from the last point back to point 0 is skipped when open, but its
            // start point is still emitted unless the previous curve already ended on it.
            if(!closed && (i == this.linePoints.Count - 1)) {
                if(points.Count == 0 || points[points.Count - 1] != current) points.Add(current);
                break;
            }
            // Truncated, e.g. an edge 2.3 long at resolution 0.5 gives 4 samples at t = 0, 1/3,
            // 2/3, 1. An edge shorter than the resolution gives 0 samples and emits nothing.
            int steps = (int)(Vector2.Distance(current, next) / this.resolution);
            for(int j = 0; j < steps; j++) {
                // Both ends of the curve are included, so a point shared by two curved edges
                // appears twice. With steps == 1, InverseLerp(0, 0, 0) returns 0 and only the
                // start point is emitted.
                float t = Mathf.InverseLerp(0, steps - 1, j);
                points.Add(BezierCurve.GetBezierPoint(t, current, next, first, second));
            }
        }
        return points;
    }

    public IEnumerable<KeyValuePair<Vector2, Vector2>> GetLineSegments() {
        List<Vector2> points = this.GetShapePoints();
        for(int i = 0; i < points.Count - 1; i++) {
            yield return new KeyValuePair<Vector2, Vector2>(points[i], points[i + 1]);
        }

        // Closing segment from the last sample back to the first, present only for closed shapes.
        if(this.closed) 
            yield return new KeyValuePair<Vector2, Vector2>(
                points[points.Count - 1], points[0]
            );
    }

    public void AddPoint(Vector2 position) {
        linePoints.Add(position);
        if(controlPoints.Count == 0) {
            for(int i = 0; i < 2; i++) 
                controlPoints.Add(position);
        } else {
            // Inserting before the last entry keeps the First handle of point 0 at the end of the
            // list.
            for(int i = 0; i < 2; i++)
                controlPoints.Insert(controlPoints.Count - 1, position);
        }
    }

    public void AddPoint(Vector2 point, int index) {
        linePoints.Insert(index, point);

        // Point 0's handles sit at both ends of the list. The old handles are read first, moved
        // into point 1's slots, and the new point 0 gets handles on itself.
        if(index == 0) {
            Vector2 firstControl = this.GetControlPoints(0, ControlPointType.First);
            Vector2 secondControl = this.GetControlPoints(0, ControlPointType.Second);
            
            controlPoints.Insert(0, point);
            controlPoints.Insert(0, point);

            this.SetControlPoint(1, ControlPointType.First, firstControl);
            this.SetControlPoint(1, ControlPointType.Second, secondControl);

            this.SetControlPoint(0, ControlPointType.First, point);
            this.SetControlPoint(0, ControlPointType.Second, point);
        } else {
            // This also works for index == PointsCount. Both inserts land before the last entry,
            // so point 0's First handle stays last.
            this.controlPoints.Insert(index * 2 - 1, point);
            this.controlPoints.Insert(index * 2, point);
        }
    }

    public void RemovePoint(int index) {
        this.linePoints.RemoveAt(index);
        // Removes this point's First and Second handles. Expects index >= 1, because point 0's
        // handles are split between both ends of the list.
        this.controlPoints.RemoveRange(index * 2 - 1, 2);
    }

    public Vector2 GetLinePoint(int index) {
        return this.linePoints[index];
    }

    public void SetLinePoint(int index, Vector2 position) {
        this.linePoints[index] = position;
    }

    public Vector2 GetControlPoints(int index, ControlPointType type) {
        if(index == 0) { //Specific case where the control indexes are mismatched
            if(type == ControlPointType.First) 
                return controlPoints[controlPoints.Count - 1];
            else if(type == ControlPointType.Second)
                return controlPoints[0];
            else
                throw new ArgumentException("Canot use ControlPoinType.Both in getControlPoints");
        }

        if(type == ControlPointType.First) 
            return this.controlPoints[index * 2 - 1];
        else if(type == ControlPointType.Second)
            return this.controlPoints[index * 2];
        throw new ArgumentException("Canot use ControlPoinType.Both in getControlPoints");
    }

    public void SetControlPoint(int index, ControlPointType type, Vector2 position) {
        if(index == 0) {
            if(type == ControlPointType.First || type == ControlPointType.Both)
                controlPoints[controlPoints.Count - 1] = position;
            if(type == ControlPointType.Second || type == ControlPointType.Both)
                controlPoints[0] = position;
        } else {
            if(type == ControlPointType.First || type == ControlPointType.Both)
                controlPoints[index * 2 - 1] = position;
            if(type == ControlPointType.Second || type == ControlPointType.Both)
                controlPoints[index * 2] = position;
        }
    }

    
    /// <summary>
    /// Raw index into the handle list, using the layout described on controlPoints.
    /// </summary>
    public void SetControlPoint(int index, Vector2 position) {
        controlPoints[index] = position;
    }

    public void IncrementControlPoint(int index, ControlPointType type, Vector2 offset) {
        if(index == 0) {
            if(type == ControlPointType.First || type == ControlPointType.Both)
                controlPoints[controlPoints.Count - 1] += offset;
            if(type == ControlPointType.Second || type == ControlPointType.Both)
                controlPoints[0] += offset;
        } else {
            if(type == ControlPointType.First || type == ControlPointType.Both)
                controlPoints[index * 2 - 1] += offset;
            if(type == ControlPointType.Second || type == ControlPointType.Both)
                controlPoints[index * 2] += offset;
        }
    }

    public void ApplyGlobalOffset(Vector2 offset) {
        for(int i = 0; i < this.linePoints.Count; i++)
            this.linePoints[i] += offset;
        for(int i = 0; i < this.controlPoints.Count; i++)
            this.controlPoints[i] += offset;
    }

    /// <summary>
    /// Mirrors across the vertical line x = originX, e.g. originX 2 maps x 5 to -1. Handles are
    /// mirrored too, so curves keep their shape.
    /// </summary>
    public void FlipHorizontal(float originX) {
        for(int i = 0; i < this.linePoints.Count; i++) {
            Vector2 point = this.linePoints[i];
            point.x -= originX;
            point.x *= -1;
            point.x += originX;
            this.linePoints[i] = point;
        }
        for(int i = 0; i < this.controlPoints.Count; i++) {
            Vector2 point = this.controlPoints[i];
            point.x -= originX;
            point.x *= -1;
            point.x += originX;
            this.controlPoints[i] = point;
        }
    }

    /// <summary>
    /// Rotates this shape by the specified angle. This is done by multiplying each point containted within
    /// this shape by a rotation matrix.
    /// </summary>
    /// <param name="angle">Angle to rotate by, in degrees</param>
    public void Rotate(float angle) {
        // Rotates about the world origin, counterclockwise for positive angles with y up. To turn
        // a shape about its own center, offset it to the origin first.
        float rotation = angle * Mathf.Deg2Rad; //Convert to radians
        for(int i = 0; i < this.linePoints.Count; i++) {
            Vector2 point = this.linePoints[i];
            this.linePoints[i] = new Vector2(
                point.x * Mathf.Cos(rotation) - point.y * Mathf.Sin(rotation),
                point.y * Mathf.Cos(rotation) + point.x * Mathf.Sin(rotation)
            );
        }

        for(int i = 0; i < this.controlPoints.Count; i++) {
            Vector2 point = this.controlPoints[i];
            this.controlPoints[i] = new Vector2 (
                point.x * Mathf.Cos(rotation) - point.y * Mathf.Sin(rotation),
                point.y * Mathf.Cos(rotation) + point.x * Mathf.Sin(rotation)
            );
        }
    }

    /// <summary>
    /// Simplifes the current shape.
    /// </summary>
    /// <param name="thresholdArea">The minimum area threshold</param>
    /// <returns>The number of points removed</returns>
    public int Simplify(float thresholdArea) {
        int removed = 0;
        // Repeatedly drops the interior point whose triangle with its neighbours has the smallest
        // area, until that area exceeds the threshold or 3 points remain. Handles are ignored, and
        // every area is recomputed after each removal.
        while(this.LinePoints.Count > 3) {
            Dictionary<int, float> points = new Dictionary<int, float>();
            for(int i = 0; i < this.LinePoints.Count - 2; i++) {
                Vector2 p1 = this.LinePoints[i], p2 = this.LinePoints[i + 1], p3 = this.linePoints[i + 2];
                float area = Mathf.Abs((
                    p1.x * (p2.y - p3.y) + 
                    p2.x * (p3.y - p1.y) + 
                    p3.x * (p1.y - p2.y)
                ) / 2f);
                // Keyed by the middle index, so the first and last points are never removed. E.g.
                // (0,0),(1,0),(2,0) gives area 0 for index 1.
                points[i + 1] = area;
            }
            int minimumIndex = 0;
            float minimumPoint = float.MaxValue;
            foreach(KeyValuePair<int, float> point in points) {
                if(point.Value < minimumPoint) {
                    minimumPoint = point.Value;
                    minimumIndex = point.Key;
                }
            }
            // An area equal to the threshold is still removed.
            if(minimumPoint > thresholdArea) break;
            else {
                this.RemovePoint(minimumIndex);
                removed++;
            }
        }
        return removed;
    }

    /// <summary>
    /// Returns a copy of this shape, offset by the specified amount.
    /// </summary>
    /// <param name="offset">Amount to offset each point in the resulting shape by</param>
    /// <returns></returns>
    public BezierShape GetOffsetShape(Vector2 offset) {
        BezierShape result = new BezierShape();
        result.resolution = this.resolution;
        result.closed = this.closed;

        result.linePoints = this.linePoints.Select(p => p + offset).ToList();
        result.controlPoints = this.controlPoints.Select(p => p + offset).ToList();

        return result;
    }

    /// <summary>
    /// Returns a copy of this shape, scaled by the specified amount.
    /// </summary>
    /// <param name="scale">Amount to scale each dimension in each point in the 
    ///                     resulting shape by</param>
    /// <returns></returns>
    public BezierShape GetScaledShape(float scale) {
        BezierShape result = new BezierShape();
        // Resolution scales with the points, so each edge keeps its sample count: 2 / 0.5 and 4 /
        // 1 both give 4. Scaling is about the origin.
        result.resolution = this.resolution * scale;
        result.closed = this.closed;

        result.linePoints = this.linePoints.Select(p => p * scale).ToList();
        result.controlPoints = this.controlPoints.Select(p => p * scale).ToList();

        return result;
    }

    /// <summary>
    /// Checks if this shape fully contains another shape
    /// </summary>
    public bool Contains(BezierShape shape) {
        // When no edges cross, the other shape lies wholly inside or wholly outside, so testing
        // any one sample is enough. A shape with no samples gives false.
        return shape.GetShapePoints().Any(p => this.PointInsideShape(p)) && !this.Intersects(shape);
    }

    /// <summary>
    /// Checks if the point lies inside this shape
    /// </summary>
    public bool PointInsideShape(Vector2 point) {
        // Ray cast from a far-left point on the same row, where an odd number of crossings means
        // inside. Only meaningful for shapes to the right of x = -9999999. A segment counts only
        // when one end lies above the row and the other does not, so a shared vertex counts once.
        Vector2 start = new Vector2(-9999999f, point.y);
        int count = 0;
        foreach(KeyValuePair<Vector2, Vector2> segment in this.GetLineSegments()) {
            if((segment.Key.y > point.y) != (segment.Value.y > point.y) &&
                LinesIntersect(start, point, segment.Key, segment.Value))
                count++;
        }
        return count % 2 > 0;
    }

    /// <summary>
    /// Checks if this shape's edges intersects with the other
    /// </summary>
    public bool Intersects(BezierShape shape) {
        foreach(KeyValuePair<Vector2, Vector2> segment in this.GetLineSegments()) {
            foreach(KeyValuePair<Vector2, Vector2> other in shape.GetLineSegments()) {
                // Checks every segment pair. Segments that only touch at an endpoint count as
                // intersecting.
                if(LinesIntersect(segment.Key, segment.Value, other.Key, other.Value))
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts the intersctions of all of this shape's segments and the 
    /// specified line.
    /// </summary>
    public int IntersectionCounts(Vector2 p1, Vector2 p2) {
        int count = 0;
        foreach(KeyValuePair<Vector2, Vector2> segment in this.GetLineSegments()) {
            if(LinesIntersect(p1, p2, segment.Key, segment.Value))
                count++;
        }
        return count;
    }

    /// <summary>
    /// Calculate the Surface area of the polygon
    /// http://en.wikipedia.org/wiki/Polygon#Area_and_centroid
    /// </summary>
    public float SurfaceArea() {
        // Shoelace formula on the sampled points, so curved edges are approximated. It always
        // wraps to the first point. E.g. the unit square sums to 2, giving 1. No samples gives 0.
        Vector2[] points = this.GetShapePoints().ToArray();
        
        int i, j;
        float area = 0f;
        for(i = 0; i < points.Length; i++) {
            j = (i + 1) % points.Length;
            area += points[i].x * points[j].y;
            area -= points[i].y * points[j].x;
        }
        area /= 2f;
        return Mathf.Abs(area);
    }

    /// <summary>
    /// Calculate the perimiter of the polygon
    /// </summary>
    public float Perimeter() {
        // Includes the closing segment only when the shape is closed.
        return this.GetLineSegments().Sum(s => Vector2.Distance(s.Key, s.Value));
    }

    /// <summary>
    /// Centroid of a 2D cartesian polygon 
    /// http://en.wikipedia.org/wiki/Polygon#Centroid_of_a_polygon
    /// </summary>
    public Vector2 CenterPoint() {
        // Needs at least one sampled point. A zero-area shape makes signedArea 0 and the result
        // non-finite. E.g. the unit square gives signedArea 1 and centroid (0.5, 0.5).
        List<Vector2> points = this.GetShapePoints();
        Vector2 centroid = Vector2.zero;
        float signedArea = 0f;
        float x0 = 0f; // Current vertex X
        float y0 = 0f; // Current vertex Y
        float x1 = 0f; // Next vertex X
        float y1 = 0f; // Next vertex Y
        float a = 0f;  // Partial signed area
    
        // For all vertices except last
        int i = 0;
        for (i = 0; i < points.Count - 1; i++)
        {
            x0 = points[i].x;
            y0 = points[i].y;
            x1 = points[i + 1].x;
            y1 = points[i + 1].y;
            a = x0 * y1 - x1 * y0;
            signedArea += a;
            centroid.x += (x0 + x1) * a;
            centroid.y += (y0 + y1) * a;
        }
    
        // Do last vertex
        x0 = points[i].x;
        y0 = points[i].y;
        x1 = points[0].x;
        y1 = points[0].y;
        a = x0 * y1 - x1 * y0;
        signedArea += a;
        centroid.x += (x0 + x1) * a;
        centroid.y += (y0 + y1) * a;
        
        // The sign of the area cancels in the division, so either winding gives the same centroid.
        signedArea *= 0.5f;
        centroid.x /= (6.0f * signedArea);
        centroid.y /= (6.0f * signedArea);
        
        return centroid;
    }

    /// <summary>
    /// Returns true if the lines intersect, otherwise false.
    /// Compares the line p1-p2 with the line q1-q2
    /// </summary>
    private bool LinesIntersect(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2)
    {
        Vector2 r, s;
        r.x = p2.x - p1.x; r.y = p2.y - p1.y;
        s.x = q2.x - q1.x; s.y = q2.y - q1.y;
        float rxs, t, u;
        // Solves p1 + t*r = q1 + u*s. For parallel segments rxs is 0, so t and u become infinity
        // or NaN and fail the range test below.
        rxs = -s.x * r.y + r.x * s.y;
        t = (-r.y * (p1.x - q1.x) + r.x * (p1.y - q1.y)) / rxs;
        u = (s.x * (p1.y - q1.y) - s.y * (p1.x - q1.x)) / rxs;
        // The bounds are inclusive, so meeting at an endpoint counts.
        return (t >= 0.0f && t <= 1.0f && u >= 0.0f && u <= 1.0f) ? true : false;
    }
    #endregion
}
