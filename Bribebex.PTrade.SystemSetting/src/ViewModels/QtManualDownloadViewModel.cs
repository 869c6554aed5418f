/*
 * Drives a manual download of quantitative data from a settings dialog. The user picks one of two
 * data types and a year or day range, and the begin command checks the server before running
 * either the quote chain or the finance download on a pool thread. The quote chain runs quote,
 * base and trend steps in order and stops when the step reads Cancel between them. One
 * DownloadService instance holds the shared progress, log and QtDownloadStep state. That step
 * decides whether the dialog may validate, close or reset, and a finished run sets it to Complete.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// 量化数据手动下载
    /// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[Export("QtManualDownloadViewModel", typeof(IConfigPlugin))]
	public class QtManualDownloadViewModel : QtDownloadBase
	{
        /// <summary>
        /// 下载类型
        /// </summary>
        public ObservableCollection<ConfigItem> DataTypeInfos { get { return GetValue(() => DataTypeInfos); } set { SetValue(() => DataTypeInfos, value); } }
        /// <summary>
        /// 当前下载类型
        /// </summary>
        public ConfigItem DataTypeInfo { get { return GetValue(() => DataTypeInfo); } set { SetValue(() => DataTypeInfo, value,() => { Reset(); }); } }
        /// <summary>
        /// 起始年
        /// </summary>
        public DateTime BeginYear { get { return GetValue(() => BeginYear); } set { SetValue(() => BeginYear, value); } }
        /// <summary>
        /// 结束年
        /// </summary>
        public DateTime EndYear { get { return GetValue(() => EndYear); } set { SetValue(() => EndYear, value); } }
        /// <summary>
        /// 截止日
        /// </summary>
        public DateTime BeginDate { get { return GetValue(() => BeginDate); } set { SetValue(() => BeginDate, value); } }
        /// <summary>
        /// 结束日
        /// </summary>
        public DateTime EndDate { get { return GetValue(() => EndDate); } set { SetValue(() => EndDate, value); } }
        /// <summary>
        /// 数据服务
        /// </summary>
        public QtDownloadService DownloadService { get { return GetValue(() => DownloadService); } set { SetValue(() => DownloadService, value); } }

        /// <summary>
        /// Both the base and the service are built with true; what that flag selects is decided in
        /// those classes. The service is created here, so the step checks in Validate, CanClose and
        /// Reset have an object to read before OnOpened fills the lists.
        /// </summary>
        public QtManualDownloadViewModel() : base(true)
		{
            DownloadService = new QtDownloadService(true);
		}

        public override void OnOpened()
        {
            base.OnOpened();

            // Filling the choices here rather than in the constructor sets the type and ranges
            // from the current date when the view opens.
            InitDataTypeInfos();
        }

        /// <summary>
        /// Returns true only while no download is running, meaning the step is None, Cancel or
        /// Complete; any other step shows a warning and blocks.
        /// </summary>
        public override bool Validate()
        {
            if (DownloadService.QtDownloadStep == QtDownloadStep.None || DownloadService.QtDownloadStep == QtDownloadStep.Cancel ||
                        DownloadService.QtDownloadStep == QtDownloadStep.Complete)
            {
                return true;
            }

            MessageBox.Warn("提示", "下载正在进行中，请先结束下载");

            return false;
        }

        /// <summary>
        /// Uses the same three-state test as Validate, so closing is refused with the same warning
        /// while a run is active.
        /// </summary>
        public override bool CanClose()
        {
            if (DownloadService.QtDownloadStep == QtDownloadStep.None || DownloadService.QtDownloadStep == QtDownloadStep.Cancel ||
                        DownloadService.QtDownloadStep == QtDownloadStep.Complete)
            {
                return true;
            }

            MessageBox.Warn("提示", "下载正在进行中，请先结束下载");

            return false;
        }

        /// <summary>
        /// Each read of the property builds a new command. The server check runs first, and an
        /// error reply shows its message with nothing downloaded. The key of the selected item
        /// picks the branch, and a key other than the two set in InitDataTypeInfos does nothing.
        /// </summary>
        public ICommand BeginDownloadCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                           {
                               Reply reply = DownloadService.QtServerVaild();
                               if (reply.HasError)
                               {
                                   MessageBox.Error(reply.ErrorInfo, "提示");
                                   return;
                               }

                               if (DataTypeInfo.Key == "solar_factor")
                               {
                                   await DownloadKlineManual();
                               }
                               else if (DataTypeInfo.Key == "day_trade")
                               {
                                   await DownloadIndex();
                               }
                           });
            }
        }

        public ICommand EndDownloadCommand
		{
            get
            {
                return new DelegateCommand(() =>
                           {
                               // Stopping is signalled only by setting the step to Cancel;
                               // the running download reads this step between stages and returns
                               // early.
                               DownloadService.QtDownloadStep = QtDownloadStep.Cancel;
                           });
            }
		}

        /// <summary>
        /// The log dialog is handed the service's LogPlugin, so it shows the log that the current
        /// run writes and that Reset and each new run clear.
        /// </summary>
        public ICommand ShowDownloadLogCommand
        {
            get
            {
                return new DelegateCommand(() =>
                           {
                               IPlugin plugin = IoC.Get<IPlugin>("QtDownloadLogViewModel");
                               plugin.UpdateParam(DownloadService.LogPlugin);

                               WindowManager.ShowDialog(plugin, null, true, false);
                           });
            }
        }

        private void InitDataTypeInfos()
        {
            // These keys must match the strings tested in BeginDownloadCommand; the names are the
            // text the user sees.
            List<ConfigItem> configItems = new List<ConfigItem>
            {
                new ConfigItem { Key = "solar_factor", Name = "行情类数据下载" },
                new ConfigItem { Key = "day_trade", Name = "财务类数据下载" },
            };

            DataTypeInfos = new ObservableCollection<ConfigItem>(configItems);

            // This assignment goes through the DataTypeInfo setter, which calls Reset, so progress
            // and log are cleared when no run is active.
            DataTypeInfo = DataTypeInfos[0];           

            // The defaults give a one-year span for the quote download and a one-day span for the
            // finance download, both ending now.
            BeginYear = DateTime.Now.AddYears(-1);
            EndYear = DateTime.Now;
            BeginDate = DateTime.Now.AddDays(-1);
            EndDate = DateTime.Now;
        }

        /// <summary>
        /// 手动下载行情数据
        /// </summary>
        private async Task DownloadKlineManual()
        {
            // Only the year parts are compared, so any dates within the same calendar year pass.
            if (BeginYear.Year > EndYear.Year)
            {
                MessageBox.Error("起始年不能大于结束年", "提示");
                return;
            }

            // ValidateInput also stores the chosen markets, codes and kline types in the Saving
            // properties that the quote step reads, so it must run before Task.Run.
            if (!ValidateInput())
                return;

            DownloadService.LogPlugin.Clear();          
            // The step is set back to None before the run so a Cancel left over from an
            // earlier stop does not end the new run at its first check.
            DownloadService.QtDownloadStep = QtDownloadStep.None;

            // The work runs on a pool thread, and the awaited task ends when all steps finish or a
            // Cancel check returns early.
            await Task.Run(async () =>
            {
                List<int> years = GetYears(); //获取年份列表

                await DownloadService.OnQuoteDownload(SavingMarketInfos, SavingCodeInfos, SavingKlineInfos, years);

                if (DownloadService.QtDownloadStep == QtDownloadStep.Cancel)
                {
                    return;
                }

                //下载基础数据
                await DownloadService.OnBaseDownload();

                // Same check after the base data step, so the trend step only runs when both
                // earlier steps have not ended in Cancel.
                if (DownloadService.QtDownloadStep == QtDownloadStep.Cancel)
                {
                    return;
                }

                // The trend range is widened to whole years and ends today when the end year is
                // the current year. For example, a begin year of 2020 and an end year of 2022,
                // viewed in a later year, give 20200101 to 20221231.
                DateTime beginDate = new DateTime(BeginYear.Year, 1, 1);
                DateTime endDate = DateTime.Today.Year == EndYear.Year ? DateTime.Today : new DateTime(EndYear.Year, 12, 31);

                // Each date becomes a yyyyMMdd integer, so 1 January 2020 becomes 20200101.
                await DownloadService.OnTrendDownload(int.Parse(beginDate.ToString("yyyyMMdd")), int.Parse(endDate.ToString("yyyyMMdd")));

                // Complete marks the run as over, which lets Validate, CanClose and Reset pass
                // again.
                DownloadService.QtDownloadStep = QtDownloadStep.Complete;

            });
        }
        //下载财务数据
        private async Task DownloadIndex()
        {
            // The dates are compared with their time of day, not only by calendar day.
            if (BeginDate > EndDate)
            {
                MessageBox.Error("截止日不能大于结束日", "提示");
                return;
            }

            // Fractional days count here. The defaults of yesterday and now give about 1 day, and
            // any span over 365 days, even by part of a day, is rejected.
            if ((EndDate - BeginDate).TotalDays > 365)
            {
                MessageBox.Error("查询时间段不能大于1年", "提示");
                return;
            }
            DownloadService.LogPlugin.Clear();
            // As in the quote path, setting the step to None clears a leftover Cancel before the
            // run.
            DownloadService.QtDownloadStep = QtDownloadStep.None;

            await Task.Run(async () =>
            {
                // Unlike the quote chain, the finance download is a single step with no Cancel
                // check after it, and Complete is set when it returns.
                await DownloadService.OnFinanceDownload(int.Parse(BeginDate.ToString("yyyyMMdd")), int.Parse(EndDate.ToString("yyyyMMdd")));

                DownloadService.QtDownloadStep = QtDownloadStep.Complete;
            });
        }
        /// <summary>
		/// 重置
		/// </summary>
		private void Reset()
		{
            // While a run is active, changing the data type leaves progress, log and step
            // untouched, so the running download keeps its state.
            if (DownloadService.QtDownloadStep == QtDownloadStep.None || DownloadService.QtDownloadStep == QtDownloadStep.Cancel ||
                        DownloadService.QtDownloadStep == QtDownloadStep.Complete)
			{
                DownloadService.DownloadProgress = 0;
                DownloadService.LogPlugin.Clear();    
                DownloadService.QtDownloadStep = QtDownloadStep.None;
			}
		}

        /// <summary>
        /// 检查输入项
        /// </summary>
        /// <returns></returns>
        private bool ValidateInput()
        {
            // Assigning these properties here makes them the inputs to the next quote download,
            // even when the validation below fails.
            SavingMarketInfos = GetCheckedMarkets();
            SavingCodeInfos = GetUserDefineCodes();
            // Markets count as chosen by list size, but user codes count only when checked; either
            // one is enough.
            if (SavingMarketInfos.Count == 0 && SavingCodeInfos.Count(a => a.IsChecked) == 0)
            {
                MessageBox.Error("请先选择市场或自行选择证券代码", "提示");
                return false;
            }

            SavingKlineInfos = GetCheckedKlineTypes();
            if (SavingKlineInfos.Count == 0)
            {
                MessageBox.Error("请先选择至少一种K线类型", "提示");
                return false;
            }

            return true;
        }
        /// <summary>
        /// 获取年份列表
        /// </summary>
        private List<int> GetYears()
        {
            List<int> years = new List<int>();
            // Both ends are inclusive, so 2021 to 2023 gives 2021, 2022 and 2023. A later start
            // year would give an empty list, but DownloadKlineManual rejects that case before this
            // runs.
            for (int i = BeginYear.Year; i <= EndYear.Year; i++)
            {
                years.Add(i);
            }
            return years;
        }
	}
}
