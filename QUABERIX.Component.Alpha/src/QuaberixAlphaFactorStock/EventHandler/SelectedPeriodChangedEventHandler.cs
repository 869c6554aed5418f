/*
 * Handler signature taking a sender and a SelectedPeriodChangedEventArgs argument.
 */
namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.EventHandler
{
    public delegate void SelectedPeriodChangedEventHandler(object sender, SelectedPeriodChangedEventArgs args);
}
