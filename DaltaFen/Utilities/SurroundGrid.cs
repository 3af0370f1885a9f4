/*
 * Lists the square block of grid cells within extendDistance of the cell containing a position,
 * replacing the previous list on each update.
 */
using System.Collections.Generic;
using DaltaFen.Maths;
using UnityEngine;

namespace DaltaFen.Utilities
{
    public class SurroundGrid
    {   
        private int extendDistance;
        private float cellSize;

        /// <summary>
        /// Returns the live list, which each UpdateSurroundPoints call clears and refills.
        /// </summary>
        public List<Point> SurroundPoints
        {
            get { return surroundPoints; }
        }

        private List<Point> surroundPoints = new List<Point>();

        public SurroundGrid(int extendDistance, float cellSize)
        {
            this.extendDistance = extendDistance;
            this.cellSize = cellSize;
        }

        public void UpdateSurroundPoints(Vector2 position)
        {
            //Find the cell that that position is in.
            Point point = new Point(Mathf.FloorToInt(position.x / cellSize), Mathf.FloorToInt(position.y / cellSize));

            //Calculate the surround points of this cell.
            surroundPoints.Clear();
            // Position (-0.5, 2.5) with cellSize 1 floors to cell (-1, 2). An extendDistance of 1
            // then gives x from -2 to 0 and y from 1 to 3, nine points; in general there are
            // (2d+1) squared.
            for (int x = point.x - extendDistance; x <= point.x + extendDistance; x++)
                for (int y = point.y - extendDistance; y <= point.y + extendDistance; y++)
                {
                    surroundPoints.Add(new Point(x, y));
                }
        }

    }
}
