/*
 * Backs a dialog that adds or edits one component stock of a template. A new instance edits a
 * fresh DetailComTemplateInfoList, and SetModifyObj swaps in an existing entry instead. SetParent
 * must supply the DetailComInfo before the quote handler or Validate run, because both read
 * parentInfo. Typing a code only refreshes StockName, while losing focus or changing the selection
 * copies the latest quote into the edited item and recomputes its weight share. Confirm sets
 * DialogResult true only after Validate accepts and rounds the count.
 */
using SELLAFEN.Common;
using SELLAFEN.DataCenter;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Windows;
using System.Windows.Input;


namespace SELLAFEN.FutureSpotArbitrage
{
    public class StockAddModify : Setting, IDialogResult
    {
        /// <summary>
        /// 代码
        /// </summary>
        public string StockCode { get { return GetValue(() => StockCode); } set { SetValue(() => StockCode, value); } }
        /// <summary>
        /// 是否保存按钮可用
        /// </summary>
        public bool isSet { get { return GetValue(() => isSet); } set { SetValue(() => isSet, value); } }

        /// <summary>
        /// 名称
        /// </summary>
        public string StockName { get { return GetValue(() => StockName); } set { SetValue(() => StockName, value); } }
        /// <summary>
        /// 权重百分比
        /// </summary>
        public double? WeightPercent { get { return GetValue(() => WeightPercent); } set { SetValue(() => WeightPercent, value); } }
        /// <summary>
        /// 手动选中对象
        /// </summary>
        public QuoteSnapshot SelectedSnapshot { get { return GetValue(() => SelectedSnapshot); } set { SetValue(() => SelectedSnapshot, value); } }

        /// <summary>
        /// 权重数量（手数）
        /// </summary>
        public long? WeightAmount { get { return GetValue(() => WeightAmount); } set { SetValue(() => WeightAmount, value); } }

        /// <summary>
        /// Each get builds a new RelayCommand, and the same LostFocus handler is also exposed as
        /// SelectionChangedCommand.
        /// </summary>
        public ICommand LostFocusCommand
        {
            get
            {
                return new RelayCommand(LostFocus);
            }
        }

