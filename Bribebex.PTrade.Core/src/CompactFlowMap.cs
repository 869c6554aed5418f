/*
 * Maps margin compact flow query records to CSV columns, one Chinese header per property, with no
 * conversions, defaults or constants. None of the columns is marked Optional, so each header is
 * expected when reading. When writing, the columns follow the order of the Map calls.
 */
using System.Linq.Expressions;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class CompactFlowMap : CsvHelper.Configuration.ClassMap<MarginCompactFlowQryResponse>
    {
        public CompactFlowMap()
        {
            // Header text is matched literally against the file's header row on read, so changing
            // a string here changes which column binds to the property.
            Map(m => m.FundAccount).Name("资金账号");
            Map(m => m.OpenDate).Name("合约开始日期");
            Map(m => m.CompactId).Name("合约编号");
            Map(m => m.CompactType).Name("合约类别");
            Map(m => m.CompactStatus).Name("合约状态");
            Map(m => m.MoneyType).Name("币种类别");
            Map(m => m.ExchangeType).Name("证券市场");
            Map(m => m.StockCode).Name("证券代码");
            Map(m => m.StockAccount).Name("证券账号");
            Map(m => m.CrdtRatio).Name("保证金比率");
            Map(m => m.EntrustPrice).Name("委托价格");
            Map(m => m.EntrustAmount).Name("委托数量");
            Map(m => m.EntrustBalance).Name("委托金额");
            Map(m => m.EntrustFrozenBalance).Name("委托冻结金额");
            Map(m => m.WithdrawAmount).Name("撤单数量");
            Map(m => m.PostponeEndDate).Name("续签到期日期");
            Map(m => m.CashgroupNo).Name("头寸编号");
            Map(m => m.CompactInterest).Name("合约利息金额");
            Map(m => m.RepaidAmount).Name("已还数量");
            Map(m => m.RepaidBalance).Name("已还金额");
            Map(m => m.RepaidInterest).Name("已还利息");
            Map(m => m.TodayRepaidAmount).Name("当日偿还数量");
            Map(m => m.TodayRepaidBalance).Name("当日偿还金额");
        }
    }
}
