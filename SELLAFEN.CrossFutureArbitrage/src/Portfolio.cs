/*
 * Holds one portfolio's settings and its observable collection of PortfolioElement entries. Every
 * property reads and writes its value through Setting's GetValue/SetValue, passing a lambda that
 * names the property itself.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace SELLAFEN.CrossFutureArbitrage
{
    public class Portfolio : Setting
    {
        public ObservableCollection<PortfolioElement> PortfolioElementCollection
        {
            get { return GetValue(() => PortfolioElementCollection); }
            set { SetValue(() => PortfolioElementCollection, value); }
        }
        public string Name { get { return GetValue(() => Name); } set { SetValue(() => Name, value); } }
        public string PortfolioID { get { return GetValue(() => PortfolioID); } set { SetValue(() => PortfolioID, value); } }

        /// <summary>
        /// 1倍为传统的套利模型，每个元素的手数比例为1:1，当套利比例不为1:1时，需要更改分母
        /// </summary>
        public double BasisDivider { get { return GetValue(() => BasisDivider); } set { SetValue(() => BasisDivider, value); } }

        public bool IsOk { get { return GetValue(() => IsOk); } set { SetValue(() => IsOk, value); } }

        /// <summary>
        /// Begins with an empty collection rather than null, so elements can be added at once.
        /// BasisDivider starts at 1 to match the one-to-one default, and IsOk starts true.
        /// </summary>
        public Portfolio()
        {
            PortfolioElementCollection = new ObservableCollection<PortfolioElement>();
            BasisDivider = 1;
            IsOk = true;
        }
    }
}
