/*
 * Named trace value with an optional measuring unit, which the two-argument constructor leaves
 * null. The explicit conversions to and from TraceHlp2.TraceArg each build a new instance carrying
 * the same name, value and unit.
 */
using MetaTech.Library;

namespace PrilaNo.Diagnostics
{
    /// <summary>
    /// Именованный аргумент трейса (значение с единицей измерения)
    /// </summary>
    public class TraceArg
    {
        public readonly string MeasuringUnit;
        public readonly string Name;
        public readonly object Value;

        public TraceArg(string name, object value) : this(name, value, null) { }

        public TraceArg(string name, object value, string measuringUnit)
        {
            Name = name;
            Value = value;
            MeasuringUnit = measuringUnit;
        }

        public static explicit operator TraceArg(TraceHlp2.TraceArg tArg)
        {
            return new TraceArg(tArg.Name, tArg.Value, tArg.MeasuringUnit);
        }

        public static explicit operator TraceHlp2.TraceArg(TraceArg tArg)
        {
            return new TraceHlp2.TraceArg(tArg.Name, tArg.Value, tArg.MeasuringUnit);
        }
    }
}
