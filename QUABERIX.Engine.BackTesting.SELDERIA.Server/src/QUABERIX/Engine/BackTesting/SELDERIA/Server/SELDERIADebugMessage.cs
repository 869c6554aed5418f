/*
 * Carries a debug message from a remote backtest together with its time, execution id, file path
 * and remote address; status and text go to the DebugMessage base, and the rest is set through the
 * properties.
 */
using System;

namespace QUABERIX.Engine.BackTesting.SELDERIA.Server
{
    public class SELDERIADebugMessage : DebugMessage
    {
        private string executeId;
        private string filePath;
        private string remoteAddr;

        public SELDERIADebugMessage(DebugStatus status, string message, DateTime time, string executeId, string filePath, string remoteAddr) : base(status, message)
        {
            // Time belongs to the base type, so it is assigned here rather than passed to the base
            // constructor.
            Time = time;
            ExecuteId = executeId;
            FilePath = filePath;
            RemoteAddr = remoteAddr;
        }

        public string ExecuteId
        {
            get => executeId;
            set => executeId = value;
        }

        public string FilePath
        {
            get => filePath;
            set => filePath = value;
        }

        public string RemoteAddr
        {
            get => remoteAddr;
            set => remoteAddr = value;
        }
    }
}
