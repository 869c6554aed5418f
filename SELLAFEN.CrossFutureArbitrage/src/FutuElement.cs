/*
 * Holds one futures entry with its handicap and latest quote snapshot, each read and written
 * through the inherited GetValue and SetValue helpers.
 */
using SELLAFEN.DataCenter;
using QUABERIX.Common.Models;
using System.Windows;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class FutuElement : Setting
    {
        public PortfolioElement Futu
        {
            get { return GetValue(() => Futu); }
            set { SetValue(() => Futu, value); }
        }
        public FutureHandicap Handicap
        {
            get { return GetValue(() => Handicap); }
            set { SetValue(() => Handicap, value); }
        }

        public QuoteSnapshot LastSnapShot
        {
            get { return GetValue(() => LastSnapShot); }
            set { SetValue(() => LastSnapShot, value); }
        }

        public FutuElement()
        {
            // An empty snapshot here keeps LastSnapShot non-null right after construction, before
            // any quote is assigned.
            LastSnapShot = new QuoteSnapshot();
        }
    }
}
