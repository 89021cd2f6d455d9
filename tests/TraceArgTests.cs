/*
 * Checks that a TraceArg converted to TraceHlp2.TraceArg and back keeps its name, value and
 * measuring unit.
 */
using MetaTech.Library;
using Xunit;

namespace PrilaNo.Diagnostics.Tests
{
    public class TraceArgTests
    {
        [Fact]
        public void TraceArgRoundTripsThroughBothConversions()
        {
            TraceArg arg = (TraceArg)(TraceHlp2.TraceArg)new TraceArg("Duration", 42, "ms");

            Assert.Equal("Duration", arg.Name);
            Assert.Equal(42, arg.Value);
            Assert.Equal("ms", arg.MeasuringUnit);
        }
    }
}
