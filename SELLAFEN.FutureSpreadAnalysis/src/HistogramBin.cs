/*
 * Holds a text label and a double value as plain auto-properties, with no validation and no change
 * notification.
 */
using System.Runtime.CompilerServices;
namespace SELLAFEN.FutureSpreadAnalysis;

public class HistogramBin
{
    public string Label { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

    public double Value { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }
}
