/*
 * Builds the settings dialog for a handicap sweep order and keeps a bid/offer ladder in step with
 * live quotes. SetParameterValue copies any existing parameter into an edit copy and marks the
 * dialog as a modify. The constructor fills the sweep-type list and the empty ladders. OnOpened
 * hooks the quote adapter and starts a background consumer. Published snapshots are queued and
 * applied under a lock to the level rows of the selected security. User commands change the
 * security, direction or level. IsValid runs the input checks and converts the sweep rate back
 * from its display form before the base class accepts the parameter.
 */
using TORREBEX.WPF.Core;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using QUABERIX.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Bribebex.Core;
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PBOXFAST.Infrastructure.Enums;
using Bribebex.PTrade.Core;
using Bribebex.PTrade.Stock.Advance.Models;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.Advance.ViewModels
{
    public class HandicapSweepConfigViewModel : ConfigDialog
    {
        /// <summary>
        /// Serialises ladder writes from the background quote consumer and from the UI-thread
        /// handler that applies a fresh snapshot on selection.
        /// </summary>
        private readonly object updateLock;
        /// <summary>
        /// Queue between OnSnapshotPublished, which runs on the adapter's publishing side, and the
        /// consumer loop in QuoteSnapshotUpdate; it is never completed, so the loop keeps blocking
        /// for new items.
        /// </summary>
        private BlockingCollection<QuoteSnapshot> updateSnapshots;
        /// <summary>
        /// Entrust type as loaded in SetParameterValue; IsValid compares it with the edited value
        /// to detect a type change on a modify.
        /// </summary>
        private char entrustType;
        /// <summary>
        /// Level-one bid and offer prices cached from the last snapshot fetched on open or
        /// selection; used to default LimitPrice when the direction changes and reset to 0 when the
        /// code becomes invalid.
        /// </summary>
        private double buy1Price, sale1Price;

        #region Par && Prop
        public bool IsSupportCrdtEntrustSplit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => IsSupportCrdtEntrustSplit); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => IsSupportCrdtEntrustSplit, value); }
        }

        public bool IsModify
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => IsModify); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => IsModify, value); }
        }

        /// <summary>
        /// 扫盘类型集合
        /// </summary>
        public ObservableCollection<HandicapSweepType> SweepTypeList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => SweepTypeList); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => SweepTypeList, value); }
        }

        /// <summary>
        /// 选中的扫盘类型
        /// </summary>
        public HandicapSweepType SweepType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => SweepType); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => SweepType, value); }
        }

        /// <summary>
        /// 买卖档集合
        /// </summary>
        public ObservableCollection<HandicapSweepHandicapInfo> HandicapInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => HandicapInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => HandicapInfos, value); }
        }

        /// <summary>
        /// 买档集合
        /// </summary>
        public ObservableCollection<HandicapSweepHandicapInfo> BuyHandicapInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => BuyHandicapInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => BuyHandicapInfos, value); }
        }

        /// <summary>
        /// 卖档集合
        /// </summary>
        public ObservableCollection<HandicapSweepHandicapInfo> SellHandicapInfos
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => SellHandicapInfos); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => SellHandicapInfos, value); }
        }

        /// <summary>
        /// 选中的买卖档
        /// </summary>
        public HandicapSweepHandicapInfo HandicapInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => HandicapInfo); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => HandicapInfo, value); }
        }

        /// <summary>
        /// 是否有效的标的
        /// </summary>
        public bool IsValidCode =>
            this.Parameter.QuoteCode != null && this.Parameter.StockCode == this.Parameter.QuoteCode.ProdCode;

        /// <summary>
        /// Working copy edited by the dialog; while the dialog is open its SweepRate is held in
        /// percent, for example 0.1 stored shows as 10.
        /// </summary>
        public HandicapSweepParameter Parameter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => Parameter); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => Parameter, value); }
        }

        public bool IsSupportSecuEntrustSplit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetValue(() => IsSupportSecuEntrustSplit); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetValue(() => IsSupportSecuEntrustSplit, value); }
        }
        #endregion

        /// <summary>
        /// The two split flags come from terminal config keys 1002 and 1003; only the credit flag
        /// is checked in IsValid. The sweep-type match and ladder side both read Parameter, so they
        /// reflect whatever Parameter holds when the constructor body runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public HandicapSweepConfigViewModel(IToolParameter parameter = null) : base(parameter, false)
        {
            this.updateLock = new object();
            this.updateSnapshots = new BlockingCollection<QuoteSnapshot>();
            this.IsSupportSecuEntrustSplit = TradeHelper.GetTerminalConfig(1002);
            this.IsSupportCrdtEntrustSplit = TradeHelper.GetTerminalConfig(1003);
            this.InitSweepTypeList();
            this.InitHandicapInfos();
        }

        #region ConfigDialog
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnOpened()
        {
            base.OnOpened();
            // Subscribing before StartQuote means snapshots that arrive before the consumer task
            // runs wait in the queue rather than being lost.
            QuaberixContext.QuoteAdapter.OnPublished += OnSnapshotPublished;
            StartQuote();
            // Only a modify has a security already chosen; a new configuration gets its prices
            // through QuoteCodeSelectedHandler instead. LimitPrice is left as loaded here, and the
            // ladder is filled by the next published snapshot rather than by the one fetched here.
            if (this.IsModify)
            {
                var snapshot = QuoteHelper.GetSnapshot(this.Parameter.QuoteCode.ProdCode, this.Parameter.QuoteCode.MarketCode);
                if (snapshot != null)
                {
                    this.buy1Price = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice1);
                    this.sale1Price = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice1);
                }
                QuoteHelper.SubscribeSnapshot(this.Parameter.QuoteCode.ProdCode, this.Parameter.QuoteCode.MarketCode, this);
                this.FocusedElement = FocusedElement.QuoteCode;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnClosed()
        {
            // Only the event is detached; the consumer task started in OnOpened stays blocked on
            // the queue.
            QuaberixContext.QuoteAdapter.OnPublished -= OnSnapshotPublished;
            base.OnClosed();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void SetParameterValue(IToolParameter parameter)
        {
            if (parameter is HandicapSweepParameter par)
            {
                // Works on a copy so edits do not touch the caller's object until the dialog is
                // accepted.
                this.Parameter = new HandicapSweepParameter(par);
                // Scales the stored fraction to a percent for the text box; IsValid divides it
                // back by 100 just before base.IsValid.
                this.Parameter.SweepRate *= 100; //界面展示 × 100
                this.IsModify = true;
            }
            else
            {
                this.Parameter = new HandicapSweepParameter();
            }
            // Captured after the copy, so it holds the entrust type of the saved parameter, or the
            // default of a new one.
            this.entrustType = this.Parameter.EntrustType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool IsValid()
        {
            if (!this.IsValidCode)
            {
                MessageBox.Warn("请选择有效的证券", "错误");
                return false;
            }

            // Checks run in order and stop at the first failure with a warning, leaving SweepRate
            // still in percent so the user can correct it.
            if (this.Parameter.TargetAmount == 0)
            {
                MessageBox.Warn("请输入有效的总数量", "错误");
                return false;
            }

            if (this.Parameter.LimitPrice.DoubleEquals(0))
            {
                MessageBox.Warn("请输入有效的限制价格", "错误");
                return false;
            }

            if (this.Parameter.SweepRate.DoubleEquals(0))
            {
                MessageBox.Warn("请输入有效的扫单比例：可设置为正整数（如10%等）", "错误");
                return false;
            }

            // The interval must be at least 3; for example 2 is rejected and 3 passes.
            if (this.Parameter.SweepTimeInterval < 3)
            {
                MessageBox.Warn("请输入有效的扫盘撤单间隔：最少为3秒", "错误");
                return false;
            }

            //信用端 && ETF:已确认所有融资融券券商都不支持
            if (!this.IsSupportCrdtEntrustSplit
                && this.Parameter.SplitType != SplitTypeEnum.NoSplit
                && SweepType.EntrustType != '0')
            {
                MessageBox.Warn("信用端 && ETF：已确认所有融资融券券商都不支持", "错误");
                return false;
            }

            // On a modify, switching between '0' and any other type asks the user to redo split
            // settings; switching among non-'0' types passes without asking. Answering anything
            // but Yes keeps the dialog open.
            if (this.IsModify && this.Parameter.EntrustType != this.entrustType)
            {
                if ((this.Parameter.EntrustType == '0' || this.entrustType == '0'))
                {
                    var confirm = MessageBox.Confirm($"{SweepType.Description}类型需要重新设置拆分设置，现在需要设置？", "提示");
                    if (confirm != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                }
            }
            else if (!this.IsModify)
            {
                // A new configuration derives exchange type from the quote's market code, and
                // takes the name only if QuoteCode is a QuoteSnapshot, otherwise StockName becomes
                // null.
                this.Parameter.ExchangeType = MarketExchangeTypeHelper.MarketCodeToExchangeType(this.Parameter.QuoteCode.MarketCode);
                this.Parameter.StockName = (Parameter.QuoteCode as QuoteSnapshot)?.Name;
            }

            // Done last so only a fully checked parameter is converted, e.g. 10 becomes 0.1 before
            // the base class accepts it.
            this.Parameter.SweepRate /= 100; //通讯 ÷ 100
            return base.IsValid();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnCancel()
        {
            // For a new configuration cancel goes through IsValid, with its warnings and rate
            // conversion, and is blocked if it fails; a modify cancels directly.
            if (!IsModify && !IsValid())
            {
                return;
            }
            base.OnCancel();
        }
        #endregion

        #region Command
        /// <summary>
        /// 标的选择改变
        /// </summary>
        public ICommand QuoteCodeSelectedCommand
        {
            // Each read returns a new DelegateCommand bound to the handler below.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(QuoteCodeSelectedHandler); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QuoteCodeSelectedHandler()
        {
            // Reads the current snapshot once so prices and ladder show immediately instead of
            // waiting for the next publish.
            var snapshot = QuoteHelper.GetSnapshot(this.Parameter.QuoteCode.ProdCode, this.Parameter.QuoteCode.MarketCode);
            if (snapshot != null)
            {
                this.buy1Price = QuoteHelper.GetHandicapPrice(snapshot, Handicap.BidPrice1);
                this.sale1Price = QuoteHelper.GetHandicapPrice(snapshot, Handicap.OfferPrice1);
                // A buy ('1') defaults to the level-one bid, any other direction to the level-one
                // offer.
                this.Parameter.LimitPrice = this.Parameter.EntrustBS == '1' ? this.buy1Price : this.sale1Price;
                // Called on the UI thread, so it competes with the consumer for updateLock.
                this.UpdateHandicapPrices(snapshot);
            }
            // Subscribes even when no snapshot was returned, so later publishes can still fill the
            // ladder.
            QuoteHelper.SubscribeSnapshot(this.Parameter.QuoteCode.ProdCode, this.Parameter.QuoteCode.MarketCode, this);
        }

        /// <summary>
        /// 证券代码文本框失焦
        /// </summary>
        public ICommand StockCodeChangedCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(StockCodeChangedHandler); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StockCodeChangedHandler()
        {
            // IsValidCode needs QuoteCode set and StockCode equal to its ProdCode, so editing the
            // text away from the selected quote clears prices and rebuilds empty ladders.
            if (!IsValidCode)
            {
                this.Parameter.LimitPrice = this.buy1Price = this.sale1Price = 0;
                // Rebuilding replaces the collections, and the level rows are chosen again from
                // the current EntrustBS and SweepHandicap.
                this.InitHandicapInfos();
            }
        }

        /// <summary>
        /// 扫盘类型改变
        /// </summary>
        public ICommand SweepTypeChangedCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(OnSweepTypeChanged); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnSweepTypeChanged()
        {
            // Only a direction change swaps ladders; a type change with the same direction keeps
            // the chosen level and price.
            if (this.SweepType.EntrustBS != this.Parameter.EntrustBS)
            {
                // A buy sweeps the offer side, so '1' shows SellHandicapInfos and anything else
                // shows BuyHandicapInfos, matching the choice in InitHandicapInfos.
                this.HandicapInfos = this.SweepType.EntrustBS == '1' ? this.SellHandicapInfos : this.BuyHandicapInfos;
                // Index 0 is always present because the ladders hold 5 or 10 rows.
                this.HandicapInfo = this.HandicapInfos[0];
                this.Parameter.SweepHandicap = this.HandicapInfo.Handicap;
                this.Parameter.LimitPrice = this.SweepType.EntrustBS == '1' ? this.buy1Price : this.sale1Price;
            }
            // Copied after the comparison above, since that comparison needs the old EntrustBS.
            this.Parameter.EntrustBS = this.SweepType.EntrustBS;
            this.Parameter.EntrustType = this.SweepType.EntrustType;
        }

        /// <summary>
        /// 买卖档改变
        /// </summary>
        public ICommand HandicapInfoChangedCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(OnHandicapInfoChanged); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnHandicapInfoChanged()
        {
            this.Parameter.SweepHandicap = this.HandicapInfo.Handicap;
        }

        /// <summary>
        /// 拆分设置
        /// </summary>
        public ICommand SplitSettingCommand
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new DelegateCommand(OnSplitSetting); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnSplitSetting()
        {
            // Gets the system settings screen from the container and publishes the sub-menu
            // selection before showing it, so the screen receives the menu name before the dialog
            // opens.
            var menu = IoC.Get<IScreen>(Constant.PLUGIN_SYSTEM_SETTING);
            var message = new SettingMenuSelectMessage
            {
                IsParentMenu = false,
                SelectMeunName = "拆分设置"
            };
            this.EventAggregator.GetEvent<PubSubEvent<SettingMenuSelectMessage>>().Publish(message);
            this.WindowManager.ShowDialog(menu, null, true, false);
        }
        #endregion

        #region Function
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitSweepTypeList()
        {
            // Accounts with credit rights get eight buy/sell types across entrust types '0', '9',
            // '6' and '7'; others get only the two '0' types.
            if (((Global)IoC.Get<IGlobal>()).HasCreditRight)
            {
                this.SweepTypeList = new ObservableCollection<HandicapSweepType>
                {
                    new HandicapSweepType{ EntrustBS = '1', EntrustType = '0', Description = "限价买入" },
                    new HandicapSweepType{ EntrustBS = '2', EntrustType = '0', Description = "限价卖出" },
                    new HandicapSweepType{ EntrustBS = '1', EntrustType = '9', Description = "买入ETF" },
                    new HandicapSweepType{ EntrustBS = '2', EntrustType = '9', Description = "卖出ETF" },
                    new HandicapSweepType{ EntrustBS = '1', EntrustType = '6', Description = "买入担保品" },
                    new HandicapSweepType{ EntrustBS = '2', EntrustType = '6', Description = "卖出担保品" },
                    new HandicapSweepType{ EntrustBS = '2', EntrustType = '7', Description = "卖券还款" },
                    new HandicapSweepType{ EntrustBS = '1', EntrustType = '7', Description = "买券还券" },
                };
            }
            else
            {
                this.SweepTypeList = new ObservableCollection<HandicapSweepType>
                {
                    new HandicapSweepType{ EntrustBS = '1', EntrustType = '0', Description = "限价买入" },
                    new HandicapSweepType{ EntrustBS = '2', EntrustType = '0', Description = "限价卖出" }
                };
            }

            // Selects the entry matching the parameter's direction and type; SweepType is null if
            // none matches.
            this.SweepType = this.SweepTypeList.FirstOrDefault(x => x.EntrustBS == this.Parameter.EntrustBS
                && x.EntrustType == this.Parameter.EntrustType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitHandicapInfos()
        {
            this.HandicapInfos = new ObservableCollection<HandicapSweepHandicapInfo>();
            this.BuyHandicapInfos = new ObservableCollection<HandicapSweepHandicapInfo>();
            this.SellHandicapInfos = new ObservableCollection<HandicapSweepHandicapInfo>();
            // Level-2 quotes for "MARKET" give ten ladder rows, anything else five.
            var levelCount = QuaberixContext.QuoteAdapter.GetQuoteLevel("MARKET") == 2 ? 10 : 5;
            for (var i = 0; i < levelCount; i++)
            {
                var buyItem = new HandicapSweepHandicapInfo();
                buyItem.Index = i;
                // Builds the enum name from the first letter of the level-one member plus the
                // level number, e.g. i = 2 gives "B3"; the sell side below does the same from
                // OfferPrice1.
                buyItem.Handicap = ObjectHelper.CastTo(Handicap.BidPrice1.ToString()[0] + (i + 1).ToString(), default(Handicap));
                // The row label is the first two characters of the enum's description.
                buyItem.HandicapDescription = EnumHelper.GetDescription(buyItem.Handicap).Substring(0, 2);
                this.BuyHandicapInfos.Add(buyItem);

                var sellItem = new HandicapSweepHandicapInfo();
                sellItem.Index = i;
                sellItem.Handicap = ObjectHelper.CastTo(Handicap.OfferPrice1.ToString()[0] + (i + 1).ToString(), default(Handicap));
                sellItem.HandicapDescription = EnumHelper.GetDescription(sellItem.Handicap).Substring(0, 2);
                this.SellHandicapInfos.Add(sellItem);
            }
            // Same side rule as OnSweepTypeChanged: a sell ('2') shows bids, every other direction
            // shows offers.
            this.HandicapInfos = this.Parameter.EntrustBS == '2' ? this.BuyHandicapInfos : this.SellHandicapInfos;
            // Restores the saved level on a modify and falls back to the first row when no row
            // matches.
            this.HandicapInfo = this.HandicapInfos.FirstOrDefault(x => x.Handicap == this.Parameter.SweepHandicap) ?? this.HandicapInfos[0];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSnapshotPublished(object sender, QuoteSnapshot snapshot)
        {
            // Queues and returns at once, so ladder updates never run on the adapter's publishing
            // path.
            this.updateSnapshots.Add(snapshot);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartQuote()
        {
            // Each call starts one more long-running consumer on the same queue.
            Task.Factory.StartNew(QuoteSnapshotUpdate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHandicapPrices(QuoteSnapshot update)
        {
            if (update == null)
            {
                return;
            }

            lock (this.updateLock)
            {
                // Skips snapshots for other securities, which the shared adapter event also
                // delivers, and skips all updates while the typed code does not match the selected
                // quote.
                if (!this.IsValidCode || !QuoteHelper.IsSameCode(this.Parameter.QuoteCode, update))
                {
                    return;
                }

                // Rows update only where the snapshot has that depth: Index 4 needs at least 5 bid
                // entries, so a five-level snapshot leaves rows 5 to 9 of a ten-row ladder
                // unchanged.
                foreach (var handicapInfo in this.BuyHandicapInfos)
                {
                    if (update.BidInfos.Count >= handicapInfo.Index + 1)
                    {
                        handicapInfo.Price = update.BidInfos[handicapInfo.Index].Price;
                        handicapInfo.Amount = update.BidInfos[handicapInfo.Index].Amount;
                    }
                }

                foreach (var handicapInfo in this.SellHandicapInfos)
                {
                    if (update.OfferInfos.Count >= handicapInfo.Index + 1)
                    {
                        handicapInfo.Price = update.OfferInfos[handicapInfo.Index].Price;
                        handicapInfo.Amount = update.OfferInfos[handicapInfo.Index].Amount;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QuoteSnapshotUpdate()
        {
            // Blocks waiting for snapshots; the per-item catch logs failures so one bad snapshot
            // does not end the loop.
            foreach (var snapshot in this.updateSnapshots.GetConsumingEnumerable())
            {
                try
                {
                    this.UpdateHandicapPrices(snapshot);
                }
                catch (Exception e)
                {
                    UcfContext.LogException(e);
                }
            }
        }
        #endregion
    }
}
