/*
 * Describes the CSV columns for option asset query records, binding members to headers in order. A
 * few columns are derived from other members or fixed, so their output does not come from the
 * member named in the Map call.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class OptionQryAssetResponseMap : ClassMap<OptionQryAssetResponse>
    {
        public OptionQryAssetResponseMap()
        {
            Map(m => m.FundAccount, true).Name("资金账号");
            Map(m => m.AccountCode, true).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));
            Map(m => m.FundAsset, true).Name("当前余额");
            Map(m => m.EnableBalance, true).Name("可用资金");
            Map(m => m.FetchBalance, true).Name("可取资金");
            Map(m => m.TotalAsset, true).Name("总资产");
            // Both this column and AssetBalance below take their text from TotalAsset, not from
            // FundBalance or AssetBalance.
            Map(m => m.FundBalance, true).Name("总资金余额").ConvertUsing(m => m.TotalAsset.ToString());
            // This column and the next two carry the constant 0 whatever the record holds.
            Map(m => m.HkEnableBalance, true).Name("港股通可用资金").Constant(0d);
            Map(m => m.ProdMarketValue, true).Name("多金融产品市值").Constant(0d);
            Map(m => m.MarketValue, true).Name("证券市值").Constant(0d);
            Map(m => m.NetAsset, true).Name("净资产");
            Map(m => m.AssetBalance, true).Name("现金资产").ConvertUsing(m => m.TotalAsset.ToString());
            // Default(0d) gives FrozenBalance a fallback value of 0 instead of leaving the field
            // empty.
            Map(m => m.FrozenBalance, true).Name("冻结金额").Default(0d);
            Map(m => m.AssetProp, true).Name("资产属性");
            Map(m => m.MoneyType, true).Name("币种类别");
            Map(m => m.UncomeBalance, true).Name("在途金额");
            Map(m => m.UnfrozenBalance, true).Name("解冻资金");
            Map(m => m.FrozenBailBalance, true).Name("占用保证金");
            Map(m => m.EnableBailBalance, true).Name("可用保证金");
            Map(m => m.RepoBalance, true).Name("逆回购成交金额");
        }
    }
}
