/*
 * Builds a lookup from bracketed column headers of a basket import file to property names of
 * BasketImportEntrustInfo, and holds a new BasketImportEntrustInfo instance as the target. Each
 * header key is unique, but some property names appear under more than one header. Some values
 * carry a ":Put" suffix after the property name.
 */
using System.Collections.Generic;

namespace Bribebex.PTrade.Stock.Basket.Models
{
    /// <summary>
    /// 读取组合文件映射关系
    /// </summary>
    public class BasketReaderMap
    {
        /// <summary>
        /// 映射关系
        /// </summary>
        public Dictionary<string, string> MappingDict { get; set; }

        /// <summary>
        /// 目标类
        /// </summary>
        public BasketImportEntrustInfo TargetClass { get; set; }

        /// <summary>
        /// The full table is rebuilt for every instance. Dictionary.Add throws ArgumentException on
        /// a repeated key, so adding a header that is already listed makes construction fail.
        /// </summary>
        public BasketReaderMap()
        {
            TargetClass = new BasketImportEntrustInfo();

            MappingDict = new Dictionary<string, string>();

            // Keys include the square brackets and use the default case-sensitive comparer, so a
            // lookup must use the exact header text with its brackets.
            MappingDict.Add("[基金账号]", "AssetNo");
            MappingDict.Add("[操作]", "EntrustFlag");
            MappingDict.Add("[证券代码]", "SecuId");
            MappingDict.Add("[证券名称]", "SecuName");
            MappingDict.Add("[证券市场]", "ExchId");
            MappingDict.Add("[买卖方向]", "BsFlag");
            MappingDict.Add("[买卖类型]", "EntrustClass");
            // Quantity, price, amount and similar numeric fields map to the property name followed
            // by ":Put", e.g. "[委托数量]" gives "EntrustAmount:Put"; the text before the colon is the
            // property name.
            MappingDict.Add("[委托数量]", "EntrustAmount:Put");
            MappingDict.Add("[委托价格]", "EntrustPrice:Put");
            MappingDict.Add("[强制下单参数]", "ForceFlag");
            MappingDict.Add("[ISIN]", "ISIN");
            MappingDict.Add("[可回购天数]", "RepurchaseDays");
            MappingDict.Add("[预设证券代码]", "PresetCode");
            MappingDict.Add("[回购标准券数量]", "BondStandardNum:Put");
            MappingDict.Add("[IPO标志]", "IpoFlag");
            MappingDict.Add("[交易单元]", "PbuId");
            MappingDict.Add("[限价上限]", "LimitPriceTop:Put");
            MappingDict.Add("[限价下限]", "LimitPriceFloor:Put");
            MappingDict.Add("[评级代码]", "RateCode");
            MappingDict.Add("[评级有效期]", "RateDateTo");
            // Both "[PbuId]" and "[交易单元]" map to PbuId, and both "[委托方向字符]" and "[操作]" map to
            // EntrustFlag. Different header spellings therefore fill the same property.
            MappingDict.Add("[PbuId]", "PbuId");
            MappingDict.Add("[委托方向字符]", "EntrustFlag");
            MappingDict.Add("[股东代码]", "HolderCode");
            MappingDict.Add("[当日委托编号]", "TodayEntrustNo");
            MappingDict.Add("[发生金额]", "TransDeal:Put");
            MappingDict.Add("[基金交易代码]", "FundTradeNo");
            MappingDict.Add("[品种代码]", "BreedId");
            MappingDict.Add("[代发标志]", "AgentFlag");

            MappingDict.Add("[报价方式]", "OfferMode");
            MappingDict.Add("[质押方向]", "PledgeType");
            MappingDict.Add("[拆分合并标识]", "SplitMergeFlag");
            MappingDict.Add("[拆分合并份额]", "SplitMergeAmount:Put");
            MappingDict.Add("[合同编号]", "MyselfContractNum");
            MappingDict.Add("[资金账号]", "FundId");
            MappingDict.Add("[产品账号]", "ProductNo");
            MappingDict.Add("[收益标识]", "InComeFlag");

            MappingDict.Add("[净价全价标志]", "PriceType");
            MappingDict.Add("[结算速度]", "SettleSpeed");
            MappingDict.Add("[结算类型]", "SettleType");
            MappingDict.Add("[发行价]", "IssuePrice:Put");
            MappingDict.Add("[申购价]", "PurchasePrice:Put");
            MappingDict.Add("[票面利率]", "CouponRate:Put");
            MappingDict.Add("[发行量]", "Issuance:Put");
            MappingDict.Add("[限购量]", "RestrictionBuyCount:Put");
        }
    }
}
