/*
 * Holds the quantization module's process-wide state: the session (server, cookie container,
 * account name and password), the HTTP API client, the polling object, the per-user config and the
 * client config. The static constructor runs on first access to any member. It copies the session
 * from the global login context, reads the IS_QUERY_SERVER setting to decide which API client to
 * build, then calls ReadQuantizationUserConfig, which needs both UserName and that client to be
 * set already. Callers reach the built client through GetApi, and UserConfigSave writes the config
 * back to the per-user file it was read from.
 */
using TORREBEX.Log;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

using System.Net;
using System.Windows;

using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Controls;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Quantization.HttpRequest;
using System.IO;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.Core;
using TORREBEX.WPF.Core;
using Bribebex.PTrade.Quantization.Views;

namespace Bribebex.PTrade.Quantization
{
    public static partial class QuantizationStatic
    {
        #region 量化配置文件变量区
        public const string UserConfigPath = @"Users\Quantization\";
        public const string QUANTIZATION_ZALBELIX = "ZALBELIX";
        public const string QUANTIZATION_COMMON = "common";
        public const string QUANTIZATION_TRADE = "trade";
        public const string QUANTIZATION_BACKTEST = "backtest";
        public const string QUANTIZATION_PARAMS = "params";
        public const string ZALBELIX_STOCK = "stock";

        public const string QuantizationTradeLogPath = @"Users\QuantizationTradeLog";
        /// <summary>
        /// Per-user settings read from USER_CONFIG_PATH + UserName + SAVE_JSON_FILE_PATH by
        /// ReadQuantizationUserConfig and written back by UserConfigSave.
        /// </summary>
        public static Config UserConfig { get; set; }
        #endregion

        #region 量化接口变量区
        /// <summary>
        /// The static constructor creates only one of Api and ApiV2, chosen by IsQueryServer, and
        /// leaves the other unassigned; GetApi returns the one that matches the flag.
        /// </summary>
        public static QuantizationHttpRequestApi Api { get; set; }
        public static QuantizationHttpRequestApiV2 ApiV2 { get; set; }
        public static QuantizationHttpPolling Polling { get; set; }
        public static CookieContainer SvrContainer { get; set; }
        public static string Server { get; set; }
        public static string UserName { get; set; }
        public static string PassWord { get; set; }
        public static string AccountType { get; set; }
        #endregion

        #region 量化账户变量区（行情用账户登录）
        public static bool IsRZRQLogin { get; set; } = false;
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
        public static string WQuantBackTestId { get; set; } = null;

        public static bool IsZipLogModel { get; set; } = true;
        public static string TradeLogInfo { get; set; } = null;
        #endregion

        #region 交易套利变量区
        public static ClientConfigInfo ClientConfig = null;
        #endregion

        #region RSI现货量化变量区
        public static List<RSIStockData> listRSIStockData { get; set; } = null;
        #endregion



        public static ZALBELIXTradeStockPoolInfo ZALBELIXStaticTradeStockPoolInfo = new ZALBELIXTradeStockPoolInfo();

        public static bool IsQueryServer { get; set; } = false;

        public static string TradeBatchLogInfo { get; set; } = null;

        #region 变量初始化
        /// <summary>
        /// 构造函数
        /// </summary>
        static QuantizationStatic()
        {

            {
                // If the global context is null, the session fields keep their defaults, so
                // UserName stays null and the config path below gets no user segment.
                var global = (Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<IGlobal>();
                if (global != null)
                {
                    Server = global.QuantizationContext.Server;
                    SvrContainer = global.QuantizationContext.CookieContainer;
                    UserName = global.SecuUser.FundAccount;
                    PassWord = global.SecuUser.Password;
                }
                // This is read before any client is created because it decides which of the two
                // API classes is built.
                IsQueryServer = SettingService.Read<bool>(Enums.GetDescription(HsLanguage.Back_Test.IS_QUERY_SERVER));
                if (IsQueryServer)
                {
                    ApiV2 = new QuantizationHttpRequestApiV2();
                }
                else
                {
                    Api = new QuantizationHttpRequestApi();
                }
                
                Polling = new QuantizationHttpPolling();
                AccountType = "stock";

                #region 账户用户配置文件读取
                // This has to run after UserName and the API client are set, because it builds the
                // file path from UserName and calls GetApi().GetClientConfig().
                ReadQuantizationUserConfig();
                #endregion
            }
        }
        #endregion
        /// <summary>
        /// 读取量化配置文件
        /// </summary>

        #region 辅助共通
        /// <summary>
        /// Takes the quant session (server, cookies, account) again from the logged-in context,
        /// as the static constructor does; called after a re-login.
        /// </summary>
        public static void CheckQuantizationVisionValid()
        {
            // If the global context is null, the session values from the last successful copy stay
            // in place.
            var global = (Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<IGlobal>();
            if (global != null)
            {
                Server = global.QuantizationContext.Server;
                SvrContainer = global.QuantizationContext.CookieContainer;
                UserName = global.SecuUser.FundAccount;
                PassWord = global.SecuUser.Password;
            }
        }

        public static void ReadQuantizationUserConfig()
        {
            if (!Directory.Exists(Enums.GetDescription(HsLanguage.Back_Test.USER_CONFIG_PATH)))
            {
                Directory.CreateDirectory(Enums.GetDescription(HsLanguage.Back_Test.USER_CONFIG_PATH));
            }
            // The fresh Config is assigned first, so if Open throws, UserConfig is an empty config
            // and not null or stale.
            UserConfig = new Config();
            try
            {
                // String concatenation treats a null UserName as empty, so a user "A1" gets dir +
                // "A1" + suffix and a null user gets dir + suffix.
                UserConfig = Config.Open(Enums.GetDescription(HsLanguage.Back_Test.USER_CONFIG_PATH) + UserName + Enums.GetDescription(HsLanguage.Back_Test.SAVE_JSON_FILE_PATH));
            }
            catch (Exception exp)
            {
                UcfContext.LogException(exp);
            }
            //初始化客户端配置参数
            var qqRet = QuantizationStatic.GetApi().GetClientConfig();
            // A null reply or a nonzero ErrorNo both fall back to defaults with back-testing
            // enabled and an empty UploadFileForm.
            if (qqRet != null && qqRet.ErrorNo == 0)
            {
                ClientConfig = qqRet.Result;
            }
            else
            {
                ClientConfig = new ClientConfigInfo();
                ClientConfig.DisableBackTest = false;
                ClientConfig.UploadFileForm = "";
            }
        }
        public static void UserConfigSave()
        {
            try
            {
                // This writes to the same path it was read from, so changing UserName between the
                // read and the save writes a different user's file; a null UserConfig skips the
                // save.
                UserConfig?.Save(Enums.GetDescription(HsLanguage.Back_Test.USER_CONFIG_PATH) + UserName + Enums.GetDescription(HsLanguage.Back_Test.SAVE_JSON_FILE_PATH));
            }
            catch(Exception exp)
            {
                UcfContext.LogException(exp);
                
            }
            

        }
        public static IHttpRequestApi GetApi()
        {
            // IsQueryServer is checked on each call, so a caller gets whichever client matches the
            // current flag value.
            if (IsQueryServer)
            {
                return ApiV2;
            }
            else
            {
                return Api;
            }
        }
        #endregion
    }
}
