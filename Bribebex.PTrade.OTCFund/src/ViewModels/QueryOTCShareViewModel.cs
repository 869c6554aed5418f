/*
 * Displays an account's fund share holdings and lets the user open a purchase entry from a row,
 * set a holding's dividend way, and set upper and lower income-ratio limits for it. Opening the
 * view refreshes shares through OTCFundService and then loads the limits stored for the fund
 * account. Each later share-refresh message compares every share's IncomeRatio with its matching
 * limit and shows a notice window listing the holdings that crossed one. The limits are written
 * back to the per-account file when the view closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.OTCFund.ViewModels
{
    /// <summary>
    /// Registered as an IPlugin under a fixed contract name, with NonShared creation, so each
    /// import gets its own instance.
    /// </summary>
    [Export("QueryOTCShareViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryOTCShareViewModel : QueryPlugin
    {
        /// <summary>
        /// Guards the LimitData lookups and additions in SetWarn and CheckHold.
        /// </summary>
        private readonly Object _lockObj = new Object();
        /// <summary>
        /// Set only at the end of LoadLimitData, and checked by OnClosed before saving.
        /// </summary>
        private bool _limitDataLoaded;

        public QueryOTCShareViewModel()
        {
            this.Title = "份额查询";
            this.Service = OTCFundService.Instance;
            this.LimitData = new List<LimitInfo>();
            // Only operator kind '1' disables the dividend-way setting; with no operator the
            // null-conditional yields null, null == '1' is false, and the setting stays enabled.
            this.EnableSetDividendWay = (this.Global.OTCOperator?.OperatorKind == '1') ? false : true;
        }

        public OTCFundService Service
        {
            get { return this.GetValue(() => Service); }
            set { this.SetValue(() => Service, value); }
        }

        public List<LimitInfo> LimitData
        {
            get;
            set;
        }

        public LimitNoticeViewModel NoticePlugin
        {
            get;
            set;
        }

        public bool EnableSetDividendWay
        {
            get { return this.GetValue(() => EnableSetDividendWay); }
            set { this.SetValue(() => EnableSetDividendWay, value); }
        }

        /// <summary>
        /// The limits load only after OnRefresh completes, so a refresh message handled before then
        /// checks shares against the empty list set in the constructor.
        /// </summary>
        public override async void OnOpened()
        {
            base.OnOpened();
            await OnRefresh();
            LoadLimitData();
        }

        public override void OnClosed()
        {
            base.OnClosed();

            // Limits are saved before the notice window closes, and only once they have been
            // loaded, so the empty list from the constructor never overwrites the stored ones. Any
            // change made in that window is already held in LimitData.
            if (_limitDataLoaded)
            {
                SaveLimitData();
            }
            NoticePlugin?.TryClose();
        }

        protected override async Task Refresh()
        {
            // The reply is used only to report errors; CheckHold reads the refreshed shares from
            // Service.ShareInfos.
            var res = await OTCFundService.Instance.RefreshShareInfos();
            if (res.HasError)
            {
                MessageBox.Error(res.ErrorInfo, "查询份额");
            }
        }

        protected override void RegisterMessages()
        {
            base.RegisterMessages();

            // Every share-refresh message triggers a limit check.
            SubscribeMessage<OTCShareRefreshMessage>(OnOTCShareRefreshMessage);
        }

        #region 命令

        public ICommand RowDoubleClickCommand
        {
            // Each read of the property creates a new command instance.
            get { return new DelegateCommand<SecumShareQryResponse>(RowDoubleClick); }
        }

        public ICommand SetDividendWayCommand
        {
            get { return new DelegateCommand<SecumShareQryResponse>(SetDividendWay); }
        }

        public ICommand SetWarnCommand
        {
            get { return new DelegateCommand<SecumShareQryResponse>(SetWarn); }
        }

        #endregion

        #region 命令处理事件

        private void RowDoubleClick(SecumShareQryResponse info)
        {
            if (info == null)
            {
                return;
            }

            // Publishes the product's ProdtaNo and ProdCode with ExReapalePurchase mode and this
            // view's GroupId to OTCCodeInputMessage subscribers.
            this.EventAggregator.GetEvent<PubSubEvent<OTCCodeInputMessage>>().Publish(new OTCCodeInputMessage()
            {
                Code = new OTCCode() { ProdtaNo = info.ProdtaNo, ProdCode = info.ProdCode },
                EntrustMode = EntrustMode.ExReapalePurchase,
                GroupId = GroupId,
                Source = this
            });
        }

        private void SetDividendWay(SecumShareQryResponse info)
        {
            if (info == null)
            {
                return;
            }

            // The dialog gets the product and its current DividendWay, and its result is not read
            // here.
            var vm = new SetDividendWayViewModel(new OTCCode() { ProdtaNo = info.ProdtaNo, ProdCode = info.ProdCode, ProdName = info.ProdName }, info.DividendWay);
            this.WindowManager.ShowDialog(vm);
        }

        private void SetWarn(SecumShareQryResponse info)
        {
            if (info == null)
            {
                return;
            }

            // A limit belongs to a holding by the ProdtaNo and ProdCode pair, and this lookup runs
            // outside the lock.
            var li = LimitData.FirstOrDefault(i => i.ProdtaNo == info.ProdtaNo && i.ProdCode == info.ProdCode);
            bool isNotExisted = li == null;
            if (isNotExisted)
            {
                li = new LimitInfo()
                {
                    ProdtaNo = info.ProdtaNo,
                    ProdCode = info.ProdCode
                };
            }

            var vm = new SetLimitViewModel(li);
            // Only a true dialog result applies the values; otherwise a newly created LimitInfo is
            // discarded.
            if (this.WindowManager.ShowDialog(vm) == true)
            {
                li.UpLimit = vm.UpLimit;
                li.EnableUpLimit = vm.EnableUpLimit;

                li.DownLimit = vm.DownLimit;
                li.EnableDownLimit = vm.EnableDownLimit;

                // Saving limits re-arms reminders for this product.
                li.NoRemind = false;

                // 只有是新的时候才添加
                if (isNotExisted)
                {
                    lock (_lockObj)
                    {
                        LimitData.Add(li);
                    }
                }
            }
        }

        #endregion

        #region 订阅消息事件

        private void OnOTCShareRefreshMessage(OTCShareRefreshMessage obj)
        {
            CheckHold();
        }

        #endregion

        #region 方法

        /// <summary>
        /// 检查临界持仓超限
        /// </summary>
        private void CheckHold()
        {
            // Takes a snapshot of the shares, so the loop works on a fixed list.
            List<SecumShareQryResponse> shareInfos = this.Service.ShareInfos.ToList();

            // 查看是否有超限的份额
            List<LimitInfo> toNotices = new List<LimitInfo>();
            foreach (var info in shareInfos)
            {
                lock (_lockObj)
                {
                    var li = LimitData.FirstOrDefault(i => i.ProdtaNo == info.ProdtaNo && i.ProdCode == info.ProdCode);
                    if (li != null && li.NoRemind == false)
                    {
                        // The upper limit is tested first, so when both limits are enabled and
                        // both match, only the upper one is reported; with UpLimit 5, DownLimit 10
                        // and ratio 7, the entry reads as the upper limit being reached.
                        if (li.EnableUpLimit == true && info.IncomeRatio >= li.UpLimit)
                        {
                            // 记录下来
                            li.ProdName = info.ProdName;
                            li.IncomeRatio = info.IncomeRatio;
                            li.TriggerRemark = $"收益达到设置的上限({li.UpLimit})";
                            toNotices.Add(li);
                        }
                        else if (li.EnableDownLimit == true && info.IncomeRatio <= li.DownLimit)
                        {
                            li.ProdName = info.ProdName;
                            li.IncomeRatio = info.IncomeRatio;
                            li.TriggerRemark = $"收益达到设置的下限({li.DownLimit})";
                            toNotices.Add(li);
                        }
                    }
                }
            }

            // 有则提示
            if (toNotices.Count > 0)
            {
                // One notice view model is reused across checks, and its LimitInfos are replaced
                // each time with only the currently triggered entries.
                if (NoticePlugin == null)
                {
                    NoticePlugin = new LimitNoticeViewModel();
                }
                NoticePlugin.LimitInfos = new ObservableCollection<LimitInfo>(toNotices);
                this.WindowManager.ShowWindow(NoticePlugin, null, true, true);
            }
        }

        /// <summary>
        /// 加载持仓限制
        /// </summary>
        private void LoadLimitData()
        {
            // The file name includes the fund account, so each account keeps its own limits.
            var data = DataHelper.LoadUserJsonData<List<LimitInfo>>($"ZY-LimitData({this.SecuUser.FundAccount}).json");
            // With no stored data, LimitData stays as it was.
            if (data != null)
            {
                //由于加载完不能直接弹出提示，要做设置处理
                foreach (var item in data)
                {
                    item.NoRemind = false;
                }
                // The loaded list replaces LimitData outright and is not merged with it.
                this.LimitData = data;
            }
            _limitDataLoaded = true;
        }

        /// <summary>
        /// 保存持仓限制
        /// </summary>
        private void SaveLimitData()
        {
            // Writes the whole LimitData list to the same per-account file name that LoadLimitData
            // reads.
            DataHelper.SaveUserJsonData($"ZY-LimitData({this.SecuUser.FundAccount}).json", this.LimitData);
        }

        /// <summary>
        /// 查询份额
        /// </summary>
        /// <returns></returns>
        private async Task<Reply<SecumShareQryResponse>> QueryInfo()
        {
            // The share query request is built from the current SecuUser and sent through the
            // service's Api.
            SecumShareQryRequest req = new SecumShareQryRequest(this.SecuUser);
            return await OTCFundService.Instance.Api.QuerySecumShare(req);
        }

        #endregion
    }
}
