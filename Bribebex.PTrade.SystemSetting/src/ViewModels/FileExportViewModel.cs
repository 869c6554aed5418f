/*
 * Backs a settings page for timed and daily file exports. On open, it makes sure a Config folder
 * exists. InitData then reads the global export settings from SettingService, and one
 * FileExportInfo per export kind, into ExportInfos. Credit, broker and swap entries are added only
 * when the account qualifies. Users edit the entries through bindings and pick folders with
 * SetFilePathCommand, and Validate checks the enabled entries and the start/stop window. On save,
 * Report writes every field back by looking up each kind in ExportInfos, and Save merges the
 * user's FileExport section into the system template and writes it to a per-account XML file.
 */
using System;
using System.Linq;
using Bribebex.Core;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core.Model;
using Bribebex.PTrade.SystemSetting.Models;
using Bribebex.PTrade.Core;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using System.IO;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.SystemSetting.ViewModels
{
    /// <summary>
    /// Exported to MEF under the "FileExportViewModel" contract as an IConfigPlugin. NonShared
    /// means each import gets a new instance, so ExportInfos is never shared between pages.
    /// </summary>
    [Export("FileExportViewModel", typeof(IConfigPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FileExportViewModel : ConfigPlugin
    {
        /// <summary>
        /// This is a relative path, so it resolves against the process working directory and not
        /// against the executable's folder.
        /// </summary>
        private string ConfigPath = "Config";

        /// <summary>
        /// 串场集合
        /// </summary>
        public ObservableCollection<FileExportInfo> ExportInfos { get { return GetValue(() => ExportInfos); } set { SetValue(() => ExportInfos, value); } }
        /// <summary>
        /// 串场实体
        /// </summary>
        public FileExportInfo ExportInfo { get { return GetValue(() => ExportInfo); } set { SetValue(() => ExportInfo, value); } }
        /// <summary>
        /// 当前串场文件类型
        /// </summary>
        public ExportTypeEnum CurrentExportType { get { return GetValue(() => CurrentExportType); } set { SetValue(() => CurrentExportType, value); } }
        /// <summary>
        /// 控制展示产品种类
        /// </summary>
        public bool IsShowContractTypeEnum { get { return GetValue(() => IsShowContractTypeEnum); } set { SetValue(() => IsShowContractTypeEnum, value); } }
        /// <summary>
        /// 当前产品种类
        /// </summary>
        public ContractTypeEnum CurrContractTypeEnum { get { return GetValue(() => CurrContractTypeEnum); } set { SetValue(() => CurrContractTypeEnum, value); } }
        /// <summary>
        /// 交易市场
        /// </summary>
        public ExchangeTypeEnum CurrExchangeTypeEnum { get { return GetValue(() => CurrExchangeTypeEnum); } set { SetValue(() => CurrExchangeTypeEnum, value); } }
        /// <summary>
        /// 启动时间
        /// </summary>
        public DateTime StartTime { get { return GetValue(() => StartTime); } set { SetValue(() => StartTime, value); } }
        /// <summary>
        /// 停止时间
        /// </summary>
        public DateTime StopTime { get { return GetValue(() => StopTime); } set { SetValue(() => StopTime, value); } }
        /// <summary>
        /// 本次运行是否生成盘前接口数据
        /// </summary>
        public bool IsIncCreatePush { get { return GetValue(() => IsIncCreatePush); } set { SetValue(() => IsIncCreatePush, value); } }
        /// <summary>
        /// 是否定时
        /// </summary>
        public bool IsTimer
        {
            // IsTimer logs only through the callback passed to SetValue, so the log line is
            // written only when SetValue runs that callback.
            get { return GetValue(() => IsTimer); }
            // InitData assigns IsTimer through this setter when it loads the stored flag. So
            // opening the page can also produce one of these log lines whenever SetValue runs the
            // callback for that assignment.
            set
            {
                // The log entry records whether timed export was turned on or off. Treat it as
                // part of the audit trail when changing how IsTimer is set.
                SetValue(() => IsTimer, value, () =>
                {
                    // The lambda captures the incoming value, not the stored property. The message
                    // therefore reflects the value being set, even if SetValue runs the callback
                    // after it stores the value.
                    if (value)
                        LogHelper.LogInfo("开启定时自动生成文件功能", "日志");
                    else
                        LogHelper.LogInfo("关闭定时自动生成文件功能", "日志");
                });
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public FileExportViewModel()
        {
            // The collection is created here so that Validate and Report never meet a null list.
            // It is filled only when the page opens.
            ExportInfos = new ObservableCollection<FileExportInfo>();
            // The product-type selector is shown only for P_SWAP swap nodes. When there is no swap
            // user, the flag keeps its default value.
            if (Global.SwapUser != null && Global.SwapUser.SwapNodeType == SwapNodeType.P_SWAP)
                IsShowContractTypeEnum = true;
        }

        /// <summary>
        /// 页面打开事件
        /// </summary>
        public override void OnOpened()
        {
            // The Config folder is created before InitData runs. Failures are logged and not
            // rethrown, so opening the page still goes on to load the settings.
            CreateFolder();
            // InitData only adds entries to ExportInfos and never clears it. The collection starts
            // empty because the constructor creates it.
            InitData();
        }

        /// <summary>
        /// 页面保存事件
        /// </summary>
        public override void SaveConfig()
        {
            // Report runs before Save. Report writes the Version marker and the per-export values,
            // and only then does Save copy the user's FileExport items into the account file.
            Report();
            // Report stores Version first and then looks up each kind with First(). If one of
            // those lookups throws, Save never runs and the per-account XML file keeps its
            // previous contents.
            Save();
        }

        /// <summary>
        /// 页面打开校验事件
        /// </summary>
        /// <returns></returns>
        public override bool Validate()
        {
            // Only entries with IsExport set are checked. A disabled entry may keep a short
            // interval or a missing path without blocking the save.
            foreach (var exp in ExportInfos)
            {
                // The first failing entry shows a message and returns false. Later entries are not
                // checked until that one is corrected.
                if (exp.IsExport)
                {
                    //定时间隔不能小于最小间隔
                    if (exp.ExportType == "2" && exp.Interval < exp.IntervalMin)
                    {
                        // GetDescription supplies the display name of the export kind, and
                        // IntervalMin fills the second placeholder. For example, a timed entry
                        // with Interval 3 and IntervalMin 5 shows a message ending in 5秒 and stops
                        // the check here.
                        MessageBox.Info(string.Format("{0}定时间隔不能小于{1}秒", exp.FileExportType.GetDescription(), exp.IntervalMin), "提示");
                        // Returning false at this point also skips the StartTime/StopTime check
                        // for this call.
                        return false;
                    }
                    //判断文件路径是否合理
                    if (!Directory.Exists(exp.ExportPath))
                    {
                        // Directory.Exists returns false for a null or empty path, so an enabled
                        // entry with no folder chosen fails here. Daily entries with ExportType
                        // "1" have no interval, so this is the only check they get.
                        MessageBox.Info(string.Format("{0}时间点的导出路径不存在", exp.FileExportType.GetDescription()), "提示");
                        // Same early exit as the interval check: the remaining entries and the
                        // time window wait for the next call.
                        return false;
                    }
                }
            }
            // The start/stop window is checked even when no export is enabled. Equal times are
            // rejected as well as reversed ones.
            if (StartTime >= StopTime)
            {
                // The comparison uses the whole DateTime, including the date part parsed from the
                // stored strings, not just the time of day. For example, a 15:00 start with a
                // 09:00 stop on the same date is rejected.
                MessageBox.Info("启动时间不能晚于或等于停止时间！", "提示");
                return false;
            }
            // Reached only when every enabled timed entry meets its minimum interval, every
            // enabled entry has an existing folder, and the start is strictly before the stop.
            return true;
        }

        /// <summary>
        /// 选择文件路径命令
        /// </summary>
        public DelegateCommand SetFilePathCommand
        {
            // Each read of this property returns a distinct DelegateCommand instance. The
            // command's only shared state is the current ExportInfo, which it reads at the moment
            // the dialog returns.
            get
            {
                // A new command object is built on every get. The chosen path goes to whichever
                // entry is selected in ExportInfo when the dialog closes.
                return new DelegateCommand(() =>
                {
                    // The using block disposes the dialog once ShowDialog returns, whether the
                    // user confirmed or cancelled.
                    using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                    {
                    // No SelectedPath is set before showing the dialog, so it does not open on the
                    // entry's current ExportPath.
                    dialog.Description = "请选择路径";
                    // If the dialog is cancelled, the existing path stays as it was.
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        // ExportInfo must refer to an entry when OK is pressed, because the path
                        // is written through it. The chosen folder is checked for existence only
                        // later, in Validate.
                        ExportInfo.ExportPath = dialog.SelectedPath;
                    }
                    }
                });
            }
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        private void CreateFolder()
        {
            // Any failure here is logged and swallowed, so a missing Config folder does not stop
            // the page from opening.
            try
            {
                // CreateDirectory also succeeds on a folder that already exists. The check only
                // skips the call when the folder is already there.
                if (!Directory.Exists(ConfigPath))
                {
                    // Because ConfigPath is relative, a working directory of C:\App gives
                    // C:\App\Config here.
                    Directory.CreateDirectory(ConfigPath);
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogException(ex);
            }
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            // This multiplier converts stored intervals for settings written before the Version
            // marker existed. A FileExport section with no Version gives 60, so a stored 5 becomes
            // 300. Report writes Version, so the next load uses 1 and the value is not multiplied
            // again.
            int multiple = 60;
            //判断版本
            if (Global.UserConfig.GetItem("Version") != null)
                multiple = 1;
            else if (Global.UserConfig.GetItem("FileExport") == null)
                multiple = 1;
            else
                multiple = 60;
            //对当前串场文件类项初始化
            CurrentExportType = (ExportTypeEnum)Enum.Parse(typeof(ExportTypeEnum), SettingService.Read<string>("CurrentExportType"));
            //启动时间初始化
            StartTime = Convert.ToDateTime(SettingService.Read<string>("StartTime"));
            //停止时间初始化
            StopTime = Convert.ToDateTime(SettingService.Read<string>("StopTime"));
            //是否定时初始化
            this.IsTimer = SettingService.Read<bool>("IsTimer");
            //今日是否生成盘前接口数据
            IsIncCreatePush = SettingService.Read<bool>("IsIncCreatePush");
            //对当前产品种类初始化
            CurrContractTypeEnum = (ContractTypeEnum)Enum.Parse(typeof(ContractTypeEnum), SettingService.Read<string>("CurrContractTypeEnum"));
            //对交易市场初始化
            CurrExchangeTypeEnum = (ExchangeTypeEnum)Enum.Parse(typeof(ExchangeTypeEnum), SettingService.Read<string>("CurrExchangeTypeEnum"));

            #region 委托初始化
            // From here on, each entry added must have a matching lookup in Report under the same
            // condition. Report uses First(), which throws if the entry is missing.
            ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("EntrustInterval"))
            {
                FileExportType = FileExportType.Entrust,
                IsExport = SettingService.Read<bool>("IsEntrustExport"),
                ExportPath = SettingService.Read<string>("EntrustExportPath"),
                Interval = SettingService.Read<int>("EntrustInterval") * multiple,
                Prefix = SettingService.Read<string>("EntrustPrefix"),
                ExportType = "2"
            });
            #endregion

            #region 成交初始化
            // The FileExportInfo constructor receives the raw stored interval, while the Interval
            // property receives the scaled one. For DealInterval 10 read without a Version marker,
            // the constructor gets 10 and Interval becomes 600.
            ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("DealInterval"))
            {
                FileExportType = FileExportType.Deal,
                IsExport = SettingService.Read<bool>("IsDealExport"),
                ExportPath = SettingService.Read<string>("DealExportPath"),
                Interval = SettingService.Read<int>("DealInterval") * multiple,
                Prefix = SettingService.Read<string>("DealPrefix"),
                ExportType = "2"
            });
            #endregion

            #region 持仓初始化
            // Position, Capital and CapitalFlow repeat the Entrust pattern. Their keys are
            // IsXExport, XExportPath, XInterval and XPrefix with X as the kind name, and Report
            // saves them under the same keys.
            ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("PositionInterval"))
            {
                FileExportType = FileExportType.Position,
                IsExport = SettingService.Read<bool>("IsPositionExport"),
                ExportPath = SettingService.Read<string>("PositionExportPath"),
                Interval = SettingService.Read<int>("PositionInterval") * multiple,
                Prefix = SettingService.Read<string>("PositionPrefix"),
                ExportType = "2"
            });
            #endregion

            #region 资金初始化
            // Report saves CapitalInterval as a string through ToString, while CapitalFlowInterval
            // below is saved as an int. InitData reads both back with Read<int>.
            ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("CapitalInterval"))
            {
                FileExportType = FileExportType.Capital,
                IsExport = SettingService.Read<bool>("IsCapitalExport"),
                ExportPath = SettingService.Read<string>("CapitalExportPath"),
                Interval = SettingService.Read<int>("CapitalInterval") * multiple,
                Prefix = SettingService.Read<string>("CapitalPrefix"),
                ExportType = "2"
            });
            #endregion

            #region 资金流水初始化
            // CapitalFlow is the last of the five interval entries that go through multiple. The
            // Contract, Finance, CompactFlow, swap and algo intervals further down are used as
            // stored.
            ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("CapitalFlowInterval"))
            {
                FileExportType = FileExportType.CapitalFlow,
                IsExport = SettingService.Read<bool>("IsCapitalFlowExport"),
                ExportPath = SettingService.Read<string>("CapitalFlowExportPath"),
                Interval = SettingService.Read<int>("CapitalFlowInterval") * multiple,
                Prefix = SettingService.Read<string>("CapitalFlowPrefix"),
                ExportType = "2"
            });
            #endregion

            #region 配发配号初始化
            // This is a daily export. ExportType "1" uses ExportTime and no interval, and the
            // entry is built with the parameterless constructor.
            ExportInfos.Add(new FileExportInfo()
            {
                FileExportType = FileExportType.Purchase,
                IsExport = SettingService.Read<bool>("IsPurchaseExport"),
                ExportPath = SettingService.Read<string>("PurchaseExportPath"),
                ExportTime = Convert.ToDateTime(SettingService.Read<string>("PurchaseExportTime")),
                Prefix = SettingService.Read<string>("PurchasePrefix"),
                ExportType = "1"
            });
            #endregion

            #region 融资类首次加载需要隐藏部分核心功能
            // The credit entries are added only for accounts with credit rights. Report checks the
            // same flag before it looks them up.
            if (Global.HasCreditRight)
            {
                #region 合约初始化
                // ContractInterval is not multiplied. A stored 5 therefore loads as 5 whether or
                // not Version exists, while Entrust under the same conditions could load as 300.
                ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("ContractInterval"))
                {
                    FileExportType = FileExportType.Contract,
                    IsExport = SettingService.Read<bool>("IsContractExport"),
                    ExportPath = SettingService.Read<string>("ContractExportPath"),
                    Interval = SettingService.Read<int>("ContractInterval"),
                    Prefix = SettingService.Read<string>("ContractPrefix"),
                    ExportType = "2"
                });
                #endregion
                #region 融资负债初始化
                // Finance also takes its interval unscaled. Report writes FinanceExportTime as
                // well, even though this entry gets no ExportTime here and uses the interval
                // constructor.
                ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("FinanceInterval"))
                {
                    FileExportType = FileExportType.Finance,
                    IsExport = SettingService.Read<bool>("IsFinanceExport"),
                    ExportPath = SettingService.Read<string>("FinanceExportPath"),
                    Interval = SettingService.Read<int>("FinanceInterval"),
                    Prefix = SettingService.Read<string>("FinancePrefix"),
                    ExportType = "2"
                });
                #endregion
                #region 保证金费率初始化
                // Daily entries read their time as a string and parse it with Convert.ToDateTime.
                // A null string gives DateTime.MinValue instead of throwing.
                ExportInfos.Add(new FileExportInfo()
                {
                    FileExportType = FileExportType.CrdtRate,
                    IsExport = SettingService.Read<bool>("IsCrdtRateExport"),
                    ExportPath = SettingService.Read<string>("CrdtRateExportPath"),
                    ExportTime = Convert.ToDateTime(SettingService.Read<string>("CrdtRateExportTime")),
                    Prefix = SettingService.Read<string>("CrdtRatePrefix"),
                    ExportType = "1"
                });
                #endregion
                #region 信用标的初始化
                // Convert.ToDateTime throws FormatException on a non-empty string it cannot parse.
                // That would end InitData at this point and leave ExportInfos holding only the
                // entries added so far.
                ExportInfos.Add(new FileExportInfo()
                {
                    FileExportType = FileExportType.CrdtStock,
                    IsExport = SettingService.Read<bool>("IsCrdtStockExport"),
                    ExportPath = SettingService.Read<string>("CrdtStockExportPath"),
                    ExportTime = Convert.ToDateTime(SettingService.Read<string>("CrdtStockExportTime")),
                    Prefix = SettingService.Read<string>("CrdtStockPrefix"),
                    ExportType = "1"
                });
                #endregion
                #region 信用可融资标的初始化
                // Same daily shape as CrdtStock, using keys with the CrdtEnableStock prefix.
                // Report reads it back inside its own credit check.
                ExportInfos.Add(new FileExportInfo()
                {
                    FileExportType = FileExportType.CrdtEnableStock,
                    IsExport = SettingService.Read<bool>("IsCrdtEnableStockExport"),
                    ExportPath = SettingService.Read<string>("CrdtEnableStockExportPath"),
                    ExportTime = Convert.ToDateTime(SettingService.Read<string>("CrdtEnableStockExportTime")),
                    Prefix = SettingService.Read<string>("CrdtEnableStockPrefix"),
                    ExportType = "1"
                });
                #endregion
                #region 信用资产初始化
                // CrdtAsset is the only credit entry whose interval goes through multiple. With no
                // Version and an existing FileExport section, a stored 2 loads as 120.
                ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("CrdtAssetInterval"))
                {
                    FileExportType = FileExportType.CrdtAsset,
                    IsExport = SettingService.Read<bool>("IsCrdtAssetExport"),
                    ExportPath = SettingService.Read<string>("CrdtAssetExportPath"),
                    Interval = SettingService.Read<int>("CrdtAssetInterval") * multiple,
                    Prefix = SettingService.Read<string>("CrdtAssetPrefix"),
                    ExportType = "2"
                });
                #endregion
                #region 可充抵保证金证券折算率
                // Last entry under the credit check. Report's credit block looks up exactly these
                // seven kinds: Contract, Finance, CrdtRate, CrdtStock, CrdtEnableStock, CrdtAsset
                // and Collateral.
                ExportInfos.Add(new FileExportInfo()
                {
                    FileExportType = FileExportType.Collateral,
                    IsExport = SettingService.Read<bool>("IsCollateralExport"),
                    ExportPath = SettingService.Read<string>("CollateralExportPath"),
                    ExportTime = Convert.ToDateTime(SettingService.Read<string>("CollateralExportTime")),
                    Prefix = SettingService.Read<string>("CollateralPrefix"),
                    ExportType = "1"
                });
                #endregion
            }
            else
            {
                // Without credit rights, every credit export flag is stored as false, so a value
                // saved earlier cannot keep one of these exports enabled.
                SettingService.Save("IsContractExport", false);
                // These writes happen while the page is only opening, so the stored flags change
                // even if the user never presses save.
                SettingService.Save("IsFinanceExport", false);
                SettingService.Save("IsCrdtRateExport", false);
                SettingService.Save("IsCrdtStockExport", false);
                SettingService.Save("IsCrdtEnableStockExport", false);
                SettingService.Save("IsCrdtAssetExport", false);
                // Only the enable flags are forced off. The path, prefix, time and interval keys
                // of the credit kinds keep their stored values.
                SettingService.Save("IsCollateralExport", false);
            }
            #endregion

            #region 当机构节点类型是经纪商的时候，增加佣金流水
            // The commission-flow entry exists only for broker nodes. Report uses the same check,
            // and the two checks must stay in step.
            if (SecuUser.NodeType == NodeType.Broker)
            {
                #region 佣金流水
                // CompactFlowInterval is used as stored. SecuUser is read without a null check
                // here and in Report and Save, so all three paths need it set.
                ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("CompactFlowInterval"))
                {
                    FileExportType = FileExportType.CompactFlow,
                    IsExport = SettingService.Read<bool>("IsCompactFlowExport"),
                    ExportPath = SettingService.Read<string>("CompactFlowExportPath"),
                    Interval = SettingService.Read<int>("CompactFlowInterval"),
                    Prefix = SettingService.Read<string>("CompactFlowPrefix"),
                    ExportType = "2"
                });
                #endregion
            }
            #endregion
            #region 初始化掉期类所需要生成的数据
            // Swap report entries are added only for P_SWAP swap nodes. Report mirrors this
            // condition for its First() lookups.
            if (SwapUser != null && SwapUser.SwapNodeType == SwapNodeType.P_SWAP)
            {
                #region 续存期估值表
                // The six swap report entries all use the interval form without multiple. The
                // constructor runs a similar P_SWAP test on Global.SwapUser to decide
                // IsShowContractTypeEnum.
                ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("SwapOptiValueTableInterval"))
                {
                    FileExportType = FileExportType.SwapOptiValueTable,
                    IsExport = SettingService.Read<bool>("IsSwapOptiValueTableExport"),
                    ExportPath = SettingService.Read<string>("SwapOptiValueTableExportPath"),
                    Interval = SettingService.Read<int>("SwapOptiValueTableInterval"),
                    Prefix = SettingService.Read<string>("SwapOptiValueTablePrefix"),
                    ExportType = "2"
                });
                #endregion
                #region 交易情况表
                // The order of the adds is the order in which anything enumerating ExportInfos,
                // Validate included, meets the entries.
                ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("SwapDealDetailInterval"))
                {
                    FileExportType = FileExportType.SwapDealDetail,
                    IsExport = SettingService.Read<bool>("IsSwapDealDetailExport"),
                    ExportPath = SettingService.Read<string>("SwapDealDetailExportPath"),
                    Interval = SettingService.Read<int>("SwapDealDetailInterval"),
                    Prefix = SettingService.Read<string>("SwapDealDetailPrefix"),
                    ExportType = "2"
                });
                #endregion
                #region 预付款信息表
                // This kind spells its keys with PrePay (capital P), while the next kind uses
                // Prepay. Report saves under the same spellings, so the two must stay as they are.
                ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("SwapOptiPrePayInterval"))
                {
                    FileExportType = FileExportType.SwapOptiPrePay,
                    IsExport = SettingService.Read<bool>("IsSwapOptiPrePayExport"),
                    ExportPath = SettingService.Read<string>("SwapOptiPrePayExportPath"),
                    Interval = SettingService.Read<int>("SwapOptiPrePayInterval"),
                    Prefix = SettingService.Read<string>("SwapOptiPrePayPrefix"),
                    ExportType = "2"
                });
                #endregion
                #region 预付款流水情况表
                // Same unscaled interval form. Its keys must match the SwapOptiPrepayFlow keys
                // that Report writes.
                ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("SwapOptiPrepayFlowInterval"))
                {
                    FileExportType = FileExportType.SwapOptiPrepayFlow,
                    IsExport = SettingService.Read<bool>("IsSwapOptiPrepayFlowExport"),
                    ExportPath = SettingService.Read<string>("SwapOptiPrepayFlowExportPath"),
                    Interval = SettingService.Read<int>("SwapOptiPrepayFlowInterval"),
                    Prefix = SettingService.Read<string>("SwapOptiPrepayFlowPrefix"),
                    ExportType = "2"
                });
                #endregion
                #region 总合约数量情况表
                // Same unscaled interval form as the other swap report entries.
                ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("SwapOptiStruDetailInterval"))
                {
                    FileExportType = FileExportType.SwapOptiStruDetail,
                    IsExport = SettingService.Read<bool>("IsSwapOptiStruDetailExport"),
                    ExportPath = SettingService.Read<string>("SwapOptiStruDetailExportPath"),
                    Interval = SettingService.Read<int>("SwapOptiStruDetailInterval"),
                    Prefix = SettingService.Read<string>("SwapOptiStruDetailPrefix"),
                    ExportType = "2"
                });
                #endregion
                #region 拆分期权合约数量情况表
                // Last of the P_SWAP block. Report's matching block looks up the same six kinds
                // and throws if any one of them is absent.
                ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("SwapSplitDealInterval"))
                {
                    FileExportType = FileExportType.SwapSplitDeal,
                    IsExport = SettingService.Read<bool>("IsSwapSplitDealExport"),
                    ExportPath = SettingService.Read<string>("SwapSplitDealExportPath"),
                    Interval = SettingService.Read<int>("SwapSplitDealInterval"),
                    Prefix = SettingService.Read<string>("SwapSplitDealPrefix"),
                    ExportType = "2"
                });
                #endregion
            }
            #endregion
            #region 标的行情导出初始化
            // Any swap user, whatever the node type, gets the underlying-quote and
            // contract-relation daily exports.
            if (SwapUser != null)
            {
                // Added for any non-null SwapUser. A swap user with a node type other than P_SWAP
                // gets this entry and ContractRelation, but none of the six report entries above.
                ExportInfos.Add(new FileExportInfo()
                {
                    FileExportType = FileExportType.SwapStock,
                    IsExport = SettingService.Read<bool>("IsSwapStockExport"),
                    ExportPath = SettingService.Read<string>("SwapStockExportPath"),
                    ExportTime = Convert.ToDateTime(SettingService.Read<string>("SwapStockExportTime")),
                    Prefix = SettingService.Read<string>("SwapStockPrefix"),
                    ExportType = "1"
                });

                #region 合约交易关系
                // ContractRelationExportTime is parsed the same way. Report writes it back with
                // ExportTime.ToString under the current culture.
                ExportInfos.Add(new FileExportInfo()
                {
                    FileExportType = FileExportType.ContractRelation,
                    IsExport = SettingService.Read<bool>("IsContractRelationExport"),
                    ExportPath = SettingService.Read<string>("ContractRelationExportPath"),
                    ExportTime = Convert.ToDateTime(SettingService.Read<string>("ContractRelationExportTime")),
                    Prefix = SettingService.Read<string>("ContractRelationPrefix"),
                    ExportType = "1"
                });
                #endregion
            }
            #endregion
            #region 交割资金
            // The daily exports from here on are added for every account.
            ExportInfos.Add(new FileExportInfo()
            {
                FileExportType = FileExportType.Deliver,
                IsExport = SettingService.Read<bool>("IsDeliverExport"),
                ExportPath = SettingService.Read<string>("DeliverExportPath"),
                ExportTime = Convert.ToDateTime(SettingService.Read<string>("DeliverExportTime")),
                Prefix = SettingService.Read<string>("DeliverPrefix"),
                ExportType = "1"
            });
            #endregion
            #region 历史资金
            // Daily entry for every account. Its time string goes through the same
            // Convert.ToDateTime parse as the entries above.
            ExportInfos.Add(new FileExportInfo()
            {
                FileExportType = FileExportType.HisCapitalFlow,
                IsExport = SettingService.Read<bool>("IsHisCapitalFlowExport"),
                ExportPath = SettingService.Read<string>("HisCapitalFlowExportPath"),
                ExportTime = Convert.ToDateTime(SettingService.Read<string>("HisCapitalFlowExportTime")),
                Prefix = SettingService.Read<string>("HisCapitalFlowPrefix"),
                ExportType = "1"
            });

            #endregion
            #region 新股可申购数量
            // Daily entry for every account, parsed and saved the same way as HisCapitalFlow.
            ExportInfos.Add(new FileExportInfo()
            {
                FileExportType = FileExportType.NewStockGet,
                IsExport = SettingService.Read<bool>("IsNewStockGetExport"),
                ExportPath = SettingService.Read<string>("NewStockGetExportPath"),
                ExportTime = Convert.ToDateTime(SettingService.Read<string>("NewStockGetExportTime")),
                Prefix = SettingService.Read<string>("NewStockGetPrefix"),
                ExportType = "1"
            });
            #endregion
            #region 新算法交易委托情况表
            // AlgoEntrust and AlgoDeal are the only timed entries that every account gets with an
            // unscaled interval. Entrust through CapitalFlow are scaled.
            ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("AlgoEntrustInterval"))
            {
                FileExportType = FileExportType.AlgoEntrust,
                IsExport = SettingService.Read<bool>("IsAlgoEntrustExport"),
                ExportPath = SettingService.Read<string>("AlgoEntrustExportPath"),
                Interval = SettingService.Read<int>("AlgoEntrustInterval"),
                Prefix = SettingService.Read<string>("AlgoEntrustPrefix"),
                ExportType = "2"
            });
            #endregion
            // The list therefore holds 11 entries for an account with none of the optional
            // conditions. It holds up to 27 with credit rights, a broker node and a P_SWAP swap
            // user (11 + 7 + 1 + 6 + 2).
            ExportInfos.Add(new FileExportInfo(SettingService.Read<int>("AlgoDealInterval"))
            {
                FileExportType = FileExportType.AlgoDeal,
                IsExport = SettingService.Read<bool>("IsAlgoDealExport"),
                ExportPath = SettingService.Read<string>("AlgoDealExportPath"),
                Interval = SettingService.Read<int>("AlgoDealInterval"),
                Prefix = SettingService.Read<string>("AlgoDealPrefix"),
                ExportType = "2"
            });
        }

        /// <summary>
        /// 保存各文件类型的导出设置
        /// </summary>
        private void Report()
        {
            // Writing Version marks the settings as the current format, so InitData uses a
            // multiplier of 1 on the next load.
            Global.UserConfig.SetItem("Version", AppEnvironment.AppVersion);
            // InitData reads this key back as a string for Enum.Parse, so the stored form has to
            // parse as an ExportTypeEnum name or number.
            SettingService.Save("CurrentExportType", CurrentExportType);
            // Times are stored with DateTime.ToString, which uses the current culture. InitData
            // parses them back with Convert.ToDateTime, also under the current culture.
            SettingService.Save("StartTime", StartTime.ToString());
            SettingService.Save("StopTime", StopTime.ToString());
            // Saving reads the property and does not go through the IsTimer setter, so no on/off
            // log line is written here.
            SettingService.Save("IsTimer", IsTimer);
            SettingService.Save("IsIncCreatePush", IsIncCreatePush);
            // Saved even when IsShowContractTypeEnum is false and the product-type selector is
            // hidden.
            SettingService.Save("CurrContractTypeEnum", CurrContractTypeEnum);
            SettingService.Save("CurrExchangeTypeEnum", CurrExchangeTypeEnum);

            #region 委托
            // First() throws InvalidOperationException when no entry of this type exists. The
            // entries are guaranteed only because InitData adds them under the same conditions.
            var Entrust = ExportInfos.Where(e => e.FileExportType == FileExportType.Entrust).First();
            // IsExport is saved for every entry, enabled or not. Unchecking an export stores false
            // instead of dropping the key.
            SettingService.Save("IsEntrustExport", Entrust.IsExport);
            // This is the scaled value. After a legacy load that turned 5 into 300, "300" is
            // stored, and with Version now written the next InitData keeps it at 300.
            SettingService.Save("EntrustInterval", Entrust.Interval.ToString());
            SettingService.Save("EntrustPrefix", Entrust.Prefix);
            SettingService.Save("EntrustExportPath", Entrust.ExportPath);
            #endregion

            #region 成交
            // Same four keys as Entrust. Deal is added unconditionally in InitData, so this lookup
            // always finds it.
            var Deal = ExportInfos.Where(e => e.FileExportType == FileExportType.Deal).First();
            SettingService.Save("IsDealExport", Deal.IsExport);
            SettingService.Save("DealInterval", Deal.Interval.ToString());
            SettingService.Save("DealPrefix", Deal.Prefix);
            SettingService.Save("DealExportPath", Deal.ExportPath);
            #endregion

            #region 持仓
            var Position = ExportInfos.Where(e => e.FileExportType == FileExportType.Position).First();
            SettingService.Save("IsPositionExport", Position.IsExport);
            SettingService.Save("PositionInterval", Position.Interval.ToString());
            SettingService.Save("PositionPrefix", Position.Prefix);
            SettingService.Save("PositionExportPath", Position.ExportPath);
            #endregion

            #region 资金
            var Capital = ExportInfos.Where(e => e.FileExportType == FileExportType.Capital).First();
            SettingService.Save("IsCapitalExport", Capital.IsExport);
            SettingService.Save("CapitalInterval", Capital.Interval.ToString());
            SettingService.Save("CapitalPrefix", Capital.Prefix);
            SettingService.Save("CapitalExportPath", Capital.ExportPath);
            #endregion

            #region 资金流水
            var CapitalFlow = ExportInfos.Where(e => e.FileExportType == FileExportType.CapitalFlow).First();
            SettingService.Save("IsCapitalFlowExport", CapitalFlow.IsExport);
            // Passed as an int instead of a string. InitData still reads it with Read<int>, like
            // the string-saved intervals.
            SettingService.Save("CapitalFlowInterval", CapitalFlow.Interval);
            SettingService.Save("CapitalFlowPrefix", CapitalFlow.Prefix);
            SettingService.Save("CapitalFlowExportPath", CapitalFlow.ExportPath);
            #endregion

            #region 配发配号
            // Purchase is a daily entry, so its ExportTime is saved and no interval key is
            // written.
            var Purchase = ExportInfos.Where(e => e.FileExportType == FileExportType.Purchase).First();
            SettingService.Save("IsPurchaseExport", Purchase.IsExport);
            SettingService.Save("PurchaseExportTime", Purchase.ExportTime.ToString());
            SettingService.Save("PurchasePrefix", Purchase.Prefix);
            SettingService.Save("PurchaseExportPath", Purchase.ExportPath);
            #endregion

            // This must match the condition in InitData. Otherwise First() finds no credit entry
            // and Report throws.
            if (Global.HasCreditRight)
            {
                #region 合约
                // Contract and Finance save both an ExportTime and an Interval. The other credit
                // kinds save one or the other.
                var Contract = ExportInfos.Where(e => e.FileExportType == FileExportType.Contract).First();
                SettingService.Save("IsContractExport", Contract.IsExport);
                SettingService.Save("ContractExportTime", Contract.ExportTime.ToString());
                // Passed as an int, like CapitalFlowInterval, not as a string.
                SettingService.Save("ContractInterval", Contract.Interval);
                SettingService.Save("ContractPrefix", Contract.Prefix);
                SettingService.Save("ContractExportPath", Contract.ExportPath);
                #endregion
                #region 融资负债
                var Finance = ExportInfos.Where(e => e.FileExportType == FileExportType.Finance).First();
                SettingService.Save("IsFinanceExport", Finance.IsExport);
                SettingService.Save("FinanceExportTime", Finance.ExportTime.ToString());
                SettingService.Save("FinanceInterval", Finance.Interval);
                SettingService.Save("FinancePrefix", Finance.Prefix);
                SettingService.Save("FinanceExportPath", Finance.ExportPath);
                #endregion
                #region 保证金费率
                // From CrdtRate through CrdtEnableStock, the credit kinds are daily, so only the
                // time, flag, prefix and path are saved.
                var CrdtRate = ExportInfos.Where(e => e.FileExportType == FileExportType.CrdtRate).First();
                SettingService.Save("IsCrdtRateExport", CrdtRate.IsExport);
                SettingService.Save("CrdtRateExportTime", CrdtRate.ExportTime.ToString());
                SettingService.Save("CrdtRatePrefix", CrdtRate.Prefix);
                SettingService.Save("CrdtRateExportPath", CrdtRate.ExportPath);
                #endregion
                #region 信用标的
                var CrdtStock = ExportInfos.Where(e => e.FileExportType == FileExportType.CrdtStock).First();
                SettingService.Save("IsCrdtStockExport", CrdtStock.IsExport);
                SettingService.Save("CrdtStockExportTime", CrdtStock.ExportTime.ToString());
                SettingService.Save("CrdtStockPrefix", CrdtStock.Prefix);
                SettingService.Save("CrdtStockExportPath", CrdtStock.ExportPath);
                #endregion
                #region 信用可融资标的
                var CrdtEnableStock = ExportInfos.Where(e => e.FileExportType == FileExportType.CrdtEnableStock).First();
                SettingService.Save("IsCrdtEnableStockExport", CrdtEnableStock.IsExport);
                SettingService.Save("CrdtEnableStockExportTime", CrdtEnableStock.ExportTime.ToString());
                SettingService.Save("CrdtEnableStockPrefix", CrdtEnableStock.Prefix);
                SettingService.Save("CrdtEnableStockExportPath", CrdtEnableStock.ExportPath);
                #endregion
                #region 信用资产
                // Saves the scaled interval, which InitData produced by multiplying
                // CrdtAssetInterval.
                var CrdtAsset = ExportInfos.Where(e => e.FileExportType == FileExportType.CrdtAsset).First();
                SettingService.Save("IsCrdtAssetExport", CrdtAsset.IsExport);
                SettingService.Save("CrdtAssetInterval", CrdtAsset.Interval);
                SettingService.Save("CrdtAssetPrefix", CrdtAsset.Prefix);
                SettingService.Save("CrdtAssetExportPath", CrdtAsset.ExportPath);
                #endregion

                #region 可充抵保证金证券折算率
                // Last credit lookup. If Global.HasCreditRight changed between InitData and this
                // call, one of these First() calls would find no entry.
                var Collateral = ExportInfos.Where(e => e.FileExportType == FileExportType.Collateral).First();
                SettingService.Save("IsCollateralExport", Collateral.IsExport);
                SettingService.Save("CollateralExportTime", Collateral.ExportTime.ToString());
                SettingService.Save("CollateralPrefix", Collateral.Prefix);
                SettingService.Save("CollateralExportPath", Collateral.ExportPath);
                #endregion
            }
            // This must match the broker check in InitData.
            if (SecuUser.NodeType == NodeType.Broker)
            {
                #region 佣金流水
                // Broker-only entry. Its interval is saved as an int, matching how InitData loaded
                // it unscaled.
                var CompactFlow = ExportInfos.Where(e => e.FileExportType == FileExportType.CompactFlow).First();
                SettingService.Save("IsCompactFlowExport", CompactFlow.IsExport);
                SettingService.Save("CompactFlowInterval", CompactFlow.Interval);
                SettingService.Save("CompactFlowPrefix", CompactFlow.Prefix);
                SettingService.Save("CompactFlowExportPath", CompactFlow.ExportPath);

                #endregion
            }

            #region 交割资金
            // From Deliver on, the lookups run for every account again, matching the unconditional
            // adds in InitData.
            var Deliver = ExportInfos.Where(e => e.FileExportType == FileExportType.Deliver).First();
            SettingService.Save("IsDeliverExport", Deliver.IsExport);
            SettingService.Save("DeliverExportTime", Deliver.ExportTime.ToString());
            SettingService.Save("DeliverPrefix", Deliver.Prefix);
            SettingService.Save("DeliverExportPath", Deliver.ExportPath);
            #endregion

            #region 历史资金
            var HisCapitalFlow = ExportInfos.Where(e => e.FileExportType == FileExportType.HisCapitalFlow).First();
            SettingService.Save("IsHisCapitalFlowExport", HisCapitalFlow.IsExport);
            SettingService.Save("HisCapitalFlowExportTime", HisCapitalFlow.ExportTime.ToString());
            SettingService.Save("HisCapitalFlowPrefix", HisCapitalFlow.Prefix);
            SettingService.Save("HisCapitalFlowExportPath", HisCapitalFlow.ExportPath);
            #endregion

            #region 新股可申购数量
            // Daily entry saved the same way as Deliver and HisCapitalFlow: flag, time string,
            // prefix and path.
            var NewStockGet = ExportInfos.Where(e => e.FileExportType == FileExportType.NewStockGet).First();
            SettingService.Save("IsNewStockGetExport", NewStockGet.IsExport);
            SettingService.Save("NewStockGetExportTime", NewStockGet.ExportTime.ToString());
            SettingService.Save("NewStockGetPrefix", NewStockGet.Prefix);
            SettingService.Save("NewStockGetExportPath", NewStockGet.ExportPath);
            #endregion

            #region 新算法交易委托情况表
            // AlgoEntrust and AlgoDeal are looked up in succession. Both intervals are saved as
            // strings, just as InitData loaded them, unscaled.
            var AlgoEntrust = ExportInfos.Where(e => e.FileExportType == FileExportType.AlgoEntrust).First();
            SettingService.Save("IsAlgoEntrustExport", AlgoEntrust.IsExport);
            SettingService.Save("AlgoEntrustInterval", AlgoEntrust.Interval.ToString());
            SettingService.Save("AlgoEntrustPrefix", AlgoEntrust.Prefix);
            SettingService.Save("AlgoEntrustExportPath", AlgoEntrust.ExportPath);
            // The last unconditional lookup. AlgoDeal is always present, because InitData adds it
            // for every account.
            var AlgoDeal = ExportInfos.Where(e => e.FileExportType == FileExportType.AlgoDeal).First();
            SettingService.Save("IsAlgoDealExport", AlgoDeal.IsExport);
            SettingService.Save("AlgoDealInterval", AlgoDeal.Interval.ToString());
            SettingService.Save("AlgoDealPrefix", AlgoDeal.Prefix);
            SettingService.Save("AlgoDealExportPath", AlgoDeal.ExportPath);


            #endregion

            #region 初始化掉期类所需要生成的数据
            // This must match the P_SWAP check in InitData.
            if (SwapUser != null && SwapUser.SwapNodeType == SwapNodeType.P_SWAP)
            {
                #region 续存期估值表
                // Each swap interval is saved exactly as loaded, since InitData did not scale
                // these.
                var SwapOptiValueTable = ExportInfos.Where(e => e.FileExportType == FileExportType.SwapOptiValueTable).First();
                SettingService.Save("IsSwapOptiValueTableExport", SwapOptiValueTable.IsExport);
                SettingService.Save("SwapOptiValueTableInterval", SwapOptiValueTable.Interval.ToString());
                SettingService.Save("SwapOptiValueTablePrefix", SwapOptiValueTable.Prefix);
                SettingService.Save("SwapOptiValueTableExportPath", SwapOptiValueTable.ExportPath);
                #endregion
                #region 交易情况表
                var SwapDealDetail = ExportInfos.Where(e => e.FileExportType == FileExportType.SwapDealDetail).First();
                SettingService.Save("IsSwapDealDetailExport", SwapDealDetail.IsExport);
                SettingService.Save("SwapDealDetailInterval", SwapDealDetail.Interval.ToString());
                SettingService.Save("SwapDealDetailPrefix", SwapDealDetail.Prefix);
                SettingService.Save("SwapDealDetailExportPath", SwapDealDetail.ExportPath);
                #endregion
                #region 预付款信息表
                var SwapOptiPrePay = ExportInfos.Where(e => e.FileExportType == FileExportType.SwapOptiPrePay).First();
                SettingService.Save("IsSwapOptiPrePayExport", SwapOptiPrePay.IsExport);
                SettingService.Save("SwapOptiPrePayInterval", SwapOptiPrePay.Interval.ToString());
                SettingService.Save("SwapOptiPrePayPrefix", SwapOptiPrePay.Prefix);
                SettingService.Save("SwapOptiPrePayExportPath", SwapOptiPrePay.ExportPath);
                #endregion
                #region 预付款流水情况表
                var SwapOptiPrepayFlow = ExportInfos.Where(e => e.FileExportType == FileExportType.SwapOptiPrepayFlow).First();
                SettingService.Save("IsSwapOptiPrepayFlowExport", SwapOptiPrepayFlow.IsExport);
                SettingService.Save("SwapOptiPrepayFlowInterval", SwapOptiPrepayFlow.Interval.ToString());
                SettingService.Save("SwapOptiPrepayFlowPrefix", SwapOptiPrepayFlow.Prefix);
                SettingService.Save("SwapOptiPrepayFlowExportPath", SwapOptiPrepayFlow.ExportPath);
                #endregion
                #region 总合约数量情况表
                var SwapOptiStruDetail = ExportInfos.Where(e => e.FileExportType == FileExportType.SwapOptiStruDetail).First();
                SettingService.Save("IsSwapOptiStruDetailExport", SwapOptiStruDetail.IsExport);
                SettingService.Save("SwapOptiStruDetailInterval", SwapOptiStruDetail.Interval.ToString());
                SettingService.Save("SwapOptiStruDetailPrefix", SwapOptiStruDetail.Prefix);
                SettingService.Save("SwapOptiStruDetailExportPath", SwapOptiStruDetail.ExportPath);
                #endregion
                #region 拆分期权合约数量情况表
                // Last P_SWAP lookup, matching the sixth swap report entry added in InitData.
                var SwapSplitDeal = ExportInfos.Where(e => e.FileExportType == FileExportType.SwapSplitDeal).First();
                SettingService.Save("IsSwapSplitDealExport", SwapSplitDeal.IsExport);
                SettingService.Save("SwapSplitDealInterval", SwapSplitDeal.Interval.ToString());
                SettingService.Save("SwapSplitDealPrefix", SwapSplitDeal.Prefix);
                SettingService.Save("SwapSplitDealExportPath", SwapSplitDeal.ExportPath);
                #endregion
            }
            #endregion

            // This must match the SwapUser check in InitData.
            if (SwapUser != null)
            {
                #region 标的行情导出

                // Runs for any non-null SwapUser, including P_SWAP nodes. Those users get both the
                // six report kinds above and these two.
                var SwapStock = ExportInfos.Where(e => e.FileExportType == FileExportType.SwapStock).First();
                SettingService.Save("IsSwapStockExport", SwapStock.IsExport);
                SettingService.Save("SwapStockExportTime", SwapStock.ExportTime.ToString());
                SettingService.Save("SwapStockPrefix", SwapStock.Prefix);
                SettingService.Save("SwapStockExportPath", SwapStock.ExportPath);

                #endregion

                #region 合约交易关系导出
                // ContractRelation is the final kind written. After this, Save takes over with the
                // user's FileExport section.
                var ContractRelation = ExportInfos.Where(e => e.FileExportType == FileExportType.ContractRelation).First();
                SettingService.Save("IsContractRelationExport", ContractRelation.IsExport);
                SettingService.Save("ContractRelationExportTime", ContractRelation.ExportTime.ToString());
                SettingService.Save("ContractRelationPrefix", ContractRelation.Prefix);
                SettingService.Save("ContractRelationExportPath", ContractRelation.ExportPath);

                #endregion
            }
        }

        /// <summary>
        /// 保存个性化设定
        /// </summary>
        private void Save()
        {
            // Settings are kept per fund account under the data path, for example
            // DATA_PATH\用户设置\<account>\<account>.xml. The folder is created outside the try block,
            // so a failure here is not caught.
            string path = string.Format(@"{0}\用户设置\{1}", AppPath.DATA_PATH, SecuUser.FundAccount);
            if (!Directory.Exists(path))
            {
                // CreateDirectory also creates any missing parent folders, so a missing 用户设置
                // folder is created along with the account folder.
                Directory.CreateDirectory(path);
            }
            try
            {
                // The file for this account is opened, and the FileExport section is rebuilt from
                // the system template.
                var configSettings = Config.Open(string.Format("{0}\\{1}.xml", path, SecuUser.FundAccount));
                // fileItem is the user's FileExport section, the source of the values to keep.
                ConfigItem fileItem = Global.UserConfig.GetItem("FileExport");
                // emptyFileItem is the system template. Its key list alone decides which keys end
                // up in the saved file.
                ConfigItem emptyFileItem = Global.SystemConfig.GetItem("FileExport");
                // Only keys that exist in the system FileExport template are copied. A user key
                // that has no match in the template is not written. A template key with no user
                // value keeps its template value. If either section is missing, the exception is
                // caught below and logged.
                foreach (var item in fileItem.Items)
                {
                    // The nested scan compares every user key with every template key. If the user
                    // section holds the same key twice, the later one's value is the one left on
                    // the template item.
                    foreach (var emptyItem in emptyFileItem.Items)
                    {
                        if (item.Key == emptyItem.Key)
                        {
                            // This overwrites the value on the item returned by
                            // Global.SystemConfig.GetItem. Whether that changes the system config
                            // held in memory depends on whether GetItem returns a shared item.
                            emptyItem.Value = item.Value;
                        }
                    }
                }
                // Only the FileExport section is set on the account file here. The merged template
                // replaces whatever that section held before.
                configSettings.SetConfigItem("FileExport", emptyFileItem);
                // The file is written back to the same path it was opened from.
                configSettings?.Save(string.Format("{0}\\{1}.xml", path, SecuUser.FundAccount));
            }
            catch (Exception ex)
            {
                // Save failures are only logged. The user gets no message, and SaveConfig still
                // returns normally.
                LogHelper.LogException(ex, "异常日志");
            }
        }
    }
}
