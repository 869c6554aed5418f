/*
 * Drives an option quote page that pairs an underlying-stock board with a T-shaped board of call
 * and put contracts. The named board controls are looked up lazily in the plugin view and cached
 * in fields. Clicks store the chosen row and its call and put codes on the shared Global object,
 * and the double-click handlers later read them back. Underlying selection only reaches the T
 * board after OnComponentInitializedCommand has run. Double clicks first make sure an option user
 * exists, showing a login dialog if needed, and then open a FlashTradeViewModel dialog.
 */
using System;
using System.Linq.Expressions;
using TORREBEX.WPF.Core;
using Bribebex.WPF.Core;

using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.PBOXFAST.Infrastructure;
using QUABERIX.Common.Models;
using QUABERIX.Component.Quote;
using TORREBEX.WPF.Controls;
using System.Windows.Controls;
using QUABERIX.Core;
using QUABERIX.QuoteDataProcess;

namespace Bribebex.PBOXFAST.MarketDetail.ViewModels
{
    public class TBoardViewModel : Plugin
    {
        /// <summary>
        /// Stays false until OnComponentInitializedCommand runs, and OnSelectionChangedCommand
        /// ignores events while it is false.
        /// </summary>
        bool initTimeQuote = false;
        public TBoardViewModel()
        {
            // The result is cast with as, so global is null if the registered IGlobal is not a
            // Global.
            global = IoC.Get<IGlobal>() as Global;
        }

        /// <summary>
        /// Found by the name "qTBoardProvider" on first use and cached once found, so the visual
        /// tree is searched again only while the lookup keeps failing.
        /// </summary>
        private QUABERIX.Component.Quote.QuaberixQuoteTBoard quaberixQuoteTBoard;
        private Global global;
        private QUABERIX.Component.Quote.QuaberixQuoteBoard quaberixQuoteBoard;
        public bool isOptionMenu = false;

        public override void OnOpened()
        {
            // This can return null if the control is not in the visual tree yet; PostLoaded
            // repeats the lookup in that case.
            quaberixQuoteBoard = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<QUABERIX.Component.Quote.QuaberixQuoteBoard>(base.View, "boardControl");

            QuoteHelper.InitOptionDataProcess();
        }

        public bool Reload
        {
            get { return GetValue(() => Reload); }
            set { SetValue(() => Reload, value); }
        }

        public QuoteCode SelectedStock
        {
            get { return GetValue(() => SelectedStock); }
            set { SetValue(() => SelectedStock, value); }
        }

        public string SeletedCode
        {
            get { return GetValue(() => SeletedCode); }
            set { SetValue(() => SeletedCode, value); }
        }

        public decimal LastPrice
        {
            get { return GetValue(() => LastPrice); }
            set { SetValue(() => LastPrice, value); }
        }

        public char EntrustBs
        {
            get { return GetValue(() => EntrustBs); }
            set { SetValue(() => EntrustBs, value); }
        }

        public OptionTCodeModel SelectCode
        {
            get { return GetValue(() => SelectCode); }
            set { SetValue(() => SelectCode, value); }
        }

        /// <summary>
        /// Each read of this and the following command properties builds a new RelayCommand that
        /// simply forwards to its On… handler.
        /// </summary>
        public RelayCommand<ExCommandParameter> SelectionChangedCommand
        {
            get
            {
                return new RelayCommand<ExCommandParameter>(OnSelectionChangedCommand);
            }
        }

        //初始化行情
        public RelayCommand<ExCommandParameter> ComponentInitializedCommand
        {
            get
            {
                return new RelayCommand<ExCommandParameter>(OnComponentInitializedCommand);
            }
        }

        public RelayCommand<ExCommandParameter> TMouseDoubleClickCommand
        {
            get
            {
                return new RelayCommand<ExCommandParameter>(OnTMouseDoubleClickCommand);
            }
        }

        public RelayCommand<ExCommandParameter> QuaberixQuoteTBoardSelectionChangedCommand
        {
            get
            {
                return new RelayCommand<ExCommandParameter>(OnQuaberixQuoteTBoardSelectionChangedCommand);
            }
        }

