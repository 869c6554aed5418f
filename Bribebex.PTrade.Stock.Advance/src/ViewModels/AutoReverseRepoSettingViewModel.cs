/*
 * Presents and persists the settings for automatic reverse repo: whether it runs, the repo type, a
 * timed run, percentage and minimum-amount limits, an interest-monitoring window and a list of
 * extra dates. OnOpened loads every value from SettingService through Read. Validate checks the
 * values, and SaveConfig then writes them back through Save and publishes a message so subscribers
 * learn whether the feature is switched on. The extra-date list is one collection held in
 * _AddDateList and shared with the bound AddDateList property; add and delete commands change it
 * in place and then reassign it to the property.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.ViewModels;
using Bribebex.PTrade.Stock.Advance.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using Bribebex.WPF.Core;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// The MEF contract name ties this plugin to its import point, and NonShared gives every import
    /// a fresh instance, so each one starts with an empty date list.
    /// </summary>
    [Export("AutoReverseRepoSettingViewModel", typeof(IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AutoReverseRepoSettingViewModel : ConfigPlugin
    {
        public bool IsSupportRepo
        {
            get { return GetValue(()=> IsSupportRepo); }
            set { SetValue(()=> IsSupportRepo, value); }
        }

        public bool IsCheckedRepoType
        {
            get { return GetValue(() => IsCheckedRepoType); }
            set { SetValue(() => IsCheckedRepoType, value); }
        }

        public bool IsPopWindow
        {
            get { return GetValue(() => IsPopWindow); }
            set { SetValue(() => IsPopWindow, value); }
        }

        public Models.EntrustRepoEnum RepoType
        {
            get { return GetValue(() => RepoType); }
            set { SetValue(() => RepoType, value); }
        }

        public bool IsRepoTime
        {
            get { return GetValue(() => IsRepoTime); }
            set { SetValue(() => IsRepoTime, value); }
        }

        public DateTime RepoTime
        {
            get { return GetValue(() => RepoTime); }
            set { SetValue(() => RepoTime, value); }
        }

        public bool IsMPercent
        {
            get { return GetValue(() => IsMPercent); }
            set { SetValue(() => IsMPercent, value); }
        }

        public double MPercent
        {
            get { return GetValue(() => MPercent); }
            set { SetValue(() => MPercent, value); }
        }

        public bool IsMoneyLimit
        {
            get { return GetValue(() => IsMoneyLimit); }
            set { SetValue(() => IsMoneyLimit, value); }
        }

        public double MoneyLimit
        {
            get { return GetValue(() => MoneyLimit); }
            set { SetValue(() => MoneyLimit, value); }
        }

        public Models.MoneyTypeEnum DefaultMoneyType
        {
            get { return GetValue(() => DefaultMoneyType); }
            set { SetValue(() => DefaultMoneyType, value); }
        }

        public ObservableCollection<string> AddDateList
        {
            get { return GetValue(() => AddDateList); }
            set { SetValue(() => AddDateList, value); }
        }

        public string SelectedInfo
        {
            get { return GetValue(() => SelectedInfo); }
            set { SetValue(() => SelectedInfo, value); }
        }

        public bool IsMonitorInterest
        {
            get { return GetValue(() => IsMonitorInterest); }
            set { SetValue(() => IsMonitorInterest, value); }
        }

        public double ChangePct
        {
            get { return GetValue(() => ChangePct); }
            set { SetValue(() => ChangePct, value); }
        }

        public double DetaPct
        {
            get { return GetValue(() => DetaPct); }
            set { SetValue(() => DetaPct, value); }
        }

        public DateTime MonitorTime
        {
            get { return GetValue(() => MonitorTime); }
            set { SetValue(() => MonitorTime, value); }
        }

        /// <summary>
        /// Backing list for the extra dates. Read fills it, and LoadListBoxData and
        /// DeleteListBoxData change it in place, so AddDateList and this field refer to the same
        /// instance.
        /// </summary>
        ObservableCollection<string> _AddDateList;

        public AutoReverseRepoSettingViewModel()
        {
            _AddDateList = new ObservableCollection<string>();
        }

        public override void OnOpened()
        {
            Read();
        }

        public override void SaveConfig()
        {
            // Persist before publishing, so any subscriber that rereads the settings in response
            // sees the new values.
            Save();
            AutoReverserRepoMessage message = new AutoReverserRepoMessage
            {
                IsStart = this.IsSupportRepo
            };
            EventAggregator.GetEvent<PubSubEvent<AutoReverserRepoMessage>>().Publish(message);
        }
        public override bool Validate()
        {
            // The percentage is checked only while the feature is on and the percentage limit is
            // ticked; zero is rejected here, unlike the amount limit below, where zero passes.
            if (this.IsMPercent && this.IsSupportRepo && (this.MPercent <= 0))
            {
                MessageBox.Error("百分比参数不能为[0],或为负值！", "验证错误");
                return false;
            }
            if (this.IsMoneyLimit && this.IsSupportRepo && this.MoneyLimit < 0)
            {
                MessageBox.Error("最小金额参数不能为负值！", "验证错误");
                return false;
            }
            // The time checks run even when the feature is off, so a leftover time outside trading
            // hours still blocks saving.
            if (this.IsRepoTime)
            {
                if (!TradeHelper.IsInTradeTime(string.Empty, string.Empty, this.RepoTime, this.SecuUser.NodeType))
                {
                    MessageBox.Warn( "逆回购时间选择错误！", "不可用时间");
                    return false;
                }
            }
            if (this.IsMonitorInterest)
            {
                if (!TradeHelper.IsInTradeTime(string.Empty, string.Empty, this.MonitorTime, this.SecuUser.NodeType))
                {
                    MessageBox.Warn("盯盘时间选择错误！", "不可用时间");
                    return false;
                }
                // When both times are enabled the monitoring time must be strictly earlier; equal
                // times, such as 14:00:00 for both, are rejected.
                if (this.IsRepoTime)
                {
                    if (this.MonitorTime >= this.RepoTime)
                    {
                        MessageBox.Warn("盯盘时间必须提前于逆回购时间！", "不可用时间");
                        return false;
                    }
                }
            }
            return true;
        }

        public DelegateCommand AddTimeCommand
        {
            // A new command object is built on each read of the property.
            get
            {
                return new DelegateCommand(this.AddTime);
            }
        }
        public DelegateCommand DeleteTimeCommand
        {
            get
            {
                return new DelegateCommand(this.DeleteTime);
            }
        }
        private void AddTime()
        {
            AddDateViewModel addDateVM = new AddDateViewModel();
            // ShowDialog returns a nullable result, so only an explicit true goes on; a cancelled
            // or closed dialog leaves the list as it is.
            if (this.WindowManager.ShowDialog(addDateVM, null, true, false) != true)
                return;

            // Weekend dates are turned away here, before LoadListBoxData runs its duplicate and
            // distance checks.
            if (addDateVM.AddDate.DayOfWeek == DayOfWeek.Saturday || addDateVM.AddDate.DayOfWeek == DayOfWeek.Sunday)
            {
                MessageBox.Error("逆回购时间错误，请重新选择！", "验证错误");
                return;
            }
            
            // The date is formatted as yyyy-MM-dd because LoadListBoxData parses it back with
            // exactly that pattern.
            string addDate = addDateVM.AddDate.ToString("yyyy-MM-dd");
            AddDateList = LoadListBoxData(addDate);
        }
        private void DeleteTime()
        {
            // If SelectedInfo is null or not in the list, nothing is removed and the list is
            // reassigned unchanged.
            AddDateList = DeleteListBoxData();
        }
        private void Read()
        {
            IsSupportRepo = SettingService.Read<bool>("AutoReverserRepoPlugin.IsRepoSupper");
            IsCheckedRepoType = SettingService.Read<bool>("AutoReverserRepoPlugin.IsSetRepoTime");
            // Enum.Parse throws if the stored text does not name a member of the enum, so a
            // missing or edited setting stops the load at this point.
            RepoType = (Models.EntrustRepoEnum)Enum.Parse(typeof(Models.EntrustRepoEnum), SettingService.Read<string>("AutoReverserRepoPlugin.RepoType"));

            IsRepoTime = SettingService.Read<bool>("AutoReverserRepoPlugin.IsRepoTiming");
            // Times are stored as HH:mm:ss by Save; Convert.ToDateTime on a time-only string gives
            // that time on the current date.
            RepoTime = Convert.ToDateTime(SettingService.Read<string>("AutoReverserRepoPlugin.RepoTiming"));
            IsMPercent = SettingService.Read<bool>("AutoReverserRepoPlugin.IsPercent");
            MPercent = SettingService.Read<double>("AutoReverserRepoPlugin.PercentParameter");

            IsMoneyLimit = SettingService.Read<bool>("AutoReverserRepoPlugin.IsMoneyLimit");
            MoneyLimit = SettingService.Read<double>("AutoReverserRepoPlugin.MoneyLimit");
            DefaultMoneyType = (Models.MoneyTypeEnum)Enum.Parse(typeof(Models.MoneyTypeEnum), SettingService.Read<string>("AutoReverserRepoPlugin.DefaultMoneyType"));
            IsPopWindow = SettingService.Read<bool>("AutoReverserRepoPlugin.IsPopWindow");

            IsMonitorInterest = SettingService.Read<bool>("AutoReverserRepoPlugin.IsMonitorInterest");
            ChangePct = SettingService.Read<double>("AutoReverserRepoPlugin.ChangePct");
            DetaPct = SettingService.Read<double>("AutoReverserRepoPlugin.DetaPct");
            MonitorTime = Convert.ToDateTime(SettingService.Read<string>("AutoReverserRepoPlugin.MonitorTime"));

            // Save writes each date after a ';', so the stored text starts with a separator and
            // Split yields an empty first entry, which this check drops. For example
            // ";2024-05-06;2024-05-08" loads as two dates.
            foreach (var value in SettingService.Read<string>("AutoReverserRepoPlugin.AddListInfo").Split(';'))
            {
                if (value != "")
                {
                    // Entries are added to the existing collection without clearing it first.
                    _AddDateList.Add(value);
                }
            }
            AddDateList = _AddDateList;
        }
        private void Save()
        {
            SettingService.Save("AutoReverserRepoPlugin.IsRepoSupper", this.IsSupportRepo.ToString());
            SettingService.Save("AutoReverserRepoPlugin.IsSetRepoTime", this.IsCheckedRepoType.ToString());
            // The enum value is passed itself rather than its string form, unlike the other
            // settings here.
            SettingService.Save("AutoReverserRepoPlugin.RepoType", this.RepoType);

            SettingService.Save("AutoReverserRepoPlugin.IsRepoTiming", this.IsRepoTime.ToString());
            // Only the time of day is kept; Read puts it back on the current date.
            SettingService.Save("AutoReverserRepoPlugin.RepoTiming", this.RepoTime.ToString("HH:mm:ss"));
            SettingService.Save("AutoReverserRepoPlugin.IsPercent", this.IsMPercent.ToString());
            SettingService.Save("AutoReverserRepoPlugin.PercentParameter", this.MPercent.ToString());

            SettingService.Save("AutoReverserRepoPlugin.IsMoneyLimit", this.IsMoneyLimit.ToString());
            SettingService.Save("AutoReverserRepoPlugin.MoneyLimit", this.MoneyLimit.ToString());
            SettingService.Save("AutoReverserRepoPlugin.DefaultMoneyType", this.DefaultMoneyType.ToString());

            SettingService.Save("AutoReverserRepoPlugin.IsPopWindow", this.IsPopWindow.ToString());
            SettingService.Save("AutoReverserRepoPlugin.IsMonitorInterest", this.IsMonitorInterest.ToString());
            SettingService.Save("AutoReverserRepoPlugin.ChangePct", this.ChangePct.ToString());
            SettingService.Save("AutoReverserRepoPlugin.DetaPct", this.DetaPct.ToString());
            SettingService.Save("AutoReverserRepoPlugin.MonitorTime", this.MonitorTime.ToString("HH:mm:ss"));
            // This local hides the property of the same name; the loop reads the property through
            // this.AddDateList.
            var AddDateList = "";
            foreach (string addDate in this.AddDateList)
            {
                // Every entry is prefixed with ';', so an empty list saves as an empty string and
                // a single date saves as ";yyyy-MM-dd".
                AddDateList = AddDateList + ";" + addDate;
            }
            SettingService.Save("AutoReverserRepoPlugin.AddListInfo", AddDateList);
        }
        public ObservableCollection<string> LoadListBoxData(string item)
        {
            // A date already in the list is ignored without a message, so the list holds no
            // duplicates.
            foreach (var i in _AddDateList)
            {
                if (i == item) return _AddDateList;
            }
            // The parsed date has a midnight time, so comparing it with DateTime.Now treats today
            // as past and rejects it.
            DateTime dateTime1 = DateTime.ParseExact(item, "yyyy-MM-dd", CultureInfo.CurrentCulture);//将时间转换成datetime类型
            DateTime dateTime2 = DateTime.Now;
            int YearCha = dateTime1.Year - dateTime2.Year;
            int MonthCha = dateTime1.Month - dateTime2.Month;
            int DayCha = dateTime1.Day - dateTime2.Day;
            if (DateTime.Compare(dateTime1, dateTime2) < 0)
            {
                MessageBox.Error("逆回购时间错误，请重新选择！", "验证错误");
                return _AddDateList;
            }
            else if ((dateTime1 - dateTime2.Date).TotalDays < 2)
            {
                MessageBox.Error("逆回购时间必须大于2天，请重新选择！", "验证错误");
                return _AddDateList;
            }
            else
            {
                // Accepted dates go to the end of the list, so the list keeps the order in which
                // dates were added, not date order.
                _AddDateList.Add(item);
                return _AddDateList;
            }
        }
        public ObservableCollection<string> DeleteListBoxData()
        {
            // Removes the first entry equal to the selected text.
            _AddDateList.Remove(this.SelectedInfo);
            return _AddDateList;
        }
    }
}
