/*
 * Lays out option deal records (OptionQryDealResponse) as CSV columns with Chinese headers. Most
 * raw code columns are paired with a second column that turns the same code into a readable name
 * through SystemDictionaryHelper, keyed by a dictionary number. Some columns are rebuilt from the
 * record on output, such as the account code joined with the asset number. Several other columns
 * are pinned to fixed values.
 */
using System;
using Bribebex.TradeApi;
using Newtonsoft.Json;
using Bribebex.Core;
using CsvHelper.Configuration;

namespace Bribebex.PTrade.Core
{
   public class OptionQryDealResponseMap : ClassMap<OptionQryDealResponse>
    {
        public OptionQryDealResponseMap()
        {
            Map(m => m.FundAccount, true).Name("资金账号");
            // Built from both AccountCode and AssetNo through ClassMapHelper, and AssetNo has no
            // column of its own in this map.
            Map(m => m.AccountCode, true).Name("账户资产编号").ConvertUsing(m => ClassMapHelper.GetAccountCode(m.AccountCode, m.AssetNo));
            Map(m => m.BusinessId, true).Name("成交编号");
            Map(m => m.EntrustNo, true).Name("委托编号");
            // Prefers OptionCode unless it is null, empty or a single space, in which case
            // StockCode is written: OptionCode " " with StockCode "X" gives "X".
            Map(m => m.StockCode, true).Name("证券代码").ConvertUsing(m => !string.IsNullOrEmpty(m.OptionCode) && m.OptionCode != " " ? m.OptionCode : m.StockCode);
            Map(m => m.EntrustProp, true).Name("委托属性（类型）");
            Map(m => m.EntrustPropTrans, true).Name("委托属性").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1200, m.EntrustProp));
            Map(m => m.EntrustType, true).Name("成交类型（类型）");
            Map(m => m.EntrustTypeTrans, true).Name("成交类型").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1202, m.EntrustType));
            Map(m => m.ExchangeType, true).Name("交易类别（类型）");
            Map(m => m.ExchangeTypeTrans, true).Name("交易类别").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1301, m.ExchangeType));
            Map(m => m.EntrustBS, true).Name("买卖方向（类型）");
            Map(m => m.EntrustBSTrans, true).Name("买卖方向").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(1204, m.EntrustBS));
            // The raw char goes through CharProtecetTrans, so a null character is written as "0".
            // The name column below still looks up the untouched char.
            Map(m => m.EntrustOC, true).Name("开平仓方向（类型）").ConvertUsing(m=>CharProtecetTrans(m.EntrustOC));
            Map(m => m.EntrustOCTrans, true).Name("开平仓方向").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(36003, m.EntrustOC));
            Map(m => m.InitDate, true).Name("成交日期");
            // Values above 1000000 are divided by 1000 before being written, so 93015123 becomes
            // 93015 under integer division. Values at or below 1000000 are written as they are.
            Map(m => m.BusinessTime, true).Name("成交时间").ConvertUsing(m => (m.BusinessTime > 1000000 ? m.BusinessTime / 1000 : m.BusinessTime).ToString());
            Map(m => m.BusinessAmount, true).Name("成交数量");
            // Rounded to four decimal places, so 12.345678 is written as "12.3457".
            Map(m => m.BusinessPrice, true).Name("成交价格").ConvertUsing(m =>Math.Round(m.BusinessPrice, 4).ToString());
            Map(m => m.BusinessBalance, true).Name("成交金额");
            Map(m => m.CoveredFlag, true).Name("备兑标志（类型）").ConvertUsing(m => CharProtecetTrans(m.CoveredFlag));
            Map(m => m.CoveredFlagTrans, true).Name("备兑标志").ConvertUsing(m => SystemDictionaryHelper.GetDictionaryItemName(36004, m.CoveredFlag));
            // Constant columns ignore the record and always carry the given value.
            Map(m => m.HedgeType, true).Name("投资类型").Constant("");
            Map(m => m.FexMinVolume, true).Name("最小成交量").Constant(0);
            Map(m => m.AssetProp, true).Name("资产属性");
            Map(m => m.RepurchaseDate, true).Name("购回日期").Constant(0);
            Map(m => m.SchemeCode, true).Name("算法母单编号");
            Map(m => m.ExportTime, true).Name("记录时间");
            Map(m => m.CompoFlag, true).Name("Compo标识").Constant("");
        }

        /// <summary>
        /// Turns char 0 into the text "0" rather than a string holding an unprintable null
        /// character. Any other char, such as 'O', comes back as its one-character string.
        /// </summary>
        private string CharProtecetTrans(char value)
        {
            if (value == 0)
            {
                return "0";
            }
            return value.ToString();
        }
    }
}
