/*
 * Marks a property with tooltip text held in Tooltip; only properties can carry this attribute.
 */
using System;

namespace Bribebex.PTrade.Stock.Advance.Attributes
{
    [AttributeUsage(System.AttributeTargets.Property)]
    public class TooltipAttribute : System.Attribute
    {
        public TooltipAttribute(string tooltip)
        {
            Tooltip = tooltip;
        }

        public string Tooltip { get; set; }
    }
}
