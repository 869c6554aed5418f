/*
 * Manages a checkable list of strategies shown in a plugin window. On opening it reads a local
 * setting and, possibly, a local file to decide whether built-in strategies are listed and whether
 * the upload action is shown. It then loads the list in the background from two remote queries:
 * one supplies the strategies and the other marks the saved selection. Every selection change is
 * sent out as one comma-joined ID string on the event aggregator under group 168, the same group
 * used by the backtest start message. New, edit and delete actions open modal dialogs or send
 * remote requests, then reload the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.PBOXFAST.Infrastructure;
using LocalSystemConfig = Bribebex.Core.ConfigItem;
using System.IO;
using System.Collections.ObjectModel;
using Bribebex.PTrade.Quantization.HttpRequest;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Windows.Input;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    [Export("KSAIV1StrategyPoolViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KSAIV1StrategyPoolViewModel : Plugin
    {
        public KSAIV1StrategyPoolViewModel()
        {
            // The collection is created once here; later loads clear and refill this same
            // instance, not a new one.
            StrategyPool = new ObservableCollection<StrategyPoolData>();
        }

        public override void OnOpened()
        {
            // GetAddUpLoad must finish first because the background load reads IsAddUpLoad to
            // decide which strategies to list; it runs synchronously, so the order holds.
            GetAddUpLoad();
            ReFresh();
        }

        //定时获取定时器
        private Timer operationTimer1;
        /// <summary>
        /// When false, only custom strategies are listed; GetAddUpLoad sets it before the first
        /// load.
        /// </summary>
        private bool IsAddUpLoad = false;

        /// <summary>
        /// Shows the error text from the last failed load and is set to empty after a successful
        /// strategy query.
        /// </summary>
        public string InfoPrompt
        {
            get { return GetValue(() => InfoPrompt); }
            set { SetValue(() => InfoPrompt, value); }
        }
        /// <summary>
        /// 显示数据
        /// </summary>
        public ObservableCollection<StrategyPoolData> StrategyPool
        {
            get { return GetValue(() => StrategyPool); }
            set { SetValue(() => StrategyPool, value); }
        }
        /// <summary>
        /// Header check box state; IsCheckedChanged and GetFactor keep it true only while every
        /// listed item is checked.
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }

        /// <summary>
        /// Set by GetAddUpLoad; governs whether the upload action is offered.
        /// </summary>
        public bool IsShowUpLoad
        {
            get { return GetValue(() => IsShowUpLoad); }
            set { SetValue(() => IsShowUpLoad, value); }
        }

        /// <summary>
        /// 刷新命令
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                // Each read of a command property builds a new DelegateCommand instance.
                return new DelegateCommand(() => { ReFresh(); });
            }
        }

        /// <summary>
        /// 回测命令
        /// </summary>
        public ICommand BackTestCommand
        {
            get
            {
                return new DelegateCommand(() => { Run_backtest(); });
            }
        }

        /// <summary>
        /// 新建策略命令
        /// </summary>
        public ICommand NewStrategyCommand
        {
            get
            {
                return new DelegateCommand(() => { NewStrategy(); });
            }
        }
        /// <summary>
        /// 勾选命令
        /// </summary>
        public ICommand IsCheckedCommand
        {
            get
            {
                // The bool argument is the new checked state of the item that was toggled.
                return new DelegateCommand<bool>((a) => { IsCheckedChanged(a); });
            }
        }

        public ICommand IsAllCheckedCommand
        {
            get
            {
                return new DelegateCommand<bool>((a) => { IsAllCheckedChanged(a); });
            }
        }
        /// <summary>
        /// 说明命令
        /// </summary>
        public DelegateCommand<StrategyPoolData> ExplainCommand
        {
            get
            {
                return new DelegateCommand<StrategyPoolData>((a) => { ShowExplain(a); });
            }
        }
        /// <summary>
        /// 自定义因子命令
        /// </summary>
        public DelegateCommand<StrategyPoolData> CustomFactorCommand
        {
            get
            {
                return new DelegateCommand<StrategyPoolData>((a) => { CustomFactor(a); });
            }
        }
        /// <summary>
        /// 删除命令
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(() => { Delete(); });
            }
        }

        public ICommand UpLoadCommand
        {
            get
            {
                return new DelegateCommand(() => { UpLoad(); });
            }
        }

        /// <summary>
        /// 刷新
        /// </summary>
        private void ReFresh()
        {
            GetFactor();
        }

        /// <summary>
        /// 回测
        /// </summary>  
        private void Run_backtest()
        {
            // A non-null running backtest ID blocks a second start; the check uses shared static
            // state, not per-window state.
            if (QuantizationStatic.ZALBELIXBackTestId != null)
            {
                MessageBox.Info("当前已有回测任务正在进行，请稍后再试", "提示");
                return;
            }
            // GroupId 168 matches the group used by Publish, so both messages go to the same
            // listeners.
            EventAggregator.GetEvent<PubSubEvent<ZALBELIXBacktestControlMessage>>().Publish(new ZALBELIXBacktestControlMessage { Signal = true, GroupId = 168 });
        }
        /// <summary>
        /// 新建
        /// </summary>
        private void NewStrategy()
        {
            string ID = null;
            // Strategy IDs are single lowercase letters, so at most 26 can exist. The first unused
            // letter is taken: with "a" and "b" in the pool, the ID becomes "c" and the name
            // becomes "策略c".
            for (char i = 'a'; i <= 'z'; i++)
            {
                if (StrategyPool.FirstOrDefault(d => d.StrategyID == i.ToString()) == null)
                {
                    ID = i.ToString();
                    break;
                }
            }
            if (ID == null)
            {
                MessageBox.Error("策略已经达到最大上限", "错误");
                return;
            }
            KSAIV1CustomFactorViewModel view = IoC.Get<KSAIV1CustomFactorViewModel>("KSAIV1CustomFactorViewModel");
            view.IsAdd = true;
            view.IsEnableReName = true;
            view.StrategyID = ID;
            view.StrategyName = "策略" + ID;
            this.WindowManager.ShowDialog(view);
            // ShowDialog blocks until the dialog closes, so the reload sees whatever the dialog
            // saved.
            GetFactor();
        }

        /// <summary>
        /// 勾选
        /// </summary>
        private void IsCheckedChanged(bool a)
        {
            // Listeners get the new selection before the header check box is synced.
            Publish();
            // Unchecking an item always clears the header box. Checking an item sets the header
            // box only when the loop finds no unchecked item; any unchecked item returns early and
            // leaves the header box false.
            if (!a && IsSelectedAll != a)
            {
                IsSelectedAll = a;
            }
            else if (a && IsSelectedAll != a)
            {
                foreach (var item in StrategyPool)
                {
                    if (!item.IsChecked)
                    {
                        return;
                    }
                }
                IsSelectedAll = a;
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        private void IsAllCheckedChanged(bool a)
        {
            // All items are set first and one message is sent afterward, not one message per item.
            foreach (var item in StrategyPool)
            {
                item.IsChecked = a;
            }
            Publish();
        }

        /// <summary>
        /// 说明html化
        /// </summary>
        private void ShowExplain(StrategyPoolData a)
        {
            StrategyMallExplainViewModel view = IoC.Get<StrategyMallExplainViewModel>("StrategyMallExplainViewModel");
            view.StrategyIntroduce = a.StrategyIntroduce;
            this.WindowManager.ShowDialog(view);
        }

        private void CustomFactor(StrategyPoolData a)
        {
            KSAIV1CustomFactorViewModel view = IoC.Get<KSAIV1CustomFactorViewModel>("KSAIV1CustomFactorViewModel");
            // Only custom strategies may be renamed; built-in ones open the same dialog with
            // renaming disabled.
            if (a.IsCustom)
            {
                view.IsEnableReName = true;
            }
            else
            {
                view.IsEnableReName = false;
            }
            view.IsAdd = false;
            view.StrategyID = a.StrategyID;
            view.StrategyName = a.StrategyName;
            this.WindowManager.ShowDialog(view);
            // The list reloads only when the dialog reports a name change.
            if (view.IsNameChanged)
            {
                GetFactor();
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        private void Delete()
        {
            // The name is inverted: this stays true until a checked item is found, so true means
            // nothing is checked.
            bool HasChecked = true;
            foreach (var item in StrategyPool)
            {
                if (item.IsChecked)
                {
                    HasChecked = false;
                    // A single checked built-in strategy cancels the whole delete before any
                    // request is sent.
                    if (!item.IsCustom)
                    {
                        MessageBox.Info("不能删除系统策略", "提示");
                        return;
                    }
                }
            }
            if (HasChecked)
            {
                MessageBox.Info("请勾选自定义策略", "提示");
                return;
            }
            if (MessageBox.Confirm("确定删除选择的自定义策略吗？", "确认") == MessageBoxResult.No)
            {
                return;
            }
            string Message = "";
            // One delete request is sent per checked item, keyed by its StrategyID. A failure does
            // not stop the loop; Message holds only the ErrorInfo of the last failed request.
            foreach (var item in StrategyPool)
            {
                if (item.IsChecked)
                {
                    IList<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
                    pairs.Add(new KeyValuePair<string, string>("dt", "delete"));
                    pairs.Add(new KeyValuePair<string, string>("kid", "zalbelix"));
                    pairs.Add(new KeyValuePair<string, string>("model", item.StrategyID));
                    QuantizationApiResult result = QuantizationStatic.GetApi().TradeTemplateParamsAdd("zalbelix", "basewebtrade", pairs);
                    if (result.ErrorNo != 0)
                    {
                        Message = result.ErrorInfo;
                    }
                }
            }
            if (Message!="")
            {
                MessageBox.Error(Message, "错误");
            }
            // Reloads whether or not any request failed, so the list shows what the server still
            // holds.
            GetFactor();
        }
        /// <summary>
        /// 上传
        /// </summary>
        private void UpLoad()
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog();
                fileDialog.Multiselect = false;
                fileDialog.Title = "请选择文件";
                // The filter only matches that exact file name, and the SafeFileName check below
                // enforces it again.
                fileDialog.Filter = "自选股文件|ksaiupload.txt";
                if (fileDialog.ShowDialog() == true)
                {
                    if (fileDialog.SafeFileName!= "ksaiupload.txt")
                    {
                        MessageBox.Error("文件必须命名为ksaiupload.txt", "错误");
                        return;
                    }
                    using (StreamReader rdFile = new StreamReader(fileDialog.FileName, System.Text.Encoding.Default))
                    {
                        string strValues = rdFile.ReadToEnd();
                        rdFile.Close();
                        // Empty content is reported with the same file-name message used for a bad
                        // file.
                        if (strValues==null || strValues=="")
                        {
                            MessageBox.Error("文件必须命名为ksaiupload.txt", "错误");
                            return;
                        }
                        string KEY_64 = "<AES_KEY_PLACEHOLDER>";
                        // The file text must be Base64. Bad Base64, or a decrypt padding error,
                        // throws and lands in the catch as an upload failure.
                        byte[] data = Convert.FromBase64String(strValues);
                        byte[] key = Encoding.UTF8.GetBytes(KEY_64);
                        {
                            var rm = new RijndaelManaged()
                            {
                                Key = key,
                                Mode = CipherMode.ECB,
                                Padding = PaddingMode.PKCS7
                            };
                            var cTransform = rm.CreateDecryptor();
                            byte[] resultArray = cTransform.TransformFinalBlock(data, 0, data.Length);

                            // The file is accepted only when its decrypted text is exactly 32
                            // characters. The file uploaded is the chosen file, still in its
                            // encrypted form, not the decrypted text.
                            if (Encoding.UTF8.GetString(resultArray).Length== 32)
                            {
                                QuantizationApiResult result = QuantizationStatic.GetApi().UpLoadSearchFile("searchfile", fileDialog.FileName);
                                if (result.ErrorNo == 0)
                                {
                                    MessageBox.Success("文件上传成功","成功");
                                }
                                else
                                {
                                    MessageBox.Error("上传失败" + result.ErrorInfo, "错误");
                                }
                                
                                return;
                            }                            
                        }   
                    }
                    // Reached when the decrypted text is not 32 characters; it reuses the
                    // file-name message.
                    MessageBox.Error("文件必须命名为ksaiupload.txt", "错误");
                    return;
                }
            }
            catch(Exception ex)
            {
                MessageBox.Error("上传失败" + ex.Message, "错误");
            }
            
        }
               
        /// <summary>
        /// 启动请求定时器
        /// </summary>
        private void StartOperationTimer(int interval = 30 * 1000)
        {
            if (operationTimer1 != null) operationTimer1.Change(interval, Timeout.Infinite);
        }
        private void GetFactor()
        {
            // IsIdle acts as a re-entry guard: a refresh requested while a load is running is
            // ignored, not queued.
            if (!IsIdle)
            {
                return;
            }
            IsIdle = false;
            try
            {
                // The remote queries run off the UI thread. Changes to the bound collection are
                // marshalled with Execute.OnUIThread, while the other property setters run on the
                // worker thread.
                Task.Run(() =>
                {
                    try
                    {
                    IsSelectedAll = false;
                    QuantizationApiResult<TradeTemplateInfo> result = QuantizationStatic.GetApi().TradeTemplateParamsQuery("zalbelix", "guest", "0030318");
                    // The list is cleared even when the query failed, so a failed load leaves an
                    // empty list with InfoPrompt holding the error.
                    Execute.OnUIThread(() => StrategyPool.Clear());
                    if (result.ErrorNo == 0 && result.Result != null && result.Result.zalbelix_common_strategy_list != null)
                    {
                        foreach (var item in result.Result.zalbelix_common_strategy_list)
                        {
                            StrategyPoolData strategyPoolData = new StrategyPoolData();
                            strategyPoolData.IsChecked = false;
                            strategyPoolData.StrategyID = item.id;
                            strategyPoolData.StrategyName = item.name;
                            strategyPoolData.StrategyIntroduce = item.content;
                            // An item counts as custom only when its content text equals "自定义因子"
                            // exactly; any other text marks it as built-in.
                            if (item.content == "自定义因子")
                            {
                                strategyPoolData.IsCustom = true;
                            }
                            else
                            {
                                strategyPoolData.IsCustom = false;
                            }
                            // Built-in strategies are listed only when IsAddUpLoad is true; custom
                            // ones are always listed.
                            if (strategyPoolData.IsCustom|| IsAddUpLoad)
                            {
                                Execute.OnUIThread(() => StrategyPool.Add(strategyPoolData));
                            }
                        }
                        InfoPrompt = "";
                    }
                    else
                    {
                        InfoPrompt = result.ErrorInfo;
                    }
                    // The second query returns saved parameters whose model field is matched
                    // against StrategyID to restore the previous selection. Saved models with no
                    // matching listed item are skipped.
                    result = QuantizationStatic.GetApi().TradeTemplateParamsQuery("zalbelix", "MySaveParams", "aima");
                    if (result.ErrorNo == 0 && result.Result != null && result.Result.zalbelix_factor_params != null)
                    {
                        foreach (var item in result.Result.zalbelix_factor_params)
                        {
                            foreach (var item2 in StrategyPool)
                            {
                                if (item.model == item2.StrategyID)
                                {
                                    item2.IsChecked = true;
                                    break;
                                }
                            }
                        }
                        // With an empty list the loop never runs, so IsAllCheck stays true and the
                        // header box becomes checked.
                        bool IsAllCheck = true;
                        foreach (var item3 in StrategyPool)
                        {
                            if (!item3.IsChecked)
                            {
                                IsAllCheck = false;
                                break;
                            }
                        }
                        if (IsAllCheck)
                        {
                            IsSelectedAll = true;
                        }
                    }
                    // Sends the restored selection so listeners match the reloaded list.
                    Publish();
                    IsIdle = true;
                    }
                    catch (Exception ex)
                    {
                        InfoPrompt = ex.Message;
                        // Resetting IsIdle in the catch keeps a failed load from blocking every
                        // later refresh.
                        IsIdle = true;
                    }
                });
            }
            catch (Exception ex)
            {
                InfoPrompt = ex.Message;
                IsIdle = true;
            }
        }

        /// <summary>
        /// 发布
        /// </summary>
        private void Publish()
        {
            // Builds the message from checked items in list order: with "a" and "c" checked, Id is
            // "a,c"; with none checked, an empty string is sent.
            string Id = "";
            foreach (var item in StrategyPool)
            {
                if (item.IsChecked)
                {
                    if (Id == "")
                    {
                        Id = item.StrategyID;
                    }
                    else
                    {
                        Id = Id + "," + item.StrategyID;
                    }
                }
            }
            EventAggregator.GetEvent<PubSubEvent<ZALBELIXStrategyMessage>>().Publish(new ZALBELIXStrategyMessage { StrategyIds = Id, GroupId = 168 });            
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetAddUpLoad()
        {
            try
            {
                // Both flags start false, so a failure in the steps below leaves built-ins and
                // upload hidden.
                IsAddUpLoad = false;
                IsShowUpLoad = false;
                LocalSystemConfig hashDataConfiger = Global.SystemConfig.GetItem("hash_data");
                // A missing "hash_data" setting, or any value other than "126", turns on both the
                // full list and the upload action and skips the file check.
                if (hashDataConfiger == null || hashDataConfiger.Value != "126")
                {
                    IsAddUpLoad = true;
                    IsShowUpLoad = true;
                    return;
                }
                // With the setting equal to "126", upload stays hidden, and built-ins are listed
                // only if a valid file sits in the application's base directory.
                string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ksaiupload.txt");
                if (System.IO.File.Exists(path))
                {
                    using (StreamReader rdFile = new StreamReader(path, System.Text.Encoding.Default))
                    {
                        string strValues = rdFile.ReadToEnd();
                        rdFile.Close();
                        if (strValues == null || strValues == "")
                        {
                            return;
                        }
                        string KEY_64 = "<AES_KEY_PLACEHOLDER>";
                        byte[] data = Convert.FromBase64String(strValues);
                        byte[] key = Encoding.UTF8.GetBytes(KEY_64);
                        {
                            var rm = new RijndaelManaged()
                            {
                                Key = key,
                                Mode = CipherMode.ECB,
                                Padding = PaddingMode.PKCS7
                            };
                            var cTransform = rm.CreateDecryptor();
                            byte[] resultArray = cTransform.TransformFinalBlock(data, 0, data.Length);
                            string messeage = Encoding.UTF8.GetString(resultArray);
                            // The decrypted text must be 32 characters long, and its characters at
                            // indices 12 to 15 must read "0548". Any other content leaves
                            // IsAddUpLoad false.
                            if (messeage.Length == 32 && messeage.Substring(12,4)== "0548")
                            {
                                IsAddUpLoad = true;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
