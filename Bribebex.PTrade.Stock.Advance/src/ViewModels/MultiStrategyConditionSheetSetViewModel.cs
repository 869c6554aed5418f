/*
 * View model for a dialog that sets up several trading strategies on one stock, either as a new
 * sheet (parameterless constructor) or by editing an existing trade info. Construction builds the
 * full strategy list and a market-filtered view of it. OnOpened restores the saved fields in edit
 * mode. Choosing a quote looks the stock up, derives its type and order step, refilters the
 * strategies and pushes the quote into each one. OK and Start both pass CheckFunc, set
 * DialogResult to true and close, and Start also raises ImmediateStart.
 */
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.MultiStrategyTrade;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class MultiStrategyConditionSheetSetViewModel : ScaleWindow
    {
        /// <summary>
        /// Source of saved strategies and stock fields; in add mode it is a fresh, empty instance.
        /// </summary>
        private MultiStrategyTradeInfo tradeInfo;
        /// <summary>
        /// Backing field read and written directly, not through the base GetValue/SetValue store.
        /// </summary>
        private bool? dialogResult;

        #region ctors
        /// <summary>
        /// Add mode; tradeInfo must be assigned before ReloadStrategyList, which reads its
        /// strategies and market code.
        /// </summary>
        public MultiStrategyConditionSheetSetViewModel()
        {
            tradeInfo = new MultiStrategyTradeInfo();
            IsAdd = true;
            ReloadStrategyList();
        }

        /// <summary>
        /// Edit mode keeps a reference to the passed trade info; ReloadStrategyList works on clones
        /// of its strategies.
        /// </summary>
        public MultiStrategyConditionSheetSetViewModel(MultiStrategyTradeInfo tradeInfo)
        {
            this.tradeInfo = new MultiStrategyTradeInfo();
            this.tradeInfo = tradeInfo;
            IsAdd = false;
            ReloadStrategyList();
        }
        #endregion

        #region Property
        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        public string MarketCode
        {
            get { return GetValue(() => MarketCode); }
            set { SetValue(() => MarketCode, value); }
        }

        public string StockName
        {
            get { return GetValue(() => StockName); }
            set { SetValue(() => StockName, value); }
        }

        public string ExchangeType
        {
            get { return GetValue(() => ExchangeType); }
            set { SetValue(() => ExchangeType, value); }
        }

        public string StockType
        {
            get { return GetValue(() => StockType); }
            set { SetValue(() => StockType, value); }
        }

        public int? SellAmount
        {
            get { return GetValue(() => SellAmount); }
            set { SetValue(() => SellAmount, value); }
        }

        /// <summary>
        /// 下单间隔
        /// </summary>
        public int EntrustAmountInterval
        {
            get { return GetValue(() => EntrustAmountInterval); }
            set { SetValue(() => EntrustAmountInterval, value); }
        }

        public int? BuyBalance
        {
            get { return GetValue(() => BuyBalance); }
            set { SetValue(() => BuyBalance, value); }
        }

        public bool? DialogResult
        {
            get { return dialogResult; }
            set { dialogResult = value; }
        }

        /// <summary>
        /// 所有策略
        /// </summary>
        public List<IStrategy> StrategyListAll
        {
            get { return GetValue(() => StrategyListAll); }
            set { SetValue(() => StrategyListAll, value); }
        }

        /// <summary>
        /// 可选策略
        /// </summary>
        public ObservableCollection<IStrategy> StrategyList
        {
            get { return GetValue(() => StrategyList); }
            set { SetValue(() => StrategyList, value); }
        }

        public IStrategy SelectedStrategy
        {
            get { return GetValue(() => SelectedStrategy); }
            set { SetValue(() => SelectedStrategy, value); }
        }

        /// <summary>
        /// Decides whether OnOpened copies the saved fields and which control gets initial focus.
        /// </summary>
        public bool IsAdd
        {
            get { return GetValue(() => IsAdd); }
            set { SetValue(() => IsAdd, value); }
        }

        //截至日期
        public string DeadLine
        {
            // Kept as a string in yyyyMMdd form, because CheckFunc parses it as an integer and
            // compares it with SecuUser.InitDate.
            get { return GetValue(() => DeadLine); }
            set { SetValue(() => DeadLine, value); }
        }

        /// <summary>
        /// 全选条件
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                // The callback passed to SetValue applies the new value only to strategies in the
                // current, possibly filtered StrategyList, and skips any with DisableChecked set.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    //勾选全部策略
                    foreach (IStrategy item in StrategyList)
                    {
                        if (!item.DisableChecked)
                            item.IsChecked = value;
                    }
                });
            }
        }

        /// <summary>
        /// Plain auto-property set only by DoStart, so the caller can tell Start from OK after the
        /// dialog closes.
        /// </summary>
        public bool ImmediateStart { get; set; }

        /// <summary>
        /// 可用数量
        /// </summary>
        public int? EnableAmount
        {
            get { return GetValue(() => EnableAmount); }
            set { SetValue(() => EnableAmount, value); }
        }
        #endregion

        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            base.OnOpened();

            // Defaults the deadline to today; edit mode overwrites it just below.
            DeadLine = DateTime.Now.ToString("yyyyMMdd");

            if (!IsAdd)
            {
                StockCode = tradeInfo.StockCode;
                MarketCode = tradeInfo.MarketCode;
                ExchangeType = tradeInfo.ExchangeType;
                StockName = tradeInfo.StockName;
                BuyBalance = tradeInfo.BuyBalance;
                SellAmount = tradeInfo.SellAmount;
                DeadLine = tradeInfo.DeadLine;
                EntrustAmountInterval = tradeInfo.EntrustAmountInterval;

                // Queries stock info for the restored code and then the enable amount; it is async
                // void, so OnOpened returns before EnableAmount is filled.
                StockCodeInput(null);
           }

            // A new sheet starts at the stock code box, an edited one at the deadline box.
            FocusedElement = IsAdd ? FocusedElement.StockCode : FocusedElement.DeadLineTextBox;
        }

        /// <summary>
        /// Unless the key is shielded, the stock-search shortcut moves focus from stock code to
        /// deadline to the OK button; from any other focused element it is left unhandled.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs args)
        {
            if (!ShortcutHandleHelper.ShouldShield(args))
            {
                string shortcutKey = ShortcutHelper.GetShortcut(args);

                if (shortcutKey == "KEY_STOCK_SEARCH")
                {
                    if (FocusedElement == FocusedElement.StockCode)
                    {
                        FocusedElement = FocusedElement.DeadLineTextBox;

                        args.Handled = true;
                    }
                    else if (FocusedElement == FocusedElement.DeadLineTextBox)
                    {
                        FocusedElement = FocusedElement.Ok;

                        args.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Each read returns a new DelegateCommand wrapping the method.
        /// </summary>
        public ICommand StartCommand { get { return new DelegateCommand(DoStart); } }

        public ICommand OKCommand { get { return new DelegateCommand(DoOk); } }

        public ICommand CancelCommand { get { return new DelegateCommand(OnCancel); } }

        public ICommand QuoteCodeSelectedCommand { get { return new DelegateCommand(OnQuoteCodeSelected); } }

        public ICommand StockCodeChangedCommand { get { return new DelegateCommand(OnStockCodeChanged); } }

        /// <summary>
        /// Checks run in order and stop at the first failure: valid stock, at least one checked
        /// strategy, deadline not before InitDate, then each checked strategy's own parameters.
        /// </summary>
        private bool CheckFunc()
        {
            if (!CheckStockCode())
            {


                MessageBox.Info("请先选择一个合法的股票", "提示");
                FocusedElement = FocusedElement.StockCode;

                return false;
            }
            if (StrategyList.Count(b => b.IsChecked) == 0)
            {
                MessageBox.Info("请先选择至少一个策略", "提示");

                return false;
            }
            int deadLine;
            // A non-numeric deadline fails TryParse and gets the same message as an early one.
            if (!int.TryParse(DeadLine, out deadLine) || deadLine < SecuUser.InitDate)
            {
                MessageBox.Info("截至日志不能小于今天", "提示");
                return false;
            }
            foreach (IStrategy strategy in StrategyList)
            {
                // A failing CheckParams returns false with no message shown here.
                if (strategy.IsChecked && !strategy.CheckParams())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates, then marks the result for immediate start before closing with a positive
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// 开始
        /// </summary>
        private void DoStart()
        {
            if (!CheckFunc())
            {
                return;
            }

            ImmediateStart = true;
            DialogResult = true;
            TryClose(null);
        }

        /// <summary>
        /// Same as DoStart, but leaves ImmediateStart false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// 确定
        /// </summary>
        private void DoOk()
        {
            if (!CheckFunc())
            {
                return;
            }

            DialogResult = true;
            TryClose(null);
        }

        /// <summary>
        /// Closes with DialogResult false, without validation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// 取消
        /// </summary>
        public void OnCancel()
        {
            DialogResult = false;
            TryClose(null);
        }

        /// <summary>
        /// Does nothing when no quote is selected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async void OnQuoteCodeSelected()
        {
            if (QuoteCode != null)
            {
                // The exchange type must be derived first, because the stock lookup request needs
                // it.
                ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(QuoteCode.MarketCode);

                Reply<InputConfirmResponse> reply = await GetStockInfo(ExchangeType, QuoteCode.ProdCode);

                if (reply.HasError)
                {
                    // On a failed lookup the quote, code, name, market, amounts and enable amount
                    // are cleared and focus goes back to the stock code box.
                    MessageBox.Error(reply.ErrorInfo, "股票代码错误");

                    SellAmount = 0;
                    BuyBalance = 0;
                    QuoteCode = null;
                    StockCode = null;
                    MarketCode = null;
                    StockName = null;
                    FocusedElement = FocusedElement.StockCode;
                    EnableAmount = null;
                }
                else
                {
                    StockType = reply.Response.StockType;

                    StockName = QuoteCode.Name;
                    MarketCode = QuoteCode.MarketCode;
                    FocusedElement = FocusedElement.DeadLineTextBox;

                    // Passes the reply on, so StockCodeInput skips a second lookup and goes
                    // straight to the enable amount query.
                    StockCodeInput(reply);

                    // The order step depends on the stock type just read from the reply and the
                    // exchange type.
                    EntrustAmountInterval = TradeHelper.GetAmountStep(StockType, ExchangeType,
                        SecuUser.NodeType, "", ' ');

                    // Refilters from StrategyListAll, so strategies hidden by an earlier market
                    // come back when they fit the new one.
                    StrategyList = new ObservableCollection<IStrategy>(StrategyListAll.Where(r => r.CheckMarketCode(MarketCode)));

                    // The selection is kept if it is still listed; otherwise it moves to the first
                    // strategy, or null when none fit.
                    if (!StrategyList.Contains(SelectedStrategy))
                        SelectedStrategy = StrategyList.FirstOrDefault();

                    // UpdateParam runs concurrently, one strategy per work item, and this call
                    // blocks until all finish.
                    Parallel.ForEach(StrategyList, a => { a.UpdateParam(QuoteCode); });
                }
            }
        }

        /// <summary>
        /// When the typed code no longer matches the selected quote, the market and amount fields
        /// are cleared, the full strategy list is restored and each strategy gets a null quote;
        /// otherwise each strategy gets the current quote.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnStockCodeChanged()
        {
            if (!CheckStockCode())
            {
                MarketCode = null;
                SellAmount = 0;
                BuyBalance = 0;
                EnableAmount = null;

                // Only the count is compared, so the list is rebuilt just when the filter had
                // hidden some strategies.
                if (StrategyList.Count != StrategyListAll.Count)
                {
                    StrategyList = new ObservableCollection<IStrategy>(StrategyListAll);
                }

                Parallel.ForEach(StrategyList, a => { a.UpdateParam(null); });
                return;
            }

            Parallel.ForEach(StrategyList, a => { a.UpdateParam(QuoteCode); });
        }

        /// <summary>
        /// Walks every StrategyType value and skips types missing from HasRightStrategyList. A
        /// saved strategy of that type is cloned, keeps its status and starts checked; otherwise a
        /// template is cloned, and a type with no template is left out.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReloadStrategyList()
        {
            StrategyListAll = new List<IStrategy>();

            foreach (StrategyType strategyType in Enum.GetValues(typeof(StrategyType)))
            {
                if (!MultiStrategyTradeService.HasRightStrategyList.Contains((int)strategyType))
                {
                    continue;
                }

                IStrategy strategy = tradeInfo?.StrategyList.FirstOrDefault(i => i.StrategyType == strategyType);
                if (strategy != null)
                {
                    // The status is read from the original and written back onto the clone, so the
                    // copy carries it whatever Clone copies.
                    var status = strategy.StrategyStatus;
                    strategy = (IStrategy)strategy.Clone();
                    strategy.StrategyStatus = status;
                    strategy.IsChecked = true;
                }
                else
                {
                    strategy = MultiStrategyTradeService.GetTemplateStrategy(strategyType);
                    if (strategy == null)
                    {
                        continue;
                    }
                    else
                    {
                        strategy = (IStrategy)strategy.Clone();
                    }
                }

                StrategyListAll.Add(strategy);
            }

            // With no saved market code every strategy is offered; otherwise only those whose
            // CheckMarketCode accepts it.
            var marketCode = tradeInfo?.MarketCode;
            StrategyList = string.IsNullOrEmpty(marketCode) ?
                new ObservableCollection<IStrategy>(StrategyListAll) :
                new ObservableCollection<IStrategy>(StrategyListAll.Where(i => i.CheckMarketCode(marketCode)));
            SelectedStrategy = StrategyList.FirstOrDefault();
        }

        /// <summary>
        /// True only when a quote is selected and the typed code still equals its ProdCode; editing
        /// the code after picking a quote makes it false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CheckStockCode()
        {
            return QuoteCode != null && StockCode == QuoteCode.ProdCode;
        }

        /// <summary>
        /// With no reply given, it looks up the stock from the current ExchangeType and StockCode
        /// and clears EnableAmount if that fails. It then asks the company service for the sellable
        /// amount. As async void, its exceptions do not reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// 查询可用数量
        /// </summary>
        /// <param name="reply"></param>
        private async void StockCodeInput(Reply<InputConfirmResponse> reply = null)
        {
            if (reply == null)
            {
                reply = await GetStockInfo(ExchangeType, StockCode);

                if (reply.HasError)
                {
                    EnableAmount = null;
                    return;
                }
            }

            EnableAmount = await CompanyService.Instance.GetCompany(SecuUser)
                .GetEnableSellAmount(reply.Response, 1, "0");
        }

        /// <summary>
        /// Builds a confirm request for the user's session from the given exchange type and code
        /// and returns the company service's reply unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Reply<InputConfirmResponse>> GetStockInfo(string exchangeType, string stockCode)
        {
            InputConfirmRequest request = new InputConfirmRequest(SecuUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
                EntrustProp = "0",
            };

            return await CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(request);
        }
        #endregion
    }
}
