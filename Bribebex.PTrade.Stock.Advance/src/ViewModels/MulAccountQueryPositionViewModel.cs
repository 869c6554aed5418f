/*
 * Combines the position lists of several trading accounts into one grid and can sell the checked
 * rows in one action. On open it subscribes to timed update messages for its accounts and runs a
 * first refresh. Refresh queries the accounts one at a time, and RefreshPositionInfo rebuilds the
 * grid from each account's cached list while keeping checked rows and the selection. Clearing
 * reads the one-click settings and asks for confirmation. Then, for each account,
 * SubmitPositionSoft works out sell quantities, splitting large ones, and SubmitPosition sends one
 * batch order and appends a summary to _message, which OperatePosition shows at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using QUABERIX.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    /// <summary>
    /// Exported as an IPlugin under the class name. NonShared creation gives every import its own
    /// instance, so checked rows, the message buffer and DataService are per panel.
    /// </summary>
    [Export(nameof(MulAccountQueryPositionViewModel), typeof(IPlugin))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class MulAccountQueryPositionViewModel : MulAccountQueryBase, IQueryPositionPlugin
    {
        /// <summary>
        /// 下单结果信息
        /// </summary>
        private string _message;

        /// <summary>
        /// 一键清仓盘口
        /// </summary>
        private Handicap _handicap;

        /// <summary>
        /// 一键清仓方式（1：比例）
        /// </summary>
        private int _clearType;

        /// <summary>
        /// 一键清仓固定金额
        /// </summary>
        private double _fixedAmount;

        /// <summary>
        /// 一键清仓比例
        /// </summary>
        private double _ratio;

        /// <summary>
        /// 清仓按钮空闲标识
        /// </summary>
        public bool IsClearIdle
        {
            // ClearPositionCommand sets this to false before awaiting OperatePosition and back to
            // true after it, so it reads false while a clear run, including its dialogs, is in
            // progress.
            get => GetValue(() => IsClearIdle);
            set => SetValue(() => IsClearIdle, value);
        }

        /// <summary>
        /// 清仓按钮位置
        /// </summary>
        public string ClearButtonLocation
        {
            get => GetValue(() => ClearButtonLocation);
            set => SetValue(() => ClearButtonLocation, value);
        }

        /// <summary>
        /// 持仓
        /// </summary>
        public ObservableCollection<PositionQryResponse> PositionInfos
        {
            get => GetValue(() => PositionInfos);
            set => SetValue(() => PositionInfos, value);
        }

        /// <summary>
        /// 选中持仓
        /// </summary>
        public PositionQryResponse PositionInfo
        {
            get => GetValue(() => PositionInfo);
            set => SetValue(() => PositionInfo, value);
        }

        /// <summary>
        /// 刷新前选中持仓
        /// </summary>
        public PositionQryResponse OldSelectPositionInfo
        {
            get => GetValue(() => OldSelectPositionInfo);
            set => SetValue(() => OldSelectPositionInfo, value);
        }

        /// <summary>
        /// 全选标识
        /// </summary>
        public bool IsSelectedAll
        {
            get => GetValue(() => IsSelectedAll);
            set
            {
                // The callback copies the new flag onto every item currently in PositionInfos;
                // items in a later rebuilt collection keep checks only through the key matching in
                // RefreshPositionInfo.
                SetValue(() => IsSelectedAll, value, () =>
                {
                    foreach (var item in PositionInfos)
                    {
                        item.IsChecked = value;
                    }
                });
            }
        }

        /// <summary>
        /// <see cref="PluginDataService"/>
        /// </summary>
        public PluginDataService DataService
        {
            // Stays null until UpdateParam runs; SubmitPosition calls it with ?. so entrust
            // numbers are simply not recorded while it is null.
            get => GetValue(() => DataService);
            set => SetValue(() => DataService, value);
        }

        #region IPlugin 成员

        /// <summary>
        /// 更新参数
        /// </summary>
        /// <param name="param"></param>
        public override void UpdateParam(object param)
        {
            // The base class handles the parameter first; param is then used through ToString as
            // the id passed to PluginDataService.Create, so it must not be null.
            base.UpdateParam(param);
            var id = param.ToString();
            DataService = PluginDataService.Create(id);
        }

        #endregion

        public MulAccountQueryPositionViewModel()
        {
            ClearButtonLocation = SettingService.Read<string>(SettingKeys.ClearButtonLocation);
            // Starting with an empty collection lets RefreshPositionInfo and the IsSelectedAll
            // callback iterate PositionInfos before any query has run.
            PositionInfos = new ObservableCollection<PositionQryResponse>();
            IsClearIdle = true;
        }

        protected override async Task Refresh()
        {
            // Does nothing until AccountInfos is set.
            if (AccountInfos != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var item in AccountInfos)
                {
                    // Accounts are queried in order; the first error text is kept and the loop
                    // breaks, so later accounts are skipped and the grid is not rebuilt while an
                    // error box is shown.
                    var reply = await item.SecuUser.TradeData.QueryPositionInfo();
                    if (reply.HasError)
                    {
                        sb.Append(reply.ErrorInfo + Environment.NewLine);
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(sb.ToString()))
                {
                    MessageBox.Info(sb.ToString(), "提示");
                }
                else
                {
                    // Only reached when every query succeeded; the rebuild reads each account's
                    // cached TradeData.PositionInfos rather than the replies.
                    RefreshPositionInfo();
                }
            }
        }

        /// <summary>
        /// async void override: the base open logic runs, then the subscription is made before the
        /// first refresh is awaited.
        /// </summary>
        public override async void OnOpened()
        {
            base.OnOpened();
            Subscribe();
            await OnRefresh();
        }

        /// <summary>
        /// 清仓
        /// </summary>
        public ICommand ClearPositionCommand
        {
            get
            {
                // A new AsyncCommand is built on every get; IsClearIdle brackets the awaited clear
                // run.
                return new AsyncCommand(async () =>
                {
                    IsClearIdle = false;
                    await OperatePosition();
                    IsClearIdle = true;
                });
            }
        }

        /// <summary>
        /// 双击
        /// </summary>
        public DelegateCommand<PositionQryResponse> RowDoubleClickCommand
        {
            get
            {
                return new DelegateCommand<PositionQryResponse>(p =>
                {
                    if (p == null) { return; }

                    // The exchange type is turned into market codes that limit the lookup; only
                    // the first match is used.
                    var marketCodes = MarketExchangeTypeHelper.ExchangeTypeToMarketCodes(p.ExchangeType);
                    var quoteSnap = QUABERIX.Core.QuaberixContext.QuoteAdapter.GetKeyboradWizard(p.StockCode, 20, marketCodes).FirstOrDefault();
                    if (quoteSnap == null)
                    {
                        // No match means the code is treated as not tradable and nothing is
                        // published.
                        MessageBox.Error("该股票[" + p.StockCode + "]为非交易股票！", "提示");
                        return;
                    }

                    var marketMsg = new QuoteCodeMessage
                    {
                        QuoteCode = new QUABERIX.Common.Models.QuoteCode(quoteSnap.ProdCode, quoteSnap.MarketCode),
                        GroupId = GroupId
                    };
                    // Tells panels in the same GroupId to show this quote before the order message
                    // below is sent.
                    EventAggregator.GetEvent<PubSubEvent<QuoteCodeMessage>>().Publish(marketMsg);

                    // The setting chooses the direction: '2' when set and '1' otherwise;
                    // SubmitPosition also sends '2' for its orders.
                    var isClearSetting = SettingService.Read<bool>(SettingKeys.PositionDoubleClickMeanSellFlag);

                    var publishMessage = new PositionDoubleClickMessage()
                    {
                        QuoteCode = new QUABERIX.Common.Models.QuoteCode(quoteSnap.ProdCode, quoteSnap.MarketCode),
                        EntrustBS = isClearSetting ? '2' : '1',
                        GroupId = GroupId,
                    };
                    EventAggregator.GetEvent<PubSubEvent<PositionDoubleClickMessage>>().Publish(publishMessage);
                });
            }
        }

        /// <summary>
        /// 操作持仓
        /// </summary>
        private async Task OperatePosition()
        {
            // Settings are re-read on every call, including the recursive calls after the settings
            // dialog closes, so edits made there take effect at once.
            _handicap = SettingService.Read<Handicap>(SettingKeys.QueryPosition_ByOneKeyClear_Handicap);
            _ratio = SettingService.Read<double>(SettingKeys.QueryPosition_ByOneKeyClear_Value);
            _fixedAmount = SettingService.Read<double>(SettingKeys.QueryPosition_ByOneKeyClear_FixedAmount);
            _clearType = SettingService.Read<int>(SettingKeys.QueryPosition_ByOneKeyClear_Type);

            string str;
            // _clearType 1 means a ratio of the available amount; any other value means a fixed
            // money amount per position.
            if (_clearType == 1)
            {
                if (_ratio == 0)
                {
                    // When the chosen value is zero and the user confirms, the settings screen is
                    // opened on the one-click page and the whole method runs again; on cancel
                    // nothing is sent.
                    if (MessageBoxResult.OK != MessageBox.Confirm("请先选择一键清仓参数设置中的比例或固定数量，再执行一键清仓！", "提示"))
                    {
                        return;
                    }

                    var menu = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
                    var publishMenu = new SettingMenuSelectMessage
                    {
                        IsParentMenu = false,
                        SelectMeunName = "一键清仓参数设置"
                    };
                    // Publishing before ShowDialog lets the settings screen select the named menu
                    // before it is shown.
                    EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(publishMenu);

                    WindowManager.ShowDialog(menu, null, true, false);
                    await OperatePosition();
                    return;
                }

                // For example, a ratio of 50 shows as "50%" together with the description of the
                // chosen handicap.
                str = $"是否按{_handicap.EnumToDesc()}的{_ratio}%清仓？";
            }
            else
            {
                if (_fixedAmount == 0)
                {
                    if (MessageBoxResult.OK != MessageBox.Confirm("请先选择一键清仓参数设置中的比例或固定数量，再执行一键清仓！", "提示"))
                    {
                        return;
                    }

                    var menu = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
                    var publishMenu = new SettingMenuSelectMessage
                    {
                        IsParentMenu = false,
                        SelectMeunName = "一键清仓参数设置"
                    };
                    EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(publishMenu);

                    WindowManager.ShowDialog(menu, null, true, false);
                    await OperatePosition();
                    return;
                }

                str = $"是否按{_handicap.EnumToDesc()}的{_fixedAmount}股清仓？";
            }

            // Declining the main prompt leads to a second prompt; OK there opens the same settings
            // page and restarts the method, and cancel ends without orders.
            if (MessageBoxResult.OK != MessageBox.Confirm(str, "提示"))
            {
                if (MessageBoxResult.OK != MessageBox.Confirm("是否查询委托？", "提示"))
                {
                    return;
                }

                var menu1 = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
                var publishMenu1 = new SettingMenuSelectMessage
                {
                    IsParentMenu = false,
                    SelectMeunName = "一键清仓参数设置"
                };
                EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(publishMenu1);

                WindowManager.ShowDialog(menu1, null, true, false);

                await OperatePosition();
                return;
            }

            // Each SubmitPosition call appends to _message. It stays empty only when no account
            // produced any request: no checked rows, excluded exchange types, zero amounts or
            // missing snapshots.
            _message = "";
            foreach (var accountInfo in AccountInfos)
            {
                await SubmitPositionSoft(accountInfo);
            }

            if (string.IsNullOrEmpty(_message))
            {
                MessageBox.Info($"没有符合要求的持仓，请先查询持仓！", "提示");
                return;
            }

            MessageBox.Info(_message, "提示");
        }

        /// <summary>
        /// 安全/均衡下单
        /// </summary>
        /// <param name="total"></param>
        /// <param name="min"></param>
        /// <param name="unit"></param>
        /// <param name="fixedAmount"></param>
        /// <returns></returns>
        public List<int> FixedAmountSplit(int total, int min, int unit, int fixedAmount)
        {
            // Splits total into chunks of fixedAmount, with the remainder last. Example: total
            // 2,500,000, min 100, unit 100, fixedAmount 1,000,000 gives 1,000,000, 1,000,000,
            // 500,000.
            var result = new List<int>();

            // A fixedAmount below min is raised to min; otherwise it is floored to a multiple of
            // unit, e.g. 1,050 with unit 100 becomes 1,000.
            if (fixedAmount < min)
            {
                fixedAmount = min;
            }
            else
            {
                fixedAmount = fixedAmount / unit * unit;
            }

            // A chunk is taken only while at least min would remain. The remainder is not rounded
            // to unit and can exceed fixedAmount by less than min: 1,000,050 stays one chunk.
            while (total - fixedAmount >= min)
            {
                total -= fixedAmount;
                result.Add(fixedAmount);
            }

            result.Add(total);
            return result;
        }

        /// <summary>
        /// 是否拆单
        /// </summary>
        /// <param name="stockInfo"></param>
        /// <param name="nodeType"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        private bool IsSplit(PositionQryResponse stockInfo, NodeType nodeType, out int amount)
        {
            //委托手数
            var step = TradeHelper.GetAmountStep(stockInfo.StockType, stockInfo.ExchangeType, nodeType, string.Empty);

            //最大委托手数
            var maxAmount = TradeHelper.GetAmountMax(stockInfo.StockType, stockInfo.ExchangeType, ((char)EntrustPropEnum.Limited).ToString(), nodeType);

            // Ratio mode: 1,234 available at 50% gives 617, floored to a step of 100 gives 600.
            // Split is reported when the amount exceeds the maximum for a limit-price order.
            if (_clearType == 1)
            {
                amount = (int)(stockInfo.EnableAmount * _ratio / 100) / step * step;
                if (amount > maxAmount)
                {
                    return true;
                }
                return false;
            }
            else
            {
                // Fixed mode turns money into shares at the last price: 100,000 at 12.5 gives
                // 8,000, then floored to the step. The amount is returned either way and used when
                // no split is needed.
                amount = (int)(_fixedAmount / stockInfo.LastPrice) / step * step;
                if (amount > maxAmount)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 下单
        /// </summary>
        /// <param name="stockInfos"></param>
        /// <param name="secuUser"></param>
        private async Task SubmitPosition(List<PositionQryResponse> stockInfos, SecuUser secuUser)
        {
            var requests = new List<EntrustRequest>();

            // Rows with no quote snapshot or with a non-positive EnableAmount are dropped;
            // EnableAmount here holds the computed sell amount, not the held amount.
            stockInfos.ForEach(e =>
            {
                var snap = QuoteHelper.GetSnapshot(e.StockCode, MarketExchangeTypeHelper.ExchangeTypeToMarketCode(e.ExchangeType));

                if (snap != null && e.EnableAmount > 0)
                {
                    // With Handicap.None the order is a market order with price 1.0; otherwise it
                    // is a limit order priced from the snapshot at the chosen handicap.
                    requests.Add(new EntrustRequest(secuUser)
                    {
                        ExchangeType = e.ExchangeType,
                        StockAccount = e.StockAccount,
                        EntrustBs = '2',
                        StockCode = e.StockCode,
                        StockName = e.StockName,
                        EntrustPrice = _handicap == Handicap.None ? 1.0 : QuoteHelper.GetHandicapPrice(snap, _handicap),
                        EntrustAmount = e.EnableAmount,
                        EntrustProp = _handicap == Handicap.None ? ((char)EntrustPropEnum.Market).ToString() : ((char)EntrustPropEnum.Limited).ToString(),
                        PtEntrustSrc = TradeMenuId//时点统计唯一ID
                    });
                }
            });

            if (requests.Count > 0)
            {
                // All requests for one account go out in a single batch; the summary counts total
                // as success plus fail.
                var response = await secuUser.BatchEntrust(requests);
                if (response.HasError)
                {
                    _message = _message + $"交易账户[{secuUser.FundAccount}]下单报错，报错原因:{response.ErrorInfo}!\r\n";
                }
                else
                {
                    _message = _message + $"交易账户[{secuUser.FundAccount}]下单完成....\r\n\t总笔数:{response.Response.SuccessNum + response.Response.FailNum}\r\n\t成功：{response.Response.SuccessNum}笔\r\n\t失败：{response.Response.FailNum}笔\r\n";
                }

                // Each response with an entrust number is registered with DataService so the order
                // can be tracked later.
                foreach (var r in response.Response.Responses)
                {
                    if (!string.IsNullOrEmpty(r.EntrustNo))
                    {
                        DataService?.AddEntrust(secuUser, r.EntrustNo);
                    }
                }
            }
        }

        /// <summary>
        /// 订阅消息
        /// </summary>
        private void Subscribe()
        {
            // The filter is checked per message against the current AccountInfos, and the handler
            // runs on a background thread, so RefreshPositionInfo can run off the UI thread.
            EventAggregator.GetEvent<PubSubEvent<TimingUpdateMessage>>().Subscribe(OnTimingUpdateMessage, p => AccountInfos.Select(q => q.Account).Contains(p.FundAccount), ThreadOption.BackgroundThread);
        }

        /// <summary>
        /// 定时刷新
        /// </summary>
        /// <param name="message"></param>
        private void OnTimingUpdateMessage(TimingUpdateMessage message)
        {
            RefreshPositionInfo();
        }

        /// <summary>
        /// 刷新持仓
        /// </summary>
        private void RefreshPositionInfo()
        {
            // Rebuilds from the cached lists without querying. Checked rows are identified by fund
            // account, stock code, exchange type and stock account.
            List<PositionQryResponse> dataSource = new List<PositionQryResponse>();

            HashSet<PositionDictionaryKey> selectKeys = new HashSet<PositionDictionaryKey>();

            foreach (var user in AccountInfos)
            {
                dataSource.AddRange(user.SecuUser.TradeData.PositionInfos.ToList());
            }

            //已勾选的
            foreach (var p in PositionInfos)
            {
                if (p.IsChecked)
                {
                    selectKeys.Add(new PositionDictionaryKey(p.FundAccount, p.StockCode, p.ExchangeType, p.StockAccount));
                }
            }

            foreach (var item in dataSource)
            {
                //重复添加，是为已存在的勾选
                if (!selectKeys.Add(new PositionDictionaryKey(item.FundAccount, item.StockCode, item.ExchangeType, item.StockAccount)))
                {
                    item.IsChecked = true;
                }
            }

            // The previous selection is matched by stock code, exchange type and stock account
            // only, without fund account, and the first match is kept in OldSelectPositionInfo;
            // PositionInfo itself is not reassigned here.
            OldSelectPositionInfo = PositionInfo;

            if (OldSelectPositionInfo != null)
            {
                OldSelectPositionInfo = dataSource.FirstOrDefault(a => a.StockCode == OldSelectPositionInfo.StockCode
                && a.ExchangeType == OldSelectPositionInfo.ExchangeType
                && a.StockAccount == OldSelectPositionInfo.StockAccount);
            }

            // The grid gets a new collection rather than edits to the old one.
            PositionInfos = new ObservableCollection<PositionQryResponse>(dataSource);
        }

        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="accountInfo"></param>
        private async Task SubmitPositionSoft(MulAccountInfo accountInfo)
        {
            // Only checked rows of this account are taken, and exchange types "G" and "E" are left
            // out.
            var posList = PositionInfos.Where(a => a.IsChecked && a.FundAccount == accountInfo.Account)
                   .ToList()
                   .Where(p => p.ExchangeType != "G" && p.ExchangeType != "E")
                   .ToList();

            //需要下单的持仓集合（可能按每笔上限拆分）
            List<PositionQryResponse> list = new List<PositionQryResponse>();

            if (posList.Count > 0)
            {
                foreach (var item in posList)
                {
                    //拆单逻辑
                    if (IsSplit(item, accountInfo.SecuUser.NodeType, out int totalAmount))
                    {
                        int min, unit;
                        int fixedAmount;
                        // StockType "E" uses a minimum of 200 and chunks of 50,000; other types
                        // use 100 and 1,000,000. The unit is the same amount step that IsSplit
                        // used.
                        if (item.StockType == "E")
                        {
                            min = 200;        //最小下单数量
                            fixedAmount = 50000;        //固定每笔数量
                        }
                        else
                        {
                            min = 100;        //最小下单数量
                            fixedAmount = 1000000;        //固定每笔数量
                        }

                        unit = TradeHelper.GetAmountStep(item.StockType, item.ExchangeType, accountInfo.SecuUser.NodeType, string.Empty);

                        var groupLst = FixedAmountSplit(totalAmount, min, unit, fixedAmount);

                        for (var i = 0; i < groupLst.Count; i++)
                        {
                            // Each chunk becomes a new position object holding only the identity
                            // fields, with the chunk size in EnableAmount for SubmitPosition to
                            // send.
                            var entity = new PositionQryResponse
                            {
                                ExchangeType = item.ExchangeType,
                                StockAccount = item.StockAccount,
                                StockCode = item.StockCode,
                                StockName = item.StockName,
                                EnableAmount = groupLst[i]
                            };

                            list.Add(entity);
                        }
                    }
                    else
                    {
                        // Without splitting, the computed amount is sent as one entry; a zero
                        // amount is dropped later in SubmitPosition.
                        var entity = new
                            PositionQryResponse
                        {
                            ExchangeType = item.ExchangeType,
                            StockAccount = item.StockAccount,
                            StockCode = item.StockCode,
                            StockName = item.StockName,
                            EnableAmount = totalAmount
                        };

                        list.Add(entity);
                    }
                }
            }

            if (list.Count > 0)
            {
                // Only one batch is sent per account, and only when something is left to sell.
                await SubmitPosition(list, accountInfo.SecuUser);
            }
        }
    }
}
