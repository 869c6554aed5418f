/*
 * Holds the user's chosen sound file paths for six trading events (order placed or failed, cancel
 * succeeded or failed, order push, deal push) as bindable properties of a configuration plugin.
 * OnOpened fills all six from SettingService, SelectFileCommand and ClearFileCommand change one
 * path picked by a string key, and SaveConfig writes all six back under the same Constant keys.
 * Edits live only in the view model until SaveConfig runs.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using Microsoft.Win32;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// MEF exports this under a named contract as an IConfigPlugin, and NonShared gives every
    /// import its own instance, so path edits are not shared between settings windows.
    /// </summary>
    [Export("StockSoundSettingViewModel", typeof(IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StockSoundSettingViewModel : ConfigPlugin
    {
        #region 绑定属性

        /// <summary>
        /// 委托成功音
        /// </summary>
        public string EntrustSuccessPath
        {
            // Each path is kept by the base class through GetValue and SetValue, keyed by the
            // property expression, so the property needs no backing field of its own.
            get { return GetValue(() => EntrustSuccessPath); }
            set { SetValue(() => EntrustSuccessPath, value); }
        }
        /// <summary>
        /// 委托失败音
        /// </summary>
        public string EntrustFailPath
        {
            get { return GetValue(() => EntrustFailPath); }
            set { SetValue(() => EntrustFailPath, value); }
        }
        /// <summary>
        /// 撤单成功音
        /// </summary>
        public string CancelOrderSuccessPath
        {
            get { return GetValue(() => CancelOrderSuccessPath); }
            set { SetValue(() => CancelOrderSuccessPath, value); }
        }
        /// <summary>
        /// 撤单失败音
        /// </summary>
        public string CancelOrderFailPath
        {
            get { return GetValue(() => CancelOrderFailPath); }
            set { SetValue(() => CancelOrderFailPath, value); }
        }
        /// <summary>
        /// 委托推送
        /// </summary>
        public string EntrustPushPath
        {
            get { return GetValue(() => EntrustPushPath); }
            set { SetValue(() => EntrustPushPath, value); }
        }
        /// <summary>
        /// 成交推送
        /// </summary>
        public string DealPushPath
        {
            get { return GetValue(() => DealPushPath); }
            set { SetValue(() => DealPushPath, value); }
        }
        #endregion

        #region 绑定命令

        /// <summary>
        /// 选择文件地址命令
        /// </summary>
        public DelegateCommand<string> SelectFileCommand
        {
            get
            {
                // The getter builds a new command on every read, so the command holds no state and
                // each call works only on the current property values.
                return new DelegateCommand<string>(p =>
                {
                    string filePath = string.Empty;
                    OpenFileDialog fileDialog = new OpenFileDialog();
                    // Only .mp3 and .wav files are offered; the text before the bar is the label
                    // and the part after it is the pattern list.
                    fileDialog.Filter = "音频文件(*.mp3;*.wav)|*.mp3;*.wav";
                    // ShowDialog returns a nullable bool, so both false and null count as a
                    // cancel, and the method returns without touching any path.
                    if (fileDialog.ShowDialog() == true)
                    {
                        filePath = fileDialog.FileName;
                    }
                    else
                    {
                        return;
                    }

                    // The command parameter picks the target path; for example "cancelFail" stores
                    // the chosen file in CancelOrderFailPath. A null or unknown key falls to
                    // default, and the chosen file is dropped.
                    switch (p)
                    {
                        case "success":
                            EntrustSuccessPath = filePath;
                            break;
                        case "fail":
                            EntrustFailPath = filePath;
                            break;
                        case "cancelSuccess":
                            CancelOrderSuccessPath = filePath;
                            break;
                        case "cancelFail":
                            CancelOrderFailPath = filePath;
                            break;
                        case "entrustPush":
                            EntrustPushPath = filePath;
                            break;
                        case "dealPush":
                            DealPushPath = filePath;
                            break;
                        default:
                            break;
                    }
                });
            }
        }
        /// <summary>
        /// 清空文件地址命令
        /// </summary>
        public DelegateCommand<string> ClearFileCommand
        {
            get
            {
                return new DelegateCommand<string>(p =>
                {
                    // Uses the same keys as SelectFileCommand. A cleared path is set to an empty
                    // string rather than null, so SaveConfig stores an empty string for it.
                    switch (p)
                    {
                        case "success":
                            EntrustSuccessPath = string.Empty;
                            break;
                        case "fail":
                            EntrustFailPath = string.Empty;
                            break;
                        case "cancelSuccess":
                            CancelOrderSuccessPath = string.Empty;
                            break;
                        case "cancelFail":
                            CancelOrderFailPath = string.Empty;
                            break;
                        case "entrustPush":
                            EntrustPushPath = string.Empty;
                            break;
                        case "dealPush":
                            DealPushPath = string.Empty;
                            break;
                        default:
                            break;
                    }
                });
            }
        }
        #endregion

        #region 成员方法
        /// <summary>
        /// Reads all six paths from the stored settings, which replaces any unsaved edits held by
        /// this instance.
        /// </summary>
        public override void OnOpened()
        {
            this.EntrustSuccessPath = SettingService.Read<string>(Constant.ENTRUST_SUCCESS_SOUND);
            this.EntrustFailPath = SettingService.Read<string>(Constant.ENTRUST_FAIL_SOUND);
            this.CancelOrderSuccessPath = SettingService.Read<string>(Constant.CANCEL_ORDER_SUCCESS_SOUND);
            this.CancelOrderFailPath = SettingService.Read<string>(Constant.CANCEL_ORDER_FAIL_SOUND);
            this.EntrustPushPath = SettingService.Read<string>(Constant.ENTRUST_PUSH_SOUND);
            this.DealPushPath = SettingService.Read<string>(Constant.DEAL_PUSH_SOUND);
        }

        /// <summary>
        /// Writes all six paths each time, changed or not, under the same keys OnOpened reads, so
        /// the next open shows exactly what was saved here.
        /// </summary>
        public override void SaveConfig()
        {
            SettingService.Save(Constant.ENTRUST_SUCCESS_SOUND, this.EntrustSuccessPath);
            SettingService.Save(Constant.ENTRUST_FAIL_SOUND, this.EntrustFailPath);
            SettingService.Save(Constant.CANCEL_ORDER_SUCCESS_SOUND, this.CancelOrderSuccessPath);
            SettingService.Save(Constant.CANCEL_ORDER_FAIL_SOUND, this.CancelOrderFailPath);
            SettingService.Save(Constant.ENTRUST_PUSH_SOUND, this.EntrustPushPath);
            SettingService.Save(Constant.DEAL_PUSH_SOUND, this.DealPushPath);
        }
        #endregion
    }
}
