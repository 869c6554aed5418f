/*
 * Builds the operation-station string sent to the trading counter. GetOpStationFormat asks the
 * counter for a format template and falls back to the System/OpStationFormat config item when the
 * query throws or returns blank. GetOpStation fills that template with length-limited machine and
 * connection values, unless the Securities setting reads "ixvirel", in which case it returns
 * terminal info from the native gs_terminfo library. That native result is cached per user type in
 * static fields shared by all callers. An empty result is never cached, so the next call tries
 * again.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Bribebex.License;

namespace Bribebex.PTrade.Core
{
    /// <summary>
    /// 操作站点帮助类
    /// </summary>
    public static class StationHelper
    {
        /// <summary>
        /// Per-user-type caches of native terminal info; the default one serves every type other
        /// than Futu and Option. Each stays null until a non-empty result arrives.
        /// </summary>
        private static string ixvirelDefaultOpStation;
        private static string ixvirelFutuOpStation;
        private static string ixvirelOptionOpStation;

        /// <summary>
        /// The path is relative to the process's DLL search location, so the library must ship
        /// under Libs\Ixvirel beside the executable.
        /// </summary>
        [DllImport(@"Libs\Ixvirel\gs_terminfo.dll", EntryPoint = "GetIxvirelTermInfo")]
        private static extern bool AlnonexGetIxvirelTermInfo(string pszConnIPport, string pszUserTnv, StringBuilder pszGsTermInfo, ref int nInfoLen);

        /// <summary>
        /// 获取操作站点格式
        /// </summary>
        /// <param name="fundAccount"></param>
        /// <param name="assetProp"></param>
        /// <returns></returns>
        public static async Task<string> GetOpStationFormat(string fundAccount, char assetProp)
        {
            string opStationFormat;
            try
            {
                // The counter is tried first; an empty account or a '\0' asset property returns
                // empty without sending a request.
                opStationFormat = await GetOpStationFormatByQuery(fundAccount, assetProp);
            }
            catch (Exception ex)
            {
                // Any failure in the query is logged and treated as blank, so the config fallback
                // still runs.
                UcfContext.LogException(ex);
                opStationFormat = string.Empty;
            }
            // Uses IsNullOrWhiteSpace, so a reply of only spaces also falls back to config.
            if (string.IsNullOrWhiteSpace(opStationFormat))
            {
                opStationFormat = GetOpStationFormatByConfig();
            }
            return opStationFormat;
        }
        /// <summary>
        /// 通过配置项"/System/OpStationFormat"获取
        /// </summary>
        /// <returns></returns>
        private static string GetOpStationFormatByConfig()
        {
            var configItem = ((Bribebex.PBOXFAST.Infrastructure.Global)IoC.Get<IGlobal>()).SystemConfig.GetItem("System/OpStationFormat");
            var opStationFormat = configItem.GetAttribute("value_s");
            try
            {
                // An encrypted value_s attribute takes priority over the element's plain Value; if
                // decryption fails, the catch returns empty.
                if (!string.IsNullOrEmpty(opStationFormat))
                {
                    return LicenseHelper.Decrypt(opStationFormat);
                }
                if (!string.IsNullOrEmpty(configItem.Value))
                {
                    return configItem.Value;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                UcfContext.LogException(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 通过查询柜台获取
        /// </summary>
        /// <param name="fundAccount"></param>
        /// <param name="assetProp"></param>
        /// <returns></returns>
        private static async Task<string> GetOpStationFormatByQuery(string fundAccount, char assetProp)
        {
            // '\0' is the default char value, so an unset asset property skips the query.
            if (string.IsNullOrEmpty(fundAccount) || assetProp == '\0')
            {
                return string.Empty;
            }
            var api = new PTradeApi();
            var request = new QueryOpStationFormatRequest
            {
                FundAccount = fundAccount,
                AssetProp = assetProp
            };
            var reply = await api.QueryOpStationFormat(request);
            // An error reply gives empty instead of throwing, and the caller handles it like any
            // blank format.
            if (!reply.HasError)
            {
                return reply.Response.OpStationFormat;
            }
            return string.Empty;
        }


        //申报的时候需要修改申报委托信息(string entrustExtra)
        public static string GetOpStation(string format, UserType userType, IT2DataHandler t2 = null, string entrustExtra = null)
        {
            // When the Securities format setting reads "ixvirel", the supplied format is ignored
            // entirely and the native terminal info is returned.
            if (SettingService.Read<string>("System/OpStationFormat/Securities") == "ixvirel")
            {
                return GetIxvirelOpStation(userType, t2);
            }

            // Placeholders: {0} app version, {1} real IP, {2} local IP, {3} MAC, {4} CPU serial,
            // {5} disk serial, {6} partition info, {7} volume serial, {8} host name, {9} OS
            // version, {10} trade IP, {11} trade name, {12} real port, {13} entrustExtra, {14}
            // simple version. All except {11} and {13} are cut by LengthLimit, and each IP's limit
            // depends on the IP value. A template may use any subset in any order, so "{1}|{3}"
            // gives real IP and MAC only. An index above 14 makes string.Format throw
            // FormatException.
            return string.Format(format,
                                 StationLengthLimitHelper.LengthLimit(AppEnvironment.AppVersion, StationLengthLimitHelper.GetFieldMaxLength("Version")),
                                 StationLengthLimitHelper.LengthLimit(AppEnvironment.GetRealIP(t2), StationLengthLimitHelper.GetIPFieldMaxLength(AppEnvironment.GetRealIP(t2))),
                                 StationLengthLimitHelper.LengthLimit(AppEnvironment.GetLocalIP(t2), StationLengthLimitHelper.GetIPFieldMaxLength(AppEnvironment.GetLocalIP(t2))),
                                 StationLengthLimitHelper.LengthLimit(AppEnvironment.GetMac(Convert.ToChar(" ")), StationLengthLimitHelper.GetFieldMaxLength("Mac")),
                                 StationLengthLimitHelper.LengthLimit(AppEnvironment.CPUSerialNumber, StationLengthLimitHelper.GetFieldMaxLength("CPU")),
                                 StationLengthLimitHelper.LengthLimit(AppEnvironment.DiskSerialNumber, StationLengthLimitHelper.GetFieldMaxLength("Disk")),
                                 StationLengthLimitHelper.LengthLimit(AppEnvironment.DiskPartitionInfo, StationLengthLimitHelper.GetFieldMaxLength("DiskPartitionInfo")),
                                 StationLengthLimitHelper.LengthLimit(AppEnvironment.DiskVolumeSerialNumber, StationLengthLimitHelper.GetFieldMaxLength("DiskVolumeSerialNumber")),
                                 StationLengthLimitHelper.LengthLimit(AppEnvironment.HostName, StationLengthLimitHelper.GetFieldMaxLength("HostName")),
                                 StationLengthLimitHelper.LengthLimit(AppEnvironment.OSVersion, StationLengthLimitHelper.GetFieldMaxLength("OSVersion")),
                                 //登录前置服务器时，参数分别代表本地电脑与交易服务器进行通信的IP地址、hostname、端口
                                 StationLengthLimitHelper.LengthLimit(AppEnvironment.GetTradeIp(t2), StationLengthLimitHelper.GetIPFieldMaxLength(AppEnvironment.GetTradeIp(t2))),
                                 AppEnvironment.GetTradeName(t2),
                                 StationLengthLimitHelper.LengthLimit(AppEnvironment.GetRealPort(t2).ToString(), StationLengthLimitHelper.GetFieldMaxLength("RealPort")),
                                 //递增委托 追加申报委托的requestparams
                                 entrustExtra == null ? entrustExtra : entrustExtra,
                                StationLengthLimitHelper.LengthLimit(AppEnvironment.AppSimpleVersion, StationLengthLimitHelper.GetFieldMaxLength("Version")));
        }


        private static string GetIxvirelOpStation(UserType userType, IT2DataHandler t2)
        {
            // Futu and Option each have their own cache; every other UserType shares the default
            // one.
            if (userType == UserType.Futu)
            {
                if (string.IsNullOrEmpty(ixvirelFutuOpStation))
                {
                    // t2 matters only on the first successful fetch; later calls return the cached
                    // string even for a different handler.
                    ixvirelFutuOpStation = GetIxvirelTermInfo(t2);
                }
                return ixvirelFutuOpStation;
            }
            if (userType == UserType.Option)
            {
                if (string.IsNullOrEmpty(ixvirelOptionOpStation))
                {
                    ixvirelOptionOpStation = GetIxvirelTermInfo(t2);
                }
                return ixvirelOptionOpStation;
            }

            if (string.IsNullOrEmpty(ixvirelDefaultOpStation))
            {
                ixvirelDefaultOpStation = GetIxvirelTermInfo(t2);
            }
            return ixvirelDefaultOpStation;
        }

        /// <summary>
        /// 终端信息
        /// </summary>
        /// <param name="t2"></param>
        /// <returns></returns>
        public static string GetIxvirelTermInfo(IT2DataHandler t2)
        {
            if (t2 == null)
            {
                // A null handler falls back to the shared UcfContext.T2.
                t2 = UcfContext.T2;
            }

            var pszConnIPport = t2.ServerAddress;

            // AppVersion must contain a 'V' followed by at least six characters, or the indexing
            // throws. For "AV1234567", the text after the 'V' is "1234567", Substring(2,4) gives
            // "3456", and the result is "PTRADE3456".
            var pszUserTnv = string.Format("PTRADE{0}", AppEnvironment.AppVersion.Split(new[] { 'V' })[1].Substring(2, 4));

            // The buffer holds 500 characters. nInfoLen starts at 0 and is passed by ref, so the
            // native side can report a length, which is only logged.
            var pszGsTermInfo = new StringBuilder(500);
            var nInfoLen = 0;
            var result = AlnonexGetIxvirelTermInfo(pszConnIPport, pszUserTnv, pszGsTermInfo, ref nInfoLen);

            LogHelper.LogInfo(string.Format("调用GetIxvirelTermInfo，pszConnIPport={0}，pszUserTnv={1}，返回pszGsTermInfo={2}，nInfoLen={3}", pszConnIPport, pszUserTnv, pszGsTermInfo, nInfoLen));

            // On false, the buffer is discarded and empty is returned, which GetIxvirelOpStation
            // leaves uncached.
            if (result)
            {
                return pszGsTermInfo.ToString();
            }
            return string.Empty;
        }

    }
}
