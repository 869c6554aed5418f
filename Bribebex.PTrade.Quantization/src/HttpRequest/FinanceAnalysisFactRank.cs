/*
 * Holds one row of ten financial figures as plain mutable doubles. Each figure has its own private
 * field and a get/set pair with nothing between them. Nothing is computed, scaled or checked here,
 * so a reader gets back exactly what was last stored, and the filling code alone decides each
 * number's meaning. Every accessor carries NoInlining, so the JIT keeps each get and set as a real
 * method call instead of folding it into the caller.
 */
using System.Runtime.CompilerServices;

namespace Bribebex.PTrade.Quantization.HttpRequest
{
    public class FinanceAnalysisFactRank
    {
        /// <summary>
        /// All ten fields are non-nullable doubles that start at 0.0, so a figure that was never
        /// set reads the same as one set to zero.
        /// </summary>
        private double _percent;
        private double _cashFlow;
        private double _operatingRevenue;
        private double _operatingRevenueGrow;
        private double _netProfit;
        private double _netProfitGrow;
        private double _roe;
        private double _netProfitRatio;
        private double _naps;
        private double _napsGrow;

        #region Properties

        /// <summary>
        /// Property names are lower snake_case and differ from their backing fields; any code that
        /// binds these objects by member name sees these spellings, so renaming a property changes
        /// that binding.
        /// </summary>
        public double percent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _percent; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _percent = value; }
        }

        public double cash_flow
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _cashFlow; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _cashFlow = value; }
        }

        public double operating_revenue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _operatingRevenue; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _operatingRevenue = value; }
        }

        public double operating_revenue_grow
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _operatingRevenueGrow; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _operatingRevenueGrow = value; }
        }

        public double net_profit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _netProfit; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _netProfit = value; }
        }

        public double net_profit_grow
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _netProfitGrow; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _netProfitGrow = value; }
        }

        public double roe
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _roe; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _roe = value; }
        }

        public double net_profit_ratio
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _netProfitRatio; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _netProfitRatio = value; }
        }

        public double naps
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _naps; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _naps = value; }
        }

        /// <summary>
        /// Setters take any double, including NaN, infinities and negatives, and store it
        /// unchanged.
        /// </summary>
        public double naps_grow
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get { return _napsGrow; }
            [MethodImpl(MethodImplOptions.NoInlining)]
set { _napsGrow = value; }
        }

        #endregion Properties
    }
}
