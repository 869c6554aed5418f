/*
 * Builds static lookup tables for an options calculation module from a list of contract records,
 * then subscribes to quotes for every collected code. InitAddBaseData first makes sure a quotation
 * manager exists and loads the prefix-to-market table through InitBasicConfigInfo. For each
 * contract it then registers the underlying, groups the contract under an expiration keyed by
 * underlying and days remaining, and places it in a strike row that has a call slot and a put
 * slot. It also records an option entry whose pricing model depends on exercise style.
 * GetMarketCode maps an underlying code to a market by prefix using the loaded table, so the table
 * must be loaded before the loop runs. All state is static and builds up across calls, so the
 * final subscription sends every QuoteCodes value, including values added by earlier calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SELLAFEN.CalculateManager
{
    /// <summary>
    /// 初始化基础数据帮助类
    /// </summary>
    public class CMOptionBaseDataCache
    {

        /// <summary>
        /// Day count that turns calendar days remaining into a year fraction for
        /// CalendarMaturityTime; for example, 73 days gives 73 / 365 = 0.2.
        /// </summary>
        protected static double _daysOfYear = 365.0;

        #region 添加前端初始化相关最基础的数据

        /// <summary>
        /// 期权基础品种数据字典
        /// </summary>
        public static Dictionary<string, CMOptionCode> OptionBaseDict = new Dictionary<string, CMOptionCode>();

        /// <summary>
        /// 期权到期日数据字典
        /// </summary>
        public static Dictionary<string, CMOptionExpiration> OptionExpirations = new Dictionary<string, CMOptionExpiration>();

        /// <summary>
        /// 标的数据字典
        /// </summary>
        public static Dictionary<string, CMUnderlyingCode> Underlyings = new Dictionary<string, CMUnderlyingCode>();

        /// <summary>
        /// Quote requests keyed by the upper-cased underlying or option code. This starts null and
        /// is created on the first InitAddBaseData call that has contracts, and its values are what
        /// gets subscribed at the end of that method.
        /// </summary>
        public static Dictionary<string,QUABERIX.Common.Models.QuoteCode> QuoteCodes { get; set; }


        /// <summary>
        /// Prefix table read by GetMarketCode. Every InitAddBaseData call reloads it, even when the
        /// contract list turns out to be empty.
        /// </summary>
        public static List<OptionClassInfo> OptionClassInfo { get; set; }


        /// <summary>
        /// 期权行情计算模块某种行情源(我们自己的IUV)的数据来源，主要是因为之前设计的环境为进入此模块时，就应有行情数据了，而
        /// 计算模块为了适配和解耦未知的行情源，就启用了自己的一套行情连接
        /// </summary>
        public static CMQuotationManager QuotationsManager { get; set; }


        /// <summary>
        /// 初始化计算模块需要的基础数据结构(可以看下《期权行情展示与计算系统流程及实现》的流程1)，通过该方法配置字典，
        /// 同时订阅行情
        /// </summary>
        /// <param name="mOptionCodeInfos">需要计算的期权合约信息数据</param>
        /// <param name="riskFreeRate">无风险利率</param>
        public static void InitAddBaseData(List<CMOptionContractInfo> mOptionCodeInfos, double riskFreeRate = 0.05)
        {
            // Created lazily and kept across calls unless the public setter replaces it, so later
            // calls subscribe through the same manager.
            if(QuotationsManager == null)
            {
                QuotationsManager = new CMQuotationManager();
            }


            // Must run before the loop because GetMarketCode reads this list. InitBasicConfigInfo
            // also assigns the property itself, so this assignment only repeats that.
            OptionClassInfo = InitBasicConfigInfo();

            // A null or empty list returns here. No dictionary is touched and the subscription at
            // the end is never reached, so no quotes are requested, although the manager and
            // prefix table were already set up above.
            if (mOptionCodeInfos == null || mOptionCodeInfos.Count == 0)
                return;

            // These public static dictionaries can be set to null from outside; each one is
            // re-created empty so the lookups in the loop do not throw.
            if (OptionExpirations == null)
            {
                OptionExpirations = new Dictionary<string, CMOptionExpiration>();
            }

            if (OptionBaseDict == null)
            {
                OptionBaseDict = new Dictionary<string, CMOptionCode>();
            }
            if (Underlyings == null)
            {
                Underlyings = new Dictionary<string, CMUnderlyingCode>();
            }
            if (QuoteCodes == null)
            {
                QuoteCodes = new Dictionary<string, QUABERIX.Common.Models.QuoteCode>();
            }


            // Each contract is grouped by a key made of the underlying code, "@" and the days
            // remaining. For example, underlying U with 30 and 60 days gives the two keys U@30 and
            // U@60, and so two expirations. Within one expiration, rows are then matched by
            // multiplier and strike.
            foreach (CMOptionContractInfo contract in mOptionCodeInfos)
            {
                #region 数据初始化和构建数据字典

                //字典键值
                string expKey = contract.UnderlyingCode + "@" + contract.CalendarDaysRemaining;

                // A new underlying object is built for every contract, but it is stored only when
                // its code is not yet in Underlyings.
                CMUnderlyingCode underlyingCode = new CMUnderlyingCode();
                underlyingCode.UnderlyingCode = contract.UnderlyingCode;
                underlyingCode.MarketCode = contract.UnderlyingMarketCode;
                // The first contract seen for an underlying fixes the stored market code. Later
                // contracts with the same underlying leave the entry unchanged, and every later
                // Underlyings[...] lookup returns that first object.
                if (Underlyings.ContainsKey(contract.UnderlyingCode))
                {
                }
                else
                {
                    Underlyings.Add(underlyingCode.UnderlyingCode, underlyingCode);
                }
                #region 构建行情数据字典

                // Unlike Underlyings, an existing quote entry is replaced, so the quote carries
                // the market code of the last contract with this underlying. Keys here are
                // upper-cased while Underlyings keys keep their case, so codes that differ only in
                // case share one quote entry.
                if (QuoteCodes.ContainsKey(underlyingCode.UnderlyingCode.ToUpper()))
                {
                    QuoteCodes[underlyingCode.UnderlyingCode.ToUpper()] = new QUABERIX.Common.Models.QuoteCode(underlyingCode.UnderlyingCode.ToUpper(), underlyingCode.MarketCode);
                }
                else
                {
                    string market = GetMarketCode(contract.UnderlyingCode);
                    QuoteCodes.Add(underlyingCode.UnderlyingCode.ToUpper(), new QUABERIX.Common.Models.QuoteCode(underlyingCode.UnderlyingCode.ToUpper(), underlyingCode.MarketCode));
                }

                #endregion

                // An existing expiration leads to one of three outcomes: no matching strike row
                // means a new row is created, exactly one match means its slot is filled, and more
                // than one match means the contract is skipped.
                if (OptionExpirations.ContainsKey(expKey))
                {
                    // A row matches on both multiplier and strike. The call and put of one strike
                    // therefore share a row, while a contract at the same strike with a different
                    // multiplier gets its own row. Where is lazy, so Count() and FirstOrDefault()
                    // below each run the filter again over the current list.
                    var tListOptinTCodes = OptionExpirations[expKey].OptionTCodes.Where(op => op.Multiplier == contract.Multiplier && op.StrikePrice == contract.StrikePrice);
                    // No row matched, so a new row is built with this contract in its call or put
                    // slot; the other slot stays empty until the opposite contract of the same
                    // strike and multiplier arrives.
                    if (tListOptinTCodes == null || tListOptinTCodes.Count() == 0)
                    {
                        CMOptionTCodeInfo yOpTCode = new CMOptionTCodeInfo();
                        // Copied from the expiration, which was built from the same day count (it
                        // is part of the key), so these equal the contract's own values.
                        yOpTCode.CalendarDaysRemaining = OptionExpirations[expKey].CalendarDaysRemaining;
                        yOpTCode.CalendarMaturityTime = OptionExpirations[expKey].CalendarMaturityTime;
                        yOpTCode.Multiplier = contract.Multiplier;
                        yOpTCode.StrikePrice = contract.StrikePrice;
                        yOpTCode.UnderlyingCode = contract.UnderlyingCode;
                        yOpTCode.Underlying = Underlyings[underlyingCode.UnderlyingCode];


                        // Every computed price, volatility, payoff and Greek starts as NaN rather
                        // than zero. Days remaining of zero or less are floored to one day, 1 /
                        // 365 ≈ 0.00274 years, which keeps the maturity time positive.
                        CMOptionCode yOptionCode = new CMOptionCode()
                        {
                            CalendarDaysRemaining = contract.CalendarDaysRemaining,
                            ImpliedDividend = 0,
                            Multiplier = contract.Multiplier,
                            OptionCode = contract.OptionCode,
                            RiskFreeRate = riskFreeRate,
                            StrikePrice = contract.StrikePrice,
                            Style = contract.Style,
                            Type = contract.Type,
                            ItemCalculator = new OptionItemCalc(),
                            CalendarMaturityTime = contract.CalendarDaysRemaining <= 0 ? (1.0 / _daysOfYear) : contract.CalendarDaysRemaining / _daysOfYear,
                            UnderlyingCode = contract.UnderlyingCode,
                            Underlying = Underlyings[underlyingCode.UnderlyingCode],
                            TickSize=contract.PriceTick,
                            LastIV = double.NaN,
                            BidIV = double.NaN,
                            AskIV = double.NaN,
                            TheroeticalPrice = double.NaN,
                            TheoreticalIV = double.NaN,
                            MidIV = double.NaN,
                            NullableMidIV = double.NaN,
                            InnerValue = double.NaN,
                            TimeValue = double.NaN,
                            LastPayoff = double.NaN,
                            BidPayoff = double.NaN,
                            AskPayoff = double.NaN,
                            Delta = double.NaN,
                            Gamma = double.NaN,
                            Vega = double.NaN,
                            Theta = double.NaN,
                            Rho = double.NaN,
                            Vanna = double.NaN,
                            Vomma = double.NaN,
                            Psi = double.NaN,

                            PubSubList = new HashSet<string>()
                        };

                        // EUROPEAN style gets the BSM model; every other style value gets BAW.
                        if (yOptionCode.Style == OptionStyle.EUROPEAN)
                        {
                            yOptionCode.ItemCalculator.SetPricingModel(GetOptionCalc.GetOptionPricoing(PricingModel.BSM));
                        }
                        else
                        {
                            yOptionCode.ItemCalculator.SetPricingModel(GetOptionCalc.GetOptionPricoing(PricingModel.BAW));
                        }

                        // Any type other than CALL goes into the put slot.
                        if (yOptionCode.Type == OptionType.CALL)
                        {
                            yOpTCode.COptionCode = yOptionCode;
                        }
                        else
                        {
                            yOpTCode.POptionCode = yOptionCode;
                        }

                        // An expiration whose OptionTCodes list is null gets a new list before the
                        // row is added.
                        if(OptionExpirations[expKey].OptionTCodes != null)
                        {
                            OptionExpirations[expKey].OptionTCodes.Add(yOpTCode);
                        }
                        else
                        {
                            OptionExpirations[expKey].OptionTCodes = new List<CMOptionTCodeInfo>();
                            OptionExpirations[expKey].OptionTCodes.Add(yOpTCode);
                        }

                        // A repeated option code replaces the earlier entry, so the dictionary
                        // holds the object built last, while the replaced object can still sit in
                        // a strike row.
                        if (OptionBaseDict.ContainsKey(contract.OptionCode))
                        {
                            OptionBaseDict[contract.OptionCode] = yOptionCode;
                        }
                        else
                        {
                            OptionBaseDict.Add(contract.OptionCode, yOptionCode);
                        }


                        #region 构建行情数据字典

                        // The option quote takes its market from GetMarketCode on the underlying
                        // code, meaning the configured prefix table, and not from the contract's
                        // market field. A code with no matching prefix gets an empty market
                        // string.
                        if (QuoteCodes.ContainsKey(contract.OptionCode.ToUpper()))
                        {
                            string market = GetMarketCode(contract.UnderlyingCode);
                            QuoteCodes[contract.OptionCode.ToUpper()] = new QUABERIX.Common.Models.QuoteCode(contract.OptionCode.ToUpper(), market);
                        }
                        else
                        {
                            string market = GetMarketCode(contract.UnderlyingCode);
                            QuoteCodes.Add(contract.OptionCode.ToUpper(), new QUABERIX.Common.Models.QuoteCode(contract.OptionCode.ToUpper(), market));
                        }

                        #endregion

                        // The back-link is set after the row is stored in the expiration's list,
                        // so the option can reach the other rows of its expiration through
                        // OptionExpiration.
                        yOptionCode.OptionExpiration = OptionExpirations[expKey];
                    }
                    else if (tListOptinTCodes.Count() == 1)
                    {
                        // A row already exists for this strike and multiplier. The option is built
                        // exactly as in the branch above and then fills the matching slot of that
                        // row.
                        CMOptionCode yOptionCode = new CMOptionCode()
                        {
                            CalendarDaysRemaining = contract.CalendarDaysRemaining,
                            ImpliedDividend = 0,
                            Multiplier = contract.Multiplier,
                            OptionCode = contract.OptionCode,
                            RiskFreeRate = riskFreeRate,
                            StrikePrice = contract.StrikePrice,
                            Style = contract.Style,
                            Type = contract.Type,
                            ItemCalculator = new OptionItemCalc(),
                            CalendarMaturityTime = contract.CalendarDaysRemaining <= 0 ? (1.0 / _daysOfYear) : contract.CalendarDaysRemaining / _daysOfYear,
                            UnderlyingCode = contract.UnderlyingCode,
                            Underlying = Underlyings[underlyingCode.UnderlyingCode],
                            TickSize = contract.PriceTick,
                            LastIV = double.NaN,
                            BidIV = double.NaN,
                            AskIV = double.NaN,
                            TheroeticalPrice = double.NaN,
                            TheoreticalIV = double.NaN,
                            MidIV = double.NaN,
                            NullableMidIV = double.NaN,
                            InnerValue = double.NaN,
                            TimeValue = double.NaN,
                            LastPayoff = double.NaN,
                            BidPayoff = double.NaN,
                            AskPayoff = double.NaN,
                            Delta = double.NaN,
                            Gamma = double.NaN,
                            Vega = double.NaN,
                            Theta = double.NaN,
                            Rho = double.NaN,
                            Vanna = double.NaN,
                            Vomma = double.NaN,
                            Psi = double.NaN,

                            PubSubList = new HashSet<string>()
                        };

                        if (yOptionCode.Style == OptionStyle.EUROPEAN)
                        {
                            yOptionCode.ItemCalculator.SetPricingModel(GetOptionCalc.GetOptionPricoing(PricingModel.BSM));
                        }
                        else
                        {
                            yOptionCode.ItemCalculator.SetPricingModel(GetOptionCalc.GetOptionPricoing(PricingModel.BAW));
                        }



                        // The slot is assigned unconditionally. A second call with the same strike
                        // and multiplier therefore replaces the first one in the row, while
                        // OptionBaseDict keeps both if their option codes differ.
                        if (yOptionCode.Type == OptionType.CALL)
                        {
                            tListOptinTCodes.FirstOrDefault().COptionCode = yOptionCode;
                        }
                        else
                        {
                            tListOptinTCodes.FirstOrDefault().POptionCode = yOptionCode;
                        }

                        if (OptionBaseDict.ContainsKey(contract.OptionCode))
                        {
                            OptionBaseDict[contract.OptionCode] = yOptionCode;
                        }
                        else
                        {
                            OptionBaseDict.Add(contract.OptionCode, yOptionCode);
                        }


                        #region 构建行情数据字典

                        if (QuoteCodes.ContainsKey(contract.OptionCode.ToUpper()))
                        {
                            string market = GetMarketCode(contract.UnderlyingCode);
                            QuoteCodes[contract.OptionCode.ToUpper()] = new QUABERIX.Common.Models.QuoteCode(contract.OptionCode.ToUpper(), market);
                        }
                        else
                        {
                            string market = GetMarketCode(contract.UnderlyingCode);
                            QuoteCodes.Add(contract.OptionCode.ToUpper(), new QUABERIX.Common.Models.QuoteCode(contract.OptionCode.ToUpper(), market));
                        }

                        #endregion

                        yOptionCode.OptionExpiration = OptionExpirations[expKey];
                    }
                    else
                    {
                        // More than one matching row: the contract is skipped entirely. It gets no
                        // option entry, no quote entry and no subscription, although its
                        // underlying was already registered above.
                        continue;
                    }



                }
                else
                {
                    // First contract for this key: the expiration, its first row and the option
                    // are created together.
                    CMOptionExpiration expiration = new CMOptionExpiration();
                    expiration.UnderlyingCode = contract.UnderlyingCode;
                    expiration.CalendarDaysRemaining = contract.CalendarDaysRemaining;
                    // For example, 0 days gives 1 / 365, and 45 days gives 45 / 365 ≈ 0.1233.
                    expiration.CalendarMaturityTime = contract.CalendarDaysRemaining <= 0 ? (1.0 / _daysOfYear) : contract.CalendarDaysRemaining / _daysOfYear;
                    CMOptionTCodeInfo yOpTCode = new CMOptionTCodeInfo();
                    yOpTCode.CalendarDaysRemaining = expiration.CalendarDaysRemaining;
                    yOpTCode.CalendarMaturityTime = expiration.CalendarMaturityTime;
                    yOpTCode.Multiplier = contract.Multiplier;
                    yOpTCode.StrikePrice = contract.StrikePrice;
                    yOpTCode.UnderlyingCode = contract.UnderlyingCode;
                    yOpTCode.Underlying = Underlyings[underlyingCode.UnderlyingCode];


                    CMOptionCode yOptionCode = new CMOptionCode()
                    {
                        CalendarDaysRemaining = contract.CalendarDaysRemaining,
                        ImpliedDividend = 0,
                        Multiplier = contract.Multiplier,
                        OptionCode = contract.OptionCode,
                        TickSize=contract.PriceTick,
                        RiskFreeRate = riskFreeRate,
                        StrikePrice = contract.StrikePrice,
                        Style = contract.Style,
                        Type = contract.Type,
                        ItemCalculator = new OptionItemCalc(),
                        CalendarMaturityTime = contract.CalendarDaysRemaining <= 0 ? (1.0 / _daysOfYear) : contract.CalendarDaysRemaining / _daysOfYear,
                        UnderlyingCode = contract.UnderlyingCode,
                        Underlying = Underlyings[underlyingCode.UnderlyingCode],

                        LastIV = double.NaN,
                        BidIV = double.NaN,
                        AskIV = double.NaN,
                        TheroeticalPrice = double.NaN,
                        TheoreticalIV = double.NaN,
                        MidIV = double.NaN,
                        NullableMidIV = double.NaN,
                        InnerValue = double.NaN,
                        TimeValue = double.NaN,
                        LastPayoff = double.NaN,
                        BidPayoff = double.NaN,
                        AskPayoff = double.NaN,
                        Delta = double.NaN,
                        Gamma = double.NaN,
                        Vega = double.NaN,
                        Theta = double.NaN,
                        Rho = double.NaN,
                        Vanna = double.NaN,
                        Vomma = double.NaN,
                        Psi = double.NaN,

                        PubSubList = new HashSet<string>()

                    };
                    if (yOptionCode.Style == OptionStyle.EUROPEAN)
                    {
                        yOptionCode.ItemCalculator.SetPricingModel(GetOptionCalc.GetOptionPricoing(PricingModel.BSM));
                    }
                    else
                    {
                        yOptionCode.ItemCalculator.SetPricingModel(GetOptionCalc.GetOptionPricoing(PricingModel.BAW));
                    }

                    if (yOptionCode.Type == OptionType.CALL)
                    {
                        yOpTCode.COptionCode = yOptionCode;
                    }
                    else
                    {
                        yOpTCode.POptionCode = yOptionCode;
                    }
                    // Works both when the new expiration already has a list and when its list is
                    // null.
                    if (expiration.OptionTCodes != null)
                    {
                        expiration.OptionTCodes.Add(yOpTCode);
                    }
                    else
                    {
                        expiration.OptionTCodes = new List<CMOptionTCodeInfo>();
                        expiration.OptionTCodes.Add(yOpTCode);
                    }

                    // Dictionary.Add would throw on a duplicate key, but this branch runs only
                    // when ContainsKey returned false for expKey.
                    OptionExpirations.Add(expKey, expiration);

                    if (OptionBaseDict.ContainsKey(contract.OptionCode))
                    {
                        OptionBaseDict[contract.OptionCode] = yOptionCode;
                    }
                    else
                    {
                        OptionBaseDict.Add(contract.OptionCode, yOptionCode);
                    }


                    #region 构建行情数据字典

                    if (QuoteCodes.ContainsKey(contract.OptionCode.ToUpper()))
                    {
                        string market = GetMarketCode(contract.UnderlyingCode);
                        QuoteCodes[contract.OptionCode.ToUpper()] = new QUABERIX.Common.Models.QuoteCode(contract.OptionCode.ToUpper(), market);
                    }
                    else
                    {
                        string market = GetMarketCode(contract.UnderlyingCode);
                        QuoteCodes.Add(contract.OptionCode.ToUpper(), new QUABERIX.Common.Models.QuoteCode(contract.OptionCode.ToUpper(), market));
                    }

                    #endregion

                    // Links the option to the expiration object that has just been stored, so it
                    // shares that expiration's row list.
                    yOptionCode.OptionExpiration = expiration;
                }

                #endregion

            }

            //底层依赖的IUV行情订阅
            QuotationsManager.QUABERIXQuoteSubscribe(QuoteCodes.Values.ToList());
        }

        /// <summary>
        /// Returns the MarketCode of the configured entry whose Name is a prefix of d, compared
        /// case-sensitively. The loop has no break, so when several names match, the last one in
        /// list order wins. Returns an empty string when nothing matches or the table is null. For
        /// example, d = "IO100" with Name "IO" gives Substring(0, 2) = "IO", which is a match.
        /// </summary>
        private static string GetMarketCode(string d)
        {
            string market = "";
            if (OptionClassInfo != null)
            {
                foreach (OptionClassInfo item in OptionClassInfo)
                {
                    var v = item.Name.Length;
                    // Names longer than the code are skipped, which keeps Substring from throwing.
                    if (v > d.Length)
                    {
                        continue;
                    }
                    // Takes the leading characters of d with the same length as the configured
                    // name, so only the start of the code is compared.
                    var s = d.Substring(0, v);
                    if (item.Name == s)
                    {
                        market = item.MarketCode;
                    }
                }
            }
            return market;
        }



        #region 基本配置的信息

        /// <summary>
        /// Reads the prefix table from Models/OptionClassInfo.json under the application base
        /// directory, stores it in the static property and also returns it.
        /// </summary>
        public static List<OptionClassInfo> InitBasicConfigInfo()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Models/OptionClassInfo.json");
            OptionClassInfo = JsonHelper.Read<List<OptionClassInfo>>(path);
            // If reading gives null, a built-in list of seven entries is used instead. A list that
            // was read from the file is kept as it is, even an empty one.
            if(OptionClassInfo == null)
            {
                
                OptionClassInfo = new List<OptionClassInfo>()
                {
                    new OptionClassInfo(){
                        Name ="IO", QUABERIXMarketCode ="SSE", CTPMarketCode ="CFFEX", MarketType ="CFFEX", MainName ="IF", MarketCode ="SSE",
                        UnderlyingMarketCode ="CFFEX", UnderlyingMarketType ="CFFEX", MainMarketCode ="CFFE", MainMarketType ="CFFE"
                    },
                    new OptionClassInfo(){
                        Name ="MO", QUABERIXMarketCode ="SSE", CTPMarketCode ="CFFEX", MarketType ="CFFEX", MainName ="MO", MarketCode ="SSE",
                        UnderlyingMarketCode ="CFFEX", UnderlyingMarketType ="CFFEX", MainMarketCode ="CFFEX", MainMarketType ="CFFEX"
                    },
                    new OptionClassInfo(){
                        Name ="HO", QUABERIXMarketCode ="SSE", CTPMarketCode ="CFFEX", MarketType ="CFFEX", MainName ="HO", MarketCode ="SSE",
                        UnderlyingMarketCode ="CFFEX", UnderlyingMarketType ="CFFEX", MainMarketCode ="CFFEX", MainMarketType ="CFFEX"
                    },
                    new OptionClassInfo(){
                        Name ="EC", QUABERIXMarketCode ="GFEX", CTPMarketCode ="CFFEX", MarketType ="CFFEX", MainName ="EC", MarketCode ="GFEX",
                        UnderlyingMarketCode ="CFFEX", UnderlyingMarketType ="CFFEX", MainMarketCode ="CFFEX", MainMarketType ="CFFEX"
                    },
                    new OptionClassInfo(){
                        Name ="IM", QUABERIXMarketCode ="SSE", CTPMarketCode ="CFFEX", MarketType ="CFFEX", MainName ="IM", MarketCode ="SSE",
                        UnderlyingMarketCode ="CFFEX", UnderlyingMarketType ="CFFEX", MainMarketCode ="CFFEX", MainMarketType ="CFFEX"
                    },
                    new OptionClassInfo(){
                        Name ="IC", QUABERIXMarketCode ="SSE", CTPMarketCode ="CFFEX", MarketType ="CFFEX", MainName ="IC", MarketCode ="SSE",
                        UnderlyingMarketCode ="CFFEX", UnderlyingMarketType ="CFFEX", MainMarketCode ="CFFEX", MainMarketType ="CFFEX"
                    },
                    new OptionClassInfo(){
                        Name ="XX", QUABERIXMarketCode ="GFEX", CTPMarketCode ="CFFEX", MarketType ="CFFEX", MainName ="XX", MarketCode ="GFEX",
                        UnderlyingMarketCode ="CFFEX", UnderlyingMarketType ="CFFEX", MainMarketCode ="CFFEX", MainMarketType ="CFFEX"
                    }

                };
            }
            // Returns the same list instance that the static property now holds.
            return OptionClassInfo;
        }
        #endregion

        #endregion
    }
}
