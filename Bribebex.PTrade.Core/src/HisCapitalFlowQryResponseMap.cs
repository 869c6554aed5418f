/*
 * Maps historical capital flow records field for field to Chinese-headed CSV columns, with no
 * conversions or constants.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;


namespace Bribebex.PTrade.Core {
    public class HisCapitalFlowQryResponseMap : ClassMap<HisCapitalFlowQryResponse> {
        public HisCapitalFlowQryResponseMap() {
            this.Map(m => m.InitDate).Name("业务日期");
            this.Map(m => m.BusinessFlag).Name("业务标志");
            this.Map(m => m.BusinessName).Name("业务名称");
            this.Map(m => m.OccurBalance).Name("发生金额");
            this.Map(m => m.PostBalance).Name("后资金额");
            this.Map(m => m.MoneyType).Name("币种类别");
        }
    }
}
