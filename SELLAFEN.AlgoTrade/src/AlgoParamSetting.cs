/*
 * Collects everything needed to start or modify an algorithmic trading order: one settings object
 * for each algorithm type, the buy/sell direction, three mode flags and the list of securities
 * with target amounts. AlgoType selects which settings object GetAlgoSetting, ResetCommand and
 * Validate use. Rows reach Details through the securities editor dialog (add and modify commands)
 * or through LoadToCSV, which parses a CSV file on a background task, looks up market code, name
 * and trading status from quotes, reports progress in FinishPercent and then replaces Details.
 * SetAlgoSetting and ModifyAlgoSetting set the mode flags and copy a clone of a running monitor's
 * settings into the matching property. The container must be set with SetContainer before any
 * command, import or validation runs, because those paths cast Container to QCControl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using SELLAFEN.Common;
using System.Collections.ObjectModel;
using SELLAFEN.DataCenter;
using System.Windows.Input;
using TORREBEX.WPF.Core;
using System.Dynamic;
using SELLAFEN.AlgoTrade.Themes;
using System.IO;
using QUABERIX.Common.Models;
using QUABERIX.Adapter.Quote;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace SELLAFEN.AlgoTrade
{
    /// <summary>
    /// Every property reads and writes its value through GetValue/SetValue inherited from Editor,
    /// keyed by the property expression, rather than through its own backing field.
    /// </summary>
    public class AlgoParamSetting : Editor
    {
        /// <summary>
        /// Creates a settings object for each of the seven algorithm types, so GetAlgoSetting and
        /// Validate find a non-null object for any type. The defaults are TWAP, buy, and all three
        /// mode flags true, which is the new-order state that SetAlgoSetting and ModifyAlgoSetting
        /// later change.
        /// </summary>
        public AlgoParamSetting()
        {
            TwapParamInfo = new AlgoTwapSetting();
            PovParamInfo = new AlgoPovSetting();
            VwapParamInfo = new AlgoVwapSetting();
            ISParamInfo = new AlgoISSetting();
            IcebergParamInfo = new AlgoIcebergSetting();
            AdptiveTwapParamInfo = new AlgoAdptiveTwapSetting();
            AdptiveVwapParamInfo = new AlgoAdptiveVwapSetting();
            AlgoType = AlgorithmicType.TWAP;
            TransactionStatus = true;
            Details = new ObservableCollection<AlgoSecuritiesDetail>();
            // An empty detail rather than null, so bindings to the selected row never start from a
            // null value.
            CurrentDetail = new AlgoSecuritiesDetail();

            IsSettingMode = true;

            // With IsModifyMode true, Validate accepts an empty securities list, so a freshly
            // built editor passes that check until a later call clears the flag.
            IsModifyMode = true;
            IsEditMode = true;

            isLoading = false;
            SelectedType = UnderlyingTypeEnum.Stock;
        }

        public UnderlyingTypeEnum SelectedType
        {
            get { return GetValue(() => SelectedType); }
            set { SetValue(() => SelectedType, value); }
        }

        /// <summary>
        /// twap参数设置项实体
        /// </summary>
        public AlgoTwapSetting TwapParamInfo
        {
            get { return GetValue(() => TwapParamInfo); }
            set { SetValue(() => TwapParamInfo, value); }
        }

        /// <summary>
        /// pov参数设置项实体
        /// </summary>
        public AlgoPovSetting PovParamInfo
        {
            get { return GetValue(() => PovParamInfo); }
            set { SetValue(() => PovParamInfo, value); }
        }

        /// <summary>
        /// Vwap参数设置项实体
        /// </summary>
        public AlgoVwapSetting VwapParamInfo
        {
            get { return GetValue(() => VwapParamInfo); }
            set { SetValue(() => VwapParamInfo, value); }
        }

        /// <summary>
        /// IS参数设置项实体
        /// </summary>
        public AlgoISSetting ISParamInfo
        {
            get { return GetValue(() => ISParamInfo); }
            set { SetValue(() => ISParamInfo, value); }
        }

        /// <summary>
        /// Iceberg参数设置项实体
        /// </summary>
        public AlgoIcebergSetting IcebergParamInfo
        {
            get { return GetValue(() => IcebergParamInfo); }
            set { SetValue(() => IcebergParamInfo, value); }
        }

        /// <summary>
        /// 自适应twap交易项实体
        /// </summary>
        public AlgoAdptiveTwapSetting AdptiveTwapParamInfo
        {
            get { return GetValue(() => AdptiveTwapParamInfo); }
            set { SetValue(() => AdptiveTwapParamInfo, value); }
        }

        /// <summary>
        /// 自适应vwap交易项实体
        /// </summary>
        public AlgoAdptiveVwapSetting AdptiveVwapParamInfo
        {
            get { return GetValue(() => AdptiveVwapParamInfo); }
            set { SetValue(() => AdptiveVwapParamInfo, value); }
        }

        /// <summary>
        /// 算法类型
        /// </summary>
        public AlgorithmicType AlgoType
        {
            get { return GetValue(() => AlgoType); }
            set { SetValue(() => AlgoType, value); }
        }

        /// <summary>
        /// 买卖方向（true为买入）
        /// </summary>
        public bool TransactionStatus
        {
            get { return GetValue(() => TransactionStatus); }
            set { SetValue(() => TransactionStatus, value); }
        }

        /// <summary>
        /// LoadToCSV assigns a new collection here instead of filling the old one, so code holding
        /// the previous collection reference does not see imported rows.
        /// </summary>
        public ObservableCollection<AlgoSecuritiesDetail> Details//添加的签约组合
        {
            get
            {
                return GetValue(() => Details);
            }
            set
            {
                SetValue(() => Details, value);
            }
        }

        public AlgoSecuritiesDetail CurrentDetail//选中的组合
        {
            get
            {
                return GetValue(() => CurrentDetail);
            }
            set
            {
                SetValue(() => CurrentDetail, value);
            }
        }

        public bool IsSettingMode//设置参数为交易监控
        {
            get { return GetValue(() => IsSettingMode); }
            set { SetValue(() => IsSettingMode, value); }
        }
        /// <summary>
        /// Cleared only by SetAlgoSetting; Validate uses it to decide whether an empty securities
        /// list is allowed.
        /// </summary>
        public bool IsModifyMode//修改交易并重发交易指令
        {
            get
            {
                return GetValue(() => IsModifyMode);
            }
            set
            {
                SetValue(() => IsModifyMode, value);
            }
        }
        public bool IsEditMode//是否是编辑模式
        {
            get { return GetValue(() => IsEditMode); }
            set { SetValue(() => IsEditMode, value); }
        }

        /// <summary>
        /// Import progress from 0 to 100, written by the quote-lookup loop in LoadToCSV on its
        /// background task.
        /// </summary>
        public double FinishPercent
        {
            get { return GetValue(() => FinishPercent); }
            set { SetValue(() => FinishPercent, value); }
        }

        /// <summary>
        /// 是否正在从csv文件导入
        /// </summary>
        public bool isLoading
        {
            get { return GetValue(() => isLoading); }
            set { SetValue(() => isLoading, value); }
        }

        #region Command
        //股票添加命令
        [JsonIgnore]
        public ICommand AddCommand
        {
            // Each read of the property builds a new RelayCommand. The command opens the
            // securities editor as a centred, non-resizable dialog, passing this object as
            // AlgoParafolio so the editor can reach this portfolio.
            get
            {
                return new RelayCommand(() =>
                {
                    dynamic expando = new ExpandoObject();
                    expando.ResizeMode = ResizeMode.NoResize;
                    expando.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    expando.Title = "添加股票至交易组合";

                    QCControl container = ((QCControl)base.Container);
                    var editor = new AlgoSecuritiesEditor();
                    editor.SetContainer(base.Container);
                    editor.AlgoParafolio = this;
                    editor.EnableRepeat = true;
                    WindowHelper.ShowWindow(container.WindowType, editor, AlgoThemeKeys.AlgoSecuritiesEditorTemplateKey, expando, this);

                });
            }
        }

        [JsonIgnore]
        public ICommand DeleteCommand
        {
            get
            {
                // The command can execute only when a non-null detail is passed as its parameter;
                // it removes that exact instance from Details.
                return new RelayCommand<AlgoSecuritiesDetail>(detail =>
                {
                    Details.Remove(detail);//移除信息
                }, detail => detail != null);//检测是否可以执行该命令     
            }
        }
        [JsonIgnore]
        public ICommand ModifyCommand
        {
            get
            {
                // Pre-fills the editor with the row's code, name and target amount and marks it as
                // a modification. A cancelled or false dialog result leaves the row unchanged.
                return new RelayCommand<AlgoSecuritiesDetail>(detail =>
                {
                    dynamic expando = new ExpandoObject();
                    expando.ResizeMode = ResizeMode.NoResize;
                    expando.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    expando.Title = "修改交易组合股票信息";

                    QCControl container = ((QCControl)base.Container);
                    var editor = new AlgoSecuritiesEditor();
                    editor.SetContainer(base.Container);

                    editor.StockCode = detail.StockCode;
                    editor.SelectedText = detail.StockCode;
                    editor.StockName = detail.StockName;
                    editor.AimCount = detail.AimAmount;
                    editor.IsModify = true;
                    editor.AlgoParafolio = this;
                    editor.EnableRepeat = true;
                    var result = WindowHelper.ShowWindow(container.WindowType, editor, AlgoThemeKeys.AlgoSecuritiesEditorTemplateKey, expando, this);
                    if (!result)
                    {
                        return;
                    }
                    // A null AimCount from the editor becomes 0 here; for example, clearing the
                    // amount field and confirming sets AimAmount to 0.
                    detail.AimAmount = editor.AimCount.GetValueOrDefault();//目标数量
                }, detail => detail != null);
            }
        }
        [JsonIgnore]
        public ICommand ClearCommand
        {
            get
            {
                // The clear is marshalled to the application dispatcher because LoadToCSV executes
                // this command from a thread-pool task. Dispatcher.Invoke blocks until the clear
                // has run, so parsing starts only after the old rows are gone.
                return new RelayCommand(() =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Details.Clear();//清空交易组合
                    });
                });
            }
        }
        public ICommand ResetCommand
        {
            get
            {
                // Replaces only the settings object of the current AlgoType with a new default
                // instance. The final else covers Adptive_Vwap and any other value. A replaced
                // object has no container until Validate calls SetContainer on it.
                return new RelayCommand(() =>
                {
                    if (AlgoType == AlgorithmicType.TWAP)
                    {
                        TwapParamInfo = new AlgoTwapSetting();//还原为参数默认值
                    }
                    else if (AlgoType == AlgorithmicType.VWAP)
                    {
                        VwapParamInfo = new AlgoVwapSetting();
                    }
                    else if (AlgoType == AlgorithmicType.POV)
                    {
                        PovParamInfo = new AlgoPovSetting();
                    }
                    else if (AlgoType == AlgorithmicType.IS)
                    {
                        this.ISParamInfo = new AlgoISSetting();
                    }
                    else if (AlgoType == AlgorithmicType.Iceberg)
                    {
                        this.IcebergParamInfo = new AlgoIcebergSetting();
                    }
                    else if (AlgoType == AlgorithmicType.Adptive_Twap)
                    {
                        this.AdptiveTwapParamInfo = new AlgoAdptiveTwapSetting();
                    }
                    else
                    {
                        this.AdptiveVwapParamInfo = new AlgoAdptiveVwapSetting();
                    }
                });
            }
        }
        [JsonIgnore]
        public ICommand StockFileImportCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    StockFileImport();
                });
            }
        }
        /// <summary>
        /// 导出交易组合模板文件
        /// </summary>
        public ICommand ModelOutPutCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    ModelFileExport();
                });
            }
        }
        #endregion
        /// <summary>
        /// Only TwapParamInfo receives the container here; Validate sets the container on whichever
        /// settings object is selected just before validating it.
        /// </summary>
        public override void SetContainer(IContainer container)
        {
            base.SetContainer(container);
            this.TwapParamInfo.SetContainer(container);
        }

        /// <summary>
        /// 根据算法类型获得算法参数设置项实体
        /// </summary>
        public AlgoSettingBase GetAlgoSetting(AlgorithmicType alogType)
        {
            AlgoSettingBase param;
            switch (alogType)
            {
                case AlgorithmicType.TWAP:
                    param = this.TwapParamInfo; break;
                case AlgorithmicType.VWAP:
                    param = this.VwapParamInfo; break;
                case AlgorithmicType.POV:
                    param = this.PovParamInfo; break;
                case AlgorithmicType.IS:
                    param = this.ISParamInfo; break;
                case AlgorithmicType.Iceberg:
                    param = this.IcebergParamInfo; break;
                case AlgorithmicType.Adptive_Twap:
                    param = this.AdptiveTwapParamInfo; break;
                case AlgorithmicType.Adptive_Vwap:
                    param = this.AdptiveVwapParamInfo; break;
                default: param = this.TwapParamInfo; break;
            }
            param.TransactionStatus = this.TransactionStatus;
            return param;
        }

        /// <summary>
        /// 用于对冲，设置交易组合配置界面
        /// </summary>
        /// <param name="selectitem">交易概要中选中的组合项</param>
        public void SetAlgoSetting(AlgoPortfolioMonitorItem selectitem, AlgoTradeMonitor monitor)
        {
            //用于区分算法交易与对冲交易
            IsSettingMode = false;
            // All three flags are set to false here. TransactionStatus is not changed, so the
            // direction stays at its previous value, unlike in ModifyAlgoSetting.
            IsModifyMode = false;
            IsEditMode = false;
            AlgoType = selectitem.AlgorithmicType;
            FillInAlgoSetting(selectitem, monitor);

        }

        /// <summary>
        /// 设置算法参数界面
        /// </summary>
        /// <param name="selectitem">交易概要中选中的组合项</param>
        private void FillInAlgoSetting(AlgoPortfolioMonitorItem selectitem, AlgoTradeMonitor monitor)
        {
            if (selectitem.AlgorithmicType == AlgorithmicType.TWAP)
            {
                TwapParamInfo = (monitor as AlgoTWAPTradeMonitor).TradeSetting.Clone() as AlgoTwapSetting;

            }
            else if (selectitem.AlgorithmicType == AlgorithmicType.VWAP)
            {
                VwapParamInfo = (monitor as AlgoVWAPTradeMonitor).TradeSetting.Clone() as AlgoVwapSetting;
            }
            else if (selectitem.AlgorithmicType == AlgorithmicType.IS)
            {
                ISParamInfo = (monitor as AlgoISTradeMonitor).TradeSetting.Clone() as AlgoISSetting;
            }
            else if (selectitem.AlgorithmicType == AlgorithmicType.POV)
            {
                PovParamInfo = (monitor as AlgoPOVTradeMonitor).TradeSetting.Clone() as AlgoPovSetting;
            }
            else if (selectitem.AlgorithmicType == AlgorithmicType.Iceberg)
            {
                IcebergParamInfo = (monitor as AlgoIceBergTradeMonitor).TradeSetting.Clone() as AlgoIcebergSetting;
                // Keeps only the hour and minute of the item's times, placed on the 1900-01-01
                // base date; for example a start of 09:35:42 on any day becomes 1900-01-01
                // 09:35:00, and the seconds are dropped.
                IcebergParamInfo.StartTime = new DateTime(1900, 1, 1).AddHours(selectitem.StarteTime.Hour).AddMinutes(selectitem.StarteTime.Minute);
                IcebergParamInfo.EndTime = new DateTime(1900, 1, 1).AddHours(selectitem.EndTime.Hour).AddMinutes(selectitem.EndTime.Minute);
            }
            else if (selectitem.AlgorithmicType == AlgorithmicType.Adptive_Twap)
            {
                AdptiveTwapParamInfo = (monitor as AlgoAdptiveTwapTradeMonitor).TradeSetting.Clone() as AlgoAdptiveTwapSetting;

            }
            else
            {
                AdptiveVwapParamInfo = (monitor as AlgoAdptiveVwapTradeMonitor).TradeSetting.Clone() as AlgoAdptiveVwapSetting;
            }
        }


        /// <summary>
        /// Restores the modify state (not setting mode, but modify and edit enabled) and derives
        /// the direction from the item, so GetAlgoSetting passes the running order's side to the
        /// settings.
        /// </summary>
        public void ModifyAlgoSetting(AlgoPortfolioMonitorItem selectitem, AlgoTradeMonitor monitor)
        {
            IsSettingMode = false;
            IsModifyMode = true;
            IsEditMode = true;
            AlgoType = selectitem.AlgorithmicType;
            // Only EntrustBS.Buy maps to true; every other value is treated as a sell.
            if (selectitem.EntrustBS == EntrustBS.Buy)
            {
                //买入
                TransactionStatus = true;
            }
            else
            {
                //卖出
                TransactionStatus = false;
            }
            FillInAlgoSetting(selectitem, monitor);
        }

        /// <summary>
        /// 判断文件的编码类型
        /// </summary>
        /// <param name="filename">文件名称（可以加上文件路径）</param>
        /// <returns>文件编码</returns>
        public Encoding GetFileEncodeType(string filename)
        {
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            Byte[] buffer = br.ReadBytes(2);
            // Closing the BinaryReader also closes the FileStream it wraps, so the file is
            // released before LoadToCSV opens it again.
            br.Close();
            // All three recognised marks start with a byte of 0xEF or higher, so lower first bytes
            // skip straight to the default encoding.
            if (buffer[0] >= 0xEF)
            {
                if (buffer[0] == 0xEF && buffer[1] == 0xBB)
                {
                    return Encoding.UTF8;
                }
                else if (buffer[0] == 0xFE && buffer[1] == 0xFF)
                {
                    return Encoding.BigEndianUnicode;
                }
                else if (buffer[0] == 0xFF && buffer[1] == 0xFE)
                {
                    return Encoding.Unicode;
                }
                else
                {
                    return Encoding.Default;
                }
            }
            else
            {
                return Encoding.Default;
            }
        }

        /// <summary>
        /// 导出交易组合数据模板弹框
        /// </summary>
        private void ModelFileExport()
        {
            // Nothing is written if the user answers No here or cancels the save dialog.
            MessageBoxResult result = ((QCControl)this.Container).MessageBox.Show("确认同意导出交易组合数据模板吗？", "SELLAFEN", MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (result == MessageBoxResult.Yes)
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.Filter = "模板文件(.csv)|*.csv";
                if (saveFileDialog.ShowDialog() == true)
                {
                    this.ModelFileFilter(saveFileDialog.FileName); //导出模版CSV文件

                }
            }
        }

        /// <summary>
        /// 生成交易组合模板文件
        /// </summary>
        /// <param name="path">导出文件具体路径</param>
        private void ModelFileFilter(string path)
        {
            // Missing directories on the chosen path are created first, and FileMode.Create
            // overwrites any existing file.
            FileInfo fileInfo = new FileInfo(path);

            //判断文件是否存在文件夹，如果不存在则创建
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
            }

            //创建文件流
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);

            //创建写入流
            StreamWriter fWrite = new StreamWriter(fs, Encoding.UTF8);

            //写入数据
            string heads = string.Format("{0},{1}", "股票代码", "目标数量");
            // These header titles are the ones LoadToCSV searches for with Contains, so an
            // unedited template always imports.
            fWrite.WriteLine(heads);

            // One sample data row follows the header, showing the expected code and amount format.
            string datas = string.Format("{0},{1}", "150248", "100");
            fWrite.WriteLine(datas);

            //清理缓存
            fWrite.Close();
            fs.Close();

            //提示消息
            ((QCControl)this.Container).MessageBox.Show("导出模板数据成功", "SELLAFEN", MessageBoxButton.OK, MessageBoxImage.Exclamation);

        }

        /// <summary>
        /// 从csv文件导入交易组合数据
        /// </summary>
        private void StockFileImport()
        {
            // The file dialog runs on the calling thread, while the actual parsing happens on
            // LoadToCSV's background task.
            var fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Filter = "模板文件(.csv)|*.csv";
            if (fileDialog.ShowDialog() == true)
            {
                string path = fileDialog.FileName;
                this.LoadToCSV(path);
            }
        }
        /// <summary>
        /// 异步加载交易组合数据
        /// </summary>
        /// <param name="path"></param>
        public void LoadToCSV(string path)
        {
            Task.Factory.StartNew(() =>
            {
                FileStream fs = null;
                StreamReader sr = null;
                try
                {
                    // Because this clear runs first, a failed import still leaves the list empty
                    // rather than restoring the previous rows.
                    this.ClearCommand.Execute(null);
                    Encoding encodetype = this.GetFileEncodeType(path);
                    fs = new FileStream(path, FileMode.Open, FileAccess.Read);
                    sr = new StreamReader(fs, encodetype);
                    //记录每次读取的一行记录
                    string strLine = "";

                    //记录每行记录中的各字段内容
                    string[] aryLine = null;

                    //声明自动合并的集合
                    var SecuritiesDetailMap = new Dictionary<string, AlgoSecuritiesDetail>();

                    // Column positions are read from the first line. Contains allows titles with
                    // extra text around them, and if several columns match, the last one wins.
                    int? stockCodeIndex = null;
                    int? targetAmountIndex = null;
                    bool first = true;

                    //parse file
                    while ((strLine = sr.ReadLine()) != null)
                    {
                        aryLine = strLine.Split(',');
                        if (first)
                        {
                            //title row
                            for (int i = 0; i < aryLine.Length; i++)
                            {
                                if (aryLine[i].Contains("股票代码"))
                                {
                                    stockCodeIndex = i;
                                }
                                if (aryLine[i].Contains("目标数量"))
                                {
                                    targetAmountIndex = i;
                                }
                            }
                            // A missing column shows a message and leaves the loop, but the code
                            // after the loop still runs with an empty map, so Details becomes an
                            // empty collection.
                            if (!stockCodeIndex.HasValue)
                            {
                                ((QCControl)this.Container).MessageBox.Show(string.Format("加载交易组合文件失败，找不到股票代码标题列，请参考模板文件的格式."));
                                break;
                            }
                            if (!targetAmountIndex.HasValue)
                            {

                                ((QCControl)this.Container).MessageBox.Show(string.Format("加载交易组合文件失败，找不到目标数量标题列，请参考模板文件的格式."));
                                break;
                            }

                            first = false;
                        }
                        else
                        {
                            //content row


                            try
                            {
                                AlgoSecuritiesDetail detai = new AlgoSecuritiesDetail();
                                // A row that is too short for either index, or has an amount that
                                // int.Parse rejects, throws into the inner catch and is logged and
                                // skipped without stopping the import.
                                string code = aryLine[stockCodeIndex.Value];//获得代码列行值
                                // Codes are normalised to six characters: "600000" is kept as is,
                                // a seven-character value containing a quote loses its first
                                // character ("'000001" becomes "000001"), and shorter codes are
                                // zero-padded ("1234" becomes "001234", and an empty field becomes
                                // "000000"). Any other length drops the row.
                                if (code.Length == 6)
                                {
                                    detai.StockCode = code;
                                }
                                else if (code.Length == 7 && code.Contains('\''))
                                {
                                    detai.StockCode = code.Substring(1);//去掉前面的单引号
                                }
                                else if (code.Length < 6)
                                {
                                    detai.StockCode = code.PadLeft(6, '0');
                                }
                                else
                                {
                                    continue;
                                }
                                detai.AimAmount = int.Parse(aryLine[targetAmountIndex.Value]);
                                // With duplicate codes, the first row in the file is kept and
                                // later rows with the same code are ignored.
                                if (!SecuritiesDetailMap.ContainsKey(detai.StockCode))
                                    SecuritiesDetailMap.Add(detai.StockCode, detai);
                            }
                            catch (Exception ex)
                            {
                                SELLAFENUserContext.Logger.LogError("交易组合文件解析" + ex.ToString());
                            }
                        }


                    }
                    //validate and solve missing value
                    isLoading = true;
                    int items = 0;
                    object Syncobj = new object();

                    foreach (var detail in SecuritiesDetailMap.Values)
                    {
                        // A null result means no quote data was found for the code. The row is
                        // skipped here, keeps an empty MarketCode and is removed below.
                        var snapshotold = QuoteHelper.GetQuoteCode(detail.StockCode, new List<string> { "MA_BKKL", "MA_YSP", "MA_STOCK_TYPE", "MA_STOCK_TYPE_ORIG", "MA_MRKT", "MA_FL" }, true);//本地取类型 
                        if (snapshotold == null)
                        {
                            continue;
                        }
                        detail.MarketCode = snapshotold.MarketCode;
                        detail.StockName = snapshotold.Name;
                        //get real time stock and name from quote
                        QuoteSnapshot snapshot = QuoteHelper.GetSnapshot(detail.StockCode, detail.MarketCode);
                        // A row counts as Normal when it is trading or its stock status is one of
                        // the three listed characters; any other row becomes NoTrade and will be
                        // removed by Validate.
                        if (snapshot.TradeStatus == TradeStatus.Trade || snapshot.StockStatus == 'S' || snapshot.StockStatus == '5' || snapshot.StockStatus == '4')
                        {
                            detail.status = SecurityStatusEnum.Normal;
                        }
                        else
                        {
                            detail.status = SecurityStatusEnum.NoTrade;
                        }

                        // Progress counts every row whose lookup finished; for example, after 3 of
                        // 4 rows FinishPercent is 75.
                        lock (Syncobj)
                        {
                            items++;
                            //refresh progress
                            FinishPercent = (((double)items) / SecuritiesDetailMap.Count) * 100;
                        }

                    }

                    List<AlgoSecuritiesDetail> detailOfdelList = new List<AlgoSecuritiesDetail>();
                    //delete invalidate data;
                    foreach (var detail in SecuritiesDetailMap.Values)
                    {
                        // Rows are excluded when their lookup returned nothing, so only rows with
                        // a market code reach Details.
                        if (string.IsNullOrEmpty(detail.MarketCode))
                        {
                            detailOfdelList.Add(detail);
                        }
                    }

                    this.Details = new ObservableCollection<AlgoSecuritiesDetail>(SecuritiesDetailMap.Values.Except(detailOfdelList));
                    isLoading = false;
                    // The streams are closed here and again in finally; closing an already closed
                    // stream has no effect.
                    sr.Close();
                    fs.Close();
                    // Runs separately after Details has been replaced and iterates the new
                    // collection. HoldAmount is set to the account's EnableAmount only for codes
                    // the account holds; other rows keep their current HoldAmount. The task is not
                    // awaited, so the import can finish before hold amounts are filled, and its
                    // exceptions are not caught by this try block.
                    var updateTask = new Task(() =>
                    {
                        // 导入交易组合文件身上会带有目标数量和股票代码信息，但一般情况下不会携带已成交数量信息。 
                        // 此时客户仍期望目标数量是HOLD POS + 目标数量，所以需增加该需求
                        var StockHoldInfoList = SELLAFENContext.EntrustData.GetStockHoldInfos(((QCControl)Container).GetAccount(OptionGroupAccountType.Foreign), null).ToDictionary(key => key.StockCode);
                        foreach (var details in Details)
                        {
                            if (StockHoldInfoList.ContainsKey(details.StockCode))
                            {
                                details.HoldAmount = StockHoldInfoList[details.StockCode].EnableAmount;
                            }
                        }
                    });
                    updateTask.Start();
                }
                catch (Exception ex)
                {
                    // Any failure in reading or looking up quotes ends here before Details is
                    // reassigned, so the list stays as the initial clear left it.
                    SELLAFENUserContext.Logger.LogError(ex.ToString());
                    ((QCControl)this.Container).MessageBox.Show("加载交易组合文件失败");
                }
                finally
                {
                    isLoading = false;
                    sr?.Close();
                    fs?.Close();
                }
            });
        }


        /// <summary>
        /// Validation mutates state: rows whose status is not Normal are removed from Details
        /// before base validation runs, even if base.Validate then returns false.
        /// </summary>
        public override bool Validate()
        {
            //检测股票列表不能为空（能用空白模式的modify base获取底仓）
            if ((this.Details == null || this.Details.Count == 0) && !IsModifyMode)
            {

                ((QCControl)this.Container)?.MessageBox.Show("股票列表不能为空", "SELLAFEN", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            //validate the parameters of specific algorithms (demand)
            AlgoSettingBase algoParam = this.AlgoType == AlgorithmicType.TWAP ? this.TwapParamInfo :
                            this.AlgoType == AlgorithmicType.VWAP ? this.VwapParamInfo :
                            this.AlgoType == AlgorithmicType.POV ? this.PovParamInfo :

                            this.AlgoType == AlgorithmicType.IS ? this.ISParamInfo :
                            this.AlgoType == AlgorithmicType.Iceberg ? this.IcebergParamInfo :
                            this.AlgoType == AlgorithmicType.Adptive_Twap ? this.AdptiveTwapParamInfo : this.AdptiveVwapParamInfo;
            // The container is set first so the settings object has a container before its
            // Validate runs, which matters after ResetCommand or FillInAlgoSetting has replaced
            // it.
            algoParam.SetContainer(base.Container);
            if (!algoParam.Validate())//校验算法参数
                return false;

            // Removal is done in a second loop because removing items from an ObservableCollection
            // while a foreach enumerates it throws InvalidOperationException.
            List<AlgoSecuritiesDetail> invalidStockDetails = new List<AlgoSecuritiesDetail>();
            foreach (var data in this.Details)
            {
                if (data.status != SecurityStatusEnum.Normal)
                    invalidStockDetails.Add(data);
            }
            foreach (var detail in invalidStockDetails)
            {
                this.Details.Remove(detail);
            }
            ((QCControl)this.Container).LogRegion.AddLog($"当前交易列表共{this.Details.Count + invalidStockDetails.Count}只股票，其中{invalidStockDetails.Count}检查不合格，将被移除，当前可以下单股票共{this.Details.Count}只", TORREBEX.Log.HSLogLevel.Information);


            return base.Validate();


        }


    }



}
