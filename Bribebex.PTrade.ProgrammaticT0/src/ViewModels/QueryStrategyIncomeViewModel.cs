namespace Bribebex.PTrade.ProgrammaticT0.ViewModels
{
    using System.ComponentModel.Composition;
    using Bribebex.PBOXFAST.Infrastructure;

    /// <summary>
    /// The query strategy income view model.
    /// </summary>
    [Export("QueryStrategyIncomeViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryStrategyIncomeViewModel : T0TradePlugin
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryStrategyIncomeViewModel"/> class.
        /// </summary>
        public QueryStrategyIncomeViewModel()
        {
        }
    }
}
