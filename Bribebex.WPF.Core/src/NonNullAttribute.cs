using System;

namespace Bribebex.WPF.Core
{
    /// <summary>
    /// Marks a parameter that must not be null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class NonNullAttribute : Attribute
    {
    }
}
