using System;

namespace Bribebex.PBOXFAST.BaseUI
{
    /// <summary>
    /// Marks a member of a view model that its view binds to.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class WPFBindAttribute : Attribute
    {
    }
}