        /// <summary>
        /// 代码录入失去焦点，更新权重
        /// </summary>
        private void LostFocus()
        {
            try
            {
                // A null count is turned into 0 first, before the early returns, so it is reset
                // even when no quote is selected.
                if (WeightAmount == null) WeightAmount = 0;
                if (SelectedSnapshot == null) return;
                if (string.IsNullOrWhiteSpace(SelectedSnapshot.Name)) return;
                // The code, market, name, last price and status copied below come from this fresh
                // adapter lookup, not from the SelectedSnapshot object itself.
                QuoteSnapshot snapshot = QuaberixContext.QuoteAdapter.GetSnapshot(SelectedSnapshot.ProdCode, SelectedSnapshot.MarketCode);
                editingItem.Code = snapshot.ProdCode;
                editingItem.Market = snapshot.MarketCode;
                editingItem.Name = snapshot.Name;
                editingItem.LastPrice = (double)snapshot.LastPrice;
                // Status is only ever set to Close here, for the two listed TradeStatus values;
                // any other status leaves the item's existing status untouched.
                if (snapshot.TradeStatus == TradeStatus.未开盘 || snapshot.TradeStatus == TradeStatus.停牌)
                    editingItem.status = SecurityStatusEnum.Close;
                int x = (int)WeightAmount.Value;
                editingItem.Amount = x;
                double y = 0;
                // Sums amount times last price over the parent's other entries, skipping any entry
                // whose concatenated code and market match the edited item's, so its own value is
                // counted once as z. Example: another entry 1000 × 10 gives 10000 and the edited
                // item 500 × 20 gives z = 10000, so the total is 20000 and WeightPercent is 50.
                foreach (var item in parentInfo.ComTemplateList)
                {
                    if ((editingItem.Code + editingItem.Market).Equals(item.Code + item.Market)) continue;
                    y += (item.Amount * item.LastPrice);
                }
                double z = editingItem.LastPrice * x;
                y += z;
                // The y > 0 test returns 0 instead of dividing by zero when every price or amount
                // is zero.
                WeightPercent = y > 0 ? (z * 100 / y) : 0;
                StockName = editingItem.Name;
            }
            catch (Exception ex)
            {
                (Container as FutureSpotArbitrage).MessageBox.Show(ex.ToString(), "提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public ICommand TextCommand
        {
            get
            {
                return new RelayCommand(UpdateStockName);
            }
        }

        /// <summary>
        /// 更新产品名称
        /// </summary>
        private void UpdateStockName()
        {
            // Only the display name is refreshed; SelectedSnapshot and the edited item are left
            // alone. A blank code, a null result or an empty result each clear the name, and with
            // several matches the first one wins.
            if (string.IsNullOrWhiteSpace(StockCode))
            {
                StockName = "";
            }
            else
            {
                var snapshot = QuaberixContext.QuoteAdapter.GetKeyboradWizard(StockCode, 20);
                if (snapshot != null && snapshot.Count > 0)
                {
                    QuoteSnapshot snapshot2 = snapshot[0];
                    StockName = snapshot2.Name;
                }
                else
                {
                    StockName = "";
                }
            }

        }

        public ICommand ComfirmCommand
        {
            get
            {
                return new RelayCommand(Confirm);
            }
        }

        /// <summary>
        /// The entry being built or edited; LostFocus writes the quote fields and the amount into
        /// it.
        /// </summary>
        private DetailComTemplateInfoList editingItem;
        /// <summary>
        /// Parent template that supplies ComTemplateList for the weight sum and Container for
        /// Validate's message boxes.
        /// </summary>
        private DetailComInfo parentInfo;

        public StockAddModify()
        {
            editingItem = new DetailComTemplateInfoList();
            WeightAmount = 0;
            isSet = true;
        }


        /// <summary>
        /// 确认添加
        /// </summary>
        private void Confirm()
        {
            if (Validate())
            {
                DialogResult = true;
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        public void SetModifyObj(DetailComTemplateInfoList target)
        {
            editingItem = target;

            // Fills SelectedSnapshot from the stored code and market, since Validate and LostFocus
            // both need it to be non-null and to carry a name.
            SelectedSnapshot = QuaberixContext.QuoteAdapter.GetSnapshot(target.Code, target.Market);
            isSet = false;
            StockName = editingItem.Name;
            StockCode = target.Code;
            WeightPercent = target.WeightPercent;
            WeightAmount = target.Amount;
        }

        public void SetParent(DetailComInfo parent)
        {
            parentInfo = parent;
        }


        /// <summary>
        /// Returns false on the first failing rule after showing its message. Any exception, such
        /// as a null parentInfo when SetParent was not called, also yields false but shows no
        /// message.
        /// </summary>
        public override bool Validate()
        {
            try
            {
                if (SelectedSnapshot == null || string.IsNullOrWhiteSpace(SelectedSnapshot.Name))
                {
                    (parentInfo.Container as FutureSpotSetting).Container.MessageBox.Show("代码不存在", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                // The selected market code must appear in AStockFilter or in ETFFilter.
                if (!SELLAFEN.QuoteHelper.AStockFilter.Contains(SelectedSnapshot.MarketCode) && !SELLAFEN.QuoteHelper.ETFFilter.Contains(SelectedSnapshot.MarketCode))
                {
                    (parentInfo.Container as FutureSpotSetting).Container.MessageBox.Show("股票数量仅支持沪深股票和沪深ETF", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                if (WeightAmount == null || WeightAmount == 0)
                {
                    (parentInfo.Container as FutureSpotSetting).Container.MessageBox.Show("成份股手数必须修改", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                // Rounds the share count to a whole lot of 100: a remainder above 50 rounds up,
                // e.g. 1260 becomes 1300; 1 to 50 becomes 0 and is refused; a remainder of exactly 50 or below 50
                // above the first lot is left as entered, e.g. 1230 stays 1230.
                if (WeightAmount % 100 > 50) WeightAmount = WeightAmount / 100 * 100 + 100;
                else if (WeightAmount > 0 && WeightAmount <= 50) WeightAmount = WeightAmount / 100 * 100;
                // This second check refuses counts that the rounding above brought down to 0.
                if (WeightAmount == 0)
                {
                    (parentInfo.Container as FutureSpotSetting).Container.MessageBox.Show("成份股手数必须修改", "提示", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public ICommand SelectionChangedCommand
        {
            get
            {
                return new RelayCommand(LostFocus);
            }
        }

        public bool? DialogResult { get { return GetValue(() => DialogResult); } set { SetValue(() => DialogResult, value); } }
    }
}
