/*
 * Queues T2 messages and replies from the running application and forwards them as T2Record trees
 * to a separate debugger process over .NET Remoting IPC. Callers only enqueue. A background
 * consumer, started by the static constructor, drains the queue, finishes parsing each packet and
 * calls the remote IDebug proxy. OpenDebugger brings an existing debugger window forward, or
 * launches one and drops the cached proxy.
 */
using TORREBEX.Communication;
using Bribebex.WPF.Core;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading.Tasks;
using TORREBEX.WPF.Core;

namespace Bribebex.Debug
{
    public class DebugHelper
    {
        public const string DEBUG_NAME = "Debugger";
        public const string DEBUG_TITLE = "终端调试工具";
        public const string DEBUG_URL = "ipc://DebugChannel/Debug";

        /// <summary>
        /// Runs once per AppDomain. It registers the IPC client channel before any proxy is created
        /// and starts the consumer loop on a pool thread.
        /// </summary>
        static DebugHelper()
        {
            dataHandler = new T2DataHandler();
            ChannelServices.RegisterChannel(new IpcClientChannel(), false);
            Task.Run(() => QueueConsumer.Instance.ConsumeRecords());
        }

        private static IDebug debugService = null;

        /// <summary>
        /// Activator.GetObject only builds a proxy and does not contact the server. If no debugger
        /// is listening, the error shows up on the first WriteRecord, which the consumer catches.
        /// </summary>
        protected static IDebug Debug
        {
            get
            {
                if (debugService == null)
                {
                    debugService = (IDebug)Activator.GetObject(typeof(IDebug), DEBUG_URL);
                }
                return debugService;
            }
        }

        public static void OpenDebugger(string path)
        {
            foreach (var process in Process.GetProcessesByName(DEBUG_NAME))
            {
                if (process.MainWindowTitle == DEBUG_TITLE)
                {
                    Win32.SwitchToThisWindow(process.MainWindowHandle, true);
                    return;
                }
            }

            // Clears the cached proxy so that it is created again for the newly started process.
            debugService = null;
            Process.Start(path);
        }

        private static IT2DataHandler dataHandler = null;
        private static readonly BlockingCollection<PacketData> packetQueue = new BlockingCollection<PacketData>();

        public static void SendT2Message(IT2ESBMessage esbmsg, long id)
        {
            // The header is parsed now, on the caller's thread; the consumer parses the body bytes
            // later.
            packetQueue.Add(new PacketData
            {
                Time = DateTime.Now,
                SerialNumber = id,
                FunctionNo = esbmsg.FunctionID,
                Packet = Packet.CreateFromEsbmsg(esbmsg),
                Data = esbmsg.MsgBody
            });
        }

        public static void SendT2Return(byte[] data, int functionNo)
        {
            // There is no ESB header here, so Packet stays null and the consumer parses the bytes
            // as a bare body. The serial number is the time-of-day tick count.
            packetQueue.Add(new PacketData
            {
                Time = DateTime.Now,
                SerialNumber = DateTime.Now.TimeOfDay.Ticks,
                FunctionNo = functionNo,
                Data = data
            });
        }

        [Serializable]
        private sealed class QueueConsumer
        {
            public static readonly QueueConsumer Instance = new QueueConsumer();

            internal void ConsumeRecords()
            {
                // Blocks while the queue is empty and handles entries in the order they were
                // added.
                foreach (var tmp in DebugHelper.packetQueue.GetConsumingEnumerable())
                {
                    try
                    {
                        // Record's constructor stamps the consumer thread's id; Time is then
                        // overwritten with the enqueue time.
                        var t2Record = new T2Record
                        {
                            Time = tmp.Time,
                            SerialNumber = tmp.SerialNumber,
                            FunctionNo = tmp.FunctionNo
                        };
                        if (tmp.Packet == null)
                        {
                            t2Record.Packet = Packet.CreateFromRawdata(tmp.Data);
                        }
                        else
                        {
                            tmp.Packet.AddBody(tmp.Data);
                            t2Record.Packet = tmp.Packet;
                        }

                        DebugHelper.Debug.WriteRecord(t2Record);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e.Message);
                    }
                }
            }
        }
    }
}
