/*
 * Holds the outcome of a batch delete of test models: models whose deletion succeeded go in one
 * list and failed ones in the other, and both start empty rather than null.
 */
using System.Collections.Generic;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorAnalysis.Entity
{
    public class DeleteTestModelResult
    {
        public List<FactorAnalysisTestModel> Success { get; set; } = new List<FactorAnalysisTestModel>();
        public List<FactorAnalysisTestModel> Failed { get; set; } = new List<FactorAnalysisTestModel>();
    }
}
