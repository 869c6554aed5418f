/*
 * Turns a CSV of fund mapping rows into an XML file of Code elements under Root/UUCode, and logs
 * progress to a bindable list of lines. The user picks the CSV with one command and the output
 * folder with another. The create command checks that an import path is set, then runs Start on a
 * thread-pool task. Start reads the CSV, groups and orders the rows by column 3, writes one
 * element for each valid row whose code pair has not been seen, and reports counts. Every message
 * goes through OutputMsg, which timestamps it and adds it on the UI thread.
 */
using TORREBEX.WPF.Core;
using TORREBEX.WPF.Controls;
using Microsoft.Win32;
using Bribebex.PBOXFAST.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models.ETFTrend;
using Bribebex.WPF.Core;
using Bribebex.WPF.Controls;
using System.Xml;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Exported to MEF as an IPlugin under a contract name; NonShared gives each import its own
    /// instance, so the paths and the log belong to that instance.
    /// </summary>
    [Export("CreateStockInfoViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CreateStockInfoViewModel : ToolPlugin
    {
        public string FileImportPath
        {
            get { return GetValue(() => FileImportPath); }
            set { SetValue(() => FileImportPath, value); }
        }
         
        public string FileSavePath
        {
            get { return GetValue(() => FileSavePath); }
            set { SetValue(() => FileSavePath, value); }
        }
        /// <summary>
        /// OutputMsg appends to whichever collection is current at the time, so replacing it, as
        /// LogClearCommand does, starts a fresh log.
        /// </summary>
        public ObservableCollection<string> LogInfos
        {
            get { return GetValue(() => LogInfos); }
            set { SetValue(() => LogInfos, value); }
        }

        public CreateStockInfoViewModel()
        {
            LogInfos = new ObservableCollection<string>();
            // The save folder starts from a resource string until the user picks one.
            FileSavePath = (StockAdvanceStrings.ETFTREND_FILESAVE);
        }

        public DelegateCommand FileImportPathSelectCommand
        {
            get
            {
                // Each read of the property builds a new command; a cancelled dialog leaves
                // FileImportPath unchanged.
                return new DelegateCommand(() =>
                {
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Filter = (StockAdvanceStrings.ETFTREND_FILEFILTER);
                    if (ofd.ShowDialog() == true)
                    {
                        FileImportPath = ofd.FileName;
                        return;
                    }
                });
            }
        }
        public DelegateCommand FileSavePathSelectCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    System.Windows.Forms.FolderBrowserDialog fb = new System.Windows.Forms.FolderBrowserDialog();
                    fb.Description = (StockAdvanceStrings.ETFTREND_FILESAVEPATH);
                    if (fb.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        FileSavePath = fb.SelectedPath;
                    }
                });
            }
        }
        public DelegateCommand FileCreateCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (string.IsNullOrEmpty(FileImportPath))
                    {
                        OutputMsg(StockAdvanceStrings.ETFTREND_NOIMPORT);
                        return;
                    }
                    // Start runs off the UI thread so reading and writing do not block the window;
                    // its log calls get back to the UI through OutputMsg.
                    Task.Run(() =>
                    {
                        Start();
                    });
                });
            }
        }
        public DelegateCommand LogClearCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Replacing the collection goes through SetValue, so bindings see the new
                    // empty list and later messages land in it.
                    LogInfos = new ObservableCollection<string>();
                });
            }
        }
        /// <summary>
        /// Reads FileImportPath into a DataTable and stops with a logged error if the import fails.
        /// It then groups, orders and writes the rows: successCount counts written elements, and
        /// errorCount counts rows skipped for blank fields or repeated keys.
        /// </summary>
        private void Start()
        {
            Exception exce = null;
            DataTable dt = new DataTable();      
            OutputMsg(StockAdvanceStrings.ETFTREND_STARTREADCSV);
            if (!FileHelper.ImportCSVFile(dt, FileImportPath, out exce))
            {
                OutputMsg(string.Format(StockAdvanceStrings.ETFTREND_IMPORTCSVERROR, exce.Message));
                return;
            }
            OutputMsg(string.Format(StockAdvanceStrings.ETFTREND_IMPORTCSVSUCCESS, dt.Rows.Count));
            Dictionary<string, List<DataRow>> typeInfoDic = new Dictionary<string, List<DataRow>>();
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Rows are grouped by the first character of column 3 with quotes stripped; an
                // empty value there forms its own group and is logged as an error row later.
                string type = dt.Rows[i][3].ToString().Replace("\"", "");
                type = type.Length > 0 ? type.Substring(0, 1) : type;
                if (typeInfoDic.ContainsKey(type))
                {
                    typeInfoDic[type].Add(dt.Rows[i]);
                }
                else
                {
                    List<DataRow> list = new List<DataRow>();
                    list.Add(dt.Rows[i]);
                    typeInfoDic.Add(type, list);
                }
            }
            // Groups are ordered by key in descending string order. Example: column 3 values
            // 510300, 159915 and 510500 give group 5 with two rows, placed before group 1 with one
            // row.
            var OrderByDicInfo = typeInfoDic.OrderByDescending(o => o.Key).ToDictionary(p => p.Key, o => o.Value);

            OutputMsg(string.Format(StockAdvanceStrings.ETFTREND_CLASSIFYRESULT));
            foreach (var item in OrderByDicInfo)
            {
                OutputMsg(string.Format(StockAdvanceStrings.ETFTREND_ITEMCOUNT, item.Key, item.Value.Count));
            }

            OutputMsg(string.Format(StockAdvanceStrings.ETFTREND_STARTWRITEXML));
            XmlDocument xmldoc = new XmlDocument();
            XmlDeclaration decl = xmldoc.CreateXmlDeclaration("1.0", "utf-8", "");
            xmldoc.AppendChild(decl);
            XmlElement xRoot = xmldoc.CreateElement("Root");
            xmldoc.AppendChild(xRoot);
            XmlElement xmlstudents = xmldoc.CreateElement("UUCode");
            xmlstudents.SetAttribute("Description", "基金代码设定");
            xRoot.AppendChild(xmlstudents);
            // The output is always named ETFTrendFundInfo.xml inside FileSavePath, joined with a
            // backslash.
            string saveFilepath = string.Format(@"{0}\ETFTrendFundInfo.xml", FileSavePath);
            int successCount = 0;
            int errorCount = 0;
            HashSet<ETFTrendCodeKey> filterHashSet = new HashSet<ETFTrendCodeKey>();
            foreach (var item in OrderByDicInfo)
            {
                // Within a group, rows are ordered by column 3 parsed as an integer, largest
                // first; a non-numeric value there sorts as zero.
                List<DataRow> four = item.Value.OrderByDescending(o => { int v; int.TryParse(o[3].ToString().Replace("\"", ""), out v); return v; }).ToList();
                // i is the position inside the current group, so logged indices restart at 0 for
                // each group; in the example, group 5 holds 510500 at 0 and 510300 at 1.
                for (int i = 0; i < four.Count; i++)
                {
                    string index = i.ToString();
                    string mappingCode = four[i][0].ToString().Replace("\"", "");
                    string mappingName = four[i][2].ToString().Replace("\"", "");
                    string code = four[i][3].ToString().Replace("\"", "");
                    // Columns 0, 2 and 3 must all be non-empty after quote stripping; otherwise
                    // the row is logged and counted as an error.
                    if (string.IsNullOrEmpty(mappingCode) || string.IsNullOrEmpty(code) || string.IsNullOrEmpty(mappingName))
                    {
                        OutputMsg(string.Format(StockAdvanceStrings.ETFTREND_TIANCHONG, index, code, mappingCode, mappingName));
                        errorCount++;
                        continue;
                    }
                    var codeKey = new ETFTrendCodeKey(code, mappingCode);
                    // Add returns false when a key equal to this one, as ETFTrendCodeKey defines
                    // equality, was already written, so only the first such row in the order above
                    // produces an element.
                    if (filterHashSet.Add(codeKey))
                    {
                        XmlElement emp = xmldoc.CreateElement("Code");
                        emp.SetAttribute("FundCode", code);
                        emp.SetAttribute("MappingCode", mappingCode);
                        emp.SetAttribute("MappingName", mappingName);
                        xmlstudents.AppendChild(emp);
                        // The document is saved after each added element, so the file on disk
                        // grows row by row; if no row passes the checks, this loop writes no file.
                        xmldoc.Save(saveFilepath);
                        successCount++;
                    }
                    else
                    {
                        OutputMsg(string.Format(StockAdvanceStrings.ETFTREND_FILTER, index, code, mappingCode, mappingName));
                        errorCount++;
                    }
                }
            }
            OutputMsg(string.Format(StockAdvanceStrings.ETFTREND_GENERATE, successCount, errorCount, saveFilepath));
        }

        private void OutputMsg(string msg)
        {
            // The timestamp runs to milliseconds; the Add is posted to the UI thread because Start
            // calls this from a pool thread.
            var log = string.Format("{0} {1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss fff"), msg);
            Execute.OnUIThread(() => LogInfos.Add(log));
        }
    }
}
