/*
 * Handler signature for IBackTestService's error event, receiving a message string.
 */
namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.EventHandler
{
    public delegate void BackTestErrorEvent(object sender, string errorMessage);
}
