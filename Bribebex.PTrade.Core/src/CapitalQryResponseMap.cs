/*
 * Maps account capital query records to CSV columns with Chinese headers. Unlike the bond entrust
 * map, no column is Optional, and only the account code and the frozen balance get special
 * handling.
 */
using System.Linq.Expressions;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class CapitalQryResponseMap : CsvHelper.Configuration.ClassMap<CapitalQryResponse>
    {
        public CapitalQryResponseMap()
        {
            Map(m => m.FundAccount).Name("资金账号");
            // The written account code appends AssetNo after an underscore when both values are
            // present, so "A1" and "02" give "A1_02"; ClassMapHelper.GetAccountCode handles empty
            // inputs.
            Map(m => m.AccountCode).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));
            Map(m => m.CurrentBalance).Name("当前余额");
            Map(m => m.EnableBalance).Name("可用资金");
            Map(m => m.FetchBalance).Name("可取资金");
            Map(m => m.AssetBalance).Name("总资产");
            Map(m => m.FundBalance).Name("总资金余额");
            Map(m => m.HkEnableBalance).Name("港股通可用资金");
            Map(m => m.ProdMarketValue).Name("多金融产品市值");
            Map(m => m.MarketValue).Name("证券市值");
            Map(m => m.NetAsset).Name("净资产");
            Map(m => m.CashAsset).Name("现金资产");
            // A blank frozen amount reads as 0.
            Map(m => m.FrozenBalance).Name("冻结金额").Default(0);
            Map(m => m.AssetProp).Name("资产属性");
            Map(m => m.MoneyType).Name("币种类别");
            Map(m => m.UncomeBalance).Name("在途金额");
            Map(m => m.UnFrozenBalance).Name("解冻资金");
            Map(m => m.FrozenBailBalance).Name("占用保证金");
            Map(m => m.EnableBailBalance).Name("可用保证金");
            Map(m => m.RepoBalance).Name("逆回购成交金额");
        }
    }
}
