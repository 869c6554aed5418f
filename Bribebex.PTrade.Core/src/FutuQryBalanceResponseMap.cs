/*
 * Lays out the Futu balance query as CSV columns. AccountCode is built by
 * ClassMapHelper.GetAccountCode from AccountCode and AssetNo, and the cash-asset column is filled
 * by GetCashAsset. Six balance and market-value columns are written as a constant 0 regardless of
 * the record.
 */
using CsvHelper.Configuration;
using Bribebex.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 资金查询(富途版)-Map
    /// </summary>
    public class FutuQryBalanceResponseMap : ClassMap<FutuQryBalanceResponse>
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public FutuQryBalanceResponseMap()
        {
            Map(m => m.FundAccount).Name("资金账号");
            Map(m => m.AccountCode).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));
            Map(m => m.TotalBalance).Name("当前余额");
            Map(m => m.TotalAsset).Name("可用资金");
            Map(m => m.FetchBalance).Name("可取资金").Constant(0);
            Map(m => m.AssetBalance).Name("总资产").Constant(0);
            Map(m => m.FundBalance).Name("总资金余额").Constant(0);
            Map(m => m.HkEnableBalance).Name("港股通可用资金").Constant(0);
            Map(m => m.ProdMarketValue).Name("多金融产品市值").Constant(0);
            Map(m => m.MarketValue).Name("证券市值").Constant(0);
            Map(m => m.NetAsset).Name("净资产");
            // CashAsset is taken from TotalAsset, the same member that is written under the
            // available-funds header, so both columns carry the same value.
            Map(m => m.CashAsset).Name("现金资产").ConvertUsing(m => GetCashAsset(m));
            Map(m => m.FrozenBalance).Name("冻结金额").Default(0);
            Map(m => m.AssetProp).Name("资产属性");
            Map(m => m.MoneyType).Name("币种类别");
            Map(m => m.UncomeBalance).Name("在途金额");
            Map(m => m.UnfrozenBalance).Name("解冻资金");
            Map(m => m.FrozenBailBalance).Name("占用保证金");
            Map(m => m.EnableBailBalance).Name("可用保证金");
            Map(m => m.RepoBalance).Name("逆回购成交金额");
        }


        /// <summary>
        /// 计算现金资产
        /// </summary>
        public string GetCashAsset(FutuQryBalanceResponse info)
        {
            // Converts TotalAsset to text with ToString under the current culture's number format,
            // so 1500.5 would be written as "1500.5"; the record's own CashAsset is never read.
            return info.TotalAsset.ToString();
        }
    }
}