        public RelayCommand<ExCommandParameter> StockDoubleClickedCommand
        {
            get
            {
                return new RelayCommand<ExCommandParameter>(OnStockDoubleClickedCommand);
            }
        }

        public RelayCommand<ExCommandParameter> StockClickedCommand
        {
            get
            {
                return new RelayCommand<ExCommandParameter>(OnStockClickedCommand);
            }
        }

        public void OnSelectionChangedCommand(ExCommandParameter value)
        {
            if (initTimeQuote && value != null)
            {
                // The clicked product becomes the new underlying and is pushed straight to the T
                // board, so that board shows options for that stock.
                this.SelectedStock = (value.EventArgs as QUABERIX.Component.Quote.QuaberixQuoteEventArgs).Product;
                if (quaberixQuoteTBoard == null)
                    quaberixQuoteTBoard = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<QUABERIX.Component.Quote.QuaberixQuoteTBoard>(base.View, "qTBoardProvider");
                if (quaberixQuoteTBoard != null)
                    quaberixQuoteTBoard.UnderlyingStockCodeKey = this.SelectedStock;
            }
        }

        /// <summary>
        /// This pushes whatever SelectedStock held before the board was ready, and only then lets
        /// later selection events through.
        /// </summary>
        public void OnComponentInitializedCommand(ExCommandParameter value)
        {
            setStockSelect(SelectedStock);
            this.initTimeQuote = true;
        }

        public void OnTMouseDoubleClickCommand(ExCommandParameter value)
        {
            // With no option user, a login dialog configured for option users is shown. Any result
            // but true, whether false or a dismissed null, cancels the double click.
            if (OptionUser == null)
            {
                var boot = IoC.Get<IBoot>(SettingService.Read<string>(SettingKeys.App_Exp));
                boot.IsFirst = false;
                boot.SetOption(Bribebex.PBOXFAST.Infrastructure.UserType.Option);
                var result = this.WindowManager.ShowDialog(boot, null, true);
                if (result!=true)
                {
                    return;
                }
            }

            if (value != null)
            {
                FlashTradeViewModel flashTradeView = null;
                try
                {
                    var tEvent = value.EventArgs as QUABERIX.Component.Quote.TRoutedEventArgs;
                    var optionCode = tEvent.SelectData as OptionTCodeModel;
                    // A call cell sets SeletedCode and LastPrice from the call snapshot and passes
                    // '1' as the last argument. A put cell uses the put snapshot and passes '2'.
                    // Both pass the call and put codes, EntrustBs '1' and the call's market code.
                    if (tEvent.Type == TOptionType.Call)
                    {
                        this.SeletedCode = optionCode.COptionCode.Snapshot.ProdCode;
                        this.EntrustBs = '1';
                        this.LastPrice = optionCode.COptionCode.Snapshot.LastPrice;
                        flashTradeView = new FlashTradeViewModel(optionCode.COptionCode.Snapshot.ProdCode, optionCode.POptionCode.Snapshot.ProdCode, EntrustBs, optionCode.COptionCode.Snapshot.MarketCode, '1');
                    }
                    else if (tEvent.Type == TOptionType.Put)
                    {
                        this.SeletedCode = optionCode.POptionCode.Snapshot.ProdCode;
                        this.EntrustBs = '1';
                        this.LastPrice = optionCode.POptionCode.Snapshot.LastPrice;
                        flashTradeView = new FlashTradeViewModel(optionCode.COptionCode.Snapshot.ProdCode, optionCode.POptionCode.Snapshot.ProdCode, EntrustBs, optionCode.COptionCode.Snapshot.MarketCode, '2');
                    }
                    else
                        return;
                }
                catch (Exception ex)
                {
                    // Any failure while reading the event or the option snapshots is logged and
                    // shown as an invalid-contract error, and no dialog opens.
                    LogHelper.LogError(ex.Message, null);
                    Bribebex.WPF.Core.MessageBox.Error("操作提醒", "选取的期权合约不合法!");
                    return;
                }
                // The trade dialog is shown through Execute.OnUIThread.
                Execute.OnUIThread(() =>
                {
                    this.WindowManager.ShowDialog(flashTradeView, null, true);
                });
            }
        }

