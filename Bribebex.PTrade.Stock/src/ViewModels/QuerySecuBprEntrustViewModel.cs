/*
 * Lists pledge-repurchase entrust records that QuerySecuBprEntrust returns for the current
 * SecuUser, filtered by the option held in ClickEntrustPropInfo, and sends follow-up orders for a
 * chosen row. The constructor builds the filter options and selects the first one. OnOpened runs
 * the first load and only then subscribes to timed update messages; after that, each matching
 * message reloads the list through OnRefresh. The four commands share one flow: reject a null row,
 * show StockEntrustConfirmViewModel as a dialog, and only on confirmation copy the row into a
 * SecuBprEntrustRequest, send it with SecuBprBpnEntrust, and report the result with a sound and a
 * message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.Collections.ObjectModel;

namespace Bribebex.PTrade.Stock.ViewModels
{
    /// <summary>
    /// MEF exports this view model as an IPlugin under the contract name
    /// "QuerySecuBprEntrustViewModel". NonShared creation makes each import get its own instance,
    /// so each opened view has its own list, filter and subscription.
    /// </summary>
    [Export("QuerySecuBprEntrustViewModel", typeof(IPlugin))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class QuerySecuBprEntrustViewModel : QueryPlugin
    {
        #region 提交类型属性
        /// <summary>
        /// 提交类型
        /// </summary>
        public class EntrustPropInfo
        {
            /// <summary>
            /// Key
            /// </summary>
            public int EntrustPropKey { get; set; }

            /// <summary>
            /// 值
            /// </summary>
            public string EntrustPropValue { get; set; }
        }
        /// <summary>
        /// 可选择的委托类型
        /// </summary>
        public ObservableCollection<EntrustPropInfo> ClickEntrustPropInfos
        {
            // Filled once by LoadEntrustPropInfo with eight options. The key of the chosen option
            // is what Refresh sends as ActionIn.
            get { return GetValue(() => ClickEntrustPropInfos); }
            set { SetValue(() => ClickEntrustPropInfos, value); }
        }
        /// <summary>
        /// 当前选择的委托信息
        /// </summary>
        public EntrustPropInfo ClickEntrustPropInfo
        {
            get { return GetValue(() => ClickEntrustPropInfo); }
            // SetValue is given a callback that awaits OnRefresh, which ties a change of filter to
            // a reload of the entrust list with the new key.
            set { SetValue(() => ClickEntrustPropInfo, value, async () => await OnRefresh()); }
        }

        #endregion
        #region 委托列表属性
        /// <summary>
        /// 委托信息集合
        /// </summary>
        public ObservableCollection<SecuBprEntrustQyrResponse> EntrustInfos
        {
            // Refresh replaces this collection instead of editing it, so each successful reload
            // hands bindings a new collection object.
            get { return GetValue(() => EntrustInfos); }
            set { SetValue(() => EntrustInfos, value); }
        }
        /// <summary>
        /// 委托信息
        /// </summary>
        public SecuBprEntrustQyrResponse EntrustInfo
        {
            get { return GetValue(() => EntrustInfo); }
            set { SetValue(() => EntrustInfo, value); }
        }
        #endregion
        /// <summary>
        /// 入库质押回购交易查询
        /// </summary>
        public QuerySecuBprEntrustViewModel()
        {
            // Starts empty so that a non-null collection exists before the first query returns.
            EntrustInfos = new ObservableCollection<SecuBprEntrustQyrResponse>();
            // Must run in the constructor because Refresh reads
            // ClickEntrustPropInfo.EntrustPropKey, and this call is what first sets that property.
            LoadEntrustPropInfo();
        }

        /// <summary>
        /// 订阅请求
        /// </summary>
        public override async void OnOpened()
        {
            // The first load is awaited before the subscription is made, so timed updates only
            // start reloading after the initial query has finished.
            await OnRefresh();
            RegisterRefresh();
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        protected override async Task Refresh()
        {
            // Requires ClickEntrustPropInfo to be non-null, or this line throws. For example,
            // choosing "查询出库回购" sends ActionIn = 2, and the default first option sends 0.
            var request = new SecuBprEntrustQyrRequest(SecuUser) { ActionIn = ClickEntrustPropInfo.EntrustPropKey };
            var reply = await SecuUser.Api.QuerySecuBprEntrust(request);
            // When the reply has an error, nothing is shown and the rows from the last successful
            // load stay in EntrustInfos.
            if (!reply.HasError)
            {
                // Copies reply.Result into a new ObservableCollection, which becomes the whole
                // visible list.
                EntrustInfos = new ObservableCollection<SecuBprEntrustQyrResponse>(reply.Result);
            }
        }
        /// <summary>
        /// 出库质押回购委托
        /// </summary>
        public AsyncCommand<SecuBprEntrustQyrResponse> CbsBprBptCommand
        {
            // Each read of the property builds a new AsyncCommand around CbsBprBpt; the command
            // parameter is the row to act on. The other three command properties follow the same
            // pattern.
            get { return new AsyncCommand<SecuBprEntrustQyrResponse>(CbsBprBpt); }
        }
        /// <summary>
        /// 入库质押回购委托
        /// </summary>
        public AsyncCommand<SecuBprEntrustQyrResponse> CbsBprBpcCommand
        {
            // Wraps CbsBprBpc, which sends EntrustProp "1" and takes the direction from the row.
            get { return new AsyncCommand<SecuBprEntrustQyrResponse>(CbsBprBpc); }
        }
        /// <summary>
        /// 入库质押回购委托购回
        /// </summary>
        public AsyncCommand<SecuBprEntrustQyrResponse> CbsBprBpfCommand
        {
            // Wraps CbsBprBpf, which sends EntrustProp "3".
            get { return new AsyncCommand<SecuBprEntrustQyrResponse>(CbsBprBpf); }
        }
        /// <summary>
        /// 入库质押回购委托购回撤销
        /// </summary>
        public AsyncCommand<SecuBprEntrustQyrResponse> CbsBprBpdCommand
        {
            // Wraps CbsBprBpd, which sends EntrustProp "4".
            get { return new AsyncCommand<SecuBprEntrustQyrResponse>(CbsBprBpd); }
        }
        #region 交易方法
        /// <summary>
        /// 出库质押回购委托
        /// </summary>
        private async Task CbsBprBpt(SecuBprEntrustQyrResponse CbsBprBptInfo)
        {
            // The row comes in as the command parameter, so a null here means no row was passed.
            // The user gets an info box and no request is built.
            if (CbsBprBptInfo == null)
            {
                MessageBox.Info("请选择一条记录", "信息提示");
                return;
            }
            // The confirmation dialog shows the same exchange, code, direction, property and
            // pledged amount that the request will carry, so what the user confirms matches what
            // is sent.
            StockEntrustConfirmViewModel confirmViewModel = new StockEntrustConfirmViewModel();
            confirmViewModel.ExchangeType = CbsBprBptInfo.ExchangeType;
            confirmViewModel.StockCode = CbsBprBptInfo.StockCode;
            confirmViewModel.StockName = CbsBprBptInfo.StockName;
            // Unlike the other three methods, this one fixes the direction to '2' and the property
            // to "0" instead of reading the direction from the row.
            confirmViewModel.EntrustBS = '2';
            confirmViewModel.EntrustProp = "0";
            confirmViewModel.EntrustAmount = CbsBprBptInfo.ImpawnAmount;
            confirmViewModel.StockType = CbsBprBptInfo.StockType;
            //如果单击确认发送监控
            if (WindowManager.ShowDialog(confirmViewModel) == true)
            {
                // Reached only when ShowDialog returned true; a false or null result sends
                // nothing. This variant fills OrigEntrustDate from the row's OrigEntrustDate and
                // does not set OrigCbpconferId, which sets it apart from the other three methods.
                SecuBprEntrustRequest SecuBprEntrustRequest = new SecuBprEntrustRequest(SecuUser);
                //交易所代码
                SecuBprEntrustRequest.ExchangeType = CbsBprBptInfo.ExchangeType;
                //证券代码
                SecuBprEntrustRequest.StockCode = CbsBprBptInfo.StockCode;
                //到期购回日
                SecuBprEntrustRequest.RepurchaseDate = CbsBprBptInfo.RepurchaseDate;
                //入库质押金额
                SecuBprEntrustRequest.EntrustBalance = CbsBprBptInfo.ImpawnBalance;
                //预期收益率 
                SecuBprEntrustRequest.ExpireYearRate = CbsBprBptInfo.ExpireYearRate;
                //委托方向
                SecuBprEntrustRequest.EntrustBs = '2';
                //合约编号
                SecuBprEntrustRequest.CbpconferId = CbsBprBptInfo.CbpconferID;
                //原合约开始交易日
                SecuBprEntrustRequest.OrigEntrustDate = CbsBprBptInfo.OrigEntrustDate;
                //质押券数量
                SecuBprEntrustRequest.EntrustAmount = CbsBprBptInfo.ImpawnAmount;
                //委托属性
                SecuBprEntrustRequest.EntrustProp = "0";
                //对手方代理单元
                SecuBprEntrustRequest.OppoAgency = CbsBprBptInfo.OppoAgency;
                //对手方交易员
                SecuBprEntrustRequest.OppoTraderId = CbsBprBptInfo.OppoTraderId;
                //对手方代理单元名称
                SecuBprEntrustRequest.OppoAgencyName = CbsBprBptInfo.OppoAgencyName;
                //我方交易员
                SecuBprEntrustRequest.TraderId = CbsBprBptInfo.TraderId;
                //我方代理单元ID
                SecuBprEntrustRequest.AgencyNo = CbsBprBptInfo.AgencyNo;
                //质押券状态
                SecuBprEntrustRequest.BprsrcStatus = CbsBprBptInfo.BprsrcStatus;
                
                // All four methods send through the same SecuBprBpnEntrust call. The server tells
                // them apart only by EntrustProp and the fields copied into the request.
                Reply<EntrustResponse> reply = await SecuUser.Api.SecuBprBpnEntrust(SecuBprEntrustRequest);
                if (!reply.HasError)
                {
                    // On success the success sound plays, then the entrust number from
                    // reply.Response, formatted by GetEntrustNoView, is shown.
                    SettingService.LoadEntrustSuccessSound();
                    MessageBox.Success(string.Format("出库质押回购委托成功，委托编号为{0}", GetEntrustNoView(reply.Response.EntrustNo)),
                        "委托成功");

                }
                else
                {
                    // On failure the server's ErrorInfo text is shown. The list is not reloaded
                    // here in either case; it changes on the next timed update or filter change.
                    SettingService.LoadEntrustFailSound();
                    MessageBox.Error(reply.ErrorInfo, "委托失败");
                }
            }
        }

        /// <summary>
        /// 入库质押回购委托
        /// </summary>
        private async Task CbsBprBpc(SecuBprEntrustQyrResponse CbsBprBptInfo)
        {
            // Same null guard as CbsBprBpt, for a command invoked without a row.
            if (CbsBprBptInfo == null)
            {
                MessageBox.Info("请选择一条记录", "信息提示");
                return;
            }
            StockEntrustConfirmViewModel confirmViewModel = new StockEntrustConfirmViewModel();
            confirmViewModel.ExchangeType = CbsBprBptInfo.ExchangeType;
            confirmViewModel.StockCode = CbsBprBptInfo.StockCode;
            confirmViewModel.StockName = CbsBprBptInfo.StockName;
            // The direction shown and sent comes from the row itself, not from a fixed value.
            confirmViewModel.EntrustBS = CbsBprBptInfo.EntrustBS;
            // Property "1" is used in both the dialog and the request, and the two must stay equal
            // so the confirmation matches the order.
            confirmViewModel.EntrustProp = "1";
            confirmViewModel.EntrustAmount = CbsBprBptInfo.ImpawnAmount;
            confirmViewModel.StockType = CbsBprBptInfo.StockType;
            //如果单击确认发送监控
            if (WindowManager.ShowDialog(confirmViewModel) == true)
            {
                // This variant fills OrigEntrustDate from the row's FirstExchdate, copies
                // BprsrcStatus, and adds OrigCbpconferId from the row's OrigCbpconferID.
                SecuBprEntrustRequest SecuBprEntrustRequest = new SecuBprEntrustRequest(SecuUser);
                //交易所代码
                SecuBprEntrustRequest.ExchangeType = CbsBprBptInfo.ExchangeType;
                //证券代码
                SecuBprEntrustRequest.StockCode = CbsBprBptInfo.StockCode;
                //到期购回日
                SecuBprEntrustRequest.RepurchaseDate = CbsBprBptInfo.RepurchaseDate;
                //入库质押金额
                SecuBprEntrustRequest.EntrustBalance = CbsBprBptInfo.ImpawnBalance;
                //预期收益率 
                SecuBprEntrustRequest.ExpireYearRate = CbsBprBptInfo.ExpireYearRate;
                //委托方向
                SecuBprEntrustRequest.EntrustBs = CbsBprBptInfo.EntrustBS;
                //合约编号
                SecuBprEntrustRequest.CbpconferId = CbsBprBptInfo.CbpconferID;
                //原合约开始交易日
                SecuBprEntrustRequest.OrigEntrustDate = CbsBprBptInfo.FirstExchdate;
                //质押券数量
                SecuBprEntrustRequest.EntrustAmount = CbsBprBptInfo.ImpawnAmount;
                //委托属性
                SecuBprEntrustRequest.EntrustProp = "1";
                //质押券状态
                SecuBprEntrustRequest.BprsrcStatus = CbsBprBptInfo.BprsrcStatus;
                //对手方代理单元
                SecuBprEntrustRequest.OppoAgency = CbsBprBptInfo.OppoAgency;
                //对手方交易员
                SecuBprEntrustRequest.OppoTraderId = CbsBprBptInfo.OppoTraderId;
                //对手方代理单元名称
                SecuBprEntrustRequest.OppoAgencyName = CbsBprBptInfo.OppoAgencyName;
                //我方交易员
                SecuBprEntrustRequest.TraderId = CbsBprBptInfo.TraderId;
                //我方代理单元ID
                SecuBprEntrustRequest.AgencyNo = CbsBprBptInfo.AgencyNo;
                //原合约编号
                SecuBprEntrustRequest.OrigCbpconferId = CbsBprBptInfo.OrigCbpconferID;

                // Same send, sound and message sequence as CbsBprBpt; only the request contents
                // differ.
                Reply<EntrustResponse> reply = await SecuUser.Api.SecuBprBpnEntrust(SecuBprEntrustRequest);
                if (!reply.HasError)
                {
                    SettingService.LoadEntrustSuccessSound();
                    MessageBox.Success(string.Format("出库质押回购委托成功，委托编号为{0}", GetEntrustNoView(reply.Response.EntrustNo)),
                        "委托成功");

                }
                else
                {
                    SettingService.LoadEntrustFailSound();
                    MessageBox.Error(reply.ErrorInfo, "委托失败");
                }
            }
        }
        /// <summary>
        /// 入库质押回购委托购回
        /// </summary>
        private async Task CbsBprBpf(SecuBprEntrustQyrResponse CbsBprBptInfo)
        {
            // Same null guard as the other order methods.
            if (CbsBprBptInfo == null)
            {
                MessageBox.Info("请选择一条记录", "信息提示");
                return;
            }
            StockEntrustConfirmViewModel confirmViewModel = new StockEntrustConfirmViewModel();
            confirmViewModel.ExchangeType = CbsBprBptInfo.ExchangeType;
            confirmViewModel.StockCode = CbsBprBptInfo.StockCode;
            confirmViewModel.StockName = CbsBprBptInfo.StockName;
            confirmViewModel.EntrustBS = CbsBprBptInfo.EntrustBS;
            // Property "3" is used in both the dialog and the request.
            confirmViewModel.EntrustProp = "3";
            confirmViewModel.EntrustAmount = CbsBprBptInfo.ImpawnAmount;
            confirmViewModel.StockType = CbsBprBptInfo.StockType;
            //如果单击确认发送监控
            if (WindowManager.ShowDialog(confirmViewModel) == true)
            {
                // Builds the same fields as CbsBprBpc, including FirstExchdate as OrigEntrustDate
                // and OrigCbpconferId, but sets no BprsrcStatus.
                SecuBprEntrustRequest SecuBprEntrustRequest = new SecuBprEntrustRequest(SecuUser);
                //交易所代码
                SecuBprEntrustRequest.ExchangeType = CbsBprBptInfo.ExchangeType;
                //证券代码
                SecuBprEntrustRequest.StockCode = CbsBprBptInfo.StockCode;
                //到期购回日
                SecuBprEntrustRequest.RepurchaseDate = CbsBprBptInfo.RepurchaseDate;
                //入库质押金额
                SecuBprEntrustRequest.EntrustBalance = CbsBprBptInfo.ImpawnBalance;
                //预期收益率 
                SecuBprEntrustRequest.ExpireYearRate = CbsBprBptInfo.ExpireYearRate;
                //委托方向
                SecuBprEntrustRequest.EntrustBs = CbsBprBptInfo.EntrustBS;
                //合约编号
                SecuBprEntrustRequest.CbpconferId = CbsBprBptInfo.CbpconferID;
                //原合约开始交易日
                SecuBprEntrustRequest.OrigEntrustDate = CbsBprBptInfo.FirstExchdate;
                //质押券数量
                SecuBprEntrustRequest.EntrustAmount = CbsBprBptInfo.ImpawnAmount;
                //委托属性
                SecuBprEntrustRequest.EntrustProp = "3";
                //对手方代理单元
                SecuBprEntrustRequest.OppoAgency = CbsBprBptInfo.OppoAgency;
                //对手方交易员
                SecuBprEntrustRequest.OppoTraderId = CbsBprBptInfo.OppoTraderId;
                //对手方代理单元名称
                SecuBprEntrustRequest.OppoAgencyName = CbsBprBptInfo.OppoAgencyName;
                //我方交易员
                SecuBprEntrustRequest.TraderId = CbsBprBptInfo.TraderId;
                //我方代理单元ID
                SecuBprEntrustRequest.AgencyNo = CbsBprBptInfo.AgencyNo;
                //原合约编号
                SecuBprEntrustRequest.OrigCbpconferId = CbsBprBptInfo.OrigCbpconferID;
                
                // Same send and reporting flow; only EntrustProp and the missing BprsrcStatus set
                // this request apart from CbsBprBpc's.
                Reply<EntrustResponse> reply = await SecuUser.Api.SecuBprBpnEntrust(SecuBprEntrustRequest);
                if (!reply.HasError)
                {
                    SettingService.LoadEntrustSuccessSound();
                    MessageBox.Success(string.Format("出库质押回购委托成功，委托编号为{0}", GetEntrustNoView(reply.Response.EntrustNo)),
                        "委托成功");

                }
                else
                {
                    SettingService.LoadEntrustFailSound();
                    MessageBox.Error(reply.ErrorInfo, "委托失败");
                }
            }
        }
        /// <summary>
        /// 入库质押回购委托购回撤销
        /// </summary>
        private async Task CbsBprBpd(SecuBprEntrustQyrResponse CbsBprBptInfo)
        {
            // Same null guard as the other order methods.
            if (CbsBprBptInfo == null)
            {
                MessageBox.Info("请选择一条记录", "信息提示");
                return;
            }
            StockEntrustConfirmViewModel confirmViewModel = new StockEntrustConfirmViewModel();
            confirmViewModel.ExchangeType = CbsBprBptInfo.ExchangeType;
            confirmViewModel.StockCode = CbsBprBptInfo.StockCode;
            confirmViewModel.StockName = CbsBprBptInfo.StockName;
            confirmViewModel.EntrustBS = CbsBprBptInfo.EntrustBS;
            // Property "4" is used in both the dialog and the request.
            confirmViewModel.EntrustProp = "4";
            confirmViewModel.EntrustAmount = CbsBprBptInfo.ImpawnAmount;
            confirmViewModel.StockType = CbsBprBptInfo.StockType;
            //如果单击确认发送监控
            if (WindowManager.ShowDialog(confirmViewModel) == true)
            {
                // Fills the same set of fields as CbsBprBpc, with BprsrcStatus and OrigCbpconferId
                // included, and differs only in EntrustProp.
                SecuBprEntrustRequest SecuBprEntrustRequest = new SecuBprEntrustRequest(SecuUser);
                //交易所代码
                SecuBprEntrustRequest.ExchangeType = CbsBprBptInfo.ExchangeType;
                //证券代码
                SecuBprEntrustRequest.StockCode = CbsBprBptInfo.StockCode;
                //到期购回日
                SecuBprEntrustRequest.RepurchaseDate = CbsBprBptInfo.RepurchaseDate;
                //入库质押金额
                SecuBprEntrustRequest.EntrustBalance = CbsBprBptInfo.ImpawnBalance;
                //预期收益率 
                SecuBprEntrustRequest.ExpireYearRate = CbsBprBptInfo.ExpireYearRate;
                //委托方向
                SecuBprEntrustRequest.EntrustBs = CbsBprBptInfo.EntrustBS;
                //合约编号
                SecuBprEntrustRequest.CbpconferId = CbsBprBptInfo.CbpconferID;
                //原合约开始交易日
                SecuBprEntrustRequest.OrigEntrustDate = CbsBprBptInfo.FirstExchdate;
                //质押券数量
                SecuBprEntrustRequest.EntrustAmount = CbsBprBptInfo.ImpawnAmount;
                //委托属性
                SecuBprEntrustRequest.EntrustProp = "4";
                //质押券状态
                SecuBprEntrustRequest.BprsrcStatus = CbsBprBptInfo.BprsrcStatus;
                //对手方代理单元
                SecuBprEntrustRequest.OppoAgency = CbsBprBptInfo.OppoAgency;
                //对手方交易员
                SecuBprEntrustRequest.OppoTraderId = CbsBprBptInfo.OppoTraderId;
                //对手方代理单元名称
                SecuBprEntrustRequest.OppoAgencyName = CbsBprBptInfo.OppoAgencyName;
                //我方交易员
                SecuBprEntrustRequest.TraderId = CbsBprBptInfo.TraderId;
                //我方代理单元ID
                SecuBprEntrustRequest.AgencyNo = CbsBprBptInfo.AgencyNo;
                //原合约编号
                SecuBprEntrustRequest.OrigCbpconferId = CbsBprBptInfo.OrigCbpconferID;
                
                // Same send and reporting flow as the other three order methods.
                Reply<EntrustResponse> reply = await SecuUser.Api.SecuBprBpnEntrust(SecuBprEntrustRequest);
                if (!reply.HasError)
                {
                    SettingService.LoadEntrustSuccessSound();
                    MessageBox.Success(string.Format("出库质押回购委托成功，委托编号为{0}", GetEntrustNoView(reply.Response.EntrustNo)),
                        "委托成功");

                }
                else
                {
                    SettingService.LoadEntrustFailSound();
                    MessageBox.Error(reply.ErrorInfo, "委托失败");
                }
            }
        }
        #endregion
        #region ======事件======
        /// <summary>
        /// 注册定时更新
        /// </summary>
        private void RegisterRefresh()
        {
            // Only messages whose FundAccount equals this user's FundAccount pass the filter.
            // ThreadOption.BackgroundThread delivers them off the UI thread, so
            // OnTimingUpdateMessage and the reload it starts begin on a background thread.
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>()
                .Subscribe(OnTimingUpdateMessage, _ => _.FundAccount == SecuUser.FundAccount, ThreadOption.BackgroundThread);
        }
        /// <summary>
        /// 服务器定时发来的刷新通知
        /// </summary>
        private async void OnTimingUpdateMessage(TimingUpdateMessage message)
        {
            // Declared async void so it can serve as the event handler. Every accepted message
            // starts a full reload with the current filter key.
            await OnRefresh();
        }
        #endregion
        /// <summary>
        /// 加载委托类型 查询类型 0-全部 1-查询入库回购 2-查询出库回购
        /// </summary>
        private void LoadEntrustPropInfo()
        {
            // Builds the fixed list of query options. Each option's key is sent unchanged as
            // ActionIn.
            List<EntrustPropInfo> entrustPropInfos = new List<EntrustPropInfo>();
            var entrustPropInfo = new EntrustPropInfo { EntrustPropKey = 0, EntrustPropValue = "查询全部" };
            var entrustPropInfo1 = new EntrustPropInfo { EntrustPropKey = 1, EntrustPropValue = "查询入库回购" };
            var entrustPropInfo2 = new EntrustPropInfo { EntrustPropKey = 2, EntrustPropValue = "查询出库回购" };
            var entrustPropInfo3 = new EntrustPropInfo { EntrustPropKey = 3, EntrustPropValue = "查询入库质押购回" };
            // No option has key 4, so the keys run 0 to 3 and then 5 to 8, eight entries in all.
            var entrustPropInfo5 = new EntrustPropInfo { EntrustPropKey = 5, EntrustPropValue = "查询到期购回的入库质押" };
            var entrustPropInfo6 = new EntrustPropInfo { EntrustPropKey = 6, EntrustPropValue = "查询挂单未报的入库质押" };
            var entrustPropInfo7 = new EntrustPropInfo { EntrustPropKey = 7, EntrustPropValue = "查询挂单未报的出库质押" };
            var entrustPropInfo8 = new EntrustPropInfo { EntrustPropKey = 8, EntrustPropValue = "查询挂单待签约待申报的出库质押" };
            entrustPropInfos.Add(entrustPropInfo);
            entrustPropInfos.Add(entrustPropInfo1);
            entrustPropInfos.Add(entrustPropInfo2);
            entrustPropInfos.Add(entrustPropInfo3);
            entrustPropInfos.Add(entrustPropInfo5);
            entrustPropInfos.Add(entrustPropInfo6);
            entrustPropInfos.Add(entrustPropInfo7);
            entrustPropInfos.Add(entrustPropInfo8);
            // The options are wrapped in an ObservableCollection and assigned through the property
            // setter, so bindings see the full list at once.
            ClickEntrustPropInfos = new ObservableCollection<EntrustPropInfo>(entrustPropInfos);
            // Index 0 is the option with key 0, "查询全部". Setting it goes through the setter that
            // carries the OnRefresh callback, and it ensures Refresh never reads a null filter on
            // first use.
            ClickEntrustPropInfo = ClickEntrustPropInfos[0];
        }

    }
}
