/*
 * Hosts the quantitative-strategy editing screen. It resolves three settings panels (stock filter,
 * trade parameters, risk control) and two record plugins from the container, then reacts to
 * WQuantMessage events from the event aggregator. Create and edit requests reset or load the three
 * panels. The "Another" message saves them in turn and then registers a simulated trade through
 * the quantization API, and "BackTestConfigure" saves them and opens a back-test window. Each
 * background request first takes the IsMatte busy flag through TryEnterMatte and clears it in a
 * finally block, so a request that arrives while the flag is held is dropped rather than queued.
 */
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using System.ComponentModel.Composition;
using System;
using Bribebex.PTrade.Quantization.HttpRequest;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 量化编辑主界面
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared), Export("WQuantMainViewModel", typeof(IPlugin))]
    public class WQuantMainViewModel : Plugin
    {
        /// <summary>
        /// Selected index of the screen. It is reset to 0 when a create or edit starts, and is set
        /// directly by a "SelectedIndex" message.
        /// </summary>
        public int SelectedIndex
        {
            get { return GetValue(() => SelectedIndex); }
            set { SetValue(() => SelectedIndex, value); }
        }

        /// <summary>
        /// True while the panels are open for creating or editing. CreateCommand and the edit
        /// messages set it, and only CancelCommand and the constructor set it back to false.
        /// </summary>
        public bool IsCreate
        {
            get { return GetValue(() => IsCreate); }
            set { SetValue(() => IsCreate, value); }
        }

        public WQuantFilterStockViewModel WQuantFilterStockPlugin
        {
            get { return GetValue(() => WQuantFilterStockPlugin); }
            set { SetValue(() => WQuantFilterStockPlugin, value); }
        }

        public WQuantFilterTradeViewModel WQuantFilterTradePlugin
        {
            get { return GetValue(() => WQuantFilterTradePlugin); }
            set { SetValue(() => WQuantFilterTradePlugin, value); }
        }

        public WQuantRiskControlViewModel WQuantRiskControlPlugin
        {
            get { return GetValue(() => WQuantRiskControlPlugin); }
            set { SetValue(() => WQuantRiskControlPlugin, value); }
        }

        public IPlugin WQuantTradePlugin
        {
            get { return GetValue(() => WQuantTradePlugin); }
            set { SetValue(() => WQuantTradePlugin, value); }
        }

        public IPlugin WQuantBackTestRecordPlugin
        {
            get { return GetValue(() => WQuantBackTestRecordPlugin); }
            set { SetValue(() => WQuantBackTestRecordPlugin, value); }
        }

        /// <summary>
        /// Busy flag taken by TryEnterMatte and released in each request's finally block. While it
        /// is true, new create, edit, save and back-test requests return without doing anything.
        /// </summary>
        public bool IsMatte
        {
            get { return GetValue(() => IsMatte); }
            set { SetValue(() => IsMatte, value); }
        }

        public WQuantMainViewModel()
        {
            // "0" is the same type code that CreateCommand passes to the panels. An edit message
            // replaces it with the message type.
            this._editType = "0";

            this.IsCreate = false;
            this.IsMatte = false;
        }

        public System.Windows.Input.ICommand CreateCommand
        {
            get
            {
                // The getter builds a new command object on every read, and nothing is cached.
                return new DelegateCommand(() =>
                {
                    TaskHelper.Run(() =>
                    {
                        // The flag is taken outside the try, so a refused request returns without
                        // running the finally and cannot clear a flag that another request holds.
                        if (!TryEnterMatte())
                        {
                            return;
                        }
                        // Clearing _editId drops any item loaded by an earlier edit message.
                        // _editType is left as it was, because the panels here receive the literal
                        // "0" instead.
                        _editId = null;
                        IsCreate = true;
                        SelectedIndex = 0;

                        try
                        {
                            // Each panel is reset with a null id and type "0". If one throws, the
                            // later panels are not reset, but the finally still releases the busy
                            // flag.
                            WQuantFilterStockPlugin.InitInterface(null, "0");
                            WQuantFilterTradePlugin.InitInterface(null, "0");
                            WQuantRiskControlPlugin.InitInterface(null, "0");
                        }
                        finally
                        {
                            IsMatte = false;
                        }
                    });
                });
            }
        }

        public System.Windows.Input.ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Only hides the editing view. The panels keep their values and _editId is not
                    // cleared.
                    this.IsCreate = false;
                });
            }
        }

        public override void OnOpened()
        {
            // The panels are created before subscribing, so a message handled right after
            // subscription finds them non-null.
            InitPlugin();

            EventAggregator.GetEvent<PubSubEvent<WQuantMessage>>().Subscribe(TradeSucceededHandler);
        }

        /// <summary>
        /// Guards only the test-and-set in TryEnterMatte. The places that clear IsMatte do not take
        /// this lock.
        /// </summary>
        private readonly object _busyLock = new object();

        /// <summary>
        /// Takes the IsMatte busy flag only when it is clear: the check and the set are made under
        /// one lock, so two requests on different threads cannot both start.
        /// </summary>
        private bool TryEnterMatte()
        {
            lock (_busyLock)
            {
                if (IsMatte)
                {
                    return false;
                }

                IsMatte = true;
                return true;
            }
        }

        /// <summary>
        /// Id of the item being edited, taken from an edit message. CreateCommand sets it back to
        /// null.
        /// </summary>
        private string _editId;

        private string _editType;

        /// <summary>
        /// Resolves each child view model by its export name. Only the three settings panels get a
        /// single UpdateParam(null) call on the fresh instance; the two record plugins are typed
        /// only as IPlugin and get no parameter call.
        /// </summary>
        private void InitPlugin()
        {
            //初始化选股搜索条件
            this.WQuantFilterStockPlugin = IoC.Get<WQuantFilterStockViewModel>("WQuantFilterStockViewModel");
            this.WQuantFilterStockPlugin.UpdateParam(null);

            //初始化交易参数设置
            this.WQuantFilterTradePlugin = IoC.Get<WQuantFilterTradeViewModel>("WQuantFilterTradeViewModel");
            this.WQuantFilterTradePlugin.UpdateParam(null);

            //初始化风控设置
            this.WQuantRiskControlPlugin = IoC.Get<WQuantRiskControlViewModel>("WQuantRiskControlViewModel");
            this.WQuantRiskControlPlugin.UpdateParam(null);

            //初始化交易记录
            this.WQuantTradePlugin = IoC.Get<IPlugin>("WQuantTradeViewModel");

            //初始化回测记录
            this.WQuantBackTestRecordPlugin = IoC.Get<IPlugin>("WQuantBackTestRecordViewModel");
        }

        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="message">消息</param>
        private void TradeSucceededHandler(WQuantMessage message)
        {
            // Dispatches on message.Type, and a type that matches no branch is ignored. This
            // branch runs inline, and int.Parse throws on an Id that is not an integer: "2"
            // selects index 2, but "" throws FormatException.
            if (message.Type == "SelectedIndex")
            {
                SelectedIndex = int.Parse(message.Id);
            }
            else if (message.Type == "Another")
            {
                TaskHelper.Run(() =>
                {
                    if (!TryEnterMatte())
                    {
                        return;
                    }
                    try
                    {
                    // The three panels are saved in a fixed order: stock filter, trade parameters,
                    // risk control. The first non-empty message is shown as an error and the
                    // remaining saves are skipped. The finally below clears IsMatte, so the screen
                    // accepts new requests.
                    string msg = this.WQuantFilterStockPlugin.SaveInterface(message.Id);
                    if (!string.IsNullOrEmpty(msg))
                    {
                        Bribebex.WPF.Core.MessageBox.Error(msg, "弹出提示");
                        return;
                    }
                    msg = this.WQuantFilterTradePlugin.SaveInterface();
                    if (!string.IsNullOrEmpty(msg))
                    {
                        Bribebex.WPF.Core.MessageBox.Error(msg, "弹出提示");
                        return;
                    }
                    msg = this.WQuantRiskControlPlugin.SaveInterface();
                    if (!string.IsNullOrEmpty(msg))
                    {
                        Bribebex.WPF.Core.MessageBox.Error(msg, "弹出提示");
                        return;
                    }

                    //当策略编辑接口的任务都成功时，开始创建模拟交易任务
                    string newTradeName = "新建模拟交易_" + DateTime.Now.ToString("yyyyMMddHHmmss");

                    // The trade name ends with a 14-digit local timestamp, year first down to
                    // seconds. An Id of "0" switches the prefix from new to modify, and any other
                    // Id, null included, keeps the new prefix.
                    if (message.Id == "0")
                    {
                        newTradeName = "修改模拟交易_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                    }

                    //新建交易对应的策略Id
                    QuantizationApiResult<TradeTemplateIdInfo> templateResult = QuantizationStatic.GetApi().TradeTemplateStrategyAdd(QuantizationStatic.UserId);

                    // Proceeds only when the template call reports ErrorNo 0 and returns a
                    // non-empty strategy_id. Otherwise the outer else shows its ErrorInfo. The
                    // strategy id is what AddTrade receives as the trade's template.
                    if (templateResult.ErrorNo == 0
                        && templateResult.Result != null
                        && templateResult.Result.strategy_id != null
                        && templateResult.Result.strategy_id != "")
                    {
                        // The result string of this call is passed on as the ninth argument of
                        // AddTrade, so this call must succeed first. A non-zero ErrorNo ends the
                        // request with an error box.
                        QuantizationApiResult<string> createResult = QuantizationStatic.GetApi().WQuantCreateTrade();
                        if (createResult.ErrorNo == 0)
                        {
                            QuantizationApiResultEx tradeJson = QuantizationStatic.GetApi().AddTrade(
                                //交易名称
                                newTradeName,

                                //股票账户
                                QuantizationStatic.UserId,

                                //这是刚刚添加好的该次交易的策略模板Id
                                templateResult.Result.strategy_id,

                                //平台组织
                                StockTradeOrg.Weizhong.ToString(),

                                //智投模式
                                WQuantTradeTemplate.Instace.QUABERIX_Quant_SimulationType,

                                null,

                                null,

                                "",

                                createResult.Result,

                                "",

                                "",

                                null);

                            // AddTrade reports success through Status "OK" rather than through an
                            // error number. Any other status shows its Message.
                            if (tradeJson.Status != "OK")
                            {
                                Bribebex.WPF.Core.MessageBox.Error("失败信息：" + tradeJson.Message, "弹出提示");

                            }
                            else
                            {
                                // The busy flag is released before the success box and the notice,
                                // so a new request can start while they run. The finally then sets
                                // it to false again.
                                IsMatte = false;

                                //通知成功
                                Bribebex.WPF.Core.MessageBox.Success(newTradeName + "创建成功", "成功");

                                WQuantNoticeMessage msgg = new WQuantNoticeMessage
                                {
                                    Message = "TradeSucceeded"
                                };
                                // The notice goes out as a WQuantNoticeMessage, not the
                                // WQuantMessage this class subscribes to, so it does not come back
                                // to this handler through the subscription made in OnOpened.
                                EventAggregator.GetEvent<PubSubEvent<WQuantNoticeMessage>>().Publish(msgg);
                            }
                        }
                        else
                        {
                            Bribebex.WPF.Core.MessageBox.Error("创建模拟交易失败:" + createResult.ErrorInfo, "弹出提示");
                        }
                    }
                    else
                    {
                        Bribebex.WPF.Core.MessageBox.Error("TradeTemplateId获取失败:" + templateResult.ErrorInfo, "弹出提示");
                    }
                    }
                    finally
                    {
                        IsMatte = false;
                    }
                });
            }
            else if (message.Type == "TradeSucceeded" || message.Type == "EditWQuant")
            {
                TaskHelper.Run(() =>
                {
                    if (!TryEnterMatte())
                    {
                        return;
                    }

                    // Both TradeSucceeded and EditWQuant open an existing item. The message Id and
                    // Type are stored in _editId and _editType and handed to each panel's
                    // InitInterface.
                    SelectedIndex = 0;

                    this._editId = message.Id;

                    this._editType = message.Type;

                    this.IsCreate = true;

                    try
                    {
                        this.WQuantFilterStockPlugin.InitInterface(this._editId, this._editType);
                        this.WQuantFilterTradePlugin.InitInterface(this._editId, this._editType);
                        this.WQuantRiskControlPlugin.InitInterface(this._editId, this._editType);
                    }
                    finally
                    {
                        IsMatte = false;
                    }
                });
            }
            else if (message.Type == "BackTestConfigure")
            {
                // BackTestConfigure takes the busy flag itself, like the other branches.
                TaskHelper.Run(BackTestConfigure);
            }
        }

        /// <summary>
        /// Saves the three panels in the same order as the "Another" branch, stopping at the first
        /// error, then opens a back-test window. The stock filter is saved under the current
        /// QuantizationStatic.WQuantBackTestId, which is set to "WQuantBackTest" only after the
        /// saves succeed, so the first save uses whatever value the field held before.
        /// </summary>
        private void BackTestConfigure()
        {
            if (!TryEnterMatte())
            {
                return;
            }
            try
            {
            string msg = this.WQuantFilterStockPlugin.SaveInterface(QuantizationStatic.WQuantBackTestId);
            if (!string.IsNullOrEmpty(msg))
            {
                Bribebex.WPF.Core.MessageBox.Error(msg, "弹出提示");
                // A return inside the try still runs the finally, but it also skips the window
                // code after it, so a failed save never opens the back-test window.
                return;
            }
            msg = this.WQuantFilterTradePlugin.SaveInterface();
            if (!string.IsNullOrEmpty(msg))
            {
                Bribebex.WPF.Core.MessageBox.Error(msg, "弹出提示");
                return;
            }
            msg = this.WQuantRiskControlPlugin.SaveInterface();
            if (!string.IsNullOrEmpty(msg))
            {
                Bribebex.WPF.Core.MessageBox.Error(msg, "弹出提示");
                return;
            }
            }
            finally
            {
                IsMatte = false;
            }

            // Reached only when all three saves return empty messages. The busy flag is already
            // clear here, so a second request may start while the window opens.
            WQuantBackTestViewModel plugin = new WQuantBackTestViewModel();

            QuantizationStatic.WQuantBackTestId = "WQuantBackTest";
            // A new view model is shown on each call, and no reference to it is kept here.
            this.WindowManager.ShowWindow(plugin, null, false, true);

        }
    }
}
