/*
 * Backs a dialog that picks a stock and an entrust amount. Selecting a stock sends a stock-info
 * request and keeps the reply in InputConfirmResponse, while Save checks the stock and amount
 * before closing. Save and Cancel both set DialogResult (true or false) before calling TryClose,
 * so the caller reads the outcome there.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;

using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Stock.Basket.ViewModels
{
    /// <summary>
    /// 娣诲姞绠楁硶濮旀墭瑙嗗浘妯″瀷
    /// </summary>
    public class AddAlgorithmicViewModel : Plugin
    {
        #region Properties

        /// <summary>
        /// 瀵硅瘽妗嗘搷浣滅粨鏋?
        /// </summary>
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        public string Text
        {
            get { return GetValue(() => Text); }
            set { SetValue(() => Text, value); }
        }

        /// <summary>
        /// 閫変腑鐨勮偂绁ㄤ唬鐮佷俊鎭?
        /// </summary>
        public QUABERIX.Common.Models.QuoteCode SelectedStock
        {
            get { return GetValue(() => SelectedStock); }
            set { SetValue(() => SelectedStock, value); }
        }

        /// <summary>
        /// 濮旀墭鏁伴噺
        /// </summary>
        public int? EntrustAmount
        {
            get { return GetValue(() => EntrustAmount); }
            set { SetValue(() => EntrustAmount, value); }
        }

        /// <summary>
        /// 濮旀墭鏂瑰悜: 1涓轰拱,2涓哄崠
        /// </summary>
        public char EntrustBS
        {
            get { return GetValue(() => EntrustBS); }
            set { SetValue(() => EntrustBS, value); }
        }

        /// <summary>
        /// 甯傚満浠ｇ爜
        /// </summary>
        public string ExchangeType { get; set; }

        /// <summary>
        /// 鏌ヨ閭樺競淇℃伅鍝嶅簲瀵硅薄
        /// </summary>
        public InputConfirmResponse InputConfirmResponse { get; set; }
        #endregion

        #region events
        /// <summary>
        /// Resets the direction to '1' on every opening, so a value from an earlier use does not
        /// carry over.
        /// </summary>
        public override void OnOpened()
        {
            EntrustBS = '1';
        }

        #endregion

        #region Commands

        /// <summary>
        /// 淇濆瓨鍛戒护
        /// </summary>
        public ICommand SaveCommnad
        {
            // Each read builds a fresh DelegateCommand; the command properties hold no state of
            // their own.
            get
            {
                return new DelegateCommand(OnSave);
            }
        }

        /// <summary>
        /// 鍙栨秷鍛戒护
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(OnCancel);
            }
        }


        public ICommand StockCodeTextChangedCommand
        {
            get
            {
                return new DelegateCommand(OnStockCodeTextChanged);
            }
        }

        /// <summary>
        /// 鑲＄エ浠ｇ爜閫変腑鐨勫懡浠?
        /// </summary>
        public ICommand StockCodeSelectedCommand
        {
            get
            {
                return new DelegateCommand(OnStockCodeSelected);
            }
        }
        #endregion

        #region Event Handlers
        private void OnStockCodeTextChanged()
        {
        }
        /// <summary>
        /// 鑲＄エ閫変腑浜嬩欢(GetStockInfo)
        /// </summary>
        private async void OnStockCodeSelected()
        {
            // Captures the selection before the await so the reply can be matched against it
            // afterwards.
            var stock = SelectedStock;
            // The market code is mapped to an exchange type, the product code becomes the stock
            // code, and EntrustProp is fixed to "0".
            var request = new InputConfirmRequest(SecuUser)
            {
                ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(stock.MarketCode),
                StockCode = stock.ProdCode,
                EntrustProp = "0"
            };

            //娣诲姞鑲＄エ淇℃伅
            var company = CompanyService.Instance.GetCompany(SecuUser);
            var reply = await company.GetStockInfo(request);
            // If the user picked another stock or cleared it during the await, this reply is stale
            // and is dropped without touching any state or focus.
            if (!ReferenceEquals(stock, SelectedStock))
            {
                return;
            }
            if (reply.HasError)
            {
                // Error number 101015 clears both text and selection without a message; any other
                // error is shown and clears only the text, leaving SelectedStock set.
                if (reply.ErrorNo == 101015)
                {
                    ResetStockCode();
                }
                else
                {
                    MessageBox.Error(reply.ErrorInfo);
                Text = string.Empty;
                }
                // Both error paths return focus to the stock code field and leave
                // InputConfirmResponse unchanged.
                FocusedElement = FocusedElement.StockCode;
                return;
            }

            InputConfirmResponse = reply.Response;
        }

        private void ResetStockCode()
        {
            Text = "";
            SelectedStock = null;
        }

        private void OnSave()
        {
            // An empty code text or no selected stock stops the save with a message and leaves the
            // dialog open.
            if (Text == "" || SelectedStock == null)
            {
                MessageBox.Info("璇烽€夋嫨鎿嶄綔鐨勮偂绁ㄤ唬鐮?");
                return;
            }

            // A missing or zero amount also blocks saving; neither rejected path sets
            // DialogResult.
            if (EntrustAmount == null || EntrustAmount == 0)
            {
                MessageBox.Info("濮旀墭鏁伴噺涓嶈兘涓虹┖鎴栬€呬负0");
                return;
            }

            //鍏抽棴绐椾綋骞惰繑鍥炴搷浣滅粨鏋?
            this.DialogResult = true;
            TryClose();
        }

        /// <summary>
        /// 鍙栨秷搴勫仠閰嶇疆
        /// </summary>
        public void OnCancel()
        {
            this.DialogResult = false;
            TryClose();
        }
        #endregion
    }
}
