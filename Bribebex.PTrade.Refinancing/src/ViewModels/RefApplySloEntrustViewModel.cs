/*
 * Backs an order panel that places securities-lending reservation requests through PTradeApi.
 * Selecting a quote code sets the exchange type, checks the code with the server and, if that
 * passes, stores the stock's details and queries the available amount for the current reservation
 * mode. Changing the mode runs that query again. OnEntrust checks the input, may show a
 * confirmation dialog, blocks a second submission while one is pending, sends the request and then
 * refreshes, notifies and clears as the panel flags direct.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Refinancing.ViewModels
{
    /// <summary>
    /// 融券预约委托视图模型
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("RefApplySloEntrustViewModel", typeof(IPlugin))]
    public class RefApplySloEntrustViewModel : EntrustPanel
    {
        /// <summary>
        /// 融券预约方式
        /// </summary>
        public ObservableCollection<ConfigItem> RefpreapplyModes
        {
            get { return this.GetValue(() => RefpreapplyModes); }
            set { this.SetValue(() => RefpreapplyModes, value); }
        }

        /// <summary>
        /// 融券预约方式
        /// </summary>
        public string RefpreapplyMode
        {
            get { return this.GetValue(() => RefpreapplyMode); }
            // The callback re-queries the available amount, so picking another reservation mode
            // updates EnableAmount for that mode.
            set { this.SetValue(() => RefpreapplyMode, value, async () => { await UpdateEnableAmount(); }); }
        }

        /// <summary>
        /// 融券期限(天数)
        /// </summary>
        public int RefTerm
        {
            get { return GetValue(() => RefTerm); }
            set { SetValue(() => RefTerm, value); }
        }

        /// <summary>
        /// 验证证券代码
        /// </summary>
        /// <param name="exchangeType">交易所类型</param>
        /// <param name="stockCode">证券代码</param>
        protected override async Task<Reply<InputConfirmResponse>> CheckStockCode(string exchangeType, string stockCode)
        {
            RefcodeCheckRequest request = new RefcodeCheckRequest(CreUser)
            {
                ExchangeType = exchangeType,
                StockCode = stockCode,
            };
            // The check goes through the lending-specific confirm call, not a generic stock-code
            // check.
            return await (CreUser.Api as PTradeApi).RefStockCodeConfirm(request);
        }

        /// <summary>
        /// 正股代码选中后处理
        /// </summary>
        protected override async Task OnQuoteCodeSelected()
        {
            QuoteCode quoteCode = QuoteCode;
            if (quoteCode != null)
            {
                // ExchangeType is set before the check because CheckStockCode, UpdateEnableAmount
                // and Entrust all read it.
                ExchangeType = quoteCode.MarketCode.MarketCodeToExchangeType();
                PublistQuoteCodeMessage(quoteCode);
                Reply<InputConfirmResponse> reply = await CheckStockCode(ExchangeType, quoteCode.ProdCode);
                // On a failed check the input is cleared and focus returns to the stock-code
                // field. The early return skips InitialStockCodeInfo, so no stale stock details or
                // amount are loaded.
                if (reply.HasError)
                {
                    ClearInput();
                    MessageBox.Error(reply.ErrorInfo, "输入有误");
                    FocusedElement = FocusedElement.StockCode;
                    return;
                }

                await InitialStockCodeInfo(reply.Response);
            }
        }

        /// <summary>
        /// 清理辅助功能信息
        /// </summary>
        protected override void ClearAuxiliary()
        {
            // Both are reset to null, so the panel shows no confirm data or available amount until
            // a new code is checked.
            InputConfirmResult = null;
            EnableAmount = null;
        }

        /// <summary>
        /// 初始证券代码基本信息
        /// </summary>
        /// <param name="inputConfirm">输入确认信息</param>
        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            // The confirm result, name and type are stored first. The available-amount query runs
            // last, once the new stock and ExchangeType are in place.
            InputConfirmResult = inputConfirm;
            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;
            //更新委托基本数量
            UpdateEntrustAmountUnit();
            UpdateEntrustAmountInterval();

            //更新可用数量
            await UpdateEnableAmount();
        }

        /// <summary>
        /// 更新可用数量
        /// </summary>
        protected override async Task UpdateEnableAmount()
        {
            // The query is keyed by exchange, stock code and mode. A change to any of these needs
            // a new call, which is why the mode setter triggers one.
            RefApplyAmountQryRequest request = new RefApplyAmountQryRequest(CreUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                RefpreapplyMode = RefpreapplyMode
            };
            var reply = await ((PTradeApi)CreUser.Api).QueryRefApplyAmount(request);
            if (!reply.HasError)
            {
                // Only a successful reply updates the amount. For example, HighAmount 5000 shows
                // 5000, while an error reply leaves the earlier value in place.
                EnableAmount = reply.Response.HighAmount;
            }
        }

        /// <summary>
        /// When opened.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
        }

        /// <summary>
        /// 初始委托属性值
        /// </summary>
        protected override void InitialEntrustProps()
        {
            // The choices come from the "refapplymode" entry of the margin config section. Each
            // one is copied into a new ConfigItem carrying only Key and Name.
            var refpreapplyModes = Global.SystemConfig[EntrustPanel.SYS_SEC_MARGIN]["refapplymode"]
                .Items;
            var items = new List<ConfigItem>();
            items = refpreapplyModes.Select(c => new ConfigItem()
            {
                Key = c.Key,
                Name = c.Name
            }).ToList();
            RefpreapplyModes = items.GoObservableCollection();
            // Defaults to the first configured mode, so the config entry needs at least one item.
            // Because this goes through the setter, it also starts an available-amount query.
            RefpreapplyMode = RefpreapplyModes[0].Key;
        }

        /// <summary>
        /// 检查用户输入
        /// </summary>
        protected override bool CheckInput()
        {
            // The && short-circuits, so the amount is checked only when the stock code passes.
            return CheckStockCode() && CheckEntrustAmount();
        }

        /// <summary>
        /// 融券预约委托确认
        /// </summary>
        protected override bool ConfirmEntrust()
        {
            // The dialog gets a fixed direction of '1'. A null EntrustAmount is shown as 0.
            RefEntrustConfirmViewModel refEntrustConfirmViewModel = new RefEntrustConfirmViewModel
            {
                EntrustBS = '1',
                ExchangeType = ExchangeType,
                StockCode = QuoteCode.ProdCode,
                StockName = StockName,
                EntrustAmount = EntrustAmount ?? 0,
                RefTerm = RefTerm,
                RefpreapplyMode = RefpreapplyMode
            };
            var result = WindowManager.ShowDialog(refEntrustConfirmViewModel);
            // ShowDialog gives a nullable bool, so both a null and a false result count as a
            // cancel.
            return result == true;
        }

        /// <summary>
        /// 融券预约委托处理
        /// </summary>
        protected override async Task OnEntrust()
        {
            if (!CheckInput())
            {
                return;
            }

            // The dialog is shown only when NeedConfirmEntrust is set. Declining it ends the order
            // without sending anything.
            if (NeedConfirmEntrust && !ConfirmEntrust())
            {
                return;
            }

            // A pending submission makes later calls return here, which stops duplicate requests.
            if (IsWaiting)
            {
                return;
            }

            // IsWaiting is cleared in the finally block below, also when Entrust throws instead of
            // returning an error reply.
            IsWaiting = true;
            try
            {
                var reply = await Entrust();
                if (reply.HasError)
                {
                    // On failure the failed-order sound plays and the server's error text is
                    // shown. The input is left as it was so it can be corrected.
                    Utility.PlaySound(EntrustFailedSoundFile);
                    MessageBox.Error(reply.ErrorInfo, "输入有误");
                }
                else
                {
                    // The refresh message is published before the sound and the notice, so order
                    // lists can reload right away.
                    UpdateEntrustQueryInfo();
                    Utility.PlaySound(EntrustSuccessSoundFile);
                    if (NeedNotifyEntrustSuccess)
                    {
                        NotifyEntrustSuccess(reply);
                    }

                    //同时自动加入自选股
                    if (EntrustBS == '1' && NeedAddOptional)
                    {
                        // The stock is added to the watch list only for direction '1' and when
                        // NeedAddOptional is set.
                        AddOptional();
                    }

                    // When both flags are set, clearing the code takes precedence and ClearInput
                    // is not called.
                    if (NeedClearInput && NeedClearCode)
                    {
                        ClearCode();
                    }
                    else if (NeedClearInput)
                    {
                        ClearInput();
                    }
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// 融券预约委托
        /// </summary>
        protected override async Task<Reply> Entrust()
        {
            // The request uses the same mode and term shown in the dialog. A null EntrustAmount is
            // sent as 0.
            RefApplySloRequest request = new RefApplySloRequest(CreUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                EntrustAmount = EntrustAmount ?? 0,
                RefTerm = RefTerm,
                RefpreapplyMode = RefpreapplyMode
            };
            return await (CreUser.Api as PTradeApi).RefApplySloAsync(request);
        }

        /// <summary>
        /// 更新委托查询信息
        /// </summary>
        protected override void UpdateEntrustQueryInfo()
        {
            // The message carries this panel's GroupId and itself as Source with ENTRUST mode, so
            // subscribers can pick out refreshes meant for their group.
            AHStockRefreshMessage message = new AHStockRefreshMessage
            {
                GroupId = GroupId,
                Source = this,
                Mode = SubscribeMode.ENTRUST
            };
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(message);
        }

        /// <summary>
        /// 通知委托成功
        /// </summary>
        /// <param name="reply">应答数据</param>
        protected override void NotifyEntrustSuccess(Reply reply)
        {
            // Entrust returns the RefApplySloAsync reply, so the cast is expected to yield
            // Reply<RefApplySloResponse>; a reply of any other type would make the cast return
            // null and the Response access throw.
            RefApplySloResponse response = (reply as Reply<RefApplySloResponse>).Response;
            // The success notice shows the reservation id returned by the server as the contract
            // number.
            MessageBox.Success(string.Format("预约还券委托成功,合同编号:[{0}]", response.RefpreapplyId), "委托结果");
        }
    }
}
