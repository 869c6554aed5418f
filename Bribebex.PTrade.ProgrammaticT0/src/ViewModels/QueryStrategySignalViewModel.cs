namespace Bribebex.PTrade.ProgrammaticT0.ViewModels
{
    using System.ComponentModel.Composition;
    using Bribebex.PBOXFAST.Infrastructure;
    using Bribebex.PTrade.Core;

    /// <summary>
    /// The query Strategy Signal view model.
    /// </summary>
    [Export("QueryStrategySignalViewModel", typeof(IPlugin))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class QueryStrategySignalViewModel : QueryPlugin
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryStrategySignalViewModel"/> class.
        /// </summary>
        public QueryStrategySignalViewModel()
        {
        }
    }
}
