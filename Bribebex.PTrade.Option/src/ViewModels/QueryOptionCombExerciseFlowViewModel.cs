/*
 * Loads the option user's combination-exercise flow records from the company service and exposes
 * them as a bindable collection. Opening the module subscribes to data-initialisation and
 * entrust-update messages and then refreshes once. After that, each of those messages triggers
 * another refresh on a background thread. Every refresh replaces the whole collection: an empty
 * one on error, the reply's own rows when it already holds exercise-flow records, or selected rows
 * converted from an entrust-flow reply.
 */
using System;
using System.Collections.Generic;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using System.ComponentModel.Composition;
using Bribebex.TradeApi;
using System.Collections.ObjectModel;
using Bribebex.WPF.Core;
using System.Threading.Tasks;

namespace Bribebex.PTrade.Option.ViewModels
{
    /// <summary>
    /// 期权组合行权流水查询模块视图模型
    /// </summary>
    [NeedUser(UserType = UserType.Option)]
    [Export("QueryOptionCombExerciseFlowViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryOptionCombExerciseFlowViewModel : QueryPlugin
    {
        /// <summary>
        /// 期权组合行权流水查询实体
        /// </summary>
        public ObservableCollection<OptionQryCombExerciseFlowResponse> OptionCombExerciseInfos
        {
            get { return GetValue(() => OptionCombExerciseInfos); }
            set { SetValue(() => OptionCombExerciseInfos, value); }
        }

        public OptionQryCombExerciseFlowResponse OptionCombExerciseInfo
        {
            get { return GetValue(() => OptionCombExerciseInfo); }
            set { SetValue(() => OptionCombExerciseInfo, value); }
        }
        #region 消息订阅
        private void SubscribeMessages()
        {

            // Both handlers go through OnRefresh with ThreadOption.BackgroundThread, so the query
            // does not run on the thread that published the message.
            EventAggregator.GetEvent<PubSubEvent<InitDataMessage>>().Subscribe(async c =>
            {
                await OnRefresh();
            }, null, ThreadOption.BackgroundThread);

            EventAggregator.GetEvent<PubSubEvent<OptionEntrustUpdateMessage>>().Subscribe(async c =>
            {
                await OnRefresh();
            }, null, ThreadOption.BackgroundThread);
        }
        #endregion

        public override async void OnOpened()
        {
            // Subscribing before the first load means an update that arrives while the initial
            // query is running still schedules another refresh.
            SubscribeMessages();
            await OnRefresh();
        }

        protected override async Task Refresh()
        {
            //刷新组合行权申报查询
            Reply reply = await CompanyService.Instance.GetCompany(OptionUser).QueryOpitonCombExerciseFlow();
            // On error the list is reset to empty before the message box is shown, so rows from an
            // earlier successful refresh do not remain on screen.
            if (reply.HasError)
            {
                this.OptionCombExerciseInfos = new ObservableCollection<OptionQryCombExerciseFlowResponse>();
                MessageBox.Error(reply.ErrorInfo,"QueryFail");
            }
            else if (reply is Reply<OptionQryCombExerciseFlowResponse>)
            {
                // In this case the service already returned exercise-flow rows, so they are copied
                // as they are into a fresh collection.
                Reply<OptionQryCombExerciseFlowResponse> result = reply as Reply<OptionQryCombExerciseFlowResponse>;
                OptionCombExerciseInfos = new ObservableCollection<OptionQryCombExerciseFlowResponse>(result.Result);
            }
            else if(reply is Reply< OptionQryCombEntrustFlowResponse>)
            {
                // In this case the reply carries combination entrust-flow rows. Only rows whose
                // EntrustProp is exactly "558" are kept, each copied field by field into the
                // exercise-flow type; for example, rows with props "558", "x", "558" yield two
                // entries.
                List<OptionQryCombExerciseFlowResponse> results =new List<OptionQryCombExerciseFlowResponse>();
                foreach(var rs in (reply as Reply<OptionQryCombEntrustFlowResponse>).Result)
                {
                    if (rs.EntrustProp=="558")
                    {
                        OptionQryCombExerciseFlowResponse response = new OptionQryCombExerciseFlowResponse()
                        {
                            InitDate = rs.InitDate,
                            EntrustNo = rs.EntrustNo,
                            EntrustTime = rs.EntrustTime,
                            EntrustStatus = rs.EntrustStatus,
                            EntrustProp = rs.EntrustProp,
                            FirstOptionCode = rs.FirstOptionCode,
                            FirstOptionName = rs.FirstOptionName,
                            FirstOptionType = rs.FirstOptionType,
                            FirstOptAmount = rs.FirstOptAmount,
                            SecondOptionCode = rs.SecondOptionCode,
                            SecondOptionName = rs.SecondOptionName,
                            SecondOptionType = rs.SecondOptionType,
                            SecondOptAmount = rs.SecondOptAmount,
                            EntrustAmount = rs.EntrustAmount,
                            BusinessAmount = rs.BusinessAmount,
                            ExchangeType = rs.ExchangeType,
                            CancelInfo = rs.CancelInfo,
                        };
                        results.Add(response);
                    }
                }
                // The list is replaced as a whole through the setter. If no error is reported and
                // the reply is neither reply type checked above, no branch runs and the previous
                // list is kept.
                OptionCombExerciseInfos = new ObservableCollection<OptionQryCombExerciseFlowResponse>(results);
            }
        }
    }
}
