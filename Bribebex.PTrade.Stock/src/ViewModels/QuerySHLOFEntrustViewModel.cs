/*
 * Shows a fund account's entrusts in a bound grid list and lets the user withdraw a chosen one. On
 * open, Refresh queries the entrusts, keeps the raw reply in entrustInfos and rebuilds the bound
 * EntrustInfos from it through Filter_EntrustInfos, which applies the OnlyShowCanCancel flag and a
 * descending EntrustNo order. After the first load, timing-update messages for this fund account
 * and init-data messages trigger the same refresh. WithdrawCommand checks CanCancel, may ask for
 * confirmation, then sends a withdraw request built from the chosen row.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Core;
using DevExpress.Xpf.Grid;

namespace Bribebex.PTrade.Stock.ViewModels
{
	/// <summary>
	/// MEF exports the view model as an IPlugin under this contract name, and NonShared gives each
	/// import its own instance.
	/// </summary>
	[Export("QuerySHLOFEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QuerySHLOFEntrustViewModel : QueryPlugin, IQueryEntrustPlugin
    {
        #region 属性定义

        /// <summary>
        /// Stand-in for the hidden string lookup: nothing is decoded; gives an opaque token made from the key.
        /// </summary>
        private static string StringResources(string key)
        {
            // Builds the returned text by wrapping the key in a fixed prefix and a closing brace.
            return "{StringResources:" + key + "}";
        }

        /// <summary>
        /// Serializes rebuilds of EntrustInfos in Filter_EntrustInfos.
        /// </summary>
        private readonly Object _lock = new Object();

        // 委托列表
        public List<SecuprtEntrustQryResponse> entrustInfos = new List<SecuprtEntrustQryResponse>();
        // 委托查询
        public ObservableCollection<SecuprtEntrustQryResponse> EntrustInfos { get { return GetValue(() => EntrustInfos); } set { SetValue(() => EntrustInfos, value); } }

        public SecuprtEntrustQryResponse EntrustInfo { get { return GetValue(() => EntrustInfo); } set { SetValue(() => EntrustInfo, value); } }

        /// <summary>
        /// Changing the flag re-runs the filter with the new value, so the bound list follows the
        /// checkbox without a new query.
        /// </summary>
        public bool OnlyShowCanCancel { get { return GetValue(() => OnlyShowCanCancel); } set { SetValue(() => OnlyShowCanCancel, value, () => Filter_EntrustInfos(value)); } }
        #endregion

        #region 构造函数

        /// <summary>
        /// Both lists start empty so bindings have a collection before the first refresh finishes.
        /// </summary>
        public QuerySHLOFEntrustViewModel()
        {
            entrustInfos = new List<SecuprtEntrustQryResponse>();
            EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>();
        }

        #endregion

        #region 界面事件
        public async override void OnOpened()
        {
            // The first load is awaited before subscribing, so timer or init messages cannot start
            // a refresh while the initial one is still running.
            await OnRefresh();

            SubscribeMessage<TimingUpdateMessage>(OnTimingUpdate, IsOwnTimingUpdate);
            SubscribeMessage<InitDataMessage>(OnInitData);

        }
        #endregion

        #region 加载委托数据信息
        #region 刷新委托数据信息
        /// <summary>
        /// 加载客户的委托数据信息
        /// 用在页面初始化， 窗体刷新和定时刷新。
        /// </summary>
        protected override async Task Refresh()
        {

            // Reset first so that an error or an empty reply leaves an empty list rather than the
            // previous results.
            entrustInfos = new List<SecuprtEntrustQryResponse>();
            // EnEntrustProp is the first resource string formatted with the other three as its
            // arguments.
            var request = new SecuprtEntrustQryRequest(SecuUser)
            {
                EnEntrustProp = string.Format(StringResources("wrwoH41y02OTKB0s3iT4woM1sZvOdWLIy7Yb22Kz8jigdLJT2S72SOUr9uz843cVfB24nf5pKbOrv0oxAIjTSDXRvHS9AuBLQFP47Yvh7Hxgq3tZKAjuX2PfMV"), 
                
                StringResources("wrwoH41y02OTKB0s3iT4woMMvfvJDbkPCrvpBBFLEJCdnpF1lmYGOlBmf6jyRk5wuu9U6hNYEGMfQ3FSiMACn0s8sg")
                , StringResources("wrwoH41y02OTKB0s3iT4woMLykfv4gqlNqFtE0BTYE1zrUnclqIHx5vDZgpfmqPTdHZ7kZYmsjI38rYaClQCHBT4w")
                , StringResources("wrwoH41y02OTKB0s3iT4woMIq1TxFkmOkGroT4HpIptjzY95aNquMzX7ss6tbGRtAgsYcUYsRrRWNF1mcHUW9i2uQ")
        )
            };
            var reply = await CompanyService.Instance.GetCompany(SecuUser).QuerySecuprtEntrust(Filter, request);
            if (!reply.HasError && reply.Result.Count > 0)
            {
                entrustInfos = reply.Result;
                // The current flag is reapplied, so a refresh keeps the user's "only cancellable"
                // choice.
                Filter_EntrustInfos(OnlyShowCanCancel);
            }
            else {
                // Filtering is skipped here because entrustInfos is still the empty list from the
                // reset.
                EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>(entrustInfos);
            }
        }
        #endregion
        #endregion


        #region 委托撤销
        public AsyncCommand<SecuprtEntrustQryResponse> WithdrawCommand
        {
            // Each read builds a new command bound to WithdrawEntrust.
            get { return new AsyncCommand<SecuprtEntrustQryResponse>(WithdrawEntrust); }
        }

        private async Task WithdrawEntrust(SecuprtEntrustQryResponse entrustInfo)
        {
            if (entrustInfo == null)
                return;
            // A row that cannot be cancelled only gets a message showing its EntrustNo through
            // GetEntrustNoView, and nothing is sent.
            if (!entrustInfo.CanCancel)
            {
                MessageBox.Info(string.Format(StringResources("wrwoH41y02OTKB0s3iT4woMbD2nUy7PFhDFSpgRCFRhGGefG2nnSZHTbX80f6XvPDDXmBRjbBgvLcn3qxSUXeKuqFvFkpWk5Ikxhm8pT3OGeaafB9EF4Q9SBP"), GetEntrustNoView(entrustInfo.EntrustNo)), StringResources("wrwoH41y02OTKB0s3iT4woMQKdZBLpiB41HazE2ixdoZmsmPGzbxKjF1PlDfGaNGEKESKRAy"));
                return;
            }
            // Confirmation is asked only when this boolean setting is true, and any answer other
            // than Yes stops the withdrawal.
            if (SettingService.Read<bool>(StringResources("wrwoH41y02OTKB0s3iT4woMBRuFb1SytNkZY06uXuBTOAGqXlV06KsiMPGAbh5gKHZH1y0puJD3"))
                && MessageBox.Confirm(StringResources("wrwoH41y02OTKB0s3iT4woMteQC0yAT8R2QuSEwyAwN4prmP9SQ6Ii7KTjDWBP2WQ0lYwP5LLrVn") + GetEntrustNoView(entrustInfo.EntrustNo) + StringResources("wrwoH41y02OTKB0s3iT4woMPmdOVl8X9j6mIlnz5mnPn80KQkmm6Xxt38jrkGknFEFQ3HIU1Mt"), StringResources("wrwoH41y02OTKB0s3iT4woM68DO7bsGFUaHm3Qnv7B8iG96uz5ox9UpMiWBnHzAtVFNdc6gzx2e")) != MessageBoxResult.Yes)
            {
                return;
            }

            // The withdraw request identifies the entrust by the row's EntrustNo, EntrustProp and
            // ExchangeType.
            var request = new SecuprtWithdrawRequest(SecuUser)
            {
                EntrustNo = entrustInfo.EntrustNo,
                EntrustProp = entrustInfo.EntrustProp,
                ExchangeType = entrustInfo.ExchangeType,
            };
            var reply = await SecuUser.Api.SecuprtWithdraw(request);
            if (reply.HasError)
            {
                SettingService.LoadEntrustFailSound(true);
                MessageBox.Error(reply.ErrorInfo, StringResources("wrwoH41y02OTKB0s3iT4woMx0F9qOSDvsFlyJcnf2rONh1ytsAb7ofo1qFK"));
                return;
            }
            SettingService.LoadEntrustSuccessSound(true);
            // After a successful withdrawal, a success message appears only when this setting is
            // true.
            if (SettingService.Read<bool>(StringResources("wrwoH41y02OTKB0s3iT4woM3WU2PUUSiYX7rQq0XT72u7NGHVOrs5qvJpQVFXbnackMtNyCBQgk")))
            {
                MessageBox.Success(StringResources("wrwoH41y02OTKB0s3iT4woMPLzIjZuQmzCsQTSVagrGtYOrAyAbqY"), StringResources("wrwoH41y02OTKB0s3iT4woMe2kyJUbqgRUJaimHXlKEqFwQjfin"));
            }
        }
        #endregion

        /// <summary>
        /// The parameter shadows the property of the same name, and callers pass the property's
        /// current value.
        /// </summary>
        private void Filter_EntrustInfos(bool OnlyShowCanCancel = false)
        {
            lock (_lock)
            {
                if (OnlyShowCanCancel)
                {
                    // For example, three entrusts with two having CanCancel true yield a two-item
                    // list, ordered descending by EntrustNo as IntComparer ranks it.
                    EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>(entrustInfos.Where(s => s.CanCancel).OrderByDescending(s => s.EntrustNo, new IntComparer()));
                }
                else
                {
                    EntrustInfos = new ObservableCollection<SecuprtEntrustQryResponse>(entrustInfos.OrderByDescending(s => s.EntrustNo, new IntComparer()));
                }
            }
        }

        #region 处理TimingUpdateMessage消息，定时刷新数据
        private async void OnTimingUpdate(TimingUpdateMessage message)
        {
            await OnRefresh();
        }
        // 只处理当前资金账号的TimingUpdateMessage消息
        private bool IsOwnTimingUpdate(TimingUpdateMessage message)
        {
            // Only messages whose FundAccount equals this user's account trigger a refresh.
            return message.FundAccount == SecuUser.FundAccount;
        }
        #endregion

        #region 处理InitDataMessage消息，重新初始化数据
        /// <summary>
        /// Init-data messages re-run the full refresh without the account check used for timing
        /// updates.
        /// </summary>
        private async void OnInitData(InitDataMessage message)
        {
            await OnRefresh();
        }
        #endregion
    }
}
