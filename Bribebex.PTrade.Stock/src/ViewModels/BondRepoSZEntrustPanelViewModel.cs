/*
 * A view model for a Shenzhen pledged bond repo order panel that gathers trader and member details
 * for both our side and the counterparty, checks them, and sends a single repo order request. When
 * the panel opens, it loads the bond trader list into a dictionary and the bond member list into a
 * list. Both are then used whenever a trader id changes: the change fills in the name and agency
 * number, narrows the members to that agency, and selects the first one. The overrides give the
 * inherited order flow its input checks, confirmation dialog, request, success message and refresh
 * notice.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QUABERIX.Core;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// 深圳质押式回购买入
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("BondRepoSZEntrustPanelViewModel", typeof(IPlugin))]
    public class BondRepoSZEntrustPanelViewModel : StockEntrustPanel
    {
        /// <summary>
        /// Setting this runs updateTraderInfo, which rebuilds the name, agency number and member
        /// choices from the loaded trader dictionary.
        /// </summary>
        public String TraderId
        {
            get { return GetValue(() => TraderId); }
            set { SetValue(() => TraderId, value, updateTraderInfo); }
        }

        public String TraderName
        {
            get { return GetValue(() => TraderName); }
            set { SetValue(() => TraderName, value); }
        }

        public string AgencyNo
        {
            get { return GetValue(() => AgencyNo); }
            set { SetValue(() => AgencyNo, value); }
        }

        public ObservableCollection<ExtuserBondInvestorInfoQryResponse> BondInvestorInfos
        {
            get { return GetValue(() => BondInvestorInfos); }
            set { SetValue(() => BondInvestorInfos, value); }
        }

        /// <summary>
        /// Setting this runs updateBondInvestorInfo, so BondInvestorType follows the selected
        /// member; a null selection leaves the type unchanged.
        /// </summary>
        public ExtuserBondInvestorInfoQryResponse BondInvestorInfo
        {
            get { return GetValue(() => BondInvestorInfo); }
            set { SetValue(() => BondInvestorInfo, value, updateBondInvestorInfo); }
        }

        public string BondInvestorType
        {
            get { return GetValue(() => BondInvestorType); }
            set { SetValue(() => BondInvestorType, value); }
        }

        /// <summary>
        /// Counterparty mirror of TraderId; setting it runs updateOppoTraderInfo against the same
        /// trader dictionary and member list.
        /// </summary>
        public String OppoTraderId
        {
            get { return GetValue(() => OppoTraderId); }
            set { SetValue(() => OppoTraderId, value, updateOppoTraderInfo); }
        }

        public String OppoTraderName
        {
            get { return GetValue(() => OppoTraderName); }
            set { SetValue(() => OppoTraderName, value); }
        }

        public string OppoAgencyNo
        {
            get { return GetValue(() => OppoAgencyNo); }
            set { SetValue(() => OppoAgencyNo, value); }
        }


        public ObservableCollection<ExtuserBondInvestorInfoQryResponse> OppoBondInvestorInfos
        {
            get { return GetValue(() => OppoBondInvestorInfos); }
            set { SetValue(() => OppoBondInvestorInfos, value); }
        }

        public ExtuserBondInvestorInfoQryResponse OppoBondInvestorInfo
        {
            get { return GetValue(() => OppoBondInvestorInfo); }
            set { SetValue(() => OppoBondInvestorInfo, value, updateOppoBondInvestorInfo); }
        }

        public string OppoBondInvestorType
        {
            get { return GetValue(() => OppoBondInvestorType); }
            set { SetValue(() => OppoBondInvestorType, value); }
        }

        public String CbpConferId
        {
            get { return GetValue(() => CbpConferId); }
            set { SetValue(() => CbpConferId, value); }
        }

        public String Remark
        {
            get { return GetValue(() => Remark); }
            set { SetValue(() => Remark, value); }
        }

        /// <summary>
        /// Kept as a fraction: validateInput accepts only nonzero values below 1, e.g. 0.035 passes
        /// while 0 or 1.2 are rejected.
        /// </summary>
        public double ExpireYearRate
        {
            get { return GetValue(() => ExpireYearRate); }
            set { SetValue(() => ExpireYearRate, value); }
        }

        public DateTime RepurchaseDate
        {
            get { return GetValue(() => RepurchaseDate); }
            set { SetValue(() => RepurchaseDate, value); }
        }

        public bool DisposalFlag
        {
            get { return GetValue(() => DisposalFlag); }
            set { SetValue(() => DisposalFlag, value); }
        }

        public int GraceDays
        {
            get { return GetValue(() => GraceDays); }
            set { SetValue(() => GraceDays, value); }
        }

        public BondRepoSZEntrustPanelViewModel()
        {
            // Starts the repurchase date at today with the time cut off; Entrust later sends only
            // its year-month-day digits.
            RepurchaseDate = DateTime.Now.Date;
        }

        public override async void OnOpened()
        {
            // The two loads run one after the other; updateTraderInfo and updateOppoTraderInfo
            // look up both collections they fill.
            base.OnOpened();

            await loadTraders();
            await loadBondInvestorInfos();
        }

        protected override async Task<bool> HandleShortcut(IShortcut shortcut)
        {
            if (shortcut.Type == Constant.SHORTCUT_TYPE_STOCK_CODE)
            {
                if ((shortcut as StockCodeShortcut) is StockCodeShortcut scs)
                {
                    // The code and price update runs on a worker thread, and the method returns
                    // true at once without waiting for it.
                    Task.Run(() =>
                    {
                        FocusedElement = FocusedElement.StockCode;
                        UpdateQuoteCode(scs.QuoteCode);
                        UpdateHandicapPrice(scs.Handicap);
                        // Only a positive amount on the shortcut replaces EntrustAmount; it is
                        // floored against EntrustAmountInterval.
                        if (scs.Amount is Int32 amount && amount > 0)
                        {
                            EntrustAmount = Utility.Round(scs.Amount.Value, EntrustAmountInterval, RoundType.Floor);
                        }
                    });
                    return true;
                }
                return false;
            }
            else if (shortcut.Type == Constant.SHORTCUT_TYPE_FAST_ENTRUST)
            {
                if ((shortcut as FastEntrustShortcut) is FastEntrustShortcut fes)
                {
                    // With no valid code loaded, the shortcut still counts as handled but changes
                    // nothing.
                    if (IsValidCode() == true)
                    {
                        EntrustBS = fes.EntrustBS;
                        UpdateHandicapPrice(fes.Handicap);
                        if (fes.PositionRate > 0 && EntrustAmountInterval > 0)
                        {
                            // Position rate scales the enable amount, e.g. 1000 × 0.5 gives 500,
                            // which is then floored against the amount interval; a zero interval
                            // skips the update.
                            var amount = ObjectHelper.CastTo<int>(EnableAmount * fes.PositionRate);
                            EntrustAmount = Utility.Round(amount, EntrustAmountInterval, RoundType.Floor);
                        }
                    }
                    return true;
                }
                return false;
            }
            return await base.HandleShortcut(shortcut);
        }

        protected override async Task InitialStockCodeInfo(InputConfirmResponse inputConfirm)
        {
            InputConfirmResult = inputConfirm;
            StockName = inputConfirm.StockName;
            StockType = inputConfirm.StockType;

            UpdateEntrustAmountUnit();
            UpdateEntrustAmountInterval();
            SetDefaultEntrustPrice();

            // The order type list is replaced through the application dispatcher, so the bound
            // collection changes on the UI thread even when this method runs elsewhere.
            Application.Current.Dispatcher.Invoke(() =>
            {
                InitialEntrustProps();
                SetEntrustProp();
            });

            // The enable amount is refreshed before the default amount is set, because
            // SetDefaultEntrustAmount caps its value by EnableAmount.
            await UpdateEnableAmount();
            SetDefaultEntrustAmount();
        }

        protected override void InitialEntrustProps()
        {
            var entrustProps = Global.SystemConfig["Entrust"]["EntrustProp"].Items;
            List<ConfigItem> entrustPropList = new List<ConfigItem>();

            // Only the config entry keyed ed is kept, so the panel offers a single order type; the
            // config must contain it, or indexing [0] below throws.
            foreach (var item in entrustProps.Where(i => i.Key == EntrustPropEnum.ed).Select(c => new ConfigItem() { Key = c.Key, Name = c.Name }))
            {
                entrustPropList.Add(item);
            }

            EntrustProps = Ex.GoObservableCollection<ConfigItem>(entrustPropList);
            EntrustProp = EntrustProps[0].Key;
        }

        protected override void SetEntrustProp()
        {
            EntrustProp = EntrustPropEnum.ed;
        }

        protected override void SetDefaultEntrustAmount()
        {
            int defaultUnit = 10;
            // Takes the smaller of 10 and the enable amount: 25 gives 10, 7 gives 7, and a
            // negative or null enable amount gives 0.
            EntrustAmount = EnableAmount < 0 ? 0 : defaultUnit < EnableAmount ? defaultUnit : EnableAmount ?? 0;
        }

        protected override bool CheckInput()
        {
            // Short-circuits left to right, so validateInput runs only after the code, price and
            // amount checks pass, and at most one failure message appears.
            return CheckStockCode() && CheckEntrustPrice() && CheckEntrustAmount() && validateInput();
        }

        protected override bool ConfirmEntrust()
        {
            StockEntrustConfirmViewModel confirmModel = new StockEntrustConfirmViewModel()
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                StockName = StockName,
                EntrustBS = EntrustBS,
                EntrustProp = EntrustProp,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustAmount = EntrustAmount ?? 0,
                StockType = this.StockType,
                IsStarMarketBond = this.IsStarMarketBond
            };

            // Both selected members are dereferenced here; validateInput is the check that rejects
            // a null member selection.
            confirmModel.BondTraderInfo = string.Format("交易员号：{0};交易席位号：{1};{2}", TraderId, BondInvestorInfo.BondInvestorId, BondInvestorInfo.BondInvestorName);
            confirmModel.OppoBondTraderInfo = string.Format("交易员号：{0};交易席位号：{1};{2}", OppoTraderId, OppoBondInvestorInfo.BondInvestorId, OppoBondInvestorInfo.BondInvestorName);

            // Only an explicit true from the dialog counts as confirmation; false or null cancels
            // the order.
            return WindowManager.ShowDialog(confirmModel) == true;
        }

        protected override async Task<Reply> Entrust()
        {
            // Our side sends trader id, agency number and member id, and the counterparty sends
            // the same three; the repurchase date goes as an eight-digit year-month-day integer
            // and the disposal flag as 1 or 0.
            ExtfinBpnEntrustRequest request = new ExtfinBpnEntrustRequest(SecuUser)
            {
                ExchangeType = ExchangeType,
                StockCode = StockCode,
                EntrustAmount = EntrustAmount ?? 0,
                EntrustBalance = EntrustBalance ?? 0,
                EntrustBs = EntrustBS,
                ExpireYearRate = ExpireYearRate,
                DateBack = int.Parse(RepurchaseDate.ToString("yyyyMMdd")),
                CbpconferId = CbpConferId,
                OppoAgency = OppoAgencyNo,
                OppoTraderId = OppoTraderId,
                OppoBondInvestorId = OppoBondInvestorInfo.BondInvestorId,
                TraderId = TraderId,
                AgencyNo = AgencyNo,
                BondInvestorId = BondInvestorInfo.BondInvestorId,
                Remark = Remark,
                PtEntrustSrc = TradeMenuId,
                DisposalFlag = DisposalFlag ? 1 : 0,
                GraceDays = GraceDays
            };
            // The generic Api is cast to PTradeApi to reach ExtfinBpnEntrust; NotifyEntrustSuccess
            // expects the reply this returns.
            return await ((PTradeApi)SecuUser.Api).ExtfinBpnEntrust(request);
        }

        protected override void UpdateEntrustQueryInfo()
        {
            // GroupId travels with the message so that subscribers can tell which panel group
            // should refresh its queries.
            AHStockRefreshMessage spRefreshMessage = new AHStockRefreshMessage() { GroupId = GroupId, Source = this };
            EventAggregator.GetEvent<PubSubEvent<AHStockRefreshMessage>>().Publish(spRefreshMessage);
        }

        protected override void NotifyEntrustSuccess(Reply reply)
        {
            // The reply is cast to the repo response type so that its entrust number can be shown
            // through GetEntrustNoView.
            ExtfinBpnEntrustResponse response = (reply as Reply<ExtfinBpnEntrustResponse>).Response;
            MessageBox.Success(string.Format("质押式回购买入成功, 合同编码：{0}", GetEntrustNoView(response.EntrustNo)), "提示");
        }

        /// <summary>
        /// Every bond member returned by the query, unfiltered; the trader update methods filter it
        /// by agency number.
        /// </summary>
        List<ExtuserBondInvestorInfoQryResponse> _BondInvestorInfoList;

        /// <summary>
        /// Bond traders keyed by trader id, looked up whenever TraderId or OppoTraderId changes.
        /// </summary>
        Dictionary<string, ExtuserBondTraderQryResponse> _bondTraderInfoDic;

        /// <summary>
        /// 装载交易员列表
        /// </summary>
        /// <returns></returns>
        private async Task loadTraders()
        {
            // A new dictionary is made before the query, so a failed reply leaves it empty rather
            // than null.
            _bondTraderInfoDic = new Dictionary<string, ExtuserBondTraderQryResponse>();
            var reply = await SecuUser.Api.ExtuserBondTraderQry(new ExtuserBondTraderQryRequest(SecuUser));
            if (!reply.HasError)
            {
                foreach (var item in reply.Result)
                {
                    // When the query returns a trader id more than once, the first entry wins and
                    // later duplicates are skipped.
                    if (!_bondTraderInfoDic.ContainsKey(item.TraderId))
                    {
                        _bondTraderInfoDic.Add(item.TraderId, item);
                    }
                }
            }
        }

        /// <summary>
        /// 装载交易会员列表
        /// </summary>
        /// <returns></returns>
        private async Task loadBondInvestorInfos()
        {
            _BondInvestorInfoList = new List<ExtuserBondInvestorInfoQryResponse>();
            var reply = await SecuUser.Api.ExtuserBondInvestorInfoQry(new ExtuserBondInvestorInfoQryRequest(SecuUser));
            if (!reply.HasError)
            {
                // On an error reply the list stays empty, so no trader will match any members.
                _BondInvestorInfoList = new List<ExtuserBondInvestorInfoQryResponse>(reply.Result);
            }
        }

        /// <summary>
        /// 更新卖出交易员信息
        /// </summary>
        private void updateTraderInfo()
        {
            //先清除,再更改
            TraderName = null;
            AgencyNo = null;
            // Every dependent field is reset first, so an unknown trader id leaves the panel blank
            // instead of showing the previous trader's data.
            BondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>();
            BondInvestorInfo = null;
            BondInvestorType = null;


            if (_bondTraderInfoDic.ContainsKey(TraderId))
            {
                TraderName = _bondTraderInfoDic[TraderId].TraderName;
                AgencyNo = _bondTraderInfoDic[TraderId].AgencyNo;
                // Members are matched to the trader by agency number.
                var tempList = _BondInvestorInfoList.Where(a => a.AgencyNo == AgencyNo);

                if (tempList.Count() > 0)
                {
                    BondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>(tempList);
                    // The first matching member is selected by default; this assignment also runs
                    // updateBondInvestorInfo through the property setter.
                    BondInvestorInfo = BondInvestorInfos[0];
                    BondInvestorType = BondInvestorInfo.BondInvestorType;
                }
            }
        }

        /// <summary>
        /// 更新买入交易会员信息
        /// </summary>
        private void updateBondInvestorInfo()
        {
            if (BondInvestorInfo != null)
            {
                BondInvestorType = BondInvestorInfo.BondInvestorType;
            }
        }

        /// <summary>
        /// 更新卖出交易员信息
        /// </summary>
        private void updateOppoTraderInfo()
        {
            //先清除,再更改
            OppoTraderName = null;
            OppoAgencyNo = null;
            // As with our own side, the counterparty fields are cleared before the lookup so that
            // a miss leaves them empty.
            OppoBondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>();
            OppoBondInvestorInfo = null;
            OppoBondInvestorType = null;

            if (_bondTraderInfoDic.ContainsKey(OppoTraderId))
            {
                OppoTraderName = _bondTraderInfoDic[OppoTraderId].TraderName;
                OppoAgencyNo = _bondTraderInfoDic[OppoTraderId].AgencyNo;
                // Counterparty members come from the same shared list, filtered by the
                // counterparty trader's agency number.
                var tempList = _BondInvestorInfoList.Where(a => a.AgencyNo == OppoAgencyNo);

                if (tempList.Count() > 0)
                {
                    OppoBondInvestorInfos = new ObservableCollection<ExtuserBondInvestorInfoQryResponse>(tempList);
                    OppoBondInvestorInfo = OppoBondInvestorInfos[0];
                    OppoBondInvestorType = OppoBondInvestorInfo.BondInvestorType;
                }
            }
        }

        /// <summary>
        /// 更新卖出交易会员信息
        /// </summary>
        private void updateOppoBondInvestorInfo()
        {
            if (OppoBondInvestorInfo != null)
            {
                OppoBondInvestorType = OppoBondInvestorInfo.BondInvestorType;
            }
        }

        #region 辅助函数

        /// <summary>
        /// 校验输入信息
        /// </summary>
        /// <returns></returns>
        private bool validateInput()
        {
            // Checks run in a fixed order: rate, trader, member, counterparty trader, counterparty
            // member. The first failure shows its message and stops the rest.
            if (this.ExpireYearRate == 0 || this.ExpireYearRate >= 1)
            {
                MessageBox.Info("年化率不能为0或者大于等于100", "提示");
                return false;
            }

            if (String.IsNullOrEmpty(this.TraderId))
            {
                MessageBox.Info("请选择交易员号信息", "提示");
                // Only the two trader id checks move focus; the member checks just show a message.
                FocusedElement = FocusedElement.TraderId;
                return false;
            }

            if (this.BondInvestorInfo == null)
            {
                MessageBox.Info("请选择交易会员信息", "提示");
                return false;
            }

            if (String.IsNullOrEmpty(this.OppoTraderId))
            {
                MessageBox.Info("请选择对手交易员号信息", "提示");
                FocusedElement = FocusedElement.OppoTraderId;
                return false;
            }

            if (this.OppoBondInvestorInfo == null)
            {
                MessageBox.Info("请选择对手交易会员信息", "提示");
                return false;
            }

            return true;
        }

        /// <summary>
        /// 按盘口更新委托价格
        /// </summary>
        private void UpdateHandicapPrice(Handicap handicap)
        {
            // A default handicap clears the price so that the panel's default price applies later,
            // and ConfirmEntrust falls back to DefaultEntrustPrice.
            if (handicap == default(Handicap))
            {
                EntrustPrice = null;
                return;
            }

            // When no quote snapshot is available, the current EntrustPrice is left as it was.
            var snapshot = QuoteHelper.GetSnapshot(StockCode, QuoteCode.MarketCode, null);
            if (snapshot != null)
            {
                EntrustPrice = QuoteHelper.GetHandicapPrice(snapshot, handicap);
            }
        }

        #endregion
    }
}
