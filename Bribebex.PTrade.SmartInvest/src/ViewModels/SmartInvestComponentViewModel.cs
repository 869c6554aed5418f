/*
 * Connects the host trade session to the shared AI robot context and feeds that context with
 * account data. The constructor copies account and setting values into the static AIRobotStatic
 * and AIRobotContext members and decides license permission. It also registers observers that turn
 * robot panel messages into host route messages, warnings or a new query target. When the panel
 * opens with permission, it subscribes to login messages, starts a one-shot timer and either
 * reuses an existing session or starts an automatic login. Each timer tick queries the fund,
 * entrust, deal or position data named by currentPath, converts it to strategy records, publishes
 * them on the UI thread and re-arms the timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Bribebex.Core;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Converters;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;
using System.ComponentModel.Composition;
using System.Threading;
using System.IO;
using System.Security.Cryptography;
using System.Windows;

namespace Bribebex.PTrade.SmartInvest.ViewModels
{
    /// <summary>
    /// NonShared creation policy makes MEF build a separate instance for each import, so permission
    /// and the timer are per instance, while the AIRobotStatic values it writes are shared by all
    /// of them.
    /// </summary>
    [Export("SmartInvestComponentViewModel", typeof(IPlugin)), PartCreationPolicy(CreationPolicy.NonShared)]
    public class SmartInvestComponentViewModel : Bribebex.PTrade.Core.Plugin
    {
        /// <summary>
        /// Set to true only by StrategyEncryption or PermissionLogic; OnOpened reads it to decide
        /// between showing the login error and starting login and polling.
        /// </summary>
        private bool permission = false;
        /// <summary>
        /// Holds a yyyyMMdd expiry string, which is passed to AIDateSetting once a login succeeds.
        /// </summary>
        private string permissionDate = "";
        /// <summary>
        /// One-shot timer (period -1) whose callback is QueryTradeInfo; RefreshStrategyInfos
        /// re-arms it, and OnClosed disposes it and sets it to null.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Filled lazily by GetExchangeStatusName; while the lookup finds nothing it stays null and
        /// the lookup is repeated on the next call.
        /// </summary>
        private ConfigItem eWindTradeOrdStatusConfig;
        /// <summary>
        /// Selects the query branch in QueryTradeInfo and is replaced by the AITradeQuery observer;
        /// a value that matches no case queries nothing but still re-arms the timer.
        /// </summary>
        private string currentPath = "FUND";
        private DictionaryConverter dictionaryConverter;
        private Predicate<EntrustQryResponse> entrustFilter;
        private Predicate<DealQryResponse> dealFilter;
        private Predicate<PositionQryResponse> positionFilter;

        public SmartInvestComponentViewModel()
        {
            dictionaryConverter = new DictionaryConverter();

            // The three filters drop records whose ExchangeType is "R" or "S" before they are
            // converted and published.
            entrustFilter = o => o.ExchangeType != "R" && o.ExchangeType != "S";
            dealFilter = o => o.ExchangeType != "R" && o.ExchangeType != "S";
            positionFilter = o => o.ExchangeType != "R" && o.ExchangeType != "S";

            IsLogin = false;
            // The account id must be stored before PermissionLogic runs, because
            // StrategyEncryption compares the decrypted license text against
            // AIRobotStatic.USER_ID.
            AIRobotStatic.USER_ID = this.SecuUser.FundAccount;
            AIRobotStatic.accountType = AIRobotStatic.AccountType.AccountType_PTrade;
            AIRobotStatic.IsCanBackTest = TradeHelper.GetTerminalConfig(1006);
            AIRobotStatic.SetQueryServer(SettingService.Read<bool>("IsQueryServer"));
            AIRobotContext.IsQueryServer = SettingService.Read<bool>("IsQueryServer");
            AIRobotContext.IsSmartInvestPopModelParam = SettingService.Read<bool>("IsSmartInvestPopModelParam");
            AIRobotContext.IsSmartInvestShowModelId = SettingService.Read<bool>("IsSmartInvestShowModelId");

            // Permission is decided once, here in the constructor, so OnOpened only reads the
            // result.
            this.PermissionLogic();
            AIRobotContext.ReadUserConfig();

            // 向上级窗口注册消息路由
            AIRobotContext.RegisterPublish(AIRobotPanel.AIRobotMain);
            AIRobotContext.RegisterPublish(AIRobotPanel.PTradeAI);
            // On PageChange the route message may carry a menu path, a plugin path or both; each
            // non-empty one is published as its own RouteMessage, the menu route first.
            AIRobotContext.AddObserver(AIRobotPanel.CustomStrategy, (a, e) =>
            {
                // 切换页面操作
                if (AIRobotOperation.PageChange == a)
                {
                    AIRobotContext.AIRobotRouteMessage msg = e as AIRobotContext.AIRobotRouteMessage;
                    IEventAggregator eb = IoC.Get<IEventAggregator>();
                    // 发送菜单路由
                    if (!string.IsNullOrEmpty(msg.Menu))
                    {
                        RouteMessage routeMsg = new RouteMessage()
                        {
                            Type = RouteType.Menu,
                            Path = msg.Menu
                        };
                        eb.GetEvent<PubSubEvent<RouteMessage>>().Publish(routeMsg);
                    }
                    // 发送界面路由
                    if (!string.IsNullOrEmpty(msg.Path))
                    {
                        // Only the plugin route forwards msg.Param; the menu route carries the
                        // path alone.
                        RouteMessage routeMsg = new RouteMessage()
                        {
                            Type = RouteType.Plugin,
                            Path = msg.Path,
                            Param = msg.Param
                        };
                        eb.GetEvent<PubSubEvent<RouteMessage>>().Publish(routeMsg);
                    }
                }
            });
            // Errors reported by the strategy trade log panel are shown as warnings; the payload
            // is cast directly to string.
            AIRobotContext.AddObserver(AIRobotPanel.StrategyTradeLog, (a, e) =>
            {
                if (AIRobotOperation.Error == a)
                {
                    Notification.Warn((string)e);
                }
            });
            // A Query message switches the data set being polled, and RefreshStrategyInfos(0)
            // fires the timer at once so the new data arrives without waiting 30 seconds; before
            // OnOpened the timer is null and nothing is scheduled.
            AIRobotContext.AddObserver(AIRobotPanel.AITradeQuery, (a, e) =>
            {

                if (AIRobotOperation.Query == a)
                {
                    currentPath = e as string;
                    RefreshStrategyInfos(0);
                }
            });

            // 超级版锁交易时关闭AI窗口
            IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<Bribebex.PBOXFAST.Infrastructure.LockTradeMessage>>().Subscribe(msg =>
            {
                // The lock-trade event is marshalled to the UI thread before the robot pop-up
                // windows are cleared, since clearing them touches windows.
                Execute.OnUIThread(() =>
                {
                    AIRobotContext.ClearPopWindow(false);
                });
            });
        }

        /// <summary>
        /// Timer callback; async void lets the timer thread return while the broker query is
        /// awaited. The IsIdle check makes a tick that arrives during a running query do nothing,
        /// not even re-arm, because the running pass re-arms the timer itself when it finishes.
        /// </summary>
        private async void QueryTradeInfo(object obj)
        {
            if (IsIdle)
            {
                IsIdle = false;

                #region 查询并缓存数据
                switch (currentPath)
                {
                    case "FUND":
                        // 查询资金
                        Reply fundReply = await SecuUser.TradeData.QueryCapitalInfo();
                        // On a query error only ErrorInfo is published, on the fund error
                        // operation; the cached capital data is not read.
                        if (fundReply.HasError)
                        {
                            Execute.OnUIThread(() => AIRobotContext.Publish(AIRobotPanel.PTradeAI, AIRobotOperation.PTradeAIFundError, fundReply.ErrorInfo));
                        }
                        else
                        {
                            if (SecuUser.TradeData.CapitalInfos != null && SecuUser.TradeData.CapitalInfos.Count > 0)
                            {
                                // Takes the first capital record whose MoneyType is "0" or empty;
                                // if none matches, nothing is published for this tick.
                                CapitalQryResponse capital = SecuUser.TradeData.CapitalInfos.FirstOrDefault(s => s.MoneyType == "0" || s.MoneyType == "");
                                if (capital != null)
                                {
                                    // Receivers depend on the element order: money type name,
                                    // enable, current, fetch and fund balances, market value,
                                    // asset balance, exchange type name. Amounts use "F2", so
                                    // 1234.5 becomes "1234.50".
                                    string[] strArry = new string[8] {
                                        dictionaryConverter.Convert(capital.MoneyType,typeof(string),1101,null).ToString(),
                                        capital.EnableBalance.ToString("F2"),
                                        capital.CurrentBalance.ToString("F2"),
                                        capital.FetchBalance.ToString("F2"),
                                        capital.FundBalance.ToString("F2"),
                                        capital.MarketValue.ToString("F2"),
                                        capital.AssetBalance.ToString("F2"),
                                        dictionaryConverter.Convert(capital.ExchangeType,typeof(string),1301,null).ToString()
                                    };
                                    Execute.OnUIThread(() => AIRobotContext.Publish(AIRobotPanel.PTradeAI, AIRobotOperation.PTradeAIFund, strArry));
                                }
                            }
                        }
                        break;
                    case "ENTRUST":
                        Reply entrustReply = await SecuUser.TradeData.QueryEntrustInfo();
                        if (entrustReply.HasError)
                        {
                            Execute.OnUIThread(() => AIRobotContext.Publish(AIRobotPanel.PTradeAI, AIRobotOperation.PTradeAIEntrustError, entrustReply.ErrorInfo));
                        }
                        else
                        {
                            // The converted list is published even when it is empty, so the
                            // receiver also gets an empty result.
                            List<EntrustQryResponse> eEntrustList = SecuUser.TradeData.GetEntrustInfos(entrustFilter);
                            List<StrategyTradeEntrustInfo> infos = new List<StrategyTradeEntrustInfo>();
                            if (eEntrustList != null && eEntrustList.Count > 0)
                            {
                                foreach (var e in eEntrustList)
                                {
                                    StrategyTradeEntrustInfo StrategyEntrust = new StrategyTradeEntrustInfo();
                                    // Keeps only the part before the first '&', so "12345&2"
                                    // becomes "12345"; a null EntrustNo stays null.
                                    StrategyEntrust.entrust_no = e.EntrustNo?.Split('&')[0];
                                    StrategyEntrust.entrust_time = ParseDate(e.EntrustTime, e.EntrustDate);
                                    // EntrustBS '1' counts as a buy, so the amount stays positive
                                    // and the direction is Long; any other value negates it, so
                                    // 100 becomes -100 with direction Short.
                                    StrategyEntrust.order_amount = e.EntrustBS == '1' ? e.EntrustAmount : (0 - e.EntrustAmount);
                                    StrategyEntrust.order_direction = e.EntrustBS == '1' ? "Long" : "Short";
                                    StrategyEntrust.order_price = (decimal)e.EntrustPrice;
                                    StrategyEntrust.order_status = GetExchangeStatusName(e.EntrustStatus);
                                    // ExchangeType "1" gets the SZ suffix and every other value
                                    // gets SH, so code 000001 with type "1" becomes "000001.SZ".
                                    StrategyEntrust.stock_code = string.Format("{0}.{1}", e.StockCode, e.ExchangeType == "1" ? "SZ" : "SH");
                                    StrategyEntrust.stock_name = e.StockName;
                                    infos.Add(StrategyEntrust);
                                }
                            }
                            Execute.OnUIThread(() => AIRobotContext.Publish(AIRobotPanel.PTradeAI, AIRobotOperation.PTradeAIEntrust, infos));
                        }
                        break;
                    case "DEAL":
                        Reply dealReply = await SecuUser.TradeData.QueryDealInfo();
                        if (dealReply.HasError)
                        {
                            Execute.OnUIThread(() => AIRobotContext.Publish(AIRobotPanel.PTradeAI, AIRobotOperation.PTradeAIDealError, dealReply.ErrorInfo));
                        }
                        else
                        {
                            List<DealQryResponse> eDealList = SecuUser.TradeData.GetDealInfos(dealFilter);
                            List<StrategyTradeBusinessInfo> infos = new List<StrategyTradeBusinessInfo>();
                            if (eDealList != null && eDealList.Count > 0)
                            {
                                foreach (var d in eDealList)
                                {
                                    StrategyTradeBusinessInfo StrategyDeal = new StrategyTradeBusinessInfo();
                                    // Uses the same sign rule as entrusts: a non-'1' side makes
                                    // the traded amount negative.
                                    StrategyDeal.business_amount = d.EntrustBS == '1' ? d.BusinessAmount : (0 - d.BusinessAmount);
                                    StrategyDeal.business_balance = (decimal)d.BusinessBalance;
                                    // Combines the deal's integer time and date fields through
                                    // ParseDate, the same path used for entrust times.
                                    StrategyDeal.business_time = ParseDate(d.BusinessTime, d.Date);
                                    StrategyDeal.business_id = d.BusinessId.ToString();
                                    StrategyDeal.business_price = (decimal)d.BusinessPrice;
                                    StrategyDeal.entrust_no = d.EntrustNo?.Split('&')[0];
                                    StrategyDeal.order_direction = d.EntrustBS == '1' ? "Long" : "Short";
                                    StrategyDeal.stock_code = string.Format("{0}.{1}", d.StockCode, d.ExchangeType == "1" ? "SZ" : "SH");
                                    StrategyDeal.stock_name = d.StockName;
                                    infos.Add(StrategyDeal);
                                }
                            }
                            Execute.OnUIThread(() => AIRobotContext.Publish(AIRobotPanel.PTradeAI, AIRobotOperation.PTradeAIDeal, infos));
                        }
                        break;
                    case "POSITION":
                        Reply positionReply = await SecuUser.TradeData.QueryPositionInfo();
                        if (positionReply.HasError)
                        {
                            Execute.OnUIThread(() => AIRobotContext.Publish(AIRobotPanel.PTradeAI, AIRobotOperation.PTradeAIPositionError, positionReply.ErrorInfo));
                        }
                        else
                        {
                            ObservableCollection<PositionQryResponse> ePositionList = SecuUser.TradeData.GetPositionInfos(positionFilter);
                            List<StrategyTradePositionInfo> infos = new List<StrategyTradePositionInfo>();
                            if (ePositionList != null && ePositionList.Count > 0)
                            {
                                foreach (var p in ePositionList)
                                {
                                    StrategyTradePositionInfo StrategyPosition = new StrategyTradePositionInfo();
                                    StrategyPosition.cost_basis = (decimal)p.CostPrice;
                                    StrategyPosition.current_amount = p.CurrentAmount;
                                    StrategyPosition.enable_amount = p.EnableAmount;
                                    StrategyPosition.hold_amount = p.HoldAmount;
                                    StrategyPosition.income_balance = (decimal)p.IncomeBalance;
                                    StrategyPosition.last_price = (decimal)p.LastPrice;
                                    StrategyPosition.market_value = (decimal)p.MarketValue;
                                    // Position records carry no time here, so each one is stamped
                                    // with today's date at midnight.
                                    StrategyPosition.position_time = DateTime.Today;
                                    StrategyPosition.stock_code = string.Format("{0}.{1}", p.StockCode, p.ExchangeType == "1" ? "SZ" : "SH");
                                    StrategyPosition.stock_name = p.StockName;
                                    infos.Add(StrategyPosition);
                                }
                            }
                            Execute.OnUIThread(() => AIRobotContext.Publish(AIRobotPanel.PTradeAI, AIRobotOperation.PTradeAIPosition, infos));
                        }
                        break;
                    default:
                        break;
                }
                #endregion

                // IsIdle is cleared before re-arming, so the next tick, due 30000 ms after this
                // pass ends, is allowed to run.
                IsIdle = true;
                this.RefreshStrategyInfos();
            }
        }

        /// <summary>
        /// Change(time, -1) schedules a single callback after time milliseconds with no repeat;
        /// with a null timer the call is skipped.
        /// </summary>
        private void RefreshStrategyInfos(int time = 30000)
        {
            timer?.Change(time, -1);
        }

        public override void OnOpened()
        {
            base.OnOpened();
            // Without permission the panel only shows the login failure text, and no subscription,
            // timer or login is started.
            if (!permission)
            {
                IsLogin = false;
                ErrorPrompt = "登录失败";
            }
            else
            {
                ErrorPrompt = "";
                // Login results arrive through these events, including the result of
                // SmartInvestAutoLogin below.
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SmartInvestLoginMessage>>().Subscribe(OnSmartInvestLoginHandle);
                IoC.Get<IEventAggregator>().GetEvent<PubSubEvent<SmartInvestReLoginMessage>>().Subscribe(OnSmartInvestReLoginHandle);

                // The first query runs 3000 ms after opening; after OnClosed the timer is null, so
                // reopening creates a new one.
                if (timer == null)
                {
                    timer = new Timer(new TimerCallback(QueryTradeInfo), null, 3000, -1);
                }

                // An existing session is reused by copying its server and cookie container into
                // the statics; otherwise an automatic login is started and IsLogin changes only
                // when OnSmartInvestLoginHandle runs.
                if (Global.QuantizationContext.IsSmartInvestLogin)
                {
                    AIRobotStatic.DoMain = Global.QuantizationContext.SmartInvestServer;
                    AIRobotStatic.svrContainer = Global.QuantizationContext.SmartInvestCookieContainer;
                    AIRobotStatic.Api.AIDateSetting(permissionDate);
                    IsLogin = true;
                }
                else
                {
                    QuantizationLoginHelper.SmartInvestAutoLogin(this.SecuUser.FundAccount, this.SecuUser.Password);
                }
            }
        }

        public override void OnClosed()
        {
            // The close is published and the user config is saved before the pop-up windows are
            // cleared. Disposing the timer and setting it to null turns later RefreshStrategyInfos
            // calls into no-ops.
            AIRobotContext.Publish(AIRobotPanel.AIRobotMain, AIRobotOperation.Close, null);
            AIRobotStatic.Config.AIRobotUserConfig.Save("AIRobotUserConfig.json");
            AIRobotContext.ClearPopWindow(true);
            timer?.Dispose();
            timer = null;
            base.OnClosed();
        }

        public DelegateCommand UserManualCommand
        {
            // Each read of the property returns a new command instance.
            get { return new DelegateCommand(OpenUserManual); }
        }

        public bool IsLogin
        {
            get { return GetValue(() => IsLogin); }
            set { SetValue(() => IsLogin, value); }
        }

        public string ErrorPrompt
        {
            get { return GetValue(() => ErrorPrompt); }
            set { SetValue(() => ErrorPrompt, value); }
        }

        public DelegateCommand BackTestCommand
        {
            get
            {
                return new DelegateCommand(OpenHistoryBackTest);
            }
        }

        private void OpenUserManual()
        {
            AIRobotContext.OpenUserManualWindow();
        }

        private void OpenHistoryBackTest()
        {
            AIRobotContext.OpenHisWindow();
        }

        /// <summary>
        /// Reads user.key from the application directory, Base64-decodes it and decrypts it with
        /// Rijndael in ECB mode with PKCS7 padding. The UTF-8 text must be 24 characters: chars
        /// 0-11 hold an account field, 12-15 hold four flags and 16-23 hold a yyyyMMdd expiry. Any
        /// exception is swallowed by the empty catch, which leaves permission false.
        /// </summary>
        private void StrategyEncryption()
        {
            try
            {
                string filepath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "user.key");
                if (File.Exists(filepath))
                {
                    using (StreamReader sr = new StreamReader(filepath, Encoding.Default))
                    {
                        string cToker = sr.ReadToEnd();
                        sr.Close();
                        if (cToker != null && cToker != "")
                        {
                            string key = "REPLACE_WITH_32_BYTE_LICENSE_KEY";
                            var cToker_bytes = Convert.FromBase64String(cToker);
                            var clearBytes = new RijndaelManaged
                            {
                                Key = Encoding.UTF8.GetBytes(key),
                                Mode = CipherMode.ECB,
                                Padding = PaddingMode.PKCS7
                            }.CreateDecryptor().TransformFinalBlock(cToker_bytes, 0, cToker_bytes.Length);
                            string baseDecoderTxt = Encoding.UTF8.GetString(clearBytes);
                            // Text of any other length sets nothing, so permission stays false.
                            if (baseDecoderTxt.Length == 24)
                            {
                                // When the first 12 chars equal this literal, the account checks
                                // are skipped. Otherwise the text must start with USER_ID, and the
                                // rest of the 12-char field must parse as zero: with a 9-char
                                // USER_ID, chars 9-11 must be digits equal to zero, such as "000".
                                if (baseDecoderTxt.Substring(0, 12) != "800000000000")
                                {
                                    if (baseDecoderTxt.Substring(0, AIRobotStatic.USER_ID.Length) != AIRobotStatic.USER_ID)
                                    {
                                        return;
                                    }
                                    if (AIRobotStatic.USER_ID.Length < 12 && int.Parse(baseDecoderTxt.Substring(AIRobotStatic.USER_ID.Length, 12 - AIRobotStatic.USER_ID.Length)) != 0)
                                    {
                                        return;
                                    }
                                }
                                // permissionDate is stored before the expiry test, so an expired
                                // license still records its date. The expiry day itself still
                                // passes, because only dates earlier than today return.
                                DateTime dt = DateTime.ParseExact(baseDecoderTxt.Substring(16, 8), "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                                this.permissionDate = baseDecoderTxt.Substring(16, 8);
                                if (dt.Date < DateTime.Now.Date)
                                {
                                    return;
                                }
                                // Each of the four flag characters is tested on its own: 'A' sets
                                // permission or one strategy visibility flag, and any other
                                // character leaves that flag unchanged.
                                if (baseDecoderTxt.Substring(12, 1) == "A") { this.permission = true; }
                                if (baseDecoderTxt.Substring(13, 1) == "A") { AIRobotStatic.IsFirstStrategyVisible = true; }
                                if (baseDecoderTxt.Substring(14, 1) == "A") { AIRobotStatic.IsSecondStrategyVisible = true; }
                                if (baseDecoderTxt.Substring(15, 1) == "A") { AIRobotStatic.IsThirdStrategyVisible = true; }
                            }
                        }
                    }
                }
            }
            catch { }
        }

        private void PermissionLogic()
        {
            // A SmartInvestPLType setting of 0 selects the file license; any other value reads the
            // expiry and strategy list from the terminal config.
            if (SettingService.Read<int>("SmartInvestPLType") == 0)
            {
                StrategyEncryption();
            }
            else
            {
                string terminalStrategyLicense = TradeHelper.GetTerminalConfigStr(1011);
                // The value must be 8 characters after trimming; a value that fails exact yyyyMMdd
                // parsing returns with permission false.
                if (!string.IsNullOrEmpty(terminalStrategyLicense) && terminalStrategyLicense.Trim().Length == 8)
                {
                    DateTime dt;
                    try
                    {
                        dt = DateTime.ParseExact(terminalStrategyLicense, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                    }
                    catch
                    {
                        return;
                    }
                    // As with the file license, an expiry of today is still accepted, and only
                    // earlier dates are rejected.
                    if (dt.Date < DateTime.Now.Date)
                    {
                        return;
                    }
                    permissionDate = terminalStrategyLicense;
                    this.permission = true;
                    string strategyConfig = TradeHelper.GetTerminalConfigStr(1010);
                    // Comma-separated letters: "A", "B" and "C" turn on the first, second and
                    // third strategy, so "A, C" enables the first and third. A null config gives
                    // an empty array.
                    string[] ss = strategyConfig?.Split(new char[] { ',' }) ?? new string[0];
                    foreach (string s in ss)
                    {
                        if (!string.IsNullOrEmpty(s))
                        {
                            if (s.Trim() == "A") { AIRobotStatic.IsFirstStrategyVisible = true; }
                            if (s.Trim() == "B") { AIRobotStatic.IsSecondStrategyVisible = true; }
                            if (s.Trim() == "C") { AIRobotStatic.IsThirdStrategyVisible = true; }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a DateTime from integer HHmmss time and yyyyMMdd date values. For times: 93015
        /// becomes "093015"; 93015123 loses its last three digits to "93015" and is padded to
        /// "093015"; values of three digits or fewer become midnight; 1530 is padded to "001530". A
        /// date that is not 8 digits is replaced by today.
        /// </summary>
        private DateTime ParseDate(int time, int date)
        {
            string stime = time.ToString();
            if (stime.Length <= 3)
            {
                stime = "000";
            }
            else if (stime.Length == 5)
            {
                stime = stime.PadLeft(6, '0');
            }
            else if (stime.Length > 6)
            {
                stime = stime.Remove(stime.Length - 3, 3);
            }
            stime = stime.PadLeft(6, '0');
            string sdate = date.ToString();
            if (sdate.Length != 8)
            {
                sdate = DateTime.Today.ToString("yyyyMMdd");
            }
            return DateTime.ParseExact(sdate + stime, "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture);
        }

        private string GetExchangeStatusName(char status)
        {
            // The config item is looked up once and then reused; the cast to Global and the
            // null-conditional chain leave it null if any step yields nothing.
            if (eWindTradeOrdStatusConfig == null)
            {
                var configItems = ((Global)IoC.Get<IGlobal>())?.SystemConfig["EXCHANGETYPE_ORDER_STATUS"];
                eWindTradeOrdStatusConfig = configItems?.Items.Find(x => x.Value == "e_Wind_Trade_Ordstatus");
            }

            // A status char found in the config returns its display Name; otherwise the raw char
            // is returned, so an unmapped '9' shows as "9".
            if (eWindTradeOrdStatusConfig?.HasItem(status.ToString()) ?? false)
            {
                return eWindTradeOrdStatusConfig[status.ToString()].Name;
            }
            return status.ToString();
        }

        private void OnSmartInvestLoginHandle(SmartInvestLoginMessage m)
        {
            // A successful login copies the server and cookie container into the statics, which
            // the robot API uses, and sends the license date; a failed login shows the message
            // with a greeting appended and clears IsLogin.
            if (m.IsLogin)
            {
                IsLogin = true;
                ErrorPrompt = "";
                AIRobotStatic.DoMain = Global.QuantizationContext.SmartInvestServer;
                AIRobotStatic.svrContainer = Global.QuantizationContext.SmartInvestCookieContainer;
                AIRobotStatic.Api.AIDateSetting(permissionDate);
            }
            else
            {
                ErrorPrompt = m.Message + "，欢迎使用PTradeAI终端！";
                IsLogin = false;
            }
        }

        private void OnSmartInvestReLoginHandle(SmartInvestReLoginMessage m)
        {
            // A successful re-login only refreshes the server and cookie container; IsLogin and
            // the license date are left unchanged.
            if (m.IsSucceed)
            {
                AIRobotStatic.DoMain = Global.QuantizationContext.SmartInvestServer;
                AIRobotStatic.svrContainer = Global.QuantizationContext.SmartInvestCookieContainer;
            }
        }
    }
}
