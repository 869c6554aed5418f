/*
 * Marks a property with a lower bound held as a double in MinValue; properties only.
 */
using System;


namespace Bribebex.PTrade.Stock.Advance.Attributes
{
    [AttributeUsage(System.AttributeTargets.Property)]
    public class MinValueAttribute : System.Attribute
    {
        public MinValueAttribute(double minValue)
        {
            MinValue = minValue;
        }

        public double MinValue { get; set; }
    }
}
