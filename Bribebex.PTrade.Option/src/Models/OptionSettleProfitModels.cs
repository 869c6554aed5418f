using System;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Option.Models
{
    /// <summary>The total row of a paged query (023 TradeQueryPNLViewModel): the summed columns of its rows.</summary>
    public class SummaryItem<T> : BindableBase
    {
        public double HoldAmount { get; set; }
        public double CommentValue { get; set; }
        public double CommentBalanceValue { get; set; }
        public double StockExerciseAmount { get; set; }
        public double CostValue { get; set; }
    }

    /// <summary>Published when a settled position is opened for delivery; carries the position's code and amount.</summary>
    public class DoubleClickClosePositionRequestMessage
    {
        public bool IsOpenOptonForm { get; set; }
        public string StockCode { get; set; }
        public string ExchangeType { get; set; }
        public string EntrustNo { get; set; }
        public int EntrustAmount { get; set; }
    }

    public static class DateHelper
    {
        /// <summary>20261214 for 14 December 2026.</summary>
        public static int DateTimeToyyyyMMdd(DateTime time)
        {
            return time.Year * 10000 + time.Month * 100 + time.Day;
        }
    }
}

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>A settled option position, one row of the profit-and-loss query.</summary>
    public class OptionClosePositionViewModel : BindableBase
    {
        public string StockCode { get; set; }
        public string StockName { get; set; }
        public string StockType { get; set; }
        public string MarketCode { get; set; }
        public string ExchangeType { get; set; }
        public string EntrustNo { get; set; }
        public char EntrustBS { get; set; }
        public double SettlePrice { get; set; }
        public int EndDate { get; set; }
        public double ProfitActualValue { get; set; }
        public double CommentValue { get; set; }
        public double CommentBalanceValue { get; set; }
        public double CostValue { get; set; }
        public double HoldAmount { get; set; }
        public double StockExerciseAmount { get; set; }
        public string MoneyCurrency { get; set; }
    }
}

namespace Bribebex.PTrade.Option.Views
{
    /// <summary>The delivery window of a settled position: a plain window that shows the position it is given.</summary>
    public class OptionDeliverForm : System.Windows.Window
    {
        public void ShowWindow(object model)
        {
            DataContext = model;
            Title = "交割";
            Show();
        }
    }
}

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// Stand-in for the hidden string table this piece reads: nothing is decoded; xUEfmflxSC gives an
    /// opaque token made from the key, the same one each time.
    /// </summary>
    internal static class TBk5kYBdXW
    {
        internal static string xUEfmflxSC(ushort key)
        {
            return "{TBk5kYBdXW:" + key + "}";
        }
    }
}
