using System.Collections.Generic;

namespace QUABERIX.Component.Quote
{
    public static partial class UserContext
    {
        private static readonly MarketInfoDataOper _marketInfoDataOper = new MarketInfoDataOper();

        /// <summary>登录启动行情时设入的行情板块</summary>
        public static MarketInfoDataOper MarketInfoDataOper
        {
            get { return _marketInfoDataOper; }
        }
    }

    /// <summary>
    /// 行情板块表：每组若干板块（板块名、板块代码与行情类别）。
    /// </summary>
    public class MarketInfoDataOper
    {
        public List<List<MarketInfoKey>> MarketInfoDataList { get; private set; }

        public void SetMarketInfoDataList(List<List<MarketInfoKey>> marketInfoDataList)
        {
            MarketInfoDataList = marketInfoDataList;
        }
    }
}