        public void OnQuaberixQuoteTBoardSelectionChangedCommand(ExCommandParameter value)
        {
            // The selected T-board row is kept both on this view model and on
            // Global.OptionTLastQuoteCode, so other code sharing Global can read it.
            var ec = value.EventArgs as QUABERIX.Component.Quote.TRoutedEventArgs;
            this.SelectCode = ec.SelectData as OptionTCodeModel;
            global.OptionTLastQuoteCode = this.SelectCode;
        }

        /// <summary>
        /// Handles a double click on a quote product rather than on a T-board cell. It relies on
        /// the call and put pair that OnStockClickedCommand stored on Global.
        /// </summary>
        public void OnStockDoubleClickedCommand(ExCommandParameter value)
        {
            if (OptionUser == null)
            {
                var boot = IoC.Get<IBoot>(SettingService.Read<string>(SettingKeys.App_Exp));
                boot.IsFirst = false;
                boot.SetOption(Bribebex.PBOXFAST.Infrastructure.UserType.Option);
                var result = this.WindowManager.ShowDialog(boot, null, true);
                if (result != true)
                {
                    return;
                }
            }
            if (value != null)
            {
                FlashTradeViewModel flashTradeView = null;
                try
                {
                    var tEvent = value.EventArgs as QUABERIX.Component.Quote.QuaberixQuoteEventArgs;
                    // Products that match neither stored leg, including a null product, are
                    // ignored without any message.
                    if (tEvent.Product == null || (!QuoteHelper.IsSameCode(tEvent.Product, global.OptionTLastCOptionCode) && !QuoteHelper.IsSameCode(tEvent.Product, global.OptionTLastPOptionCode)))
                        return;

                    // This uses IsSameCode, as the check above does, so an equal but distinct
                    // instance of the call is treated as the call side.
                    var positonType = QuoteHelper.IsSameCode(tEvent.Product, global.OptionTLastCOptionCode) ? '1' : '2';

                    // The entrust value is '1' for both legs; only the position type differs
                    // between call and put.
                    var entrustBs = '1';

                    // Unlike the T-board double click, the market code here comes from the clicked
                    // product, not from the call leg.
                    flashTradeView = new FlashTradeViewModel(global.OptionTLastCOptionCode.ProdCode, global.OptionTLastPOptionCode.ProdCode, entrustBs, tEvent.Product.MarketCode, positonType);
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex.Message, null);
                    Bribebex.WPF.Core.MessageBox.Error("操作提醒", "选取的期权合约不合法!");
                    return;
                }
                Execute.OnUIThread(() =>
                {
                    this.WindowManager.ShowDialog(flashTradeView, null, true);
                });
            }
        }

        public void OnStockClickedCommand(ExCommandParameter value)
        {
            // The call and put codes stay on Global until the next click replaces them, and
            // OnStockDoubleClickedCommand compares against them.
            QUABERIX.Component.Quote.QuaberixQuoteTBoardEventArgs ev = value.EventArgs as QUABERIX.Component.Quote.QuaberixQuoteTBoardEventArgs;
            global.OptionTLastCOptionCode = ev.COptionCode;
            global.OptionTLastPOptionCode = ev.POptionCode;
        }

        /// <summary>
        /// This uses the same lazy lookup as OnSelectionChangedCommand; if the T board is still not
        /// found, the code is dropped without error.
        /// </summary>
        private void setStockSelect(QUABERIX.Common.Models.QuoteCode code)
        {
            if (quaberixQuoteTBoard == null)
                quaberixQuoteTBoard = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<QUABERIX.Component.Quote.QuaberixQuoteTBoard>(base.View, "qTBoardProvider");
            if (quaberixQuoteTBoard != null)
                quaberixQuoteTBoard.UnderlyingStockCodeKey = code;
        }

        internal void PostLoaded()
        {
            if (quaberixQuoteBoard == null)
                quaberixQuoteBoard = QUABERIX.Core.VisualTreeOper.FindFirstVisualChild<QUABERIX.Component.Quote.QuaberixQuoteBoard>(base.View, "boardControl");

            // The null-conditional call means focusing is skipped if the board still cannot be
            // found.
            quaberixQuoteBoard?.Focus();
        }
    }
}
