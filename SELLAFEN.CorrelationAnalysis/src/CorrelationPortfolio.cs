/*
 * Holds a named portfolio of stock holdings (Details) and exposes commands a view can bind to for
 * adding, editing, removing, importing and exporting them. Add and edit open a
 * CorrelationDetailEditor dialog through WindowHelper and hand it this portfolio. Edit copies the
 * chosen holding's fields in and writes back only Amount. Import and export move Details to and
 * from a four-column CSV (code, market code, name, share count) with a header row, and report the
 * outcome through the container's message box. Each command property builds a new RelayCommand on
 * every read and is left out of JSON.
 */
using SELLAFEN.CorrelationAnalysis.Themes;
using TORREBEX.Log;
using TORREBEX.WPF.Controls;
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows;

namespace SELLAFEN.CorrelationAnalysis
{
    /// <summary>
    /// 關聯性分析投資組合
    /// </summary>
    public class CorrelationPortfolio:Setting, ICloneable
    {
        /// <summary>
        /// 投資組合標識
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// 投資組合名稱
        /// </summary>
        public string Name
        {
            get { return this.GetValue(() => this.Name); }
            set { this.SetValue(() => this.Name, value); }
        }
        /// <summary>
        /// 投資組合明細
        /// </summary>
        public ObservableCollection<CorrelationPortfolioDetail> Details
        {
            get { return this.GetValue(() => this.Details); }
            set { this.SetValue(() => this.Details, value); }
        }
        /// <summary>
        /// 當前選中的投資組合明細
        /// </summary>
        public CorrelationPortfolioDetail PortfolioDetail
        {
            get { return this.GetValue(() => this.PortfolioDetail); }
            set { this.SetValue(() => this.PortfolioDetail, value); }
        }
        /// <summary>
        /// Shared with the add dialog: passed into the editor before it opens and read back after
        /// it is accepted, so the choice carries over to the next add. Starts as true in the
        /// constructor.
        /// </summary>
        public bool EnableRepeat
        {
            get { return this.GetValue(() => this.EnableRepeat); }
            set { this.SetValue(() => this.EnableRepeat, value); }
        }

        public CorrelationPortfolio()
        {
            // Created up front so import and the add dialog always have a collection to add to.
            this.Details = new ObservableCollection<CorrelationPortfolioDetail>();
            this.EnableRepeat = true;
        }

