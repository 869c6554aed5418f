using System.Collections.Generic;
using System.Linq;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class BasketConfigDataHelper
    {
        public BasketImportDataList Local_BasketImportDataList { get; } = new BasketImportDataList();
    }

    /// <summary>Imported rows' custom data by order number (nothing of this version adds to it).</summary>
    public class BasketImportDataList : List<BasketImportData>
    {
        public BasketImportData GetDataByEntrustNo(string entrustNo)
        {
            return this.FirstOrDefault(d => d.EntrustNo == entrustNo);
        }
    }

    public class BasketImportData
    {
        public string EntrustNo { get; set; }

        public string CustomData { get; set; }

        public int RecCount { get; set; }

        public string CallModel { get; set; }
    }
}
