/*
 * Drives a panel that moves securities between an ordinary account (SecuUser) and a credit account
 * (CreUser) as collateral. InitialValues loads copies of both users' stock account lists and picks
 * accounts for exchange "1". Entering a code selects the matching accounts and seat numbers and
 * triggers a recalculation of the transferable amount. A private mirror of the direction,
 * _entrustBs, decides which amount query and which code check run. On submit, direction '1' first
 * freezes the shares in the ordinary account, commits the transfer, and tries to unfreeze if the
 * commit fails.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 担保品划转ViewModel
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("CollateraTranserPanelViewModel", typeof(IPlugin))]
    public class CollateraTranserPanelViewModel : MarginEntrustPanel
    {
        /// <summary>
        /// Mirrors EntrustBS and is read by UpdateEnableAmount and CheckStockCode;
        /// HandlePositionDoubleClickMessage sets it before EntrustBS itself changes.
        /// </summary>
        private char _entrustBs;
        private string SeatNo;
        private string CreSeatNo;
        /// <summary>
        /// Taken from the code confirmation in UpdateEnableAmount and sent with the commit in
        /// Entrust.
        /// </summary>
        private double CostPrice;

        /// <summary>
        /// Turns off the base class's appropriateness check for this panel.
        /// </summary>
        protected override bool NeedCheckAppropriate { get { return false; } }
        public ObservableCollection<StockAccountQryResponse> SecuStockAccountInfos { get { return GetValue(() => SecuStockAccountInfos); } set { SetValue(() => SecuStockAccountInfos, value); } }

        public StockAccountQryResponse SecuStockAccountInfo
        {
            get { return GetValue(() => SecuStockAccountInfo); }
            // Every change of the ordinary-side account recomputes the enable amount; the
            // credit-side setter below has no such callback.
            set { SetValue(() => SecuStockAccountInfo, value, () => SecuStockAccountInfo_PropertyChanged()); }
        }

        public ObservableCollection<StockAccountQryResponse> CrdtStockAccountInfos { get { return GetValue(() => CrdtStockAccountInfos); } set { SetValue(() => CrdtStockAccountInfos, value); } }

        public StockAccountQryResponse CrdtStockAccountInfo { get { return GetValue(() => CrdtStockAccountInfo); } set { SetValue(() => CrdtStockAccountInfo, value); } }

        /// <summary>
        /// 委托方向改变事件
        /// </summary>
        protected override void OnEntrustBSChanged()
        {
            _entrustBs = EntrustBS;
            base.OnEntrustBSChanged();
        }
        /// <summary>
        /// 初始化各属性新
        /// </summary>
        protected override async void InitialValues()
        {
            // The account lists must be loaded before the two Get calls, because those calls
            // return an empty response while a list is still null.
            EntrustProp = "0";
            //股票默认买入
            EntrustBS = '1';
            _entrustBs = EntrustBS;
            EntrustType = '9';
            await QueryStockAccount();
            SecuStockAccountInfo = GetSecuStockAccountInfo("1");
            CrdtStockAccountInfo = GetCrdtStockAccountInfo("1");
        }

        /// <summary>
        /// 初始化股票信息
        /// </summary>
        /// <param name="inputConfirm"></param>
        /// <returns></returns>
        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            // Both accounts and both seat numbers are set before the base call, so they are
            // already in place when the base initialisation continues.
            CrdtStockAccountInfo = GetCrdtStockAccountInfo(ExchangeType);
            SecuStockAccountInfo = GetSecuStockAccountInfo(ExchangeType);

            SeatNo = await SecuUser.TradeData.GetStockAccountSeatNo(ExchangeType);
            CreSeatNo = await CreUser.TradeData.GetStockAccountSeatNo(ExchangeType);
            await base.InitialStockCodeInfo(inputConfirm);
        }
        /// <summary>
        /// 初始化委托属性
        /// </summary>
        protected override void SetEntrustProp()
        {
            EntrustProp = "0";
        }
        /// <summary>
        /// 委托价格发生变化事件
        /// </summary>
        protected override async void OnEntrustPriceChanged()
        {
            // Replaces the base reaction to price changes with a one-millisecond wait that has no
            // other effect.
            await Task.Delay(1);
        }
        /// <summary>
        /// 核算可申请金额
        /// </summary>
        protected override async Task UpdateEnableAmount()
        {
            // Without a valid code, EnableAmount keeps its previous value.
            if (IsValidCode())
            {
                CostPrice = InputConfirmResult.CostPrice;
                // Direction '1' asks the credit side how much can be moved in. It passes both seat
                // numbers and the ordinary stock account. Any other direction uses the margin
                // amount query.
                if (_entrustBs == '1')
                {
                    var request = new CrdtAssureEnableRequest(CreUser) { ExchangeType = ExchangeType, StockCode = QuoteCode.ProdCode, StockAccount = CrdtStockAccountInfo.StockAccount, EntrustBs = _entrustBs, EntrustProp = EntrustProp, EntrustType = EntrustType };
                    request.PtEntrustSrc = TradeMenuId;
                    request.FundAccountCrdt = CreUser.FundAccount;
                    request.StockAccountCrdt = CrdtStockAccountInfo.StockAccount;
                    request.SeatNo = SeatNo;
                    request.SeatNoCrdt = CreSeatNo;
                    EnableAmount = await CompanyService.Instance.GetCompany(CreUser).GetCrdtAssureEnable(request, SecuUser, SecuStockAccountInfo.StockAccount);
                }
                else
                {
                    // CashGroupProp maps true to '2' and false to '1'.
                    var request = new MarginEntransAmountQryRequest(CreUser) { FundAccount = CreUser.FundAccount, ExchangeType = ExchangeType, StockCode = QuoteCode.ProdCode, EntrustBs = _entrustBs, EntrustProp = EntrustProp, EntrustType = EntrustType, CashGroupProp = CashGroupProp ? '2' : '1' };
                    request.PtEntrustSrc = TradeMenuId;
                    var result = await CompanyService.Instance.GetCompany(CreUser).QueryMarginEntransAmount(request);
                    if (result.HasError)
                    {
                        EnableAmount = null;
                    }
                    else
                    {
                        EnableAmount = result.Response.EnableAmount;
                        // A negative amount is shown as empty. For example, -5 becomes null, while
                        // 300 stays 300.
                        EnableAmount = EnableAmount < 0 ? null : EnableAmount;
                    }
                }
            }
        }
        /// <summary>
        /// Price validation always passes for this panel.
        /// </summary>
        protected override bool CheckEntrustPrice()
        {
            return true;
        }
        /// <summary>
        /// 融资融券委担保品买入证券及提交
        /// </summary>
        protected override async Task<Reply> Entrust()
        {
            //如果散户，先担保品占用
            var serialNo = 0;
            // Only direction '1' freezes collateral first. It reads EntrustBS here, not the
            // _entrustBs mirror.
            var isFrozeDirection = EntrustBS == '1';
            if (isFrozeDirection)
            {
                // A null EntrustAmount is frozen as 0 here. The commit below uses
                // EntrustAmount.Value, which throws if it is null.
                var frozeRequest = new MarginCollateralFrozeRequest(SecuUser) { ExchangeType = ExchangeType, StockAccount = SecuStockAccountInfo.StockAccount, StockCode = StockCode, OccurAmount = EntrustAmount ?? 0 };
                frozeRequest.PtEntrustSrc = TradeMenuId;
                // For Yunying nodes no freeze is made, and serialNo stays 0.
                if (SecuUser.NodeType != NodeType.Yunying)
                {
                    var frozeResult = await CompanyService.Instance.GetCompany(CreUser).SetCollateralFroze(frozeRequest);
                    if (frozeResult.HasError)
                    {
                        var frozeReply = new Reply();
                        frozeReply.SetError(frozeResult.ErrorInfo);
                        return frozeReply;
                    }
                    // The freeze serial number links the commit and any later unfreeze to this
                    // freeze.
                    serialNo = frozeResult.Response.SerialNo;
                }
            }
            var request = new MarginAssureCommitRequest(CreUser) { StockCode = QuoteCode.ProdCode, ExchangeType = ExchangeType };
            request.FundAccount = SecuUser.FundAccount;
            request.StockAccount = SecuStockAccountInfo.StockAccount;
            request.FundAccountCrdt = CreUser.FundAccount;
            request.StockAccountCrdt = CrdtStockAccountInfo.StockAccount;
            request.EntrustAmount = EntrustAmount.Value;
            request.EntrustProp = EntrustProp;
            request.EntrustBs = EntrustBS;
            request.EntrustType = EntrustType;
            request.AssetProp = CreUser.AssetProp;
            request.ClientId = SecuUser.ClientId;
            request.ClientIdCrdt = CreUser.ClientId;
            // Falls back to the credit user's branch when the ordinary user's branch is 0.
            request.BranchNo = SecuUser.BranchNo == 0 ? CreUser.BranchNo : SecuUser.BranchNo;
            request.BranchNoCrdt = CreUser.BranchNo;
            request.CostPrice = CostPrice;
            request.SeatNo = SeatNo;
            request.SeatNoCrdt = CreSeatNo;
            if (isFrozeDirection)
            {
                request.SerialNo = serialNo;
            }
            request.UserToken = CompanyService.Instance.GetCompany(CreUser).GetCollateraTranserUserToken(SecuUser, CreUser);
            request.PtEntrustSrc = TradeMenuId;

            //融资融券委担保品买入证券及提交
            var result = await CreUser.Api.MarginAssureCommit(request);
            // Rolls back the freeze only when one was actually made and the commit failed. A
            // failed unfreeze is only logged, and the commit's own error is still returned.
            if (isFrozeDirection && SecuUser.NodeType != NodeType.Yunying && result.HasError)
            {
                var unfrezeRequest = new MarginCollateralUnfrozeRequest(SecuUser);
                // Date is sent as an eight-digit yyyyMMdd integer built from the local clock.
                unfrezeRequest.OccurDate = int.Parse(DateTime.Now.ToString("yyyyMMdd"));
                unfrezeRequest.SerialNo = serialNo;
                unfrezeRequest.StockCode = StockCode;
                unfrezeRequest.PtEntrustSrc = TradeMenuId;
                var unfrezeResult = await CompanyService.Instance.GetCompany(CreUser).SetCollateralUnfroze(unfrezeRequest);
                if (unfrezeResult.HasError)
                {
                    LogHelper.LogError(unfrezeResult.ErrorInfo);
                }
            }
            return result;
        }
        /// <summary>
        /// 处理标题双击消息
        /// </summary>
        /// <param name="message"></param>
        protected override void HandlePositionDoubleClickMessage(PositionDoubleClickMessage message)
        {
            // A source of "SellSpace" selects direction '2'; any other or null source selects '1'.
            if (message.Source != null && message.Source.ToString() == "SellSpace")
            {
                _entrustBs = '2';
            }
            else
            {
                _entrustBs = '1';
            }
            // _entrustBs is already updated here, so anything UpdateQuoteCode runs that reads it
            // sees the new direction before EntrustBS changes.
            UpdateQuoteCode(message.QuoteCode);
            EntrustBS = _entrustBs;
        }
        protected override async Task<Reply<InputConfirmResponse>> CheckStockCode(string exchangeType, string stockCode)
        {
            // The check goes through the credit user. It carries the current direction and the
            // cash group flag, mapped the same way as in UpdateEnableAmount.
            SecuCodeEnterRequest request = new SecuCodeEnterRequest(CreUser) { EntrustProp = EntrustProp };
            request.AssetProp = CreUser.AssetProp;
            request.StockCode = stockCode;
            request.EntrustBs = _entrustBs;
            request.ExchangeType = exchangeType;
            request.CashGroupProp = CashGroupProp ? '2' : '1';
            request.PtEntrustSrc = TradeMenuId;
            return await CompanyService.Instance.GetCompany(CreUser).GetMarglorneVexInfo(request);
        }
        /// <summary>
        /// 担保证券账户改变后重新核算可申请金额
        /// </summary>
        private async void SecuStockAccountInfo_PropertyChanged()
        {
            // Async void wrapper so the property setter callback can start the asynchronous
            // recalculation without awaiting it.
            await UpdateEnableAmount();
        }
        /// <summary>
        /// 查询担保证券账户
        /// </summary>
        private async Task QueryStockAccount()
        {
            // Each user's shared account list is queried only when it has not been loaded yet.
            if (SecuUser.TradeData.StockAccountInfos == null)
            {
                await SecuUser.TradeData.QueryStockAccount();
            }
            // Serialising and deserialising through JSON gives the panel its own copies of the
            // accounts, separate from the list held in TradeData.
            SecuStockAccountInfos = JsonConvert.DeserializeObject<ObservableCollection<StockAccountQryResponse>>(JsonConvert.SerializeObject(SecuUser.TradeData.StockAccountInfos));

            if (CreUser.TradeData.StockAccountInfos == null)
            {
                await CreUser.TradeData.QueryStockAccount();
            }
            CrdtStockAccountInfos = JsonConvert.DeserializeObject<ObservableCollection<StockAccountQryResponse>>(JsonConvert.SerializeObject(CreUser.TradeData.StockAccountInfos));
        }

        private StockAccountQryResponse GetSecuStockAccountInfo(string exchangeType)
        {
            if (SecuStockAccountInfos == null)
                return new StockAccountQryResponse();
            // Returns the first account whose ExchangeType matches, or a new empty response when
            // none match. For example, two entries with exchange "1" yield the earlier one. The
            // result is never null.
            return SecuStockAccountInfos.Any(s => s.ExchangeType == exchangeType) ?
                SecuStockAccountInfos.First(o => o.ExchangeType == exchangeType) :
                new StockAccountQryResponse();
        }

        /// <summary>
        /// Same lookup as GetSecuStockAccountInfo, applied to the credit user's account copies.
        /// </summary>
        private StockAccountQryResponse GetCrdtStockAccountInfo(string exchangeType)
        {
            if (CrdtStockAccountInfos == null)
                return new StockAccountQryResponse();
            return CrdtStockAccountInfos.Any(s => s.ExchangeType == exchangeType) ?
                CrdtStockAccountInfos.First(o => o.ExchangeType == exchangeType) :
                new StockAccountQryResponse();
        }
    }
}
