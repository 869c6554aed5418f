/*
 * Edits the automatic download settings on top of QtDownloadBase, whose read and save run first.
 * ReadConfig loads the on/off flag and time of day from a JSON file under the fund account's
 * folder, and it reads the allowed download window from SettingService. Validate requires the
 * chosen time to lie in that window. When downloading is on, Validate also requires a market or a
 * checked custom code, plus a K-line period. SaveConfig writes the JSON file back and announces
 * the change with a ConfigChangedMessage.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    [Export("QtAutoDownloadViewModel", typeof(IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QtAutoDownloadViewModel : QtDownloadBase
    {
        public bool IsEnableDownload
        {
            get => GetValue(() => IsEnableDownload);
            set => SetValue(() => IsEnableDownload, value);
        }

        public DateTime DownloadTime
        {
            get => GetValue(() => DownloadTime);
            set => SetValue(() => DownloadTime, value);
        }

        public string EnableDownloadRange
        {
            get => GetValue(() => EnableDownloadRange);
            set => SetValue(() => EnableDownloadRange, value);
        }

        public QtAutoDownloadViewModel():base(false){ }

        public override void ReadConfig()
        {
            base.ReadConfig();

            bool isEnableDownload = false;
            // These defaults are used when no JSON file loads: downloading is off and the time is
            // 15:30:00.
            string downloadTime = "15:30:00";

            //读取自动下载参数
            var autoDownloadPram = DataHelper.LoadUserJsonData<QuantizationAutoDownloadPram>($@"Data\{SecuUser.FundAccount}\QtDownload\AutoDownload/AutoDownloadPram.json");
            if (autoDownloadPram != null)
            {
                isEnableDownload = autoDownloadPram.IsEnableDownload;
                downloadTime = autoDownloadPram.AutoDownloadTime;
            }
            IsEnableDownload = isEnableDownload;
            DownloadTime = Convert.ToDateTime(downloadTime);

            EnableDownloadRange = SettingService.Read<string>($"{Constant.QT_DOWNLOAD_SETTING}/AutoDownload/EnableDownloadRange");
            // A missing range, or one without '-', falls back to 15:30:00-17:30:00, so
            // IsEnableDownloadTime always has two parts to parse.
            if (string.IsNullOrEmpty(EnableDownloadRange)||!EnableDownloadRange.Contains('-'))
            {
                EnableDownloadRange= "15:30:00-17:30:00";
            }
        }
        //验证
        public override bool Validate()
        {
            // This check runs even when downloading is off, so a time outside the window blocks
            // saving either way.
            if (!IsEnableDownloadTime())
            {
                MessageBox.Error("自动下载时间不能在可下载时间段范围", "配置错误");
                return false;
            }

            //准备数据
            SavingMarketInfos = GetCheckedMarkets();
            SavingCodeInfos = GetUserDefineCodes();
            SavingKlineInfos = GetCheckedKlineTypes();
            // With no market checked, at least one custom code must be checked, and either one is
            // enough. Both this check and the K-line check apply only when downloading is on.
            if (IsEnableDownload && SavingMarketInfos.Count == 0)
            {
                if (SavingCodeInfos.Count(c=>c.IsChecked)==0)
                {
                    MessageBox.Error("请选择市场下载范围或给出自定义下载品种！", "配置错误");
                    return false;
                }
            }
            if (IsEnableDownload && SavingKlineInfos.Count == 0)
            {
                MessageBox.Error("请选择k线下载周期！", "配置错误");
                return false;
            }
            return true;
        }
        //保存
        public override void SaveConfig()
        {
            base.SaveConfig();

            var uploadPram = new QuantizationAutoDownloadPram
            {
                IsEnableDownload = IsEnableDownload,
                AutoDownloadTime = DownloadTime.ToString("HH:mm:ss"),
            };
            // Written to the same per-account path that ReadConfig loads, with the time kept as
            // 24-hour HH:mm:ss.
            DataHelper.SaveUserJsonData<QuantizationAutoDownloadPram>($@"Data\{SecuUser.FundAccount}\QtDownload\AutoDownload/AutoDownloadPram.json", uploadPram);

            EventAggregator.GetEvent<PubSubEvent<ConfigChangedMessage>>().Publish(new ConfigChangedMessage
            {
                ConfigName = $"{Constant.QT_DOWNLOAD_SETTING}/AutoDownload",
            });
        }
        //时间段判断
        private bool IsEnableDownloadTime()
        {
            try
            {
                // A window whose end comes before its start wraps past midnight: for
                // 22:00:00-02:00:00, 23:00 and 01:00 pass and 12:00 fails. Otherwise the start is
                // included and the end excluded, so with 15:30:00-17:30:00, 15:30 passes and 17:30
                // fails. A part that TimeSpan.Parse rejects, or a missing part, is logged and
                // counts as outside the window.
                var ranges = EnableDownloadRange.Split('-');
                TimeSpan start = TimeSpan.Parse(ranges[0]);
                TimeSpan end = TimeSpan.Parse(ranges[1]);
                TimeSpan now = DownloadTime.TimeOfDay;
                if (end < start)
                {
                  return  now >= start || now < end;
                }
                else
                {
                   return  now >= start && now < end;
                }
            }
            catch(Exception exp)
            {
                LogHelper.LogException(exp);
                return false;
            }
           
        }
    }
}
