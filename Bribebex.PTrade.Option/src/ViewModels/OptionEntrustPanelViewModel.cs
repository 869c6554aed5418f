/*
 * Drives an option order-entry panel: the user picks an underlying, an expiry date and a contract,
 * and the panel loads its quote, price step, precision, order types and enable amount, then sends
 * the order singly or split into a batch. Selecting an underlying, picking a contract in the
 * selection dialog, or a position-click message each fill optionCodes, EndDates and
 * OptionCodeItems, raising endFlag while they set EndDate and OptionCodeItem so the property
 * callbacks stay quiet, then call LoadOptionItemInfo once. Later changes to EndDate or
 * OptionCodeItem from the view reload through UpdateByEndDate or OnOptionCodeChanged. Basket order
 * messages fill a shared confirm view model and show a single reused confirm window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote.Controls;
using QUABERIX.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Option.Models;
using Bribebex.PTrade.Option.ViewModels;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// NonShared makes MEF build a new panel for each import, so each panel has its own contract
    /// list, flags and confirm window.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared), Export("OptionEntrustPanelViewModel", typeof (IPlugin))]
    public class OptionEntrustPanelViewModel : OptionEntrustPanel
    {
        /// <summary>
        /// All contracts of the current underlying, copied from AllOptionStockCodeDic; EndDates and
        /// OptionCodeItems are built from it. ClearAuxiliary sets it to null, and IsValidCode then
        /// reports the code as invalid.
        /// </summary>
        private List<OptionQryOptionCodeResponse> optionCodes;
        /// <summary>
        /// Raised while EndDate and OptionCodeItem are set together; UpdateByEndDate and
        /// OnOptionCodeChanged return early while it is true, so one bulk fill runs
        /// LoadOptionItemInfo once instead of once per assignment.
        /// </summary>
        private bool endFlag;

        #region 绑定属性
        /// <summary>
        /// 期权 认购/认沽
        /// </summary>
        public char OptionType
        {
            get { return this.GetValue(() => this.OptionType); }
            set { this.SetValue(() => this.OptionType, value); }
        }
        
        /// <summary>
        /// 当前期数的到期日集合
        /// </summary>
        public ObservableCollection<int> EndDates
        {
            get { return this.GetValue(() => this.EndDates); }
            set { this.SetValue(() => this.EndDates, value); }
        }

        /// <summary>
        /// 当前选中的到期日
        /// </summary>
        public int EndDate
        {
            get { return this.GetValue(() => this.EndDate); }
            // UpdateByEndDate is passed to SetValue as this property's callback, which reloads the
            // contract list for the new expiry.
            set { this.SetValue(() => this.EndDate, value, () => UpdateByEndDate()); }
        }
        
        /// <summary>
        /// 期权合约 集合
        /// </summary>
        public ObservableCollection<OptionQryOptionCodeResponse> OptionCodeItems
        {
            get { return this.GetValue(() => this.OptionCodeItems); }
            set { this.SetValue(() => this.OptionCodeItems, value); }
        }

        /// <summary>
        /// 当前期权合约
        /// </summary>
        public OptionQryOptionCodeResponse OptionCodeItem
        {
            get { return GetValue(() => this.OptionCodeItem); }
            // OnOptionCodeChanged is passed as the callback, which reloads the panel for the
            // chosen contract.
            set { this.SetValue(() => this.OptionCodeItem, value, () => this.OnOptionCodeChanged()); }
        }
        #endregion

        /// <summary>
        /// Copies the chosen contract into the order fields, asks for its quote snapshot, then
        /// updates price step, precision, order types, amount step and enable amount in that order.
        /// It is async void, so callers continue before the enable amount arrives, and
        /// SetDefaultEntrustAmount only runs after that await.
        /// </summary>
        protected virtual async void LoadOptionItemInfo()
        {
            this.OptionType = this.OptionCodeItem.OptionType;
            // A put ('P') always clears the covered flag; for any other type the current value is
            // kept.
            this.IsCovered = this.OptionType == 'P' ? false : this.IsCovered;
            this.StockCode = this.OptionCodeItem.OptionCode;
            this.StockName = this.OptionCodeItem.OptionName;
            this.ExchangeType = this.OptionCodeItem.ExchangeType;
            // Takes the first market code mapped for this exchange type, or null when the mapping
            // yields none.
            var marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCodeByCodeType(this.ExchangeType, EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(6426)).FirstOrDefault();
            // The snapshot goes to OnQuoteSnapshotChange, which may also fill the order price.
            QuoteHelper.GetSnapshot(StockCode, marketCode, this.OnQuoteSnapshotChange, null);
            this.UpdateEntrustPriceInterval();
            this.UpdatePricePrecision();
            // InitialEntrustProps replaces the bound EntrustProps collection, so it runs
            // synchronously on the UI dispatcher after the price step and precision have been set.
            Application.Current.Dispatcher.Invoke(this.InitialEntrustProps);
            this.UpdateEntrustAmountInterval();
            await this.UpdateEnableAmount();
            this.SetDefaultEntrustAmount();
            this.FocusedElement = FocusedElement.EntrustPrice;
        }

        /// <summary>
        /// 委托价格改变时重新
        /// </summary>
        protected override async void OnEntrustPriceChanged()
        {
            // The enable amount is refreshed for the new price first, then the order balance is
            // recomputed.
            await this.RefreshEnableAmount();
            this.UpdateEntrustBalance();
        }

        #region Ovrride
        /// <summary>
        /// Defaults for a fresh panel: call, open, a fixed exchange type, and a price step of
        /// 0.0001 until UpdateEntrustPriceInterval sets the contract's own step.
        /// </summary>
        protected override void InitialValues()
        {
            base.InitialValues();
            this.OptionType = 'C';
            this.EntrustOC = 'O';
            this.ExchangeType = EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4272);
            this.EntrustPriceInterval = 0.0001;
        }
        
        /// <summary>
        /// Builds the order-type list from system configuration in the order of the chosen keys, so
        /// the first key becomes the default EntrustProp.
        /// </summary>
        protected override void InitialEntrustProps()
        {
            var price = ((Global)IoC.Get<IGlobal>(null)).SystemConfig[EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4278)][EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4302)].Items;
            string[] keys = new string[] { };
            // One exchange type offers seven order types, any other five; both lists start with
            // the same two keys.
            if (ExchangeType == EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4328))
            {
                //普通委托 到价/对盘/五档/最优/市价剩撤/市价转限价
                keys = new[] { EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4334), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4340), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4350), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4356), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4362), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4368), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4374) };
            }
            else
            {
                keys = new[] { EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4334), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4340), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4380), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4390), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4400) };
            }
            var props = new List<ConfigItem>();
            // configs is a deferred query, so each FirstOrDefault enumerates the config items
            // again and gets new ConfigItem objects; renaming value below changes only the copy
            // put into props, not the stored configuration.
            var configs = price.Select(x =>new ConfigItem(){Key =x.Key,Name= x.Name });
            foreach (var filterKey in keys)
            {
                var value = configs.FirstOrDefault(i => i.Key == filterKey);
                // Only the first shared key gets a different display name.
                if(filterKey == EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4334))
                {
                    value.Name = EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4410);
                }
                props.Add(value);
            }
            this.EntrustProps = props.GoObservableCollection();
            // With the keys above, props[0] is always the first shared key, which becomes the
            // selected order type.
            this.EntrustProp = props[0].Key;
        }
        
        /// <summary>
        /// The buy amount is not computed here; the enable amount comes from UpdateEnableAmount and
        /// RefreshEnableAmount, and this override only completes its task after a one-millisecond
        /// delay.
        /// </summary>
        protected override async Task UpdateEnableBuyAmount()
        {
            await Task.Delay(1);
        }

        /// <summary>
        /// 获取委托价格精度
        /// </summary>
        protected override void UpdateEntrustPriceInterval()
        {
            // The price step comes from the company rule for this user, looked up from the loaded
            // contract list, contract code and exchange type.
            this.EntrustPriceInterval = CompanyService.Instance
                .GetCompany(OptionUser)
                .GetOptionEntrustPriceInterval(this.optionCodes, this.StockCode, this.ExchangeType);
        }

        /// <summary>
        /// 是否是有效代码
        /// </summary>
        /// <returns></returns>
        protected override bool IsValidCode()
        {
            // Valid only when a quote code is selected, the typed underlying code equals its
            // ProdCode and a contract list is loaded.
            return TargetQuoteCode != null
                && TargetStockCode == TargetQuoteCode.ProdCode
                && this.optionCodes != null;
        }

        /// <summary>
        /// 清除辅助数据
        /// </summary>
        protected override void ClearAuxiliary()
        {
            // EndDates is cleared before EndDate so that the EndDate callback returns early;
            // setting OptionCodeItem to null likewise makes OnOptionCodeChanged return without
            // loading.
            EndDates = null;
            EndDate = 0;
            OptionCodeItems = null;
            OptionCodeItem = null;
            EnableAmount = null;
            this.optionCodes = null;
        }

        /// <summary>
        /// 计算委托金额
        /// </summary>
        protected override void UpdateEntrustBalance(bool IsRatio = false)
        {
            // Reset first, so the balance reads 0 when no contract is chosen.
            this.EntrustBalance = 0.00;
            if (OptionCodeItem == null)
            {
                return;
            }
            // Price times amount times the contract's AmountPerHand; for example 10 lots at 0.25
            // with AmountPerHand 10000 give 2.5 * 10000 = 25000.
            var count = EntrustAmount * EntrustPrice;
            var rate = OptionCodeItem.AmountPerHand;
            this.EntrustBalance = count * rate;
        }

        /// <summary>
        /// Order types in this list carry no limit price, so the price check passes at once for
        /// them; all others need a non-zero price.
        /// </summary>
        protected override bool CheckEntrustPrice()
        {
            if (new[]
            {
                EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4380),
                EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4390),
                EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4400),
                EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4350),
                EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4356),
                EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4362),
                EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4368),
                EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4374) //市价转限价
            }.Contains(EntrustProp))
                return true;
            // A null price or one equal to 0 shows a message, moves focus back to the price box
            // and blocks the order.
            if (EntrustPrice == null || EntrustPrice.Value.DoubleEquals(0.0))
            {
                MessageBox.Info(ERROR_ENTRUST_PRICE, EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4418));
                this.FocusedElement = FocusedElement.EntrustPrice;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Without splitting, the base class sends one order. Otherwise the amount is split into a
        /// list of amounts, checked against a configured maximum count, and each part is sent in
        /// one batch call.
        /// </summary>
        protected override async Task<Reply> Entrust()
        {
            Reply response;

            if (this.SplitType == SplitTypeEnum.None)
            {
                response = await base.Entrust();
            }
            else
            {
                var amountList = TradeHelper.GetSplitAmountList(this.SplitType,
                    SplitModeEnum.BatchSplit,
                    this.StockType,
                    this.ExchangeType,
                    this.EntrustProp,
                    this.EntrustAmount.Value, true,
                    CurrentUser.NodeType);

                // If the split yields more parts than this setting allows, for example 12 parts
                // against a limit of 10, an error reply is returned and nothing is sent.
                var maxCount = SettingService.Read<int>(EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(6454));
                if (amountList.Count > maxCount)
                {
                    var reply = new Reply();
                    reply.SetError(EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(6512));
                    return reply;
                }
                // Every request shares all fields but its amount; StockCode is the underlying code
                // and OptionCode the contract code, a null price falls back to
                // DefaultEntrustPrice, and CoveredFlag is '1' only when covered.
                var entrustRequests = amountList.Select(amount => new OptionEntrustRequest(OptionUser)
                {
                    ExchangeType = this.ExchangeType,
                    StockCode = this.TargetStockCode,
                    OptionCode = StockCode,
                    EntrustPrice = this.EntrustPrice ?? this.DefaultEntrustPrice,
                    EntrustAmount = amount,
                    EntrustBS = this.EntrustBS,
                    EntrustOC = this.EntrustOC,
                    CoveredFlag = IsCovered ? '1' : '\0',
                    EntrustProp = this.EntrustProp
                }).ToList();
                var result = await OptionUser.BatchEntrust(entrustRequests);
                response = result;
            }
            
            return response;
        }
        #endregion

        #region Command
        /// <summary>
        /// 标的 改变
        /// </summary>
        public ICommand TargetQuoteCodeSelectedCommand => new DelegateCommand(OnTargetQuoteCodeSelected);

        /// <summary>
        /// 代码改变并失去焦点
        /// </summary>
        public ICommand TargetStockCodeChangedCommand => new DelegateCommand(this.OnTargetStockCodeChanged);

        /// <summary>
        /// 代码选择
        /// </summary>
        public ICommand ShowOptionSelectWndCommand => new DelegateCommand(ShowOptionSelectWnd);

        /// <summary>
        /// 设置拆分单
        /// </summary>
        public ICommand SplitSettingCommand => new DelegateCommand(SplitSetting);
        #endregion

        #region 绑定事件
        /// <summary>
        /// Runs when an underlying is chosen; it loads that underlying's contracts, selects the
        /// earliest expiry and its first contract, and reports an error when the underlying has no
        /// contracts.
        /// </summary>
        protected void OnTargetQuoteCodeSelected()
        {
            //处理 ETF 单只 品种
            this.optionCodes = new List<OptionQryOptionCodeResponse>();
            // Contracts are looked up by the underlying's ProdCode.
            if (OptionUser.TradeData.AllOptionStockCodeDic.TryGetValue(TargetQuoteCode.ProdCode, out var opItems))
            {
                this.optionCodes = opItems.ToList();
                // Raised so the EndDate and OptionCodeItem assignments below do not each trigger a
                // reload.
                this.endFlag = true;
                // Sorted distinct expiry dates; contracts with expiries 3, 1, 3 give EndDates 1,
                // 3.
                var endDates =
                    this.optionCodes.OrderBy(c => c.EndDate).Select(c => c.EndDate).Distinct().ToList();
                this.EndDates = new ObservableCollection<int>(endDates);
                // The earliest expiry is selected, and the first contract with that expiry becomes
                // the current one.
                this.EndDate = EndDates.First();
                var items = this.optionCodes.Where(x => x.EndDate == EndDate);
                OptionCodeItem = items.First();
                OptionCodeItems = new ObservableCollection<OptionQryOptionCodeResponse>(items);
                this.endFlag = false;
                // A single load for the final selection, after the guard is lowered.
                LoadOptionItemInfo();
            }
            else
            {
                // Unknown underlying: contract data is cleared, an error is shown and focus moves
                // to the buy/sell choice.
                this.ClearAuxiliary();
                MessageBox.Error(string.Format(EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4426), TargetQuoteCode.ProdCode), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4462));
                this.FocusedElement = FocusedElement.EntrustBS;
            }
        }

        private void OnTargetStockCodeChanged()
        {
            // On an invalid code both the typed input and the contract data are cleared.
            if (!IsValidCode())
            {
                this.ClearInput();
                this.ClearAuxiliary();
            }
        }

        /// <summary>
        /// Lets the user pick a contract in a dialog, then loads its underlying with the matching
        /// expiry and contract selected instead of the earliest ones.
        /// </summary>
        private void ShowOptionSelectWnd()
        {
            QuoteHelper.InitOptionDataProcess();
            var optionSelectedWnd = new OptionSelectedWnd(new List<string>(){EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4470), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4482)});
            optionSelectedWnd.ShowDialog();
            // Closing the dialog without a choice leaves the panel unchanged.
            if (string.IsNullOrEmpty(optionSelectedWnd.SelectedCode))
            {
                return;
            }
            StockCode = optionSelectedWnd.SelectedCode;
            
            //更新品种
            if (OptionUser.TradeData.AllOptionCodeDic.TryGetValue(StockCode, out var optionItem))
            {
               // The market code comes from the contract's exchange type, and the snapshot
               // requested is that of the contract's underlying code.
               string marketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(optionItem.ExchangeType);
                QuoteHelper.GetSnapshot(optionItem.StockCode, marketCode, snapshot =>
                {
                    // The underlying is only set once its snapshot arrives; a failed request runs
                    // the second callback, which shows an error.
                    TargetQuoteCode = new QuoteCode
                    {
                        ProdCode = snapshot.ProdCode,
                        MarketCode = snapshot.MarketCode
                    };
                    TargetStockCode = optionItem.StockCode;
                    if (OptionUser.TradeData.AllOptionStockCodeDic.TryGetValue(TargetQuoteCode.ProdCode, out var opItems))
                    {
                        this.optionCodes = opItems.ToList();
                        this.endFlag = true;
                        var endDates =
                            this.optionCodes.OrderBy(c => c.EndDate).Select(c => c.EndDate).Distinct().ToList();
                        this.EndDates = new ObservableCollection<int>(endDates);
                        // The chosen contract's expiry and the contract itself are selected,
                        // rather than the first ones.
                        this.EndDate = EndDates.First(e=>e==optionItem.EndDate);
                        var items = this.optionCodes.Where(x => x.EndDate == EndDate);
                        OptionCodeItem = items.First(p=>p.OptionCode==optionItem.OptionCode);
                        OptionCodeItems = new ObservableCollection<OptionQryOptionCodeResponse>(items);
                        this.endFlag = false;
                        LoadOptionItemInfo();
                    }
                }, () => MessageBox.Error(string.Format(EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(6562), optionItem.StockCode), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4462)));
            }
            else
            {
                // The chosen code is not a known contract, so only an error is shown.
                MessageBox.Error(String.Format(EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4426),StockCode), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4462));
            }
        }

        private void SplitSetting()
        {
            var screen = IoC.Get<IScreen>(EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4494));
            var selectMessage = new SettingMenuSelectMessage
            {
                IsParentMenu = false,
                SelectMeunName = EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4542)
            };
            // The menu message is published before the settings dialog opens, so the dialog can
            // open on that menu.
            this.EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>()
                .Publish(selectMessage);
            this.WindowManager.ShowDialog(screen);
        }
        #endregion

        #region 业务方法
        private void OnOptionCodeChanged()
        {
            // Returns when the contract was cleared or while a bulk fill holds endFlag.
            if (OptionCodeItem == null)
            {
                return;
            }
            if (this.endFlag)
            {
                return;
            }

            LoadOptionItemInfo();
        }

        private void UpdateByEndDate()
        {
            // A null list means the data was just cleared, so there is nothing to reload.
            if (EndDates == null)
            {
                return;
            }
            if (this.endFlag)
            {
                return;
            }

            //处理 ETF 单只 品种 
            if (this.optionCodes.Any(s => s.EndDate == EndDate))
            {
                var items = this.optionCodes.Where(c => c.EndDate == EndDate);
                OptionCodeItem = items.First();
                OptionCodeItems = new ObservableCollection<OptionQryOptionCodeResponse>(items);
                LoadOptionItemInfo();
            }
        }

        /// <summary>
        /// Handles a click on a position: sets a closing order whose side depends on the holding
        /// type, then loads the position's underlying and contract. Holding types other than the
        /// three below leave side and covered flag unchanged.
        /// </summary>
        private void OnOptionRPAMouseDoubleClic(OptionPositionClickMessage message)
        {
            if (message.QuoteCode == null)
                return;
            switch (message.PositionInfo.HoldType)
            {
                case '0': //Long
                    this.EntrustBS = '2';
                    this.EntrustOC = 'C';
                    this.IsCovered = false;
                    break;
                case '1': //Short
                    this.EntrustBS = '1';
                    this.EntrustOC = 'C';
                    this.IsCovered = false;
                    break;
                case '2': //COVERED 备兑
                    this.EntrustBS = '1';
                    this.EntrustOC = 'C';
                    this.IsCovered = true;
                    break;
            }

            // The target quote code comes from the company rule for the clicked position, and the
            // underlying's contracts are then filled as in the other entry points.
            if (OptionUser.TradeData.AllOptionCodeDic.TryGetValue(message.OptionCode, out var optionItem))
            {
                this.TargetQuoteCode = CompanyService.Instance.GetCompany(OptionUser).GetOptionQuoteCode(message);
                this.TargetStockCode = TargetQuoteCode.ProdCode;
                if (OptionUser.TradeData.AllOptionStockCodeDic.TryGetValue(TargetQuoteCode.ProdCode, out var opItems))
                {
                    this.optionCodes = opItems.ToList();
                    this.endFlag = true;
                    var endDates =
                        this.optionCodes.OrderBy(c => c.EndDate).Select(c => c.EndDate).Distinct().ToList();
                    this.EndDates = new ObservableCollection<int>(endDates);
                    this.EndDate = EndDates.First(e => e == optionItem.EndDate);
                    var items = this.optionCodes.Where(x => x.EndDate == EndDate);
                    OptionCodeItem = items.First(p => p.OptionCode == optionItem.OptionCode);
                    OptionCodeItems = new ObservableCollection<OptionQryOptionCodeResponse>(items);
                    this.endFlag = false;
                    LoadOptionItemInfo();
                }
            }
            else
            {
                // The clicked position's contract is unknown, so only an error is shown.
                MessageBox.Error(String.Format(EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4426), message.OptionCode), EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4462));
            }
        }

        /// <summary>
        /// Quote Change
        /// </summary>
        /// <param name="snapshot"></param>
        private void OnQuoteSnapshotChange(QuoteSnapshot snapshot)
        {
            // The snapshot's codes become the panel's quote code and are passed on through
            // PublistQuoteCodeMessage before the price is set.
            this.QuoteCode = new QuoteCode()
            {
                ProdCode = snapshot.ProdCode,
                MarketCode = snapshot.MarketCode
            };
            this.PublistQuoteCodeMessage(this.QuoteCode);
            this.SetPriceByOperationHandicap(snapshot);
        }

        /// <summary>
        /// 视图价格
        /// </summary>
        /// <param name="snapshot"></param>
        private void SetPriceByOperationHandicap(QuoteSnapshot snapshot)
        {
            // If the first setting is true, one shared level setting is used; otherwise buy side
            // ('1') and any other side read separate settings.
            var handicap = SettingService.Read<bool>(EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4598)) ? SettingService.Read<Handicap>(EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4786)) : this.EntrustBS == '1' ? SettingService.Read<Handicap>(EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4724)) : SettingService.Read<Handicap>(EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4660));
            if (handicap != Handicap.None)
            {
                var price = QuoteHelper.GetHandicapPrice(snapshot, handicap);
                // A level price equal to 0 falls back to the previous close; Handicap.None leaves
                // the price as it is.
                this.EntrustPrice = price.DoubleEquals(0.00) ? (double?) snapshot.PreClose : price;
            }
        }

        /// <summary>
        /// 下单完成直接关闭的窗口
        /// </summary>
        private Window confirmWindow;
        /// <summary>
        /// Built once in the constructor and reused for every basket confirmation, with the window
        /// kept hidden between uses.
        /// </summary>
        private OptionEntrustConfirmViewModel confirmViewModel;
        private void EntrustCompleteCloseWndCollapseOnMessage(WindowRPAMessage message)
        {
            // A value of 0 or less hides the confirm window.
            if (message.IsRunRPA <= 0)
            {
                this.CollapseConfirmWindow();
            }
        }

        private void CollapseConfirmWindow()
        {
            // Does nothing until the window has been created once; the hide itself is marshalled
            // to the UI thread.
            if (this.confirmWindow != null)
            {
                Execute.OnUIThread(HideConfirmWindow);
            }
        }

        private void HideConfirmWindow() { this.confirmWindow.Hide(); }

        private void ShowConfirmWindow() { this.confirmWindow.Show(); }

        /// <summary>
        /// Any open confirm window is hidden before it is refilled with the new order.
        /// </summary>
        private void EntrustRPAMouseDoubleClicOnMessage(BasketEntrustRAPMeaasge message)
        {
            this.CollapseConfirmWindow();
            this.ShowEntrustConfirm(message);
        }

        private void ShowEntrustConfirm(BasketEntrustRAPMeaasge message)
        {
            // The target code is chosen from the message's exchange type and used for both the
            // quote code and TargetStockCode.
            var targetCode = message.ExchangeType == EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4272) ? EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4858) : EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(4842);
            var quoteCode = new QuoteCode(targetCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(message.ExchangeType));
            this.UpdateQuoteCode(quoteCode);
            this.TargetStockCode = targetCode;
            this.StockCode = message.StockCode;
            this.EntrustProp = message.EntrustProp;
            this.EntrustAmount = message.EntrustAmount;
            this.EntrustPrice = message.EntrustPrice;

            // Without confirmation enabled, the message only fills the order fields.
            if (this.NeedConfirmEntrust)
            {
                // GroupId 133 gives confirm type '0', any other group '1'.
                this.confirmViewModel.ComfirmType = GroupId == 133 ? '0' : '1';
                this.confirmViewModel.ExchangeType = this.ExchangeType;
                this.confirmViewModel.TargetStockCode = this.TargetStockCode;
                this.confirmViewModel.EntrustBS = this.EntrustBS;
                this.confirmViewModel.EntrustProp = this.EntrustProp;
                this.confirmViewModel.EntrustPrice = this.EntrustPrice ?? this.DefaultEntrustPrice;
                this.confirmViewModel.EntrustAmount = this.EntrustAmount ?? 0;
                confirmViewModel.StockCode = StockCode;
                confirmViewModel.StockName = StockName;
                confirmViewModel.IsCovered = IsCovered;
                confirmViewModel.EntrustOC = EntrustOC;
                // The window is created on first use; later it is only shown again, since hiding
                // does not close it.
                if (this.confirmWindow == null)
                {
                    this.confirmWindow = this.WindowManager.ShowWindow(this.confirmViewModel, null, true, true);
                }
                else
                {
                    Execute.OnUIThread(ShowConfirmWindow);
                }
            }
        }
        #endregion

        protected override void RegisterMessages()
        {
            base.RegisterMessages();
            // Adds position-click handling on top of the base subscriptions, filtered by
            // FilterMessage.
            SubscribeMessage<OptionPositionClickMessage>(OnOptionRPAMouseDoubleClic, FilterMessage);
        }

        public OptionEntrustPanelViewModel()
        {
            // IsRPA is set on the shared confirm view model that ShowEntrustConfirm fills.
            this.confirmViewModel = new OptionEntrustConfirmViewModel() { IsRPA = true };
        }

        private async Task RefreshEnableAmount()
        {
            // Cleared first, so an error reply, a missing code or a missing price leaves it null.
            this.EnableAmount = null;

            // A null price makes the lifted comparison false, so no query is sent.
            if (!string.IsNullOrEmpty(this.TargetStockCode) && this.EntrustPrice > 0)
            {
                var reply = await this.QueryEnableAmount();
                if (!reply.HasError)
                {
                    var response = reply as Reply<OptionQryEnAmountResponse>;
                    if (!string.IsNullOrEmpty(response.Response.NoticeInfo))
                    {
                        // The notice is shown as a warning, and the amount is still taken.
                        MessageBox.Warn(response.Response.NoticeInfo, EiuahPciMpXesN1IY2.nbYuh82S9yqgZngcP9.aX7VyJWgQi(6598));
                    }
                    this.EnableAmount = response.Response.EnableAmount;
                }
            }
        }
    }
}
