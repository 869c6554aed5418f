using System;

namespace SELLAFEN
{
    /// <summary>Marks a property that a module's copy of an object does not take over.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class CloneIgnoreAttribute : Attribute
    {
    }
}
