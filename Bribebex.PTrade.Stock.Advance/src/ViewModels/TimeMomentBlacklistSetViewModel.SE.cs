/*
 * Backs a dialog for editing a list of stocks blacklisted from time-moment alerts, kept as an
 * observable collection of TimeMomentBlackInfo rows. Adding one stock takes two steps. Choosing a
 * code in the input box queries the trade API and caches the confirmed stock in
 * stockCodeConfirmResponse, and the add command turns that cached result into a row. Editing the
 * text or a failed lookup clears the cache, so a stale stock cannot be added. Rows can also be
 * loaded from a CSV file through the same query, deleted by check box, and the dialog closes with
 * DialogResult set.
 */
using QUABERIX.Common.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class TimeMomentBlacklistSetViewModel : Plugin
    {
        //股票代码输入确认返回值
        InputConfirmResponse stockCodeConfirmResponse = null;

        public TimeMomentBlacklistSetViewModel()
        {
            // Created here so the commands and the select-all setter can enumerate and add to it
            // without null checks.
            TimeMomentBlackInfos = new ObservableCollection<TimeMomentBlackInfo>();
        }

        //时刻异动黑名单
        public ObservableCollection<TimeMomentBlackInfo> TimeMomentBlackInfos
        {
            get { return GetValue(() => TimeMomentBlackInfos); }
            set { SetValue(() => TimeMomentBlackInfos, value); }
        }

        //关闭时返回处理结果
        public bool? DialogResult
        {
            get { return GetValue(() => DialogResult); }
            set { SetValue(() => DialogResult, value); }
        }

        //股票列表中选中的股票
        public QuoteCode SelectedStock
        {
            get { return GetValue(() => SelectedStock); }
            set { SetValue(() => SelectedStock, value); }
        }

        //列表全选
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set
            {
                // The callback copies the header check state onto every row currently in the list.
                // Rows added afterwards keep their own IsChecked value.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    foreach (var stock in TimeMomentBlackInfos)
                    {
                        stock.IsChecked = value;
                    }
                });
            }
        }

        //股票代码输入框 文字变化监听
        public string Text
        {
            get { return GetValue(() => Text); }
            set
            {
                SetValue(() => Text, value, () =>
                {
                    // Emptying the input box drops the cached confirmation, so Add cannot reuse
                    // the previous stock.
                    if (string.IsNullOrEmpty(value))
                        ClearStockCodeResponse();
                });
            }
        }

        #region//Command

        //增加时刻异动黑名单
        public ICommand AddCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // A lookup must have succeeded first. Without a selection, or after the cache
                    // was cleared, the click is ignored silently.
                    if (stockCodeConfirmResponse == null)
                        return;

                    //如果已存在该股票则直接返回
                    if (TimeMomentBlackInfos.Select(s => s.StockCode).Contains(stockCodeConfirmResponse.StockCode))
                    {
                        // Duplicates are matched on StockCode alone, so the same code on another
                        // exchange is also rejected.
                        MessageBox.Info("该股票已存在！");
                        return;
                    }

                    var stock = new TimeMomentBlackInfo()
                    {
                        StockCode = stockCodeConfirmResponse.StockCode,
                        StockName = stockCodeConfirmResponse.StockName,
                        ExchangeType = stockCodeConfirmResponse.ExchangeType
                    };
                    this.TimeMomentBlackInfos.Add(stock);
                });
            }
        }

        //删除时刻异动黑名单
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(()=>{
                    // Unchecked rows are copied into a new collection instead of being removed in
                    // place. The list is materialised with ToList before the property is
                    // reassigned.
                    TimeMomentBlackInfos = new ObservableCollection<TimeMomentBlackInfo>(TimeMomentBlackInfos.Where(e => !e.IsChecked).ToList());
                    // Resets the header check box, since every remaining row is unchecked.
                    IsSelectedAll = false;
                });
            }
        }

        //确认时刻异动黑名单
        public ICommand OkCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Set before closing so the code that opened the dialog can tell OK (true)
                    // from Cancel (false).
                    DialogResult = true;
                    this.TryClose();
                });
            }
        }

        //取消时刻异动黑名单
        public ICommand CancelCommand
        {
            get
            {
                return new DelegateCommand(()=>{
                    DialogResult = false;
                    this.TryClose();
                });
            }
        }

        //股票代码输入框 文字变化命令
        public ICommand StockCodeTextChangedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Typing anything that differs from the selected item's ProdCode invalidates
                    // the cached lookup. For example, editing "600000" to "60000" clears it until
                    // a stock is chosen again.
                    if(SelectedStock == null || Text != SelectedStock.ProdCode)
                        ClearStockCodeResponse();
                });
            }
        }

        //股票代码输入框 选匿列表命令
        public ICommand StockCodeSelectedCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // The list item's MarketCode is converted to the exchange type that the
                    // confirm request expects.
                    var response = await GetStockCodeConfirmResponse(SelectedStock.ProdCode,
                        MarketExchangeTypeHelper.MarketCodeToExchangeType(SelectedStock.MarketCode));
                    if (response.HasError)
                    {
                        if (response.ErrorNo == 101015)
                        {
                            //应对安硕客户端——清空股票时会错误返回【101015：未找到代码表里设置有买卖权限的可交易的代码】
                            ClearStockCodeResponse();
                        }
                        else
                        {
                            MessageBox.Error(response.ErrorInfo, "错误");
                            // Clearing the text also clears the cached response through the Text
                            // setter's empty-value callback.
                            Text = string.Empty;
                        }

                        // Both error branches return focus to the stock code box for another
                        // attempt.
                        FocusedElement = FocusedElement.StockCode;
                    }
                    else
                    {
                        // Only a successful reply is cached. Add then builds its row from this
                        // object.
                        stockCodeConfirmResponse = response.Response;
                    }
                });
            }
        }

        //批量新增时刻异动黑名单
        public ICommand BatchAddCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    var dialog = new Microsoft.Win32.OpenFileDialog();
                    dialog.Filter = "*.csv|*.csv";
                    if (dialog.ShowDialog() == true)
                    {
                        this.IsIdle = false;
                        // A batch import replaces the list, and the clear happens before the file
                        // is read, so a failed import leaves the list empty. Because of this, the
                        // final Count equals the number of rows imported.
                        this.TimeMomentBlackInfos.Clear();
                        var wrongStockCount = 0;//错误代码

                        DataTable dtFromCSV = new DataTable();
                        Exception importException = null;
                        // Only the first column of each row is used.
                        if (!FileHelper.ImportCSVFile(dtFromCSV, dialog.FileName, out importException))
                        {
                            this.IsIdle = true;
                            MessageBox.Error(importException.Message, "错误");
                            return;
                        }

                        var stockHashSet = new HashSet<string>();

                        string StockCode;
                        foreach (DataRow row in dtFromCSV.Rows)
                        {
                            // Expects "code.suffix" in the first column. A suffix of "ss" in any
                            // case maps to "sh", and every other suffix maps to "sz". Cells
                            // without a dot are skipped.
                            var stockCodeWithMarket = row[0].ToString().Trim().Split('.');//带上市场编码的股票代码
                            if (stockCodeWithMarket.Length < 2)
                                continue;
                            StockCode = stockCodeWithMarket[0];//不带上市场编码的股票代码
                            //转换成上交所代码  .ss => .sh
                            var EXChangeType = string.Equals(stockCodeWithMarket[1], "ss", StringComparison.OrdinalIgnoreCase) ? "sh" : "sz";
                            // Codes are cut or left-padded to six characters. For example, "1.sz"
                            // becomes "000001" on sz, and "6000001.ss" becomes "600000" on sh.
                            if (string.IsNullOrEmpty(StockCode))//跳过空行
                                continue;
                            //对股票代码进行自动裁剪长度和补位
                            if (StockCode.Length > 6)
                                StockCode = StockCode.Substring(0, 6);
                            else if (StockCode.Length < 6)
                                StockCode = StockCode.PadLeft(6, '0');

                            int temp;

                            // Header rows and other non-numeric codes are skipped without being
                            // counted as errors.
                            if (!int.TryParse(StockCode, out temp))//非数字格式的代码，跳过（包括标题行）
                                continue;
                            // Duplicates are checked after normalisation and without the exchange.
                            // So "1.sz" followed by "000001.ss" counts the second row as wrong.
                            if (!stockHashSet.Add(StockCode))//重复股票代码计入错误并跳过
                            {
                                wrongStockCount++;
                                LogHelper.LogInfo(string.Format("股票【{0}】代码重复", StockCode));
                                StockCode = null;
                                continue;
                            }

                            //网络查询股票信息
                            var response = await GetStockCodeConfirmResponse(StockCode, EXChangeType);
                            // Rows are queried one at a time, each awaited before the next. A
                            // large file therefore takes one network round trip per code while
                            // IsIdle is false.
                            if (!response.HasError)
                            {
                                // Imported rows start checked, so a Delete right after an import
                                // removes them all.
                                var stock = new TimeMomentBlackInfo()
                                {
                                    StockCode = response.Response.StockCode,
                                    StockName = response.Response.StockName,
                                    ExchangeType = response.Response.ExchangeType,
                                    IsChecked = true
                                };
                                this.TimeMomentBlackInfos.Add(stock);
                            }
                            else
                            {
                                wrongStockCount++;
                                LogHelper.LogInfo(string.Format("股票【{0}】无法找到或无法交易", StockCode));
                            }

                            StockCode = null;
                        }

                        this.IsIdle = true;
                        // Reports added rows against skipped duplicates plus failed lookups.
                        // Non-numeric or malformed rows appear in neither count.
                        MessageBox.Info(string.Format("共新增{0}个时刻异动黑名单，{1}个未找到！", this.TimeMomentBlackInfos.Count, wrongStockCount));

                        stockHashSet = null;//释放资源
                    }
                });
            }
        }

        #endregion//Command

        #region//methods

        /// <summary>
        /// 获取股票代码确认返回值
        /// </summary>
        /// <param name="stockCode"></param>
        /// <param name="exchangeType"></param>
        /// <returns></returns>
        private async Task<Reply<InputConfirmResponse>> GetStockCodeConfirmResponse(
            string stockCode,string exchangeType = "")
        {
            // The request uses the ordinary entrust property "0"; an empty exchange type is
            // passed through unchanged.
            var requst = new InputConfirmRequest(SecuUser)
            {
                EntrustProp = "0",
                StockCode = stockCode,
                ExchangeType = exchangeType
            };
            // The reply is returned unchanged. Callers branch on HasError and read Response only
            // when it is false.
            var response = await SecuUser.Api.InputConfirm(requst);
            return response;
        }

        /// <summary>
        /// 清空股票代码返回值
        /// </summary>
        private void ClearStockCodeResponse()
        {
            // After this, AddCommand does nothing until another stock is confirmed through
            // StockCodeSelectedCommand.
            stockCodeConfirmResponse = null;
        }
    }
    #endregion//methods
}
