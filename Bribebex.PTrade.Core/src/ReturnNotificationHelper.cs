/*
 * Builds the short Chinese remarks shown for order reports by joining display names looked up
 * through SystemDictionaryHelper. There is one method for securities, one for futures and two for
 * options. Each piece comes from a numbered or named dictionary, and a code missing from its
 * dictionary comes back as the code itself, so a remark shows raw codes instead of failing. Only
 * the futures method picks the dictionary section, based on the current futures user's API type.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 回报通知帮助类
    /// </summary>
    public static class ReturnNotificationHelper
    {
        /// <summary>
        /// 获取证券回报备注
        /// </summary>
        public static string GetSecuReturnRemark(string entrustProp, char realType, char realStatus)
        {
            // A realType of '0' gets a fixed order label without a lookup; any other type is
            // looked up in dictionary 1212.
            var realTypeString = realType == '0' ? "委托" : SystemDictionaryHelper.GetDictionaryItemName(1212, realType);
            var entrustProps = SystemDictionaryHelper.GetDictionaryItemName(1200, entrustProp);
            var statusDesc = SystemDictionaryHelper.GetDictionaryItemName(1213, realStatus);

            // Single-character entrust props in this set get no prop prefix, so the remark is type
            // plus status. Any other prop, including a multi-character one, is prefixed by its
            // dictionary name.
            if (entrustProp.Length == 1 && "0QRSTUV".Contains(entrustProp))
            {
                return realTypeString + statusDesc;
            }
            else
            {
                return entrustProps + realTypeString + statusDesc;
            }
        }

        /// <summary>
        /// 获取期货回报备注
        /// </summary>
        public static string GetFutuReturnBusinessNote(char entrustBS, char futuresDirection)
        {
            bool isCTP = false;
            // Any failure while reading the futures user or its API, such as no user being set,
            // falls back to the regular dictionary instead of the CTP one.
            try
            {
                var user = ((Global)IoC.Get<IGlobal>()).FutuUser;
                isCTP = user.Api.ApiType == ApiType.CTP;
            }
            catch
            {
                isCTP = false;
            }

            var entrustBSDesc = SystemDictionaryHelper.GetDictionaryItemName("EntrustBS", entrustBS, isCTP);
            var futuDirecDesc = SystemDictionaryHelper.GetDictionaryItemName("FuturesDirection", futuresDirection, isCTP);
            return entrustBSDesc + futuDirecDesc;
        }

        /// <summary>
        /// 获取选择权回报备注
        /// </summary>
        public static string GetOptionReturnBusinessNote(char entrustBS, char entrustOC, char coveredFlag)
        {
            var entrustOCDesc = SystemDictionaryHelper.GetDictionaryItemName("EntrustOC", entrustOC);
            if (coveredFlag == '1')
            {
                // 备兑开仓，备兑平仓
                return "备兑" + entrustOCDesc;
            }

            if (entrustOC == 'X')
            {
                // 行权（不区分，买卖方向，都为行权）
                return entrustOCDesc;
            }

            var entrustBSDesc = SystemDictionaryHelper.GetDictionaryItemName("EntrustBS", entrustBS);
            return entrustBSDesc + entrustOCDesc;
        }

        /// <summary>
        /// 获取选择权回报备注
        /// </summary>
        public static string GetOptionReturnRemark(char realType, char realStatus)
        {
            var realTypeString = realType == '0' ? "委托" : SystemDictionaryHelper.GetDictionaryItemName(1212, realType);
            var statusDesc = SystemDictionaryHelper.GetDictionaryItemName(1213, realStatus);
            return realTypeString + statusDesc;
        }
    }
}
