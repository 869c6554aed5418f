using System.Xaml;
using System.Windows;
namespace Bribebex.PTrade.SmartInvest
{
    /// <summary>
    /// 定义消息操作
    /// </summary>
    public enum AIRobotOperation
    {
        /// <summary>
        /// None is 0, the default value; operations compare by member, and inserting one renumbers
        /// all after it.
        /// </summary>
        None,
        Change,
        PageChange,
        ModelReduce,
        StrategyReduce,
        RiskReduce,
        CustomReduce,
        FundAllotReduce,
        FundAllotAllCheck,
        StrategyQuery,
        Add,
        Edit,
        Query,
        Trade,
        StockChoose,
        Delete,
        ContentDetail,
        Close,
        Error,
        PTradeAIFund,
        PTradeAIEntrust,
        PTradeAIDeal,
        PTradeAIPosition,
        /// <summary>
        /// Each error member pairs with the success member above it, in the same order.
        /// </summary>
        PTradeAIFundError,
        PTradeAIEntrustError,
        PTradeAIDealError,
        PTradeAIPositionError,
        // The operations of the older AI-robot page (010 AIRobotViewModels): route, risk warning,
        // order-list and order queries, close, and the replies it sends its view.
        AIRobotRoute,
        RiskWarning,
        QueryOrderList,
        OperateEntrust,
        ExecuteClose,
        ReceiveAccountInfo,
        ReceiveAccountErrorInfo,
        ReceiveOperateEntrustInfo,
        ReceiveOperateEntrustErrorInfo,
        ReceiveOperateDealInfo,
        ReceiveOperateDealErrorInfo,
        ReceiveOperatePositionInfo,
        ReceiveOperatePositionErrorInfo,
        ReceiveHisEntrustInfo,
        ReceiveHisDealInfo,
        /// <summary>
        /// The message passed to NotifyEventHandler is object, so each receiver must cast it to the
        /// type that goes with the operation.
        /// </summary>
        BackTest
    }
    /// <summary>
    /// 消息事件委托
    /// </summary>
    /// <param name="operation"></param>
    /// <param name="message"></param>
    public delegate void NotifyEventHandler(AIRobotOperation operation, object message);
    /// <summary>
    /// Model界面调用因子界面操作
    /// </summary>
    public enum AIRobotPanel
    {
    /// <summary>
    /// Values are implicit from 0 in listed order; append new panels at the end.
    /// </summary>
    Model,
    Combin,
    StrategyElement,
    RiskElement,
    EntrustElement,
    StrategyGrid,
    BackTest,
    FactorReName,
    AIRobotTrade,
    CustomStrategy,
    AIRobotMain,
    StrategyTradeLog,
    PTradeAI,
    AITradeQuery,
    // The panels of the older AI-robot page (010 AIRobotViewModels).
    AIRobot,
    View,
    Shell,
    RiskManage,
    Monitor,
    StrategyBackTest}
}
