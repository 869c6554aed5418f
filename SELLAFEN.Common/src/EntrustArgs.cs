using System;

namespace SELLAFEN.Common
{
    public delegate void EntrustEventHandler(EntrustArgs args);

    /// <summary>Tells that an arbitrage scheme asks for its orders to be placed.</summary>
    public class EntrustArgs : EventArgs
    {
    }
}
