using System;
using System.Collections.Generic;
using DaltaFen.Maths;
using UnityEngine;

namespace DaltaFen.Utilities
{
    /// <summary>
    /// Reports cells entering and leaving the surround square as the position moves. pointAdded
    /// receives the cell's corner in world units, cell * cellSize.
    /// </summary>
    public class SurroundGridHandler
    {
        public SurroundGrid SurroundGrid { get; private set; }
        private Action<Point, Vector2> pointAdded;
        private Action<Point> pointRemoved;

        private HashSet<Point> activePoints = new HashSet<Point>();
        private HashSet<Point> removeList = new HashSet<Point>();
        private float cellSize;

        public SurroundGridHandler(int extendDistance, float cellSize, Action<Point, Vector2> pointAdded, Action<Point> pointRemoved)
        {
            this.SurroundGrid = new SurroundGrid(extendDistance, cellSize);
            this.pointAdded = pointAdded;
            this.pointRemoved = pointRemoved;
            this.cellSize = cellSize;
        }

        /// <summary>
        /// The previous square is merged into activePoints before recomputing, so a cell is
        /// reported added only if it was not in the last square. On the first call every cell is
        /// reported.
        /// </summary>
        public void UpdateGrid(Vector2 position)
        {
            //Update the surround points.
            foreach (Point point in SurroundGrid.SurroundPoints)
            {
                //Add the point if it's not active already.
                if (!activePoints.Contains(point))
                    activePoints.Add(point);
            }

            SurroundGrid.UpdateSurroundPoints(position);

            //Check if there are newly activated points.
            foreach (Point point in SurroundGrid.SurroundPoints)
            {
                //Ignore points that are already active.
                if (!activePoints.Contains(point))
                {
                    // Example: cell (2, -3) with cellSize 10 gives (20, -30).
                    pointAdded.Invoke(point, new Vector2(point.x * cellSize, point.y * cellSize));
                }
            }

            //Check if there are points to remove.
            foreach (Point point in activePoints)
            {
                if (!SurroundGrid.SurroundPoints.Contains(point))
                {
                    // Removal is deferred because activePoints cannot be modified while it is
                    // being enumerated.
                    removeList.Add(point);
                    pointRemoved.Invoke(point);
                }                    
            }

            //Remove the points that are no longer within the surround distance.
            foreach (Point point in removeList)
                activePoints.Remove(point);
            removeList.Clear();
        }
    }
}
