/*
 * Marks a property with a unit string held in Unit; only properties can carry it.
 */
using System;

namespace Bribebex.PTrade.Stock.Advance.Attributes
{
    [AttributeUsage(System.AttributeTargets.Property)]
    public class UnitAttribute : System.Attribute
    {
        public UnitAttribute(string unit)
        {
            Unit = unit;
        }

        public string Unit { get; set; }
    }
}
