/*
 * Builds the quantization server login sessions from system configuration once, on first use of
 * the class, and exposes static calls that forward to them. The static constructor reads server
 * lists where each config entry's value is an address and its IsVp attribute a VIP flag. It picks
 * the ordinary or credit list for the main session using a digit from terminal config, and adds a
 * backtest (BT) session and a smart-invest session. Login, relogin and server id updates go to
 * both main and BT sessions, while smart-invest is started on its own.
 */
using System;
using System.Collections.Generic;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Core
{
    public static class QuantizationLoginHelper
    {
        public const string QUANTIZATION_SERVER = "System/Quantization/Server";
        public const string QUANTIZATION_SERVER1 = "System/Quantization/Server1";
        public const string QUANTIZATION_BTSERVER = "System/Quantization/BTServer";
        public const string QUANTIZATION_SMART_INVEST_SERVER = "System/Quantization/SmartInvestServer";

        /// <summary>
        /// Field initializers run before the static constructor body, so Global is already set when
        /// the constructor reads SystemConfig through it.
        /// </summary>
        private static Global Global = (Global)IoC.Get<TradeApi.IGlobal>();
        private static List<QuantServerInfo> Servers;  // 两融普通账户的IP列表
        private static List<QuantServerInfo> Servers1;  // 两融信用账户的IP列表
        /// <summary>
        /// Always assigned by the static constructor, though the server list it gets is null when
        /// the chosen config section is absent.
        /// </summary>
        private static QuantizationAutoLogin autoLogin;
        private static List<QuantServerInfo> BTServers;
        /// <summary>
        /// Stays null unless the BT section holds at least one entry, which is why every call on it
        /// uses ?. .
        /// </summary>
        private static QuantizationAutoLogin btAutoLogin;
        private static QuantizationAutoLogin smartInvestAutoLogin;

        static QuantizationLoginHelper()
        {
            ConfigItem servers = Global.SystemConfig.GetItem(QUANTIZATION_SERVER);
            if (servers != null)
            {
                Servers = new List<QuantServerInfo>();
                foreach (var item in servers.Items)
                {
                    QuantServerInfo server = new QuantServerInfo();
                    server.ServerAddress = item.Value;
                    // Only the exact string "true" marks a VIP server; any other attribute value
                    // gives false.
                    server.IsVip = item.GetAttribute(@"IsVp") == "true";
                    Servers.Add(server);
                }
            }

            ConfigItem servers1 = Global.SystemConfig.GetItem(QUANTIZATION_SERVER1);
            if (servers1 != null)
            {
                Servers1 = new List<QuantServerInfo>();
                foreach (var item in servers1.Items)
                {
                    QuantServerInfo server = new QuantServerInfo();
                    server.ServerAddress = item.Value;
                    server.IsVip = item.GetAttribute(@"IsVp") == "true";
                    Servers1.Add(server);
                }
            }

            ReadAccountExchangeType();
            int nExchangeTypeFlag = 1; // 什么类型都可以登录
            if (nExchangeTypeMode == 1)
            {
                nExchangeTypeFlag = 2; // 只能登录信用账户
            }
            // Mode 1 gives flag 2 and so the credit list Servers1; any other mode, such as the
            // default 0, gives flag 1 and the ordinary list Servers.
            autoLogin = new QuantizationAutoLogin(SelectExchangeList(nExchangeTypeFlag), false, false);

            ConfigItem btservers = Global.SystemConfig.GetItem(QUANTIZATION_BTSERVER);
            if (btservers != null)
            {
                BTServers = new List<QuantServerInfo>();
                foreach (var item in btservers.Items)
                {
                    QuantServerInfo server = new QuantServerInfo();
                    server.ServerAddress = item.Value;
                    server.IsVip = item.GetAttribute(@"IsVp") == "true";
                    BTServers.Add(server);
                }
                if (BTServers.Count > 0)
                {
                    // BT is flagged as enabled only together with creating its session, so an
                    // empty BT section leaves it off.
                    Global.QuantizationContext.IsBTEnable = true;
                    btAutoLogin = new QuantizationAutoLogin(BTServers, true, false);
                }
            }

            List<QuantServerInfo> smartInvestServers = new List<QuantServerInfo>();
            ConfigItem smartInvestConfig = Global.SystemConfig.GetItem(QUANTIZATION_SMART_INVEST_SERVER);
            if (smartInvestConfig != null)
            {
                foreach (var item in smartInvestConfig.Items)
                {
                    // Unlike the other lists, blank entries are skipped here, and the list exists
                    // even without a section, so the smart-invest session is always created.
                    if (!string.IsNullOrEmpty(item.Value))
                    {
                        QuantServerInfo server = new QuantServerInfo();
                        server.ServerAddress = item.Value;
                        server.IsVip = item.GetAttribute(@"IsVp") == "true";
                        smartInvestServers.Add(server);
                    }
                }
            }
            smartInvestAutoLogin = new QuantizationAutoLogin(smartInvestServers, false, true);
        }

        public static void AutoLogin(string account, string pwd)
        {
            // Both sessions get the same credentials; BT is skipped when it was never created.
            autoLogin?.StartUpAutoLogin(account, pwd);
            btAutoLogin?.StartUpAutoLogin(account, pwd);
        }

        public static void SmartInvestAutoLogin(string account, string pwd)
        {
            smartInvestAutoLogin?.StartUpAutoLogin(account, pwd);
        }

        public static void ReLogin()
        {
            autoLogin?.ReLogin();
            btAutoLogin?.ReLogin();
        }

        /// <summary>
        /// Stays 0 unless ReadAccountExchangeType finds a third character.
        /// </summary>
        private static int nExchangeTypeMode = 0;
        private static void ReadAccountExchangeType()
        {
            string strExchangeType = TradeHelper.GetTerminalConfigStr(1005).Trim();
            if (!string.IsNullOrEmpty(strExchangeType) && strExchangeType.Length > 2)
            {
                // Reads the third character as a digit, so "ab1" gives 1. A non-digit gives -1
                // from GetNumericValue, which leaves the constructor on flag 1.
                nExchangeTypeMode = (int)char.GetNumericValue(strExchangeType.ToCharArray(2, 1)[0]);
            }
        }

        public static void UpdateQuantServerId(string quantServerId)
        {
            autoLogin?.UpdateQuantServerId(quantServerId);
            btAutoLogin?.UpdateQuantServerId(quantServerId);
        }
        
        /// <summary>
        /// Flags 0 and 1 give the ordinary list, 2 the credit list, and any other value null; a
        /// list is also null if its config section was absent.
        /// </summary>
        private static List<QuantServerInfo> SelectExchangeList(int nExchType)
        {
            List<QuantServerInfo> ServersIP = null;
            switch (nExchType)
            {
                case 0:
                case 1: ServersIP = Servers; break;
                case 2: ServersIP = Servers1; break;

                default: break;
            }
            return ServersIP;
        }

        /// <summary>
        /// Returns false and changes nothing when the selected list is missing or empty. Otherwise
        /// the main session switches to that list before relogging, while BT relogs on its own
        /// unchanged list.
        /// </summary>
        public static bool ReLogin(int nExchType)
        {
            List<QuantServerInfo> ServersIP = SelectExchangeList(nExchType);
            if (ServersIP == null || 1 > ServersIP.Count)
            {
                return false;
            }
            autoLogin?.UpdateServersInfo(ServersIP);
            autoLogin?.ReLogin();
            btAutoLogin?.ReLogin();
            return true;
        }
        /// <summary>
        /// Only the main session tracks the Python version; the BT session is not updated.
        /// </summary>
        public static void UpdatePythonVersion(string pythonVersion)
        {
            autoLogin?.UpdatePythonVersion(pythonVersion);
        }

        public static string GetPythonVersionContent()
        {
            return autoLogin?.GetPythonVersionContent();
        }

        public static bool IsVersionQueryed()
        {
            // No null check is needed because the static constructor always assigns autoLogin.
            return autoLogin.IsVersionQueryed();
        }

      
        public static void LocalLogin(string account,string pwd)
        {
            autoLogin?.LocalLogin( account,pwd);
        }
    }
}
