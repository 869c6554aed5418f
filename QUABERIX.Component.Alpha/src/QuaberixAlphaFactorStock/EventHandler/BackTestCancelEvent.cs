/*
 * Handler signature for IBackTestService's cancel event, with plain EventArgs.
 */
using System;

namespace QUABERIX.Component.Alpha.QuaberixAlphaFactorStock.EventHandler
{
    public delegate void BackTestCancleEvent(object sender, EventArgs e);
}
