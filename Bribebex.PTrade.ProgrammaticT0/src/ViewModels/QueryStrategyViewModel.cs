/*
 * Drives a list view of programmatic T0 strategy schemes. On open it loads the scheme list through
 * the shared T0TradeService, then starts a one-minute timer that, inside two fixed time-of-day
 * windows, asks the same service to draw a total-income chart point. Commands bound to the view do
 * four things: open a config dialog to create or edit a scheme, check whether base positions are
 * in place, and start, pause or delete one scheme after testing its status character and asking
 * for confirmation. Each successful change reloads the whole scheme list from the service. Server
 * calls go through SecuUser.Api, and the tool menu id given to SetToolMenuId feeds the entrust way
 * and station fields of the start, pause and delete requests.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.ProgrammaticT0.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;


namespace Bribebex.PTrade.ProgrammaticT0.ViewModels
{
    /// <summary>
    /// Exported under a string contract with a non-shared creation policy, so each import gets its
    /// own instance, its own menu id and its own timer.
    /// </summary>
    [Export("QueryStrategyViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryStrategyViewModel : T0TradePlugin
    {
        /// <summary>
        /// Status text bound to the view. It holds a loading message while the first scheme query
        /// runs and is cleared on both success and failure.
        /// </summary>
        public string Tips
        {
            get { return GetValue<string>(() => this.Tips); }
            set { base.SetValue(() => this.Tips, value); }
        }

        /// <summary>
        /// Stays zero until SetToolMenuId is called. The start, pause and delete commands pass it
        /// to TradeHelper to fill OpEntrustWay and OpStation, so it should be set before those
        /// commands run.
        /// </summary>
        private int _toolMenuId;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not on the UI thread.
        /// </summary>
        private Timer _timer;

        public QueryStrategyViewModel()
        {

            // The interval is 1000 * 60 * 1 = 60000 ms. No handler is attached here; InitTimer
            // attaches it, so the timer stays inert until OnOpened's first load succeeds.
            _timer = new Timer(1000 * 60 * 1);

        }

        /// <summary>
        /// Because this is async void, no caller can observe its exceptions, so the try/catch must
        /// handle every failure from the load and from starting the timer.
        /// </summary>
        public override async void OnOpened()
        {

            try
            {
                Tips = "加载数据中...";

                await T0TradeService.Instance.QueryStrategyScheme();

                Tips = string.Empty;

                // The timer starts only after the initial scheme load succeeds. If
                // QueryStrategyScheme throws, the catch clears Tips, shows the error and no timer
                // runs.
                await TaskHelper.Run(InitTimer);
            }
            catch (Exception ex)
            {
                Tips = string.Empty;
                WPF.Core.MessageBox.Error(ex.Message, "温馨提示");
            }
        }

        /// <summary>
        /// Stops the timer, detaches the tick handler and disposes it before base cleanup, so no
        /// chart point is drawn after the view is closed.
        /// </summary>
        public override void OnClosed()
        {

            _timer?.Stop();

            _timer.Elapsed -= RefreshTimer_Elapsed;

            _timer.Dispose();

            base.OnClosed();

        }

        #region Command

        /// <summary>
        /// Each read of this property returns a new DelegateCommand. The list is reloaded only when
        /// the dialog reports DialogResult true; cancelling, or a null result, leaves the list as
        /// it is.
        /// </summary>
        public ICommand BuildStrategyCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        var vm = new ProgrammaticT0ConfigViewModel();

                        WindowManager.ShowDialog(vm);

                        if (vm.DialogResult == true)
                        {
                            await T0TradeService.Instance.QueryStrategyScheme();
                        }

                    }
                    catch (Exception ex)
                    {
                        WPF.Core.MessageBox.Error(ex.Message, "温馨提示");
                    }
                });
            }
        }

        /// <summary>
        /// Asks the server which strategy schemes lack their base positions and reports the answer
        /// in a message box.
        /// </summary>
        public ICommand CheckStockCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        var request = new StrategyStockCheckRequest(SecuUser);

                        var response = await StrategyStockCheckAsync(request);

                        if (!response.HasError)
                        {
                            // A non-empty result gives one line per scheme with its name, number
                            // and code. An empty result shows the success message instead.
                            if (response.Result.Count > 0)
                            {
                                StringBuilder sbText = new StringBuilder();

                                sbText.Append(string.Empty);

                                foreach (var item in response.Result)
                                {
                                    sbText.AppendLine($"策略名称：{item.StrategyName},策略单号：{item.SchemeNo},策略代码：{item.SchemeCode}");
                                }

                                WPF.Core.MessageBox.Info("存在以下底仓未到位策略方案：" + sbText.ToString(), "提示");
                            }
                            else
                            {
                                WPF.Core.MessageBox.Success("所有底仓已经到位", "温馨提示");
                            }
                        }
                        else
                        {
                            // A server-side error comes back as HasError with ErrorInfo rather
                            // than as an exception, so it needs its own branch apart from the
                            // catch below.
                            WPF.Core.MessageBox.Error(response.ErrorInfo, "温馨提示");
                        }


                    }
                    catch (Exception ex)
                    {
                        WPF.Core.MessageBox.Error(ex.Message, "温馨提示");
                    }
                });
            }
        }

        public ICommand RefreshStrategyCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    try
                    {
                        await T0TradeService.Instance.QueryStrategyScheme();
                    }
                    catch (Exception ex)
                    {
                        WPF.Core.MessageBox.Error(ex.Message, "温馨提示");
                    }
                });
            }
        }

        /// <summary>
        /// Starts one scheme from a row of the list; the row's StrategySchemeInfo is the command
        /// parameter.
        /// </summary>
        public DelegateCommand<StrategySchemeInfo> StartStrategyCommand
        {
            get
            {
                return new DelegateCommand<StrategySchemeInfo>(async c =>
                {
                    try
                    {

                        // Only status '3' may be started. Any other value shows a warning and
                        // returns before confirmation or any server call. A null parameter throws
                        // here and the catch shows the message.
                        if (c.SchemeStatus != '3')
                        {
                            WPF.Core.MessageBox.Warn("策略状态非【暂停中】无法进行操作", "温馨提示");
                            return;
                        }

                        var result = WPF.Core.MessageBox.Confirm($"您即将【启动】策略方案,单号【{c.SchemeNo}】,是否继续？", "提示");

                        if (result != MessageBoxResult.Yes)
                        {
                            return;
                        }

                        StrategySchemeBuildRequest request = new StrategySchemeBuildRequest(SecuUser);

                        // The menu id picks the entrust way and the station string. The pause and
                        // delete commands build theirs the same way, so a change to these fields
                        // should be made in all three.
                        request.OpEntrustWay = TradeHelper.GetMenuEntrustWay(_toolMenuId,SecuUser);
                        request.SchemeNo = c.SchemeNo;
                        request.StrategyNo = c.StrategyNo;
                        request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(_toolMenuId,SecuUser);


                        var response = await StrategySchemeBuildAsync(request);

                        if (!response.HasError)
                        {
                            // After a successful change, the whole scheme list is queried again
                            // rather than updating the one row. Server errors and exceptions are
                            // both shown to the user.
                            await T0TradeService.Instance.QueryStrategyScheme();
                        }
                        else
                        {
                            WPF.Core.MessageBox.Error(response.ErrorInfo, "温馨提示");
                        }
                    }
                    catch (Exception ex)
                    {
                        WPF.Core.MessageBox.Error(ex.Message, "温馨提示");
                    }
                });
            }
        }

        /// <summary>
        /// Pauses one scheme. Only status '1' passes the check; the request, the confirmation and
        /// the reload on success follow the same pattern as StartStrategyCommand.
        /// </summary>
        public DelegateCommand<StrategySchemeInfo> StopStrategyCommand
        {
            get
            {
                return new DelegateCommand<StrategySchemeInfo>(async c =>
                {
                    try
                    {
                        if (c.SchemeStatus != '1')
                        {
                            WPF.Core.MessageBox.Warn("策略状态非【策略中】无法进行操作", "温馨提示");
                            return;
                        }

                        var result = WPF.Core.MessageBox.Confirm($"您即将【暂停】策略方案,单号【{c.SchemeNo}】,是否继续？", "提示");

                        if (result != MessageBoxResult.Yes)
                        {
                            return;
                        }

                        StrategySchemePauseRequest request = new StrategySchemePauseRequest(SecuUser);

                        request.OpEntrustWay = TradeHelper.GetMenuEntrustWay(_toolMenuId,SecuUser);
                        request.SchemeNo = c.SchemeNo;
                        request.StrategyNo = c.StrategyNo;
                        request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(_toolMenuId,SecuUser);

                        var response = await StrategySchemePauseAsync(request);

                        if (!response.HasError)
                        {
                            await T0TradeService.Instance.QueryStrategyScheme();
                        }
                        else
                        {
                            WPF.Core.MessageBox.Error(response.ErrorInfo, "温馨提示");
                        }
                    }
                    catch (Exception ex)
                    {
                        WPF.Core.MessageBox.Error(ex.Message, "温馨提示");
                    }
                });
            }
        }

        /// <summary>
        /// Edits an existing scheme. Only statuses '0' and '4' are accepted. No server request is
        /// built here: the config dialog gets the scheme and does the work, and the list reloads
        /// only when the dialog result is true.
        /// </summary>
        public DelegateCommand<StrategySchemeInfo> SetStrategyCommand
        {
            get
            {
                return new DelegateCommand<StrategySchemeInfo>(async c =>
                {
                    try
                    {
                        if (c.SchemeStatus != '0' && c.SchemeStatus != '4')
                        {
                            WPF.Core.MessageBox.Warn("策略状态非【未启动】或【启动失败】无法进行操作", "温馨提示");
                            return;
                        }
                        var vm = new ProgrammaticT0ConfigViewModel(c);

                        WindowManager.ShowDialog(vm);

                        if (vm.DialogResult == true)
                        {
                            await T0TradeService.Instance.QueryStrategyScheme();
                        }
                    }
                    catch (Exception ex)
                    {
                        WPF.Core.MessageBox.Error(ex.Message, "温馨提示");
                    }
                });
            }
        }

        /// <summary>
        /// Deletes one scheme. Statuses '0' and '3' are accepted. Confirmation is asked before the
        /// request is sent, and the list is requeried on success.
        /// </summary>
        public DelegateCommand<StrategySchemeInfo> DelStrategyCommand
        {
            get
            {
                return new DelegateCommand<StrategySchemeInfo>(async c =>
                {
                    try
                    {
                        if (c.SchemeStatus != '0' && c.SchemeStatus != '3')
                        {
                            WPF.Core.MessageBox.Warn("策略状态非【未启动】或【暂停中】无法进行操作", "温馨提示");
                            return;
                        }

                        var result = WPF.Core.MessageBox.Confirm($"您即将【删除】策略方案,单号【{c.SchemeNo}】,是否继续？", "提示");

                        if (result != MessageBoxResult.Yes)
                        {
                            return;
                        }
                        StrategySchemeDeleteRequest request = new StrategySchemeDeleteRequest(SecuUser);

                        request.OpEntrustWay = TradeHelper.GetMenuEntrustWay(_toolMenuId,SecuUser);
                        request.SchemeNo = c.SchemeNo;
                        request.StrategyNo = c.StrategyNo;
                        request.OpStation = TradeHelper.GetOpStationWithEntrustExtra(_toolMenuId,SecuUser);


                        var response = await StrategySchemeDeleteAsync(request);

                        if (!response.HasError)
                        {
                            await T0TradeService.Instance.QueryStrategyScheme();
                        }
                        else
                        {
                            WPF.Core.MessageBox.Error(response.ErrorInfo, "温馨提示");
                        }
                    }
                    catch (Exception ex)
                    {
                        WPF.Core.MessageBox.Error(ex.Message, "温馨提示");
                    }
                });
            }
        }



        #endregion


        /// <summary>
        /// Stores the menu id that the start, pause and delete requests use. Until this is called
        /// the id is zero.
        /// </summary>
        public void SetToolMenuId(int toolMenuId)
        {
            _toolMenuId = toolMenuId;
        }

        #region Method

        /// <summary>
        /// Runs once per minute, off the UI thread, and draws a point only during the two windows
        /// 09:25–09:35 and 14:55–15:01.
        /// </summary>
        private void RefreshTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Convert.ToDateTime on a time-only string yields that time on today's date, so each
            // compare is against today. Both ends are inclusive: a tick at 09:25:00 or 15:01:00
            // draws, while a tick at 15:01:30 or 12:00 does nothing.
            if ((DateTime.Compare(DateTime.Now, Convert.ToDateTime("09:25:00")) >= 0 && DateTime.Compare(DateTime.Now, Convert.ToDateTime("09:35:00")) <= 0)
                || (DateTime.Compare(DateTime.Now, Convert.ToDateTime("14:55:00")) >= 0 && DateTime.Compare(DateTime.Now, Convert.ToDateTime("15:01:00")) <= 0))
            {
                // The timer is stopped while the chart point is drawn, so a slow
                // DrawTotalIncomePoint cannot overlap with the next one-minute tick. It restarts
                // after the draw finishes, even if the draw throws.
                _timer.Stop();

                try
                {
                    T0TradeService.Instance.DrawTotalIncomePoint();
                }
                finally
                {
                    _timer.Start();
                }
            }
        }

        /// <summary>
        /// This and the three wrappers below only await SecuUser.Api. Callers check the Reply's
        /// HasError, ErrorInfo and Result rather than catching server errors as exceptions.
        /// </summary>
        private async Task<Reply<StrategySchemePauseResponse>> StrategySchemePauseAsync(StrategySchemePauseRequest request)
        {
            return await SecuUser.Api.StrategySchemePause(request);
        }

        private async Task<Reply<StrategySchemeBuildResponse>> StrategySchemeBuildAsync(StrategySchemeBuildRequest request)
        {
            return await SecuUser.Api.StrategySchemeBuild(request);
        }

        private async Task<Reply<StrategySchemeDeleteResponse>> StrategySchemeDeleteAsync(StrategySchemeDeleteRequest request)
        {
            return await SecuUser.Api.StrategySchemeDelete(request);
        }

        private async Task<Reply<StrategyStockCheckResponse>> StrategyStockCheckAsync(StrategyStockCheckRequest request)
        {
            return await SecuUser.Api.StrategyStockCheck(request);
        }

        /// <summary>
        /// Attaches the tick handler and then starts the timer. OnOpened calls this only after the
        /// first scheme load succeeds, and OnClosed detaches the same handler.
        /// </summary>
        private void InitTimer()
        {
            _timer.Elapsed += RefreshTimer_Elapsed;

            _timer.Start();
        }

        #endregion
    }
}
