// Stand-in (as LicenseServiceEx.cs): the current licence lists no purchased function.
using System.Collections.Generic;

namespace HSCloud.Ptrade.Component.LicenseEx
{
    public partial class LicenseInfoEx
    {
        /// <summary>Ids of the functions the licence has purchased: none, since no licence server is reached.</summary>
        public IList<string> BuyedLicenses(bool refresh)
        {
            return new List<string>();
        }
    }
}