        /// <summary>
        /// 增加投資組合明細指令
        /// </summary>
        [JsonIgnore]
        public ICommand AddDetailCommand
        {
            get
            {
                return new RelayCommand(
                    () =>
                    {
                        try
                        {
                            if (this == null) return;
                            // Dialog properties built by CorrelationHelper from the title text;
                            // they are passed to WindowHelper.ShowDialog below.
                            dynamic prop = CorrelationHelper.CreateExpandoObject("配對組合明細");
                            QCControl qccontrol = this.Container as QCControl;
                            var enditor = new CorrelationDetailEditor();
                            enditor.SetContainer(this.Container);
                            // The editor gets a reference to this portfolio rather than a copy of
                            // its Details.
                            enditor.Portfolio = this;
                            enditor.EnableRepeat = this.EnableRepeat;
                            bool? result = WindowHelper.ShowDialog(
                                qccontrol.WindowType,
                                enditor,
                                CorrelationThemeKeys.CorrelationDetailEditorTemplateKey,
                                prop,
                                this);
                            // EnableRepeat is copied back only when the dialog returns true; on
                            // cancel the portfolio keeps its setting.
                            if (result.Value)
                                this.EnableRepeat = enditor.EnableRepeat;
                        }
                        catch (Exception ex)
                        {
                            // Failures are written to the log only; the user sees no message.
                            SELLAFENUserContext.Logger.LogException(ex, null, default(HSLogLevel));
                        }
                    });
            }
        }
        /// <summary>
        /// 修改投資組合明細指令
        /// </summary>
        [JsonIgnore]
        public ICommand ModifyDetailCommand
        {
            get
            {
                return new RelayCommand<CorrelationPortfolioDetail>(
                     detail =>
                     {
                         try
                         {
                             // A call with no selected holding does nothing.
                             if (detail == null) return;
                             dynamic prop = CorrelationHelper.CreateExpandoObject("編輯投資組合");
                             QCControl qccontrol = this.Container as QCControl;
                             var enditor = new CorrelationDetailEditor();
                             enditor.SetContainer(this.Container);
                             enditor.Portfolio = this;
                             // The editor starts from the holding's current values. IsModify set
                             // to true and EnableRepeat set to false put it in edit mode for this
                             // one stock.
                             enditor.ModifyStockCode = detail.StockCode;
                             enditor.StockName = detail.StockName;
                             enditor.Amount = detail.Amount;
                             enditor.IsModify = true;
                             enditor.EnableRepeat = false;
                             bool? result = WindowHelper.ShowDialog(
                                 qccontrol.WindowType,
                                 enditor,
                                 CorrelationThemeKeys.CorrelationDetailEditorTemplateKey,
                                 prop,
                                 this);
                             if (result.Value)
                             {
                                 // Only the share count is written back to the existing holding; a
                                 // null amount from the editor becomes 0.
                                 detail.Amount = enditor.Amount ?? 0;
                             }
                         }
                         catch (Exception ex)
                         {
                             SELLAFENUserContext.Logger.LogException(ex, null, default(HSLogLevel));
                         }
                     });
            }
        }
        /// <summary>
        /// 刪除投資組合指令
        /// </summary>
        [JsonIgnore]
        public ICommand DeleteDetailCommand
        {
            get
            {
                // The second lambda is the can-execute check, so the command stays disabled until
                // a holding is passed in.
                return new RelayCommand<CorrelationPortfolioDetail>(
                     detail =>
                     {
                         if (detail == null) return;
                         // ObservableCollection.Remove takes out the first matching entry; a
                         // holding not in the list leaves Details unchanged.
                         Details?.Remove(detail);
                     },
                     detail => detail != null);
            }
        }

