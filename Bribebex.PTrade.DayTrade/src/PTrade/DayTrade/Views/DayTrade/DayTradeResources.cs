/*
 * Exposes the day-trade views' display strings as static properties, each of which looks up one
 * named entry in a single embedded resource table. All properties share one lazily created
 * ResourceManager and one optional culture override. The first property read creates the manager,
 * and every later read reuses it, passing the current Culture value to GetString. Setting Culture
 * before reading changes which localized variant each property returns; leaving it null lets the
 * manager pick from the calling thread's UI culture. The class caches no strings itself, so every
 * read performs a fresh lookup.
 */
namespace PTrade.DayTrade.Views.DayTrade {
    /// <summary>
    /// DebuggerNonUserCode makes the debugger step over these members by default, so breakpoints
    /// inside the property getters may not be hit while Just My Code is enabled.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class DayTradeResources {
        
        /// <summary>
        /// Null until the first ResourceManager read, then holds that one instance for the rest of
        /// the process.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null by default. While it is null, each GetString call resolves the culture from the
        /// calling thread's CurrentUICulture at call time, so threads with different UI cultures
        /// can get different text from the same property.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor does nothing and every member is static, so an instance would carry no
        /// state; the attribute only silences the warning about it never being called.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DayTradeResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Lazy creation means loading the assembly costs nothing here until some string is
                // first read.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must exactly match the manifest name of the embedded resources
                    // in this assembly. If it does not, construction still succeeds, but the first
                    // lookup throws MissingManifestResourceException instead of returning null.
                    // Satellite assemblies for other cultures are located from this same base name
                    // and assembly.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BpoptvRIONKUFDZMhf.DblTXcY645udQw79R3", typeof(DayTradeResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// The literal key passed to GetString selects the entry, not the property name. Renaming a
        /// property is therefore harmless, while changing the literal breaks the lookup. If the key
        /// is absent from every culture in the fallback chain, the property returns null rather
        /// than throwing.
        /// </summary>
        internal static string Amount {
            get {
                return ResourceManager.GetString("8rvKcwlGPhXijbE8lT", resourceCulture);
            }
        }
        
        internal static string AvailableAmount {
            get {
                return ResourceManager.GetString("q7pKYG36V8mBNDzb6J", resourceCulture);
            }
        }
        
        internal static string AvailablePosition {
            get {
                return ResourceManager.GetString("47XKuGsjAOoq0ZPpM6", resourceCulture);
            }
        }
        
        internal static string AvailableSellPosition {
            get {
                return ResourceManager.GetString("0ZiKJo4SKaRTvvSxHl", resourceCulture);
            }
        }
        
        internal static string Buy {
            get {
                return ResourceManager.GetString("5gWKxv9cwFrJUrkkOG", resourceCulture);
            }
        }
        
        internal static string BuyNumber {
            get {
                return ResourceManager.GetString("pJLKhBKa5ivkyLHWWH", resourceCulture);
            }
        }
        
        /// <summary>
        /// Here the key equals the property name. Keys are compared case-sensitively by default, so
        /// the stored entry must use exactly this casing.
        /// </summary>
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string CancelAll {
            get {
                return ResourceManager.GetString("CancelAll", resourceCulture);
            }
        }
        
        internal static string CancelOrderConfirm {
            get {
                return ResourceManager.GetString("CancelOrderConfirm", resourceCulture);
            }
        }
        
        internal static string Cleanup {
            get {
                return ResourceManager.GetString("2NkKgj5OtwY4U0RYMQ", resourceCulture);
            }
        }
        
        internal static string CostPrice {
            get {
                return ResourceManager.GetString("CostPrice", resourceCulture);
            }
        }
        
        internal static string CurrentPrice {
            get {
                return ResourceManager.GetString("CurrentPrice", resourceCulture);
            }
        }
        
        internal static string DealAmount {
            get {
                return ResourceManager.GetString("DealAmount", resourceCulture);
            }
        }
        
        internal static string DeleteSelect {
            get {
                return ResourceManager.GetString("xvPKJMtO3eMtVGEiFP", resourceCulture);
            }
        }
        
