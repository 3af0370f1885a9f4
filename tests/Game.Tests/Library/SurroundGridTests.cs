/*
 * Checks SurroundGridHandler built with 1 and 10, which the asserts show as the 3×3 ring of
 * 10-unit cells around a position, each reported with its lower-left corner. Moving one cell to
 * the right adds only the new column and removes only the column left behind.
 */
using System.Collections.Generic;
using System.Linq;
using DaltaFen.Maths;
using DaltaFen.Utilities;
using UnityEngine;
using Xunit;

namespace Game.Tests.Library
{
    // SurroundGrid
    public class SurroundGridTests
    {
        [Fact]
        public void MovingIntoTheNextCellAddsTheCellsAheadAndRemovesThoseBehind()
        {
            UnityEngine.EngineLoop.Reset();
            var added = new Dictionary<Point, Vector2>();
            var removed = new List<Point>();
            var handler = new SurroundGridHandler(1, 10, (point, corner) => added[point] = corner, point => removed.Add(point));

            // (5, 5) lies in cell (0, 0), so cells -1 to 1 on both axes are added. Cell (-1, -1)
            // has corner (-10, -10).
            handler.UpdateGrid(new Vector2(5, 5));
            Assert.Equal(9, added.Count);
            Assert.Equal(new Vector2(-10, -10), added[new Point(-1, -1)]);
            Assert.Empty(removed);

            added.Clear();
            // (15, 5) lies in cell (1, 0): column 2 comes in and column -1 goes out, three cells
            // each.
            handler.UpdateGrid(new Vector2(15, 5));
            Assert.Equal(new[] { -1, 0, 1 }, added.Keys.Where(p => p.x == 2).Select(p => p.y).OrderBy(y => y));
            Assert.Equal(3, added.Count);
            Assert.Equal(new[] { -1, 0, 1 }, removed.Where(p => p.x == -1).Select(p => p.y).OrderBy(y => y));
            Assert.Equal(3, removed.Count);
        }
    }
}
