using System;
using System.Collections.Generic;
using Bribebex.TradeApi;

namespace Bribebex.PTrade.Quantization
{
    /// <summary>Back-test frequencies offered by the KSAI back-test screen; the name is sent.</summary>
    public enum BackTestFrequency
    {
        Day,
        Minute
    }

    /// <summary>Exchange identifiers (MIC) of Shanghai and Shenzhen.</summary>
    public static class ExternalMicConstants
    {
        public const string MIC_XSHG = "XSHG";
        public const string MIC_XSHE = "XSHE";
    }

    /// <summary>Quote market codes of Shanghai and Shenzhen A shares, as 036's StockQuoteKChart builds its QuoteCode.</summary>
    public static class MarketType
    {
        public const string SHA = "SHA";
        public const string SZA = "SZA";
    }

    /// <summary>Exchange identifiers (MIC) that the RSI screens keep in StockMic.</summary>
    public static class TPlusMicEnum
    {
        public const string XSHG = ExternalMicConstants.MIC_XSHG;
        public const string XSHE = ExternalMicConstants.MIC_XSHE;
    }

    /// <summary>Export contracts of the quant screens that other screens open by name.</summary>
    public static class ExportKey
    {
        public const string PTradePlugins_PTradeQuickSellAll = "PTradeQuickSellViewModel";
    }

    public static class PluginNames
    {
        public const string StrategyMallTradeEntrustPluginName = "StrategyMallTradeEntrustViewModel";
        public const string QueryStrategyMallLogPluginName = "QueryStrategyMallLogViewModel";
    }

    public static class Plugins
    {
        public const string QuantizationTradeDetailChartPluginPath = "QuantizationTradeDetailChartViewModel";
        public const string QuantizationTradePositionPluginPath = "QuantizationTradePositionViewModel";
        public const string QuantizationTradeEntrustPluginPath = "QuantizationTradeEntrustViewModel";
    }

    /// <summary>Exchange codes of the trade dictionaries and their short market names; the publish setting.</summary>
    public static class GlobalValues
    {
        public const string EXCHANGETYPE_SHANGHAI = ExchangeType.Sse;
        public const string EXCHANGETYPE_SHANGHAI_SHORT = "SH";
        public const string EXCHANGETYPE_SHENZHEN_SHORT = "SZ";
        public const string COMMON_PUBLISH_KEY = "System/Quantization/PublishIsSell";
    }

    /// <summary>Model and template under which the RSI trade parameters are kept on the quant server (those the RSI monitor lists).</summary>
    public static class ParamHelper
    {
        public const string QuantModelName = "lib_data";
        public const string QuantTemplateNameRSI = "config_data";
    }

    /// <summary>Setting keys of the quant screens.</summary>
    public static class QuantizationConsts
    {
        public const string QuantizationSeeUrlKey = "System/Quantization/SeeUrl";
    }

    /// <summary>The skeleton that a new Python strategy file starts from.</summary>
    public static class CodeToTemplate
    {
        public static string InitStrategyTemplate()
        {
            return "def initialize(context):\n    pass\n";
        }

        public static string MainTemplate()
        {
            return "def handle_data(context, data):\n    pass\n";
        }
    }

    /// <summary>The caret, scroll and folding state of a strategy's code editor, kept as JSON with the code.</summary>
    public class TextAreStatus
    {
        public int SelectionStart { get; set; } = int.MinValue;
        public int SelectionLength { get; set; } = int.MinValue;
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public object IsFoldedSource { get; set; }
    }

    /// <summary>Keeps the screens registered with it only as long as something else holds them.</summary>
    public class ObjectLifeRecyclingManager
    {
        public static readonly ObjectLifeRecyclingManager Instance = new ObjectLifeRecyclingManager();

        private readonly List<WeakReference> objects = new List<WeakReference>();

        public void Register(object target)
        {
            lock (objects)
            {
                objects.RemoveAll(o => !o.IsAlive);
                objects.Add(new WeakReference(target));
            }
        }
    }
}

namespace Bribebex.PTrade.Quantization
{
    /// <summary>Names of the view elements that the view models look up.</summary>
    internal static class SR
    {
        internal const string chartControl = "chartControl";
        internal const string StrategyMallTBoxTextEditor = "StrategyMallTBoxTextEditor";
    }

    /// <summary>The index that strategy charts compare with.</summary>
    public static class BaseConstants
    {
        public const string IndexChartCode = "000300";
        public const string IndexChartMarketId = "SH";
    }
}

namespace Bribebex.PTrade.Quantization
{
    /// <summary>States of the stock-picking strategy monitor, kept as text in MonitorState.</summary>
    public static class EnmMonitorState
    {
        public const string Idle = "Idle";
        public const string Running = "Running";
        public const string Runed = "Runed";
        public const string History = "History";
    }

    /// <summary>Markets of the KSAI stock pool; the name is the code's suffix and is kept as the stock's Mic.</summary>
    public enum MarketCode
    {
        SH,
        SZ
    }

    /// <summary>Market codes of the quote codes that the quant screens build.</summary>
    public static class QuoteInfoEnum
    {
        public const string SH = "SH";
        public const string SZ = "SZ";
    }
}

namespace Bribebex.PTrade.Quantization
{
    /// <summary>Plug-in groups: the quant panels share group 168, as the ZALBELIX and RSI screens set it.</summary>
    public enum XGroup
    {
        量化 = 168
    }
}

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>The Shanghai and Shenzhen exchange codes of the trade dictionaries.</summary>
    public static class GlobalDataHelper
    {
        public const string ExchangeTypeSh = Bribebex.TradeApi.ExchangeType.Sse;
        public const string ExchangeTypeSz = Bribebex.TradeApi.ExchangeType.Szse;
    }
}
