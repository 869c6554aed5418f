/*
 * A view model plugin lists the detail rows (stock pool) of the strategy scheme held in the shared
 * T0TradeService singleton and lets the user pause or resume one row at a time. Refresh and both
 * row commands load the scheme's details with QueryStrategySchemeDetail and replace the
 * singleton's detail collection. A pause is allowed only for status '1' and a resume only for
 * status '3', and each needs the user's confirmation. The menu id from SetToolMenuId feeds the
 * entrust way and op station of every request, so it should be set before either command runs.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Threading.Tasks;

namespace Bribebex.PTrade.ProgrammaticT0.ViewModels
{
    /// <summary>
    /// 策略方案股票池
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("QueryStrategyStockViewModel", typeof(IPlugin))]
    public class QueryStrategyStockViewModel : T0TradePlugin
    {
        #region 构造数据

        /// <summary>
        /// Defaults to 0 until SetToolMenuId assigns it. TradeHelper reads it to fill OpEntrustWay
        /// and OpStation on pause and resume requests.
        /// </summary>
        private int _toolMenuId;

        public QueryStrategyStockViewModel()
        {
        }

        #endregion

        #region 方法

        public override void OnOpened()
        {
        }

        /// <summary>
        /// Does nothing when no scheme is selected. Otherwise it looks the scheme up by its
        /// SchemeNo and StrategyNo and swaps in a new collection instead of editing the old one.
        /// </summary>
        protected override async Task Refresh()
        {
            if (T0TradeService.Instance.StrategySchemeInfo != null)
            {
                var result = await T0TradeService.Instance.QueryStrategySchemeDetail(T0TradeService.Instance.StrategySchemeInfo.SchemeNo, T0TradeService.Instance.StrategySchemeInfo.StrategyNo);
                T0TradeService.Instance.StrategySchemeInfo.StrategySchemeDetailInfos = new ObservableCollection<StrategySchemeDetailQryResponse>(result);
            }
        }
        #endregion

        #region 属性
        /// <summary>
        /// 启动策略
        /// </summary>
        public DelegateCommand<StrategySchemeDetailQryResponse> StartStrategyDetailCommand
        {
            // Each read of this property creates a new command instance, and every instance runs
            // the same resume handler.
            get { return new DelegateCommand<StrategySchemeDetailQryResponse>(StartStrategyDetailActionAsync); }
        }


        /// <summary>
        /// 暂停策略
        /// </summary>
        public DelegateCommand<StrategySchemeDetailQryResponse> StopStrategyDetailCommand
        {
            // Like the start command, each read creates a new command, here bound to the pause
            // handler.
            get { return new DelegateCommand<StrategySchemeDetailQryResponse>(StopStrategyDetailActionAsync); }
        }

        /// <summary>
        /// 单个策略暂停
        /// </summary>
        private async void StopStrategyDetailActionAsync(StrategySchemeDetailQryResponse strategySchemeDetailInfo)
        {
            if (strategySchemeDetailInfo == null) return;
            // Only rows whose SchemeDetailStatus is '1' can be paused. Any other status shows a
            // warning and returns before the confirmation dialog appears.
            if(strategySchemeDetailInfo.SchemeDetailStatus != '1')
            {
                MessageBox.Warn(Strings.OperationNotSupported, Strings.CueMessage);
                return;
            }
            // Any answer other than Yes cancels the pause, and no request is sent.
            if (MessageBox.Confirm(Strings.IsConfirmStopStrategy, Strings.CueMessage) != MessageBoxResult.Yes) return;
            // The request names the row by its scheme, detail and strategy numbers. The entrust
            // way and op station come from _toolMenuId.
            var request = new StrategySchemeDetailPauseRequest(SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(_toolMenuId, SecuUser),
                SchemeNo = strategySchemeDetailInfo.SchemeNo,
                SchemeDetailNo = strategySchemeDetailInfo.SchemeDetailNo,
                StrategyNo = strategySchemeDetailInfo.StrategyNo,
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(_toolMenuId, SecuUser)
            };
            var result = await StrategySchemeDetailPauseRequestAsync(request);
            if (!result.HasError)
            {
                // After a successful pause, the whole detail list is queried again using the row's
                // own scheme and strategy numbers. The result replaces the collection on the
                // service's current scheme, so the new status shows without a manual refresh.
                var strategySchemeDetails = await T0TradeService.Instance.QueryStrategySchemeDetail(strategySchemeDetailInfo.SchemeNo, strategySchemeDetailInfo.StrategyNo);
                T0TradeService.Instance.StrategySchemeInfo.StrategySchemeDetailInfos = new ObservableCollection<StrategySchemeDetailQryResponse>(strategySchemeDetails);
            }
            else
            {
                // On failure the list is left unchanged and the server's ErrorInfo is shown.
                MessageBox.Error(result.ErrorInfo, Strings.BusinessAlert);
            }
        }

        /// <summary>
        /// 单个策略恢复投资
        /// </summary>
        private async void StartStrategyDetailActionAsync(StrategySchemeDetailQryResponse strategySchemeDetailInfo)
        {
            if (strategySchemeDetailInfo == null) return;
            // Resume is the mirror case and accepts only rows whose status is '3'.
            if(strategySchemeDetailInfo.SchemeDetailStatus != '3')
            {
                MessageBox.Warn(Strings.OperationNotSupported, Strings.CueMessage);
                return;
            }
            if (MessageBox.Confirm(Strings.IsConfirmStartStrategy, Strings.CueMessage) != MessageBoxResult.Yes) return;
            var request = new StrategySchemeDetailBuildRequest(SecuUser)
            {
                OpEntrustWay = TradeHelper.GetMenuEntrustWay(_toolMenuId, SecuUser),
                SchemeNo = strategySchemeDetailInfo.SchemeNo,
                SchemeDetailNo = strategySchemeDetailInfo.SchemeDetailNo,
                StrategyNo = strategySchemeDetailInfo.StrategyNo,
                OpStation = TradeHelper.GetOpStationWithEntrustExtra(_toolMenuId, SecuUser)
            };

            // The resume follows the same flow as the pause: on success the list is reloaded, and
            // on failure the error is shown.
            var result = await StrategySchemeDetailBuildRequestAsync(request);
            if (!result.HasError)
            {
                var strategySchemeDetails = await T0TradeService.Instance.QueryStrategySchemeDetail(strategySchemeDetailInfo.SchemeNo, strategySchemeDetailInfo.StrategyNo);
                T0TradeService.Instance.StrategySchemeInfo.StrategySchemeDetailInfos = new ObservableCollection<StrategySchemeDetailQryResponse>(strategySchemeDetails);
            }
            else
            {
                MessageBox.Error(result.ErrorInfo, Strings.BusinessAlert);
            }
        }
        #endregion
        

        #region 方法
        /// <summary>
        ///  将ToolMenuId传入
        /// </summary>
        /// <param name="toolMenuId"></param>
        public void SetToolMenuId(int toolMenuId)
        {
            // The stored id is read each time a request is built, so a later call changes the
            // values used by later requests.
            _toolMenuId = toolMenuId;
        }
        #endregion


        #region 请求

        /// <summary>
        /// 方案暂停的异步请求
        /// </summary>
        private async Task<Reply<StrategySchemeDetailPauseResponse>> StrategySchemeDetailPauseRequestAsync(StrategySchemeDetailPauseRequest request)
        {
            // A direct pass-through to the logged-in user's trade API. It returns the reply as it
            // is, and the caller checks HasError.
            return await this.SecuUser.Api.StrategySchemeDetailPause(request);
        }

        /// <summary>
        /// 方案恢复投资的异步请求
        /// </summary>
        private async Task<Reply<StrategySchemeDetailBuildResponse>> StrategySchemeDetailBuildRequestAsync(StrategySchemeDetailBuildRequest request)
        {
            // A pass-through for the resume (build) call, matching the pause wrapper.
            return await this.SecuUser.Api.StrategySchemeDetailBuild(request);
        }
        #endregion
    }

}
