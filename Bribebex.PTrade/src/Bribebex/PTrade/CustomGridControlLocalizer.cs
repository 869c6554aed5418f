/*
 * Replaces the DevExpress grid's built-in UI strings with the entries of an embedded resource set
 * chosen by the current UI culture. Each GridControlStringId is looked up by its enum member name,
 * and only the names found there are added to the string table.
 */
namespace Bribebex.PTrade
{
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Grid;
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Resources;

    public class CustomGridControlLocalizer : GridControlLocalizer
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void PopulateStringTable()
        {
            // The resource base name embeds the current UI culture name, e.g.
            // "Bribebex.PTrade.Strings.CustomGridControlResX_de-DE", so each culture needs its own
            // embedded resource set.
            ResourceManager resourceManager = new ResourceManager("Bribebex.PTrade.Strings.CustomGridControlResX_" + CultureInfo.CurrentUICulture.Name, typeof(CustomGridControlLocalizer).Assembly);
            // Lookups are case-sensitive, so resource keys must match the enum member names letter
            // for letter.
            resourceManager.IgnoreCase = false;
            var q = from GridControlStringId id in Enum.GetValues(typeof(GridControlStringId)) select new { Id = id, Value = resourceManager.GetString(id.ToString()) };
            foreach (var item in q)
            {
                // A null value means the resource set has no entry for this id, so nothing is
                // added for it.
                if (item.Value == null)
                {
                    continue;
                }
                this.AddString(item.Id, item.Value);
            }
            // This is called only after the foreach, because the query is lazy and every GetString
            // call happens during enumeration.
            resourceManager.ReleaseAllResources();
        }
    }
}
