namespace Bribebex.PTrade.Stock.Advance.Properties
{
    /// <summary>
    /// 界面提示文字；名称被隐藏的条目与隐藏字串表一样只给出由名称或键生成的记号
    /// </summary>
    internal class Resources
    {
        internal static string Tip { get { return "提示"; } }
        internal static string Prompt { get { return "提示"; } }
        internal static string Warmprompt { get { return "温馨提示"; } }
        internal static string Info { get { return "信息"; } }
        internal static string Title_Error { get { return "错误"; } }
        internal static string ErrorInformation { get { return "错误信息"; } }
        internal static string OpenPluginExceptionFormat { get { return "打开界面[{0}]异常"; } }
        internal static string InvalidSecurityCode { get { return "证券代码无效"; } }
        internal static string InputPlanAmount { get { return "请输入计划数量"; } }
        internal static string InputExecutionPeriod { get { return "请输入执行期间"; } }
        internal static string UnableToReduceHoldings { get { return "未持有该证券，不能减持"; } }
        internal static string ThisStockInTheList { get { return "该证券已在列表中"; } }
        internal static string ListIncrease { get { return "该证券已在增持列表中"; } }
        internal static string ListReduce { get { return "该证券已在减持列表中"; } }
        internal static string RefInfoQuery { get { return "转融通信息查询"; } }
        internal static string RefApplyExtResult { get { return "展期申请已提交，申请编号：{0}"; } }
        internal static string DeleteFailure { get { return "证券[{0}]删除失败：{1}"; } }
        internal static string sTxMRxlHQWHxsxSSWCt { get { return "[Resources:sTxMRxlHQWHxsxSSWCt]"; } }

        internal static string Y8ltIpb4hCU(int key)
        {
            return dYbRdGlvEJfuD2uOgG.TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(key);
        }
    }
}
