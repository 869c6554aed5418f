using System;

namespace Bribebex.PBOXFAST.Strategy
{
    /// <summary>
    ///     最小值特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MinValueAttribute : Attribute
    {
        /// <summary>
        ///     构造
        /// </summary>
        /// <param name="minValue"></param>
        public MinValueAttribute(double minValue)
        {
            MinValue = minValue;
        }

        /// <summary>Gets or sets the minimum value.</summary>
        /// <value>The minimum value.</value>
        public double MinValue { get; set; }
    }

    /// <summary>
    ///     参数特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ParameterAttribute : Attribute
    {
        public InputType InputType { get; set; }

        /// <summary>Initializes a new instance of the <see cref="ParameterAttribute" /> class.</summary>
        public ParameterAttribute()
        {
        }
    }

    /// <summary>
    ///     提示特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TooltipAttribute : Attribute
    {
        /// <summary>
        ///     构造
        /// </summary>
        /// <param name="tooltip"></param>
        public TooltipAttribute(string tooltip)
        {
            Tooltip = tooltip;
        }

        /// <summary>Gets or sets the tooltip.</summary>
        /// <value>The tooltip.</value>
        public string Tooltip { get; set; }
    }

    /// <summary>
    ///     是否可见特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class VisibilityAttribute : Attribute
    {
        /// <summary>Initializes a new instance of the <see cref="VisibilityAttribute" /> class.</summary>
        public VisibilityAttribute(string isVisibility)
        {
            VisibilityValue = isVisibility;
        }

        public string VisibilityValue { get; set; }
    }


    [AttributeUsage(AttributeTargets.Property)]
    public class VisibilityParameterAttribute : Attribute
    {
        /// <summary>Initializes a new instance of the <see cref="VisibilityParameterAttribute" /> class.</summary>
        public VisibilityParameterAttribute(string visibilityParameter)
        {
            VisibilityParameter = visibilityParameter;
        }

        public string VisibilityParameter { get; set; }
    }
}
