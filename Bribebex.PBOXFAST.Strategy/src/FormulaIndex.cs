/*
 * Base for indexes computed through a formula engine; each instance builds its own engine.
 */
using QUABERIX.Engine.QFormula;

namespace Bribebex.PBOXFAST.Strategy
{
    public abstract class FormulaIndex : Index
    {
        private readonly QFormulaEngine _engine;

        protected QFormulaEngine Engine => _engine;

        public FormulaIndex() : base()
        {
            _engine = new QFormulaEngine();
        }
    }
}
