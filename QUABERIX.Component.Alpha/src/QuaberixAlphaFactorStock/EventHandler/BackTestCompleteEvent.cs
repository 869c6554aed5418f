/*
 * Handler signature for IBackTestService's completion event, receiving a BackTestResult.
 */
using QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.Entity;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.EventHandler
{
    public delegate void BackTestCompleteEvent(object sender, BackTestResult result);
}
