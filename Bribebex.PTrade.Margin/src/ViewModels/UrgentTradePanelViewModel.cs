/*
 * Drives an urgent margin-trading entrust panel. Choosing an entrust mode rewrites the shared
 * property, type and direction codes, then re-queries the maximum amount that can be entrusted.
 * Changing the stock code or market rebuilds the QuoteCode and starts the base lookup. Submitting
 * either goes through the base entrust or cuts the amount into pieces: each piece becomes a
 * request built from the same shared codes, and all are sent in one batch.
 */
using System.Linq;
using System.Threading.Tasks;
using QUABERIX.Common.Models;
using QUABERIX.Core;
using Newtonsoft.Json;
using System;
using System.ComponentModel.Composition;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.PTrade.Margin.Models;

namespace Bribebex.PTrade.Margin.ViewModels
{
    /// <summary>
    /// 紧急交易模型
    /// </summary>
    [Export("UrgentTradePanelViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class UrgentTradePanelViewModel : MarginEntrustPanel
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public UrgentTradePanelViewModel()
        {
            // These defaults are the same codes that the CollBuy branch of ModeChange sets, so the
            // panel starts with a consistent set of codes.
            ExchangeType = Constants.ChinaMarket;
            EntrustProp = Constant.DICT_ENTRUST_PROP_0;
            EntrustType = '9';
            EntrustBS = '1';
        }

        /// <summary>
        /// 委托模式
        /// </summary>
        public UegentEntrustMode EntrustMode
        {
            get { return GetValue(() => EntrustMode); }
            // The setter passes ModeChange as its callback, so setting a mode rewrites the entrust
            // codes and refreshes the enable amount.
            set { SetValue(() => EntrustMode, value, () => this.ModeChange(value)); }
        }

        /// <summary>
        /// 更新可委托数量
        /// </summary>
        /// <returns></returns>
        protected override async Task UpdateEnableAmount()
        {
            // The query runs only with a quote and a nonzero price. A null or zero price clears
            // the amount instead of asking for it.
            if (base.QuoteCode != null && this.EntrustPrice != null && this.EntrustPrice != 0)
            {
                var rsp = await QueryMaxEntrustAmount();
                // A failed query clears the amount, so no stale value stays on screen.
                if (rsp.HasError)
                {
                    this.EnableAmount = null;
                    return;
                }

                // Any mode whose numeric value is above 1 shows EnableBuyAmount, whatever the
                // direction code is.
                if ((int) EntrustMode > 1)
                {
                    this.EnableAmount = rsp.Response.EnableBuyAmount;
                    return;
                }

                // For the other modes, direction '1' shows EnableBuyAmount and any other direction
                // shows EnableAmount.
                this.EnableAmount = this.EntrustBS == '1' ? rsp.Response.EnableBuyAmount : rsp.Response.EnableAmount;
            }
            else
            {
                this.EnableAmount = null;
            }
        }

        #region 私有方法

        /// <summary>
        /// 委托方式（紧急委托）
        /// </summary>
        private async void ModeChange(UegentEntrustMode mode)
        {
            // A mode not listed here leaves the current codes as they are, but the amount is still
            // refreshed below.
            switch (mode)
            {
                case UegentEntrustMode.CollBuy:
                    this.EntrustProp = Constant.DICT_ENTRUST_PROP_0;
                    this.EntrustType = '9';
                    this.EntrustBS = '1';
                    break;
                case UegentEntrustMode.CollSell:
                    this.EntrustProp = Constant.DICT_ENTRUST_PROP_0;
                    this.EntrustType = '9';
                    this.EntrustBS = '2';
                    break;
                case UegentEntrustMode.FinanceBuy:
                    this.EntrustProp = Constant.DICT_ENTRUST_PROP_0;
                    this.EntrustType = '6';
                    this.EntrustBS = '1';
                    break;
                case UegentEntrustMode.SecuritySell:
                    this.EntrustProp = Constant.DICT_ENTRUST_PROP_0;
                    this.EntrustType = '7';
                    this.EntrustBS = '2';
                    break;
            }
            // The refresh follows the code changes, so it runs with the codes of the newly chosen
            // mode.
            await UpdateEnableAmount();
        }

        /// <summary>
        /// 买卖方向变化时不做处理
        /// </summary>
        protected override void OnEntrustBSChanged()
        {
        }

        /// <summary>
        /// 市场变化时，查询商品名称及行情
        /// </summary>
        protected override async void OnExchangeTypeChanged()
        {
            // With no code entered, there is nothing to rebuild for the new market.
            if (string.IsNullOrEmpty(StockCode)) return;
            QuoteCode = new QuoteCode(StockCode, ExchangeType);
            await OnQuoteCodeSelected();
        }

        /// <summary>
        /// 输入或修改证券代码时自动查询相关信息
        /// </summary>
        protected override async void OnStockCodeChanged()
        {
            // The lookup fires only at exactly six characters. Other non-empty lengths leave the
            // current quote and inputs untouched.
            if (StockCode != null && StockCode.Length == 6)
            {
                QuoteCode = new QuoteCode(StockCode, ExchangeType);
                await OnQuoteCodeSelected();
            }
            else if (string.IsNullOrEmpty(StockCode))
            {
                ClearInput();
                ClearAuxiliary();
            }
        }
        /// <summary>
        /// 执行委托
        /// </summary>
        /// <returns></returns>
        protected override async Task<Reply> Entrust()
        {
            Reply rsp;
            // Without credit split support, or with NoSplit and auto split off, the order goes out
            // as a single base entrust.
            if (!IsSupportCreditEntrustSplit)
            {
                rsp = await base.Entrust();
            }
            else
            {
                if (SplitType == SplitTypeEnum.NoSplit && !isAutoSplit)
                {
                    rsp = await base.Entrust();
                }
                else
                {
                    // EntrustAmount must have a value here, because .Value on an empty nullable
                    // throws.
                    var amountList = TradeHelper.GetSplitAmountList(SplitType, SplitModeEnum.MarginSplit, StockType, ExchangeType, EntrustProp, EntrustAmount.Value, true, CurrentUser.NodeType);
                    //增加判断防止出现分拆过多卡死的现象
                    int maxSplitCount = SettingService.Read<int>(Constant.SPLIT_TOP_LIMIT);
                    // For example, with a limit of 10 and a split into 12 pieces, an error reply
                    // is returned and nothing is sent.
                    if (amountList.Count > maxSplitCount)
                    {
                        rsp = new Reply();
                        rsp.SetError("拆分数量超出所设置最大拆单数，请调整");
                    }
                    else
                    {
                        var req = amountList
                            .Select((x, i) => CreateEntrustRequest(x))
                            .ToList();
                        // One batch call carries every piece, and its single reply is returned for
                        // the whole order.
                        rsp = await CreUser.BatchEntrust(req);
                    }
                    
                }
            }
            return rsp;
        }

        #region 域验证

        /// <summary>
        /// 按分拆数量创建委托请求
        /// </summary>    
        private MarginEntrustRequest CreateEntrustRequest(int i)
        {
            // The price falls back to DefaultEntrustPrice when empty. CashGroupProp true maps to
            // '2' and false to '1'.
            return new MarginEntrustRequest(CreUser)
            {
                ExchangeType = ExchangeType,
                StockCode = QuoteCode.ProdCode,
                EntrustAmount = i,
                EntrustPrice = EntrustPrice ?? DefaultEntrustPrice,
                EntrustBs = EntrustBS,
                EntrustProp = EntrustProp,
                EntrustType = EntrustType,
                AssetProp = CreUser.AssetProp,
                RegisteSureFlag = RegisteFlag,
                CompactId = CompactId,
                CashGroupProp = CashGroupProp ? '2' : '1',
                PtEntrustSrc = TradeMenuId,
            };
        }

        #endregion

        #endregion
    }
}
