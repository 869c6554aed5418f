using System.Collections.Generic;
using HSCloud.Ptrade.Component.LicenseEx;

namespace Bribebex.PTrade.Stock
{
    /// <summary>Purchased functions of the program's current licence (internal, so that
    /// `License.` in parts that reference this one still names Bribebex.License).</summary>
    internal static class License
    {
        public static IList<string> BuyedLicenses(bool refresh)
        {
            return LicenseServiceEx.CurrentLicense.BuyedLicenses(refresh);
        }
    }
}
