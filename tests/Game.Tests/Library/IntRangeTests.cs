/*
 * Draws 200 values each way from the range 1 to 3. GetRand() never returns Max, while
 * GetRand(true) does. Missing a value by chance is unlikely: with three values, the chance that
 * one is never drawn is about (2/3)^200.
 */
using System.Collections.Generic;
using System.Linq;
using DaltaFen.Maths;
using Xunit;

namespace Game.Tests.Library
{
    // IntRange
    public class IntRangeTests
    {
        [Fact]
        public void RandomValuesStayInsideTheRange()
        {
            UnityEngine.EngineLoop.Reset();
            var range = new IntRange { Min = 1, Max = 3 };
            var exclusive = new HashSet<int>();
            var inclusive = new HashSet<int>();
            for (int i = 0; i < 200; i++)
            {
                exclusive.Add(range.GetRand());
                inclusive.Add(range.GetRand(true));
            }

            Assert.Equal(new[] { 1, 2 }, exclusive.OrderBy(v => v));
            Assert.Equal(new[] { 1, 2, 3 }, inclusive.OrderBy(v => v));
            // When Min equals Max, an inclusive draw can only return that value.
            Assert.Equal(4, new IntRange { Min = 4, Max = 4 }.GetRand(true));
        }
    }
}
