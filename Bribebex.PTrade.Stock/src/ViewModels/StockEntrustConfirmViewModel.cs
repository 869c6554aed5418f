/*
 * View model for the stock entrust confirmation dialog. It exposes bindable values: entrust mode,
 * bond trader info for both sides, notice number and text, and settle type. Each value is kept in
 * the base class's GetValue/SetValue store under its property expression. The two trader info
 * strings start as null, and OnOpened turns their state at opening time into the two Has flags the
 * view can bind to.
 */
using Bribebex.PBOXFAST.Infrastructure;
using Bribebex.PTrade.Core;
using Bribebex.TradeApi;
using Bribebex.WPF.Core;

namespace Bribebex.PTrade.Stock.ViewModels
{
    public class StockEntrustConfirmViewModel : EntrustConfirmPlugin
    {
        public StockEntrustConfirmViewModel()
            : base()
        {
            // Because these start as null, both Has flags come out false unless trader info is
            // assigned between construction and opening.
            BondTraderInfo = null;
            OppoBondTraderInfo = null;
        }

        public EntrustMode EntrustMode
        {
            get { return GetValue(()=> EntrustMode); }
            set { SetValue(()=> EntrustMode, value); }
        }

        public bool IsStarMarketBond
        {
            get { return GetValue(() => IsStarMarketBond); }
            set { SetValue(() => IsStarMarketBond, value); }
        }

        public bool HasTraderInfo
        {
            get { return GetValue(() => HasTraderInfo); }
            set { SetValue(() => HasTraderInfo, value); }
        }

        public string BondTraderInfo
        {
            get { return GetValue(() => BondTraderInfo); }
            set { SetValue(() => BondTraderInfo, value); }
        }

        public bool HasOppoTraderInfo
        {
            get { return GetValue(() => HasOppoTraderInfo); }
            set { SetValue(() => HasOppoTraderInfo, value); }
        }

        public string OppoBondTraderInfo
        {
            get { return GetValue(() => OppoBondTraderInfo); }
            set { SetValue(() => OppoBondTraderInfo, value); }
        }

        public int NoticeNo
        {
            get { return GetValue(() => NoticeNo); }
            set { SetValue(() => NoticeNo, value); }
        }

        public string NoticeInfo
        {
            get { return GetValue(() => NoticeInfo); }
            set { SetValue(() => NoticeInfo, value); }
        }

        public string SettleType
        {
            get { return GetValue(() => SettleType); }
            set { SetValue(() => SettleType, value); }
        }

        public override void OnOpened()
        {
            // Only null counts as absent, so any assigned string, even an empty one, sets the flag
            // to true. The flags are computed only here, so later changes to the info strings
            // leave them stale until the dialog is opened again.
            HasTraderInfo = BondTraderInfo == null ? false : true;
            HasOppoTraderInfo = OppoBondTraderInfo == null ? false : true;
        }
    }
}
