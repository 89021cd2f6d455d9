using System.Diagnostics;

namespace PrilaNo.Diagnostics
{
    /// <summary>
    /// Wall-clock timer of one call for MethodMeasurer: Reset, Start, Stop and Elapsed.
    /// </summary>
    public class SafeStopwatch : Stopwatch
    {
    }
}