        /// <summary>
        /// 導入投資組合指令
        /// </summary>
        [JsonIgnore]
        public ICommand ImportCommand
        {
            get
            {
                return new RelayCommand(
                     () =>
                     {
                         QCControl qccontrol = this.Container as QCControl;
                         // The expected column layout is shown before every file dialog, even if
                         // the user then cancels.
                         qccontrol.MessageBox.Show(
                             "導入格式為 代號,市場代號,名稱,持股股數，減去 0 8 號程序交易和交易佔比部分。",
                             "提示",
                             MessageBoxButton.OK,
                             MessageBoxImage.Warning);
                         OpenFileDialog openFileDialog = new OpenFileDialog();
                         openFileDialog.Filter = "Comma Separated Values Files (*.csv)|*.csv";
                         // ShowDialog returns a nullable bool; cancelling gives false, so nothing
                         // is read.
                         if (openFileDialog.ShowDialog() == true)
                         {
                             string filename = openFileDialog.FileName;
                             ReadPortfolioDetailFromFile(filename);
                         }
                     });
            }
        }
        /// <summary>
        /// 導出投資組合指令
        /// </summary>
        [JsonIgnore]
        public ICommand ExportCommand
        {
            get
            {
                return new RelayCommand(
                     () =>
                     {
                         SaveFileDialog saveFileDialog = new SaveFileDialog();
                         saveFileDialog.Filter = "Comma Separated Values Files (*.csv)|*.csv";
                         if (saveFileDialog.ShowDialog() == true)
                         {
                             string filename = saveFileDialog.FileName;
                             WritePortfolioDetailToFile(filename);
                         }
                     },
                     () =>
                     {
                         // Export is enabled only when there is at least one holding to write.
                         return this.Details != null && this.Details.Count > 0;
                     });
            }
        }
        /// <summary>
        /// 寫出文件
        /// </summary>
        private void WritePortfolioDetailToFile(string filename)
        {
            QCControl qccontrol = Container as QCControl;

            try
            {
                FileInfo fileInfo = new FileInfo(filename);
                // Creates a missing target folder so the FileStream below can open the path.
                if (!fileInfo.Directory.Exists)
                    fileInfo.Directory.Create();
                // FileMode.Create overwrites any existing file at this path.
                using (FileStream fsStream = new FileStream(
                    filename,
                    FileMode.Create,
                    FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fsStream, Encoding.UTF8))
                    {
                        string headLine = string.Format(
                            "{0},{1},{2},{3}",
                            "代號",
                            "市場代號",
                            "名稱",
                            "股數");
                        sw.WriteLine(headLine);
                        foreach (var portfolioDetail in this.Details)
                        {
                            // The code is written with a leading apostrophe, e.g. 000123 becomes
                            // '000123; import trims it off again. A null Amount is written as an
                            // empty field.
                            string line = string.Format(
                                "{0},{1},{2},{3}",
                                "'" + portfolioDetail.StockCode,
                                portfolioDetail.MarketCode,
                                portfolioDetail.StockName,
                                portfolioDetail.Amount);
                            sw.WriteLine(line);
                        }
                    }
                }
                qccontrol.MessageBox.Show(string.Format(
                    "{0} 文件導出成功！",
                    filename),
                    "提示",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
            catch
            {
                // Any exception during writing ends in this generic failure message, without the
                // exception text.
                qccontrol.MessageBox.Show(string.Format(
                    "{0} 文件導出失敗！",
                    filename),
                    "錯誤",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// 讀取文件
        /// </summary>
        private void ReadPortfolioDetailFromFile(string filename)
        {
            QCControl qccontrol = this.Container as QCControl;
            // Declared outside the try so finally can dispose it; disposing the reader also closes
            // the FileStream it wraps.
            StreamReader sr = null;
            try
            {
                FileStream fsStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
                sr = new StreamReader(fsStream, Encoding.UTF8);
                string line = "";
                // 讀第一行
                bool isFirst = true;
                // The first line is treated as the header and skipped, whatever it contains.
                while ((line = sr.ReadLine()) != null)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                        continue;
                    }
                    line = line.Trim();
                    // Plain comma split with no quote handling. A row with fewer than four fields
                    // throws and ends the import, but rows added before it stay in Details.
                    var fields = line.Split(new string[] { "," }, StringSplitOptions.None);
                    CorrelationPortfolioDetail tempPortfolioDetail = new CorrelationPortfolioDetail();
                    var stockCode = fields[0];
                    // Apostrophes are stripped from the front and short codes are left-padded to
                    // six digits, e.g. '123 becomes 000123; longer codes pass through unchanged.
                    if (stockCode.Contains("'"))
                        stockCode = stockCode.TrimStart(new char[] { '\'' });
                    if (stockCode.Length < 6) // 少於六位數，補0
                        stockCode = stockCode.PadLeft(6, '0');
                    tempPortfolioDetail.StockCode = stockCode;
                    tempPortfolioDetail.MarketCode = fields[1];
                    tempPortfolioDetail.StockName = fields[2];
                    // Convert.ToInt32 throws on an empty or non-numeric count, which ends the
                    // import through the catch below.
                    tempPortfolioDetail.Amount = Convert.ToInt32(fields[3]);

                    // Holdings are matched by stock code only. A code already in Details, or one
                    // seen earlier in the same file, is skipped silently, so the first occurrence
                    // wins.
                    var alreadyContains = this.Details
                        .Where(d => d.StockCode == tempPortfolioDetail.StockCode)
                        .FirstOrDefault();
                    if (alreadyContains != null)
                        continue;
                    this.Details.Add(tempPortfolioDetail);
                }
                // Success is reported even when every row was skipped as a duplicate.
                qccontrol.MessageBox.Show(
                    string.Format("{0} 導入成功！", filename),
                    "提示",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
            catch (Exception ex)
            {
                // The exception text is shown with a hint to check the file format.
                qccontrol.MessageBox.Show(ex.Message + "請檢查導入文件格式！", "錯誤", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                sr?.Dispose();
            }
        }

        /// <summary>
        /// 克隆副本
        /// </summary>
        public object Clone()
        {
            // EnableRepeat is not copied, so the clone starts with the constructor's true.
            CorrelationPortfolio newPortfolio = new CorrelationPortfolio();
            newPortfolio.Id = this.Id;
            newPortfolio.Name = this.Name;
            newPortfolio.Details =
                CorrelationHelper.Clone(this.Details);
            return newPortfolio;
        }
    }
}
