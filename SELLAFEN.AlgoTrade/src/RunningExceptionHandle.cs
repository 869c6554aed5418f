/*
 * Declares a callback type that receives a text string and an AlgoTradeMonitor.
 */
namespace SELLAFEN.AlgoTrade
{
    public delegate void RunningExceptionHandle(string errorInfo, AlgoTradeMonitor tradeMonitor);
}
