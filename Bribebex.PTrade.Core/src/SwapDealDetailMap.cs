/*
 * Maps SwapDealDetailQryResponse properties, which are the strike, knock-in, participation-rate
 * and currency fields of a swap deal, to Chinese CSV headers. Every column is a straight property
 * copy with no conversion.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class SwapDealDetailMap : ClassMap<SwapDealDetailQryResponse>
    {
        public SwapDealDetailMap()
        {
            // When reading, the header text has to match the file exactly, because CsvHelper binds
            // these columns by name.
            Map(m => m.ContractId).Name("合约编号");
            Map(m => m.ClientId).Name("客户编号");
            Map(m => m.TradeUnit).Name("交易编号");
            Map(m => m.StartDate).Name("交易起始日");
            Map(m => m.EndDate).Name("交易到期日");
            Map(m => m.StockCode).Name("标的代码");
            Map(m => m.ApplyPrice).Name("行权价格");
            Map(m => m.BeginPrice).Name("期初价格");
            Map(m => m.CompactBalance).Name("合约名义本金额");
            Map(m => m.OptionsAmount).Name("含权期权份数");
            Map(m => m.OptionsType).Name("期权类型");
            // Upper-case members such as COILSTRIKE are used as declared on the response type, so
            // renaming them there breaks these lambdas at compile time.
            Map(m => m.COILSTRIKE).Name("敲入后行权价格");
            Map(m => m.ProductApplyPrice).Name("产品行权价格");
            Map(m => m.KIBARRIER).Name("敲入价格");
            Map(m => m.CALLCAP).Name("敲入前封顶价格");
            Map(m => m.CALLLEVERAGERATIO).Name("敲入前上涨参与率");
            Map(m => m.UPPERLEVERAGERATIO).Name("敲入后上涨参与率");
            Map(m => m.LOWERLEVERAGERATIO).Name("敲入后下跌参与率");
            Map(m => m.HASKI).Name("是否已敲入");
            Map(m => m.ProductBeginPrice).Name("产品期初价格");
            Map(m => m.MoneyType).Name("计价货币");
            Map(m => m.SettleMoneyType).Name("结算货币");
            Map(m => m.Rate).Name("参考汇率");
        }
    }
}
