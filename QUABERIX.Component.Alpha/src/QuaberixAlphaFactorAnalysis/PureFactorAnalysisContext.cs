/*
 * Variant of FactorAnalysisContext that overrides only the analysis service factory, building
 * PureFactorAnalysisService from the already created Log and ConfigService without passing the
 * context itself; every other dependency and the login call are inherited.
 */
using TORREBEX.Log;
using QUABERIX.Component.Alpha.Common.Config;
using QUABERIX.Component.Alpha.Common.EventAggregatorService;
using QUABERIX.Component.Alpha.Common.MessageBox;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Service;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Service;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis
{
    public class PureFactorAnalysisContext : FactorAnalysisContext
    {
        protected override IFactorAnalysisService CreateFactorAnalysisService()
        {
            return new PureFactorAnalysisService(Log, ConfigService);
        }
    }
}
