// Tables of the auto-import basket screen (BasketAutoImportViewModel) that no file of the tree
// holds. Keys into the program's own settings and config files take the key's own name (the
// shipped settings hold nothing under them); codes and texts that another piece of the screen (or
// of this part) uses for the same rule take that value (named in each line); compare-only codes
// and texts that no file shows are opaque tokens made from their own names.
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Bribebex.Core;
using Bribebex.PTrade.Stock.Basket.Models;

namespace Bribebex.PTrade.Stock.Basket
{
    internal static class SettingConstant
    {
        internal const string CONSTANT_ADVANCEPARAEITS_SHOWHELPDOCUMENT = "CONSTANT_ADVANCEPARAEITS_SHOWHELPDOCUMENT";
        internal const string IsTransSwapExchangeType = "IsTransSwapExchangeType";
        internal const string Constant_SaveFastEntrust = "Constant_SaveFastEntrust";
        internal const string Constant_SaveIsClearData = "Constant_SaveIsClearData";
        internal const string Constant_SaveIsAutoRun = "Constant_SaveIsAutoRun";
    }

    /// <summary>Paths, formats and log keys of the screen's import backup and export file.</summary>
    internal static class ConstantUtil
    {
        internal static class Constant
        {
            /// <summary>The import backup folder: the import folder joined with the date, as OnPostInit builds it.</summary>
            internal const string BASKETIMPORT_BACKPATH = "{0}{1}";
            internal const string DATE_FORMAT_YYYYMMDD = "yyyyMMdd";
            /// <summary>The export file: the export folder joined with the date, as OnPostInit builds its export path.</summary>
            internal const string BASKET_EXPORTIMPORT_STREAMPATH = "{0}{1}";
            internal const string BASKETPROP_FASTENTRUST = "BASKETPROP_FASTENTRUST {0}";
            internal const string BASKETPROP_ISCLEARDATA = "BASKETPROP_ISCLEARDATA {0}";
            internal const string BASKET_EXPORTIMPORT_PROCESSDATA = "BASKET_EXPORTIMPORT_PROCESSDATA";
            internal const string BASKET_EXPORTIMPORT_ENTRUSTDATA = "BASKET_EXPORTIMPORT_ENTRUSTDATA";
        }
    }

    /// <summary>The export-template shortcut's type (its own name; no shipped shortcut has it).</summary>
    internal static class ShortcutType
    {
        internal const string Basket_Import_ExportTemp = "Basket_Import_ExportTemp";
    }

    /// <summary>The system dictionaries the texts are read from, as 028's option deal map and the file import screen read them.</summary>
    internal static class SysDicCategory
    {
        internal const int EntrustProp = 1200;
        internal const int StockTradeMarket = 1301;
        internal const int OptionEntrustProp = 1200;
        internal const int OptionTradeMarket = 1301;
    }

    /// <summary>The running status of a component (inert token: nothing sets a component's status).</summary>
    internal static class PTradeConstant
    {
        internal const string BasketComponentStatus_Running = "{PTradeConstant:BasketComponentStatus_Running}";
    }

    /// <summary>Row flags of another version's pieces (inert tokens).</summary>
    internal static class EntrustSF_RetailOptions
    {
        internal const string INIT = "{EntrustSF_RetailOptions:INIT}";
        internal const string ERROR = "{EntrustSF_RetailOptions:ERROR}";
        internal const string SUBMITED = "{EntrustSF_RetailOptions:SUBMITED}";
    }

    internal static class UploadState
    {
        internal const string Faild = "{UploadState:Faild}";
    }

    /// <summary>The language keys of BasketAutoImportViewModel.ImportEntrust.cs's texts (tokens: no language table ships).</summary>
    internal static class LangKeyConst
    {
        internal const string mrwtsb = "{LangKeyConst:mrwtsb}";
        internal const string cyzbqmzqlcsb = "{LangKeyConst:cyzbqmzqlcsb}";
        internal const string ctylzsxglhthsb = "{LangKeyConst:ctylzsxglhthsb}";
    }

    internal static class LanguageMapping
    {
        internal static string GetLang(string key) => key;
    }

    /// <summary>
    /// Another version's message table: BasketAutoImportViewModel.DelayedWithdraw.cs reads the ids that BasketAutoImportViewModel.CreditPledge.cs reads through the hidden-string
    /// table (7004 the processed flag, 7988 the wrong-account text), so it is that table.
    /// </summary>
    internal sealed class MessageHelper
    {
        internal static readonly MessageHelper Instance = new MessageHelper();

        internal string GetMessage(int key) => xHfNVOW46BrIQXAkl5.wDlnoncxKmE6kfdJvf.eN2vXpDCtS(key);
    }

    internal static class StringResources
    {
        internal const string WaitEntrust = "WaitEntrust";
        internal const string SpecialOrderEntrusFailed = "SpecialOrderEntrusFailed";
    }

    internal static class ResourceHelper
    {
        internal static string GetString(string key) => "{StringResources:" + key + "}";
    }

    internal static class TradeStateExtensions
    {
        /// <summary>A trade state's text (a token made from the state: no file gives the texts).</summary>
        internal static string TradeStateToDescription(this int state) => "{TradeState:" + state + "}";
    }

    internal enum EnumFunctionName
    {
        BasketAutoImport,
    }

    internal static class IsShowDetailHelper
    {
        /// <summary>Whether a screen keeps its per-file timing records: a setting under the screen's own name.</summary>
        internal static bool IsShowDetail(EnumFunctionName functionName)
        {
            return Bribebex.PBOXFAST.Infrastructure.SettingService.Read<bool>("IsShowDetail_" + functionName);
        }
    }

    internal static class DelayHelper
    {
        internal static async Task WaitUntil(Func<bool> condition)
        {
            while (!condition())
            {
                await Task.Delay(10);
            }
        }

        internal static Task Delay(int milliseconds) => Task.Delay(milliseconds);
    }

    /// <summary>Another version's holder of the basket the component calculations run over.</summary>
    internal sealed class BasketComponentCalculateManager
    {
        internal static readonly BasketComponentCalculateManager Instance = new BasketComponentCalculateManager();

        internal ObservableCollection<BasketImportEntrustInfo> BasketInfo { get; set; }
    }
}

namespace Bribebex.PTrade.Stock.Basket
{
    public partial class BasketService
    {
        /// <summary>The settings item the auto-import screen keeps its last load date under (its own name).</summary>
        public const string ITEM_NAME_BASKETIMPORTENTRUSTINFOS = "ITEM_NAME_BASKETIMPORTENTRUSTINFOS";
    }
}

namespace Bribebex.PTrade.Stock.Basket
{
    /// <summary>The screen's notice that an imported file expired (its text only).</summary>
    public class BasketFileImportStateMessage
    {
        public string Message { get; set; }
    }

    internal static class BasketAutoImportExtensions
    {
        /// <summary>string.Format in the form another version's pieces call it.</summary>
        internal static string FormatWith(this string format, params object[] args) => string.Format(format, args);

        /// <summary>A setting read as T from the given settings file (as ConfigHelper reads one).</summary>
        internal static T GetValue<T>(this Bribebex.Core.Config config, string path)
        {
            var item = config.GetItem(path);
            return item == null ? default(T) : item.Value.CastTo<T>();
        }
    }
}
