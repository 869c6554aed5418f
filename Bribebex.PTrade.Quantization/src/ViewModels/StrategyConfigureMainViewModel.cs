/*
 * Backs a WPF plugin screen that edits the parameter list of one strategy or trade configuration
 * held on the quantization server. On open and on reset, it loads strategy records and trade
 * records from the API and business types from system config. It then filters those records into
 * StrategyList by the chosen configure type and business type. QueryCommand downloads the chosen
 * item's YAML into SCParamsSource and records the item in ConfigureStrategy; the add, row-edit,
 * delete, clear and import commands all change that one collection. ConfigureSaveCommand
 * serializes it to a temporary YAML file and uploads it through the call that CurConfigureType
 * selects.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using System.ComponentModel.Composition;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using System.Collections.Generic;
using Bribebex.PTrade.Quantization.HttpRequest;
using System.Collections.ObjectModel;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;
using QUABERIX.Common.Models;
using MessageBox = Bribebex.WPF.Core.MessageBox;

namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported through MEF as an IPlugin under a named contract; NonShared gives each import its
    /// own instance, so these fields are never shared between open screens.
    /// </summary>
    [Export("StrategyConfigureMainViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class StrategyConfigureMainViewModel : Plugin
    {
        /// <summary>
        /// Strategy records filled by LoadStrategyInfo and filtered by business type in
        /// LoadStrategyList; left null when a successful query returns no Result, which
        /// LoadStrategyList tolerates.
        /// </summary>
        private List<QuantizationStrategy> m_custom_strategy_list;
        /// <summary>
        /// Trade records kept by LoadTradeInfo, holding only entries whose status is 0.
        /// </summary>
        private List<QuantizationTradeInfo> m_trade_info;
        /// <summary>
        /// Text of the file picked for a new "Time" parameter; null means no file is loaded, and
        /// AddParamCommand rejects a "Time" parameter in that state.
        /// </summary>
        private string AddParamFileContent;
        /// <summary>
        /// Text of a replacement file picked in the edit panel; null means no new file was picked
        /// since the row was selected, and UPOKCommand then keeps the stored file.
        /// </summary>
        private string UPFileContent;

        /// <summary>
        /// The order matters: both record lists must be loaded and CurConfigureType set before
        /// LoadBusinessType, because it ends by calling LoadStrategyList, which reads all three.
        /// </summary>
        public override void OnOpened()
        {
            base.OnOpened();
            IsShowUpdate = false;
            this.AddParamDate = DateTime.Now;
            this.AddParamTime = DateTime.Now;
            this.ConfigureStrategy = null;
            // Starts on the first configure type, which is the value ConfigureSaveCommand and
            // LoadStrategyList treat as the strategy branch.
            this.CurConfigureType = ConfigureTypeList[0].Value;
            this.LoadStrategyInfo();
            this.LoadTradeInfo();
            this.LoadBusinessType();
        }

        /// <summary>
        /// A new list is built on every get, with Key equal to Value; those Value strings are
        /// compared literally in LoadStrategyList and ConfigureSaveCommand, so changing one text
        /// here changes which branch runs.
        /// </summary>
        public List<QuantizationKeyValue> ConfigureTypeList
        {
            get => new List<QuantizationKeyValue>()
            {
             new QuantizationKeyValue(){Key="策略", Value="策略" },
             new QuantizationKeyValue(){Key="交易", Value="交易" },
            };
        }

        /// <summary>
        /// Also passed as the first argument of the config download in QueryCommand.
        /// </summary>
        public string CurConfigureType { get => GetValue(() => CurConfigureType); set => SetValue(() => CurConfigureType, value); }


        /// <summary>
        /// Filled from system config by LoadBusinessType; each Value is matched against the
        /// business_type of strategy and trade records.
        /// </summary>
        public List<QuantizationKeyValue> BusinessTypeList { get => GetValue(() => BusinessTypeList); set => SetValue(() => BusinessTypeList, value); }

        public string CurBusinessType { get => GetValue(() => CurBusinessType); set => SetValue(() => CurBusinessType, value); }


        /// <summary>
        /// Each entry has the record name as Key and the record id as Value; QueryCommand downloads
        /// "&lt;Value&gt;.yaml".
        /// </summary>
        public List<QuantizationKeyValue> StrategyList { get => GetValue(() => StrategyList); set => SetValue(() => StrategyList, value); }

        public QuantizationKeyValue CurStrategy { get => GetValue(() => CurStrategy); set => SetValue(() => CurStrategy, value); }


        /// <summary>
        /// Error and hint text for the screen; LoadStrategyInfo overwrites it, while LoadTradeInfo
        /// appends to it.
        /// </summary>
        public string MsgPrompt { get => GetValue(() => MsgPrompt); set => SetValue(() => MsgPrompt, value); }


        /// <summary>
        /// A new list on every get; these six strings are the only ParamType values that the add,
        /// row-click and OK commands branch on.
        /// </summary>
        public List<QuantizationKeyValue> ParamTypeList
        {
            get => new List<QuantizationKeyValue>()
            {
             new QuantizationKeyValue(){Key="String", Value="String" },
             new QuantizationKeyValue(){Key="Integer", Value="Integer" },
             new QuantizationKeyValue(){Key="Options", Value="Options" },
             new QuantizationKeyValue(){Key="Date", Value="Date" },
             new QuantizationKeyValue(){Key="Time", Value="Time" },
             new QuantizationKeyValue(){Key="Instance", Value="Instance" },
            };
        }

        public string AddParamType { get => GetValue(() => AddParamType); set => SetValue(() => AddParamType, value); }

        public string AddParamName { get => GetValue(() => AddParamName); set => SetValue(() => AddParamName, value); }

        public string AddParamValue { get => GetValue(() => AddParamValue); set => SetValue(() => AddParamValue, value); }

        /// <summary>
        /// Pipe-separated option list, used only when adding an "Integer" parameter.
        /// </summary>
        public string AddParamOption { get => GetValue(() => AddParamOption); set => SetValue(() => AddParamOption, value); }

        /// <summary>
        /// Its date part becomes the value of a new "Options" parameter, formatted yyyy-MM-dd.
        /// </summary>
        public DateTime AddParamDate { get => GetValue(() => AddParamDate); set => SetValue(() => AddParamDate, value); }

        /// <summary>
        /// Its time part becomes the value of a new "Date" parameter, formatted HH:mm:ss.
        /// </summary>
        public DateTime AddParamTime { get => GetValue(() => AddParamTime); set => SetValue(() => AddParamTime, value); }

        public string AddParamUnit { get => GetValue(() => AddParamUnit); set => SetValue(() => AddParamUnit, value); }

        /// <summary>
        /// Holds the picked file name, or a status text when loading fails or the file is too
        /// large.
        /// </summary>
        public string AddParamFile { get => GetValue(() => AddParamFile); set => SetValue(() => AddParamFile, value); }

        public string AddParamExplain { get => GetValue(() => AddParamExplain); set => SetValue(() => AddParamExplain, value); }


        /// <summary>
        /// Set only after a successful query and cleared when the configure type changes or on
        /// reset; add, export and save refuse to run while it is null.
        /// </summary>
        public QuantizationKeyValue ConfigureStrategy { get => GetValue(() => ConfigureStrategy); set => SetValue(() => ConfigureStrategy, value); }

        /// <summary>
        /// Null until a query, import or clear; the edit commands change this collection in place,
        /// and it is only sent to the server on save.
        /// </summary>
        public ObservableCollection<SCParamsData> SCParamsSource { get => GetValue(() => SCParamsSource); set => SetValue(() => SCParamsSource, value); }


        public bool IsShowUpdate { get => GetValue(() => IsShowUpdate); set => SetValue(() => IsShowUpdate, value); }

        /// <summary>
        /// The same object that sits in SCParamsSource, so UPOKCommand's writes show up in the list
        /// directly.
        /// </summary>
        public SCParamsData UpdateParamItem { get => GetValue(() => UpdateParamItem); set => SetValue(() => UpdateParamItem, value); }

        /// <summary>
        /// Built from an "Instance" value of the form "code|name,code|name" when a row is clicked.
        /// </summary>
        public ObservableCollection<UPStockData> UPStockSource { get => GetValue(() => UPStockSource); set => SetValue(() => UPStockSource, value); }

        public UPStockData UPStockItem { get => GetValue(() => UPStockItem); set => SetValue(() => UPStockItem, value); }

        /// <summary>
        /// Text typed for a stock; UPAddStockCommand only adds when it equals the ProdCode of
        /// UPQuoteCode.
        /// </summary>
        public string UPStockCode { get => GetValue(() => UPStockCode); set => SetValue(() => UPStockCode, value); }

        public QuoteCode UPQuoteCode { get => GetValue(() => UPQuoteCode); set => SetValue(() => UPQuoteCode, value); }

        public string UPTextValue { get => GetValue(() => UPTextValue); set => SetValue(() => UPTextValue, value); }

        /// <summary>
        /// Options split from the selected "Integer" parameter's ParamOption.
        /// </summary>
        public List<string> UPOptionList { get => GetValue(() => UPOptionList); set => SetValue(() => UPOptionList, value); }

        public string UPOptionValue { get => GetValue(() => UPOptionValue); set => SetValue(() => UPOptionValue, value); }

        /// <summary>
        /// Edit value for an "Options" parameter, written back as yyyy-MM-dd.
        /// </summary>
        public DateTime UPDateValue { get => GetValue(() => UPDateValue); set => SetValue(() => UPDateValue, value); }

        /// <summary>
        /// Edit value for a "Date" parameter, written back as HH:mm:ss.
        /// </summary>
        public DateTime UPTimeValue { get => GetValue(() => UPTimeValue); set => SetValue(() => UPTimeValue, value); }

        /// <summary>
        /// File name shown for a "Time" parameter, or a status text after a failed or oversized
        /// load.
        /// </summary>
        public string UPFileValue { get => GetValue(() => UPFileValue); set => SetValue(() => UPFileValue, value); }


        public StrategyConfigureMainViewModel()
        {
        }

        #region Events
        /// <summary>
        /// Switching type rebuilds StrategyList from the other record list. It also drops the
        /// loaded parameters and ConfigureStrategy, so a later save cannot upload them under the
        /// new type's upload call.
        /// </summary>
        public ICommand ConfigureTypeChanged
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    LoadStrategyList();
                    this.IsShowUpdate = false;
                    this.ConfigureStrategy = null;
                    this.SCParamsSource = null;

                });
            }
        }
        /// <summary>
        /// Only rebuilds StrategyList for the new business type; the loaded parameters and
        /// ConfigureStrategy stay as they were.
        /// </summary>
        public ICommand BusinessTypeChanged
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    LoadStrategyList();
                });
            }
        }
        /// <summary>
        /// Clears every add-form field except the type when the type changes.
        /// </summary>
        public ICommand ParamTypeChanged
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Does nothing when the type is cleared, as ResetParamCommand does, and the
                    // other fields are then left as they were.
                    if (this.AddParamType == null) return;
                    this.AddParamName = null;
                    this.AddParamDate = DateTime.Now;
                    this.AddParamExplain = null;
                    this.AddParamOption = null;
                    this.AddParamTime = DateTime.Now;
                    this.AddParamUnit = null;
                    this.AddParamValue = null;
                    this.AddParamFile = null;
                    this.AddParamFileContent = null;
                });
            }
        }
        /// <summary>
        /// Downloads "&lt;CurStrategy.Value&gt;.yaml" for the current configure type; for an id
        /// "1001" the request is for "1001.yaml".
        /// </summary>
        public ICommand QueryCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (this.CurStrategy == null)
                    {
                        this.MsgPrompt = "请选择查询的策略";
                        return;
                    }
                    this.MsgPrompt = "";
                    int nErrorCode;
                    string result;
                    result = QuantizationStatic.GetApi().DownLoadStrategyConfigFile(this.CurConfigureType, this.CurStrategy.Value + ".yaml", out nErrorCode);
                    // A non-zero error code means the returned string is an error text, which is
                    // shown instead of being parsed.
                    if (nErrorCode == 0)
                    {
                        // An empty download counts as a configuration with no parameters, so the
                        // user can start adding to an empty list.
                        if (String.IsNullOrEmpty(result))
                        {
                            this.SCParamsSource = new ObservableCollection<SCParamsData>();
                            this.ConfigureStrategy = this.CurStrategy;
                        }
                        else
                        {
                            try
                            {
                                // Strips a leading UTF-8 byte order mark before parsing.
                                string result1 = GetUTF8String(result);
                                // A Deserializer with default settings reads the YAML as a list of
                                // SCParamsData.
                                var deserializer = new Deserializer();
                                this.SCParamsSource = deserializer.Deserialize<ObservableCollection<SCParamsData>>(result1);
                                // ConfigureStrategy is set only after parsing succeeds; on a parse
                                // error, the previous list and item stay loaded and only the
                                // message changes.
                                this.ConfigureStrategy = this.CurStrategy;
                            }
                            catch (Exception ex)
                            {
                                this.MsgPrompt = ex.Message;
                            }
                        }
                    }
                    else
                    {
                        this.MsgPrompt = result;
                    }
                });
            }
        }
        /// <summary>
        /// Reloads both record lists and the business types from the server; LoadBusinessType,
        /// last, rebuilds StrategyList and clears CurStrategy.
        /// </summary>
        public ICommand ResetCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    LoadStrategyInfo();
                    LoadTradeInfo();
                    LoadBusinessType();
                    this.IsShowUpdate = false;
                    this.ConfigureStrategy = null;
                    this.SCParamsSource = null;
                });
            }
        }
        /// <summary>
        /// Clears the whole add form, including the type, back to its empty state.
        /// </summary>
        public ICommand ResetParamCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    this.AddParamType = null;
                    this.AddParamName = null;
                    this.AddParamDate = DateTime.Now;
                    this.AddParamExplain = null;
                    this.AddParamOption = null;
                    this.AddParamTime = DateTime.Now;
                    this.AddParamUnit = null;
                    this.AddParamValue = null;
                    this.AddParamFile = null;
                    this.AddParamFileContent = null;
                });
            }
        }
        /// <summary>
        /// The checks run in order: a loaded configuration, a type, a name, and then a name not
        /// already in the list. The name match is exact and case-sensitive. Each type then fills
        /// its own fields, and a failed check adds nothing.
        /// </summary>
        public ICommand AddParamCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (this.ConfigureStrategy == null || this.SCParamsSource == null)
                    {
                        MessageBox.Warn("请选择查询的策略", "提示");
                        return;
                    }
                    if (string.IsNullOrEmpty(this.AddParamType))
                    {
                        MessageBox.Warn("请选择类型", "提示");
                        return;
                    }
                    if (string.IsNullOrEmpty(this.AddParamName))
                    {
                        MessageBox.Error("参数名不能为空", "错误");
                        return;
                    }
                    if (this.SCParamsSource.FirstOrDefault(a => a.ParamName == this.AddParamName) != null)
                    {
                        MessageBox.Error("命名冲突,已经存在此参数名，不可重复添加", "错误");
                        return;
                    }
                    if (this.AddParamType == "Instance")
                    {
                        // An "Instance" parameter starts with an empty value; its stock list is
                        // filled later through the row edit panel.
                        var scParamsData = new SCParamsData();
                        scParamsData.ParamType = this.AddParamType;
                        scParamsData.ParamName = this.AddParamName;
                        scParamsData.ParamValue = "";
                        scParamsData.ParamExplain = this.AddParamExplain;
                        this.SCParamsSource?.Add(scParamsData);
                    }
                    else if (this.AddParamType == "String")
                    {
                        var scParamsData = new SCParamsData();
                        scParamsData.ParamType = this.AddParamType;
                        scParamsData.ParamName = this.AddParamName;
                        scParamsData.ParamValue = this.AddParamValue;
                        scParamsData.ParamExplain = this.AddParamExplain;
                        scParamsData.ParamUnit = this.AddParamUnit;
                        this.SCParamsSource?.Add(scParamsData);
                    }
                    else if (this.AddParamType == "Integer")
                    {
                        // An "Integer" parameter needs an option list of at least two
                        // '|'-separated entries. For example, "1|2|3" splits into three and
                        // passes, while "5" or "" splits into one and is rejected. AddParamValue
                        // is not checked against the options.
                        if (this.AddParamOption == null)
                        {
                            MessageBox.Error("请填写枚举列表", "错误");
                            return;
                        }
                        string[] strOption = this.AddParamOption.Split(new Char[] { '|' });
                        if (strOption.Length <= 1)
                        {
                            MessageBox.Error("枚举类型至少要有两个枚举选项", "错误");
                            return;
                        }
                        var scParamsData = new SCParamsData();
                        scParamsData.ParamType = this.AddParamType;
                        scParamsData.ParamName = this.AddParamName;
                        scParamsData.ParamValue = this.AddParamValue;
                        scParamsData.ParamOption = this.AddParamOption;
                        scParamsData.ParamExplain = this.AddParamExplain;
                        scParamsData.ParamUnit = this.AddParamUnit;
                        this.SCParamsSource?.Add(scParamsData);
                    }
                    else if (this.AddParamType == "Options")
                    {
                        // An "Options" parameter takes AddParamDate, formatted yyyy-MM-dd, as its
                        // value.
                        var scParamsData = new SCParamsData();
                        scParamsData.ParamType = this.AddParamType;
                        scParamsData.ParamName = this.AddParamName;
                        scParamsData.ParamValue = this.AddParamDate.ToString("yyyy-MM-dd");
                        scParamsData.ParamExplain = this.AddParamExplain;
                        this.SCParamsSource?.Add(scParamsData);
                    }
                    else if (this.AddParamType == "Date")
                    {
                        // A "Date" parameter takes AddParamTime, formatted HH:mm:ss, as its value.
                        var scParamsData = new SCParamsData();
                        scParamsData.ParamType = this.AddParamType;
                        scParamsData.ParamName = this.AddParamName;
                        scParamsData.ParamValue = this.AddParamTime.ToString("HH:mm:ss");
                        scParamsData.ParamExplain = this.AddParamExplain;
                        this.SCParamsSource?.Add(scParamsData);
                    }
                    else if (this.AddParamType == "Time")
                    {
                        // A "Time" parameter stores the file name as its value and the whole file
                        // text in ParamOption, so it cannot be added until a file is loaded.
                        if (this.AddParamFileContent == null)
                        {
                            MessageBox.Error("内容为空,请选择需要添加的文件内容", "错误");
                            return;
                        }
                        var scParamsData = new SCParamsData();
                        scParamsData.ParamType = this.AddParamType;
                        scParamsData.ParamName = this.AddParamName;
                        scParamsData.ParamValue = this.AddParamFile;
                        scParamsData.ParamOption = this.AddParamFileContent;
                        scParamsData.ParamExplain = this.AddParamExplain;
                        this.SCParamsSource?.Add(scParamsData);
                    }
                });
            }
        }
        /// <summary>
        /// Loads the clicked parameter into the edit panel's fields for its type.
        /// </summary>
        public ICommand RowLeftButtonClickCommand
        {
            get
            {
                return new DelegateCommand<SCParamsData>((a) =>
                {

                    // Clicking the row that is already selected returns early, so edits not yet
                    // confirmed with OK are not overwritten from the stored item.
                    if (a == null || this.UpdateParamItem == a)
                    {
                        return;
                    }
                    if (!this.IsShowUpdate)
                    {
                        this.IsShowUpdate = true;
                    }
                    this.UpdateParamItem = a;
                    if (this.UpdateParamItem.ParamType == "Instance")
                    {
                        ObservableCollection<UPStockData> Items = new ObservableCollection<UPStockData>();
                        if (!string.IsNullOrEmpty(this.UpdateParamItem.ParamValue))
                        {
                            // The value splits on ',' into entries and each entry on '|'. Only
                            // entries with exactly one '|' are kept; for example,
                            // "A|Alpha,bad,B|Beta" yields two stocks.
                            string[] stocks = this.UpdateParamItem.ParamValue.Split(new Char[] { ',' });
                            if (stocks.Length > 0)
                            {
                                foreach (var item in stocks)
                                {
                                    string[] strs = item.Split(new Char[] { '|' });
                                    if (strs.Length == 2)
                                    {
                                        Items.Add(new UPStockData { UPStockCode = strs[0], UPStockName = strs[1] });
                                    }
                                }
                            }
                        }

                        this.UPStockSource = Items;
                        // Clears the stock input so UPAddStockCommand cannot re-add a code left
                        // from the previous row.
                        this.UPQuoteCode = null;
                        this.UPStockCode = null;
                    }
                    else if (this.UpdateParamItem.ParamType == "String")
                    {
                        this.UPTextValue = this.UpdateParamItem.ParamValue;
                    }
                    else if (this.UpdateParamItem.ParamType == "Integer")
                    {
                        List<string> Items = new List<string>();
                        if (!string.IsNullOrEmpty(this.UpdateParamItem.ParamOption))
                        {
                            string[] strOptions = this.UpdateParamItem.ParamOption.Split(new Char[] { '|' });
                            if (strOptions.Length > 0)
                            {
                                foreach (var item in strOptions)
                                {
                                    Items.Add(item);
                                }
                            }
                        }
                        this.UPOptionList = Items;
                        // When the stored value is not one of the options, UPOptionValue takes
                        // the stored value, so saving with OK keeps it.
                        var idx = this.UPOptionList.FindIndex(option => option == this.UpdateParamItem.ParamValue);
                        if (idx >= 0)
                        {
                            this.UPOptionValue = this.UPOptionList[idx];
                        }
                        else
                        {
                            this.UPOptionValue = this.UpdateParamItem.ParamValue;
                        }
                    }
                    else if (this.UpdateParamItem.ParamType == "Options")
                    {
                        // Parses the stored value as a date, using the current moment when the
                        // value is empty or unparseable.
                        DateTime dtTemp;
                        if (DateTime.TryParse(this.UpdateParamItem.ParamValue, out dtTemp))
                            this.UPDateValue = dtTemp;
                        else
                            this.UPDateValue = DateTime.Now;
                    }
                    else if (this.UpdateParamItem.ParamType == "Date")
                    {
                        DateTime dtTemp;
                        // A stored "HH:mm:ss" value parses as today's date at that time, and only
                        // its time part is written back.
                        if (DateTime.TryParse(this.UpdateParamItem.ParamValue, out dtTemp))
                            this.UPTimeValue = dtTemp;
                        else
                            this.UPTimeValue = DateTime.Now;
                    }
                    else if (this.UpdateParamItem.ParamType == "Time")
                    {

                        this.UPFileValue = this.UpdateParamItem.ParamValue;
                        // Clears any file picked for the previous row, so OK keeps this row's
                        // stored file unless a new one is picked.
                        this.UPFileContent = null;
                    }

                });
            }
        }
        /// <summary>
        /// Adds the resolved quote to the stock list as "ProdCode.Mic", with the quote name.
        /// </summary>
        public ICommand UPAddStockCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Proceeds only when the resolved quote's ProdCode matches the typed code, so
                    // a stale quote from earlier typing is not added.
                    if (this.UPQuoteCode == null || this.UPQuoteCode.ProdCode != this.UPStockCode) return;
                    if (this.UPStockSource == null)
                        this.UPStockSource = new ObservableCollection<UPStockData>();
                    // The duplicate check compares the stored "code.mic" strings exactly with the
                    // code to be added.
                    if (this.UPStockSource.FirstOrDefault(a => a.UPStockCode == this.UPQuoteCode.ProdCode + "." + this.UPQuoteCode.Mic) != null)
                        return;
                    this.UPStockSource.Add(new UPStockData(){ UPStockCode=this.UPQuoteCode.ProdCode + "." + UPQuoteCode.Mic, UPStockName=this.UPQuoteCode.Name });
                });
            }
        }
        /// <summary>
        /// Removes the first stock whose code matches the selected stock's code; it does nothing
        /// when no stock is selected.
        /// </summary>
        public ICommand UPDeleteStockCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {

                    if (this.UPStockItem != null)
                    {
                        var data = this.UPStockSource.FirstOrDefault(a => a.UPStockCode == this.UPStockItem.UPStockCode);
                        if (data != null)
                            this.UPStockSource.Remove(data);
                    }
                });
            }
        }
        /// <summary>
        /// Loads a text file for a new "Time" parameter, decoded as GB2312. The file name, or a
        /// status text, goes to AddParamFile.
        /// </summary>
        public ICommand AddParamFileCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                        dialog.Multiselect = false;
                        dialog.Title = "请选择文件";
                        dialog.Filter = "文本文件(*.txt)|*.txt|所有文件(*.*)|*.*";
                        if (dialog.ShowDialog() == true)
                        {
                            System.IO.FileStream fs = new System.IO.FileStream(dialog.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                            System.IO.StreamReader sr = new System.IO.StreamReader(fs, System.Text.Encoding.GetEncoding("GB2312"));
                            this.AddParamFileContent = sr.ReadToEnd();
                            // The limit is 10 × 1024 × 1024 = 10,485,760 characters of decoded
                            // text, checked only after the whole file is read.
                            if (AddParamFileContent.Length > 10 * 1024 * 1024)
                            {
                                // An oversized file leaves no content, so AddParamCommand will
                                // reject a "Time" parameter until a smaller file is picked.
                                this.AddParamFileContent = null;
                                this.AddParamFile = "文件最大支持10M";
                                fs.Close();
                                sr.Close();
                                return;
                            }
                            this.AddParamFile = dialog.SafeFileName;
                            fs.Close();
                            sr.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        // On a read error, the content is cleared and the error text is shown
                        // where the file name would be.
                        this.AddParamFileContent = null;
                        this.AddParamFile = "导入失败:" + ex.Message;
                    }
                });
            }
        }
        /// <summary>
        /// Shows the loaded add-form file text in a text editor dialog; it does nothing when no
        /// file is loaded.
        /// </summary>
        public ICommand AddParamFileSeeCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (this.AddParamFileContent != null)
                    {
                        PopQuantizationTextEditorViewModel popInputViewModel = new PopQuantizationTextEditorViewModel();
                        popInputViewModel.TextContent = this.AddParamFileContent;
                        WindowManager.ShowDialog(popInputViewModel);
                    }
                });
            }
        }
        /// <summary>
        /// Same file loading as AddParamFileCommand, but it fills the edit-panel file fields used
        /// by UPOKCommand.
        /// </summary>
        public ICommand UPFileCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                        dialog.Multiselect = false;
                        dialog.Title = "请选择文件";
                        dialog.Filter = "文本文件(*.txt)|*.txt|所有文件(*.*)|*.*";
                        if (dialog.ShowDialog() == true)
                        {
                            System.IO.FileStream fs = new System.IO.FileStream(dialog.FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                            System.IO.StreamReader sr = new System.IO.StreamReader(fs, System.Text.Encoding.GetEncoding("GB2312"));
                            this.UPFileContent = sr.ReadToEnd();
                            if (UPFileContent.Length > 10 * 1024 * 1024)
                            {
                                this.UPFileContent = null;
                                this.UPFileValue = "文件最大支持10M";
                                fs.Close();
                                sr.Close();
                                return;
                            }
                            this.UPFileValue = dialog.SafeFileName;
                            fs.Close();
                            sr.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        
                        this.UPFileContent = null;
                        this.UPFileValue = "导入失败:" + ex.Message;
                    }
                });
            }
        }
        /// <summary>
        /// Shows the newly picked file when there is one, and otherwise the file text already
        /// stored in the selected parameter's ParamOption.
        /// </summary>
        public ICommand UPFileSeeCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (this.UPFileContent != null)
                    {
                        PopQuantizationTextEditorViewModel popInputViewModel = new PopQuantizationTextEditorViewModel();
                        popInputViewModel.TextContent = this.UPFileContent;
                        WindowManager.ShowDialog(popInputViewModel);
                    }
                    else if (this.UpdateParamItem.ParamOption != null)
                    {
                        PopQuantizationTextEditorViewModel popInputViewModel = new PopQuantizationTextEditorViewModel();
                        popInputViewModel.TextContent = this.UpdateParamItem.ParamOption;
                        WindowManager.ShowDialog(popInputViewModel);

                    }
                });
            }
        }
        /// <summary>
        /// Writes the edit-panel values back into the selected parameter object in place.
        /// SCParamsSource holds that same object, so the list changes at once, while the server
        /// copy only changes on save.
        /// </summary>
        public ICommand UPOKCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (this.UpdateParamItem.ParamType== "Instance")
                    {
                        if (this.UPStockSource != null && this.UPStockSource.Count > 0)
                        {
                            // Joins the stocks as "code|name," and drops the final comma. For
                            // example, two stocks give "A|Alpha,B|Beta", the same form that the
                            // row click splits back apart.
                            string strColl = "";
                            foreach (var item in this.UPStockSource)
                            {
                                strColl += item.UPStockCode + "|" + item.UPStockName + ",";
                            }
                            strColl = strColl.Remove(strColl.Length - 1, 1);
                            this.UpdateParamItem.ParamValue = strColl;
                        }
                        else
                        {
                            // An empty stock list stores an empty value, the same as a newly added
                            // "Instance" parameter.
                            this.UpdateParamItem.ParamValue = "";
                        }
                    }
                    else if (this.UpdateParamItem.ParamType == "String")
                    {
                        this.UpdateParamItem.ParamValue = this.UPTextValue;
                    }
                    else if (this.UpdateParamItem.ParamType == "Integer")
                    {
                        this.UpdateParamItem.ParamValue = this.UPOptionValue;
                    }
                    else if (this.UpdateParamItem.ParamType == "Options")
                    {
                        this.UpdateParamItem.ParamValue = this.UPDateValue.ToString("yyyy-MM-dd");
                    }
                    else if (this.UpdateParamItem.ParamType == "Date")
                    {
                        this.UpdateParamItem.ParamValue = this.UPTimeValue.ToString("HH:mm:ss");
                    }
                    else if (this.UpdateParamItem.ParamType == "Time")
                    {
                        // The stored file is replaced only when a new file was picked. The content
                        // is then cleared, so a second OK without a new pick changes nothing.
                        if (this.UPFileContent != null)
                        {
                            this.UpdateParamItem.ParamValue = this.UPFileValue;
                            this.UpdateParamItem.ParamOption = this.UPFileContent;
                            this.UPFileContent = null;
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Removes the selected parameter from the list and hides the edit panel.
        /// </summary>
        public ICommand UPDeleteCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (this.UpdateParamItem != null)
                    {
                        this.SCParamsSource.Remove(this.UpdateParamItem);
                        this.UpdateParamItem = null;
                        this.IsShowUpdate = false;
                    }
                });
            }
        }
        /// <summary>
        /// Replaces the list with an empty collection rather than null, so AddParamCommand still
        /// accepts new parameters for the same ConfigureStrategy.
        /// </summary>
        public ICommand ConfigureClearCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    this.SCParamsSource = new ObservableCollection<SCParamsData>();
                });
            }
        }
        /// <summary>
        /// Replaces the whole parameter list with one read from a local YAML file decoded as
        /// GB2312. ConfigureStrategy is left unchanged, so a later save uploads the imported list
        /// under the currently queried item. A parse or read error leaves the list as it was and
        /// shows the error.
        /// </summary>
        public ICommand ConfigureImportCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    try
                    {
                        Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                        dialog.Multiselect = false;
                        dialog.Title = "请选择文件";
                        dialog.Filter = "yaml文件(*.yaml)|*.yaml";
                        if (dialog.ShowDialog() == true)
                        {
                            var scParamsData = new ObservableCollection<SCParamsData>();
                            ObservableCollection<SCParamsData> strategyParamFile = new ObservableCollection<SCParamsData>();

                            using (var streamReader = new StreamReader(dialog.FileName, System.Text.Encoding.GetEncoding("GB2312")))
                            {
                                var deserializer = new Deserializer();
                                strategyParamFile = deserializer.Deserialize<ObservableCollection<SCParamsData>>(streamReader);

                                this.SCParamsSource = strategyParamFile;
                                MessageBox.Success("导入成功", "提示");
                            }

                        }
                    }
                    catch(Exception ex)
                    {
                        var message = ex.Message;
                        MessageBox.Error("导入失败:" + message, "错误");
                    }
                });
            }
        }
        /// <summary>
        /// Writes the list as YAML with camel-case names to a file the user picks, encoded as
        /// GB2312. The default file name is the item's display name (Key) plus ".yaml".
        /// </summary>
        public ICommand ConfigureExportCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (this.ConfigureStrategy == null)
                    {
                        MessageBox.Warn("请选择查询的策略", "提示");
                        return;
                    }
                    Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                    dialog.Title = "保存文本文件";
                    dialog.Filter = " yaml文件(*.yaml)|*.yaml|所有文件(*.*)|*.*";
                    dialog.FileName = this.ConfigureStrategy.Key + ".yaml";
                    dialog.RestoreDirectory = true;
                    if (dialog.ShowDialog() == true)
                    {
                        var serializer = new SerializerBuilder()
                            .WithNamingConvention(CamelCaseNamingConvention.Instance)
                            .Build();
                        string yamlText = serializer.Serialize(this.SCParamsSource);
                        System.IO.FileStream fs = new System.IO.FileStream(dialog.FileName, System.IO.FileMode.Create);
                        System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312"));
                        sw.Write(yamlText);
                        sw.Close();
                        MessageBox.Info("导出成功", "提示");
                    }
                });
            }
        }
        /// <summary>
        /// Writes the list as camel-case YAML to a temporary file named by the item's id and
        /// uploads it.
        /// </summary>
        public ICommand ConfigureSaveCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (this.ConfigureStrategy == null)
                    {
                        MessageBox.Warn("请选择查询的策略", "提示");
                        return;
                    }
                    var serializer = new SerializerBuilder()
                        .WithNamingConvention(CamelCaseNamingConvention.Instance)
                        .Build();
                    string yamlText = serializer.Serialize(this.SCParamsSource);
                    // The temporary YAML goes to a "Bribebex" folder relative to the working
                    // directory and is named by the strategy id. The upload reads it from that
                    // path.
                    string tempFilePath = "Bribebex\\" + this.ConfigureStrategy.Value + ".yaml";
                    System.IO.FileStream fs = new System.IO.FileStream(tempFilePath, System.IO.FileMode.Create);
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, System.Text.Encoding.GetEncoding("GB2312"));
                    sw.Write(yamlText);
                    sw.Close();

                    QuantizationApiResult result = null;
                    // The first configure-type value uploads through the strategy call, and any
                    // other value through the trade call. ConfigureTypeChanged clears
                    // ConfigureStrategy, so the type here always matches the queried item's type.
                    if (this.CurConfigureType == "策略")
                    {
                        result = QuantizationStatic.GetApi().UpLoadStrategyConfigFile("策略", tempFilePath);

                    }
                    else
                    {
                        result = QuantizationStatic.GetApi().UpLoadTradeConfigFile("交易", tempFilePath);
                    }
                    // ErrorNo 0 is success; any other value shows ErrorInfo.
                    if (result.ErrorNo == 0)
                    {
                        MessageBox.Success("保存成功", "提示");
                    }
                    else
                    {
                        MessageBox.Error("保存失败:" + result.ErrorInfo, "错误");
                    }

                });
            }
        }


        #endregion

        # region FunctionHandle
        /// <summary>
        /// Reads the system config entry keyed by CONFIG_BUSINESS_TYPE followed by AccountType and
        /// turns each item into a Key/Value pair. It selects the first pair and rebuilds
        /// StrategyList. When the entry is missing or empty, the previous business types, selection
        /// and StrategyList stay in place.
        /// </summary>
        void LoadBusinessType()
        {
            List<QuantizationKeyValue> m_BusinessTypeList = new List<QuantizationKeyValue>();
            string accountName = QuantizationStatic.CONFIG_BUSINESS_TYPE + QuantizationStatic.AccountType;

            var mapItem = this.Global.SystemConfig.GetItem(accountName);
            if (mapItem != null)
            {
                foreach (var item in mapItem.Items)
                {
                    m_BusinessTypeList.Add(new QuantizationKeyValue() { Key = item.Name, Value = item.Value });
                }
                if (m_BusinessTypeList.Count > 0)
                {
                    this.BusinessTypeList = m_BusinessTypeList;
                    this.CurBusinessType = this.BusinessTypeList[0].Value;
                    this.LoadStrategyList();
                }
            }
        }
        /// <summary>
        /// Fetches the user's strategy records. On success it clears MsgPrompt; on failure it keeps
        /// an empty list and shows the error. It runs before LoadTradeInfo because that method
        /// appends its error to MsgPrompt, which this method would otherwise overwrite.
        /// </summary>
        void LoadStrategyInfo()
        {
            var resultAll = QuantizationStatic.GetApi().QueryStrategyInfos(QuantizationStatic.UserName);
            if (resultAll.ErrorNo == 0)
            {
                this.m_custom_strategy_list = resultAll.Result?.custom_strategy_list;
                this.MsgPrompt = "";
            }
            else
            {
                this.m_custom_strategy_list = new List<QuantizationStrategy>();
                this.MsgPrompt = resultAll.ErrorInfo;
            }
        }
        /// <summary>
        /// Fetches trade records with an empty argument and keeps only those with status 0. The
        /// list starts empty on every call, so a failed query leaves no trade records.
        /// </summary>
        void LoadTradeInfo()
        {
            this.m_trade_info = new List<QuantizationTradeInfo>();
            var resultTradeList = QuantizationStatic.GetApi().QueryTradeInfosEx("");
            if (resultTradeList.ErrorNo == 0)
            {
                // 获取交易配置
                var tradeListInfo = resultTradeList.Result?.trade_info;
                if (tradeListInfo != null)
                {
                    foreach (var item in tradeListInfo)
                    {
                        if (item.status == 0)
                        {
                            this.m_trade_info.Add(item);
                        }
                    }
                }
            }
            else
            {
                this.MsgPrompt += resultTradeList.ErrorInfo;
            }
        }
        /// <summary>
        /// Rebuilds StrategyList from whichever record list CurConfigureType selects, keeping
        /// records whose business_type equals CurBusinessType. It does nothing until a business
        /// type is chosen.
        /// </summary>
        void LoadStrategyList()
        {
            if (this.CurBusinessType == null) return;
            List<QuantizationKeyValue> keyvaluePairs = new List<QuantizationKeyValue>();

            if (this.CurConfigureType == "策略")
            {
                if (this.m_custom_strategy_list != null)
                {
                    foreach (var item in this.m_custom_strategy_list)
                    {
                        if (item.business_type == this.CurBusinessType)
                        {
                            QuantizationKeyValue keypiar = new QuantizationKeyValue() { Key = item.name, Value = item.id };
                            keyvaluePairs.Add(keypiar);
                        }
                    }
                }
            }
            else if (this.CurConfigureType == "交易")
            {
                if (this.m_trade_info != null)
                {
                    // The trade records are walked from last to first, so they appear in reverse
                    // of the order kept in m_trade_info, while strategies keep their order.
                    for (int i = this.m_trade_info.Count - 1; i >= 0; i--)
                    {
                        QuantizationTradeInfo item = m_trade_info[i];
                        if (item.business_type == this.CurBusinessType)
                        {
                            QuantizationKeyValue keypiar = new QuantizationKeyValue() { Key = item.name, Value = item.id };
                            keyvaluePairs.Add(keypiar);
                        }
                    }
                }
            }
            this.StrategyList = keyvaluePairs;
            // Clears the selection, so QueryCommand needs a fresh pick from the new list.
            this.CurStrategy = null;
        }

        public string GetUTF8String(string yamlFile)
        {
            if (string.IsNullOrEmpty(yamlFile))
            {
                return null;
            }
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(yamlFile);
            if (bytes.Length <= 3)
            {
                return System.Text.Encoding.UTF8.GetString(bytes);
            }
            byte[] boms = new byte[] { 0xEF, 0xBB, 0xBF };
            if (bytes[0] == boms[0] && bytes[1] == boms[1] && bytes[2] == boms[2])
            {
                return new System.Text.UTF8Encoding(false).GetString(bytes, 3, bytes.Length - 3);
            }
            return System.Text.Encoding.UTF8.GetString(bytes);
        }
        # endregion
    }
}
