/*
 * Backs a dialog for editing algorithmic-trading baskets, which are named lists of stocks, each
 * with a buy or sell side and an order quantity. Baskets are loaded from per-account JSON data
 * when the dialog opens and are kept in BasketDictionary. BasketComponentInfos holds an editable
 * copy of the list for the basket in BasketInfo, and that copy is written back into the dictionary
 * when another basket is selected, a basket is added, or the dialog is saved. Stocks enter a
 * basket one at a time from the code search box, or in bulk from a CSV file whose rows are checked
 * against quote snapshots before they are kept. Baskets can be exported back to CSV in the same
 * five-column layout as the template.
 */
using CsvHelper;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using QUABERIX.Common.Models;
using Microsoft.Win32;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.WPF.Core;
using Notification = Bribebex.PBOXFAST.Infrastructure.Notification;


namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class AlgoBasketSettingViewModel : Bribebex.PTrade.Core.Plugin
    {
        /// <summary>
        /// Set to true by OnSave and to false by OnCancel just before the window closes, so the
        /// caller can tell whether the edits were accepted.
        /// </summary>
        public bool? DialogResult { get; set; }
        /// <summary>
        /// Index in BasketInfos that the view should focus; it is set after a basket is added or
        /// imported, so that basket is pointed at.
        /// </summary>
        public int FocusIndex 
        {
            get => GetValue(() => FocusIndex);
            set => SetValue(() => FocusIndex, value, () =>
            {
            });
        }
        /// <summary>
        /// Stored stock list of every basket, keyed by the AlgoBasketInfo object itself. The entry
        /// for the current basket can lag behind BasketComponentInfos until OnSelectedBasket,
        /// AlgoBasketSave or OnSave writes the copy back.
        /// </summary>
        public Dictionary<AlgoBasketInfo, List<AlgoStockInfo>> BasketDictionary { get; set; }
        /// <summary>
        /// Baskets shown in the list, in load or add order; every add and delete here changes this
        /// collection together with BasketDictionary's keys.
        /// </summary>
        public ObservableCollection<AlgoBasketInfo> BasketInfos
        {
            get => GetValue(() => BasketInfos);
            set => SetValue(() => BasketInfos, value, () =>
            {
            });
        }
        /// <summary>
        /// The basket being edited; it is null when no basket exists.
        /// </summary>
        public AlgoBasketInfo BasketInfo
        {
            get => GetValue(() => BasketInfo);
            set => SetValue(() => BasketInfo, value, () =>
            {
            });
        }
        /// <summary>
        /// Editable copy of the current basket's stocks; it is replaced by a new collection rather
        /// than refilled whenever the basket changes.
        /// </summary>
        public ObservableCollection<AlgoStockInfo> BasketComponentInfos
        {
            get => GetValue(() => BasketComponentInfos);
            set => SetValue(() => BasketComponentInfos, value, () =>
            {
            });
        }
        /// <summary>
        /// Drives the select-all box: OnAllSelectBasketItem copies it to each row, and
        /// OnDeleteBasketItem resets it to false.
        /// </summary>
        public bool IsAllSelect
        {
            get => GetValue(() => IsAllSelect);
            set => SetValue(() => IsAllSelect, value, () =>
            {
            });
        }
        /// <summary>
        /// Text of the code search box; clearing it calls AddTempStockInfo.
        /// </summary>
        public string Text
        {
            get => GetValue(() => Text);
            set => SetValue(() => Text, value, () =>
            {
                if (string.IsNullOrEmpty(value))
                {
                    AddTempStockInfo();
                }
            });
        }
        /// <summary>
        /// Quote picked from the code search; StockCodeSelectedCommand reads its code, name and
        /// Mic.
        /// </summary>
        public QuoteSnapshot SelectedStock
        {
            get => GetValue(() => SelectedStock);
            set => SetValue(() => SelectedStock, value, () =>
            {
            });
        }
        /// <summary>
        /// Side choices, filled by LoadBasketEntrustBsInfo. Imports, loading and new rows all look
        /// sides up here, so this must be filled before any of them run.
        /// </summary>
        public ObservableCollection<SmartAlgoEntrustBs> BasketEntrustBsInfos
        {
            get => GetValue(() => BasketEntrustBsInfos);
            set => SetValue(() => BasketEntrustBsInfos, value, () =>
            {
            });
        }
        /// <summary>
        /// Filter for the code search, set to a fixed value in OnOpened.
        /// </summary>
        public string CodeFilterType
        {
            get => GetValue(() => CodeFilterType);
            set => SetValue(() => CodeFilterType, value, () =>
            {
            });
        }

        /// <summary>
        /// Creates the empty collections so bindings have something to show; BasketEntrustBsInfos
        /// stays null until OnOpened runs LoadData.
        /// </summary>
        public AlgoBasketSettingViewModel()
        {
            BasketInfos = new ObservableCollection<AlgoBasketInfo>();
            BasketDictionary = new Dictionary<AlgoBasketInfo, List<AlgoStockInfo>>();
          
            BasketComponentInfos = new ObservableCollection<AlgoStockInfo>();
        }
               
        /// <summary>
        /// Loads sides and baskets first, then sets the search filter.
        /// </summary>
        public override void OnOpened()
        {
            LoadData();
            CodeFilterType = "常规A股";
        }

        public override void UpdateGroup(int groupId)
        {
            base.UpdateGroup(groupId);
        }

        /// <summary>
        /// This and each command property below build a new DelegateCommand on every read.
        /// </summary>
        public DelegateCommand<string> RightSelectedBasketCommand
        {
            get
            {
                return new DelegateCommand<string>(OnRightSelectedBasket);
            }
        }

        public DelegateCommand<AlgoBasketInfo> SelectedBasketCommand
        {
            get
            {
                return new DelegateCommand<AlgoBasketInfo>(OnSelectedBasket);
            }
        }

        public DelegateCommand StockCodeTextChangedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Skips the call when the text still equals the selected stock's code, which
                    // is the case right after a stock has been picked.
                    if (SelectedStock == null || Text != SelectedStock.ProdCode)
                    {
                        AddTempStockInfo();
                    }
                });
            }
        }
        public DelegateCommand StockCodeSelectedCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (BasketInfo == null)
                    {
                        MessageBox.Error("尚未添加篮子", "添加失败");
                        return;
                    }
                    // The exchange type derived from the venue is used for the permission check,
                    // the duplicate check and the new row.
                    string selectCodeExchangeType = GetExchangeType(SelectedStock);

                    // 判断是否有权工具
                    if (!Bribebex.PTrade.Core.CompanyService.Instance.GetCompany(this.SecuUser).IsVaildToolCode(selectCodeExchangeType))
                    {
                        MessageBox.Error("没有该工具权限", "添加失败");
                        return;
                    }

                    // 判断是否已经存在篮子中
                    if (BasketComponentInfos.Any(b => b.StockCode == SelectedStock.ProdCode && b.ExchangeType == selectCodeExchangeType))
                    {
                        MessageBox.Error("篮子中没有该股票", "添加失败");
                        return;
                    }

                    // New rows start unchecked with zero quantity and the first side in
                    // BasketEntrustBsInfos, which is buy ('1') after LoadBasketEntrustBsInfo.
                    AlgoStockInfo stockInfo = new AlgoStockInfo();
                    stockInfo.IsChecked = false;
                    stockInfo.StockCode = SelectedStock.ProdCode;
                    stockInfo.StockName = SelectedStock.Name;
                    stockInfo.ExchangeType = selectCodeExchangeType;
                    stockInfo.EntrustAmount = 0;
                    stockInfo.BasketEntrustBsInfo = BasketEntrustBsInfos[0];
                    stockInfo.EntrustBS = BasketEntrustBsInfos[0].EntrustBS;
                    BasketComponentInfos.Add(stockInfo);
                });
            }
        }
        public DelegateCommand AddBasketCommand
        {
            get
            {
                return new DelegateCommand(OnAddBasket);
            }
        }

        public DelegateCommand RenameBasketInfoCommand
        {
            get
            {
                return new DelegateCommand(OnRenameBasketInfo);
            }
        }

        public DelegateCommand ReImportBasketCommand
        {
            get
            {
                return new DelegateCommand(OnReImportBasket);
            }
        }

        public DelegateCommand DeleteBasketCommand
        {
            get
            {
                return new DelegateCommand(OnDeleteBasket);
            }
        }

        public DelegateCommand ImportBasketCommand
        {
            get
            {
                return new DelegateCommand(OnImportBasket);
            }
        }

        public DelegateCommand AllSelectBasketItemCommand
        {
            get
            {
                return new DelegateCommand(OnAllSelectBasketItem);
            }
        }

        public DelegateCommand DeleteBasketItemCommand
        {
            get
            {
                return new DelegateCommand(OnDeleteBasketItem);
            }
        }

        public DelegateCommand CancelCommand => new DelegateCommand(OnCancel);

        public DelegateCommand SaveCommand => new DelegateCommand(OnSave);

        public DelegateCommand ExportTemplteCommand => new DelegateCommand(OnExportTemplte);

        public DelegateCommand ExportBasketCommand => new DelegateCommand(OnExportBasket);

        /// <summary>
        /// Finds the first basket with the given name, marks it selected and switches to it through
        /// OnSelectedBasket; an unknown name does nothing.
        /// </summary>
        public void OnRightSelectedBasket(string BasketName)
        {
            foreach (var item in BasketInfos)
            {
                if (item.BasketName.Equals(BasketName))
                {
                    item.IsSelect = true;
                    this.OnSelectedBasket(item);
                    break;
                }
            }
        }

        /// <summary>
        /// On confirm, the entered name serves as both key and name, and AlgoBasketSave rejects it
        /// if another basket already uses that name.
        /// </summary>
        public void OnAddBasket()
        {
            AlgoBasketAddViewModel vm = new AlgoBasketAddViewModel();
            this.WindowManager.ShowDialog(vm);

            if (vm.DialogResult == true)
            {
                AlgoBasketInfo basket = new AlgoBasketInfo()
                {
                    BasketKey = vm.BasketName,
                    BasketName = vm.BasketName,
                    ReMark = vm.ReMark
                };
                AlgoBasketSave(basket);
            }
        }

        /// <summary>
        /// Removes the current basket from both BasketDictionary and BasketInfos, then falls back
        /// to the first remaining basket and shows a copy of its list; with none left, BasketInfo
        /// becomes null.
        /// </summary>
        public void OnDeleteBasket()
        {
            if (BasketInfos.Count == 0)
            {
                return;
            }
            BasketComponentInfos.Clear();
            BasketDictionary.Remove(BasketInfo);
            BasketInfos.Remove(BasketInfo);
            if (BasketInfos.Count > 0)
            {
                BasketInfo = BasketInfos[0];
                BasketComponentInfos = new ObservableCollection<AlgoStockInfo>(BasketDictionary[BasketInfo]);
            }
            else
            {
                BasketInfo = null;
            }
        }

        /// <summary>
        /// Opens the add dialog prefilled from the current basket. The result is built with
        /// vm.BasketName passed twice plus the remark, and flagged IsRename so AlgoBasketSave
        /// updates the current basket in place instead of adding a new one.
        /// </summary>
        public void OnRenameBasketInfo()
        {
            AlgoBasketAddViewModel vm = new AlgoBasketAddViewModel();
            vm.BasketKey = BasketInfo.BasketKey;
            vm.BasketName = BasketInfo.BasketName;
            vm.ReMark = BasketInfo.ReMark;
            vm.IsRename = true;
            this.WindowManager.ShowDialog(vm);
            if (vm.DialogResult == true)
            {
                AlgoBasketInfo basket = new AlgoBasketInfo(vm.BasketName, vm.BasketName, vm.ReMark);
                basket.IsRename = vm.IsRename;
                AlgoBasketSave(basket);
            }
        }

        /// <summary>
        /// Replaces the stocks of the current basket with rows from a CSV file and creates no
        /// basket. Rows are read by column position: 0 code, 1 name, 2 exchange type, 3 side, 4
        /// quantity.
        /// </summary>
        public void OnReImportBasket()
        {               
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "CSV格式|*.csv";
            if (openFileDialog.ShowDialog() == true)
            {
                List<QuoteCode> quoteCodeList = new List<QuoteCode>();
                DataTable dataTable = ImportCSVFile(openFileDialog.FileName);
                if (dataTable == null)
                {
                    return;
                }
                string[] names = openFileDialog.FileName.Split('\\');
                string newBasketName = names[names.Length - 1].Substring(0, names[names.Length - 1].Length - 4);
                
                var basketComponents = new List<AlgoStockInfo>();
                var codeKeys = new HashSet<string>();
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    try
                    {
                        // Codes are left-padded with zeros, to 5 characters for SZ or BJ and to 6
                        // otherwise; for example "570" becomes "00570" on SZ and "000570" on SH.
                        var marketCode = dataTable.Rows[i][2].ToString();
                        var prodCode = marketCode == StockExchangeType.SZ || marketCode == StockExchangeType.BJ ? dataTable.Rows[i][0].ToString().PadLeft(5, '0') : dataTable.Rows[i][0].ToString().PadLeft(6, '0');
                        // HashSet.Add returns false for a repeated code and exchange pair, so a
                        // later duplicate row is skipped silently and is not counted as a failure.
                        if (codeKeys.Add( $"{prodCode}_{marketCode}"))
                        {
                            AlgoStockInfo stockInfo = new AlgoStockInfo();
                            QuoteCode quoteCode = new QuoteCode()
                            {
                                ProdCode = prodCode,
                                MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(marketCode)
                            };
                            quoteCodeList.Add(quoteCode);
                            stockInfo.StockCode = prodCode;
                            stockInfo.ExchangeType = marketCode;
                            stockInfo.StockName = dataTable.Rows[i][1].ToString();
                            // Only the first character of the side column is matched against '1'
                            // or '2'. Any other value leaves BasketEntrustBsInfo null, and the
                            // next line then throws, which is caught as a format error.
                            stockInfo.BasketEntrustBsInfo = BasketEntrustBsInfos.FirstOrDefault(a => a.EntrustBS == dataTable.Rows[i][3].ToString()[0]);
                            stockInfo.EntrustBS = stockInfo.BasketEntrustBsInfo.EntrustBS;
                            // A quantity that is not an integer throws here and ends in the catch
                            // below.
                            stockInfo.EntrustAmount = int.Parse(dataTable.Rows[i][4].ToString());
                            basketComponents.Add(stockInfo);
                        }
                    }
                    catch
                    {
                        // One bad row aborts the whole import and leaves the basket unchanged,
                        // including rows already parsed before it.
                        MessageBox.Error("数据格式错误", "格式错误");
                        return;
                    }
                }
                int succeedCount = 0;
                List<AlgoStockInfo> stockCodeList = new List<AlgoStockInfo>();                
                // The callback keeps only rows whose code has a snapshot in a market accepted by
                // IsAShareAOrWs; every other parsed row counts as failed. Snapshots are matched by
                // code alone.
                QuoteHelper.GetSnapshotList(quoteCodeList, snapshotList =>
                {
                    foreach (var item in basketComponents)
                    {
                        QuoteSnapshot quoteSnapshot = snapshotList.FirstOrDefault(a => a.ProdCode == item.StockCode);
                        if (quoteSnapshot != null && IsAShareAOrWs(quoteSnapshot))
                        {
                            stockCodeList.Add(item);
                            succeedCount += 1;
                        }
                    }
                });

                // An empty list is replaced without asking; otherwise the user must confirm, and
                // No leaves the list as it was. The result lives only in BasketComponentInfos
                // until it is written back.
                if (BasketComponentInfos.Count == 0)
                {
                    BasketComponentInfos = new ObservableCollection<AlgoStockInfo>(stockCodeList);
                }
                else
                {
                    var result = MessageBox.Show("覆盖证券列表", "确认", MessageBoxButton.YesNo);
                    switch (result)
                    {
                        case MessageBoxResult.Yes:
                            BasketComponentInfos = new ObservableCollection<AlgoStockInfo>(stockCodeList);
                            // For example, 10 parsed rows with 8 accepted give a message reporting
                            // 8 succeeded and 2 failed.
                            if (succeedCount != basketComponents.Count)
                            {
                                int failCount = basketComponents.Count - succeedCount;
                                MessageBox.Info($"导入成功：{succeedCount}条，失败：{failCount}条", "篮子操作");
                            }
                            return;
                        case MessageBoxResult.No:
                            return;
                    }
                }
              
                // Reached only when the list was empty before the import.
                if (succeedCount != basketComponents.Count)
                {
                    int failCount = basketComponents.Count - succeedCount;
                    MessageBox.Info($"导入成功：{succeedCount}条，失败：{failCount}条", "篮子操作");
                }

            }
        }

        /// <summary>
        /// Reads a CSV file with the same column layout as OnReImportBasket, into a basket named
        /// after the file. The basket is either new or, after confirmation, one that already has
        /// that name, and it becomes the selected basket.
        /// </summary>
        public void OnImportBasket()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "CSV格式|*.csv";
            if (openFileDialog.ShowDialog() == true)
            {
                List<QuoteCode> quoteCodeList = new List<QuoteCode>();
                DataTable dataTable = ImportCSVFile(openFileDialog.FileName);
                if(dataTable==null)
                {
                    return;
                }
                // Takes the part after the last backslash and drops its last four characters, so a
                // path ending in \b1.csv yields "b1".
                string[] names = openFileDialog.FileName.Split('\\');
                string newBasketName = names[names.Length - 1].Substring(0, names[names.Length - 1].Length - 4);
                AlgoBasketInfo newBasket = new AlgoBasketInfo();
                newBasket.BasketName = newBasketName;
                newBasket.BasketKey = newBasketName;
                var basketComponents = new List<AlgoStockInfo>();
                var codeKeys = new HashSet<string>();
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    try
                    {
                        // marketCode+prdcode兼容
                        var marketCode = dataTable.Rows[i][2].ToString();
                        var prodCode = marketCode == StockExchangeType.SZ || marketCode == StockExchangeType.BJ ? dataTable.Rows[i][0].ToString().PadLeft(5, '0') : dataTable.Rows[i][0].ToString().PadLeft(6, '0');
                        if (codeKeys.Add($"{prodCode}_{marketCode}"))
                        {
                            AlgoStockInfo stockInfo = new AlgoStockInfo();
                            QuoteCode quoteCode = new QuoteCode()
                            {
                                ProdCode = prodCode,
                                MarketCode = MarketExchangeTypeHelper.ExchangeTypeToMarketCode(marketCode)
                            };
                            quoteCodeList.Add(quoteCode);
                            stockInfo.StockCode = prodCode;
                            stockInfo.ExchangeType = marketCode;
                            stockInfo.StockName = dataTable.Rows[i][1].ToString();

                            // char.Parse needs exactly one character after trimming, so "1" passes
                            // while an empty field or "12" throws and ends in the format-error
                            // path.
                            char entrustBs = char.Parse(dataTable.Rows[i][3].ToString().Trim());

                            // A side with no match, such as '3', gives null, and the next line
                            // then throws into the catch.
                            stockInfo.BasketEntrustBsInfo = BasketEntrustBsInfos.FirstOrDefault(a => a.EntrustBS == entrustBs);
                            stockInfo.EntrustBS = stockInfo.BasketEntrustBsInfo.EntrustBS;
                            stockInfo.EntrustAmount = int.Parse(dataTable.Rows[i][4].ToString());
                            basketComponents.Add(stockInfo);
                        }
                    }
                    catch
                    {
                        MessageBox.Error("数据格式错误", "格式错误");
                        return;
                    }
                }
                int succeedCount = 0;
                List<AlgoStockInfo> stockCodeList = new List<AlgoStockInfo>();
                QuoteHelper.GetSnapshotList(quoteCodeList, snapshotList =>
                {
                    foreach (var item in basketComponents)
                    {
                        QuoteSnapshot quoteSnapshot = snapshotList.FirstOrDefault(a => a.ProdCode == item.StockCode);
                        if (quoteSnapshot != null && IsAShareAOrWs(quoteSnapshot))
                        {
                            stockCodeList.Add(item);
                            succeedCount += 1;
                        }
                    }
                });
                // On Yes, OnSelectedBasket first saves the previous basket's edits and switches to
                // the matching basket. Its stored and displayed lists are then both replaced by
                // the imported rows.
                foreach (var basket in BasketInfos)
                {
                    if (basket.BasketName.Equals(newBasket.BasketName))
                    {
                        var result = MessageBox.Show("篮子已存在，是否覆盖已存在的篮子", "确认", MessageBoxButton.YesNo);
                        switch (result)
                        {
                            case MessageBoxResult.Yes:
                                OnSelectedBasket(basket);
                                BasketDictionary[basket] = stockCodeList;
                                BasketComponentInfos = new ObservableCollection<AlgoStockInfo>(stockCodeList);
                                FocusIndex = BasketInfos.IndexOf(basket);
                                if (succeedCount != basketComponents.Count)
                                {
                                    int failCount = basketComponents.Count - succeedCount;
                                    MessageBox.Info($"导入成功：{succeedCount}条，失败：{failCount}条", "篮子操作");
                                }
                                return;
                            case MessageBoxResult.No:
                                return;
                        }
                    }
                }
                // The new basket goes into both collections and is then selected, which writes
                // back the previous basket's edits. FocusIndex then points at the last entry.
                BasketDictionary.Add(newBasket, stockCodeList);
                BasketInfos.Add(newBasket);

                OnSelectedBasket(newBasket);
                FocusIndex = BasketInfos.Count - 1;

                if (succeedCount != basketComponents.Count)
                {
                    int failCount = basketComponents.Count - succeedCount;
                    MessageBox.Info($"导入成功：{succeedCount}条，失败：{failCount}条", "篮子操作");
                }

            }
        }

        /// <summary>
        /// Copies the current select-all state onto every row of the shown basket.
        /// </summary>
        public void OnAllSelectBasketItem()
        {
            foreach (var item in BasketComponentInfos)
            {
                item.IsChecked = IsAllSelect;
            }
        }

        public void OnDeleteBasketItem()
        {

            // After a removal at i, i is stepped back so the row that moved into slot i is checked
            // next. For example, with A and B checked and C not, A is removed at 0, then B at 0,
            // and C stays.
            for (int i = 0; i < BasketComponentInfos.Count; i++)
            {
                if (BasketComponentInfos[i].IsChecked)
                {
                    BasketComponentInfos.Remove(BasketComponentInfos[i]);
                    i--;
                }
            }
            IsAllSelect = false;
        }

        /// <summary>
        /// Nothing is written back to BasketDictionary here, so unsaved edits to the current
        /// basket's list are not kept in it.
        /// </summary>
        public void OnCancel()
        {
            this.DialogResult = false;
            this.TryClose();
        }

        /// <summary>
        /// Writes the shown list back so BasketDictionary holds every edit when the dialog closes
        /// with a true result.
        /// </summary>
        public void OnSave()
        {
            if (BasketInfo != null)
            {
                BasketDictionary[BasketInfo] = BasketComponentInfos.ToList();
            }

            this.DialogResult = true;
            this.TryClose();
        }

        /// <summary>
        /// A null argument is ignored. On the first selection the chosen basket is just loaded;
        /// otherwise the current edits are stored first and a fresh copy of the chosen basket's
        /// list is shown. The dictionary indexer throws if the chosen basket is not a key.
        /// </summary>
        public void OnSelectedBasket(AlgoBasketInfo basketInfo)
        {

            if (basketInfo == null)
            {
                return;
            }
            if (BasketInfo == null)
            {
                BasketInfo = basketInfo;
                BasketComponentInfos = new ObservableCollection<AlgoStockInfo>(BasketDictionary[BasketInfo]);
                return;
            }
            // Writes back only if the current basket is still a key in the dictionary.
            if (BasketDictionary.Keys.Contains(BasketInfo))
            {
                BasketDictionary[BasketInfo] = BasketComponentInfos.ToList();
            }
            BasketInfo = basketInfo;
            BasketComponentInfos = new ObservableCollection<AlgoStockInfo>(BasketDictionary[BasketInfo]);
        }
       
        /// <summary>
        /// Writes a template holding one sample row, in the same column order that the imports read
        /// by position.
        /// </summary>
        public void OnExportTemplte()
        {
            //创建一个DataTable记录篮子模板

            var dataTable = new DataTable();
            dataTable.Columns.Add("证券代码", Type.GetType("System.String"));
            dataTable.Columns.Add("证券名称", Type.GetType("System.String"));
            dataTable.Columns.Add("证券市场代码", Type.GetType("System.String"));
            dataTable.Columns.Add("买卖", Type.GetType("System.Int32"));
            dataTable.Columns.Add("委托量（股）", Type.GetType("System.Int32"));
            dataTable.Rows.Add(new object[]{ "600570", "nornelia", "SH", 1, 0 });

            Exception exception = null;
            // A failure that comes with no exception shows no message.
            if (FileHelper.ExportCSVFile(dataTable, "篮子模板", out exception,false,true))
            {
                Bribebex.PBOXFAST.Infrastructure.Notification.Success("导出成功");
            }
            else
            {
                if (exception != null)
                {
                    Notification.Error($"导出CSV失败：{exception.Message}");
                }
            }
        }

        /// <summary>
        /// Refuses an empty basket, and any basket with a row lacking a side, before writing a file
        /// named after the current basket.
        /// </summary>
        public void OnExportBasket()
        {
            if (BasketComponentInfos.Count < 1)
            {
                Notification.Error("篮子中没有可导出证券");
                return;
            }
            //创建一个DataTable记录篮子模板
            var dataTable = new DataTable();
            dataTable.Columns.Add("证券代码", Type.GetType("System.String"));
            dataTable.Columns.Add("证券名称", Type.GetType("System.String"));
            dataTable.Columns.Add("证券市场代码", Type.GetType("System.String"));
            dataTable.Columns.Add("买卖", Type.GetType("System.Int32"));
            dataTable.Columns.Add("委托量（股）", Type.GetType("System.Int32"));

            Exception exception=null;
            if (BasketComponentInfos.Any(a => a.BasketEntrustBsInfo == null))
            {
                Notification.Error("篮子中存在买卖方向无效的证券");
                return;
            }
            foreach (var item in BasketComponentInfos)
            {
                // Every row has a side here. The side character is written as its digit value.
                dataTable.Rows.Add(new object[] { item.StockCode, item.StockName, item.ExchangeType,item.BasketEntrustBsInfo.EntrustBS - '0', item.EntrustAmount });
            }
            if (FileHelper.ExportCSVFile(dataTable, BasketInfo.BasketName, out exception, false, true))
            {
                Bribebex.PBOXFAST.Infrastructure.Notification.Success("导出成功");

            }
            else
            {
                if (exception != null)
                {
                    Notification.Error($"导出CSV失败：{exception.Message}");
                }
            }
        }

        /// <summary>
        /// Sides must load first, because LoadAlgoBasket relinks each stored stock's side to these
        /// instances.
        /// </summary>
        void LoadData()
        {
            LoadBasketEntrustBsInfo();
            LoadAlgoBasket();
        }

        /// <summary>
        /// Buy '1' comes first, so index 0 is the default side for new rows.
        /// </summary>
        void LoadBasketEntrustBsInfo()
        {
            var list = new List<SmartAlgoEntrustBs>()
            {
                new SmartAlgoEntrustBs()
                {
                    EntrustBS='1',
                    Description="买入"
                },
                new SmartAlgoEntrustBs()
                {
                    EntrustBS='2',
                    Description="卖出"
                }
            };
            this.BasketEntrustBsInfos = new ObservableCollection<SmartAlgoEntrustBs>(list);
        }

        void LoadAlgoBasket()
        {
            // Group 201 and group 202 read the files their scheme order saves for each fund account;
            // the integrated order names no group and reads its own.
            string fileName = $"Algo/AlgoBasket_{this.SecuUser.FundAccount}";
            if (this.GroupId == 201)
            {
                fileName = string.Format("AlgoBasketStockList_Advance_{0}", this.SecuUser.FundAccount);
            }
            if (this.GroupId == 202)
            {
                fileName = string.Format("AlgoBasketStockList_Original_{0}", this.SecuUser.FundAccount);
            }

            // Missing data yields null and leaves the dialog with no baskets.
            var basketDic = DataHelper.LoadUserToolJsonData<Dictionary<AlgoBasketInfo, List<AlgoStockInfo>>>(fileName);
            if (basketDic != null)
            {
                foreach (var item in basketDic)
                {
                    BasketDictionary.Add(item.Key, item.Value);
                }
            }

            if (BasketDictionary.Count > 0)
            {
                foreach (var item in BasketDictionary)
                {
                    BasketInfos.Add(item.Key);
                    item.Value.ForEach(i =>
                    {
                        // Swaps each deserialized side for the instance in BasketEntrustBsInfos
                        // with the same EntrustBS; a missing or unknown side becomes null, which
                        // OnExportBasket refuses.
                        i.BasketEntrustBsInfo = this.BasketEntrustBsInfos.FirstOrDefault(a => a.EntrustBS == i.BasketEntrustBsInfo?.EntrustBS);
                    });
                }
                // The first basket in dictionary enumeration order becomes current.
                BasketInfo = BasketInfos[0];
                BasketComponentInfos = new ObservableCollection<AlgoStockInfo>(BasketDictionary[BasketInfo]);
            }

        }

        /// <summary>
        /// Applies a rename or an add; changes to bound collections and the current basket run
        /// through Execute.OnUIThread.
        /// </summary>
        void AlgoBasketSave(AlgoBasketInfo basket)
        {
            if (basket.IsRename)
            {
                basket.IsRename = false;
                foreach (var item in BasketInfos)
                {
                    // Compares against every basket except the current one, so keeping the same
                    // name passes.
                    if(item!=this.BasketInfo&& basket.BasketName.Equals(item.BasketName))
                    {
                        MessageBox.Error("篮子名称已存在","重命名失败");
                        return;
                    }
                }
                Execute.OnUIThread(() =>
                {
                    this.BasketInfo.BasketName = basket.BasketName;
                    this.BasketInfo.BasketKey = basket.BasketKey;
                    this.BasketInfo.ReMark = basket.ReMark;
                });
            }
            else
            {
                // The first basket becomes current with an empty list, so there are no edits to
                // write back.
                if (BasketInfos.Count == 0)
                {
                    Execute.OnUIThread(() =>
                    {
                        this.BasketInfo = basket;
                        BasketComponentInfos = new ObservableCollection<AlgoStockInfo>();
                        this.BasketDictionary.Add(basket, BasketComponentInfos.ToList());
                        this.BasketInfos.Add(basket);
                    });
                }
                else
                {
                    foreach (var item in BasketInfos)
                    {
                        if (item.BasketName.Equals(basket.BasketName))
                        {
                            MessageBox.Error("篮子名称已存在", "添加失败");
                            return;
                        }
                    }
                    Execute.OnUIThread(() =>
                    {
                        // Stores the previous basket's edits before BasketComponentInfos is
                        // replaced.
                        this.BasketDictionary[BasketInfo] = BasketComponentInfos.ToList();
                        this.BasketInfo = basket;
                        BasketComponentInfos = new ObservableCollection<AlgoStockInfo>();
                        this.BasketInfos.Add(basket);
                        // The dictionary receives its own empty list, not the shown collection, so
                        // later edits reach it only when written back.
                        this.BasketDictionary.Add(basket, BasketComponentInfos.ToList());
                        this.FocusIndex = BasketInfos.Count - 1;
                    });
                }
            }

        }

        void AddTempStockInfo()
        {
        }

        /// <summary>
        /// Treats the first line as column names; each later line is split on every comma, and its
        /// first columnCount fields fill a row, with extra fields ignored. Returns null after
        /// showing an error when the file cannot be opened or a line is short, and both importers
        /// stop on null.
        /// </summary>
        public DataTable ImportCSVFile(string filePath)
        {
            DataTable dataTable = new DataTable();
            FileStream fileStream;
            StreamReader streamReader;          
            try
            {
                fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                streamReader = new StreamReader(fileStream, Encoding.Default);
            }
            catch
            {
                MessageBox.Error("File not opened", "import error");
                return null;
            }
            string strLine = "";
            string[] aryLine = null;
            string[] tableHead = null;
            int columnCount = 0;
            bool isFirst = true;
            try
            {
                while ((strLine = streamReader.ReadLine()) != null)
                {
                    if (isFirst)
                    {
                        tableHead = strLine.Split(',');
                        isFirst = false;
                        columnCount = tableHead.Length;
                        for (int i = 0; i < columnCount; i++)
                        {
                            DataColumn dataColumn = new DataColumn(tableHead[i]);
                            dataTable.Columns.Add(dataColumn);
                        }
                    }
                    else
                    {
                        // For example, header "a,b,c" with line "1,2" has no third field, so the
                        // row fill throws and the import ends in the error path.
                        aryLine = strLine.Split(',');
                        DataRow dataRow = dataTable.NewRow();
                        for (int i = 0; i < columnCount; i++)
                        {
                            dataRow[i] = aryLine[i];
                        }
                        dataTable.Rows.Add(dataRow);
                    }
                }
            }
            catch
            {
                streamReader.Close();
                fileStream.Close();
                MessageBox.Error("数据格式错误", "格式错误");
                return null;
            }
            streamReader.Close();
            fileStream.Close();

            return dataTable;
        }
        /// <summary>
        /// 获取交易所代码
        /// </summary>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        string GetExchangeType(QuoteSnapshot snapshot)
        {
            // Any venue other than XSHG, XSHE or BJSE falls back to ZZHY.
            string exchangeType = StockExchangeType.ZZHY;
            // Reads the venue from SelectedStock; for example XSHE maps to SZ.
            if (SelectedStock.Mic.Equals("XSHG"))
            {
                exchangeType = StockExchangeType.SH;
            }
            else if (SelectedStock.Mic.Equals("XSHE"))
            {
                exchangeType = StockExchangeType.SZ;
            }
            else if (SelectedStock.Mic.Equals("BJSE"))
            {
                exchangeType = StockExchangeType.BJ;
            }
            return exchangeType;
        }
        /// <summary>
        /// 判断是否是A股或者WS
        /// </summary>
        /// <param name="snapshot"></param>
        /// <returns></returns>
        bool IsAShareAOrWs(QuoteSnapshot snapshot)
        {
            // Accepts the market codes XSHG, XSHE, BJSE, BJ and WS; any other value returns false,
            // which makes that row a failed import.
            bool isAShareAOrWs = false;
            if (snapshot.MarketCode == "XSHG" || snapshot.MarketCode == "XSHE")
            {
                isAShareAOrWs = true;
            }
            else if (snapshot.MarketCode == "BJSE")
            {
                isAShareAOrWs = true;
            }
            else if (snapshot.MarketCode == "BJ")
            {
                isAShareAOrWs = true;
            }
            else if (snapshot.MarketCode == "WS")
            {
                isAShareAOrWs = true;
            }
            return isAShareAOrWs;
        }
    }
}
