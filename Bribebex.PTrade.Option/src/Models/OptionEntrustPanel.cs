/*
 * Specializes the entrust panel for option orders. It holds the underlying code, the open/close
 * flag and the covered flag, and clears and re-queries EnableAmount when the direction, open/close
 * flag, covered flag, non-empty price type or input confirmation changes. An order passes through
 * ConfirmEntrust, which shows a confirmation dialog, and then Entrust, which sends an
 * OptionEntrustRequest through the option user's API service. NotifyEntrustSuccess then reports
 * either a single or a batch reply. Option entrust update messages for the displayed option code
 * start the enable-amount timer.
 */
using System;
using System.Threading.Tasks;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using QUABERIX.Component.Quote;
using QUABERIX.Common.Models;
using Bribebex.PTrade.Option.ViewModels;

namespace Bribebex.PTrade.Option.Models
{
    /// <summary>
    /// 期权交易面板
    /// </summary>
    public class OptionEntrustPanel : EntrustPanel
    {
        /// <summary>
        /// 标的合约代码
        /// </summary>
        public QuoteCode TargetQuoteCode
        {
            get { return GetValue(() => TargetQuoteCode);}
            set { SetValue(() => TargetQuoteCode, value); }
        }

        /// <summary>
        /// 标的合约代码(6位字符串)
        /// </summary>
        public string TargetStockCode
        {
            get { return GetValue(() => TargetStockCode); }
            set { SetValue(() => TargetStockCode, value); }
        }

        /// <summary>
        ///  开平仓标志
        /// </summary>
        public char EntrustOC
        {
            get { return GetValue(() => EntrustOC);}
            // Each assignment passes OnEntrustOCChanged as the change callback, so picking open or
            // close re-queries the enable amount.
            set { SetValue(() => EntrustOC, value, async () => await OnEntrustOCChanged()); }
        }

        /// <summary>
        /// 是否备兑开仓
        /// </summary>
        public bool IsCovered
        {
            get { return GetValue(() => IsCovered);}
            set { SetValue(() => IsCovered, value, async () => await OnIsCoveredChanged()); }
        }

        protected override User CurrentUser
        {
            get { return OptionUser; }
        }

        /// <summary>
        /// Defaults to false, so UpdateEnableAmount swallows query errors unless a derived panel
        /// overrides this to show them.
        /// </summary>
        protected virtual bool NeedShowError
        {
            get { return false; }
        }

        #region 值变更

        /// <summary>
        /// 操作方向发生改变
        /// </summary>
        protected virtual async Task OnEntrustOCChanged()
        {
            // The covered flag is cleared before the query, so the amount for the new open/close
            // choice is fetched with CoveredFlag '\0'.
            IsCovered = false;

            await UpdateEnableAmount();
        }

        /// <summary>
        /// 备兑开仓发生改变
        /// </summary>
        protected virtual async Task OnIsCoveredChanged()
        {
            await UpdateEnableAmount();
        }

        protected override void RegisterSecuEntrustUpdateMessages()
        {
            SubscribeMessage<OptionEntrustUpdateMessage>(OnOptionEntrustUpdate);
        }

        protected override async void OnEntrustPropChanged()
        {
            // No query is made while the price type is empty, because it is one of the fields the
            // enable-amount request sends.
            if (!string.IsNullOrEmpty(EntrustProp))
            {
                await UpdateEnableAmount();
            }
        }

        protected override async void OnEntrustBSChanged()
        {
            // Changing the buy/sell direction clears the covered flag in the same way as changing
            // the open/close flag.
            IsCovered = false;//新增备兑开仓标识后，产品改需操作方式改变后把标识变为false

            await UpdateEnableAmount(); 
        }

        protected override async Task UpdateInputConfirmResult()
        {
            await UpdateEnableAmount();
        }

        protected override void UpdateEntrustAmountInterval()
        {
            // Option quantities step by one contract.
            EntrustAmountInterval = 1;
        }

        protected override void SetDefaultEntrustAmount()
        {
            // Falls back to 1 contract; the company service decides how this combines with
            // EnableAmount.
            var defaultEntrustAmount = 1;
            EntrustAmount = CompanyService.Instance.GetCompany(OptionUser)
                .SetDefaultEntrustAmount(EnableAmount, defaultEntrustAmount);
        }
        #endregion

