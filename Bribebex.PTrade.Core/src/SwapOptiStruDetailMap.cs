/*
 * Maps the structure-detail columns of an option contract CSV onto the response fields by exact
 * header name. The columns cover barriers, participation rates, and knock-in and knock-out terms.
 * No mapping is Optional or converted, so every header must appear and each cell is parsed
 * straight into its member's type.
 */
using CsvHelper.Configuration;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class SwapOptiStruDetailMap : ClassMap<SwapOptiStruDetailQryResponse>
    {
        public SwapOptiStruDetailMap()
        {
            Map(m => m.ContractId).Name("合约编号");
            Map(m => m.ClientId).Name("客户编号");
            Map(m => m.MoneyType).Name("计价货币");
            Map(m => m.CompactBalance).Name("合约名义本金额");
            Map(m => m.OptionsTypeName).Name("期权类型名称");
            Map(m => m.StockCode).Name("标的代码");
            Map(m => m.BeginPrice).Name("期初价格");
            Map(m => m.StartDate).Name("交易起始日");
            Map(m => m.EndDate).Name("交易到期日");
            Map(m => m.TradeUnit).Name("交易编号");
            Map(m => m.CallPut).Name("期权结构");
            // The header text includes the percent sign and must match the file character for
            // character.
            Map(m => m.StrikePrice).Name("行权价格%");
            Map(m => m.PortfolioWeight).Name("参与率");
            Map(m => m.CallableTriggeredBarrierLevel).Name("自动赎回价格");
            Map(m => m.KiBarrierLevel).Name("敲入价格");
            Map(m => m.CallStrikePrice).Name("敲入前行权价格");
            Map(m => m.CallCap).Name("敲入前封顶收益率");
            Map(m => m.CallLeverageRatio).Name("敲入前上涨参与率");
            Map(m => m.UpperLeverageRatio).Name("敲入后上涨参与率");
            Map(m => m.LowerLeverageRatio).Name("敲入后下跌参与率");
            Map(m => m.Haski).Name("是否已敲入");
            Map(m => m.KoObservDateNext).Name("下期敲出观察日");
            Map(m => m.UpperBarrierNextLevel).Name("下期敲出价格");
            // These headers use half-width parentheses, unlike the full-width ones in the entrust
            // map; header matching is exact, so the two forms are not interchangeable.
            Map(m => m.KoRebateNextAnn).Name("下期敲出票息(年化)");
            Map(m => m.KoRebateNextAbs).Name("下期敲出票息(绝对)");
            Map(m => m.KoEnhanceStrike).Name("线性增强行权价");
            Map(m => m.KoEnhanceCoefficient).Name("线性增强参与率");
            Map(m => m.LizardOutNextObsdate).Name("下期避险观察日");
            Map(m => m.LizardOutBarrierLevel).Name("下期避险价格");
            Map(m => m.LzdKoRebateRate).Name("下期避险票息(年化)");
            Map(m => m.LzdKoRebateRateNextObsDate).Name("下期避险票息(绝对)");
            Map(m => m.PutLeverageRatio).Name("下跌参与率");
            Map(m => m.PrincipalProtectedFloor).Name("最大亏损比例");
            Map(m => m.KoObservDateList).Name("敲出观察日列表");
        }
    }
}
