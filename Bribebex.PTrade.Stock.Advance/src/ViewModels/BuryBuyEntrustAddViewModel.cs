/*
 * A dialog view model that collects a stock and bury-buy order settings (fall ratio, price offset,
 * price type and entrust amount) and publishes each finished order through the event aggregator.
 * Selecting a stock starts an asynchronous lookup through the company service. Only a successful
 * reply fills the private entrustInfo with the code, name, market and exchange type. Both add
 * commands run the same validation chain, which stops at the first missing value and moves focus
 * to that field. They then publish a fresh order built from entrustInfo and the current inputs:
 * add-and-continue flags it as still open, add-and-close flags it closed and shuts the dialog.
 */
using System;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Common.Models;
using Bribebex.TradeApi;
using System.Threading.Tasks;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class BuryBuyEntrustAddViewModel : Plugin
    {
        /// <summary>
        /// Holds the result of the last successful stock lookup. CreateEntrustInfo copies its
        /// identity fields into every published order.
        /// </summary>
        private BuryBuyEntrustInfo entrustInfo;

        public string Text
        {
            get { return GetValue<string>(() => Text); }
            set { SetValue<string>(() => Text, value); }
        }

        public QuoteCode SelectedStock
        {
            get { return GetValue<QuoteCode>(() => SelectedStock); }
            set { SetValue<QuoteCode>(() => SelectedStock, value); }
        }
        public double? FallRatio
        {
            get { return GetValue<double?>(() => FallRatio); }
            set { SetValue<double?>(() => FallRatio, value); }
        }

        public int? PriceOffset
        {
            get { return GetValue<int?>(() => PriceOffset); }
            set { SetValue<int?>(() => PriceOffset, value); }
        }

        public GearPriceType PriceProp
        {
            get { return GetValue<GearPriceType>(() => PriceProp); }
            set { SetValue<GearPriceType>(() => PriceProp, value); }
        }

        public int? EntrustAmount
        {
            get { return GetValue<int?>(() => EntrustAmount); }
            set { SetValue<int?>(() => EntrustAmount, value); }
        }

        /// <summary>
        /// Each read of these properties builds a new DelegateCommand around the handler.
        /// </summary>
        public ICommand AddAndContinueCommand { get { return new DelegateCommand(OnAddAndContinue); } }
        public ICommand AddAndCloseCommand { get { return new DelegateCommand(OnAddAndClose); } }
        public ICommand StockCodeTextChangedCommand { get { return new DelegateCommand(OnStockTextChanged); } }
        public ICommand StockCodeSelectedCommand { get { return new DelegateCommand(OnStockCodeSelected); } }
        public void OnAddAndContinue()
        {
            if (string.IsNullOrEmpty(Text))
            {
                MessageBox.Info("请输入股票代码", "提示");
                FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.StockCode;
                return;
            }

            if (SelectedStock == null || entrustInfo == null)
            {
                MessageBox.Info("无效的股票代码", "提示");
                FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.StockCode;
                return;
            }

            // Null and zero are both rejected, but negative ratios pass, e.g. -2.5 reaches the
            // next check.
            if ((FallRatio ?? 0) == 0)
            {
                MessageBox.Info("请输入涨跌幅", "提示");
                FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.FallRatio;
                return;
            }

            // Zero is a valid offset; only null is rejected. The null is replaced by 0, so a
            // second click passes this check with that default.
            if (!PriceOffset.HasValue)
            {
                MessageBox.Info("请输入个股距离", "提示");
                PriceOffset = 0;
                FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.PriceOffset;
                return;
            }

            // Null and zero amounts are rejected; negative amounts are not checked here.
            if ((EntrustAmount ?? 0) == 0)
            {
                MessageBox.Info("请输入委托数量", "提示");
                FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.EntrustAmount;
                return;
            }
            // Passing true marks the message as opened, and the dialog stays up for the next
            // order.
            this.Send(CreateEntrustInfo(), true);
        }

        /// <summary>
        /// Runs the same checks in the same order as OnAddAndContinue.
        /// </summary>
        public void OnAddAndClose()
        {
            if (string.IsNullOrEmpty(Text))
            {
                MessageBox.Info("请输入股票代码", "提示");
                FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.StockCode;
                return;
            }

            if (SelectedStock == null || entrustInfo == null)
            {
                MessageBox.Info("无效的股票代码", "提示");
                FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.StockCode;
                return;
            }

            if ((FallRatio ?? 0) == 0)
            {
                MessageBox.Info("请输入涨跌幅", "提示");
                FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.FallRatio;
                return;
            }

            if (!PriceOffset.HasValue)
            {
                MessageBox.Info("请输入个股距离", "提示");
                PriceOffset = 0;
                FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.PriceOffset;
                return;
            }

            if ((EntrustAmount ?? 0) == 0)
            {
                MessageBox.Info("请输入委托数量", "提示");
                FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.EntrustAmount;
                return;
            }
            // The order is published before TryClose, so it goes out while the view model is still
            // live.
            this.Send(CreateEntrustInfo(), false);
            TryClose();
        }

        private void OnStockTextChanged()
        {
        }

        /// <summary>
        /// Reads SelectedStock.ProdCode directly, so a stock must be selected when this command
        /// fires. The market code is converted to an exchange type for the request.
        /// </summary>
        private async void OnStockCodeSelected()
        {
            entrustInfo = null;
            var reply = await GetStockOrder(SelectedStock.ProdCode, MarketExchangeTypeHelper.MarketCodeToExchangeType(SelectedStock.MarketCode));
            if (reply.HasError)
            {
                // Error 101015 clears both the text and the selection, so the add commands then
                // stop at the empty-code check; other errors show the message and clear both as
                // well.
                if (reply.ErrorNo == 101015)
                {
                    ClearText();
                }
                else
                {
                    MessageBox.Error(reply.ErrorInfo, "提示");
                    ClearText();
                }
                FocusedElement = Bribebex.PBOXFAST.Infrastructure.FocusedElement.StockCode;
                return;
            }
            // entrustInfo is cleared when a lookup starts and set only on success, so a failed or
            // pending lookup leaves it null and the add commands reject the order.
            entrustInfo = new BuryBuyEntrustInfo
            {
                StockCode = reply.Response.StockCode,
                StockName = reply.Response.StockName,
                MarketCode = SelectedStock.MarketCode,
                ExchangeType = reply.Response.ExchangeType
            };
        }

        /// <summary>
        /// The flag becomes IsOpened on the message, and the plugin's GroupId is attached to every
        /// message sent.
        /// </summary>
        private void Send(BuryBuyEntrustInfo info, bool opend)
        {
            EventAggregator.GetEvent<PubSubEvent<BuryBuyEntrustMessage>>().Publish(new BuryBuyEntrustMessage() { BuryBuyEntrustInfo = info, IsOpened = opend, GroupId = GroupId });
        }

        /// <summary>
        /// Builds a new object rather than returning entrustInfo. Later input edits or a new lookup
        /// therefore do not change orders already published.
        /// </summary>
        private BuryBuyEntrustInfo CreateEntrustInfo()
        {
            var buryBuyEntrustInfo = new BuryBuyEntrustInfo()
            {
                StockCode = entrustInfo.StockCode,
                StockName = entrustInfo.StockName,
                MarketCode = entrustInfo.MarketCode,
                ExchangeType = entrustInfo.ExchangeType
            };
            // Null ratio and offset become 0, while EntrustAmount keeps its nullable value. Every
            // new order starts with Status '0'.
            buryBuyEntrustInfo.FallRatio = FallRatio ?? 0;
            buryBuyEntrustInfo.PriceOffset = PriceOffset ?? 0;
            buryBuyEntrustInfo.EntrustAmount = EntrustAmount;
            buryBuyEntrustInfo.Status = '0';
            buryBuyEntrustInfo.PriceProp = PriceProp;
            return buryBuyEntrustInfo;
        }

        private void ClearText()
        {
            // An empty string makes the IsNullOrEmpty check in the add commands fail first.
            Text = "";
            SelectedStock = null;
        }
        /// <summary>
        /// Sends the stock code and exchange type for the current SecuUser with the fixed deal
        /// entrust property. The reply's error fields and response are read by OnStockCodeSelected.
        /// </summary>
        private async Task<Reply<InputConfirmResponse>> GetStockOrder(string stockCode, string exchangeType)
        {
            var request = new InputConfirmRequest(SecuUser)
            {
                EntrustProp = Constant.DEAL_ENTRUST_PROP,
                StockCode = stockCode,
                ExchangeType = exchangeType
            };
            return await CompanyService.Instance.GetCompany(SecuUser).GetStockInfo(request);
        }

        /// <summary>
        /// Closing publishes a message with no order and IsOpened false.
        /// </summary>
        public override void OnClosed()
        {
            Send(null, false);
        }

        public BuryBuyEntrustAddViewModel() { }
    }
}
