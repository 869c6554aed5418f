/*
 * Logs chosen T2 packets off the caller's thread. Log only queues the request id, function number,
 * raw buffer, log name and enqueue time, and a background task started by the static constructor
 * drains that queue. For each packet whose function number is in a fixed set, the task opens one
 * shared unpacker on the buffer and writes a JSON-like rendering of its rows to the named log.
 * Other packets are skipped, and an unpacking error is logged for that packet without stopping the
 * loop.
 */
using TORREBEX.Communication;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Bribebex.TradeApi
{
    public static class ApiLogHelper
    {
        /// <summary>
        /// The log that T2 requests and their errors are written to.
        /// </summary>
        public const string T2LogName = "T2";

        /// <summary>
        /// Function numbers whose packets are written out; the consumer skips all others.
        /// </summary>
        private static readonly HashSet<int> _vRcvApis;

        /// <summary>
        /// Items are (request id, function number, buffer, log name, enqueue time), added by Log
        /// and taken in order by the consumer task.
        /// </summary>
        private static readonly BlockingCollection<Tuple<long, int, byte[], string, DateTime>> _packets;

        /// <summary>
        /// Reused for every packet; only the consumer task uses it, so packets are unpacked one at
        /// a time.
        /// </summary>
        private static T2UnPacker _t2unpacker;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static ApiLogHelper()
        {
            _packets = new BlockingCollection<Tuple<long, int, byte[], string, DateTime>>();
            _t2unpacker = new T2UnPacker(new byte[] { });
            _vRcvApis = new HashSet<int>
            {
                362100, 362200, 362201, 362202,
                362203, 362208, 362205, 362206,
                362207, 362210, 362209, 362204,
                362615, 362220, 362221,
                362222, 362223, 362227, 362229,
                362224, 362225, 362239, 362240,
                362245, 362818, 362250, 362251,
                362252, 362253, 362213, 362214,
                362300, 362301,
                362828, 362303, 362302, 362211,
                362212, 362400, 362401, 362402,
                333002, 333017, 332630, 332631,
                333037, 333034, 333035, 333036,
                332703, 332702, 332712, 332713,
                338011, 338012, 338031, 338202,
                338217, 362215, 362216, 362217,
                362218, 362219, 362233, 362234,
                362235, 362236, 362237, 362238,
                363017, 363018, 363001, 360016,
                360017, 363026, 363033, 362241,
                362244, 362242, 5180999, 5180014,
                5180010, 362504, 362546, 5180205,
                5180015, 5180951
            };

            Task.Run(() =>
            {
                Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
                // Nothing here calls CompleteAdding, so this blocks waiting for packets for the
                // life of the process.
                foreach (var p in _packets.GetConsumingEnumerable())
                {
                    try
                    {
                        if (!_vRcvApis.Contains(p.Item2))
                            continue;
                        _t2unpacker.Open(p.Item3);
                        // The time logged is when Log queued the packet, not when it was unpacked.
                        LogTool.LogInfo($"【流水号{p.Item1}】【功能号{p.Item2}】 {_t2unpacker.UnpackToString()} 修改时间:{p.Item5}", p.Item4);
                    }
                    catch (Exception e) { UcfContext.LogException(e, $"【流水号{p.Item1}】【功能号{p.Item2}】解包异常"); }
                }
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Log(long requestId, int functionNo, byte[] buffer, string location)
        {
            // The buffer array is queued by reference, not copied, so changes the caller makes
            // before it is consumed show up in the log.
            _packets.Add(Tuple.Create(requestId, functionNo, buffer, location, DateTime.Now));
        }

        /// <summary>
        /// Every value is written as a quoted string, and more than one row is wrapped in an array;
        /// two rows with columns a and b give [{"a":"1","b":"2"},{"a":"3","b":"4"}].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string UnpackToString(this IT2UnPacker i)
        {
            StringBuilder o = new StringBuilder();
            if (i.RowCount > 1)
                o.Append("[");
            while (!i.IsEOF)
            {
                o.Append("{");
                for (int k = 0; k < i.ColumnCount; ++k)
                {
                    string fmt = i.GetColName(k);
                    o.Append(string.Format("\"{0}\":", fmt));
                    o.Append("\"");
                    // These three columns get a fixed message instead of their content.
                    if (fmt == "mxifwy" || fmt == "mxlwly" || fmt == "yymxly")
                    {
                        o.Append("暂不支持6537等系列大无米情报的下发");
                    }
                    else if (i.GetColType(k) == 82)
                    {
                        // A type 82 column holds a nested packet: it is unpacked with a pooled
                        // unpacker, rendered inside the quotes by recursion, and the unpacker is
                        // released; a null raw value leaves the quotes empty.
                        var fff = i.GetRaw(fmt);
                        if (fff != null)
                        {
                            var tester = PTradeT2UnpackerTool.GetT2UnPacker(fff);
                            o.Append(tester.UnpackToString());
                            PTradeT2UnpackerTool.ReleaseT2UnPacker(tester);
                        }
                    }
                    else
                    {
                        o.Append(i.GetStr(fmt));
                    }

                    // The last value's closing quote comes with the brace below.
                    if (k < i.ColumnCount - 1)
                        o.Append("\",");
                }

                o.Append(@"""}");
                if (i.RowNo < i.RowCount - 1u)
                    o.Append(",");
                i.Next();
            }
            if (i.RowCount > 1)
                o.Append("]");
            return o.ToString();
        }
    }
}
