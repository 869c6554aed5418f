/*
 * Lists the strategies named in the system configuration, shows an import description for the
 * selected one, and writes a one-row sample CSV template whose columns depend on the selected
 * strategy type. OnOpened reads the Strategy section through IoC, turns each item's type attribute
 * into a StrategyType, fills StrategyInfos and selects the first entry. Assigning StrategyInfo
 * runs OnStrategyInfoChanged, which rebuilds ImportFormmatText with a link to a sample archive
 * chosen by Global.HasCreditRight. OKCommand reads the same StrategyInfo when it runs, builds a
 * DataTable for that type and passes it to FileHelper.ExportCSVFile, reporting the outcome through
 * MessageBox. StrategyInfo is the one piece of state that selection, description and export all
 * share.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Input;
using Bribebex.PTrade.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.Core;
using Bribebex.PBOXFAST.Strategy;
using Bribebex.WPF.Core;
using Bribebex.PBOXFAST.StrategyMonitor.Models;
using System.Data.SqlClient;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Bribebex.TradeApi;

namespace Bribebex.PBOXFAST.StrategyMonitor.ViewModels
{
    /// <summary>
    /// 策略模板导出ViewModel
    /// </summary>
    public class ExportTemplateViewModel : Plugin
    {
        /// <summary>
        /// Filled only by OnOpened, with one entry per configuration item in configuration order.
        /// Its first element becomes the default StrategyInfo, and its elements are the candidates
        /// for the selection that drives both the description text and the export.
        /// </summary>
        public ObservableCollection<StrategyInfo> StrategyInfos { get { return GetValue(() => StrategyInfos); } set { SetValue(() => StrategyInfos, value); } }

        /// <summary>
        /// Every assignment runs OnStrategyInfoChanged, which rebuilds ImportFormmatText for the
        /// new type.
        /// </summary>
        public StrategyInfo StrategyInfo { get { return GetValue(() => StrategyInfo); } set { SetValue(() => StrategyInfo, value, OnStrategyInfoChanged); } }
        
        /// <summary>
        /// Written only by OnStrategyInfoChanged. The text mixes plain description with an HTML
        /// anchor that points at the sample archive. It stays empty for XT2, XT3, XT4, XT5 and KQ,
        /// which have export columns in OKCommand but no description branch.
        /// </summary>
        public string ImportFormmatText { get { return GetValue(() => ImportFormmatText); } set { SetValue(() => ImportFormmatText, value); } }
        
        /// <summary>
        /// 内容加载
        /// </summary>
        public override void OnOpened()
        {
            #region 初始化策略

            // Rebuilt on every open, so strategies removed from the configuration disappear and
            // none are listed twice from an earlier open.
            StrategyInfos = new ObservableCollection<StrategyInfo>();

            // The registered IGlobal has to be a Global instance. The as cast yields null for any
            // other type, and reading SystemConfig on the next line would then throw
            // NullReferenceException.
            var global = IoC.Get<IGlobal>() as Global;
            // Every listed strategy comes from the items of the configuration section keyed
            // Strategy. An item added there appears in the list on the next open, provided its
            // type attribute parses below.
            var temp = global.SystemConfig["Strategy"];
            // One entry per configured strategy item, in configuration order. The order of this
            // list is the order offered to the user, and its first entry becomes the default
            // selection.
            foreach (ConfigItem item in temp.Items)
            {
                // The attribute value is used directly, so a null value would throw at the
                // LastIndexOf call below. Trim runs after the cut, so "A.B. SR10 " still yields
                // "SR10" before parsing.
                string strType = item.GetAttribute("type");
                // Keeps only the text after the last dot of the type attribute, for example
                // "A.B.SR10" gives "SR10". A value without a dot is used whole, because
                // LastIndexOf returns -1 and the substring then starts at 0.
                string strTypeStr = strType.Substring(strType.LastIndexOf('.') + 1).Trim();
                // Enum.Parse is case-sensitive and throws for a name that StrategyType does not
                // define, so one bad configuration item stops the whole list from loading.
                StrategyType strategyType = (StrategyType)Enum.Parse(typeof(StrategyType), strTypeStr);
                // Only the parsed type and the item's Name are kept. The type later selects both
                // the export columns in OKCommand and the description branch in
                // OnStrategyInfoChanged, while the name is carried over unchanged.
                StrategyInfo strategyInfo = new StrategyInfo()
                {
                    StrategyType = strategyType,
                    StrategyName = item.Name
                };

                // Entries go into the collection assigned above. If Enum.Parse throws for a later
                // item, OnOpened ends with the earlier entries already in StrategyInfos and skips
                // the default selection below, so StrategyInfo keeps whatever it held before.
                StrategyInfos.Add(strategyInfo);
            }

            // Selecting the first entry raises OnStrategyInfoChanged through the setter, so the
            // format text is filled before the user picks anything. If nothing is configured, this
            // is null.
            StrategyInfo = StrategyInfos.FirstOrDefault();
            
            #endregion
        }

        /// <summary>
        /// 确定功能
        /// </summary>
        public ICommand OKCommand
        {
            // The branches below are tested in sequence against one StrategyInfo value. SR10 and
            // SR12 each have their own if, and LY2 opens the else-if chain that continues through
            // KQ. Every test compares the same type for equality, so at most one branch matches. A
            // type outside the thirteen listed falls through all of them, and nothing is exported
            // and no message is shown.
            get
            {
                // A new command object is returned on each read of the property. The action reads
                // StrategyInfo when it runs, not when the command is created.
                return new DelegateCommand(() =>
                {
                    // With no selection there is nothing to export, so the user gets no message.
                    if (StrategyInfo == null)
                        return;
                    //结构型策略-SR10
                    if (StrategyInfo.StrategyType == StrategyType.SR10)
                    {
                        // Each branch below follows the same rule. The values passed to Rows.Add
                        // are matched to the columns by position, so a column added, removed or
                        // moved needs the same change in the sample row. DataTable throws when a
                        // row has more values than there are columns.
                        var dt1 = new DataTable();
                        // A column created from a name alone has DataType string and allows
                        // DBNull. Every cell of the template is therefore text, and the sample
                        // values below are stored as written, with no number or date conversion.
                        foreach (string column in new string[] {
                                "StrategyAssetID","TradeAccount","AssetCode","AssetName","CommonAccount","BuyAssetCode",
                                "BuyAssetName","BuyDirection","BuyOffsetFlag","BuyQuantity","BuyPrice",
                                "CreateTime","UpdateTime","StrategyAssetStatus","Disabled","IsRead"})
                        {
                            // Names must be unique within the table. Adding a name twice makes
                            // Columns.Add throw DuplicateNameException, which ends the command
                            // before anything is written.
                            dt1.Columns.Add(column);
                        }

                        // The string array converts to object[] through array covariance, so
                        // Rows.Add treats it as the list of cell values and not as a single cell.
                        // Here 16 values fill 16 columns. TradeAccount receives the product name
                        // text, and IsRead is "0", as in SR12, while every later type's sample
                        // uses "1". Fewer values than columns would leave the trailing cells at
                        // DBNull.
                        dt1.Rows.Add(new[] 
                        { "65902437463", "封闭式HS300TEST", 
                            "150024","150024", "封闭式HS300TEST","110003", "封闭式HS300TEST", "buy","BuyOpen",
                            "100000","1","2017-12-21 15:11:44.000","2017-12-21 15:11:44.000","StrategyEnded","0","0" 
                        });

                        // ex is passed as out, so ExportCSVFile has to assign it before returning.
                        // The null written here is replaced by whatever the call reports, and the
                        // check below sees only that value.
                        Exception ex = null;
                        // The return value decides success. A failure that comes back with ex
                        // still null shows no message at all.
                        if (FileHelper.ExportCSVFile(dt1, "策略资产模板", out ex, false, true))
                        {
                            // Every branch uses the same success and failure wording, so the
                            // messages never name the strategy type that was exported.
                            MessageBox.Success("策略资产模板导出成功！", "温馨提示");
                        }
                        else
                        {
                            // Only a reported exception is shown, and only its message, not its
                            // stack trace.
                            if (ex != null)
                                MessageBox.Error($"策略资产模板导出失败：{ex.Message}", "温馨提示");
                        }

                    }
                    //结构型策略-SR12  
                    if (StrategyInfo.StrategyType == StrategyType.SR12)
                    {
                        // Each branch builds a fresh local DataTable, so a second click starts
                        // from an empty table and never repeats rows from an earlier export. SR12
                        // keeps the SR10 columns and inserts a six-column Sell leg between
                        // BuyPrice and CreateTime, for 22 columns in all.
                        var dt1 = new DataTable();

                        foreach (string column in new string[] {
                                "StrategyAssetID","TradeAccount","AssetCode","AssetName","CommonAccount","BuyAssetCode","BuyAssetName","BuyDirection", "BuyOffsetFlag","BuyQuantity","BuyPrice","SellAssetCode","SellAssetName","SellDirection","SellOffsetFlag","SellQuantity","SellPrice",
                                "CreateTime","UpdateTime","StrategyAssetStatus","Disabled","IsRead"})
                        {
                            dt1.Columns.Add(column);
                        }

                        // Traced by position, "1.1" lands in BuyPrice, "123011" in SellAssetCode,
                        // "封闭式HS300TEST1" in SellAssetName and "2.1" in SellPrice. The 22 values
                        // match the 22 columns.
                        dt1.Rows.Add(new[] 
                        { "65902437442", "300020700399", 
                            "150024","150024", "封闭式HS300TEST", "110003", "封闭式HS300TEST","buy", "BuyOpen","100000","1.1", "123011","封闭式HS300TEST1","sell", "SellOpen","100000","2.1","2017-12-21 15:11:44.000","2017-12-21 15:11:44.000","StrategyEnded","0","0" 
                        });

                        Exception ex = null;
                        // All thirteen branches pass the same name, 策略资产模板, and the same false,
                        // true flags, so only the table contents distinguish one strategy's
                        // template from another.
                        if (FileHelper.ExportCSVFile(dt1, "策略资产模板", out ex, false, true))
                        {
                            MessageBox.Success("策略资产模板导出成功！", "温馨提示");
                        }
                        else
                        {
                            if (ex != null)
                                MessageBox.Error($"策略资产模板导出失败：{ex.Message}", "温馨提示");
                        }

                    }
                    //约定式算法交易策略-LY2
                    if (StrategyInfo.StrategyType == StrategyType.LY2)
                    {
                        // LY2 drops the direction and price columns of SR10 and adds ChaseMode,
                        // Offset, AlgNumber and three quantity columns, 18 in all.
                        var dt1 = new DataTable();

                        // In the sample row, ChaseMode is "SingelStockVWAP" and Offset is "". An
                        // empty string is stored as text and not as DBNull, so the Offset cell
                        // exists but is blank.
                        foreach (string column in new string[] {
                                "StrategyAssetID","TradeAccount","AssetCode","AssetName","CommonAccount","BuyAssetCode","BuyAssetName","ChaseMode","Offset","AlgNumber","BuyQuantity","BuyQuantity4Neet","BuyQuantity4Have",
                                "CreateTime","UpdateTime","StrategyAssetStatus","Disabled","IsRead"})
                        {
                            dt1.Columns.Add(column);
                        }

                        // The eleventh value, 1200000, lands in BuyQuantity. BuyQuantity4Neet and
                        // BuyQuantity4Have get 2400 and 2000.
                        dt1.Rows.Add(new[] 
                        { "65902437429", "24300034798", 
                            "150024","150024", "封闭式HS300TEST", "110003", "封闭式HS300TEST","SingelStockVWAP", "","1","1200000",  "2400","2000","2017-12-21 15:11:44.000","2017-12-21 15:11:44.000","StrategyEnded","0","1" 
                        });

                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dt1, "策略资产模板", out ex, false, true))
                        {
                            MessageBox.Success("策略资产模板导出成功！", "温馨提示");
                        }
                        else
                        {
                            if (ex != null)
                                MessageBox.Error($"策略资产模板导出失败：{ex.Message}", "温馨提示");
                        }
                    }
                    //被动指数型管理策略-SP1
                    else if (StrategyInfo.StrategyType == StrategyType.SP1)
                    {
                        // SP1 has 24 columns and no BuyQuantity or price columns. Its
                        // index-tracking fields sit between BuyAssetName and CreateTime.
                        var dt1 = new DataTable();

                        foreach (string column in new string[] {
                                "StrategyAssetID","TradeAccount","AssetCode","AssetName","CommonAccount","BuyAssetCode",
                                "BuyAssetName","IndexDeviation","AllowTradeShort","ChaseMode", "PlanTrackCost","TrackErrorUpperLimit","LastTradePeriod","AlgNumber","BuyQuantity4Neet","BuyQuantity4Have","TotalTick","EstimatedCommision","EstimatedTrackError",
                                "CreateTime","UpdateTime","StrategyAssetStatus","Disabled","IsRead"})
                        {
                            dt1.Columns.Add(column);
                        }
                        // By position, IndexDeviation is "5", AllowTradeShort "1", ChaseMode
                        // "SimpleVWAP", LastTradePeriod "0", AlgNumber "3", both BuyQuantity4
                        // columns "2000" and TotalTick "240". PlanTrackCost, EstimatedCommision
                        // and EstimatedTrackError are left as empty strings.
                        dt1.Rows.Add(new[] 
                        { "65902437429", "24300034798", 
                            "150024","150024", "封闭式HS300TEST", "110003", "封闭式HS300TEST", "5","1","SimpleVWAP", "","0","0","3","2000","2000","240","","",
                            "2017-12-21 15:11:44.000","2017-12-21 15:11:44.000","StrategyEnded","0","1" 
                        });

                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dt1, "策略资产模板", out ex, false, true))
                        {
                            MessageBox.Success("策略资产模板导出成功！", "温馨提示");
                        }
                        else
                        {
                            if (ex != null)
                                MessageBox.Error($"策略资产模板导出失败：{ex.Message}", "温馨提示");
                        }

                    }
                    //主动指数型管理策略-SA1
                    else if (StrategyInfo.StrategyType == StrategyType.SA1)
                    {
                        // SA1 matches SP1 up to TrackErrorUpperLimit. After that it replaces
                        // LastTradePeriod and the two BuyQuantity4 columns with TrackErrorOptions,
                        // PlanQuantity and TradeVariety, so both tables have 24 columns.
                        var dt1 = new DataTable();

                        // In the sample row below, the values after TrackErrorUpperLimit "0" land
                        // as TrackErrorOptions "2", AlgNumber "2000", TotalTick "240", then empty
                        // EstimatedCommision, EstimatedTrackError and PlanQuantity, then
                        // TradeVariety.
                        foreach (string column in new string[] {
                                "StrategyAssetID","TradeAccount","AssetCode","AssetName","CommonAccount","BuyAssetCode",
                                "BuyAssetName","IndexDeviation","AllowTradeShort","ChaseMode", "PlanTrackCost","TrackErrorUpperLimit","TrackErrorOptions","AlgNumber","TotalTick","EstimatedCommision","EstimatedTrackError","PlanQuantity","TradeVariety",
                                "CreateTime","UpdateTime","StrategyAssetStatus","Disabled","IsRead"})
                        {
                            dt1.Columns.Add(column);
                        }
                        // The value "0,1" holds a comma inside a single TradeVariety field. It
                        // survives as one field only if ExportCSVFile quotes such values.
                        dt1.Rows.Add(new[] 
                        { "65902437429", "24300034798", 
                            "150024","150024", "封闭式HS300TEST", "110003", "封闭式HS300TEST", "5","1","SimpleVWAP", "","0","2","2000","240","","", "","0,1",
                            "2017-12-21 15:11:44.000","2017-12-21 15:11:44.000","StrategyEnded","0","1" 
                        });

                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dt1, "策略资产模板", out ex, false, true))
                        {
                            MessageBox.Success("策略资产模板导出成功！", "温馨提示");
                        }
                        else
                        {
                            if (ex != null)
                                MessageBox.Error($"策略资产模板导出失败：{ex.Message}", "温馨提示");
                        }

                    }

                    //衍生品策略-DS1
                    else if (StrategyInfo.StrategyType == StrategyType.DS1)
                    {
                        // DS1 has the widest table, with 26 columns: a buy leg with IsUntilAchieve
                        // between BuyOffsetFlag and BuyQuantity, a full sell leg, and then
                        // ChaseMode, AlgNumber and AlgPrice.
                        var dt1 = new DataTable();

                        // In the sample below, IsUntilAchieve is "1", the buy leg is 100000 at
                        // "1.0", the sell leg is 100000 at "1.1", ChaseMode is "SimpleVWAP",
                        // AlgNumber is "2" and AlgPrice is "0".
                        foreach (string column in new string[] {
                                "StrategyAssetID","TradeAccount","AssetCode","AssetName","CommonAccount","BuyAssetCode","BuyAssetName","BuyDirection","BuyOffsetFlag","IsUntilAchieve","BuyQuantity","BuyPrice","SellAssetCode","SellAssetName","SellDirection","SellOffsetFlag","SellQuantity","SellPrice","ChaseMode","AlgNumber","AlgPrice",
                                "CreateTime","UpdateTime","StrategyAssetStatus","Disabled","IsRead"})
                        {
                            dt1.Columns.Add(column);
                        }

                        // "120#<1,1,0,10>" contains commas and goes into SellAssetName. Like any
                        // field with commas, it depends on the exporter's quoting to stay in one
                        // column.
                        dt1.Rows.Add(new[] 
                        { "65902437516", "23300029742", 
                            "150024","150024", "封闭式HS300TEST", "110003", "封闭式HS300TEST", "buy","BuyOpen", "1","100000",  "1.0","123011","120#<1,1,0,10>","sell","SellOpen","100000","1.1","SimpleVWAP","2","0",
                            "2017-12-21 15:11:44.000","2017-12-21 15:11:44.000","StrategyEnded","0","1" 
                        });

                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dt1, "策略资产模板", out ex, false, true))
                        {
                            MessageBox.Success("策略资产模板导出成功！", "温馨提示");
                        }
                        else
                        {
                            if (ex != null)
                                MessageBox.Error($"策略资产模板导出失败：{ex.Message}", "温馨提示");
                        }

                    }

                    //套利策略-AB1
                    else if (StrategyInfo.StrategyType == StrategyType.AB1)
                    {
                        // AB1 has the same 18-column shape as LY2, except that IsSame takes the
                        // place of ChaseMode. Offset, AlgNumber and the three quantity columns
                        // keep their positions, so the two samples line up column for column.
                        var dt1 = new DataTable();

                        foreach (string column in new string[] {
                                "StrategyAssetID","TradeAccount","AssetCode","AssetName","CommonAccount","BuyAssetCode","BuyAssetName","IsSame","Offset","AlgNumber","BuyQuantity","BuyQuantity4Neet","BuyQuantity4Have",
                                "CreateTime","UpdateTime","StrategyAssetStatus","Disabled","IsRead"})
                        {
                            dt1.Columns.Add(column);
                        }

                        // In this sample, IsSame is "0" and Offset is "B". The text shown for AB1
                        // describes 0 as the same-direction case.
                        dt1.Rows.Add(new[] 
                        { "65902437544", "10000001", 
                            "150024","150024", "封闭式HS300TEST", "110003", "封闭式HS300TEST", "0","B","1","100000", "10000", "10000",
                            "2017-12-21 15:11:44.000","2017-12-21 15:11:44.000","StrategyEnded","0","1" 
                        });

                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dt1, "策略资产模板", out ex, false, true))
                        {
                            MessageBox.Success("策略资产模板导出成功！", "温馨提示");
                        }
                        else
                        {
                            if (ex != null)
                                MessageBox.Error($"策略资产模板导出失败：{ex.Message}", "温馨提示");
                        }

                    }

                    //XT1 市价、对手价、最新价策略
                    else if (StrategyInfo.StrategyType == StrategyType.XT1)
                    {
                        // XT1 adds five scheduling fields, EntrustNumber through Interval, for 17
                        // columns. The sample sets EntrustNumber "200", EntrustType "TradeNow",
                        // Frequency "2" and Interval "5".
                        var dt1 = new DataTable();

                        // The AB1 and XT1 samples share the StrategyAssetID 65902437544. Each
                        // export holds a single row, so the repeated value never appears twice in
                        // one file.
                        foreach (string column in new string[] {
                                "StrategyAssetID","TradeAccount","AssetCode","AssetName","CommonAccount","BuyAssetCode",
                                "BuyAssetName","EntrustNumber", "StartBackTime","EntrustType","Frequency","Interval",
                                "CreateTime","UpdateTime","StrategyAssetStatus","Disabled","IsRead"})
                        {
                            dt1.Columns.Add(column);
                        }

                        // StartBackTime is written as a time of day only, with no date, unlike
                        // CreateTime and UpdateTime.
                        dt1.Rows.Add(new[] 
                        { "65902437544", "42300156384", 
                            "150024","150024", "封闭式HS300TEST", "110003", "封闭式HS300TEST", "200","16:58:00","TradeNow","2","5",
                            "2017-12-21 15:11:44.000","2017-12-21 15:11:44.000","StrategyEnded","0","1" 
                        });

                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dt1, "策略资产模板", out ex, false, true))
                        {
                            MessageBox.Success("策略资产模板导出成功！", "温馨提示");
                        }
                        else
                        {
                            if (ex != null)
                                MessageBox.Error($"策略资产模板导出失败：{ex.Message}", "温馨提示");
                        }
                    }
                    //XT2 1、等量委托，n份；2、倍量委托，n份。
                    else if (StrategyInfo.StrategyType == StrategyType.XT2)
                    {
                        // XT2 has 16 columns. By position, the sample gives EntrustNumber "400",
                        // BackNumber "200000", BackTime4InOne "1" and EntrustType "EqualVolume".
                        var dt1 = new DataTable();

                        foreach (string column in new string[] {
                                "StrategyAssetID","TradeAccount","AssetCode","AssetName","CommonAccount","BuyAssetCode",
                                "BuyAssetName","EntrustNumber","BackNumber", "BackTime4InOne","EntrustType",
                                "CreateTime","UpdateTime","StrategyAssetStatus","Disabled","IsRead"})
                        {
                            dt1.Columns.Add(column);
                        }

                        dt1.Rows.Add(new[]
                        {
                            "65902437572","42300158770",
                            "150024","150024", "封闭式HS300TEST", "110003", "封闭式HS300TEST", "400", "200000", "1","EqualVolume",
                            "2017-12-21 15:11:44.000","2017-12-21 15:11:44.000","StrategyEnded","0","1"
                        });

                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dt1, "策略资产模板", out ex, false, true))
                        {
                            MessageBox.Success("策略资产模板导出成功！", "温馨提示");
                        }
                        else
                        {
                            if (ex != null)
                                MessageBox.Error($"策略资产模板导出失败：{ex.Message}", "温馨提示");
                        }
                    } 
                    //XT3 证券下单数量、证券下单价格、证券回转数量。
                    else if (StrategyInfo.StrategyType == StrategyType.XT3)
                    {
                        // XT3 shares XT2's EntrustNumber and BackNumber columns but follows them
                        // with ExecutionPrice and AuctionPrice instead of BackTime4InOne and
                        // EntrustType, which keeps the count at 16. The sample gives EntrustNumber
                        // "1000", BackNumber "100", ExecutionPrice "1" and a blank AuctionPrice.
                        var dt1 = new DataTable();

                        foreach (string column in new string[] {
                                "StrategyAssetID","TradeAccount","AssetCode","AssetName","CommonAccount","BuyAssetCode",
                                "BuyAssetName","EntrustNumber","BackNumber", "ExecutionPrice","AuctionPrice",
                                "CreateTime","UpdateTime","StrategyAssetStatus","Disabled","IsRead"})
                        {
                            dt1.Columns.Add(column);
                        }

                        // The row is filled from the first column onward, so every value here must
                        // stay aligned with the column list above.
                        dt1.Rows.Add(new[]
                        {
                            "65902790326","42300235857",
                            "150024","150024", "封闭式HS300TEST", "110003", "封闭式HS300TEST","1000", "100", "1", "",
                            "2017-12-21 15:11:44.000","2017-12-21 15:11:44.000","StrategyEnded","0","1"
                        });

                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dt1, "策略资产模板", out ex, false, true))
                        {
                            MessageBox.Success("策略资产模板导出成功！", "温馨提示");
                        }
                        else
                        {
                            if (ex != null)
                                MessageBox.Error($"策略资产模板导出失败：{ex.Message}", "温馨提示");
                        }
                    }
                    //XT4 证券代码、
                    else if (StrategyInfo.StrategyType == StrategyType.XT4)
                    {
                        // XT4 uses only the seven leading and five trailing columns that every
                        // table in this command shares. Each other type inserts its own fields
                        // between those two groups.
                        var dt1 = new DataTable();

                        foreach (string column in new string[] {
                                "StrategyAssetID","TradeAccount","AssetCode","AssetName","CommonAccount","BuyAssetCode","BuyAssetName",
                                "CreateTime","UpdateTime","StrategyAssetStatus","Disabled","IsRead"})
                        {
                            dt1.Columns.Add(column);
                        }

                        // Twelve values fill the twelve columns. Like every sample here, the two
                        // timestamps are written as identical text strings.
                        dt1.Rows.Add(new[]
                        {
                            "65902790327","42300235849",
                            "150024","150024", "封闭式HS300TEST", "110003" ,"封闭式HS300TEST",
                            "2017-12-21 15:11:44.000","2017-12-21 15:11:44.000","StrategyEnded","0","1"
                        });

                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dt1, "策略资产模板", out ex, false, true))
                        {
                            MessageBox.Success("策略资产模板导出成功！", "温馨提示");
                        }
                        else
                        {
                            if (ex != null)
                                MessageBox.Error($"策略资产模板导出失败：{ex.Message}", "温馨提示");
                        }
                    }
                    //XT5 总委托数量
                    else if (StrategyInfo.StrategyType == StrategyType.XT5)
                    {
                        // XT5 is XT4 plus one EntrustNumber column after BuyAssetName, giving 13
                        // columns, and the sample sets that column to "2000".
                        var dt1 = new DataTable();

                        foreach (string column in new string[] {
                                "StrategyAssetID","TradeAccount","AssetCode","AssetName","CommonAccount","BuyAssetCode","BuyAssetName","EntrustNumber",
                                "CreateTime","UpdateTime","StrategyAssetStatus","Disabled","IsRead"})
                        {
                            dt1.Columns.Add(column);
                        }

                        dt1.Rows.Add(new[]
                        {
                            "65902790328","42300235937",
                            "150024","150024", "封闭式HS300TEST", "110003" ,"封闭式HS300TEST", "2000",
                            "2017-12-21 15:11:44.000","2017-12-21 15:11:44.000","StrategyEnded","0","1"
                        });

                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dt1, "策略资产模板", out ex, false, true))
                        {
                            MessageBox.Success("策略资产模板导出成功！", "温馨提示");
                        }
                        else
                        {
                            if (ex != null)
                                MessageBox.Error($"策略资产模板导出失败：{ex.Message}", "温馨提示");
                        }
                    }

                    //KQ
                    else if (StrategyInfo.StrategyType == StrategyType.KQ)
                    {
                        // KQ has 18 columns. After BuyAssetName come EntrustNumber, BackNumber,
                        // TotalCount, the two BackBinding bounds and AbnormalBackNumber.
                        var dt1 = new DataTable();

                        // Traced by position, the row below gives EntrustNumber "5", BackNumber
                        // "200", TotalCount "100" and AbnormalBackNumber "3".
                        foreach (string column in new string[] {
                                "StrategyAssetID","TradeAccount","AssetCode","AssetName","CommonAccount","BuyAssetCode",
                                "BuyAssetName","EntrustNumber","BackNumber", "TotalCount","BackBindingStartCount","BackBindingEndCount","AbnormalBackNumber",
                                "CreateTime","UpdateTime","StrategyAssetStatus","Disabled","IsRead"})
                        {
                            dt1.Columns.Add(column);
                        }

                        // The sample uses a BackBindingStartCount of 10 and a BackBindingEndCount
                        // of 200, with the start lower than the end.
                        dt1.Rows.Add(new[]
                        {
                            "65902790330","42300308167",
                            "150024","150024", "封闭式HS300TEST", "110003", "封闭式HS300TEST", "5","200",  "100","10","200","3",
                            "2017-12-21 15:11:44.000","2017-12-21 15:11:44.000","StrategyEnded","0","1"
                        });

                        Exception ex = null;
                        if (FileHelper.ExportCSVFile(dt1, "策略资产模板", out ex, false, true))
                        {
                            MessageBox.Success("策略资产模板导出成功！", "温馨提示");
                        }
                        else
                        {
                            if (ex != null)
                                MessageBox.Error($"策略资产模板导出失败：{ex.Message}", "温馨提示");
                        }
                    }
                });
            }
        }

        /// <summary>
        /// 导入描述文本
        /// </summary>
        private void OnStrategyInfoChanged()
        {
            // Clearing first means that a null selection, or a type with no branch below, leaves
            // no text from the previous selection on screen.
            ImportFormmatText = string.Empty;
            // A null selection, such as the one OnOpened makes when no strategy is configured,
            // ends here with empty text.
            if (StrategyInfo == null)
                return;

            // The sample archive depends only on whether the user has credit rights, not on the
            // strategy type. Every type links to one of the same two files.
            var csv = Global.HasCreditRight ? "/CsvExData/CsvCreditEx.zip" : "/CsvExData/CsvEx.zip";

            // This holds the same value as csv. The LY2 and AB1 texts take their link from it, and
            // the others take it from csv.
            var download = Global.HasCreditRight ? "/CsvExData/CsvCreditEx.zip" : "/CsvExData/CsvEx.zip";

            // Branches exist only for SR10, SR12, LY2, SP1, SA1, DS1, AB1 and XT1. Every literal
            // is verbatim, so its line breaks, tabs and leading spaces appear in the displayed
            // text. In SR10 the archive path is inserted twice: once at {0} in the sample line
            // after 单赎策略, and once in the link at the end.
            if (StrategyInfo.StrategyType == StrategyType.SR10)
            {
                // The first literal is verbatim and is not passed to string.Format, so braces are
                // allowed in it. The sample block after it is formatted, so any literal '{' or '}'
                // there must be written doubled, or Format throws.
                ImportFormmatText = @"固定式结构化策略由固定比例、固定期限分配组成，顾名思义即期末时点比例固定并开放一定申赎操作窗口期（可能为每日或T+n日操作周期）。固定式为主（买入50%国债类/买入50%沪深300），衍生式为辅（50%买入沪深300指数看涨认购期权，以获取头寸敞口与趋势获利）。固定式采用国债类资产折现方式为主（1元折现货币）保证期末时点保本，每一既定收益分配点均获取一定比例的固定式收益。衍生品开发将获得更高的杠杆效应，并且无权利金折算成本，成为国内稀有的衍生品配置策略产品。创新型衍生品配置策略与传统管理理财类产品相比，报行合一的产品预期收益更使得客户满意，此外投资者可以享受完整的国韵投资的产品配置服务与期权追踪服务，从而使得客户能够更全面的释放收益空间，与市场共存共荣。而此类开放型的产品设计在满足中高端 客户的需求上拥有极大的优势，更有助于满足与市场和谐发展的需求。基于此说明，并且此产品目前已经成功发售，列为首创，目前市场的同类型产品有平安大华的平安财富多益之航指数型策略产品、泰康资产鸿运金典结构化策略产品、国泰君安资产管理的君安灵玑（安盈涨）等，报行合一更使得产品成功率达到相对稳定的标准。
                
    正确的模板文件应为每行一个策略资产，以下为样例。
   " + string.Format(@"     单赎策略	{0}	A16=/单赎							A19=50
                50,120,十万元整,7,主板跟踪策略,50%买入沪深300指数看涨认购期权,50%信用账户买入,,,,信用账户,50 ETF,50ETF,个人-非期转非份额,000149,0.9958,27200,,,,
                50,150,十万元整,7,主板跟踪策略,10%买入沪深300指数看涨认购期权,90%信用账户买入,,,,信用账户,50 ETF,50ETF,个人-非期转非份额,000149,0.9958,27200,,,,", csv)
    + @"
   1、A15:退货，买单取消，卖单设置中非交易日单赎收益按持有期天数收益参与收益分配；
   2、A17：账户类型，包括子账户、母账户及穿透式管理账户等账号；
   3、A18：证券账户，默认根据证券代码查找相应证券账户，针对投资交易混合账号管理客户，制定穿透管理证券账户；
   4、A19:申购赎回价格：当价格为1表示为基础份额，可以进行申赎操作；当价格不为1表示为封闭式基金份额，不可进行申赎操作！" + string.Format(@"
   5、同样，可以参见<a href=""{0}"">样例csv</a>", csv);
            }

            else if (StrategyInfo.StrategyType == StrategyType.SR12)
            {
                // Only the part from the sample header on goes through string.Format with csv. Its
                // {0} placeholder sits in the concatenated tail, which is joined before
                // formatting.
                ImportFormmatText = @"固定式结构化策略由固定比例、固定期限分配组成，顾名思义即期末时点比例固定并开放一定申赎操作窗口期（可能为每日或T+n日操作周期）。固定式为主（买入50%国债类/买入50%沪深300），衍生式为辅（50%买入沪深300指数看涨认购期权，以获取头寸敞口与趋势获利）。固定式采用国债类资产折现方式为主（1元折现货币）保证期末时点保本，每一既定收益分配点均获取一定比例的固定式收益。衍生品开发将获得更高的杠杆效应，并且无权利金折算成本，成为国内稀有的衍生品配置策略产品。创新型衍生品配置策略与传统管理理财类产品相比，报行合一的产品预期收益更使得客户满意，此外投资者可以享受完整的国韵投资的产品配置服务与期权追踪服务，从而使得客户能够更全面的释放收益空间，与市场共存共荣。而此类开放型的产品设计在满足中高端 客户的需求上拥有极大的优势，更有助于满足与市场和谐发展的需求。基于此说明，并且此产品目前已经成功发售，列为首创，目前市场的同类型产品有平安大华的平安财富多益之航指数型策略产品、泰康资产鸿运金典结构化策略产品、国泰君安资产管理的君安灵玑（安盈涨）等，报行合一更使得产品成功率达到相对稳定的标准。
    
    正确的模板文件应为每行一个策略资产，以下为样例。
   " + string.Format(@"     六月买入							


        1	sell123009223	B16=300110400499	B17=信用账户	B18=A16	B19=50ETF		B20=000012
                非授信中账户类型：个人-非期转非
                帐户分类:清洁份额-只卖操作
                盈亏计算范围:指定计算
                计算区间类型：单向区间
                起始时间：07:08	          
                结束时间：10:58

                顺延设置：非顺延

                顺延周期单位：每两周
                顺延天数：1	
                所属券商:顺延情况下，设置对应的所属券商；若为空，找出该策略资产下，时间范围内的所有交易记录，计算结果会报错
                顺延次日：非顺延次日	
        2	buy123009223	B16=300110400499	B17=信用账户	B18=A16	B19=50ETF		B20=000012账户类型：信用账户
                证券账户：000002238016
                交易分类：信用账户买入
                模式类型：买入模式
                申购赎回日：非申购赎回日	
                交易方向：买入
                交易类型: 拆分合并确认
                数量类型：份额模式
                要约方式：用户下达
                建仓卖出债券票面作为信用账户买入的可抵押部分：是，否
                厂商优惠券作为信用账户买入的可抵押部分：是，否


        6	sell123009205	B16=300110400609	B17=子账户	B18=A16	B19=50ETF		B20=000012	0                本月申赎	非当期	
                非授信中账户类型：个人-分红非转型
                帐户分类:清洁份额-只卖操作
                盈亏计算范围:指定计算
                计算区间类型：单向区间
                起始时间：07:38	          
                结束时间：18:18
                顺延设置：非顺延

                顺延周期单位：每两周
                顺延天数：1	
                所属券商:顺延情况下，设置对应的所属券商；若为空，找出该策略资产下，时间范围内的所有交易记录，计算结果会报错
                顺延次日：非顺延次日	
        7	buy123009205	B16=300110400609	B17=子账户	B18=A16	B19=50ETF		B20=000012账户类型：清洁份额买入
                证券账户：000002238016
                交易分类：清洁份额买入
                交易方向：买入
                交易类型: 拆分合并确认
                数量类型：份额模式
                要约方式：用户下达

        "
   + @"   同样，以示例2为例，可以参见<a href=""{0}"">样例csv</a>", csv);
            }

                //约定式算法交易策略-LY2
                else if (StrategyInfo.StrategyType == StrategyType.LY2)
            {
                // This first literal is shown as is. Only the concatenated block after "+" is
                // formatted with download, so braces in the formula text above are safe, while
                // braces in the later part are not.
                ImportFormmatText = @"正确的模板文件应为每行一个策略资产，以下为样例。
                57, 600000, 浦发银行, 浦发银行, 10000, 600001, 邯郸钢铁, 1.3, 1, 20, 10000, 250, 300, 
                58, 600000, 浦发银行, 浦发银行, 15000, 000543, 皖能电力, 1.2, 1, 20, 15000, 250, 300, 

    上述逐笔类算法下，1触发条件为当Offset=1时触发；
                     2逢涨/跌委托价格触发条件：
                        当ChaseMode为1代表价格上涨1档时策略撤单重报，当Offset=2时触发；
                        当ChaseMode为2代表价格上涨2档时策略撤单重报，当Offset=2时触发；
                        当ChaseMode为3代表价格下跌2档时策略撤单重报，当Offset=2时触发；
                        当ChaseMode为4代表价格下跌1档时策略撤单重报，当Offset=2时触发；
                     3委托变化触发条件为：当AlgNumber=0，顺延前算法委托份数=1U交易份数之和+0.5U交易份数之和+买资产可用量，当Offset=3时触发；
                     4价格触发条件为：
                        当AlgNumber=1，Offset=4,5,6时触发触发，且具体为：
                        当Offset=4，价格条件是：ChasePrice>= 最新价；
                        当Offset=5，价格条件是：ChasePrice>= 买价1；
                        当Offset=6，价格条件是：ChasePrice>= 买/卖均价；当ChaseMode=”SingleStockVWAP“时，新仓买卖均价（根据签署日期赋值）=新仓买卖成交量*新仓每天买均价之和 / 新仓买卖成交量之和；
                     5交易时间触发条件为：当Offset=7时触发；
                     6撤单中且触发价格条件天数>=2时触发：
                        当Offset=1,2,3,4,5（不含5）时，策略继续撤单；
                        当Offset=5,6时，策略报废；
                     7盘中某时刻检测到的买资产可用量持续为0：
                        当AlgNumber=1时，触发条件是：当Offset=4,5,6,7时触发；
                     8买100%、买超价入情况：
                        当满足：a=1，买超的策略资产，且买超时间>=-0.5h时触发；
                        当满足：b=2，买100%的策略资产且在链条买完即为触发；
                     9超累计交易达95%（含100%）的策略资产，不论是否卖超时间（签署日期-卖超时间）是否达到设定时间均触发策略终止；
                     
             *策略资产，假设初始买量=15000史，已成交数量=10000，
             首逢涨跌，触发且触发后相关买入量设置（已成交数量+未成交数量）（总委托份数从5000变为10000）=ceiling(15000*ChaseRate)，其中ChaseRate=15000*0.8**错步时间/1.8＊1.2；
             第二次逢涨跌，触发且触发后相关买入量设置（已成交数量+未成交数量）（总委托份数从10000变为15000）=15000*0.8**错步时间/下单载入时间＊1.2；
             第三次逢涨跌，买入量不做改变，总委托份数不变，移动ChasePrice。
            （2）10000/15000超过0.8，定义“错步时间”为超额追单，错步时间计算到分钟；例：总委托份数经逢涨跌条件首次变更委托份数为5000，若在1分钟后跌1元，成交1000份，则错步时间为 60分27秒 
     
    正确的模板文件应为每行一个策略资产，以下为样例。
   " + string.Format(@"     六月买入

      57	000006	浦发银行	信用账户		24300125261	浦发银行	信用账户		否	10000	10000	16	OrderAmount:0:39600	10400	600000
              10000
          10000


      30	000006	浦发银行	信用账户		24300126366	浦发银行	信用账户		否	10000	10000	9	OrderAmount:0:39600	10400	600000
              10000
          10000

         " +
                                                                                                      @"	                                                                                

同样，以示例2为例，可以参见<a href=""{0}"">样例csv</a>", download);


            }

            //被动指数型管理策略-SP1
            else if (StrategyInfo.StrategyType == StrategyType.SP1)
            {
                // The whole text, including the tab-separated sample line, is one format string.
                // Any brace added to the sample would need to be doubled.
                ImportFormmatText = string.Format(@"
正确的模板文件应为每行一个策略资产，以下为样例。
         " +
                                                  @"    25	000006	浦发银行	信用账户								24300124659	浦发银行	信用账户		Deviation0_30			OrderAmount:0:39600			700000	500000	700000	0	10		0000250#1538	                                                                                

同样，以示例2为例，可以参见<a href=""{0}"">样例csv</a>", csv);
            }
            //主动指数型管理策略-SA1
            else if (StrategyInfo.StrategyType == StrategyType.SA1)
            {
                // Inside a verbatim literal, "" stands for one double quote. The link therefore
                // renders as href="/CsvExData/CsvEx.zip" without credit rights, and with the
                // CsvCreditEx.zip path when Global.HasCreditRight is true.
                ImportFormmatText = string.Format(@"正确的模板文件应为每行一个策略资产，以下为样例。
         " +
                                                  @"    25	000006	浦发银行	信用账户								24300124659	浦发银行	信用账户		Deviation0_60			OrderAmount:0:39600	0.15				1115	000002，002000	000002	10000	0		0000250#1538	                                                                               

同样，以示例2为例，可以参见<a href=""{0}"">样例csv</a>", csv);
            }
         
            //衍生品策略-DS1
            else if (StrategyInfo.StrategyType == StrategyType.DS1)
            {
                // The sample line and the field notes share one format string, so the {0} in the
                // link is the only placeholder it may contain.
                ImportFormmatText = string.Format(@"正确的模板文件应为每行一个策略资产，以下为样例。
         " +
                                                  @"    25	000006	浦发银行	信用账户		24300124659	浦发银行	信用账户	buy	SellOpen	Y	2	300800050015	浦发银行	sell	BuyClose	1100000	1.15	VWAP	30填入目标交易份数，单位为份  1115	000002	10000	1500000	1	0000250#1538	1" + @"必输项（ 四，交易数量；五，交易价格；a,买入方向；b,开平标志；六，等待交易标识）[不知道 A3,b]        
 j,买入对应的比例(以% 为单位）；k,资产数量                                                                            

同样，以示例2为例，可以参见<a href=""{0}"">样例csv</a>", csv);
            }
            //套利策略-AB1
            else if (StrategyInfo.StrategyType == StrategyType.AB1)
            {
                // This text links through download and not csv. Both resolve to the same archive.
                ImportFormmatText = string.Format(@"正确的模板文件应为每行一个策略资产，以下为样例。
         " +
                                                  @"    25	000006	浦发银行	信用账户		24300124659	浦发银行	信用账户		0	return_profit	80%		2	0	1	0000250#1538			0
    
    1买卖同向0，反向1；
    2平仓：若为买入则必输项（Y 一键平仓-卡位，N一键平仓-超额平仓）；若买出则不输入，Offset= return_profit；
       【结果展示a,b,c,d,】
    3 累计收益需平仓 a,Offset【数值a】；b,  Offset【数值a】*100%；c,A30-组合代码
【当累计盈利大于A28*80%时，卡位平仓，但是不止盈】



同样，以示例2为例，可以参见<a href=""{0}"">样例csv</a>", download);
            }

            //XT1 市价、对手价、最新价策略
            else if (StrategyInfo.StrategyType == StrategyType.XT1)
            {
                // The XT1 text has no introductory sentence, only a sample line followed by the
                // link.
                ImportFormmatText = string.Format(@"
          31	000006	浦发银行	信用账户		24400103837	浦发银行	信用账户		0	AuctionSell	1#250000#hjp型	0000250#1538
         " + 

@"同样，以示例2为例，可以参见<a href=""{0}"">样例csv</a>", csv);
            }
        }
    }
}
