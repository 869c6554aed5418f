/*
 * Marks a property with an enable flag held in IsEnable; only properties can carry it.
 */
using System;

namespace Bribebex.PTrade.Stock.Advance.Attributes
{
    [AttributeUsage(System.AttributeTargets.Property)]
    public class IsEnableAttribute : System.Attribute
    {
        public IsEnableAttribute(bool isEnable)
        {
            IsEnable = isEnable;
        }

        public bool IsEnable { get; set; }
    }
}
