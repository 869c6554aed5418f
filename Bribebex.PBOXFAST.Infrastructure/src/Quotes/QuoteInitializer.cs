/*
 * Prepares the quote subsystem once per process and computes formula indicators on k-line data.
 * Initialize, guarded by a lock and a flag, sets the market classification file and registers
 * market shortcut codes with the keyboard wizard. It then registers configuration providers, the
 * information adapter, the individual settings and the formula and index data paths, most of them
 * under the Configuration folder beside the application. GetMarketTypeNameByCode reads the table
 * filled during Initialize. QuoteIndicator is a singleton: it finds a security by code, fetches
 * its k-lines, builds the series a formula asks for and hands them to the formula engine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bribebex.WPF.Controls;
using QUABERIX.Adapter.Information;
using QUABERIX.Common.Config;
using QUABERIX.Common.Config.Implement;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure.Helper;

namespace Bribebex.PBOXFAST.Infrastructure.Quotes
{
    /// <summary>
    /// Static holder of one-time set-up state; its members are shared by every caller in the
    /// process.
    /// </summary>
    public static class QuoteInitializer
    {
        /// <summary>
        /// Guards the second check of _initialized, so only one thread runs the set-up at a time.
        /// </summary>
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Read outside the lock for the fast path and written only inside it, after every set-up
        /// step has returned.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// Filled by InitShortcut and read by GetMarketTypeNameByCode; it is null until Initialize
        /// has run.
        /// </summary>
        private static Dictionary<string, string> _codeFullNameDict;

        /// <summary>
        /// 初始化配置
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void Initialize()
        {
            // Fast path once set-up has finished; the second check inside the lock covers threads
            // that waited while another thread completed it.
            if (_initialized)
            {
                return;
            }
            lock (_lockObj)
            {
                if (_initialized)
                {
                    return;
                }
                // The flag is set after the set-up steps, so if one of them throws, a later call
                // runs the set-up again.

                string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration");

                //初始化市场大类表
                UserMarketMenuOper.UserMarketMenu.SetMarketClassificationFilePath(Path.Combine(configPath, @"Config\MarketClassification.xml"));
                // Shortcut support is switched on before InitShortcut registers its codes with the
                // keyboard wizard.
                KeyboardWizardHandler.SupportShortCuts = true;

                // Both steps run inside the lock, so a second caller blocks until they finish.
                Quotes.QuoteInitializer.InitShortcut();
                Quotes.QuoteInitializer.InitConfig();
                _initialized = true;

            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void InitShortcut()
        {
            // A fresh dictionary is built on each run, so a retried set-up starts empty; each key
            // below must be unique, or Add throws.
            _codeFullNameDict = new Dictionary<string, string>();

            _codeFullNameDict.Add("NASDAQ", "美国纳斯达克交易所");
            _codeFullNameDict.Add("NSYSECO", "美国纽约股票交易所");
            _codeFullNameDict.Add("PINKSHEETSEO", "美国场外报价交易系统");
            _codeFullNameDict.Add("hkex", "港交所_主板");
            _codeFullNameDict.Add("INDXHKEX", "港交所_主板_指数");
            _codeFullNameDict.Add("LSEETFEO", "港交所_国礼交易板_指数");
            _codeFullNameDict.Add("INDXSZEO", "深交所_创业板_指数");
            _codeFullNameDict.Add("INDXSSEO", "上交所_科创板_指数");
            _codeFullNameDict.Add("INDEXCSI", "中证指数");
            _codeFullNameDict.Add("INDEXESO", "国证指数");
            _codeFullNameDict.Add("INDEXSSI", "申万行业指数");
            _codeFullNameDict.Add("INDEXCI", "中信行业指数");
            _codeFullNameDict.Add("INDUSSMI", "东方财富指数");
            _codeFullNameDict.Add("INDXSW2021", "申万2021指数");
            _codeFullNameDict.Add("INDXSHO", "上交所_主板_指数");
            _codeFullNameDict.Add("INDXSZO", "深交所_主板_指数");
            _codeFullNameDict.Add("ALIO", "沪市股票");
            _codeFullNameDict.Add("ASEO", "深市股票");

            // Each code is registered with its full name as the shortcut text; a retried set-up
            // registers the same codes again.
            foreach (var item in _codeFullNameDict)
            {
                KeyboardWizardHandler.RegsiterShortcut(item.Key, item.Value);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetMarketTypeNameByCode(string code)
        {
            // Exact, case-sensitive match: "hkex" gives "港交所_主板", while "HKEX" gives an empty
            // string. Before Initialize the dictionary is null and this call throws; a null code
            // throws ArgumentNullException.
            if (_codeFullNameDict.TryGetValue(code,out var result))
            {
                return result;
            }
            return string.Empty;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetMarketBlockNameByCode(string code)
        {
            string result = string.Empty;
            // Separate hard-coded table, not derived from _codeFullNameDict, so it works before
            // Initialize. Each name here covers two codes: both "hkex" and "INDUSSMI" give "港股".
            // Any other code, and null, falls through to the empty string.
            switch (code)
            {
                case "INDEXESO":
                case "NASDAQ":
                    result = "沪市股票";
                    break;
                case "INDEXSSI":
                case "NSYSECO":
                    result = "深市股票";
                    break;
                case "INDEXCI":
                case "PINKSHEETSEO":
                    result = "科创板指数";
                    break;
                case "INDUSSMI":
                case "hkex":
                    result = "港股";
                    break;
                case "INDXSW2021":
                case "INDXHKEX":
                    result = "美股";
                    break;
                case "INDXSHO":
                case "LSEETFEO":
                    result = "国证指数";
                    break;
                case "INDXSZO":
                case "INDXSZEO":
                    result = "中证指数";
                    break;
                case "ALIO":
                case "INDXSSEO":
                    result = "中信指数";
                    break;
                case "ASEO":
                case "INDEXCSI":
                    result = "申万指数";
                    break;
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitConfig()
        {
            string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration");

            // A retry after a failed set-up keeps the providers already registered.
            if (QuaberixContext.ConfigurationManager.GetDefaultConfigurationProvider() == null)
            {
                //初始化默认配置
                XmlFileConfigurationProvider defaultConfig = new XmlFileConfigurationProvider();
                // The XML default configuration must have its path set and be initialized before
                // it is handed to the configuration manager.
                defaultConfig.FilePath = Path.Combine(configPath, @"ConfigurationFile\DefaultConfiguration.xml");
                defaultConfig.Initialize();
                QuaberixContext.ConfigurationManager.InitializeConfigurationProvider<DefaultConfigurationType>(defaultConfig);

                //初始化组件配置
                QuaberixContext.ConfigurationManager.InitializeConfigurationProvider<ComponentConfigurationType>(new ComponentFileConfigurationProvider(configPath));

                //初始化插件配置
                QuaberixContext.ConfigurationManager.InitializeConfigurationProvider<PluginConfigurationType>(new PluginConfigurationProvider()
                {
                    ConfigPath = Path.Combine(configPath, @"Config\PluginConfig.xml")
                });
            }

            // Runs on every set-up, outside the provider check, so a retry initializes the
            // information adapter again.
            InitInfoConfig(configPath);

            //设置公式文件路径
            SetQUABERIXIndividualConfig();
            StockChartHelper.SetCommonIndicatorPath(Path.Combine(configPath, @"Formula\Common.formula"));
            CommonIndexDataXMLService.SetXMLPath(Path.Combine(configPath, @"CommonIndexData.xml"));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void InitInfoConfig(string configPath)
        {
            try
            {
                // Built with a literal backslash rather than Path.Combine, so this path uses
                // Windows separators.
                string InfoAdapterConfigFile = configPath + @"\InfoAdapterConfig.xml";
                if (!File.Exists(InfoAdapterConfigFile))
                {
                    // Without a config file the adapter is still initialized, with a null config.
                    QuaberixContext.InitInformationAdapter(null);
                }
                else
                {
                    QuaberixContext.InitInformationAdapter(InfoAdapterConfig.Load(InfoAdapterConfigFile));
                }
            }
            catch (Exception exp)
            {
                // Any failure while loading or applying the adapter config is logged and
                // swallowed, so InitConfig and Initialize carry on.
                TORREBEX.WPF.Core.UcfContext.LogException(exp);
            }
        }
 
        public static void SetQUABERIXIndividualConfig()
        {
            // These relative paths are not combined with the Configuration folder, so unlike the
            // other paths they are not anchored to the application base directory. The same xml
            // and xsd paths go both to the provider and to Initialize.
            UserContext.IndividualManager.Initialize(
                new IndividualConfigurationProvider(Path.Combine(@"IndividualConfig", @"Individual.xml"), Path.Combine(@"IndividualConfig", @"Individual.xsd")),
                Path.Combine(@"IndividualConfig", @"Individual.xml"),
                Path.Combine(@"IndividualConfig", @"Individual.xsd"));
        }

    }

    /// <summary>
    /// Singleton that turns a formula name and a security into calculated indicator series, using
    /// one shared formula engine.
    /// </summary>
    public class QuoteIndicator
    {
        /// <summary>
        /// Created by the static field initializer; the private constructor prevents any other
        /// instance.
        /// </summary>
        public static QuoteIndicator Instance => _instance;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private QuoteIndicator()
        {
            // One engine per process, shared by every GetIndicatorByOffset call through the
            // singleton.
            _formulaEngine = new QUABERIX.Engine.QFormula.QFormulaEngine();
        }

        /// <summary>
        /// Resolves the code within the markets of exchangeType and loads count k-lines from date
        /// and time in the given direction and recovery mode. It then runs formula name over them
        /// with the parameters the engine holds for that name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Dictionary<string, double[]> GetIndicatorByOffset(string name,
            string code,
            string exchangeType,
            KLinePeriod period = KLinePeriod.Min30,
            int date = 0,
            int time = 0,
            int count = 200,
            SearchDirection direction = SearchDirection.Backward,
            RightRecoveryMode mode = RightRecoveryMode.Backward)
        {
            System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
            timer.Start();

            // Narrows the wizard search to the market codes that belong to the exchange type.
            var exchangeCodes = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(exchangeType);
            // Takes the first of up to 20 matches; with no match an empty result is returned.
            var quoteCode = QuaberixContext.QuoteAdapter.GetKeyboradWizard(code, 20, exchangeCodes).FirstOrDefault();
            if (quoteCode == null)
            {
                return new Dictionary<string, double[]>();
            }
            // The product and market codes of the matched wizard entry identify the security; the
            // remaining arguments pass straight through.
            var kLine = QuaberixContext.QuoteAdapter.GetKLineByOffset(quoteCode.ProdCode,
                quoteCode.MarketCode,
                period,
                date,
                time,
                count,
                direction,
                mode);

            // The i-th key is paired with the i-th value to rebuild a name-to-value map of the
            // formula's parameters; a formula with no parameters gives an empty map.
            List<double> paramValues = _formulaEngine.GetParamByName(name).Values.ToList();
            List<string> paramKeys = _formulaEngine.GetParamByName(name).Keys.ToList();
            Dictionary<string, double> doubleParams = new Dictionary<string, double>();
            for (int i = 0; i < paramKeys.Count; i++)
            {
                doubleParams.Add(paramKeys[i], paramValues[i]);
            }

            Dictionary<string, double[]> data = new Dictionary<string, double[]>();
            // The flags tell which series the formula needs, and only those series are built, each
            // with one value per k-line. For example, Close and Volumn flags over 200 bars give
            // two entries, "Close" and "Volumn", of 200 values each.
            var type = _formulaEngine.GetDataTypeByName(name);
            if (type.HasFlag(QUABERIX.Engine.QFormula.QuoteDataType.Date))
            {
                List<double> values = new List<double>();
                for (int i = 0; i < kLine.Count; i++)
                {
                    // Date and time are stored as doubles so that they fit the same series type as
                    // the prices.
                    values.Add(kLine[i].Date);
                }
                data.Add("Date", values.ToArray());
            }
            if (type.HasFlag(QUABERIX.Engine.QFormula.QuoteDataType.Time))
            {
                List<double> values = new List<double>();
                for (int i = 0; i < kLine.Count; i++)
                {
                    values.Add(kLine[i].Time);
                }
                data.Add("Time", values.ToArray());
            }
            if (type.HasFlag(QUABERIX.Engine.QFormula.QuoteDataType.Open))
            {
                List<double> values = new List<double>();
                for (int i = 0; i < kLine.Count; i++)
                {
                    values.Add((double)kLine[i].OpenPrice);
                }
                data.Add("Open", values.ToArray());
            }
            if (type.HasFlag(QUABERIX.Engine.QFormula.QuoteDataType.High))
            {
                List<double> values = new List<double>();
                for (int i = 0; i < kLine.Count; i++)
                {
                    values.Add((double)kLine[i].HighPrice);
                }
                data.Add("High", values.ToArray());
            }
            if (type.HasFlag(QUABERIX.Engine.QFormula.QuoteDataType.Low))
            {
                List<double> values = new List<double>();
                for (int i = 0; i < kLine.Count; i++)
                {
                    values.Add((double)kLine[i].LowPrice);
                }
                data.Add("Low", values.ToArray());
            }
            if (type.HasFlag(QUABERIX.Engine.QFormula.QuoteDataType.Close))
            {
                List<double> values = new List<double>();
                for (int i = 0; i < kLine.Count; i++)
                {
                    values.Add((double)kLine[i].ClosePrice);
                }
                data.Add("Close", values.ToArray());
            }
            if (type.HasFlag(QUABERIX.Engine.QFormula.QuoteDataType.Amount))
            {
                List<double> values = new List<double>();
                for (int i = 0; i < kLine.Count; i++)
                {
                    values.Add(kLine[i].Amount);
                }
                data.Add("Amount", values.ToArray());
            }
            if (type.HasFlag(QUABERIX.Engine.QFormula.QuoteDataType.Volumn))
            {
                List<double> values = new List<double>();
                for (int i = 0; i < kLine.Count; i++)
                {
                    // The "Volumn" series is filled from each bar's Balance field.
                    values.Add(kLine[i].Balance);
                }
                data.Add("Volumn", values.ToArray());
            }

            // The engine receives the parameters and only the requested series, and its result is
            // returned unchanged.
            var match = _formulaEngine.CalcFormula(name, doubleParams, data);

            timer.Stop();

            return match;
        }
 
        private QUABERIX.Engine.QFormula.QFormulaEngine _formulaEngine;

        /// <summary>
        /// Initialized before the class is first used, so the formula engine is created at that
        /// point.
        /// </summary>
        private static QuoteIndicator _instance = new QuoteIndicator();
    }

}
