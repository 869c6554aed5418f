/*
 * Replaces NaN and both infinities with zero, and returns every finite value, including negative
 * zero, unchanged.
 */
namespace NumericUtilities{
/// <summary>
/// NoInlining keeps this method as its own call instead of copying it into callers.
/// </summary>
internal static class DoubleExtensions{    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
public static double ToFiniteOrZero(this double a){if (double.IsNaN(a) || double.IsInfinity(a)) {return 0d;}return a;
}}}
