/*
 * Manages a per-fund-account list of RSI stock-selection plans that the server stores under
 * template "RSISTOCK". It shows them in a grid and lets the user add, modify, delete, start and
 * stop them. InitialData queries the server and rebuilds StockSettingSource, filling each row's
 * stock pool from a local JSON dictionary. A second local dictionary maps plan ids to result-file
 * strings, which arrive as "StockPool" messages on the event aggregator. OnOpened must run before
 * the commands because it loads both dictionaries, which the handlers then dereference. StartUp
 * pushes the selected plan's result string to the server as the strategy stock list and then sets
 * that plan's select_flag to "1"; UpdateParam(false) does the reverse, and the _enable flag blocks
 * add, modify and delete while a plan runs.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// RSI选股设定
    /// </summary>
    [Export("RSIStockSettingViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]

    public class RSIStockSettingViewModel : Plugin
    {
        #region 字段

        /// <summary>
        /// 窗口是否可用
        /// </summary>
        private bool _enable = true;
        /// <summary>
        /// Relative path format whose {0} is filled with SecuUser.FundAccount, so each account gets
        /// its own pool file; account "A1" gives strategy_stocks\strategy_stocks_A1.json.
        /// </summary>
        private string _strategy_stocks_path = "strategy_stocks\\strategy_stocks_{0}.json";
        /// <summary>
        /// Plan id to comma-joined stock list. It is loaded in OnOpened, rewritten to disk by the
        /// save and delete helpers, and read by InitialData to fill each row's StrategyStocks.
        /// </summary>
        private Dictionary<string, string> _strategyStocksDic;
        /// <summary>
        /// Same per-account scheme as the pool path, with {0} replaced by the fund account.
        /// </summary>
        private string _resultfile_path = "resultfile\\userControl_ResultFile_{0}.json";
        /// <summary>
        /// Plan id to the result-file string received in a "StockPool" message. is_PlantingSeeds
        /// refuses to start a plan that has no non-empty entry here, and ExecuteChechStock
        /// publishes the entry for the clicked row.
        /// </summary>
        private Dictionary<string, string> _userControl_ResultFile;
        /// <summary>
        /// Guards the single subscription made in OnOpened; because the part is NonShared, each
        /// instance keeps its own flag.
        /// </summary>
        private bool _stockPoolSubscribed;
        #endregion

        #region 构造函数

        /// <summary>
        /// The empty collection gives bindings a non-null source before OnOpened runs InitialData.
        /// </summary>
        public RSIStockSettingViewModel()
        {
            //绑定数据源
            StockSettingSource = new ObservableCollection<RSIStockSettingData>();
        }

        #endregion
        /// <summary>
        /// 页面显示初始化
        /// </summary>
        public override void OnOpened()
        {
            InfoPrompt = "";

            // Both dictionaries are reloaded from disk on every open; they must exist before
            // InitialData reads _strategyStocksDic and before any command or message handler reads
            // _userControl_ResultFile.
            load_strategyStocksAll();

            load_userControl_ResultFileAll();

            // Runs last, so the pools it attaches to each row come from the freshly loaded
            // dictionary.
            InitialData();

            // The handler is subscribed only on the first OnOpened call, so each "StockPool"
            // message is saved once even if the view is opened more than once.
            if (!_stockPoolSubscribed)
            {
                // The handler stores each result under whichever plan is selected when the message
                // arrives, not under the plan that was started.
                EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Subscribe(msg => 订阅服务器返回策略股票池(msg));
                _stockPoolSubscribed = true;
            }
        }

        /// <summary>
        /// 进程启动和停止触发                    
        /// </summary>
        /// <param name="param">主界面传递过来的值（窗口启用表示启动进程，不启用表示停止进程）</param>
        public override void UpdateParam(object param)
        {
            // Unboxing throws if param is null or not a boxed bool.
            bool b = (bool)param;

            // Only real transitions act: true while already enabled, or false while already
            // disabled, does nothing. Enabling just flips the flag; starting a plan is StartUp's
            // job.
            if (b && !_enable)
            {
                _enable = true;
                return;
            }
            if (!b && _enable)
            {
                _enable = false;

                // A deferred query, so it is re-evaluated at Count, ToList and the later foreach,
                // each time reading the current IsWorking values.
                var selectStocks = StockSettingSource.Where(s => s.IsWorking == "启动");
                if (selectStocks == null) { return; }
                // The pool is saved only when exactly one row is labelled started; with zero or
                // several such rows the save is skipped, but the shutdown below still runs.
                if (selectStocks.Count() == 1)
                {
                    var stock = selectStocks.ToList()[0];

                    // rsi_stock_list is the server's current strategy stock list; it is joined
                    // with commas, so ["a","b"] becomes "a,b".
                    var apiResult = QuantizationStatic.GetApi().TradeTemplateParamsQuery("0", "RSISTOCK", null, null, null);
                    var myStockSettingSource = new ObservableCollection<RSIStockData>();

                    if (apiResult.ErrorNo == 0 && apiResult.Result.rsi_stock_list != null)
                    {
                        stock.StrategyStocks = string.Join(",", apiResult.Result.rsi_stock_list);
                        // Stored under the started row's plan id and written to the per-account
                        // pool file.
                        保存策略股票池(stock.PlanId, stock.StrategyStocks);
                        // The pool is published for display only when the started row is also the
                        // selected one.
                        if (SettingInfo != null && stock.PlanId == SettingInfo.PlanId)
                        {
                            RSIStrategyMessage rsiStrategyMessage1 = new RSIStrategyMessage()
                            {
                                Action = "SetStockPoolNum",
                                Message = stock.StrategyStocks
                            };
                            EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Publish(rsiStrategyMessage1);
                        }

                    }
                }

                //关闭所有策略
                bool allModified = true;
                // Every plan the server reports with select_flag "1" is set to "0", including
                // plans not shown in the local list. allModified becomes false if any single modify
                // fails.
                var apiResult1 = QuantizationStatic.GetApi().TradeTemplateParamsQuery("0", "RSISTOCK", null, null, null);
                // If the query fails, no plan is modified and every row keeps its started label.
                if (apiResult1.ErrorNo == 0 && apiResult1.Result.rsi_stock_params != null)
                {
                    foreach (var stock in apiResult1.Result.rsi_stock_params)
                    {
                        // Every field is re-sent from the queried record, so the modify changes
                        // only select_flag.
                        if (stock.select_flag == "1")
                        {
                            IList<KeyValuePair<string, string>> apiParams1 = new List<KeyValuePair<string, string>>();
                            apiParams1.Add(new KeyValuePair<string, string>("RSI_params", stock.RSI_params));
                            apiParams1.Add(new KeyValuePair<string, string>("planA", stock.planA));
                            apiParams1.Add(new KeyValuePair<string, string>("planB", stock.planB));
                            apiParams1.Add(new KeyValuePair<string, string>("period", stock.period));
                            apiParams1.Add(new KeyValuePair<string, string>("trunover", stock.trunover.ToString()));
                            apiParams1.Add(new KeyValuePair<string, string>("stock_range", stock.stock_range.ToString()));
                            apiParams1.Add(new KeyValuePair<string, string>("stock_direction", stock.stock_direction));
                            apiParams1.Add(new KeyValuePair<string, string>("select_flag", "0"));
                            apiParams1.Add(new KeyValuePair<string, string>("plan_id", stock.plan_id));
                            var apiResult2 = QuantizationStatic.GetApi().TradeTemplateParamsModify("0", "RSISTOCK", apiParams1);
                            if (apiResult2.ErrorNo != 0)
                            {
                                allModified = false;
                            }
                        }
                    }
                    // On full success the rows are relabelled locally with no further query. After
                    // any failure the grid is reloaded from the server, so it shows which plans
                    // still carry the flag.
                    if (allModified)
                    {
                        foreach (var s in selectStocks)
                        {
                            s.IsWorking = "未启动";
                        }
                    }
                    else
                    {
                        InitialData();
                    }
                }
            }
        }

        /// <summary>
        /// 策略启动(先配种后选股)
        /// </summary>
        public bool StartUp()
        {
            // Precondition for is_PlantingSeeds, which reads SettingInfo.PlanId without a null
            // check.
            if (SettingInfo == null)
            {
                MessageBox.Error("操作失败，请先新增或选中一条策略。", "错误");
                return false;
            }


            //先配种

            var isPlantingSeeds = is_PlantingSeeds(); //配种
            // On false, select_flag is left untouched, though a stock-list delete done inside
            // is_PlantingSeeds may already have taken effect.
            if (!isPlantingSeeds)
            {
                return false;
            }
            //再选股
            var apiResult = QuantizationStatic.GetApi().TradeTemplateParamsQuery("0", "RSISTOCK", null, null, null);
            // The record is queried again so that the modify below can re-send all of its current
            // fields.
            if (apiResult.ErrorNo == 0 && apiResult.Result.rsi_stock_params != null)
            {
                // Null when no server record carries the selected plan id, which leads to the
                // error message at the end of this block.
                RSIStockParams newRsiStockParams = apiResult.Result.rsi_stock_params.Find(s => s.plan_id == SettingInfo.PlanId);
                if (newRsiStockParams != null)
                {
                    IList<KeyValuePair<string, string>> apiParams = new List<KeyValuePair<string, string>>();
                    apiParams.Add(new KeyValuePair<string, string>("RSI_params", newRsiStockParams.RSI_params));
                    apiParams.Add(new KeyValuePair<string, string>("planA", newRsiStockParams.planA));
                    apiParams.Add(new KeyValuePair<string, string>("planB", newRsiStockParams.planB));
                    apiParams.Add(new KeyValuePair<string, string>("period", newRsiStockParams.period));
                    apiParams.Add(new KeyValuePair<string, string>("trunover", newRsiStockParams.trunover.ToString()));
                    apiParams.Add(new KeyValuePair<string, string>("stock_range", newRsiStockParams.stock_range.ToString()));
                    apiParams.Add(new KeyValuePair<string, string>("stock_direction", newRsiStockParams.stock_direction));
                    // Identical to the stop path in UpdateParam except that select_flag becomes
                    // "1"; other plans' flags are not touched here.
                    apiParams.Add(new KeyValuePair<string, string>("select_flag", "1"));
                    apiParams.Add(new KeyValuePair<string, string>("plan_id", newRsiStockParams.plan_id));
                    var apiResult1 = QuantizationStatic.GetApi().TradeTemplateParamsModify("0", "RSISTOCK", apiParams);
                    if (apiResult1.ErrorNo != 0)
                    {
                        MessageBox.Error(apiResult1.ErrorInfo, "错误");
                        return false;
                    }
                    else
                    {
                        //启动程序
                        SettingInfo.IsWorking = "启动";
                        // Setting _enable blocks add, modify and delete until UpdateParam(false)
                        // clears it.
                        _enable = true;
                        return true;
                    }
                }
                MessageBox.Error("输入的计划ID未找到，请重新操作,并重启程序。", "错误");
                return false;

            }
            else
            {
                MessageBox.Error(apiResult.ErrorInfo, "错误");
                return false;
            }
        }

        #region 属性

        /// <summary>
        /// 提示
        /// </summary>
        public string InfoPrompt
        {
            get
            {
                return GetValue(() => InfoPrompt);
            }
            set
            {
                SetValue(() => InfoPrompt, value);
            }
        }

        /// <summary>
        /// 数据源
        /// </summary>
        public ObservableCollection<RSIStockSettingData> StockSettingSource
        {
            get
            {
                return GetValue(() => StockSettingSource);
            }
            set
            {
                SetValue(() => StockSettingSource, value);
            }
        }

        /// <summary>
        /// 当前选择的设定信息
        /// </summary>
        public RSIStockSettingData SettingInfo
        {
            get
            {
                // The selected grid row; it keys StartUp, modify, delete and the storage of
                // incoming "StockPool" results.
                return GetValue(() => SettingInfo);
            }
            set
            {
                SetValue(() => SettingInfo, value);
            }
        }

        /// <summary>
        /// 刷新前选择的设定信息
        /// </summary>
        public RSIStockSettingData MyOldSelectInfo
        {
            get
            {
                // InitialData sets this to the row in the rebuilt collection whose plan id matches
                // the previous selection, or to null when that plan is gone.
                return GetValue(() => MyOldSelectInfo);
            }
            set
            {
                SetValue(() => MyOldSelectInfo, value);
            }
        }

        #endregion

        #region 命令

        /// <summary>
        /// 添加一条设定
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                // Each read of this property builds a new DelegateCommand around the same handler.
                return new DelegateCommand(ExecuteAddCommand);
            }
        }
        /// <summary>
        /// 修改一条设定
        /// </summary>
        public ICommand ModifyCommand
        {
            get
            {
                return new DelegateCommand(ExecuteModifyCommand);
            }
        }
        /// <summary>
        /// 删除一条设定
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(ExecuteDeleteCommand);
            }
        }
        /// <summary>
        /// 刷新列表
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new DelegateCommand(ExecuteRefreshCommand);
            }
        }

        /// <summary>
        /// 显示选股结果
        /// </summary>
        public ICommand RowLeftButtonClickCommand
        {
            get
            {
                // The command parameter is the clicked row, typed as RSIStockSettingData.
                return new DelegateCommand<RSIStockSettingData>(ExecuteChechStock);
            }
        }

        #endregion

        #region 命令执行

        /// <summary>
        /// 添加一条设定
        /// </summary>
        private void ExecuteAddCommand()
        {
            try
            {
                // Adding is allowed only while no plan is running.
                if (_enable)
                {
                    MessageBox.Error("设定正在使用，不能执行本操作。", "错误");
                    return;
                }

                RSIStockSettingWindowViewModel viewModel = IoC.Get<RSIStockSettingWindowViewModel>("RSIStockSettingWindowViewModel");

                #region test
                // The form is prefilled from the last record in the server list, or with fixed
                // defaults when the list is empty or the query fails.
                var apiResult = QuantizationStatic.GetApi().TradeTemplateParamsQuery("0", "RSISTOCK", null, null, null);
                ObservableCollection<RSIStockSettingData> myStockSettingSource = new ObservableCollection<RSIStockSettingData>();

                if (apiResult.ErrorNo == 0 && apiResult.Result.rsi_stock_params != null && apiResult.Result.rsi_stock_params.Count > 0)
                {

                    var r = apiResult.Result.rsi_stock_params[apiResult.Result.rsi_stock_params.Count - 1];
                    // Left null here, whereas ExecuteModifyCommand passes the selected plan's id.
                    viewModel.PlanId = null;
                    if (r != null)
                    {
                        // Strategy choice: planA unless it equals "0&0&0"; otherwise planC if
                        // planB contains "nan" anywhere, else planB. For example, planA "0&0&0"
                        // with planB "nan,upUp,0.05" gives planC.
                        if (r.planA != "0&0&0")
                        {
                            viewModel.CurStrategy = "planA";
                        }
                        else
                        {
                            if (r.planB.Contains("nan"))
                            {
                                viewModel.CurStrategy = "planC";
                            }
                            else
                            {
                                viewModel.CurStrategy = "planB";
                            }
                        }
                        if (viewModel.CurStrategy == "planA")
                        {
                            // The value must split on commas into exactly three parts; otherwise
                            // the RSI value, direction and target keep whatever the dialog already
                            // held.
                            string[] planA = r.planA.Split(',');
                            if (planA.Length == 3)
                            {
                                viewModel.RSIValue = decimal.Parse(planA[0]);
                                viewModel.CurRSIADirection = planA[1];
                                // Both direction fields receive the same stored direction.
                                viewModel.CurRSIBDirection = planA[1];
                                viewModel.RSITargetValue = decimal.Parse(planA[2]);
                            }
                        }
                        else
                        {
                            string[] planB = r.planB.Split(',');
                            if (planB.Length == 3)
                            {
                                // A "nan" first part means no RSI value, and the form shows 0.
                                if (planB[0] == "nan")
                                {
                                    viewModel.RSIValue = 0;
                                }
                                else
                                {
                                    viewModel.RSIValue = decimal.Parse(planB[0]);
                                }
                                viewModel.CurRSIADirection = planB[1];
                                viewModel.CurRSIBDirection = planB[1];
                                // The planB target is stored as a fraction and shown as a
                                // percentage, so "0.05" becomes 5.
                                viewModel.RSITargetValue = (decimal)(double)(decimal.Parse(planB[2]) * 100);
                            }
                        }
                        // RSI_params has the form "n" or "n,k"; "6,W" gives RSIParams 6 and
                        // KLineAmount "W", while "6" alone falls back to "D". A non-numeric first
                        // part throws and is reported by the catch below.
                        string[] rsi_params = r.RSI_params.Split(',');
                        viewModel.RSIParams = Convert.ToDecimal(rsi_params[0]);
                        if (rsi_params.Length == 2)
                        {
                            viewModel.KLineAmount = rsi_params[1];
                        }
                        else
                        {
                            viewModel.KLineAmount = "D";
                        }
                        viewModel.CurRSIPeriod = r.period;

                        viewModel.CurStockDirection = r.stock_direction;
                        // Both fractions are scaled to percent, so 0.03 becomes 3.
                        viewModel.StockRange = (decimal)(double)(r.stock_range * 100);
                        viewModel.TrunOver = (decimal)(double)(r.trunover * 100);
                    }
                    else
                    {
                        // Same defaults as the branch used when the query returns nothing.
                        viewModel.CurRSIPeriod = "RSI后复权不复利";
                        viewModel.KLineAmount = "D";
                        viewModel.CurStrategy = "planA";

                        viewModel.RSIValue = 0;
                        viewModel.CurRSIADirection = "upUp";
                        viewModel.CurRSIBDirection = "upUp";
                        viewModel.RSITargetValue = 0;

                        viewModel.RSIParams = 4;

                        viewModel.CurStockDirection = "upUp";
                        viewModel.StockRange = 0;
                        viewModel.TrunOver = 0;
                    }


                }
                else
                {
                    viewModel.CurRSIPeriod = "RSI后复权不复利";
                    viewModel.KLineAmount = "D";
                    viewModel.CurStrategy = "planA";

                    viewModel.RSIValue = 0;
                    viewModel.CurRSIADirection = "upUp";
                    viewModel.CurRSIBDirection = "upUp";
                    viewModel.RSITargetValue = 0;

                    viewModel.RSIParams = 4;

                    viewModel.CurStockDirection = "upUp";
                    viewModel.StockRange = 0;
                    viewModel.TrunOver = 0;
                }
                #endregion
                // The grid is reloaded only when the dialog returns true.
                var result = WindowManager.ShowDialog(viewModel);
                if (result == true)
                {
                    //前端显示
                    InitialData();
                }
                
            }
            catch (Exception exception)
            {
                // Any exception, including parse failures on malformed server fields, is shown as
                // a message instead of propagating.
                MessageBox.Error(exception.Message, "错误");

            }

        }

        /// <summary>
        /// 修改一条设定
        /// </summary>
        private void ExecuteModifyCommand()
        {
            try
            {
                // Modifying is allowed only while no plan is running.
                if (_enable)
                {
                    MessageBox.Error("设定正在使用，不能执行本操作。", "错误");
                    return;
                }
                if (SettingInfo == null)
                {
                    MessageBox.Error("操作失败，请先选中一条策略。", "错误");
                    return;
                }

                #region test
                var apiResult = QuantizationStatic.GetApi().TradeTemplateParamsQuery("0", "RSISTOCK", null, null, null);
                var myStockSettingSource = new ObservableCollection<RSIStockSettingData>();

                // If the query fails or the selected plan has no server record, the method returns
                // silently without opening the dialog.
                if (apiResult.ErrorNo == 0 && apiResult.Result.rsi_stock_params != null && apiResult.Result.rsi_stock_params.Count > 0)
                {
                    var r = apiResult.Result.rsi_stock_params.Find(s => s.plan_id == SettingInfo.PlanId);
                    if (r != null)
                    {
                        RSIStockSettingWindowViewModel viewModel = IoC.Get<RSIStockSettingWindowViewModel>("RSIStockSettingWindowViewModel");

                        // Passing the existing id distinguishes this edit from an add, where
                        // PlanId is left null.
                        viewModel.PlanId = SettingInfo.PlanId;
                        // Same decoding of planA, planB, RSI_params, stock_range and trunover as
                        // in ExecuteAddCommand.
                        if (r.planA != "0&0&0")
                        {
                            viewModel.CurStrategy = "planA";
                        }
                        else
                        {
                            if (r.planB.Contains("nan"))
                            {
                                viewModel.CurStrategy = "planC";
                            }
                            else
                            {
                                viewModel.CurStrategy = "planB";
                            }
                        }

                        if (viewModel.CurStrategy == "planA")
                        {
                            string[] planA = r.planA.Split(',');
                            if (planA.Length == 3)
                            {
                                viewModel.RSIValue = decimal.Parse(planA[0]);
                                viewModel.CurRSIADirection = planA[1];
                                viewModel.CurRSIBDirection = planA[1];
                                viewModel.RSITargetValue = decimal.Parse(planA[2]);
                            }

                        }
                        else
                        {
                            string[] planB = r.planB.Split(',');
                            if (planB.Length == 3)
                            {
                                if (planB[0] == "nan")
                                {
                                    viewModel.RSIValue = 0;
                                }
                                else
                                {
                                    viewModel.RSIValue = decimal.Parse(planB[0]);
                                }
                                viewModel.CurRSIADirection = planB[1];
                                viewModel.CurRSIBDirection = planB[1];
                                // Fraction shown as a percentage, so "0.05" becomes 5.
                                viewModel.RSITargetValue = (decimal)(double)(decimal.Parse(planB[2]) * 100);
                            }
                        }
                        string[] rsi_params = r.RSI_params.Split(',');
                        viewModel.RSIParams = Convert.ToDecimal(rsi_params[0]);
                        if (rsi_params.Length == 2)
                        {
                            viewModel.KLineAmount = rsi_params[1];
                        }
                        else
                        {
                            viewModel.KLineAmount = "D";
                        }
                        viewModel.CurRSIPeriod = r.period;

                        viewModel.CurStockDirection = r.stock_direction;
                        viewModel.StockRange = (decimal)(double)(r.stock_range * 100);
                        viewModel.TrunOver = (decimal)(double)(r.trunover * 100);


                        //show
                        var result = WindowManager.ShowDialog(viewModel); if (result == true)
                        {
                            //前端显示
                            InitialData();
                        }
                    }

                }
                #endregion

            }
            catch (Exception exception)
            {
                MessageBox.Error(exception.Message, "错误");
            }
        }
        private void ExecuteDeleteCommand()
        {
            // Deleting is blocked while a plan is running.
            if (_enable)
            {
                MessageBox.Error("设定正在使用，不能执行本操作。", "错误");
                return;
            }
            if (SettingInfo == null)
            {
                MessageBox.Error("操作失败，请先选中一条策略。", "错误");
                return;
            }
            var r1 = MessageBox.Confirm("确定要提交删除设定吗？", "提示");
            // Only a No result cancels the delete; any other result proceeds.
            if (r1 == MessageBoxResult.No) return;

            IList<KeyValuePair<string, string>> apiParams = new List<KeyValuePair<string, string>>();
            apiParams.Add(new KeyValuePair<string, string>("plan_id", SettingInfo.PlanId));
            // The server deletes by plan_id alone.
            var apiResult = QuantizationStatic.GetApi().TradeTemplateParamsDel("0", "RSISTOCK", apiParams);
            // Local pool and result entries are removed only after the server delete succeeds;
            // both per-account files are rewritten, then the grid is reloaded.
            if (apiResult.ErrorNo == 0)
            {
                //strategystocks
                删除策略股票池(SettingInfo.PlanId);
                //resultfile
                删除用户回测结果文件(SettingInfo.PlanId);
                //前端
                InitialData();
            }
            else
            {
                MessageBox.Error(apiResult.ErrorInfo, "错误");
            }
        }
        /// <summary>
        /// 刷新表格数据
        /// </summary>
        private void ExecuteRefreshCommand()
        {
            InitialData();
        }

        /// <summary>
        /// 显示选股结果
        /// </summary>
        private void ExecuteChechStock(RSIStockSettingData newRsiStockSettingData)
        {
           
            // A click that does not resolve to a row publishes nothing.
            if (newRsiStockSettingData == null)
            {
                return;
            }

            //发布选股结果
            RSIStrategyMessage rsiStrategyMessage = new RSIStrategyMessage()
            {
                Action = "SetStockPoolNum",
                Message = newRsiStockSettingData.StrategyStocks
        };
            // Publishes the stored pool for the clicked row, which InitialData sets to "" when
            // none is stored.
            EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Publish(rsiStrategyMessage);

            //filed_id
            RSIStrategyMessage rsiStrategyMessageFiled;
            // Exactly one "ResultFile" message is published either way; its Message is empty when
            // the plan has no stored result.
            if (_userControl_ResultFile.ContainsKey(newRsiStockSettingData.PlanId))
            {
                rsiStrategyMessageFiled = new RSIStrategyMessage()
                {
                    Action = "ResultFile",
                    Message = _userControl_ResultFile[newRsiStockSettingData.PlanId]
                };
                EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Publish(rsiStrategyMessageFiled);
                return;
            }
            else
            {
                rsiStrategyMessageFiled = new RSIStrategyMessage()
                {
                    Action = "ResultFile",
                    Message = ""
                };
                EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Publish(rsiStrategyMessageFiled);
                return;
            }
        }
        #endregion


        #region method
        /// <summary>
        /// 保存用户回测结果文件
        /// </summary>
        /// <param name="userControl_ResultFile_id">文件id</param>
        /// <param name="userControl_ResultFile_json">文件信息（文件在目录其中一条的相对路径 plan1:returnValue1   plan2:returnValue2）</param>
        private bool 保存用户回测结果文件(string userControl_ResultFile_id, string userControl_ResultFile_json)
        {
            //查看下是否已经保存过
            if (_userControl_ResultFile.ContainsKey(userControl_ResultFile_id))
            {
                // Upserts the entry, then rewrites the whole dictionary to the per-account file;
                // callers ignore the returned bool.
                _userControl_ResultFile[userControl_ResultFile_id] = userControl_ResultFile_json;
            }
            else
            {
                _userControl_ResultFile.Add(userControl_ResultFile_id, userControl_ResultFile_json);
            }

            return DataHelper.SaveUserJsonData(string.Format(_resultfile_path, SecuUser.FundAccount), _userControl_ResultFile, TypeNameHandling.None);
        }

        /// <summary>
        /// 删除用户回测结果文件
        /// </summary>
        /// <param name="userControl_ResultFile_id">文件id</param>
        private bool 删除用户回测结果文件(string userControl_ResultFile_id)
        {
            //查看下是否已经保存过
            if (_userControl_ResultFile.ContainsKey(userControl_ResultFile_id))
            {
                // The file is rewritten even when the id was absent.
                _userControl_ResultFile.Remove(userControl_ResultFile_id);
            }
            return DataHelper.SaveUserJsonData(string.Format(_resultfile_path, SecuUser.FundAccount), _userControl_ResultFile, TypeNameHandling.None);
        }


        /// <summary>
        /// 获取策略选股结果文件
        /// </summary>
        private void load_userControl_ResultFileAll()
        {
            string file = string.Format(_resultfile_path, SecuUser.FundAccount);
            // A null result is replaced by an empty dictionary, so later lookups need no null
            // check.
            _userControl_ResultFile = DataHelper.LoadUserJsonData<Dictionary<string, string>>(file, false, TypeNameHandling.None);
            if (_userControl_ResultFile == null)
            {
                _userControl_ResultFile = new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// 保存策略股票池
        /// </summary>
        /// <param name="strategy_stocks_id">策略股票ID</param>
        /// <param name="strategy_stocks_json">策略股票信息</param>
        private bool 保存策略股票池(string strategy_stocks_id, string strategy_stocks_json)
        {
            //查看下是否已经保存过
            if (_strategyStocksDic.ContainsKey(strategy_stocks_id))
            {
                // Upserts the pool and rewrites the whole per-account pool file.
                _strategyStocksDic[strategy_stocks_id] = strategy_stocks_json;
            }
            else
            {
                _strategyStocksDic.Add(strategy_stocks_id, strategy_stocks_json);
            }

            return DataHelper.SaveUserJsonData(string.Format(_strategy_stocks_path, SecuUser.FundAccount), _strategyStocksDic, TypeNameHandling.None);
        }

        /// <summary>
        /// 删除策略股票池
        /// </summary>
        /// <param name="strategy_stocks_id">策略股票ID</param>
        private bool 删除策略股票池(string strategy_stocks_id)
        {
            //查看下是否已经保存过
            if (_strategyStocksDic.ContainsKey(strategy_stocks_id))
            {
                _strategyStocksDic.Remove(strategy_stocks_id);
            }
            // The pool file is rewritten even when the id was absent.
            return DataHelper.SaveUserJsonData(string.Format(_strategy_stocks_path, SecuUser.FundAccount), _strategyStocksDic, TypeNameHandling.None);
        }

        /// <summary>
        /// 获取策略股票池
        /// </summary> 
        private void load_strategyStocksAll()
        {
            string file = string.Format(_strategy_stocks_path, SecuUser.FundAccount);
            // A null load falls back to an empty dictionary, as with the result file.
            _strategyStocksDic = DataHelper.LoadUserJsonData<Dictionary<string, string>>(file, false, TypeNameHandling.None);
            if (_strategyStocksDic == null)
            {
                _strategyStocksDic = new Dictionary<string, string>();
            }
        }


        /// <summary>
        /// 初始化界面数据
        /// </summary>
        private void InitialData()
        {
            try
            {
                // The grid is rebuilt from one server query; rows are built into a new collection
                // and swapped in at the end.
                var apiResult = QuantizationStatic.GetApi().TradeTemplateParamsQuery("0", "RSISTOCK", null, null, null);

                ObservableCollection<RSIStockSettingData> myStockSettingSource = new ObservableCollection<RSIStockSettingData>();

                if (apiResult.ErrorNo == 0 && apiResult.Result.rsi_stock_params != null)
                {
                    string[] planA = null;
                    // Iterates backwards, so the grid lists server records in reverse order with
                    // the last record first.
                    for (int i = apiResult.Result.rsi_stock_params.Count - 1; i >= 0; i--)
                    {
                        var r = apiResult.Result.rsi_stock_params[i];
                        if (r != null)
                        {
                            RSIStockSettingData data = new RSIStockSettingData();
                            data.PlanId = r.plan_id;
                            // Unlike the dialog prefill, KLineAmount is left unset here when
                            // RSI_params has no second part.
                            string[] rsi_params = r.RSI_params.Split(',');
                            data.RSIParams = Convert.ToDecimal(rsi_params[0]);
                            if (rsi_params.Length == 2)
                            {
                                data.KLineAmount = rsi_params[1];
                            }
                            data.RSIPeriod = mapToDisplay(r.period);
                            // For example, planA "30,upUp,70" displays as 30上穿↑70.
                            if (r.planA != "0&0&0")
                            {
                                planA = r.planA.Split(',');
                                if (planA.Length == 3)
                                {
                                    data.RSIRange = planA[0] + mapRSIDirectionToDisplay(planA[1]) + planA[2];
                                }
                            }
                            else if (r.planB != "0&0&0")
                            {
                                var planB = r.planB.Split(',');
                                if (planB.Length == 3)
                                {
                                    if (planB[0] == "nan")
                                    {
                                        // Blanking "nan" makes the text start at the arrow, so
                                        // "nan,doUp,0.05" displays as ↓5.00%.
                                        planB[0] = "";
                                    }

                                    data.RSIRange = planB[0] + mapDirectionToDisplay(planB[1]) + (decimal.Parse(planB[2]) * 100).ToString("0.00") + "%";
                                }
                            }
                            // The direction arrow is followed by the fraction scaled to percent,
                            // so "upUp" with 0.03 shows as ↑3%.
                            data.StockRange = mapDirectionToDisplay(r.stock_direction) + (decimal)(double)(r.stock_range * 100) + "%";
                            data.TrunOver = (decimal)(double)(r.trunover * 100) + "%";

                            //解决 isworking值为bool常量问题  list转换时 需要保证类型一致
                            data.IsWorking = r.select_flag == "1" ? "启动" : "未启动";

                            // The pool comes only from the local file and is "" when none is
                            // stored.
                            if (_strategyStocksDic.ContainsKey(data.PlanId))
                            {
                                data.StrategyStocks = _strategyStocksDic[data.PlanId];
                            }
                            else
                            {
                                data.StrategyStocks = "";
                            }
                            myStockSettingSource.Add(data);

                        }
                    }
                    InfoPrompt = "";
                }
                else
                {
                    // On a failed query the prompt shows the server's error text, and the grid is
                    // replaced by the empty collection built above.
                    InfoPrompt = apiResult.ErrorInfo;
                }

                // SettingInfo itself is not changed; only MyOldSelectInfo is remapped to the
                // matching row in the new collection.
                MyOldSelectInfo = SettingInfo;
                if (MyOldSelectInfo != null)
                {
                    MyOldSelectInfo = myStockSettingSource.FirstOrDefault(s => s.PlanId == MyOldSelectInfo.PlanId);
                }

                StockSettingSource = myStockSettingSource;
            }
            catch (Exception ex)
            {
                // Any exception, such as a non-numeric RSI_params, discards the rows built so far
                // and empties the grid.
                StockSettingSource = new ObservableCollection<RSIStockSettingData>();
                InfoPrompt = ex.Message;
            }
        }
        /// <summary>
        /// 字段名称映射，用于界面展示
        /// </summary>
        /// <param name="s">周期字段名称</param>
        private string mapToDisplay(string s)
        {
            // Period names not listed are returned unchanged, so they display in raw form.
            switch (s)
            {
                case "RSI后复权不复利":
                    return "(不复利)";
                case "RSI后复权后复利":
                    return "(后复权后复利)";
                case "RSI后复权前复利":
                    return "(后复权前复利)";
                case "RSI前复权后复利":
                    return "(前复权后复利)";
                case "RSI前复权前复利":
                    return "(前复权前复利)";
                case "RSI前复权不复利":
                    return "(前复权不复利)";
                case "RSI单边不复利":
                    return "(单边不复利)";
                case "RSI单边后复利":
                    return "(单边后复利)";
                case "RSI单边前复利":
                    return "(单边前复利)";
                default:
                    return s;
            }
        }

        /// <summary>
        /// 方向映射，用于界面展示
        /// </summary>
        /// <param name="s">方向字段名称</param>
        private string mapDirectionToDisplay(string s)
        {
            // Only the two direction codes are mapped; any other value, including null, passes
            // through unchanged.
            switch (s)
            {
                case "upUp":
                    return "↑";
                case "doUp":
                    return "↓";
                default:
                    return s;
            }
        }

        /// <summary>
        /// RSI方向映射，用于界面展示
        /// </summary>
        /// <param name="s">方向字段名称</param>
        private string mapRSIDirectionToDisplay(string s)
        {
            // Same codes as mapDirectionToDisplay, shown with a crossing word before the arrow.
            switch (s)
            {
                case "upUp":
                    return "上穿↑";
                case "doUp":
                    return "下穿↓";
                default:
                    return s;
            }
        }

        /// <summary>
        /// Replaces the server's strategy stock list with the selected plan's stored result string
        /// by deleting the current list, then adding the new one. The caller must ensure
        /// SettingInfo is not null.
        /// </summary>
        private bool is_PlantingSeeds()
        {
            // A missing key and an empty value fail with the same message.
            if (!_userControl_ResultFile.ContainsKey(SettingInfo.PlanId))
            {
                MessageBox.Error("操作失败，请先配置选定策略，如第一次操作请重启程序。", "错误");
                return false;
            }
            var selectStrategyStock = _userControl_ResultFile[SettingInfo.PlanId];
            if (string.IsNullOrEmpty(selectStrategyStock))
            {
                MessageBox.Error("操作失败，请先配置选定策略，如第一次操作请重启程序。", "错误");
                return false;
            }

            // Each occurrence of the first literal becomes itself joined to another code with '&',
            // and likewise for the second literal; other text is left as is.
            selectStrategyStock = selectStrategyStock.Replace("600030", "600030&600072").Replace("002646", "002646&000004");



            //del
            var apiResult1 = QuantizationStatic.GetApi().TradeTemplateParamsQuery("0", "RSISTOCK", null, null, null);
            // The query is also accepted when it fails with the server's "no strategy stock id"
            // error, which is treated as an empty list.
            if (apiResult1.ErrorNo == 0 || apiResult1.ErrorInfo == "无策略股票ID信息")
            {
                // Result is null-checked because the error path may return none.
                if (apiResult1.Result!=null && apiResult1.Result.rsi_stock_list != null && apiResult1.Result.rsi_stock_list.Count > 0)
                {
                    string s = "";
                    // Joins the list with commas, and the trailing comma is trimmed below;
                    // ["a","b"] gives "a,b," and then "a,b".
                    foreach (var stock in apiResult1.Result.rsi_stock_list)
                    {
                        s = s + stock + ",";
                    }
                    if (s != "")
                    {
                        s = s.Substring(0, s.Length - 1);
                        IList<KeyValuePair<string, string>> apiParams1 = new List<KeyValuePair<string, string>>();
                        apiParams1.Add(new KeyValuePair<string, string>("strategy_stocks", s));
                        // The whole current list is deleted in one call before the new one is
                        // added.
                        var apiResult = QuantizationStatic.GetApi().TradeTemplateParamsDel("0", "RSISTOCK", apiParams1);
                        if (apiResult.ErrorNo != 0)
                        {
                            MessageBox.Error(apiResult.ErrorInfo, "错误");
                            return false;
                        }
                    }
                }

                //add
                IList<KeyValuePair<string, string>> apiParams2 = new List<KeyValuePair<string, string>>();
                apiParams2.Add(new KeyValuePair<string, string>("strategy_stocks", selectStrategyStock));
                var apiResult2 = QuantizationStatic.GetApi().TradeTemplateParamsAdd("0", "RSISTOCK", apiParams2);
                // A failure here returns false after the delete above has already taken effect, so
                // the server can be left with no strategy stock list.
                if (apiResult2.ErrorNo != 0)
                {
                    MessageBox.Error(apiResult2.ErrorInfo, "错误");
                    return false;
                }
                return true;
            }
            // Any other query error stops the start before anything is changed.
            MessageBox.Error(apiResult1.ErrorInfo, "错误");
            return false;
        }        
        
        /// <summary>
        /// 订阅服务器返回策略股票池
        /// </summary>
        /// <param name="msg">返回消息</param>
        private void 订阅服务器返回策略股票池(RSIStrategyMessage msg)
        {
            // Only "StockPool" is handled; the "SetStockPoolNum" and "ResultFile" messages this
            // class publishes on the same event are ignored.
            if (msg.Action == "StockPool")
            {
                // A result that arrives with no row selected is dropped.
                if (SettingInfo == null)
                {
                    return;
                }
                保存用户回测结果文件(SettingInfo.PlanId, msg.Message);
            }
        }

        #endregion
    }
}
