/*
 * Event signatures for a factor analysis run: start and completion pass the
 * FactorAnalysisTestModel itself, while the error event passes a Result of that model.
 */
using QUABERIX.Component.Alpha.Common;
using QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity;
using System;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.EventHandler
{
    public delegate void FactorAnalysisCompleteEvent(object sender, FactorAnalysisTestModel result);
    public delegate void FactorAnalysisErrorEvent(object sender, Result<FactorAnalysisTestModel> result);
    public delegate void FactorAnalysisStartEvent(object sender, FactorAnalysisTestModel result);
}
