/*
 * Drives an entry form for an option ask-price request: the user picks an underlying security and
 * enters a notional principal, a premium, an equity direction and a date range, and confirming
 * sends these to the trade API. OnOpened has to run first, because it resolves the quotation
 * panel, sets both dates to today, joins a group and loads the equity-position choices. Choosing a
 * security publishes it to views in the same group, and editing the stock text clears the chosen
 * snapshot. On confirm, the values are validated and the request is built from the service's
 * underlying-code dictionary; on success, a refresh message is published for the query view.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Common.Models;
using Bribebex.Core;

namespace Bribebex.PTrade.OTCSwap.ViewModels
{
    /// <summary>
    /// 期权询价录入窗体
    /// </summary>
    [Export("AddAskPriceViewModel", typeof(IScreen))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AddAskPriceViewModel : Plugin
    {
        /// <summary>
        /// 行情面板
        /// </summary>
        public IQuotationPanel QuotationPanel
        {
            get { return GetValue(() => QuotationPanel); }
            set { SetValue(() => QuotationPanel, value); }
        }

        #region 绑定属性

        /// <summary>
        /// 期初名义本金
        /// </summary>
        public double OccurBalance
        {
            get { return GetValue(() => OccurBalance); }
            set { SetValue(() => OccurBalance, value); }
        }

        /// <summary>
        /// 期初权利金
        /// </summary>
        public double OccurAmount
        {
            get { return GetValue(() => OccurAmount); }
            set { SetValue(() => OccurAmount, value); }
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCodeText
        {
            get { return GetValue(() => StockCodeText); }
            set { SetValue(() => StockCodeText, value); }
        }

        /// <summary>
        /// 基础交易证券代码:6位数字代码
        /// </summary>
        public QuoteSnapshot OptUnderlyCode
        {
            get { return GetValue(() => OptUnderlyCode); }
            set { SetValue(() => OptUnderlyCode, value); }
        }

        /// <summary>
        /// 起始日期:YYYYMMDD
        /// </summary>
        public int BeginDate
        {
            get { return GetValue(() => BeginDate); }
            set { SetValue(() => BeginDate, value); }
        }

        /// <summary>
        /// 终止日期:YYYYMMDD
        /// </summary>
        public int EndDate
        {
            get { return GetValue(() => EndDate); }
            set { SetValue(() => EndDate, value); }
        }

        public ObservableCollection<ConfigItem> EquityPositions
        {
            get { return GetValue(() => EquityPositions); }
            set { SetValue(() => EquityPositions, value); }
        }

        /// <summary>
        /// 股权方向
        /// </summary>
        public ConfigItem EquityPosition
        {
            get { return GetValue(() => EquityPosition); }
            set { SetValue(() => EquityPosition, value); }
        }

        #endregion


        #region 命令

        /// <summary>
        /// 确定
        /// </summary>
        public DelegateCommand OKCommand
        {
            // A new DelegateCommand wrapping OnOK is created on every read of the property.
            get { return new DelegateCommand(OnOK); }
        }
      
        public DelegateCommand QuoteCodeSelectedCommand
        {
            get { return new DelegateCommand(OnQuoteCodeSelected); }
        }
      
        public DelegateCommand StockCodeChangedCommand
        {
            get { return new DelegateCommand(OnStockCodeChanged); }
        }
        #endregion


        /// <summary>
        /// 构造函数
        /// </summary>
        public AddAskPriceViewModel()
        {
        }


        /// <summary>
        /// The quotation panel is resolved before UpdateGroup runs, because UpdateGroup passes the
        /// group id on to the panel and would skip it if the panel were still null.
        /// </summary>
        public override void OnOpened()
        {
            QuotationPanel = IoC.Get<IPlugin>("QuotationPanelViewModel") as IQuotationPanel;
            // Formatting today as yyyyMMdd and parsing it gives an eight-digit integer in the
            // YYYYMMDD form the date properties use, so both dates start on today.
            EndDate = BeginDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
            UpdateGroup(0xAD);
            EquityPositions = new ObservableCollection<ConfigItem>(OTCSwapService.Instance.InitialEquityPositions());
            // A default direction is selected only when the service returned at least one item;
            // otherwise EquityPosition stays null.
            if (EquityPositions.Count > 0) EquityPosition = EquityPositions[0];
            OTCSwapService.Instance.GetUnderlyCodeInfos();
        }


        /// <summary>
        /// The checks run in order, and the first failure shows a message and returns before any
        /// request is sent; the two focus assignments move the cursor back to the code input.
        /// </summary>
        private async void OnOK()
        {
            if (OptUnderlyCode == null)
            {
                MessageBox.Info("证券代码不能为空", "提示");
                FocusedElement = FocusedElement.UnderlyCode;
                return;
            }
            // Only an exact zero is rejected; any other value, including a negative one, passes
            // this check.
            if (OccurBalance == 0)
            {
                MessageBox.Info("期初名义本金不能为0", "提示");
                return;
            }
            if (OccurAmount == 0)
            {
                MessageBox.Info("期初权利金不能为0", "提示");
                return;
            }
            // The indexer throws if the selected product code is not a key, so the code is checked
            // against the dictionary before it is read.
            if (!OTCSwapService.Instance.UnderlyCodeDictionary.ContainsKey(OptUnderlyCode.ProdCode))
            {
                MessageBox.Error("证券代码不存在！", "错误");
                FocusedElement = FocusedElement.UnderlyCode;
                return;
            }
            var underly = OTCSwapService.Instance.UnderlyCodeDictionary[OptUnderlyCode.ProdCode];
            // The exchange type and code come from the dictionary entry for the snapshot's
            // ProdCode, not from the snapshot itself; the equity direction is the first element of
            // the selected item's Key.
            var request = new OTCSwapAskPriceApplyRequest(OTCSwapUser)
            {
                OptExchangeType = underly.OptExchangeType,
                OptUnderlyCode = underly.OptUnderlyCode,
                OccurBalance = OccurBalance,
                OccurAmount = OccurAmount,
                EquityPosition = EquityPosition.Key.ToArray()[0],
                BeginDate = BeginDate,
                EndDate = EndDate,
            };

            var reply = await Create(request);
            
            // On failure the API's error text is shown; on success the returned quote number is
            // shown, and a refresh message naming the ask-price query plugin is published so that
            // listeners can reload.
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, "错误");
            }
            else
            {
                MessageBox.Success(string.Format("询价单录入成功\n询价单号:{0}", reply.Response.OptquoteNo), "提示");

                EventAggregator.GetEvent<PubSubEvent<RefreshInfoMessage>>().Publish(new RefreshInfoMessage
                {
                    QryPluginTitle = "OTCSwapOptAskPriceQry"
                });
            }


        }



        /// <summary>
        /// Only awaits the API call on the current user's Api, so errors come back inside the Reply
        /// rather than being handled here.
        /// </summary>
        private async Task<Reply<OTCSwapAskPriceApplyResponse>> Create(OTCSwapAskPriceApplyRequest request)
        {
                return await OTCSwapUser.Api.OTCSwapAskPriceApply(request);
        }



        private void OnQuoteCodeSelected()
        {
            if (!OTCSwapService.Instance.UnderlyCodeDictionary.ContainsKey(OptUnderlyCode.ProdCode))
            {
                MessageBox.Error("证券代码不存在！", "错误");
                FocusedElement = FocusedElement.UnderlyCode;
                return;
            }
            // The snapshot is published with this view model's GroupId, so that only views in the
            // same group react to the selection.
            EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(new H5QuoteCodeMessage
            {
                QuoteCode = OptUnderlyCode,
                GroupId = GroupId
            });
        }
        private void OnStockCodeChanged()
        {
            // The snapshot is kept only while the typed text equals its ProdCode; once the user
            // edits the text after choosing a code, the selection is cleared and OnOK reports an
            // empty code until a new one is picked.
            if (OptUnderlyCode == null || StockCodeText != OptUnderlyCode.ProdCode)
                OptUnderlyCode = null;
        }


        /// <summary>
        /// The group id is first set through the base class and then forwarded to the panel; the
        /// null-conditional call covers the time before OnOpened has resolved the panel.
        /// </summary>
        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
            QuotationPanel?.UpdateGroup(groupId);
        }
    }
}
