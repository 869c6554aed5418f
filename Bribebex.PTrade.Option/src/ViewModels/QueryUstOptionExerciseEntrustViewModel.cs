/*
 * A view model lists an option user's exercise entrusts and withdraws them one at a time, the
 * checked ones, or all cancellable ones. Refresh queries the API and keeps the full result in
 * m_entrustLst. FilterEntrustInfos then builds ExerciseEntrustInfos from it, keeping only
 * cancellable rows when OnlyShowCanCancel is set. OnOpened resets the selection, turns the filter
 * on, subscribes to entrust-update and init-data messages on the UI thread, and refreshes; each of
 * those messages triggers another refresh. Withdraw paths collect rows, clear their checks, send
 * one request per row in turn, report the counts, and refresh only when every request succeeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Option.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryUstOptionExerciseEntrustViewModel", typeof(IPlugin))]
    [NeedUser(UserType = UserType.Option)]
    public class QueryUstOptionExerciseEntrustViewModel : QueryPlugin
    {
        /// <summary>
        /// Unfiltered rows from the last query, kept so the filter toggle can rebuild the view
        /// without querying again. It is emptied at the start of each refresh, so after a failed
        /// query it stays empty.
        /// </summary>
        List<OptionQryEntrustResponse> m_entrustLst = new List<OptionQryEntrustResponse>();

        /// <summary>
        /// Guards reading and replacing ExerciseEntrustInfos in the filter and withdraw methods.
        /// </summary>
        readonly object m_key = new object();



        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set 
            {
                // Inside the SetValue callback, only rows whose CanCancel is true are checked or
                // unchecked; the other rows keep their IsChecked state.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    foreach (OptionQryEntrustResponse x in this.ExerciseEntrustInfos)
                    {
                        if (x.CanCancel)
                            x.IsChecked = value;
                    }
                });
            }
        }


        public bool OnlyShowCanCancel
        {
            get { return GetValue(() => OnlyShowCanCancel); }
            // Changing the toggle rebuilds the visible collection from m_entrustLst without
            // calling the API.
            set { SetValue(() => OnlyShowCanCancel, value, () => { this.FilterEntrustInfos(value); }); }
        }


        public ObservableCollection<OptionQryEntrustResponse> ExerciseEntrustInfos
        {
            get { return GetValue(() => ExerciseEntrustInfos); }
            set { SetValue(() => ExerciseEntrustInfos, value); }
        }


        public OptionQryEntrustResponse ExerciseEntrustInfo
        {
            get { return GetValue(() => ExerciseEntrustInfo); }
            set { SetValue(() => ExerciseEntrustInfo, value); }
        }

        
        public QueryUstOptionExerciseEntrustViewModel()
        {
        }

        public override async void OnOpened()
        {
            this.IsSelectedAll = false;
            this.OnlyShowCanCancel = true;
            this.HandleEvent();
            this.SubscribeInitData();
            await this.OnRefresh();
        }

        protected override async Task Refresh()
        {
            // With no option user, nothing is queried and both lists are left as they were.
            if (this.OptionUser != null)
            {    
                m_entrustLst = new List<OptionQryEntrustResponse>();
                var result = await this.QueryExerciseEntrusts();
                // On error a message is shown and ExerciseEntrustInfos is not rebuilt, so it keeps
                // its previous rows.
                if (result.HasError)
                    MessageBox.Error(result.ErrorInfo, "提示");
                else
                {
                    // Stored as a copy so later filtering works on its own list.
                    m_entrustLst = new List<OptionQryEntrustResponse>(result.Result);
                    this.FilterEntrustInfos(this.OnlyShowCanCancel);
                }
            }
        }


        /// <summary>
        /// 委托更新消息订阅处理
        /// </summary>
        void HandleEvent()
        {
            this.EventAggregator.GetEvent<PubSubEvent<OptionEntrustUpdateMessage>>().Subscribe(this.OnEntrustUpdate, null, ThreadOption.UIThread);
        }


        void SubscribeInitData()
        {
            this.EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(this.OnInitData, null, ThreadOption.UIThread);
        }

        #region 命令

        public DelegateCommand WithdrawAllCommand
        {
            get
            {
                // Each read of the property creates a new command instance.
                return new DelegateCommand(this.WithdrawAll);
            }
        }

        public DelegateCommand WithdrawCheckedCommand
        {
            get
            {
                return new DelegateCommand(this.WithdrawChecked);
            }
        }


        public DelegateCommand<OptionQryEntrustResponse> WithdrawEntrustCommand
        {
            get
            {
                return new DelegateCommand<OptionQryEntrustResponse>(this.WithdrawEntrust);
            }
        }

        /// <summary>
        /// 撤单
        /// </summary>
        void WithdrawEntrust(OptionQryEntrustResponse parameter)
        {
            if(parameter == null)
            {
                MessageBox.Info("没有委托数据可撤销", "提示");
                return;
            }

            if(!parameter.CanCancel)
            {
                MessageBox.Info("该委托已不允许撤销", "提示");
                return;
            }

            // Only a Yes answer goes on; the number shown comes from GetEntrustNoView.
            if (MessageBox.Confirm(string.Format("是否确认撤掉该委托[{0}]?", this.GetEntrustNoView(parameter.EntrustNo)), "撤销") != MessageBoxResult.Yes)
            {
                return;
            }

            // The check is cleared before the request is sent, so it stays cleared whatever the
            // outcome.
            parameter.IsChecked = false;
            List<OptionQryEntrustResponse> withdrawList = new List<OptionQryEntrustResponse>();
            withdrawList.Add(parameter);
            this.WithdrawEntrusts(withdrawList);
        }

        /// <summary>
        /// 批量撤单
        /// </summary>
        void WithdrawAll()
        {
            if (MessageBoxResult.Yes != MessageBox.Confirm("是否确认全部撤单？", "全部撤单"))
            {
                return;
            }

            List<OptionQryEntrustResponse> withdrawList = new List<OptionQryEntrustResponse>();
            lock (m_key)
            {
                // Takes every cancellable row in the visible collection, whichever way the filter
                // is set.
                withdrawList = this.ExerciseEntrustInfos.Where(e => e.CanCancel).ToList();
                withdrawList.ForEach(x => { x.IsChecked = false; });
            }
            this.WithdrawEntrusts(withdrawList);
        }

        /// <summary>
        /// 撤销勾选委托
        /// </summary>
        void WithdrawChecked()
        {
            if (MessageBoxResult.Yes != MessageBox.Confirm("是否确认立即查询？", "全部撤单"))
            {
                return;
            }
            // This count includes checked rows that cannot be cancelled. If only such rows are
            // checked, the filtered list below is empty and WithdrawEntrusts reports that nothing
            // can be withdrawn.
            if (this.ExerciseEntrustInfos.Count(e => e.IsChecked) <= 0)
            {
                MessageBox.Info("请勾选要撤单的行数据", "提示");
                return;
            }
            List<OptionQryEntrustResponse> withdrawList = new List<OptionQryEntrustResponse>();
            lock (m_key)
            {
                withdrawList = this.ExerciseEntrustInfos.Where(e => e.CanCancel && e.IsChecked).ToList();
                withdrawList.ForEach(x => { x.IsChecked = false; });
            }
            this.WithdrawEntrusts(withdrawList);
        }
        #endregion

        void FilterEntrustInfos(bool onlyShowCanCancel)
        {
            if (this.OptionUser != null)
            {
                // Works on a copy, so FindAll never changes the stored list.
                List<OptionQryEntrustResponse> dataSource = m_entrustLst.ToList();
                if (onlyShowCanCancel)
                {
                    dataSource = dataSource.FindAll(e => e.CanCancel);
                }
                lock (m_key)
                {
                    // A new collection instance is assigned, so bindings see a property change
                    // rather than item edits.
                    ExerciseEntrustInfos = new ObservableCollection<OptionQryEntrustResponse>(dataSource);    
                }
            }
        }

        async void WithdrawEntrusts(List<OptionQryEntrustResponse> withdrawList)
        {
            // An empty list shows a message and sends no requests.
            if (withdrawList.Count == 0)
            {
                MessageBox.Error("没有委托数据可撤销", "提示");
                return;
            }

            StringBuilder sb = new StringBuilder();
            StringBuilder sbFailure = new StringBuilder();
            int totalCount = 0;
            int successfulCount = 0;
            // Requests are awaited one after another, and a failure does not stop the remaining
            // rows. For example, with three rows where the second fails, totalCount is 3 and
            // successfulCount is 2. The error box then lists that one failure and no refresh
            // follows.
            foreach (var entrust in withdrawList)
            {
                OptionWithdrawRequest request = new OptionWithdrawRequest(this.OptionUser)
                {
                    EntrustNo = entrust.EntrustNo,
                    ExchangeType = entrust.ExchangeType
                };

                var result = await this.OptionUser.Api.UstExerciseWithdraw(request);
                if (result.HasError)
                {
                    sbFailure.AppendLine(string.Format("{0}:{1}", this.GetEntrustNoView(entrust.EntrustNo), result.ErrorInfo));
                }
                else
                    successfulCount++;
                totalCount++;
            }

             sb.AppendLine(string.Format("您选择【{0}】条委托，其中【{1}】条委托撤单成功", totalCount, successfulCount));
            if (totalCount == successfulCount)
            {     
                MessageBox.Success(sb.ToString(), "撤单");
                // Refresh runs only when all requests succeeded. After a partial failure the grid
                // stays as it is until the next update message or manual refresh.
                await this.Refresh();
            }
            else
            {
                sb.AppendLine(sbFailure.ToString());
                MessageBox.Error(sb.ToString(), "提示");
            }
        }


        async Task<Reply<OptionQryEntrustResponse>> QueryExerciseEntrusts()
        {
            // The query request carries only the option user, with no extra filters.
            var request = new OptionQryEntrustRequest(this.OptionUser)
            {
            };

            var result = await this.OptionUser.Api.QueryUstExerciseEntrust(request);

            return result;
        }

        async void OnEntrustUpdate(OptionEntrustUpdateMessage c)
        {
            // Any entrust update triggers a full re-query rather than patching the changed row.
            await this.OnRefresh();
        }

        /// <summary>
        /// 系统初始化数据接收
        /// </summary>
        async void OnInitData(InitDataMessage args)
        {
            // Init-data messages also lead to a full refresh, so the list fills once system data
            // has arrived.
            await this.OnRefresh();
        }
    }
}
