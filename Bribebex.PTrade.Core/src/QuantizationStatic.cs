/*
 * Holds the quantization session as process-wide static state: login names and passwords, the
 * server address and cookies, the HTTP API client, the poller, the per-user XML config and the
 * client config returned by the server. The static constructor runs on first use of a static
 * property or method. It copies the server, cookies and securities login from the global context,
 * builds one of two API clients depending on the System/Quantization/IsUseQueryService setting,
 * creates the poller, and then calls ReadQuantizationUserConfig, which needs that client already
 * built. GetApi returns whichever client matches IsQueryServer. UserConfigSave writes the config
 * back to the same user-named file it was loaded from.
 */
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Core.Quantization.HttpRequest;
using Bribebex.PTrade.Core.Quantization.Models;
using System;
using System.Collections.Generic;
using System.Net;
using QUABERIX.Common.Models;
using TORREBEX.WPF.Core;
using System.IO;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Core
{
    public static class QuantizationStatic
    {
        /// <summary>
        /// When a global exists, the static constructor fills UserName and PassWord from the global
        /// securities account. UserName also names the config file.
        /// </summary>
        public static string UserName { get; set; } = null;
        public static string PassWord { get; set; } = null;
        public static string AccountType { get; set; } = null;//PTRADE_INTERFACE

        public static bool IsRZRQLogin { get; set; } = false;//是否为信用账户

        public static string CreUserName { get; set; } = null;
        public static string CrePassWord { get; set; } = null;

        public static string FutuUserName { get; set; } = null;
        public static string FutuPassWord { get; set; } = null;
        public static string OptionUserName { get; set; } = null;
        public static string OptionPassWord { get; set; } = null;
        public static string StrategyMallTradeId { get; set; } = null;

        public static string StrategyMallType { get; set; } = null;

        public static string ZALBELIXTradeId { get; set; } = null;

        public static string ZALBELIXBackTestId { get; set; } = null;

        /// <summary>
        /// 当前运行回测的对应的回测Id
        /// </summary>
        public static string WQuantBackTestId { get; set; } = null;

        /// <summary>
        /// 设置是否为只打印模型输出日志 
        /// 默认true
        /// </summary>
        public static bool IsZipLogModel { get; set; } = true;

        /// <summary>
        /// 交易运行时的日志信息
        /// </summary>
        public static string TradeLogInfo { get; set; } = null;

        /// <summary>
        /// Set by ReadQuantizationUserConfig, either to the server's result or to a locally built
        /// default.
        /// </summary>
        public static ClientConfigInfo ClientConfig = null;

        public static List<RSIStockData> listRSIStockData { get; set; } = null;
        //预选股
        public static ZALBELIXTradeStockPoolInfo ZALBELIXStaticTradeStockPoolInfo = new ZALBELIXTradeStockPoolInfo();


        /// <summary>
        /// 使用查询服务
        /// </summary>
        public static bool IsQueryServer { get; set; } = false;
        /// <summary>
        /// Only one of Api and ApiV2 is created, chosen by IsQueryServer; GetApi picks the matching
        /// one.
        /// </summary>
        public static QuantizationHttpRequestApi Api { get; set; }
        public static QuantizationHttpRequestApiV2 ApiV2 { get; set; }
        public static QuantizationHttpPolling Polling { get; set; }

        /// <summary>
        /// Loaded from and saved to UserConfigPath + UserName + ".xml".
        /// </summary>
        public static Config UserConfig { get; set; }
        public static CookieContainer SvrContainer { get; set; }

        public static string Server { get; set; }
        static QuantizationStatic()
        {
            
            // When no global is registered, Server, SvrContainer, UserName and PassWord keep their
            // earlier values.
            Global global = (Global)IoC.Get<IGlobal>();
            if (global != null)
            {
                Server = global.QuantizationContext.Server;
                SvrContainer = global.QuantizationContext.CookieContainer;
                UserName = global.SecuUser.FundAccount;
                PassWord = global.SecuUser.Password;
            }

            IsQueryServer = SettingService.Read<bool>("System/Quantization/IsUseQueryService");
            if (IsQueryServer)
            {
                ApiV2 = new QuantizationHttpRequestApiV2();
            }
            else
            {
                Api = new QuantizationHttpRequestApi();
            }

            Polling = new QuantizationHttpPolling();
            AccountType = "PTRADE_INTERFACE";

            // This call must come after the API client is created above, because it calls
            // GetApi().GetClientConfig().
            ReadQuantizationUserConfig();
        }


        /// <summary>
        /// 批量交易时的日志信息
        /// </summary>
        public static string TradeBatchLogInfo { get; set; } = null;


        /// <summary>
        /// A relative path, so it resolves against the process working directory.
        /// </summary>
        public const string UserConfigPath = "Users\\Quantization\\";
        public const string QUANTIZATION_ZALBELIX = "ZALBELIX";
        public const string QUANTIZATION_COMMON = "common";
        public const string QUANTIZATION_TRADE = "trade";
        public const string QUANTIZATION_BACKTEST = "backtest";
        public const string QUANTIZATION_PARAMS = "params";
        public const string ZALBELIX_STOCK = "stock";


        /// <summary>
        /// 性能调试数据
        /// </summary>
        public const string QuantizationTradeLogPath = "Users\\QuantizationTradeLog";
        public static void ReadQuantizationUserConfig()
        {
            if (!Directory.Exists(UserConfigPath))
            {
                Directory.CreateDirectory(UserConfigPath);
            }

            // Starting with an empty Config keeps UserConfig usable rather than null when the file
            // cannot be opened.
            UserConfig = new Config();
            try
            {
                // Example: UserName "A100" opens Users\Quantization\A100.xml. A null UserName
                // concatenates as empty, giving Users\Quantization\.xml.
                UserConfig = Config.Open(UserConfigPath + UserName + ".xml");
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }

            // This server request runs inside the static constructor on first use of the class.
            var m = GetApi().GetClientConfig();
            // A null response and a nonzero ErrorNo both fall back to the local defaults below.
            if (m != null && m.ErrorNo == 0)
            {
                ClientConfig = m.Result;

            }
            else
            {
                // The defaults leave back testing enabled, the upload form empty and login_type 0.
                ClientConfig = new ClientConfigInfo();
                ClientConfig.DisableBackTest = false;
                ClientConfig.UploadFileForm = "";
                ClientConfig.login_type = 0;
            }

        }

        public static void UserConfigSave()
        {
            try
            {
                // Nothing is written when UserConfig is null, and save errors are logged rather
                // than rethrown.
                UserConfig?.Save(UserConfigPath + UserName + ".xml");
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
            }

        }

        public static IHttpRequestApi GetApi()
        {
            if (IsQueryServer)
            {
                return ApiV2;
            }
            else
            {
                return Api;
            }
        }
    }

    /// <summary>
    /// python当前运行的策略名称
    /// </summary>
    public static class PythonStrategyStatic
    {
        public static string RunningPythonStrategy { get; set; } = "";//示例："策略名称(策略ID)"(一次仅能运行一个策略)
    }
}
