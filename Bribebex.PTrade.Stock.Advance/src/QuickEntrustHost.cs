// Stand-ins (named in the README) for classes of another program that 018's quick order
// (QuickEntrustViewModel.Validation.cs, its rehearsal order confirm) calls, written with only the members
// called. The rehearsal confirm is sent as this program's input confirm (the company's
// GetStockInfo on the logged-in cash account); the context values it carries are opaque tokens.
using System;
using System.Threading.Tasks;
using System.Windows;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance
{
    /// <summary>
    /// Another program's trade-server context: the client's order method, site, operator code and
    /// address it puts on a rehearsal (no file gives them: opaque tokens).
    /// </summary>
    public static class TradeServerContext
    {
        public const string ClientEntrustMethod = "{TradeServerContext:ClientEntrustMethod}";
        public const string ClientEntrustSite = "{TradeServerContext:ClientEntrustSite}";
        public const string EMPCode = "{TradeServerContext:EMPCode}";
        public const string ClientMac = "{TradeServerContext:ClientMac}";
    }

    /// <summary>
    /// Another program's order source, put on a rehearsal as its description.
    /// </summary>
    public sealed class ValueSource
    {
        private readonly string description;

        private ValueSource(string description)
        {
            this.description = description;
        }

        /// <summary>A new order (its description: an opaque token).</summary>
        public static readonly ValueSource NewOrder = new ValueSource("{ValueSource:NewOrder}");

        public string ToDescription()
        {
            return description;
        }
    }

    /// <summary>
    /// Another program's freeze state of a rehearsed stock.
    /// </summary>
    public enum FrozenType
    {
        Normal
    }

    /// <summary>
    /// Another program's stock line of a rehearsal: the code and the price that are rehearsed. The
    /// other arguments of its constructor are another program's fields that nothing here reads.
    /// </summary>
    public class StockInfo
    {
        public StockInfo(object stockAccount, object stockName, object entrustBs, object entrustType, object entrustAmount,
            FrozenType frozenType, string stockCode, object exchangeType, object amount, object balance, object seat,
            object contract, object businessType, object cashGroup, object priceType, object remark, object extra)
        {
            StockCode = stockCode;
        }

        public string StockCode { get; }

        public double Price { get; set; }
    }

    /// <summary>
    /// Another program's parallel rehearsal of an order (its pre-trade confirm): the order
    /// property, the exchange and the stock lines. The other arguments of its constructor are the
    /// context values it carries, which the input confirm this program sends does not take.
    /// </summary>
    public class ParallelRehearsalRequest
    {
        public ParallelRehearsalRequest(string delegateCode, string stockAccount, string entrustProp, string entrustBs,
            string dataRight, string exchangeType, string operateOrgId, string clientEntrustMethod, string clientEntrustSite,
            string valueSource, string empCode, string batchNo, string corporatePositionFlag, string clientMac, string remark,
            string useTimeFlag)
        {
            EntrustProp = entrustProp;
            ExchangeType = exchangeType;
        }

        public string EntrustProp { get; }

        public string ExchangeType { get; }

        public StockInfo[] StockInfos { get; set; }
    }

    /// <summary>
    /// Another program's trade processor: a rehearsal is sent as this program's input confirm of
    /// its first stock, on the logged-in cash account, and its answer handed to the caller.
    /// </summary>
    public static class TradeProcessor
    {
        public static async Task<Reply<InputConfirmResponse>> InputConfirm(ParallelRehearsalRequest request)
        {
            var user = ((Global)IoC.Get<IGlobal>()).SecuUser;
            var inputConfirmRequest = new InputConfirmRequest(user)
            {
                ExchangeType = request.ExchangeType,
                StockCode = request.StockInfos[0].StockCode,
                EntrustProp = request.EntrustProp
            };
            return await CompanyService.Instance.GetCompany(user).GetStockInfo(inputConfirmRequest);
        }

        /// <summary>
        /// A refused confirm goes to onError with the counter's reason, an answer to onSucceed.
        /// </summary>
        public static void HandleInputConfirmResponse(Reply<InputConfirmResponse> reply, Action<Response> onSucceed, Action<Exception> onError)
        {
            if (reply.HasError)
            {
                onError(new Exception(reply.ErrorInfo));
            }
            else
            {
                onSucceed(reply.Response);
            }
        }
    }

    /// <summary>
    /// Another program's threads of a screen.
    /// </summary>
    public enum ThreadType
    {
        Main
    }

    /// <summary>
    /// Another program's thread switcher: an await of ResumeForegroundAsync goes on on the UI
    /// thread; the synchronous calls can only note a caller on the wrong thread.
    /// </summary>
    public class ThreadSwitcher
    {
        public UiThreadAwaitable ResumeForegroundAsync()
        {
            return new UiThreadAwaitable();
        }

        /// <summary>
        /// What follows must not run on the UI thread (it may wait on the counter or prompt).
        /// </summary>
        public void EnsureBackground()
        {
            if (Application.Current?.Dispatcher.CheckAccess() == true)
            {
                LogHelper.LogInfo("ThreadSwitcher.EnsureBackground called on the UI thread", null);
            }
        }

        /// <summary>
        /// What follows runs on the given thread: the main thread here.
        /// </summary>
        public void SwitchTo(ThreadType threadType)
        {
            if (threadType == ThreadType.Main && Application.Current?.Dispatcher.CheckAccess() == false)
            {
                LogHelper.LogInfo("ThreadSwitcher.SwitchTo(Main) called off the UI thread", null);
            }
        }

        public struct UiThreadAwaitable : System.Runtime.CompilerServices.INotifyCompletion
        {
            public UiThreadAwaitable GetAwaiter()
            {
                return this;
            }

            /// <summary>Already on the UI thread, or no UI at all.</summary>
            public bool IsCompleted => Application.Current == null || Application.Current.Dispatcher.CheckAccess();

            public void OnCompleted(Action continuation)
            {
                Application.Current.Dispatcher.BeginInvoke(continuation);
            }

            public void GetResult()
            {
            }
        }
    }
}
