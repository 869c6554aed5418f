/*
 * Backs a settings dialog for uploading a strategy folder on a schedule, either at an interval or
 * at up to two fixed clock times. OnOpened reads an upload type from system config, then InitData
 * fetches server limits (forbidden time windows and file limits) and loads or seeds the user's
 * stored upload entry into the bound properties. OKClick checks the folder and the fixed times
 * against the forbidden windows parsed into _dicTimes, then SaveConfig writes the properties back
 * and the upload timer is started with UpLoadType. InitData must run before OKClick so that
 * _dicTimes and _update_forbidden_time_limit are filled.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows;
using System.Windows.Input;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using QUABERIX.Engine.QFormula;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using System.IO.Compression;
using System.IO;
using System.Windows.Forms;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// 策略上传配置
    /// </summary>
    [Export("ResearchStrategyUpLoadSettingViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ResearchStrategyUpLoadSettingViewModel : Plugin
    {
        /// <summary>
        /// Forbidden windows as start-to-end pairs of HHmm integers, e.g. "11:30-13:00" becomes key
        /// 1130 with value 1300. Only InitData fills it, and a repeated start time makes Add throw.
        /// </summary>
        private Dictionary<int, int> _dicTimes;
        /// <summary>
        /// Raw server text of the forbidden windows, shown in Tips2 and in the error message; stays
        /// null when the server call fails or returns no result.
        /// </summary>
        private string _update_forbidden_time_limit;

        /// <summary>
        /// The dictionary is created here so that the Count check in OKClick works even when
        /// InitData adds no entries.
        /// </summary>
        public ResearchStrategyUpLoadSettingViewModel()
        {
            _dicTimes = new Dictionary<int, int>();
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // A value of "3" leaves UpLoadType unchanged; any other value is parsed, and
            // non-numeric text throws FormatException.
            ConfigItem vItem = Global.SystemConfig.GetItem(ApplicationDefine.UpLoadType);
            if (vItem != null && vItem.Value != "3")
            {
                UpLoadType = int.Parse(vItem.Value);
            }

            InitData();

            // Each published ResearchStrategyUpLoadMessage runs TimerHandle; because instances are
            // NonShared, every opened dialog subscribes on its own.
            Bribebex.WPF.Core.IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<ResearchStrategyUpLoadMessage>>().Subscribe(TimerHandle);
        }

        #region Command

        public ICommand OKCommand
        {
            get { return new DelegateCommand(OKClick); }
        }

        public ICommand CancelCommand
        {
            get { return new DelegateCommand(CancelClick); }
        }

        public ICommand BrowseCommand
        {
            get { return new DelegateCommand(BrowseClick); }
        }
        #endregion

        #region Command
        private void OKClick()
        {
            // Directory.Exists is used, so FilePath must name a folder; a null or empty path
            // returns false and blocks saving.
            if (!Directory.Exists(this.FilePath))
            {
                MessageBox.Error("文件不存在", "提示");
                return;
            }

            // Windows are checked only in fixed-time mode and only when the server supplied some;
            // a slot is checked only when the user ticked it and it is still enabled.
            if (IsCheckedFixed && _dicTimes.Count > 0)
            {
                if (FixedTimeChecked1 && IsFixedTime1Enabled)
                {
                    DateTime dt1 = this.FixedTime1;

                    // "HHmm" turns 14:05 into "1405" and then 1405, so it compares numerically
                    // with the _dicTimes bounds; both ends count, so with 1130-1300 both 11:30 and
                    // 13:00 are rejected.
                    int time1 = int.Parse(dt1.ToString("HHmm"));

                    foreach (var keyValue in _dicTimes)
                    {
                        if (time1 >= keyValue.Key && time1 <= keyValue.Value)
                        {
                            MessageBox.Error("指定文件上传时间1禁止设置在" + _update_forbidden_time_limit, "提示");
                            return;
                        }
                    }
                }
                // The second slot runs the same check as the first and shows the same message
                // text.
                if (FixedTimeChecked2 && IsFixedTime2Enabled)
                {
                    DateTime dt1 = this.FixedTime2;

                    int time1 = int.Parse(dt1.ToString("HHmm"));

                    foreach (var keyValue in _dicTimes)
                    {
                        if (time1 >= keyValue.Key && time1 <= keyValue.Value)
                        {
                            MessageBox.Error("指定文件上传时间1禁止设置在" + _update_forbidden_time_limit, "提示");
                            return;
                        }
                    }
                }
            }
            // Saving happens only after every check passes, so an early return leaves the stored
            // config untouched; the upload timer is then started with the current UpLoadType.
            SaveConfig();
            //启动定时上传   
            QuantizationStatic.Polling.StartUpUpLoadTimer(UpLoadType);
            MessageBox.Info("保存设置成功", "提示");
        }

        private void CancelClick()
        {
            // Closing here writes nothing back, so property edits made in the dialog are not
            // stored.
            this.TryClose(false);
        }

        private void BrowseClick()
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();//FolderBrowserDialog 控件是用来选择文件夹路径的
            // SelectedPath is assigned only when the user confirms the dialog, so cancelling keeps
            // the current path.
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                FilePath = folderBrowserDialog.SelectedPath;
            folderBrowserDialog.Dispose();
        }
        #endregion

        #region Fun
        /// <summary>
        /// 保存设置
        /// </summary>
        private void SaveConfig()
        {
            // Reuses the stored upload entry, or creates it when absent, so every save writes to
            // the same item.
            ConfigItem vItem = QuantizationStatic.UserConfig?.GetItem(QuantizationStatic.WORKSTRATEGYUPLOAD);
            if (vItem==null)
            {
                vItem = QuantizationStatic.UserConfig?.SetItem(QuantizationStatic.WORKSTRATEGYUPLOAD, null);
            }
            // Flags are stored as string codes: IsWorking and each slot's checked flag use "0" for
            // true and "3" for false, the interval flag uses "0" and "1". InitData reads each back
            // by comparing with "0", so any other value means false.
            vItem[QuantizationStatic.ISWORK].Value = IsWorking ? "0" : "3";
            vItem[QuantizationStatic.FILEPATH].Value = FilePath;
            vItem[QuantizationStatic.ISINTERVAL].Value = IsCheckedInterval ? "0" : "1";
            vItem[QuantizationStatic.INTERVALTIME].Value = IntervalTime.ToString();
            // Only "HH:mm" is stored, without a date; InitData reads it back with
            // Convert.ToDateTime, which gives that clock time on the current day.
            vItem[QuantizationStatic.FIXEDTIME1].Value = FixedTime1.ToString("HH:mm");
            vItem[QuantizationStatic.FIXEDTIME2].Value = FixedTime2.ToString("HH:mm");

            // Each slot's checked flag goes into an attribute of its time node; the upload-date
            // attributes read in InitData are not written here.
            vItem[QuantizationStatic.FIXEDTIME1].SetAttribute(QuantizationStatic.ISFIXEDTIMEENABLED, FixedTimeChecked1 ? "0" : "3");
            vItem[QuantizationStatic.FIXEDTIME2].SetAttribute(QuantizationStatic.ISFIXEDTIMEENABLED, FixedTimeChecked2 ? "0" : "3");
            QuantizationStatic.UserConfigSave();
        }

        /// <summary>
        /// 读取配置文件
        /// </summary>
        private void InitData()
        {
            // Local date text, replaced by the server's datetime when the call succeeds; a slot
            // whose stored upload date equals this value is disabled below.
            string _NowTime = DateTime.Now.ToString(QuantizationStatic.DATETIME_FORMAT);

            // On a nonzero ErrorNo or a null Result the defaults stay: local date, null window
            // text, a file limit of 0 and a count of 0.
            var vResult = QuantizationStatic.GetApi().GetUpLoadStrategySetting();
            int iUpLoadStrategyCount = 0;
            int file_limit = 0;
            if (vResult.ErrorNo == 0 && vResult.Result != null)
            {
                _NowTime = vResult.Result.datetime;
                _update_forbidden_time_limit = vResult.Result.update_forbidden_time_limit;
                file_limit = vResult.Result.update_file_limit;
                iUpLoadStrategyCount = vResult.Result.update_file_num_limit;
                if (!string.IsNullOrEmpty(_update_forbidden_time_limit))
                {
                    // Windows are ';'-separated "HH:mm-HH:mm" pairs; colons are stripped, so
                    // "09:25-09:30" gives 925 to 930. A part without exactly one '-', such as the
                    // empty piece after a trailing ';', is skipped, and non-numeric text makes
                    // int.Parse throw.
                    string[] arr = _update_forbidden_time_limit.Split(';');
                    foreach (var vitem in arr)
                    {
                        string[] time = vitem.Split('-');
                        if (time.Length == 2)
                        {
                            string strTime1 = time[0].Replace(":", "");
                            string strTime2 = time[1].Replace(":", "");
                            _dicTimes.Add(int.Parse(strTime1), int.Parse(strTime2));
                        }
                    }
                }
            }
            
            // A count of zero or less falls back to the system config value, and to 10 when that
            // entry is absent.
            if (iUpLoadStrategyCount <= 0)
            {
                var result = Global.SystemConfig.GetItem(ApplicationDefine.UpLoadStrategyCount);
                if (result != null)
                {
                    iUpLoadStrategyCount = int.Parse(result.Value);
                } else {
                    iUpLoadStrategyCount = 10;
                }
            }
            
            // Both tips are filled from resource templates; when the server call failed,
            // file_limit shows as 0 and the window text is null.
            Tips1 = string.Format(Bribebex.PTrade.Quantization.Resource.Resource1.MsgUploadLimitCount, iUpLoadStrategyCount, file_limit);
            Tips2 = string.Format(Bribebex.PTrade.Quantization.Resource.Resource1.TimeRange, _update_forbidden_time_limit);

            // A stored entry is loaded as it is; without one, defaults are set and saved at once
            // so the next opening takes this branch.
            ConfigItem vItem = QuantizationStatic.UserConfig?.GetItem(QuantizationStatic.WORKSTRATEGYUPLOAD);
            if (vItem != null)
            {
                IsWorking = vItem[QuantizationStatic.ISWORK].Value == "0";
                FilePath = vItem[QuantizationStatic.FILEPATH].Value;
                // UpLoadType 1 shows only interval mode and 2 only fixed mode; any other value
                // shows both and restores the saved choice, with fixed mode always the opposite of
                // interval.
                if (this.UpLoadType == 1)
                {
                    IsIntervalShow = true;
                    IsCheckedInterval = true;
                    IsCheckedFixed = false;
                    IsFixedShow = false;
                }
                else if (this.UpLoadType == 2)
                {
                    IsIntervalShow = false;
                    IsCheckedInterval = false;
                    IsCheckedFixed = true;
                    IsFixedShow = true;
                }
                else
                {
                    IsIntervalShow = true;
                    IsFixedShow = true;
                    IsCheckedInterval = vItem[QuantizationStatic.ISINTERVAL].Value == "0";
                    IsCheckedFixed = !IsCheckedInterval;
                }
                // Values written by SaveConfig parse back here; the two times become today's date
                // at the saved clock time.
                IntervalTime = Convert.ToInt32(vItem[QuantizationStatic.INTERVALTIME].Value);
                FixedTime1 = Convert.ToDateTime(vItem[QuantizationStatic.FIXEDTIME1].Value);
                FixedTime2 = Convert.ToDateTime(vItem[QuantizationStatic.FIXEDTIME2].Value);
                FixedTimeChecked1 = vItem[QuantizationStatic.FIXEDTIME1].GetAttribute(QuantizationStatic.ISFIXEDTIMEENABLED) == "0";
                FixedTimeChecked2 = vItem[QuantizationStatic.FIXEDTIME2].GetAttribute(QuantizationStatic.ISFIXEDTIMEENABLED) == "0";

                // A slot is disabled when its stored upload-date attribute equals the date text,
                // which also makes OKClick skip its window check.
                IsFixedTime1Enabled = vItem[QuantizationStatic.FIXEDTIME1].GetAttribute(QuantizationStatic.UPLOADDATE1) != _NowTime;
                IsFixedTime2Enabled = vItem[QuantizationStatic.FIXEDTIME2].GetAttribute(QuantizationStatic.UPLOADDATE2) != _NowTime;
            }
            else
            {
                FilePath = "";
                IsWorking = false;
                if (this.UpLoadType == 1)
                {
                    IsIntervalShow = true;
                    IsCheckedInterval = true;
                    IsCheckedFixed = false;
                    IsFixedShow = false;
                }
                else if (this.UpLoadType == 2)
                {
                    IsIntervalShow = false;
                    IsCheckedInterval = false;
                    IsCheckedFixed = true;
                    IsFixedShow = true;
                }
                else
                {
                    IsIntervalShow = true;
                    IsCheckedInterval = true;
                    IsCheckedFixed = false;
                    IsFixedShow = true;
                }
                // Defaults are an interval of 60 and both slots ticked at 15:30 and 15:35;
                // SaveConfig stores them with "0" codes.
                IntervalTime = 60;
                FixedTimeChecked1 = true;
                FixedTime1 = Convert.ToDateTime("15:30");
                IsFixedTime1Enabled = true;

                FixedTimeChecked2 = true;
                FixedTime2 = Convert.ToDateTime("15:35");
                IsFixedTime2Enabled = true;

                SaveConfig();
            }
        }
        #endregion


        #region property
        /// <summary>
        /// 保存配置设置
        /// </summary>
        public bool IsWorking
        {
            get { return GetValue(() => IsWorking); }
            set { SetValue(() => IsWorking, value); }
        }

        /// <summary>
        /// 是否是按时间间隔上传
        /// </summary>
        public bool IsCheckedInterval
        {
            get { return GetValue(() => IsCheckedInterval); }
            set { SetValue(() => IsCheckedInterval, value); }
        }
        /// <summary>
        /// 是否按固定时间上传
        /// </summary>
        public bool IsCheckedFixed
        {
            get { return GetValue(() => IsCheckedFixed); }
            set { SetValue(() => IsCheckedFixed, value); }
        }
        /// <summary>
        /// 上传文件路径
        /// </summary>
        public string FilePath
        {
            get { return GetValue(() => FilePath); }
            set { SetValue(() => FilePath, value); }
        }

        /// <summary>
        /// 间隔时间
        /// </summary>
        public int IntervalTime
        {
            get { return GetValue(() => IntervalTime); }
            set { SetValue(() => IntervalTime, value); }
        }

        /// <summary>
        /// 时间1是否可用
        /// </summary>
        public bool IsFixedTime1Enabled
        {
            get { return GetValue(() => IsFixedTime1Enabled); }
            set { SetValue(() => IsFixedTime1Enabled, value); }
        }

        /// <summary>
        /// 时间1是否启用
        /// </summary>
        public bool FixedTimeChecked1
        {
            get { return GetValue(() => FixedTimeChecked1); }
            set { SetValue(() => FixedTimeChecked1, value); }
        }
        /// <summary>
        /// 时间1设置
        /// </summary>
        public DateTime FixedTime1
        {
            get { return GetValue(() => FixedTime1); }
            set { SetValue(() => FixedTime1, value); }
        }

        /// <summary>
        /// 时间2是否可用
        /// </summary>
        public bool IsFixedTime2Enabled
        {
            get { return GetValue(() => IsFixedTime2Enabled); }
            set { SetValue(() => IsFixedTime2Enabled, value); }
        }
        /// <summary>
        /// 时间2是否启用
        /// </summary>
        public bool FixedTimeChecked2
        {
            get { return GetValue(() => FixedTimeChecked2); }
            set { SetValue(() => FixedTimeChecked2, value); }
        }

        /// <summary>
        /// 时间2设置
        /// </summary>
        public DateTime FixedTime2
        {
            get { return GetValue(() => FixedTime2); }
            set { SetValue(() => FixedTime2, value); }
        }

        /// <summary>
        /// 设置时间间隔
        /// </summary>
        public bool IsIntervalShow
        {
            get { return GetValue(() => IsIntervalShow); }
            set { SetValue(() => IsIntervalShow, value); }
        }
        /// <summary>
        /// 设置固定时间
        /// </summary>
        public bool IsFixedShow
        {
            get { return GetValue(() => IsFixedShow); }
            set { SetValue(() => IsFixedShow, value); }
        }

        /// <summary>
        /// Set only from system config in OnOpened; InitData uses it to pick which modes show, and
        /// OKClick passes it to the upload timer.
        /// </summary>
        public int UpLoadType
        {
            get { return GetValue(() => UpLoadType); }
            set { SetValue(() => UpLoadType, value); }
        }

        /// <summary>
        /// 提示1
        /// </summary>
        public string Tips1
        {
            get { return GetValue(() => Tips1); }
            set { SetValue(() => Tips1, value); }
        }
        /// <summary>
        /// 提示2
        /// </summary>
        public string Tips2
        {
            get { return GetValue(() => Tips2); }
            set { SetValue(() => Tips2, value); }
        }
        #endregion

        /// <summary>
        /// The message contents are ignored; each message moves only FixedTime1 forward one minute,
        /// and the change is stored only when OKClick runs SaveConfig.
        /// </summary>
        private void TimerHandle(ResearchStrategyUpLoadMessage obj)
        {
            FixedTime1 = FixedTime1.AddMinutes(1);
        }
    }
}
