/*
 * Reads exchange trading parameters (trading hours, price, amount and balance steps, amount
 * limits, market-order support) through TradeHelperBase.GetTradeParam, keyed by stock type,
 * exchange type and node type. Each getter parses its parameter and throws
 * InvalidOperationException when it is missing. Those limits feed order splitting:
 * GetSplitAmountList(SplitParameter) routes balance split types to BalanceSplit and all others to
 * the quantity overload, and both combine exchange limits with SettingService values before
 * handing off to SplitHelper.Split. It also resolves a per-menu entrust way and station from the
 * Instrument menu configuration, builds setting panels from the Scene configuration filtered by
 * HasRight, and reads terminal switches from the current SecuUser. The shared Global and the
 * Instrument node are fixed in the static constructor, so IGlobal must be resolvable before the
 * first call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Bribebex.Core;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.TradeApi;
using QUABERIX.Common.Models;

namespace Bribebex.PTrade.Core
{
    public static partial class TradeHelper
    {
        /// <summary>
        /// Resolved once at type initialisation and read by IsTradeDate and IsEnableBalanceSplit;
        /// several other methods resolve IGlobal again on each call instead.
        /// </summary>
        private static readonly Global _global;
        /// <summary>
        /// Instrument menu node cached for GetMenuEntrustWay; GetOpStationWithEntrustExtra reads
        /// the same node from MenuConfig afresh on every call.
        /// </summary>
        private static readonly ConfigItem instrumentConfigItem;

        /// <summary>
        /// Runs before the first member access; if the resolved IGlobal is not a Global, the cast
        /// fails and every later use of TradeHelper throws TypeInitializationException.
        /// </summary>
        static TradeHelper()
        {
            _global = (Global)IoC.Get<IGlobal>();
            instrumentConfigItem = _global.MenuConfig["Instrument"];
        }

        public static bool IsTradeTime(string stockType, string exchangeType, NodeType nodeType)
        {
            // Current local time as an HHmmss integer, e.g. 14:35:20 becomes 143520.
            int now = int.Parse(DateTime.Now.ToString("HHmmss"));
            // Throws InvalidOperationException from GetTradeTimePeriods when no trade_time
            // parameter is configured.
            foreach (TradeTimePeriod period in GetTradeTimePeriods(stockType, exchangeType, nodeType))
            {
                // Periods hold HHmm values, so multiplying by 100 lines them up with HHmmss: a
                // period 930-1130 covers 93000 up to but not including 113000. The begin is
                // inclusive and the end exclusive, so 11:30:00 itself is outside.
                if (now >= period.BeginTime * 100 && now < period.EndTime * 100)
                    return true;
            }
            return false;
        }

        public static bool IsInTradeTime(string stockType, string exchangeType, DateTime targetTime, NodeType nodeType)
        {
            // Only the time of day of targetTime counts; its date is ignored, and the test is the
            // same as in IsTradeTime.
            int target = int.Parse(targetTime.ToString("HHmmss"));
            foreach (TradeTimePeriod period in GetTradeTimePeriods(stockType, exchangeType, nodeType))
            {
                if (target >= period.BeginTime * 100 && target < period.EndTime * 100)
                    return true;
            }
            return false;
        }

        public static List<TradeTimePeriod> GetTradeTimePeriods(string stockType, string exchangeType, NodeType nodeType)
        {
            // trade_time is a comma-separated list of begin-end pairs written with colons, e.g.
            // "09:30-11:30,13:00-15:00" gives the periods (930,1130) and (1300,1500).
            string time = TradeHelperBase.GetTradeParam("trade_time", stockType, exchangeType, nodeType);
            if (string.IsNullOrEmpty(time))
            {
                throw new InvalidOperationException("获取交易时间失败!");
            }

            List<TradeTimePeriod> periods = new List<TradeTimePeriod>();
            string[] items = time.Split(',');
            foreach (string item in items)
            {
                // Each item must contain '-', or range[1] throws IndexOutOfRangeException;
                // non-numeric text makes int.Parse throw FormatException.
                string[] range = item.Split('-');
                TradeTimePeriod period = new TradeTimePeriod();
                // Colons are removed rather than checked by position, so "9:30" and "09:30" both
                // parse to 930.
                period.BeginTime = int.Parse(range[0].Replace(":", ""));
                period.EndTime = int.Parse(range[1].Replace(":", ""));
                periods.Add(period);
            }

            return periods;
        }

        public static double GetPriceStep(string stockType, string exchangeType, NodeType nodeType)
        {
            string step = TradeHelperBase.GetTradeParam("price_step", stockType, exchangeType, nodeType);
            if (string.IsNullOrEmpty(step))
            {
                throw new InvalidOperationException("获取价格精度失败!");
            }

            return Convert.ToDouble(step);
        }

        public static int GetBalanceStep(string stockType, string exchangeType, NodeType nodeType)
        {
            string step = TradeHelperBase.GetTradeParam("balance_step", stockType, exchangeType, nodeType);
            if (string.IsNullOrEmpty(step))
            {
                throw new InvalidOperationException("获取金额精度失败!");
            }

            return int.Parse(step);
        }

        public static int GetAmountStep(string stockType, string exchangeType, NodeType nodeType, string entrustProp = "", char entrustBs = ' ')
        {
            // entrustProp and entrustBs are forwarded so the step can depend on the entrust
            // property and direction; the defaults pass an empty property and a blank direction.
            string step = TradeHelperBase.GetTradeParam("amount_step", stockType, exchangeType, nodeType, entrustProp, entrustBs);
            if (string.IsNullOrEmpty(step))
            {
                throw new InvalidOperationException("获取数量精度失败!");
            }

            return int.Parse(step);
        }

        public static string GetAmountUnit(string stockType, string exchangeType, NodeType nodeType)
        {
            string value = TradeHelperBase.GetTradeParam("amount_unit", stockType, exchangeType, nodeType);
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException("获取数量单位失败!");
            }

            return value;
        }

        public static int GetAmountMin(string stockType, string exchangeType, NodeType nodeType, string entrustProp = "", char entrustBs = ' ')
        {
            // entrustProp and entrustBs are forwarded in the same way as in GetAmountStep.
            string value = TradeHelperBase.GetTradeParam("amount_min", stockType, exchangeType, nodeType, entrustProp, entrustBs);
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException("获取最小委托数量失败!");
            }

            return int.Parse(value);
        }

        public static bool GetIsMarketEntrust(string stockType, string exchangeType, NodeType nodeType)
        {
            string value = TradeHelperBase.GetTradeParam("is_market_entrust", stockType, exchangeType, nodeType);
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException("获取是否支持市价委托属性失败!");
            }

            // Convert.ToBoolean accepts only "True" or "False" in any letter case; other text such
            // as "1" throws FormatException.
            return Convert.ToBoolean(value);
        }

        public static int GetAmountMax(string stockType, string exchangeType, string entrustProp, NodeType nodeType)
        {
            // Unlike the other getters, this signature puts entrustProp before nodeType.
            string value = TradeHelperBase.GetTradeParam("amount_max", stockType, exchangeType, nodeType, entrustProp);
            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException("获取最大委托数量失败!");
            }

            // A pair "first,second" carries two limits: entrustProp "0" takes the first and every
            // other property takes the second, e.g. "1000000,300000" yields 300000 for property
            // "1". Any text after a second comma is ignored.
            if (value.Contains(","))
            {
                value = entrustProp == "0" ? value.Split(',')[0] : value.Split(',')[1];
            }
            return int.Parse(value);
        }

        /// <summary>
        ///  判断当前是否交易日 PB 融资融券交易日均是
        /// </summary>
        /// <returns></returns>
        public static bool IsTradeDate()
        {
            // In swap mode every day counts as a trading day.
            if (_global.IsSwapMode)
            {
                return true;
            }
            // Also yields false when SecuUser is null, because the type test fails.
            if (_global.SecuUser is SecuUser)
            {
                SecuUser user = _global.SecuUser;
                List<int> tradeDates = user.TradeData.ExchangeDateInfos.Select(e => e.InitDate).ToList();
                int now;
                // Today as an eight-digit yyyyMMdd integer, compared against the InitDate values
                // in the user's exchange date list.
                int.TryParse(DateTime.Now.Date.ToString("yyyyMMdd"), out now);
                if (tradeDates.Contains(now))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 获取终端配置开关
        /// </summary>
        /// <param name="configId">配置ID</param>
        /// <returns></returns>
        public static bool GetTerminalConfig(int configId)
        {
            // Defaults to enabled when the id is not configured; a configured value enables the
            // switch only when it is exactly "1".
            bool flag = true;
            // The explicit cast needs the current global user to be a SecuUser; any other user
            // type throws InvalidCastException.
            SecuUser secuUser = (SecuUser)IoC.Get<IGlobal>().SecuUser;
            if (secuUser.TradeData.TerminalConfigInfos.ContainsKey(configId))
            {
                flag = secuUser.TradeData.TerminalConfigInfos[configId].ConfigValueStr == "1" ? true : false;
            }
            return flag;
        }

        public static int GetTerminalConfigInt(int configId)
        {
            int value = 0;
            SecuUser secuUser = (SecuUser)IoC.Get<IGlobal>().SecuUser;
            if (secuUser.TradeData.TerminalConfigInfos.ContainsKey(configId))
            {
                // Absent ids and unparsable values both yield 0, because TryParse sets value to 0
                // on failure.
                int.TryParse(secuUser.TradeData.TerminalConfigInfos[configId].ConfigValueStr, out value);
            }
            return value;
        }

        public static string GetTerminalConfigStr(int configId)
        {
            // Absent ids yield an empty string.
            string temp = "";
            SecuUser secuUser = (SecuUser)IoC.Get<IGlobal>().SecuUser;
            if (secuUser.TradeData.TerminalConfigInfos.ContainsKey(configId))
            {
                temp = secuUser.TradeData.TerminalConfigInfos[configId].ConfigValueStr;
            }
            return temp;
        }
        /// <summary>
        /// Derives per-order bounds for a quantity split. random_min is the smallest allowed order,
        /// random_max the largest, and amount_tick the step or decrement; each is limited by the
        /// exchange parameters. They go to SplitHelper.Split together with the total entrustAmount
        /// and the SplitTopLimit setting.
        /// </summary>
        public static List<int> GetSplitAmountList(SplitTypeEnum splitType, SplitModeEnum splitMode, string stockType, string exchangeType, string entrustProp, int entrustAmount, bool isSplitCountLimt, NodeType nodeType)
        {
            int accountAmountMax = TradeHelper.GetAmountMax(stockType, exchangeType, entrustProp, nodeType);
            int entrustAmountMax = entrustAmount;
            // Option splits use a minimum and a step of one; other modes take the exchange
            // amount_min and amount_step.
            int random_min = splitMode == SplitModeEnum.OptionSplit ? 1 : TradeHelper.GetAmountMin(stockType, exchangeType, nodeType);
            int random_max = 0;
            int amount_tick = splitMode == SplitModeEnum.OptionSplit ? 1 : TradeHelper.GetAmountStep(stockType, exchangeType, nodeType);
            //拆单上限
            int splitTopLimit = SettingService.Read<int>("SystemSetting/SplitTopLimit");

            if (splitType == SplitTypeEnum.AmountDecSplit) // 数量递减
            {
                int declineMaxAmount = splitMode == SplitModeEnum.OptionSplit ? SettingService.Read<int>("SystemSetting/OptionQuantityDeclineMaxAmount") : SettingService.Read<int>("SystemSetting/QuantityDeclineMaxAmount");
                int declineAmount = splitMode == SplitModeEnum.OptionSplit ? SettingService.Read<int>("SystemSetting/OptionQuantityDeclineStep") : SettingService.Read<int>("SystemSetting/QuantityDeclineStep");
                // The configured decrement is raised to at least one tick and otherwise floored to
                // a multiple of it: with tick 100, a step of 50 becomes 100 and a step of 250
                // becomes 200.
                declineAmount = declineAmount < amount_tick ? amount_tick : Utility.Round(declineAmount, amount_tick);
                // The largest order is the smaller of the setting and the exchange maximum.
                // amount_tick is then replaced by the decrement, so SplitHelper receives the
                // decrement as its step.
                random_max = declineMaxAmount < accountAmountMax ? declineMaxAmount : accountAmountMax;
                amount_tick = declineAmount;
            }
            else if (splitType == SplitTypeEnum.RandomSplit) //随机数量
            {
                int randomMaxAmount = splitMode == SplitModeEnum.OptionSplit ? SettingService.Read<int>("SystemSetting/OptionRandomMaxAmount") : SettingService.Read<int>("SystemSetting/RandomMaxAmount");
                int randomMinAmount = splitMode == SplitModeEnum.OptionSplit ? SettingService.Read<int>("SystemSetting/OptionRandomMinAmount") : SettingService.Read<int>("SystemSetting/RandomMinAmount");
                random_max = randomMaxAmount < accountAmountMax ? randomMaxAmount : accountAmountMax;
                // The minimum becomes the larger of the exchange minimum and the setting, and is
                // then capped by the exchange maximum; e.g. minimum 100, setting 500 and maximum
                // 300 give 300.
                random_min = random_min > randomMinAmount ? random_min : randomMinAmount;
                random_min = random_min < accountAmountMax ? random_min : accountAmountMax;
            }
            else if (splitType == SplitTypeEnum.FixedAmountSplit) //固定数量 
            {
                int fixedMaxAmount = splitMode == SplitModeEnum.OptionSplit ? SettingService.Read<int>("SystemSetting/OptionFixedQuantityMaxAmount") : SettingService.Read<int>("SystemSetting/FixedQuantityMaxAmount");
                // Only the upper bound changes; random_min and amount_tick keep the exchange
                // values.
                random_max = fixedMaxAmount < accountAmountMax ? fixedMaxAmount : accountAmountMax;
            }
            else if (splitType == SplitTypeEnum.NoSplit) //根据最大委托量适应拆单,自动拆分只会用到这种数量递减的方式
            {
                // NoSplit is passed on as AmountDecSplit, with the full exchange maximum as the
                // largest order. The decrement setting read here is the stock one, even in option
                // mode.
                splitType = SplitTypeEnum.AmountDecSplit;
                int declineMaxAmount = TradeHelper.GetAmountMax(stockType, exchangeType, entrustProp, nodeType);
                int declineAmount = SettingService.Read<int>("SystemSetting/QuantityDeclineStep");
                declineAmount = declineAmount < amount_tick ? amount_tick : Utility.Round(declineAmount, amount_tick);
                random_max = declineMaxAmount;
                amount_tick = declineAmount;
            }
            // Any other split type, including the balance types, reaches SplitHelper with
            // random_max still 0.
            return SplitHelper.Split(splitType, entrustAmountMax, random_min, random_max, amount_tick, isSplitCountLimt, splitTopLimit);
        }
        /// <summary>
        /// 是否需要自动拆单
        /// </summary>
        /// <param name="splitType"></param>
        /// <param name="splitMode"></param>
        /// <param name="stockType"></param>
        /// <param name="exchangeType"></param>
        /// <param name="entrustProp"></param>
        /// <param name="entrustAmount"></param>
        /// <param name="nodeType"></param>
        /// <returns></returns>
        public static bool IsAutoSplit(SplitTypeEnum splitType, SplitModeEnum splitMode, string stockType, string exchangeType, string entrustProp, int entrustAmount, NodeType nodeType)
        {
            //不是下单默认拆单方式
            if (splitType != SplitTypeEnum.NoSplit)
            {
                // Only the default NoSplit type can qualify for automatic splitting.
                return false;
            }
            //下单参数设置 是否不拆单
            bool isAutoSplit = splitMode == SplitModeEnum.SecuSplit ? SettingService.Read<bool>("DefaultConfig/IsSecuEntrustAutoSplit") : SettingService.Read<bool>("DefaultConfig/IsMarginEntrustAutoSplit");
            // The flag read above comes from the stock setting for SecuSplit and from the margin
            // setting for every other mode; when it is off, nothing is split automatically.
            if (!isAutoSplit)
            {
                return false;
            }
            // Stock type "0" always qualifies. Another type qualifies only when some TradeParams
            // entry both names it as stock_type and defines amount_max; duplicates are skipped.
            List<string> stockTypeList = new List<string>();
            stockTypeList.Add("0");
            IGlobal global = IoC.Get<IGlobal>();
            foreach (ConfigItem tradeNode in global.SystemConfig["TradeParams"].Items)
            {
                if (!string.IsNullOrEmpty(tradeNode.GetAttribute("amount_max")))
                {
                    var st = tradeNode.GetAttribute("stock_type");
                    if (!string.IsNullOrEmpty(st) && !stockTypeList.Contains(st))
                    {
                        stockTypeList.Add(st);
                    }
                }
            }
            //如果是 不支持数量递减的证券类型 就不自动拆单
            if (!stockTypeList.Contains(stockType))
            {
                return false;
            }
            int accountAmountMax = GetAmountMax(stockType, exchangeType, entrustProp, nodeType);//当前账号 表示交易类型 一次最大委托量
            // A split is needed only when the order exceeds the one-order maximum: with a maximum
            // of 1000000, an amount of 1000000 returns false and 1000100 returns true.
            if (entrustAmount <= accountAmountMax)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Finds the first Scene group holding a child whose type equals menuName and builds panels
        /// from that child's items. When no group matches, or the matched child has no items,
        /// HasSetting stays false and neither panel is assigned.
        /// </summary>
        public static SettingMenuPlugin GetSettingMenuPlugin(string menuName, NodeType node, Dictionary<string, Predicate<object>> queryFilterDictionary = null)
        {
            SettingMenuPlugin plugin = new SettingMenuPlugin();
            plugin.HasSetting = false;
            Global global = IoC.Get<IGlobal>() as Global;
            foreach (ConfigItem group in global.MenuConfig["Scene"].Items)
            {
                if (group.Items.Any(c => c.GetAttribute("type") == menuName))
                {
                    ConfigItem item = group.Items.First(c => c.GetAttribute("type") == menuName);
                    // An empty matching child ends the whole search, not just this group, and
                    // leaves HasSetting false.
                    if (item.Items.Count <= 0)
                    {
                        break;
                    }
                    plugin.HasSetting = true;
                    //委托面板
                    foreach (ConfigItem panelItem in item.Items.Where(c => c.GetAttribute("class") == "Entrust"))
                    {
                        if (HasRight(panelItem, node))
                        {
                            string panelType = panelItem.GetAttribute("type");
                            plugin.EntrustPanel = (IEntrustPanel)IoC.Get<IPlugin>(panelType);
                            break;
                        }
                    }

                    //查询插件 加载QueryGroupPanel
                    IQueryGroupPanel queryGroup = (IQueryGroupPanel)IoC.Get<IPlugin>("QueryGroupPanelViewModel");
                    // Every allowed Query item is resolved by its type, titled with the item's
                    // name and shown without refresh; it also gets the filter the dictionary holds
                    // for its type, if any.
                    foreach (ConfigItem queryItem in item.Items.Where(c => c.GetAttribute("class") == "Query"))
                    {
                        if (HasRight(queryItem, node))
                        {
                            string queryType = queryItem.GetAttribute("type");
                            IQueryPlugin query = (IQueryPlugin)IoC.Get<IPlugin>(queryType);
                            query.Title = queryItem.Name;
                            query.ShowRefresh = false;
                            if (queryFilterDictionary != null && queryFilterDictionary.ContainsKey(queryType))
                            {
                                query.Filter = queryFilterDictionary[queryType];
                            }
                            queryGroup.Panels.Add(query);
                        }
                    }
                    plugin.QueryGroupPanel = queryGroup;
                    // Later groups are not examined once one group has matched.
                    break;
                }
            }
            return plugin;
        }

        /// <summary>
        /// 根据客户账户类型、系统配置和合作方协议配置得到当前使用的下单方式
        /// </summary>
        /// <param name="menuKey">交易菜单唯一键</param>
        /// <param name="user">当前操作人员账户</param>
        /// <returns>下单方式</returns>
        public static char GetMenuEntrustWay(int menuKey, User user)
        {
            // Falls back to the user's own OpEntrustWay when the menu key is not among the
            // Instrument children or when no usable override is found.
            ConfigItem instrumentItem = instrumentConfigItem;
            if (!instrumentItem.Items.Any(i => i.Key == menuKey.ToString()))
            {
                return user.OpEntrustWay;
            }

            string value = string.Empty;
            string attributeName;
            // The attribute prefix follows the first user-type check that matches, e.g. a CreUser
            // reads crdt_op_entrust_way; any other type reads the secu attribute.
            if (user is CreUser)
            {
                attributeName = string.Format("{0}_op_entrust_way", "crdt");
            }
            else if (user is FutuUser)
            {
                attributeName = string.Format("{0}_op_entrust_way", "futu");
            }
            else if (user is OptionUser)
            {
                attributeName = string.Format("{0}_op_entrust_way", "option");
            }
            else
            {
                attributeName = string.Format("{0}_op_entrust_way", "secu");
            }
              
            string sysValue = instrumentItem.GetAttribute(attributeName);
            if (!string.IsNullOrEmpty(sysValue))
            {
                value = sysValue;
            }
              
            // A value on the menu's own item overrides the Instrument-level value; First cannot
            // fail here because the key was checked above.
            string menuValue = instrumentItem.Items.First(i => i.Key == menuKey.ToString()).GetAttribute(attributeName);
            if (!string.IsNullOrEmpty(menuValue))
            {
                value = menuValue;
            }
            char ukValue = GetUserDefinedOpEntrustWay(value, user.NodeType.ToString());
            // '\0' from the parser means there is no usable value for this node type.
            if (ukValue != default(char))
            {
                return ukValue;
            }
               
            return user.OpEntrustWay;
        }

        /// <summary>
        /// 根据客户账户类型和菜单配置得到当前交易服务器站点地址
        /// </summary>
        /// <param name="menuKey">交易菜单唯一键</param>
        /// <param name="user">当前操作人员账户</param>
        /// <returns>交易服务连接地址</returns>
        public static string GetOpStationWithEntrustExtra(int menuKey, User user)
        {
            string str;
            Global global = IoC.Get<IGlobal>() as Global;
            ConfigItem instrumentItem = global.MenuConfig["Instrument"];

            ConfigItem menu = null;
            // Keys of zero or below skip the lookup. Here the menu is found by its "key" attribute
            // through GetItem, not through the Key property used in GetMenuEntrustWay.
            if (menuKey > 0)
            {
                menu = instrumentItem.GetItem("key", menuKey.ToString());
            }
            if (menu == null)
            {
                return user.OpStation;
            }
            string extraValue = menu.GetAttribute("entrust_extra");
            if (string.IsNullOrEmpty(extraValue))
            {
                return user.OpStation;
            }

            // Users that match none of the checks below are treated as Secu.
            UserType type = UserType.Secu;
            if (user is CreUser)
            {
                type = UserType.Credit;
            }
            else if (user is FutuUser)
            {
                type = UserType.Futu;
            }
            else if (user is OptionUser)
            {
                type = UserType.Option;
            }

            // The extra value goes to StationHelper with the user's station format and a null
            // third argument; without a menu or an extra value, the plain OpStation was already
            // returned.
            str = StationHelper.GetOpStation(user.OpStationFormat, type, null, extraValue);
            return str;
        }

        public static List<int> GetSplitAmountList(SplitParameter splitParameter)
        {
            SplitTypeEnum splitType = splitParameter.SplitType;
            // Balance-based types need a price and a balance, so they take the BalanceSplit path;
            // every other type uses the quantity overload.
            if (IsBalanceSplit(splitType))
            {
                return BalanceSplit(splitParameter);
            }
            return GetSplitAmountList(splitType, splitParameter.SplitMode, splitParameter.StockType, splitParameter.ExchangeType, splitParameter.EntrustProp, splitParameter.EntrustAmount, splitParameter.IsSplitCountLimt, splitParameter.NodeType);
        }

        public static double GetSplitPrice(string stockCode, string exchangeType, double entrustPrice, string entrustProp, char entrustBs)
        {
            // Entrust property "0" keeps the given price; any other property prices the split from
            // the quote snapshot when one is available.
            if (entrustProp != "0")
            {
                QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(stockCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(exchangeType), null);
                if (snapshot != null)
                {
                    // Direction '1' takes the snapshot's UpPrice and every other direction its
                    // DownPrice; a missing snapshot falls back to entrustPrice.
                    if (entrustBs != '1')
                    {
                        return (double)snapshot.DownPrice;
                    }
                    return (double)snapshot.UpPrice;
                }
            }
            return entrustPrice;
        }

        public static bool IsEnableBalanceSplit()
        {
            // Swap mode turns balance splitting off whatever the setting says.
            if (_global.IsSwapMode)
            {
                return false;
            }
            return SettingService.Read<bool>("DefaultConfig/IsEnableBalanceSplit");
        }

        public static bool IsBalanceSplit(SplitTypeEnum splitType)
        {
            if (splitType == SplitTypeEnum.BalanceDecSplit || splitType == SplitTypeEnum.BalanceRandomSplit || splitType == SplitTypeEnum.FixedBalanceSplit)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns a configured entrust way into one character and returns '\0' for anything
        /// unusable. The value is either a single character such as "7", or ';'-separated node:way
        /// pairs. For example, "X:5; Y:7" gives '7' for node type "Y" and '\0' for a node type that
        /// is not listed.
        /// </summary>
        public static char GetUserDefinedOpEntrustWay(string value, string nodeType)
        {
            if (string.IsNullOrEmpty(value))
            {
                return '\0';
            }
            value = value.Trim();
            if (!value.Contains(':'))
            {
                char way;
                // char.TryParse needs exactly one character, so "12", or a value that trims to
                // empty, returns '\0'.
                if (char.TryParse(value, out way))
                {
                    return way;
                }
                return '\0';
            }
            if (string.IsNullOrEmpty(nodeType))
            {
                return '\0';
            }
            bool found = false;
            foreach (string pair in value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(':');
                // A pair must split into exactly two parts, and its name must equal nodeType
                // exactly, case included; the first match wins.
                if (parts.Length == 2 && parts[0].Trim() == nodeType)
                {
                    value = parts[1].Trim();
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                return '\0';
            }
            char result;
            if (char.TryParse(value, out result))
            {
                return result;
            }
            return '\0';
        }

        /// <summary>
        /// Decides from the item's license attribute whether a node type may use it; no attribute
        /// means allowed. Rules are ';'-separated in the form func=(allowed)!(denied), where both
        /// comma lists are optional, and only func sysnode (any letter case) is acted on. For node
        /// type X, "sysnode=(A,X)" allows at once, "sysnode=(A,B)" denies, "sysnode=!(X)" denies
        /// and "sysnode=!(Y)" allows.
        /// </summary>
        private static bool HasRight(ConfigItem item, NodeType nodeType)
        {
            bool hasRight = true;
            string license = item.GetAttribute("license");
            if (!string.IsNullOrEmpty(license))
            {
                foreach (string rule in license.Split(';'))
                {
                    if (rule == "none")
                    {
                        // none resets the result to allowed, but later rules still run.
                        hasRight = true;
                    }
                    else
                    {
                        Regex regex = new Regex(@"^(?<func>.*)=(\((?<yes>.*)\))?(!\((?<no>.*)\))?$");
                        Match match = regex.Match(rule);
                        Group funcGroup = match.Groups["func"];
                        // A named group is never null, so a rule that does not fit the pattern
                        // yields an empty func and changes nothing.
                        if (funcGroup != null)
                        {
                            string func = funcGroup.Value.ToLower();
                            if (func == "sysnode")
                            {
                                if (!string.IsNullOrEmpty(match.Groups["yes"].Value))
                                {
                                    foreach (string allowed in match.Groups["yes"].Value.ToUpper().Split(','))
                                    {
                                        if (allowed == nodeType.ToString().ToUpper())
                                        {
                                            // A match in the allowed list returns at once,
                                            // skipping the denied list and any remaining rules.
                                            return true;
                                        }
                                    }
                                    // Giving an allowed list denies every node type that is not in
                                    // it.
                                    hasRight = false;
                                }
                                if (!string.IsNullOrEmpty(match.Groups["no"].Value))
                                {
                                    foreach (string denied in match.Groups["no"].Value.ToUpper().Split(','))
                                    {
                                        if (denied == nodeType.ToString().ToUpper())
                                        {
                                            hasRight = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The first denial ends the scan.
                    if (!hasRight)
                    {
                        break;
                    }
                }
            }
            return hasRight;
        }

        /// <summary>
        /// Splits an order given as a money balance. Exchange amount limits and balance bounds from
        /// settings go to SplitHelper together with the split price, which links balance to
        /// quantity. A non-positive price or balance yields an empty list.
        /// </summary>
        private static List<int> BalanceSplit(SplitParameter splitParameter)
        {
            if (splitParameter.SplitPrice <= 0d || splitParameter.EntrustBalance <= 0d)
            {
                return new List<int>();
            }
            SplitTypeEnum splitType = splitParameter.SplitType;
            string stockType = splitParameter.StockType;
            string exchangeType = splitParameter.ExchangeType;
            string entrustProp = splitParameter.EntrustProp;
            bool isSplitCountLimt = splitParameter.IsSplitCountLimt;
            NodeType nodeType = splitParameter.NodeType;
            // Price and balance are passed on as decimal.
            decimal splitPrice = (decimal)splitParameter.SplitPrice;
            decimal entrustBalance = (decimal)splitParameter.EntrustBalance;
            // Bounds that a split type does not use stay 0; only BalanceRandomSplit sets
            // minBalance and only BalanceDecSplit sets balanceStep.
            int minBalance = 0;
            int maxBalance = 0;
            int balanceStep = 0;
            int amountMax = GetAmountMax(stockType, exchangeType, entrustProp, nodeType);
            // Minimum and step are read without entrustProp or direction, so their default forms
            // apply.
            int amountMin = GetAmountMin(stockType, exchangeType, nodeType);
            int amountStep = GetAmountStep(stockType, exchangeType, nodeType);
            //拆单上限
            int splitTopLimit = SettingService.Read<int>("SystemSetting/SplitTopLimit");
            if (splitType == SplitTypeEnum.BalanceDecSplit)
            {
                maxBalance = SettingService.Read<int>("SystemSetting/QuantityDeclineMaxBalance");
                balanceStep = SettingService.Read<int>("SystemSetting/QuantityDeclineBalanceStep");
            }
            else if (splitType == SplitTypeEnum.BalanceRandomSplit)
            {
                maxBalance = SettingService.Read<int>("SystemSetting/RandomMaxBalance");
                minBalance = SettingService.Read<int>("SystemSetting/RandomMinBalance");
            }
            else if (splitType == SplitTypeEnum.FixedBalanceSplit)
            {
                maxBalance = SettingService.Read<int>("SystemSetting/FixedQuantityMaxBalance");
            }
            return SplitHelper.Split(splitType, entrustBalance, minBalance, maxBalance, balanceStep, splitPrice, amountMax, amountMin, amountStep, splitTopLimit, isSplitCountLimt);
        }
    }
}