        /// <summary>
        /// 委托
        /// </summary>
        protected override bool ConfirmEntrust()
        {
            // ComfirmType is '0' only when GroupId is 133 and '1' otherwise. A missing price uses
            // DefaultEntrustPrice and a missing amount becomes 0, the same fallbacks Entrust
            // sends.
            var confirmViewModel = new OptionEntrustConfirmViewModel
            {
                ComfirmType = GroupId == 133 ? '0' : '1',
                ExchangeType = ExchangeType,
                TargetStockCode = TargetStockCode,
                EntrustBS = EntrustBS,
                EntrustProp = EntrustProp,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                StockCode = StockCode,
                StockName = StockName,
                IsCovered = IsCovered,
                EntrustOC = EntrustOC
            };

            // ShowDialog returns a nullable bool, so only an explicit true confirms, while false
            // or null cancels the order.
            if (WindowManager.ShowDialog(confirmViewModel) == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 委托成功
        /// </summary>
        protected override void NotifyEntrustSuccess(Reply reply)
        {
            // A batch reply is checked first. With exactly one success it shows the first option
            // response's entrust number, otherwise the success count, for example "共委托成功3笔!".
            var batchResponse = reply as Reply<BatchEntrustResponse>;
            if (batchResponse != null)
            {
                if (batchResponse.Response.SuccessNum == 1)
                {
                    MessageBox.Success(string.Format("委托成功\r\n委托编号:{0}", GetEntrustNoView(batchResponse.Response.OptionResponses[0].EntrustNo)), "委托成功");
                }
                else
                {
                    MessageBox.Success(string.Format("共委托成功{0}笔!", batchResponse.Response.SuccessNum), "委托成功");
                }
            }
            else
            {
                // Any reply that is not a batch is read as a single option entrust reply.
                var response = reply as Reply<OptionEntrustResponse>;
                var entity = response.Response;
                MessageBox.Success(string.Format("委托成功\r\n委托编号:{0}",GetEntrustNoView(entity.EntrustNo)), "委托成功");                              
            }
        }

        protected override async Task UpdateEnableAmount()
        {
            // Cleared first so an old amount is not left showing while the query runs, when inputs
            // are incomplete, or when the query fails.
            EnableAmount = null;

            // A null EntrustPrice makes the lifted comparison false, so no query is sent until a
            // positive price exists.
            if (!string.IsNullOrEmpty(TargetStockCode) && EntrustPrice > 0)
            {
                Reply reply = await QueryEnableAmount();

                if (reply.HasError)
                {
                    if (NeedShowError)
                    {
                        MessageBox.Error(reply.ErrorInfo, "权利仓");
                    }
                }
                else
                {
                    EnableAmount = (reply as Reply<OptionQryEnAmountResponse>).Response.EnableAmount;
                }
            }
        }

        protected override void ClearCode()
        {
            TargetQuoteCode = null;
            TargetStockCode = null;
        }

        protected override async Task<Reply> Entrust()
        {
            // The underlying code goes into StockCode and the panel's option code into OptionCode.
            // CoveredFlag is '1' for covered orders and '\0' otherwise.
            var request = new OptionEntrustRequest(OptionUser)
            {
                ExchangeType = ExchangeType,
                StockCode = TargetStockCode,
                OptionCode = StockCode,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustBS = EntrustBS,
                EntrustOC = EntrustOC,
                CoveredFlag = IsCovered ? '1' : '\0',
                EntrustProp = EntrustProp,
                PtEntrustSrc = TradeMenuId
            };

            return  await OptionUser.OptionApiService.Entrust(request);
        }

        /// <summary>
        /// 委托查询余额
        /// </summary>
        protected virtual async Task<Reply> QueryEnableAmount()
        {
            // EnAmountType is '1' only for GroupId 135 and '0' otherwise. Unlike Entrust, the
            // query goes through the company service.
            var request = new OptionQryEnAmountRequest(OptionUser)
            {
                ExchangeType = ExchangeType,
                OptionCode = StockCode,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustBS = EntrustBS,
                EntrustOC = EntrustOC,
                CoveredFlag = IsCovered ? '1' : '\0',
                EntrustProp = EntrustProp,
                EnAmountType = GroupId == 135 ? '1' : '0' //仓位GroupId 为 135
            };

            return await CompanyService.Instance.GetCompany(OptionUser)
                .QueryOptionEnableAmount(request);
        }

        private void OnOptionEntrustUpdate(OptionEntrustUpdateMessage c)
        {
            // The update is ignored while the timer is already running, when the code is invalid,
            // or when it concerns another option. A burst of matching updates therefore starts the
            // timer once.
            if (!enableAmountUpdateTimer.Enabled)
            {
                if (IsValidCode())
                {
                    if (c.EntrustInfo.OptionCode == StockCode)
                    {
                        enableAmountUpdateTimer.Start();
                    }
                }
            }
        }
    }
}
