// Stand-in for the outside MetaTech.Library: only the members that PrilaNo.Diagnostics calls.
namespace MetaTech.Library
{
    /// <summary>
    /// Arithmetic on T for generic code, which cannot apply operators to a type parameter.
    /// </summary>
    public interface ICalculator<T>
    {
        T Zero { get; }
        T Add(T a, T b);
        T DivByInt(T a, int n);
        T Max(T a, T b);
        T Min(T a, T b);
        T MultByInt(T a, int n);
        T Parse(string text);
    }
}
