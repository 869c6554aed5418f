/*
 * Lays out the Futu commission-rate query as CSV columns. Each member is written as is under its
 * header name, except AccountCode, which ClassMapHelper.GetAccountCode produces from AccountCode
 * and AssetNo.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 佣金查询(富途版)-Map
    /// </summary>
    public class FutuQryCommissionRateResponseMap : ClassMap<FutuQryCommissionRateResponse>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public FutuQryCommissionRateResponseMap()
        {
            Map(m => m.FundAccount).Name("资金账号");
            // The helper's result replaces the record's AccountCode in the output, so the stored
            // value alone does not decide this column.
            Map(m => m.AccountCode).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));
            Map(m => m.ExchangeType).Name("交易市场");
            Map(m => m.FutureKind).Name("期货品种");
            Map(m => m.StockType).Name("证券类型");
            Map(m => m.EntrustBS).Name("交易方向");
            Map(m => m.FuturesDirection).Name("开平仓方向");
            Map(m => m.FeeType).Name("费用类别");
            Map(m => m.FeeCalcType).Name("计费方式");
            Map(m => m.FeeRatio).Name("费率");
            Map(m => m.FeeRatioShort).Name("短期费率");
        }
    }
}