        internal static string Direction {
            get {
                return ResourceManager.GetString("nrCKxWIkTZCgJedQ2s", resourceCulture);
            }
        }
        
        internal static string EnableAmount {
            get {
                return ResourceManager.GetString("EnableAmount", resourceCulture);
            }
        }
        
        internal static string EnableBalance {
            get {
                return ResourceManager.GetString("JGjKn6VN3YFdnllcOi", resourceCulture);
            }
        }
        
        /// <summary>
        /// Its key differs from AvailableSellPosition's. The two are separate entries that must
        /// each exist in the table, even if their text is the same.
        /// </summary>
        internal static string EnableSellPosition {
            get {
                return ResourceManager.GetString("WUl95AK9BWVNgNrEUS", resourceCulture);
            }
        }
        
        internal static string Entrust {
            get {
                return ResourceManager.GetString("HSlKJOG9YDicGjfktC", resourceCulture);
            }
        }
        
        internal static string EntrustAmount {
            get {
                return ResourceManager.GetString("X9CK3HTLldh4o0NJ89", resourceCulture);
            }
        }
        
        internal static string EntrustBS {
            get {
                return ResourceManager.GetString("CYbKGTrpuJrqcPQn8Z", resourceCulture);
            }
        }
        
        internal static string EntrustNo {
            get {
                return ResourceManager.GetString("3AAKj3LukFalVZY7Nh", resourceCulture);
            }
        }
        
        internal static string EntrustPrice {
            get {
                return ResourceManager.GetString("Q3HKrftqS0LvSOqV8w", resourceCulture);
            }
        }
        
        /// <summary>
        /// Keys differ in length and form from one property to the next; the lookup only needs the
        /// literal to match a stored entry character for character.
        /// </summary>
        internal static string Fare {
            get {
                return ResourceManager.GetString("5nDfrnNcTV", resourceCulture);
            }
        }
        
        internal static string FrozenAmount {
            get {
                return ResourceManager.GetString("FrozenAmount", resourceCulture);
            }
        }
        
        internal static string HandicapTrade {
            get {
                return ResourceManager.GetString("6rBK9Rs1vFGqbcCCav", resourceCulture);
            }
        }
        
        internal static string HighPrice {
            get {
                return ResourceManager.GetString("HighPrice", resourceCulture);
            }
        }
        
        internal static string LastPrice {
            get {
                return ResourceManager.GetString("LastPrice", resourceCulture);
            }
        }
        
        internal static string LongCode {
            get {
                return ResourceManager.GetString("f4rELxrKMl4C1JLl4C", resourceCulture);
            }
        }
        
        internal static string MarketValue {
            get {
                return ResourceManager.GetString("kXbK7CrdZP3nclBoF7", resourceCulture);
            }
        }
        
        internal static string MatchAmount {
            get {
                return ResourceManager.GetString("U8jKGJuzW3soPj51AN", resourceCulture);
            }
        }
        
        internal static string MatchPrice {
            get {
                return ResourceManager.GetString("0TAKZ4Si3sFvR2lgdF", resourceCulture);
            }
        }
        
        internal static string MatchNo {
            get {
                return ResourceManager.GetString("dZbKxT8EUyhS8ZgCL8", resourceCulture);
            }
        }
        
        internal static string MaxHighNumber {
            get {
                return ResourceManager.GetString("neuKB1oOT8cBZMWem9", resourceCulture);
            }
        }
        
        internal static string MaxLowNumber {
            get {
                return ResourceManager.GetString("1fqKJxSx3bnfHgd5Up", resourceCulture);
            }
        }
        
        internal static string MaxNumber {
            get {
                return ResourceManager.GetString("v5s3dEFhPV", resourceCulture);
            }
        }
        
        /// <summary>
        /// This key contains non-ASCII characters. The resource table must store it with exactly
        /// the same characters, because a normalized or substituted form would not match and the
        /// property would return null.
        /// </summary>
        internal static string Number {
            get {
                return ResourceManager.GetString("M3LKAUSPuv5kkuVçD", resourceCulture);
            }
        }
        
        internal static string OrderEntrust {
            get {
                return ResourceManager.GetString("SUQKGTO0JcZZrijol6", resourceCulture);
            }
        }
        
