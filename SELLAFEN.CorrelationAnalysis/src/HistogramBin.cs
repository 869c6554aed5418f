/*
 * Pairs a text label with a double value, with no validation.
 */
using System;

namespace SELLAFEN.CorrelationAnalysis
{
    public class HistogramBin
    {
        public String Label { get; set; }
        public double Value { get; set; }
    }
}
