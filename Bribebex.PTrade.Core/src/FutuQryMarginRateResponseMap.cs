/*
 * Maps FutuQryMarginRateResponse records to CSV columns with Chinese headers, copying most fields
 * and building the account code from AccountCode and AssetNo.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;


namespace Bribebex.PTrade.Core {
    public class FutuQryMarginRateResponseMap : ClassMap<FutuQryMarginRateResponse> {
        public FutuQryMarginRateResponseMap() {
            this.Map(m => m.FundAccount).Name("资金账号");
            this.Map(m => m.AccountCode).Name("账户资产编号")
                .ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));
            this.Map(m => m.ExchangeType).Name("交易市场");
            this.Map(m => m.ContractCode).Name("证券代码");
            this.Map(m => m.LongMarginRatio).Name("多头保证金比例");
            this.Map(m => m.ShortMarginRatio).Name("空头保证金比例");
            // The hedge flag column is always written as '0', whatever the record holds.
            this.Map(m => m.HedgeFlag).Name("投资类型").Constant('0');
        }
    }
}
