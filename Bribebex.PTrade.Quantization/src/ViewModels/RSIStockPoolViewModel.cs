/*
 * Keeps a pool of stocks for an RSI strategy panel, shows live price data for each row and keeps
 * the strategy in step through event-aggregator messages. The strategy sends the pool as an
 * "InitInfo" message of comma-separated "code.mic" pairs, which OnOpened parses into
 * StockPoolSource. Add, delete and paste edits are sent back as "ModifyInfo" in the same format by
 * ModifyStockPool. After a change to the pool, GetStockDatas replaces the quote subscription, and
 * QuoteBase_OnPublished writes pushed snapshots into the matching rows. Edits are refused until an
 * InitInfo message has arrived and UpdateParam has switched off manual mode, and copy and paste
 * pass rows through QuantizationStatic.listRSIStockData.
 */
#region using
using QUABERIX.Common.Models;
using QUABERIX.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Windows.Input;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Quantization.Models;
using Bribebex.WPF.Core;
using Bribebex.PTrade.Quantization.Views;
using System.ComponentModel.Composition;
#endregion
namespace Bribebex.PTrade.Quantization.ViewModels
{
    /// <summary>
    /// Exported as a non-shared plugin, so each opened panel gets its own instance with its own
    /// pool, subscription and flags.
    /// </summary>
    [Export("RSIStockPoolViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RSIStockPoolViewModel : Plugin
    {
        /// <summary>
        /// 股票池中的quote集合
        /// </summary>
        private List<QuoteCode> quoteList;
        /// <summary>
        /// 刷新状态两种状态：手动/自动,默认值是手动
        /// </summary>
        private bool isUpdateManual;
        /// <summary>
        /// 是否已在交易面板选择股票
        /// </summary>
        private bool isHaveQuoteCode;

        /// <summary>
        /// Sets up an empty pool and starts in manual mode, so the Add, Delete and Paste commands
        /// stay blocked until UpdateParam receives false.
        /// </summary>
        public RSIStockPoolViewModel()
        {
            // Created here so commands and the quote handler never meet a null collection before
            // the first InitInfo message replaces it.
            StockPoolSource = new ObservableCollection<RSIStockData>();
            // Holds the codes of the current snapshot subscription, so GetStockDatas can cancel
            // exactly that set before it subscribes again.
            quoteList = new List<QuoteCode>();
            isUpdateManual = true;
        }

        /// <summary>
        /// 股票池中选择的股票代码
        /// </summary>
        public QuoteCode QuoteCode
        {
            get { return GetValue(() => QuoteCode); }
            set { SetValue(() => QuoteCode, value); }
        }

        /// <summary>
        /// 股票代码
        /// </summary>
        public string StockCode
        {
            get { return GetValue(() => StockCode); }
            set { SetValue(() => StockCode, value); }
        }

        /// <summary>
        /// 提示语
        /// </summary>
        public string InfoPrompt
        {
            get { return GetValue(() => InfoPrompt); }
            set { SetValue(() => InfoPrompt, value); }
        }

        /// <summary>
        /// 股票池数据集合
        /// </summary>
        public ObservableCollection<RSIStockData> StockPoolSource
        {
            get { return GetValue(() => StockPoolSource); }
            set { SetValue(() => StockPoolSource, value); }
        }

        /// <summary>
        /// 全选状态
        /// </summary>
        public bool IsSelectedAll
        {
            get { return GetValue(() => IsSelectedAll); }
            set { SetValue(() => IsSelectedAll, value); }
        }

        /// <summary>
        /// 股票池中当前选中行的对象
        /// </summary>
        public RSIStockData StockPoolInfo
        {
            get { return GetValue(() => StockPoolInfo); }
            set { SetValue(() => StockPoolInfo, value); }
        }

        /// <summary>
        /// 上一次选中的行信息
        /// </summary>
        public RSIStockData MyOldSelectInfo
        {
            get { return GetValue(() => MyOldSelectInfo); }
            set { SetValue(() => MyOldSelectInfo, value); }
        }

        /// <summary>
        /// 添加股票池
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                // Each read of the property builds a new command. The checks run in order: a stock
                // must be chosen in the trading panel, automatic mode must be on, the chosen quote
                // must match the typed code, and the stock must not already be in the pool.
                return new DelegateCommand(() =>
                {
                    if (!isHaveQuoteCode)
                    {
                        MessageBox.Error("请先在交易面板选择股票才能添加!");
                        return;
                    }
                    if (isUpdateManual)
                    {
                        MessageBox.Error("股池评估状态请设置为自动更新!");
                        return;
                    }
                    // Compares ProdCode only, so the typed StockCode must equal the code of the
                    // quote chosen in the trading panel. A null QuoteCode stops here, which
                    // IsExist depends on.
                    if (QuoteCode == null || QuoteCode.ProdCode != StockCode)
                    {
                        MessageBox.Error("添加的股票代码与交易面板不一致,请重新选择一次!");
                        return;
                    }
                    // Duplicates are judged on both code and market, so the same code under a
                    // different Mic counts as a new row.
                    var obj = StockPoolSource.FirstOrDefault(p => IsExist(p));
                    if (obj != null)
                    {
                        MessageBox.Error("已存在,请重新填写");
                        return;
                    }
                    // The name starts empty and is filled in from the first snapshot that arrives
                    // for this code and market.
                    var stock = new RSIStockData
                    {
                        StockCode = QuoteCode.ProdCode,
                        StockMic = QuoteCode.Mic,
                        StockName = "",
                        IsChecked = false
                    };
                    StockPoolSource.Add(stock);
                    // Resubscribes for the whole pool, including the new row, and then publishes
                    // the updated pool to the strategy.
                    GetStockDatas();
                    ModifyStockPool();
                });
            }
        }

        /// <summary>
        /// 删除股票池
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (isUpdateManual)
                    {
                        MessageBox.Error("股池评估状态请设置为自动更新!");
                        return;
                    }
                    if (MessageBox.Confirm("是否删除选中条目?", "提示") == MessageBoxResult.No)
                    {
                        return;
                    }
                    // Walks from the end so that removing a row does not shift the rows still to
                    // be visited. With checked rows at indexes 1 and 2, index 2 is removed first
                    // and index 1 still points at the right row.
                    for (int i = StockPoolSource.Count - 1; i >= 0; i--)
                    {
                        if (StockPoolSource[i].IsChecked)
                        {
                            StockPoolSource.Remove(StockPoolSource[i]);
                        }
                    }
                    // Runs even when no row was checked, so the subscription is rebuilt and the
                    // unchanged pool is published again.
                    GetStockDatas();
                    ModifyStockPool();
                });
            }
        }

        /// <summary>
        /// 复制cell数据
        /// </summary>
        public ICommand CopyCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    // Stores the checked rows in a static list so that a Paste in this or another
                    // pool panel can read them. With no checked row, the static list becomes empty
                    // and Paste does nothing.
                    var listCheckData = StockPoolSource?.Where(p => p.IsChecked).ToList();
                    QuantizationStatic.listRSIStockData = listCheckData;
                });
            }
        }

        /// <summary>
        /// 粘贴新复制的条目
        /// </summary>
        public ICommand PasteCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (!isHaveQuoteCode)
                    {
                        MessageBox.Error("请先在交易面板选择股票才能添加!");
                        return;
                    }
                    if (isUpdateManual)
                    {
                        MessageBox.Error("股池评估状态请设置为自动更新!");
                        return;
                    }
                    if (QuantizationStatic.listRSIStockData != null && QuantizationStatic.listRSIStockData.Count > 0)
                    {
                        var listTemp = StockPoolSource.ToList();
                        // Keeps only copied rows whose code and market pair is not already in the
                        // pool. Pasting rows copied from the same pool therefore adds nothing,
                        // although the subscription is still rebuilt and the pool published.
                        var newData = QuantizationStatic.listRSIStockData.Where(s1 => !listTemp.Exists(s2 => s1.StockCode == s2.StockCode && s1.StockMic == s2.StockMic)).ToList();
                        if (newData != null)
                        {
                            listTemp.AddRange(newData);
                            // GetStockDatas is called here so that pasted rows are subscribed
                            // for quotes straight away.
                            StockPoolSource = new ObservableCollection<RSIStockData>(listTemp);
                            GetStockDatas();
                            ModifyStockPool();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Cell选中执行(选中行数据发生改变时候触发)
        /// </summary>
        public DelegateCommand StockCodeSelectedCommand
        {
            get
            {
                // Republishes the selected quote as a PositionDoubleClickMessage with EntrustBS
                // '1', using a fresh QuoteCode built from its code and Mic. When no quote is
                // selected, nothing is sent.
                return new DelegateCommand(() =>
                {
                    if (QuoteCode != null)
                    {
                        EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Publish(new PositionDoubleClickMessage
                        {
                            GroupId = GroupId,
                            QuoteCode = new QuoteCode(QuoteCode.ProdCode, QuoteCode.Mic),
                            EntrustBS = '1'
                        });
                    }
                });
            }
        }

        /// <summary>
        /// 单行选中执行事件
        /// </summary>
        public ICommand IsCheckedCommand
        {
            get
            {
                // Keeps the select-all box in step with the rows. Unchecking any row clears it,
                // and checking a row sets it only when every row is now checked. With three rows
                // of which two are checked, it stays false.
                return new DelegateCommand<bool>(a =>
                {
                    if (!a && IsSelectedAll != a)
                    {
                        IsSelectedAll = a;
                    }
                    else if (a && IsSelectedAll != a)
                    {
                        foreach (var s in StockPoolSource)
                        {
                            if (!s.IsChecked)
                            {
                                // One unchecked row is enough to leave IsSelectedAll unchanged, so
                                // the loop stops at the first one.
                                return;
                            }
                        }
                        IsSelectedAll = a;
                    }
                });
            }
        }

        /// <summary>
        /// 全选执行事件
        /// </summary>
        public ICommand IsAllCheckedCommand
        {
            get
            {
                // Applies the select-all value to every row. IsSelectedAll itself is not changed
                // here.
                return new DelegateCommand<bool>(a =>
                {
                    foreach (RSIStockData s in StockPoolSource)
                    {
                        s.IsChecked = a;
                    }
                });
            }
        }

        /// <summary>
        /// 单行左键选中执行
        /// </summary>
        public ICommand RowLeftButtonClickCommand
        {
            get
            {
                return new DelegateCommand<RSIStockData>(a =>
                {
                    // A click on no row does nothing. Otherwise a market-only refresh for that
                    // row's code and market is published to the panel's group.
                    if (a == null) return;
                    {
                        var msg = new H5QuoteCodeMessage
                        {
                            GroupId = GroupId,
                            QuoteCode = new QuoteCode(a.StockCode, a.StockMic),
                            IsOnlyRefreshMarket = true
                        };
                        EventAggregator.GetEvent<PubSubEvent<H5QuoteCodeMessage>>().Publish(msg);
                    }
                });
            }
        }

        /// <summary>
        /// 单行鼠标双击执行事件
        /// </summary>
        public ICommand RowDoubleClickCommand
        {
            get
            {
                // Publishes two messages for the clicked row: a PositionDoubleClickMessage for the
                // trading panel and an RSIStrategyMessage with Action "SwitchStock".
                return new DelegateCommand<RSIStockData>(a =>
                {
                    if (a == null) return;
                    {
                        //更新交易面板股票代码
                        var quoteCode = "";
                        quoteCode = a.StockCode;
                        // Mic "1" gives the ".SH" suffix and any other value gives ".SZ". Code
                        // "600000" with Mic "1" and name "A" yields "600000.SHA".
                        if (a.StockMic == "1")
                        {
                            quoteCode += ".SH";
                        }
                        else
                        {
                            quoteCode += ".SZ";
                        }
                        quoteCode += a.StockName;
                        EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Publish(new PositionDoubleClickMessage
                        {
                            GroupId = GroupId,
                            QuoteCode = new QuoteCode(a.StockCode, a.StockMic)
                        });

                        var message = new RSIStrategyMessage
                        {
                            Action = "SwitchStock",
                            Message = quoteCode
                        };
                        EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Publish(message);
                    }
                });
            }
        }

        #region 重写方法
        /// <summary>
        /// 界面加载
        /// </summary>
        public override void OnOpened()
        {
            // Registers the snapshot handler and the InitInfo subscriber. Both lambdas and the
            // handler act on this instance's pool.
            InfoPrompt = "";
            QuaberixContext.QuoteAdapter.OnPublished += QuoteBase_OnPublished;
            EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Subscribe((message) =>
            {
                // Other actions on this event, including the ModifyInfo and SwitchStock messages
                // this class publishes, are ignored by this subscriber.
                if (message.Action == "InitInfo")
                {
                    // Receiving InitInfo is the only place that allows Add and Paste.
                    isHaveQuoteCode = true;
                    // An empty message clears the pool and cancels the old subscription. Nothing
                    // is published back, because ModifyStockPool is not called.
                    if (String.IsNullOrEmpty(message.Message))
                    {
                        IsSelectedAll = false;
                        StockPoolSource.Clear();
                        GetStockDatas();
                        return;
                    }
                    var listTemp = new ObservableCollection<RSIStockData>();
                    // Expects "code.mic" pairs separated by commas. "600000.1,000001.2" gives two
                    // rows, while an item with no dot or with more than one dot, such as "600000"
                    // or "a.b.c", is skipped.
                    var arry = message.Message.Split(',');
                    foreach (var item in arry)
                    {
                        if (item != null)
                        {
                            var itemTemp = new RSIStockData();
                            var secondArry = item.Split('.');
                            if (secondArry.Length == 2)
                            {
                                itemTemp.StockCode = secondArry[0];
                                itemTemp.StockMic = secondArry[1];
                                itemTemp.IsChecked = false;
                                itemTemp.LastPrice = 0;
                                itemTemp.StockName = "";
                                itemTemp.ChangePct = 0;
                                listTemp.Add(itemTemp);
                            }
                        }
                    }
                    IsSelectedAll = false;
                    // Replaces the collection instead of clearing it, so the view is rebound once
                    // to the new set. As with the empty case, InitInfo is not echoed back as
                    // ModifyInfo.
                    StockPoolSource = listTemp;
                    GetStockDatas();
                }
            });
        }

        /// <summary>
        /// 更新参数
        /// </summary>
        /// <param name="param"></param>
        public override void UpdateParam(object param)
        {
            // param must be a boxed bool, or the cast throws. True means manual mode, which blocks
            // the Add, Delete and Paste commands.
            if (isUpdateManual != (bool)param)
            {
                isUpdateManual = (bool)param;
            }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Called by the quote adapter for every published snapshot, and snapshots for codes
        /// outside the pool are ignored. Any exception is swallowed, so a bad snapshot leaves the
        /// row as it was.
        /// </summary>
        private void QuoteBase_OnPublished(object data, QuoteSnapshot snapshot)
        {
            try
            {
                // A row matches only when both the code and the market agree with the snapshot.
                var stock = StockPoolSource.FirstOrDefault(s => s.StockCode == snapshot.ProdCode && s.StockMic == snapshot.Mic);
                if (stock != null)
                {
                    // ChangePct, CirculationValue and TotalBalance are refreshed only when the
                    // last price moves, so a snapshot with an unchanged price leaves them as they
                    // were.
                    if (stock.LastPrice != snapshot.LastPrice)
                    {
                        stock.LastPrice = snapshot.LastPrice;
                        stock.ChangePct = snapshot.ChangePct;
                        // Scaled to units of 100,000,000, so 2,500,000,000 is shown as 25.
                        // TotalBalance is scaled to units of 10,000, so 50,000 is shown as 5.
                        stock.CirculationValue = snapshot.CirculationValue / 100000000;//转成亿
                        stock.TotalBalance = snapshot.TotalBalance / 10000;//转成万
                    }
                    // The name is filled once, from the first snapshot, and never overwritten
                    // after that.
                    if (stock.StockName == "")
                    {
                        stock.StockName = snapshot.Name;
                    }
                }
            }
            catch
            {
                //No operation
            }
        }

        /// <summary>
        /// Rebuilds quote data for the current pool. It first cancels the previous subscription,
        /// then subscribes to live snapshots for pools of up to 100 rows, or asks once for a
        /// snapshot list for larger pools.
        /// </summary>
        private void GetStockDatas()
        {
            if (quoteList.Count > 0)
            {
                QuoteHelper.CancelSubscribeSnapshot(quoteList, this, null);
                quoteList.Clear();
            }
            // With 100 rows a live subscription is made. With 101 rows quoteList stays empty, so
            // QuoteBase_OnPublished gets no subscribed updates for the pool.
            if (StockPoolSource.Count <= 100)
            {
                foreach (var item in StockPoolSource)
                {
                    QuoteCode quote = new QuoteCode()
                    {
                        ProdCode = item.StockCode,
                        MarketCode = item.StockMic
                    };
                    quoteList.Add(quote);
                }
                // An empty pool leaves no subscription at all, which the cleared quoteList
                // reflects.
                if (quoteList.Count > 0)
                {
                    QuoteHelper.SubscribeSnapshot(quoteList, this, SubscribeType.Snapshot, null);
                }
            }
            else
            {
                List<QuoteSnapshot> Snapshots = null;
                List<QuoteCode> codeList = new List<QuoteCode>();
                foreach (var item in StockPoolSource)
                {
                    QuoteCode quote = new QuoteCode()
                    {
                        ProdCode = item.StockCode,
                        MarketCode = item.StockMic
                    };
                    codeList.Add(quote);
                }
                QuoteHelper.GetSnapshotList(codeList, snapshotList =>
                {
                    Snapshots = new List<QuoteSnapshot>(snapshotList);
                }, null);
                // Rows are filled only if the callback has already set Snapshots when this check
                // runs. Unlike the live handler, every matching row gets all fields written
                // regardless of price change.
                if (Snapshots != null)
                {
                    foreach (QuoteSnapshot snapshot in Snapshots)
                    {
                        var stock = StockPoolSource.FirstOrDefault(s => s.StockCode == snapshot.ProdCode && s.StockMic == snapshot.Mic);
                        if (stock != null)
                        {
                            stock.ChangePct = snapshot.ChangePct;
                            stock.LastPrice = snapshot.LastPrice;
                            stock.CirculationValue = snapshot.CirculationValue / 100000000;//转成亿
                            stock.TotalBalance = snapshot.TotalBalance / 10000;//转成万
                            if (stock.StockName == "")
                            {
                                stock.StockName = snapshot.Name;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 股池发生变化处理
        /// </summary>
        private void ModifyStockPool()
        {
            // An empty pool publishes a "ModifyInfo" message with an empty list, so deleting the
            // last stock still reaches the strategy.
            if (StockPoolSource.Count <= 0)
            {
                // The empty case is handled before building the string, because the Substring
                // below needs at least one character to remove.
                EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Publish(new RSIStrategyMessage
                {
                    Action = "ModifyInfo",
                    Message = ""
                });
                return;
            }
            StringBuilder builderStr = new StringBuilder();
            foreach (var item in StockPoolSource)
            {
                // Uses the same "code.mic" format that the InitInfo handler parses, so the
                // strategy can send the list back unchanged.
                builderStr.Append(string.Format("{0}.{1},", item.StockCode, item.StockMic));
            }
            // Drops the trailing comma. Rows 600000/1 and 000001/2 give "600000.1,000001.2,",
            // which becomes "600000.1,000001.2".
            string message = builderStr.ToString().Substring(0, builderStr.Length - 1);
            var mmsg = new RSIStrategyMessage
            {
                Action = "ModifyInfo",
                Message = message
            };
            EventAggregator.GetEvent<PubSubEvent<RSIStrategyMessage>>().Publish(mmsg);
        }

        /// <summary>
        /// 判断是否存在
        /// 返回值:True存在,False不存在
        /// </summary>
        private bool IsExist(RSIStockData data)
        {
            // Compares against the quote chosen in the trading panel, so QuoteCode must not be
            // null. AddCommand checks this before the call.
            return data.StockCode == QuoteCode.ProdCode && data.StockMic == QuoteCode.Mic;
        }
        #endregion
    }
}
