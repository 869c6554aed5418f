/*
 * Lists one account's entrust records for two exchange types, lets the user cancel a single
 * record, and can sum the list into per-security groups. The query command, account changes,
 * opening the view and background messages all await OnRefresh. Refresh, after a successful query,
 * calls FilterEntrust, which rebuilds EntrustInfos from the account's trade data and, when IsGroup
 * is on, rebuilds GroupEntrustInfos from it. entrustLocker guards both the swap of EntrustInfos
 * and the grouping read, because the message handlers are subscribed on a background thread.
 */
using dYbRdGlvEJfuD2uOgG;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Exported to MEF as an IPlugin under a named contract; NonShared gives each import its own
    /// instance.
    /// </summary>
    [Export("MulQueryHKEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MulQueryHKEntrustViewModel : MulAccountQueryBase, IQueryEntrustPlugin
    {
        /// <summary>
        /// Held while EntrustInfos is replaced and while it is grouped, so grouping never reads a
        /// half-swapped list.
        /// </summary>
        protected readonly object entrustLocker = new object();
        /// <summary>
        /// Refresh resets this to an empty list; FilterEntrust works on a local of the same name,
        /// not on this field.
        /// </summary>
        public List<EntrustQryResponse> entrustInfos = new List<EntrustQryResponse>();
        #region 绑定属性
        public bool IsGroup
        {
            get => GetValue(() => IsGroup);
            set => SetValue(() => IsGroup, value, () =>
            {
                // Grouping runs only when the flag is switched on; switching it off leaves
                // GroupEntrustInfos as it was.
                if (value)
                    GroupEntrustInfo();
            });
        }
        public List<EntrustQryResponse> GroupEntrustInfos
        {
            get => GetValue(() => GroupEntrustInfos);
            set => SetValue(() => GroupEntrustInfos, value);
        }
        /// <summary>
        /// 设置是否只显示可撤单记录
        /// </summary>
        public bool OnlyShowCanCancel
        {
            get => GetValue(() => OnlyShowCanCancel);
            set => SetValue(() => OnlyShowCanCancel, value, () =>
            {
                // Re-filters the records already held in trade data, without sending a new query.
                FilterEntrust(value);
            });
        }


        public ObservableCollection<EntrustQryResponse> EntrustInfos
        {
            get => GetValue(() => EntrustInfos);
            set => SetValue(() => EntrustInfos, value);
        }
        public EntrustQryResponse EntrustInfo
        {
            get => GetValue(() => EntrustInfo);
            set => SetValue(() => EntrustInfo, value);
        }
        #endregion

        public MulQueryHKEntrustViewModel() : base()
        {
            EntrustInfos = new ObservableCollection<EntrustQryResponse>();
            GroupEntrustInfos = new List<EntrustQryResponse>();
            // Passed to GetEntrustInfos; keeps only records whose ExchangeType equals either of
            // two looked-up values.
            Filter = (o) =>
            {
                var item = o as EntrustQryResponse;
                return item.ExchangeType == TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32486) || item.ExchangeType == TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32492);
            };
        }
        #region 绑定命令
        public AsyncCommand QueryCommand => new AsyncCommand(async () =>
        {
            await OnRefresh();
        });

        /// <summary>
        /// 撤单
        /// </summary>
        public AsyncCommand<EntrustQryResponse> WithdrawCommand => new AsyncCommand<EntrustQryResponse>(async (entrustInfo) =>
        {
            // A null argument means no row was selected, so the user is warned and nothing is
            // sent.
            if (entrustInfo is null)
            {
                MessageBox.Warn(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(125596), TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(33972));
                return;
            }
            if (entrustInfo.CanCancel == false)
            {
                MessageBox.Info(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(125618), GetEntrustNoView(entrustInfo.EntrustNo)), TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(31256));
                return;
            }
            // The confirmation appears only when that setting is true; any answer other than Yes
            // cancels the withdrawal.
            if (SettingService.Read<bool>(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(125654)) && MessageBox.Confirm(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50874), GetEntrustNoView(entrustInfo.EntrustNo)), TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(50904)) != MessageBoxResult.Yes)
            {
                return;
            }
            // BatchWithdraw takes a list, so the single record is wrapped in a one-item list.
            var withdrawList = new List<WithdrawRequest>();
            withdrawList.Add(new WithdrawRequest(CurrAccountInfo.SecuUser)
            {
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType
            });
            var reply = await SecuUser.BatchWithdraw(withdrawList);
            if (reply.HasError)
            {
                // The fail sound plays before the error box is shown.
                SettingService.LoadEntrustFailSound(true);
                MessageBox.Error(reply.ErrorInfo, TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
                return;
            }
            SettingService.LoadEntrustSuccessSound(true);
            // The success message is optional and controlled by a setting; the success sound above
            // plays either way.
            if (SettingService.Read<bool>(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(125726)))
            {
                // With exactly one success, the message shows the entrust number from the first
                // response; otherwise it shows the count.
                if (reply.Response.SuccessNum == 1)
                {
                    MessageBox.Success(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(125798), GetEntrustNoView(reply.Response.Responses[0].EntrustNo)), TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(39548));
                }
                else
                {
                    MessageBox.Success(string.Format(TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(125832), reply.Response.SuccessNum), TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(39548));
                }
            }
            // Re-queries so the withdrawn record shows its new status.
            await OnRefresh();
        });
        #endregion

        public override async void UpdateParam(object param)
        {
            var fundaccount = param.ToString();
            // If no account matches, CurrAccountInfo becomes null; Refresh and FilterEntrust both
            // return immediately in that case.
            CurrAccountInfo = AccountInfos.Where(e => e.Account == fundaccount).FirstOrDefault();
            await OnRefresh();
        }
        /// <summary>
        /// 查询委托单
        /// </summary>
        protected override async Task Refresh()
        {
            if (CurrAccountInfo == null) return;
            // IsIdle is false for the whole query and is set back to true whether or not the query
            // failed.
            IsIdle = false;
            entrustInfos = new List<EntrustQryResponse>();
            var reply = await CurrAccountInfo.SecuUser.TradeData.QueryEntrustInfo();
            if (reply.HasError)
            {
                MessageBox.Error(reply.ErrorInfo, TDSIYJX1a216IwJMwC.Y8ltIpb4hCU(32376));
            }
            else
            {
                // Keeps the current OnlyShowCanCancel choice when rebuilding the list.
                FilterEntrust(OnlyShowCanCancel);
            }
            IsIdle = true;
        }
        /// <summary>
        /// 过滤委托
        /// </summary>
        private void FilterEntrust(bool onlyShowCanCancel)
        {
            if (CurrAccountInfo == null) return;
            // FilterEntrust reads the records from TradeData.GetEntrustInfos rather than from the
            // query reply.
            var entrustInfos = CurrAccountInfo.SecuUser.TradeData.GetEntrustInfos(Filter);
            if (onlyShowCanCancel)
            {
                entrustInfos = entrustInfos.FindAll(e => e.CanCancel);
            }
            lock (entrustLocker)
            {
                EntrustInfos = new ObservableCollection<EntrustQryResponse>(entrustInfos);
                // When IsGoToLatest is set, the first record is selected, or null if the list is
                // empty.
                if (IsGoToLatest)
                {
                    EntrustInfo = EntrustInfos.FirstOrDefault();
                }
            }
            // Regroups after every rebuild so the grouped view follows the filtered list.
            if (IsGroup)
                GroupEntrustInfo();
        }

        /// <summary>
        /// 汇总委托
        /// </summary>
        private void GroupEntrustInfo()
        {
            lock (entrustLocker)
            {
                // Records sharing exchange type, stock code, stock name, buy/sell direction and
                // account code are merged into one summary row.
                var result = from e in EntrustInfos
                             group e by new
                             {
                                 e.ExchangeType,
                                 e.StockCode,
                                 e.StockName,
                                 e.EntrustBS,
                                 e.AccountCode
                             } into g
                             select new EntrustQryResponse
                             {
                                 ExchangeType = g.Key.ExchangeType,
                                 StockCode = g.Key.StockCode,
                                 StockName = g.Key.StockName,
                                 EntrustBS = g.Key.EntrustBS,
                                 AccountCode = g.Key.AccountCode,
                                 EntrustPrice = g.Sum(e => e.EntrustPrice * e.EntrustAmount) / g.Sum(e => e.EntrustAmount),
                                 EntrustAmount = g.Sum(e => e.EntrustAmount),
                                 BusinessPrice = g.Sum(e => e.BusinessAmount) == 0 ? 0 : g.Sum(e => e.BusinessPrice * e.BusinessAmount) / g.Sum(e => e.BusinessAmount),
                                 BusinessAmount = g.Sum(e => e.BusinessAmount),
                                 BusinessBalance = g.Sum(e => e.BusinessPrice * e.BusinessAmount)
                             };
                GroupEntrustInfos = result.ToList();
            }
        }
        private async void RecieveTimingUpdateMessage(TimingUpdateMessage obj)
        {
            await OnRefresh();
        }
        private bool Filter2(TimingUpdateMessage e)
        {
            // Accepts only timing updates for the current account's fund account; with no account
            // selected, the message's FundAccount is compared with null.
            return e.FundAccount == (this.CurrAccountInfo?.SecuUser.FundAccount);
        }
        private async void GetInitData(InitDataMessage obj)
        {
            await OnRefresh();
        }
        public override async void OnOpened()
        {
            base.OnOpened();
            await OnRefresh();
            // Subscriptions are made after the first refresh; both handlers run on a background
            // thread, hence the locking in FilterEntrust and GroupEntrustInfo.
            SubscribeMessage<TimingUpdateMessage>(RecieveTimingUpdateMessage, Filter2, ThreadOption.BackgroundThread);
            SubscribeMessage<InitDataMessage>(GetInitData, null, ThreadOption.BackgroundThread);
        }
    }
}
