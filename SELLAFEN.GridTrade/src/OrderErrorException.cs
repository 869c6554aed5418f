using System;

namespace SELLAFEN.GridTrade
{
    /// <summary>
    /// A grid level's order was refused; the monitor item that runs the level stops on it.
    /// </summary>
    public class OrderErrorException : Exception
    {
        public Response response;

        public override string Message
        {
            get { return response?.ErrorInfo ?? base.Message; }
        }
    }
}
