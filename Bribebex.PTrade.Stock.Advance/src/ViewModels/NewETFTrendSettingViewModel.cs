/*
 * Holds the editable ETF trend trade settings for a dialog, copied from an
 * ETFTrendTradeSettingInfo at construction: withdraw time, the trade-day check and the begin/end
 * window. The monitor part (flag, ETF list, monitor type, trigger operator and value) is filled
 * only when the ETFTrendMonitor.Enable setting read from SettingService is true; otherwise those
 * lists are never initialized. SaveCommand validates the time window, then sets DialogResult and
 * closes, and the caller reads the properties back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Exported to MEF as an IPlugin; NonShared gives each import its own instance.
    /// </summary>
    [Export("NewETFTrendSettingViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewETFTrendSettingViewModel : Plugin
    {
        /// <summary>
        /// Unlike the other properties this is a plain auto-property, so setting it raises no
        /// change notification; OnSave sets it just before TryClose.
        /// </summary>
        public bool? DialogResult { get; set; }

        public int AutoWithdrawTime
        {
            get { return GetValue(() => AutoWithdrawTime); }
            set { SetValue(() => AutoWithdrawTime, value); }
        }

        public bool IsCheckETFTradeDay
        {
            get { return GetValue(() => IsCheckETFTradeDay); }
            set { SetValue(() => IsCheckETFTradeDay, value); }
    }

        public int BeginTime
        {
            get { return GetValue(() => BeginTime); }
            set { SetValue(() => BeginTime, value); }
        }

        public int EndTime
        {
            get { return GetValue(() => EndTime); }
            set { SetValue(() => EndTime, value); }
        }
        
        public bool IsEnableMonitor
        {
            get { return GetValue(() => IsEnableMonitor); }
            set { SetValue(() => IsEnableMonitor, value); }
        }

        public bool IsMonitor
        {
            get { return GetValue(() => IsMonitor); }
            set { SetValue(() => IsMonitor, value); }
        }

        public ObservableCollection<ETFCodeQryResponse> ETFCodeInfos
        {
            get { return GetValue(() => ETFCodeInfos); }
            set { SetValue(() => ETFCodeInfos, value); }
        }

        public ETFCodeQryResponse SelectedETFCodeInfo
        {
            get { return GetValue(() => SelectedETFCodeInfo); }
            set { SetValue(() => SelectedETFCodeInfo, value); }
        }

        public ObservableCollection<ConfigItem> MonitorTypes
        {
            get { return GetValue(() => MonitorTypes); }
            set { SetValue(() => MonitorTypes, value); }
        }

        public ConfigItem SelectedMonitorType
        {
            get { return GetValue(() => SelectedMonitorType); }
            set { SetValue(() => SelectedMonitorType, value); }
        }

        public ObservableCollection<TriggerOperator> TriggerOperatorTypes
        {
            get { return GetValue(() => TriggerOperatorTypes); }
            set { SetValue(() => TriggerOperatorTypes, value); }
        }

        public TriggerOperator SelectedTriggerOperator
        {
            get { return GetValue(() => SelectedTriggerOperator); }
            set { SetValue(() => SelectedTriggerOperator, value); }
        }

        public double MonitorValue
        {
            get { return GetValue(() => MonitorValue); }
            set { SetValue(() => MonitorValue, value); }
        }

        #region [ public Constructor(s) ]
        /// <summary>
        /// settingInfo must be non-null, since its fields are read directly before any helper runs.
        /// </summary>
        public NewETFTrendSettingViewModel(ETFTrendTradeSettingInfo settingInfo, Dictionary<ETFTrendCodeKey, ETFTrendETFCodeInfo> allETFCodesSource)
        {
            this.AutoWithdrawTime = settingInfo.AutoWithdrawTime;
            this.IsCheckETFTradeDay = settingInfo.IsCheckETFTradeDay;
            this.BeginTime = settingInfo.BeginTime;
            this.EndTime = settingInfo.EndTime;
            // The feature switch is read once per instance, so changing the setting later does not
            // affect an open dialog.
            IsEnableMonitor = SettingService.Read<bool>("Bribebex.PTrade.Stock.Advance.ETFTrendMonitor.Enable");
            if (IsEnableMonitor)
            {
                this.IsMonitor = settingInfo.IsMonitor;
                // Each Init helper builds its option list first and then selects the entry
                // matching the stored setting.
                this.InitETFCodeInfos(settingInfo, allETFCodesSource);
                this.InitMonitorType(settingInfo);
                this.InitTriggerOperatorType(settingInfo);
                this.MonitorValue = settingInfo.MonitorValue;
            }
        }
        #endregion

        #region [ public Command(s) ]
        public DelegateCommand SaveCommand
        {
            get
            {
                // A new command wrapping OnSave is created on every get.
                return new DelegateCommand(OnSave);
            }
        }
        #endregion

        #region [ public Method(s) ]
        public void OnSave()
        {
            // Begin and end are compared as plain integers, and equal values are rejected too. For
            // example, BeginTime 10 and EndTime 10 show the warning that the close time must be
            // later than the open time, and the dialog stays open with DialogResult unchanged.
            if (BeginTime >= EndTime)
            {
                MessageBox.Warn("收盘时间必须大于开盘时间");
                return;
            }
            // DialogResult is set before TryClose so the caller sees true once the dialog closes.
            this.DialogResult = true;
            this.TryClose();
        }
        #endregion

        #region [ private Method(s) ]
        private void InitETFCodeInfos(ETFTrendTradeSettingInfo settingInfo, Dictionary<ETFTrendCodeKey, ETFTrendETFCodeInfo> allETFCodesSource)
        {
            if (allETFCodesSource != null && allETFCodesSource.Count > 0)
            {
                List<ETFCodeQryResponse> Source = new List<ETFCodeQryResponse>();
                foreach (var k in allETFCodesSource.Keys.ToArray())
                {
                    // Only code, name and exchange type are copied; the selection match below
                    // needs code and exchange type together.
                    ETFCodeQryResponse codeInfo = new ETFCodeQryResponse()
                    {
                        FundCode = allETFCodesSource[k].FundCode,
                        ETFName = allETFCodesSource[k].CodeName,
                        ExchangeType = allETFCodesSource[k].ExchangeType
                    };
                    Source.Add(codeInfo);
                }
                ETFCodeInfos = new ObservableCollection<ETFCodeQryResponse>(Source);
                // Without a stored monitored ETF the first row is preselected; the list is
                // non-empty in this branch, so First cannot throw.
                if(settingInfo == null || string.IsNullOrEmpty(settingInfo.MonitorETFCode) || string.IsNullOrEmpty(settingInfo.MonitorETFExchangeType))
                {
                    this.SelectedETFCodeInfo = ETFCodeInfos.First();
                }
                else
                {
                    // If the stored code and exchange pair is not in the list, the selection
                    // becomes null rather than falling back to the first row.
                    this.SelectedETFCodeInfo = ETFCodeInfos
                        .FirstOrDefault(e => e.FundCode == settingInfo.MonitorETFCode && e.ExchangeType == settingInfo.MonitorETFExchangeType);
                }
            }
            else
            {
                // An empty source leaves SelectedETFCodeInfo unassigned.
                ETFCodeInfos = new ObservableCollection<ETFCodeQryResponse>();
            }
        }

        private void InitMonitorType(ETFTrendTradeSettingInfo settingInfo)
        {
            // Two fixed choices: Key is what gets matched against settingInfo.MonitorTypeKey, and
            // Value is the display text.
            this.MonitorTypes = new ObservableCollection<ConfigItem>
            {
                new ConfigItem{ Key = "IOPV", Value = "基金份额参考净值" },
                new ConfigItem{ Key = "Premium", Value = "参考净值的Premium" }
            };
            if (settingInfo == null || string.IsNullOrEmpty(settingInfo.MonitorTypeKey))
            {
                SelectedMonitorType = MonitorTypes.First();
            }
            else
            {
                // An unknown stored key leaves SelectedMonitorType null.
                this.SelectedMonitorType = MonitorTypes.FirstOrDefault(m => m.Key == settingInfo.MonitorTypeKey);
            }
        }

        private void InitTriggerOperatorType(ETFTrendTradeSettingInfo settingInfo)
        {
            // Five fixed operators; with no settingInfo the first one, Less, is chosen.
            this.TriggerOperatorTypes = new ObservableCollection<TriggerOperator>
            {
                TriggerOperator.Less,
                TriggerOperator.LessOrEqual,
                TriggerOperator.More,
                TriggerOperator.MoreOrEqual,
                TriggerOperator.Equal
            };
            if (settingInfo == null)
            {
                SelectedTriggerOperator = TriggerOperatorTypes.First();
            }
            else
            {
                // A stored operator missing from this list yields default(TriggerOperator) from
                // FirstOrDefault.
                this.SelectedTriggerOperator = TriggerOperatorTypes.FirstOrDefault(t => t == settingInfo.MonitorTriggerOperator);
            }
        }
        #endregion
    }
}