        internal static string OpenAmount {
            get {
                return ResourceManager.GetString("OfiKGWNqqrUD", resourceCulture);
            }
        }
        
        internal static string OpenPriceValue {
            get {
                return ResourceManager.GetString("MPRKT2DAzSodO8fpPN", resourceCulture);
            }
        }
        
        internal static string PositionAmount {
            get {
                return ResourceManager.GetString("zcKtnsoCmmccyzVtfH", resourceCulture);
            }
        }
        
        internal static string PositionNumber {
            get {
                return ResourceManager.GetString("dµOKNn1cYU7MG8lAn", resourceCulture);
            }
        }
        
        internal static string PositionPrice {
            get {
                return ResourceManager.GetString("W8gKPFpyNC1fwPixI6", resourceCulture);
            }
        }
        
        internal static string PreClosePrice {
            get {
                return ResourceManager.GetString("DGiK33hkFYvBlAIyMx", resourceCulture);
            }
        }
        
        internal static string Price {
            get {
                return ResourceManager.GetString("3KUKOYZPngAu2ghMDD", resourceCulture);
            }
        }
        
        /// <summary>
        /// The stored text is returned as is, with no formatting applied here. Any placeholders it
        /// contains are filled only when a caller passes it to a formatting method.
        /// </summary>
        internal static string PriceStringFormat {
            get {
                return ResourceManager.GetString("0vLKxL4pDzZy4LCcoT", resourceCulture);
            }
        }
        
        internal static string PriceValue {
            get {
                return ResourceManager.GetString("62GK2C7A9yoqfpDvQB", resourceCulture);
            }
        }
        
        internal static string ProfitLossRatio {
            get {
                return ResourceManager.GetString("ProfitLossRatio", resourceCulture);
            }
        }
        
        internal static string RateValue {
            get {
                return ResourceManager.GetString("2beacqwsELdkziIwcRT", resourceCulture);
            }
        }
        
        internal static string NowAmount {
            get {
                return ResourceManager.GetString("D1LKDrXhQNWDY7alfg", resourceCulture);
            }
        }
        
        internal static string RealTimeProfitLoss {
            get {
                return ResourceManager.GetString("RealTimeProfitLoss", resourceCulture);
            }
        }
        
        internal static string Refresh {
            get {
                return ResourceManager.GetString("TXeKNVcYIncR8kU1vf", resourceCulture);
            }
        }
        
        internal static string RunningValue {
            get {
                return ResourceManager.GetString("UWJK9UPJf7fu2GRtjd", resourceCulture);
            }
        }
        
        /// <summary>
        /// Its key is independent of RunningValue's, so editing one entry's text never affects the
        /// other.
        /// </summary>
        internal static string RunningValueRatio {
            get {
                return ResourceManager.GetString("JYKVxmkOevmsgOQwTh", resourceCulture);
            }
        }
        
        internal static string Sell {
            get {
                return ResourceManager.GetString("K2iKCMi4O8L3ioMWWW", resourceCulture);
            }
        }
        
        internal static string SellNumber {
            get {
                return ResourceManager.GetString("v4lK0QSyI4D0IuOqZK", resourceCulture);
            }
        }
        
        internal static string StockCode {
            get {
                return ResourceManager.GetString("oamKVe0DI3vXPLXGLX", resourceCulture);
            }
        }
        
        internal static string StockName {
            get {
                return ResourceManager.GetString("YZtKgVgoAURSE3vU5U", resourceCulture);
            }
        }
        
        internal static string TotalAmount {
            get {
                return ResourceManager.GetString("TotalAmount", resourceCulture);
            }
        }
        
        internal static string TradeTime {
            get {
                return ResourceManager.GetString("TradeTime", resourceCulture);
            }
        }
        
        /// <summary>
        /// Like every other property, this performs a lookup on each read. Text already copied into
        /// built views does not change when Culture is set afterward unless those views read the
        /// property again.
        /// </summary>
        internal static string Withdraw {
            get {
                return ResourceManager.GetString("Withdraw", resourceCulture);
            }
        }
    }
}
