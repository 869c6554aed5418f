/*
 * Holds the application-wide state that is exported through MEF as IGlobal. This includes the
 * run-mode flags, the current securities, futures, option, credit, swap and OTC accounts, and the
 * configuration documents. Load must run first: it picks the run mode from command-line switches
 * and a setting, opens the server, menu and stock-info files, and opens the user config, falling
 * back to its ".Error" copy. LoadAccountConfig does the same for the current fund account and
 * needs SecuUser set. Save writes only non-empty documents, then has each securities user save its
 * data; SaveBackup refreshes the ".Error" copies.
 */
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.QuoteDataProcess;
using System;
using Bribebex.Core;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PBOXFAST.Infrastructure
{
	/// <summary>
	/// 应用程序全局对象。
	/// </summary>
	[Export(typeof(IGlobal))]
	public partial class Global : BindableBase, IGlobal
    {
    	/// <summary>
    	/// Set only by Load; until then Save and SaveBackup leave the user config file alone, so
    	/// the constructor's empty document is never written over it.
    	/// </summary>
    	private bool isInited;
 
        public Global()
        {
			// Every config, list and context starts as an empty instance, so members can be read
			// before Load; Load later replaces SystemConfig, StockInfoConfig and UserConfig.
			// MenuConfig, MainMenuItemsSource and RiskStockNoticeDic are not created here and stay
			// null until set.
			SystemConfig = new Config();
			UserConfig = new Config();
			AccountConfig = new Config();
			StockInfoConfig = new Config();
            SecuUsers = new ObservableCollection<User>();
            FutuUsers = new ObservableCollection<User>();
            QuantizationContext = new QuantizationContext();
            QuantizationDataServiceResult = new QuantizationDataServiceResult();
            // Goes through the UserMenus setter into the backing field, which the getter returns
            // only while no securities user (or its menu set) is present.
            UserMenus = new Dictionary<string, UserMenu>();
            PasswordForceUpdateInfo = new PasswordForceUpdateInfo();
        }
        /// <summary>
        /// 运行模式。
        /// </summary>
        public RunMode RunMode { get; private set; }
        /// <summary>
        /// 是否时离线分析的查询。
        /// </summary>
        public bool IsQryMode { get; set; }
        /// <summary>
        /// 是否是离线场外期权互换的查行情。
        /// </summary>
        public bool IsOTCSwapMode { get; set; }
        /// <summary>
        /// 是否是直接从场外期权的持仓，下单/查询/,直接点描述符
        /// </summary>
        public bool IsOTCDirectMode { get; set; }
        /// <summary>
        /// 是否是互换线路的模式；
        /// </summary>
        public bool IsSwapMode
        {
            // Stored through the base class's GetValue/SetValue keyed by the property expression
            // rather than a field; IsQuoteOfflineMode reads this flag.
            get { return GetValue(() => IsSwapMode); }
            set { SetValue(() => IsSwapMode, value); }
        }
        /// <summary>
        /// 查询定量数据的
        /// </summary>
        public bool IsQuantizationOfflineMode
        {
            get { return GetValue(() => IsQuantizationOfflineMode); }
            set { SetValue(() => IsQuantizationOfflineMode, value); }
        }
        /// <summary>
        /// 密码加密
        /// </summary>
        public bool IsEncryPW { get; set; }
        
        /// <summary>
        /// 用户权限配置: the logged-in securities user's menu rights (the counter's, as
        /// SecuUser.LoadUserMenu reads them); before a login, the set given here.
        /// </summary>
        public IDictionary<string, UserMenu> UserMenus
        {
            // The ?. and ?? fall back to the field both when SecuUser is null and when its
            // UserMenus is null.
            get { return SecuUser?.UserMenus ?? userMenus; }
            set { userMenus = value; }
        }

        private IDictionary<string, UserMenu> userMenus;
       
        /// <summary>
        /// 最后输入的报价代码。
        /// </summary>
        public QuoteCode MarketLastQuoteCode { get; set; }
        /// <summary>
        /// 最近输入的场外期权报价
        /// </summary>
        public OptionTCodeModel OptionTLastQuoteCode { get; set; }

        /// <summary>
        /// 最近输入的场外期权品种小标的，看涨的报价
        /// </summary>
        public QuoteCode OptionTLastCOptionCode { get; set; }
        /// <summary>
        /// 最近输入的场外期权品种小标的，看跌的报价
        /// </summary>
        public QuoteCode OptionTLastPOptionCode { get; set; }

        /// <summary>
        /// 系统是否被锁定。
        /// </summary>
        public bool IsLocked { get; set; }

        /// <summary>
        /// 系统启动界面是否显示。
        /// </summary>
        public bool IsShellReady { get; set; }

        /// <summary>The folder, beside the program, of its own config files (as StockInfoConfig's).</summary>
        public static string ConfigPath { get; } = "config";

        /// <summary>
        /// 子系统运行参数设置
        /// </summary>
        public Bribebex.Core.Config SystemConfig { get; private set; }

        /// <summary>
        /// 用户功能的调整参数。
        /// </summary>
        public Bribebex.Core.Config UserConfig { get; private set; }

        /// <summary>
        /// 和账户有关的调整参数。
        /// </summary>
        public Bribebex.Core.Config AccountConfig { get; private set; }

        /// <summary>
        /// 品种信息。
        /// </summary>
        public Bribebex.Core.Config StockInfoConfig { get; private set; }

        /// <summary>
        /// 根菜单的菜单项。
        /// </summary>
        public ObservableCollection<HsMenuItem> MainMenuItemsSource { get; set; }

        /// <summary>
        /// 期权希腊值是否加载过了。
        /// </summary>
        public bool IsOptionDataProcessLoaded { get; set; }


        /// <summary>
        /// 当前证券账户列表。
        /// </summary>
		public ObservableCollection<User> SecuUsers
        {
            get { return GetValue(() => SecuUsers); }
            set { SetValue(() => SecuUsers, value); }
        }
        /// <summary>
        /// 当前期货账户列表。
        /// </summary>
		public ObservableCollection<User> FutuUsers
        {
            get { return GetValue(() => FutuUsers); }
            set { SetValue(() => FutuUsers, value); }
        }
        /// <summary>
        /// 当前证券账户。
        /// </summary>
		public SecuUser SecuUser
        {
            get { return GetValue(() => SecuUser); }
            set { SetValue(() => SecuUser, value); }
        }

        /// <summary>
        /// Explicit interface members hand out the same objects as the typed properties, seen as
        /// IUser through IGlobal.
        /// </summary>
        IUser IGlobal.SecuUser => SecuUser;
        /// <summary>
        /// 当前期货账户。
        /// </summary>
		public FutuUser FutuUser
        {
            get { return GetValue(() => FutuUser); }
            set { SetValue(() => FutuUser, value); }
        }

        IUser IGlobal.FutuUser => FutuUser;
        /// <summary>
        /// 当前期权账户。
        /// </summary>
		public IUser OptionUser
        {
            get { return GetValue(() => OptionUser); }
            set { SetValue(() => OptionUser, value); }
        }
        /// <summary>
        /// 当前信用账户。
        /// </summary>
		public IUser CreUser
        {
            get { return GetValue(() => CreUser); }
            set { SetValue(() => CreUser, value); }
        }
        /// <summary>
        /// 当前互换账户。
        /// </summary>
		public SwapUser SwapUser
        {
            get { return GetValue(() => SwapUser); }
            set { SetValue(() => SwapUser, value); }
        }

        /// <summary>
        /// 当前的场外期权账户
        /// </summary>
        public IUser OTCSwapUser
        {
            get { return GetValue(() => OTCSwapUser); }
            set { SetValue(() => OTCSwapUser, value); }
        }

        /// <summary>
        /// 场外持仓打开流程的下单通道。
        /// </summary>
        public OTCOperator OTCOperator
        {
            get { return GetValue(() => OTCOperator); }
            set { SetValue(() => OTCOperator, value); }
        }

        /// <summary>
        /// 交易接口。
        /// </summary>
        public ITradeApi TradeApi { get; set; }

        /// <summary>
        /// 定量上下文。
        /// </summary>
        public QuantizationContext QuantizationContext { get; private set; }
        /// <summary>
        /// 定量投资数据服务返回的值
        /// </summary>
        public QuantizationDataServiceResult QuantizationDataServiceResult { get; private set; }

        /// <summary>
        /// 快速交易打开的交易界面数。
        /// </summary>
        public int FastTradeOpenedCount { get; set; }

        /// <summary>
        /// 当前使用的插件。
        /// </summary>
        public IPlugin CurrentPlugin { get; set; }

        /// <summary>
        /// 菜单排序。
        /// </summary>
        public Config MenuConfig { get; set; }

        /// <summary>
        /// 是否需要从新初始化客户端
        /// </summary>
        public bool NeedInitClientAgain { get; set; }

        /// <summary>
        /// 是否有融资融券权限
        /// </summary>
        public bool HasCreditRight
        {
            get { return GetValue(() => HasCreditRight); }
            set { SetValue(() => HasCreditRight, value); }
        }
        /// <summary>
        /// 是否有期权权限
        /// </summary>
        public bool HasOptionRight
        {
            get { return GetValue(() => HasOptionRight); }
            set { SetValue(() => HasOptionRight, value); }
        }

        /// <summary>
        /// 风险品种提示列表 
        /// </summary>
        public ConcurrentDictionary<char, RiskStockPromptInfoQryResponse> RiskStockNoticeDic { get; set; }

        /// <summary>
        /// 眼睛按钮是否开启；
        /// </summary>
        public bool IsEnableEyesButton { get; set; }

        /// <summary>
        /// 密码强制更新配置信息
        /// </summary>
        public PasswordForceUpdateInfo PasswordForceUpdateInfo { get; set; }

    /// <summary>
    /// 导入全局配置信息。
    /// </summary>
    public void Load()
        {
            // Set before anything can throw, so Save treats the user config as loaded even if a
            // later open fails; Save's module-count check still keeps an empty document from being
            // written.
            isInited = true;
            var cmds = Environment.GetCommandLineArgs();
            // The agent switch is checked first, so with both switches present the mode is Lite;
            // with neither, RunMode keeps its current value.
            if (cmds.Contains(Consts.CmdLinks.XQB_AGENTMODE))
            {
                RunMode = RunMode.Lite;
            }
            else if (cmds.Contains(Consts.CmdLinks.NO_QUOTE_PARAM))
            {
                RunMode = RunMode.NoQuote;
            }
            // These three opens have no try, so a failure here leaves Load with UserConfig still
            // the constructor's empty document.
            SystemConfig = Config.Open("server.registry");
            MenuConfig = Config.Open("menu.registry");
            StockInfoConfig = Config.Open(@"config\BowXF_StockInfo.config");
            // Read after the switches and overrides them: a launch with NO_QUOTE_PARAM and
            // IsDataService true ends in DataService.
            if(SettingService.Read<bool>("IsDataService"))
            {
                RunMode = RunMode.DataService;
            }
            IsEncryPW = SettingService.Read<bool>("IsEncryPW");
            // Must follow the SystemConfig open above, because IsEnableEyesButtonGet checks
            // SystemConfig for the key.
            IsEnableEyesButton = IsEnableEyesButtonGet();
            try
            {
                UserConfig = Config.Open(@"BowXF.config");
            }
            catch (Exception ex)
            {
                // Falls back to the backup copy written by an earlier run; if this open also
                // throws, that exception leaves Load after the finally block has run.
                UserConfig = Config.Open(@"BowXF.config.Error");
                UcfContext.LogException(ex);
            }
            finally
            {
                try
                {
                    // Rewrites the backup from whichever document was just opened, so the next
                    // failed open of the main file recovers this state; a failure here is only
                    // logged.
                    UserConfig?.Save(@"BowXF.config.Error");
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                }
            }
        }
        public void LoadAccountConfig()
        {
            try
            {
                // Needs SecuUser to be set; the file name comes from its FundAccount, e.g. account
                // 12345 gives data\BowXF.12345.config, with data\BowXF.12345.config.Error as its
                // backup.
                AccountConfig = Config.Open(String.Format(@"data\BowXF.{0}.config",SecuUser.FundAccount));
            }
            catch (Exception ex)
            {
                AccountConfig = Config.Open(String.Format(@"data\BowXF.{0}.config.Error", SecuUser.FundAccount));
                UcfContext.LogException(ex);
            }
            finally
            {
                try
                {
                    // Same backup refresh as in Load, keyed by the fund account.
                    AccountConfig?.Save(String.Format(@"data\BowXF.{0}.config.Error", SecuUser.FundAccount));
                }
                catch (Exception ex)
                {
                    UcfContext.LogException(ex);
                }

            }
        }
        /// <summary>
        /// 保存全局配置信息。
        /// </summary>
        public void Save()
        {
            try
            {
                // The user config is written only after Load and when it holds at least one
                // module, so an empty document never replaces the file. Both writes share one try,
                // so if the first throws the account config is not written and the error is only
                // logged.
                if (isInited && UserConfig.Modules.Count > 0)
                {
                    UserConfig?.Save(@"BowXF.config");
                }
                // The account config is written only while a securities user is set, to that
                // user's fund-account path.
                if (SecuUser != null && AccountConfig.Modules.Count > 0)
                {
                    AccountConfig?.Save(String.Format(@"data\BowXF.{0}.config", SecuUser.FundAccount));
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }

            // Runs whether or not the config writes succeeded; it is outside the try, so an
            // exception from a user's SaveData leaves Save.
            foreach (var user in SecuUsers)
            {
                user.SaveData();
            }
        }
        
        /// <summary>
        /// Unlike Save, this writes without the isInited or module checks. True picks the account
        /// file, which needs SecuUser. It returns false only when a write throws, after logging; a
        /// null config is skipped and still gives true.
        /// </summary>
        public bool SaveUserConfig(bool isAccountConfig = false)
        {
            try
            {
                if (isAccountConfig)
                {
                    AccountConfig?.Save(String.Format(@"data\BowXF.{0}.config", SecuUser.FundAccount));
                }
                else
                {
                    UserConfig?.Save(@"BowXF.config");
                }
                return true;
            }
            catch (Exception e)
            {
                UcfContext.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// 保存全局配置信息。
        /// </summary>
        public void SaveBackup()
        {
            // Writes only the ".Error" copies and does not check module counts, so an empty
            // document can become the backup.
            try
            {
                if (isInited)
                {
                    UserConfig?.Save(@"BowXF.config.Error");
                }
                if (SecuUser != null)
                {
                    AccountConfig?.Save(String.Format(@"data\BowXF.{0}.config.Error", SecuUser.FundAccount));
                }
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }
        }

        /// <summary>
        /// 设置运行模式。
        /// </summary>
        /// <param name="runMode">运行模式。</param>
        public void SetRunMode(RunMode runMode)
        {
            // The only way to change RunMode after Load, since its setter is private.
            RunMode = runMode;
        }

        /// <summary>
        /// 判断是否时离线模式。
        /// </summary>
        /// <returns>离线返回true，否则返回false。</returns>
        public bool IsQuoteOfflineMode()
        {
            // Online only when RunMode is Default and neither query nor swap mode is on. For
            // example, Lite gives true, and Default with IsSwapMode gives true; the OTC flags are
            // not consulted.
            var flag = true;
            if ((RunMode == RunMode.Default) && !IsQryMode && !IsSwapMode)
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// A missing key in SystemConfig means the button is enabled; when the key is present, the
        /// value comes from SettingService under the same name.
        /// </summary>
        private bool IsEnableEyesButtonGet()
        {
            if (!SystemConfig.HasItem("IsEnableEyesButton"))
            {
                return true;
            }
            return SettingService.Read<bool>("IsEnableEyesButton");
        }



        /// <summary>
        /// Messages and amount units of 074's ETF order panel.
        /// </summary>
        public const string ERROR_ETF_CODE = "请输入正确的ETF代码！";
        public const string ERROR_SHARE_COUNT = "请输入正确的委托数量";
        public const string OVER_LIMIT_SHARE_COUNT = "超出限制的委托数量";
        public const string UNIT_PORTION = "（单位：份）";
        public const string UNIT_BATCH = "（单位：篮）";
        public const string UNIT_SHARE = "（单位：股）";
        /// <summary>
        /// The {0} placeholder takes the ETF code through string.Format.
        /// </summary>
        public const string ERROR_NOT_FOUND_ETF = "未找到{0}的最小申赎单位";

        /// <summary>
        /// Order properties the order panels compare against; no file gives the counter's code of
        /// the after-hours property, so it is a compare-only token of its own name.
        /// </summary>
        public static class EntrustProp
        {
            public const string AFTER = "AFTER";
        }
	}
}
