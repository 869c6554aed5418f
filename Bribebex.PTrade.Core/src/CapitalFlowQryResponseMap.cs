/*
 * Maps capital flow records to CSV columns with Chinese headers, translating the currency code
 * through SystemDictionaryHelper and filling a missing serial number from other fields.
 */
using System.Linq.Expressions;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public class CapitalFlowQryResponseMap : CsvHelper.Configuration.ClassMap<CapitalFlowQryResponse>
    {
        public CapitalFlowQryResponseMap()
        {
            Map(m => m.FundAccount).Name("资金账号");
            Map(m => m.BusinessDate).Name("发生日期");
            Map(m => m.SerialNo).Name("流水号").ConvertUsing(m => GetDefaultSerialNo(m));
            Map(m => m.BusinessTime).Name("发生时间");
            Map(m => m.BusinessFlag).Name("业务标志");
            Map(m => m.BusinessName).Name("业务标志名称");
            Map(m => m.MoneyType).Name("币种类别").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1101, m.MoneyType));
            Map(m => m.OccurBalance).Name("发生金额");
            Map(m => m.PostBalance).Name("发生后余额");
            Map(m => m.AssetProp).Name("资产属性");
            Map(m => m.AccountCode).Name("账户资产编号");
        }


        /// <summary>
        /// Returns SerialNo when it is set; if it is null or empty, joins BusinessTime,
        /// BusinessFlag and PostBalance with '&amp;', so time 93015, flag 4001 and balance 1000.5
        /// give "93015&amp;4001&amp;1000.5".
        /// </summary>
        private string GetDefaultSerialNo(CapitalFlowQryResponse capitalFlow)
        {
            if (string.IsNullOrEmpty(capitalFlow.SerialNo))
            {
                return string.Format("{0}&{1}&{2}",
                    capitalFlow.BusinessTime, capitalFlow.BusinessFlag, capitalFlow.PostBalance);
            }

            return capitalFlow.SerialNo;
        }
    }

}
