/*
 * Handler signature for back-test progress, receiving the sender and a BackTestProgress value.
 */
using System;
using QUABERIX.Component.Alpha.Common;

namespace QUABERIX.Component.Alpha.Common.EventHandler
{
    public delegate void BackTestProgressEvent(object sender, BackTestProgress progress);
  
}
