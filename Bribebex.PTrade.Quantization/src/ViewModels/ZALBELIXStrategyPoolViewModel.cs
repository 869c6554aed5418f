/*
 * Loads a list of strategies from a remote template API and keeps track of which ones the user has
 * checked. IsAIStrategy, set through UpdateParam, decides which entries Refresh keeps: entries
 * whose content is the custom-factor marker, or all the others. Refresh runs on a background task
 * guarded by IsIdle. It clears and refills StrategyPool on the UI thread, then re-checks the items
 * the user saved earlier. Every change to the selection goes through StrategyCountStatis, which
 * publishes the checked IDs joined by commas. The remaining commands add, rename or delete
 * custom-factor strategies, start a backtest, or upload a TenFactor.7z file, and most of them end
 * by calling Refresh. IsAIStrategy is read during Refresh, so it has to be set before OnOpened
 * triggers a load for the filter to apply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 策略池
    /// </summary>
    [Export("ZALBELIXStrategyPoolViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ZALBELIXStrategyPoolViewModel : Plugin
    {
        /// <summary>
        /// 定时更新定时器
        /// </summary>
        private System.Threading.Timer _Timer;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ZALBELIXStrategyPoolViewModel()
        {
            // The collection is created once here and is never replaced: Refresh clears and
            // refills it, so bindings to StrategyPool keep seeing the same instance and the
            // commands can enumerate it before the first load.
            StrategyPool = new ObservableCollection<StrategyPoolData>();
        }

        /// <summary>
        /// 界面打开前事件。
        /// </summary>
        public override void OnOpened()
        {
            // The upload button is shown only when the config item exists and its value is exactly
            // "1". A missing item gives null through the ?. operator, and that hides the button,
            // as does any other value.
            var item = Global.SystemConfig.GetItem("SHOW_DL_BUTTON");
            if (item?.Value == "1")
            {
                IsShowUpLoad = true;
            }
            else
            {
                IsShowUpLoad = false;
            }
            // The first load happens here. It reads the IsAIStrategy value set at this point to
            // decide which entries to keep.
            Refresh();
        }

        /// <summary>
        /// 更新参数。
        /// </summary>
        public override void UpdateParam(object param)
        {
            // Only a boxed bool that is true switches to AI mode. Null, false, or any other type,
            // such as the string "true", selects custom-factor mode. The pool is not reloaded
            // here, so the new mode takes effect on the next Refresh.
            if (param is bool && (bool)param == true)
            {
                IsAIStrategy = true;
            }
            else
            {
                IsAIStrategy = false;
            }
        }

        /// <summary>
        /// 提示信息。
        /// </summary>
        public string InfoPrompt
        {
            get => GetValue(() => InfoPrompt);
            set => SetValue(() => InfoPrompt, value);
        }
        /// <summary>
        /// 策略池
        /// </summary>
        public ObservableCollection<StrategyPoolData> StrategyPool
        {
            get => GetValue(() => StrategyPool);
            set => SetValue(() => StrategyPool, value);
        }

        /// <summary>
        /// 页面全选状态。
        /// </summary>
        public bool IsSelectedAll
        {
            get => GetValue(() => IsSelectedAll);
            set => SetValue(() => IsSelectedAll, value);
        }

        /// <summary>
        /// 是否显示上传按钮
        /// </summary>
        public bool IsShowUpLoad
        {
            get => GetValue(() => IsShowUpLoad);
            set => SetValue(() => IsShowUpLoad, value);
        }
        /// <summary>
        /// 是否为AI策略
        /// </summary>
        public bool IsAIStrategy
        {
            get => GetValue(() => IsAIStrategy);
            set => SetValue(() => IsAIStrategy, value);
        }
        /// <summary>
        /// 刷新
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                // Each read of the property builds a new command instance that wraps the same
                // Refresh call.
                return new DelegateCommand(() =>
                {
                    Refresh();
                });
            }
        }

        /// <summary>
        /// 组合回测
        /// </summary>
        public ICommand BackTestCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // A non-null ZALBELIXBackTestId means a backtest is already running, so a
                    // second start is refused with an info message.
                    if (QuantizationStatic.ZALBELIXBackTestId != null)
                    {
                        MessageBox.Info("回测正在进行中，请稍后操作！", "提示");
                        return;
                    }
                    // The backtest is not run here. A control message with Signal set to true is
                    // published, and whatever subscribes to it carries out the run.
                    ZALBELIXBacktestControlMessage msg1 = new ZALBELIXBacktestControlMessage() { Signal = true, GroupId = 168 };
                    base.EventAggregator.GetEvent<PubSubEvent<ZALBELIXBacktestControlMessage>>().Publish(msg1);
                });
            }
        }

        /// <summary>
        /// 新增自定义因子策略
        /// </summary>
        public ICommand NewStrategyCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    string strategyId = null;
                    // Scans 'a' through 'z' for the first letter not yet used as a StrategyID,
                    // which allows at most 26 IDs. For example, a pool holding "a", "b" and "d"
                    // gives "c". Only the IDs in the currently loaded, mode-filtered pool are
                    // checked.
                    for (char i = 'a'; i <= 'z'; i++)
                    {
                        var findItem = StrategyPool.FirstOrDefault(d => d.StrategyID == i.ToString());
                        if (findItem == null)
                        {
                            strategyId = i.ToString();
                            break;
                        }
                    }

                    if (strategyId == null)
                    {
                        MessageBox.Error("自定义策略数量已达上限", "提示");
                        return;
                    }
                    else
                    {
                        // The same TradeTemplateParamsAdd call is used with TRADE_TEMPLATE_TYPE
                        // "1" here and "4" in DeleteCommand. CONTENT is set to the custom-factor
                        // marker that Refresh uses to set IsCustom and to filter by mode.
                        var factorParam = new List<KeyValuePair<string, string>>();
                        factorParam.Add(new KeyValuePair<string, string>("CUSTOM_TYPE", "2"));
                        factorParam.Add(new KeyValuePair<string, string>("TRADE_TEMPLATE_TYPE", "1"));
                        factorParam.Add(new KeyValuePair<string, string>("ID", strategyId));
                        factorParam.Add(new KeyValuePair<string, string>("NAME", "自定义策略" + strategyId));
                        factorParam.Add(new KeyValuePair<string, string>("CONTENT", "自定义因子"));

                        var result = QuantizationStatic.GetApi().TradeTemplateParamsAdd(QuantizationStatic.ZALBELIX_TOKEN, QuantizationStatic.ZALBELIX_THEME_STORE, factorParam);

                        // If creation fails, the error is shown and the method returns before the
                        // edit dialog opens, so no dialog appears for a strategy that was not
                        // created.
                        if (result.ErrorNo != 0)
                        {
                            MessageBox.Error(result.ErrorInfo, "提示");
                            return;
                        }
                    }

                    // IsAdd is false even though the strategy is new, because the call above has
                    // already created the record. Renaming is enabled, and the default name
                    // matches the NAME that was sent.
                    var customViewModel = IoC.Get<ZALBELIXCustomFactorViewModel>("ZALBELIXCustomFactorViewModel");
                    customViewModel.IsAdd = false;
                    customViewModel.IsEnableReName = true;
                    customViewModel.StrategyID = strategyId;
                    customViewModel.StrategyName = "自定义策略" + strategyId;

                    // The dialog receives the token, the store, the strategy ID and three empty
                    // strings, the same layout that CustomFactorCommand uses.
                    var param = new string[] { QuantizationStatic.ZALBELIX_TOKEN, QuantizationStatic.ZALBELIX_THEME_STORE, strategyId, "", "", "" };
                    customViewModel.UpdateParam(param);

                    // Once the dialog returns, the pool is reloaded whatever the user did in it,
                    // so the new entry appears.
                    WindowManager.ShowDialog(customViewModel);

                    Refresh();
                });
            }
        }

        /// <summary>
        /// 策略勾选
        /// </summary>
        public ICommand IsCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(isChecked =>
                {
                    // Publishes the current checked set first, then brings the select-all flag
                    // into line with the items.
                    StrategyCountStatis();

                    // Unchecking any item clears select-all. Checking an item sets select-all only
                    // if every item is now checked; otherwise the early return leaves it false.
                    // For example, with three items and two already checked, checking the third
                    // sets select-all to true.
                    if (!isChecked && IsSelectedAll != isChecked)
                    {
                        IsSelectedAll = isChecked;
                    }
                    else if (isChecked && IsSelectedAll != isChecked)
                    {
                        foreach (var item in StrategyPool)
                        {
                            if (!item.IsChecked)
                            {
                                return;
                            }
                        }
                        IsSelectedAll = isChecked;
                    }
                });
            }
        }

        /// <summary>
        /// 策略全选
        /// </summary>
        public ICommand IsAllCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>(isChecked =>
                {
                    // Sets every item to the header checkbox state, then publishes once instead of
                    // once per item.
                    foreach (var item in StrategyPool)
                    {
                        item.IsChecked = isChecked;
                    }
                    StrategyCountStatis();
                });
            }
        }

        /// <summary>
        /// 查看策略说明
        /// </summary>
        public DelegateCommand<StrategyPoolData> ExplainCommand
        {
            get
            {
                return new DelegateCommand<StrategyPoolData>(strategyData =>
                {
                    // Shows the entry's StrategyIntroduce text in the explanation dialog. For pool
                    // entries, that text is the content field returned by Refresh.
                    var viewModel = IoC.Get<StrategyMallExplainViewModel>("StrategyMallExplainViewModel");
                    viewModel.StrategyIntroduce = strategyData.StrategyIntroduce;
                    WindowManager.ShowDialog(viewModel);
                });
            }
        }

        /// <summary>
        /// 对一个自定义因子进行重命名
        /// </summary>
        public DelegateCommand<StrategyPoolData> CustomFactorCommand
        {
            get
            {
                return new DelegateCommand<StrategyPoolData>(strategyData =>
                {
                    var viewModel = IoC.Get<ZALBELIXCustomFactorViewModel>("ZALBELIXCustomFactorViewModel");
                    // Renaming is enabled only for custom strategies. Other entries open in the
                    // same dialog with renaming disabled.
                    if (strategyData.IsCustom == true)
                    {
                        viewModel.IsEnableReName = true;
                    }
                    else
                    {
                        viewModel.IsEnableReName = false;
                    }
                    viewModel.IsAdd = false;
                    viewModel.StrategyID = strategyData.StrategyID;
                    viewModel.StrategyName = strategyData.StrategyName;

                    var param = new string[] { QuantizationStatic.ZALBELIX_TOKEN, QuantizationStatic.ZALBELIX_THEME_STORE, strategyData.StrategyID, "", "", "" };
                    viewModel.UpdateParam(param);

                    WindowManager.ShowDialog(viewModel);
                    // The pool is reloaded only when the dialog reports that the name changed;
                    // otherwise the list is left as it is.
                    if (viewModel.IsNameChanged)
                    {
                        Refresh();
                    }
                });
            }
        }

        /// <summary>
        /// 清除选中的策略
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // The flag stays true only when no item is checked. The loop stops the whole
                    // deletion as soon as it finds a checked item that is not custom, so either
                    // every checked item is custom or nothing is deleted.
                    bool selectedHaseNoPublic = true;
                    foreach (var item in StrategyPool)
                    {
                        if (item.IsChecked)
                        {
                            selectedHaseNoPublic = false;
                            if (!item.IsCustom)
                            {
                                MessageBox.Info("不能删除公开策略", "提示");
                                return;
                            }
                        }
                    }
                    if (selectedHaseNoPublic)
                    {
                        MessageBox.Info("请选择要删除的自定义策略", "提示");
                        return;
                    }
                    if (MessageBox.Confirm("确定清除选中的自定义策略吗?", "确认") == Bribebex.WPF.Core.MessageBoxResult.No)
                    {
                        return;
                    }
                    // Each checked item is removed by its own call with TRADE_TEMPLATE_TYPE "4". A
                    // failure does not stop the loop; only the last error message is kept and
                    // shown. For example, if two of three deletions fail, only the second failure
                    // is reported.
                    string strError = "";
                    foreach (var item in StrategyPool)
                    {
                        if (item.IsChecked)
                        {
                            var factorParam = new List<KeyValuePair<string, string>>();
                            factorParam.Add(new KeyValuePair<string, string>("CUSTOM_TYPE", "2"));
                            factorParam.Add(new KeyValuePair<string, string>("TRADE_TEMPLATE_TYPE", "4"));
                            factorParam.Add(new KeyValuePair<string, string>("ID", item.StrategyID));

                            var result = QuantizationStatic.GetApi().TradeTemplateParamsAdd(QuantizationStatic.ZALBELIX_TOKEN, QuantizationStatic.ZALBELIX_THEME_STORE, factorParam);

                            if (result.ErrorNo != 0)
                            {
                                strError = result.ErrorInfo;
                            }
                        }
                    }
                    if (strError != "")
                    {
                        MessageBox.Error(strError, "提示");
                    }

                    // Reloads the pool whether or not any deletion failed, so removed entries
                    // disappear and failed ones remain.
                    Refresh();
                });
            }
        }

        /// <summary>
        /// 上传
        /// </summary>
        public ICommand UpLoadCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        var openFileDialog = new Microsoft.Win32.OpenFileDialog();
                        openFileDialog.Multiselect = false;
                        openFileDialog.Title = "请选择压缩包";
                        // The filter shows only files named TenFactor.7z. Because the user can
                        // still type another name, the name is checked again after the dialog
                        // closes.
                        openFileDialog.Filter = "压缩包|TenFactor.7z";

                        bool? folderSelected = openFileDialog.ShowDialog();
                        if (folderSelected == true)
                        {
                            if (openFileDialog.SafeFileName != "TenFactor.7z")
                            {
                                MessageBox.Error("请选择正确的句柄压缩包：TenFactor.7z文件！", "提示");
                                return;
                            }

                            // The file is read as text in the system default encoding and is
                            // expected to hold Base64. It is decoded and decrypted with Rijndael,
                            // using the UTF-8 bytes of UPLOAD_PASS as the key. A key of the wrong
                            // length, invalid Base64 or bad padding throws, and the catch below
                            // reports it.
                            using (var reader = new StreamReader(openFileDialog.FileName, Encoding.Default))
                            {
                                string content = reader.ReadToEnd();
                                reader.Close();
                                if (!string.IsNullOrEmpty(content))
                                {
                                    string secrect = QuantizationStatic.UPLOAD_PASS;
                                    byte[] cipherText = Convert.FromBase64String(content);
                                    byte[] text;
                                    using (var decryptor = new RijndaelManaged()
                                    {
                                        Key = Encoding.UTF8.GetBytes(secrect),
                                        Mode = CipherMode.ECB,
                                        Padding = PaddingMode.PKCS7
                                    })
                                    using (var transform = decryptor.CreateDecryptor())
                                    {
                                        text = transform.TransformFinalBlock(cipherText, 0, cipherText.Length);
                                    }

                                    // The file is accepted only if the decrypted bytes decode to
                                    // exactly 32 characters. The upload then sends the selected
                                    // file by its path, not the decrypted text.
                                    if (Encoding.UTF8.GetString(text).Length == 32)
                                    {
                                        var upLoadFileResult = QuantizationStatic.GetApi().UpLoadSearchFile(QuantizationStatic.ZALBELIX_TOKEN, openFileDialog.FileName);

                                        if (upLoadFileResult.ErrorNo == 0)
                                        {
                                            MessageBox.Success("压缩文件上传成功!", "提示");
                                        }
                                        else
                                        {
                                            MessageBox.Error("压缩文件上传失败!" + upLoadFileResult.ErrorInfo, "提示");
                                        }
                                        return;
                                    }
                                }
                            }
                            // Reached when the file is empty or the decrypted text is not 32
                            // characters long; both cases get the same wrong-file message.
                            MessageBox.Error("请选择正确的句柄压缩包：TenFactor.7z文件！", "提示");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Also covers file read errors and exceptions thrown by the upload call,
                        // and shows each one as an upload failure.
                        MessageBox.Error("压缩文件上传失败!" + ex.Message, "提示");
                    }
                }
                );
            }
        }

        /// <summary>
        /// 更新策略池。
        /// </summary>
        /// <param name="seconds">延迟秒数。</param>
        private void StartNext(int seconds = 30000)
        {
            // Reschedules the timer to fire once after the given delay in milliseconds; the
            // default 30000 is 30 seconds. Timeout.Infinite as the period prevents repeats, and
            // the ?. operator makes the call do nothing while _Timer is null.
            _Timer?.Change(seconds, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void Refresh()
        {
            // Calls made while a refresh is running are dropped, not queued. IsIdle becomes true
            // again at the end of the task, in the faulted continuation, or in the catch block if
            // Task.Run itself throws.
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;
            try
            {
                Task.Run(() =>
                {
                    IsSelectedAll = false;

                    // The first query fetches the common strategy list with "zh-cn" as its
                    // condition. The second query further down fetches the user's saved
                    // selections.
                    var result = QuantizationStatic.GetApi().TradeTemplateParamsQuery(QuantizationStatic.ZALBELIX_TOKEN, QuantizationStatic.ZALBELIX_THEME_COMMON_STRATEGY, "zh-cn", null, null);

                    // StrategyPool is bound to the view, so clearing and adding go through the UI
                    // thread, while the API calls stay on the background task.
                    Execute.OnUIThread(() => StrategyPool.Clear());
                    if (result.ErrorNo == 0 && result.Result != null && result.Result.zalbelix_common_strategy_list != null)
                    {
                        List<StrategyPoolData> rows = new List<StrategyPoolData>();
                        foreach (var item in result.Result.zalbelix_common_strategy_list)
                        {
                            // In AI mode, entries whose content is the custom-factor marker are
                            // skipped; in custom mode, every other entry is skipped. Each server
                            // entry therefore lands in exactly one of the two views.
                            if (IsAIStrategy && item.content == "自定义因子")
                            {
                                continue;
                            }

                            if (!IsAIStrategy && item.content != "自定义因子")
                            {
                                continue;
                            }

                            var strategyiItem = new StrategyPoolData();
                            strategyiItem.IsChecked = false;
                            strategyiItem.StrategyID = item.id;
                            strategyiItem.StrategyName = item.name;
                            strategyiItem.StrategyIntroduce = item.content;

                            if (item.content == "自定义因子")
                            {
                                strategyiItem.IsCustom = true;
                            }
                            else
                            {
                                strategyiItem.IsCustom = false;
                            }

                            rows.Add(strategyiItem);
                        }
                        // Rows are built off the UI thread and then added in a single UI-thread
                        // call.
                        Execute.OnUIThread(() => rows.ForEach(StrategyPool.Add));
                        InfoPrompt = "";
                    }
                    else
                    {
                        // On a failed query, the pool stays empty and the server's error text
                        // becomes the prompt.
                        InfoPrompt = result.ErrorInfo;
                    }
                    //获取用户已勾选的策略
                    result = QuantizationStatic.GetApi().TradeTemplateParamsQuery(QuantizationStatic.ZALBELIX_TOKEN, QuantizationStatic.ZALBELIX_THEME_USER_STRATEGY, "CUSTOM_TYPE=1", null, null);
                    // Each saved entry is matched to a pool item by comparing its model field with
                    // StrategyID. A match marks that item checked, and saved IDs that are not in
                    // the filtered pool are ignored.
                    if (result.ErrorNo == 0 && result.Result != null && result.Result.zalbelix_factor_params != null)
                    {
                        foreach (var factorItem in result.Result.zalbelix_factor_params)
                        {
                            foreach (var strategyiItem in StrategyPool)
                            {
                                if (factorItem.model == strategyiItem.StrategyID)
                                {
                                    strategyiItem.IsChecked = true;
                                    break;
                                }
                            }
                        }

                        // Select-all is set only when every item is checked and is never cleared
                        // here; the start of the task already reset it. An empty pool leaves isAll
                        // true, which turns select-all on. This check runs only when the second
                        // query succeeds.
                        bool isAll = true;
                        foreach (var strategyiItem in StrategyPool)
                        {
                            if (!strategyiItem.IsChecked)
                            {
                                isAll = false;
                                break;
                            }
                        }

                        if (isAll)
                        {
                            IsSelectedAll = true;
                        }
                    }
                    // Publishes after loading so that listeners receive the restored selection, or
                    // an empty string when nothing matched.
                    StrategyCountStatis();
                    // If the task throws, the OnlyOnFaulted continuation on the next line shows
                    // the base exception message and still sets IsIdle back to true, so later
                    // refreshes are not blocked.
                    IsIdle = true;
                }).ContinueWith(t => { InfoPrompt = t.Exception.GetBaseException().Message; IsIdle = true; }, TaskContinuationOptions.OnlyOnFaulted);
            }
            catch (Exception e)
            {
                // Only failures in starting the task land here; exceptions thrown inside the task
                // go to the continuation instead.
                InfoPrompt = e.Message;
                IsIdle = true;
            }
        }

        /// <summary>
        /// 策略计数统计
        /// </summary>
        private void StrategyCountStatis()
        {
            // Joins the IDs of the checked items in pool order. For example, checked "a" and "c"
            // give "a,c", and no checked items give an empty string.
            string strategyIds = "";

            foreach (var item in StrategyPool)
            {
                if (item.IsChecked)
                {
                    if (strategyIds == "")
                    {
                        strategyIds = item.StrategyID;
                    }
                    else
                    {
                        strategyIds = strategyIds + "," + item.StrategyID;
                    }
                }
            }

            // The pool type follows the mode flag. The message is published on every call, even
            // when the selection has not changed.
            var msg = new ZALBELIXStrategyMessage() { StrategyIds = strategyIds, Type = IsAIStrategy ? ZALBELIXIndexPoolType.AIStrategy: ZALBELIXIndexPoolType.QuaStrategy, GroupId = 168 };
            base.EventAggregator.GetEvent<PubSubEvent<ZALBELIXStrategyMessage>>().Publish(msg);
        }
    }
}
