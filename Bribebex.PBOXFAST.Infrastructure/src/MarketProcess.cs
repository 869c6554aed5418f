/*
 * Hosts an external helper process, EmbeddingCTmq.exe, whose window is embedded in a host window,
 * and talks to it through WM_COPYDATA messages with JSON bodies in code page 936. OpenAsync shows
 * the notify screen and launches the helper on a background task; the helper's first message
 * (function 1) gives its message window and releases the launch wait, and OpenCompleted returns
 * the resulting Reply. After the host calls EmbedMarket, a function 1001 message gives the root
 * window, which is sized to the host and starts two watchdogs. One restarts the helper when its
 * process exits, the other kills it when heartbeats stop; Kill cancels both before shutting down.
 */
using System;
using System.Text;
using System.Threading;
using System.Diagnostics;
using Newtonsoft.Json;
using Bribebex.Core;
using Bribebex.WPF.Core;
using Bribebex.TradeApi;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Bribebex.PBOXFAST.Infrastructure
{
    public class MarketProcess
    {
        /// <summary>
        /// Win32 message id of WM_COPYDATA (0x4A), used by SendData.
        /// </summary>
        private const int WM_COPYDATA = 74;

        public static MarketProcess Instance { get { return Singleton<MarketProcess>.Instance; } }

        public MarketProcess()
        {
            _syncLock = new object();
            // Both events start unset; the first is released by the helper's handshake, the second
            // by the end of a launch attempt.
            _waitSignalProcess = new AutoResetEvent(false);
            _waitOpenCompleteProcess = new AutoResetEvent(false);
            _cTmqMonitorProcessHandle = IntPtr.Zero;
        }

        /// <summary>
        /// 等待连接完成
        /// </summary>
        /// <returns></returns>
        private Reply WaitOpenCompleted()
        {
            // A null reply means a launch is still pending, so the caller blocks until
            // DoConnectionDeal sets the event; as an AutoResetEvent, each Set releases one waiter.
            if (_openCompleteReply == null)
            {
                _waitOpenCompleteProcess.WaitOne();
            }

            return _openCompleteReply;
        }

        /// <summary>
        /// 连接通信进程
        /// </summary>
        private void ConnectProcess()
        {
            // Already connected, so a repeated OpenAsync starts nothing.
            if (_processStatus == MarketStatus.Success)
            {
                return;
            }

            // A failed attempt or a Kill may leave a helper running; it is killed by its recorded
            // pid before relaunching.
            if (_processStatus == MarketStatus.Failed)
            {
                KillProcess();
            }

            // Clearing the reply before resetting the event makes WaitOpenCompleted wait for this
            // attempt instead of returning the previous result.
            _openCompleteReply = null;
            _waitOpenCompleteProcess.Reset();
            // The launch and its 30 second wait run off the caller's thread, so OpenAsync returns
            // at once.
            Task.Run(() => DoConnectionDeal());
        }

        /// <summary>
        /// 启动通信进程并等待其返回嵌入句柄
        /// </summary>
        private void DoConnectionDeal()
        {
            // Every exit path stores a reply before setting the event, so a waiter in
            // WaitOpenCompleted is always released.
            if (!TryLaunchCTmqMonitorProcess())
            {
                _openCompleteReply = new Reply(-1, "Failed to launch the process!");
                _processStatus = MarketStatus.Failed;
                _waitOpenCompleteProcess.Set();
                return;
            }

            // Waits for HandleMessage to receive function 1; if 30000 ms pass without it, the
            // attempt fails and the launched process is left for the next ConnectProcess to kill.
            if (!_waitSignalProcess.WaitOne(30000))
            {
                _openCompleteReply = new Reply(-1, "Wait for the process timed out!");
                _processStatus = MarketStatus.Failed;
                _waitOpenCompleteProcess.Set();
                return;
            }

            // The reply is assigned before the event is set, so a waiter woken here reads it.
            _processStatus = MarketStatus.Success;
            _openCompleteReply = new Reply();
            _waitOpenCompleteProcess.Set();
        }

        /// <summary>
        /// 连接通信进程 所有的交互都后台异步执行 外部可以收听通道也可以使用返回结果
        /// </summary>
        public void OpenAsync()
        {
            LaunchSelf();
            ConnectProcess();
        }

        public async Task<Reply> OpenCompleted()
        {
            // Blocks a thread-pool thread rather than the caller; success is the parameterless
            // Reply, failures carry -1 and a text.
            return await Task.Run(() => WaitOpenCompleted());
        }

        /// <summary>
        /// 通知关闭连接 可能已经连接成功 也可能正在连接中
        /// </summary>
        public void Kill()
        {
            // Cancelling first makes the exit watchdog ignore the helper's exit and skip the
            // restart, and stops the heartbeat loop; status Failed makes the next OpenAsync kill
            // any remaining helper before launching.
            _notifyCts?.Cancel();
            _processStatus = MarketStatus.Failed;
            TerminateSelf();
            // Function 2 with an empty body is sent to the helper's message window on a background
            // task.
            NotifyKill();
        }

        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="data"></param>
        public void HandleMessage(COPYDATASTRUCT data)
        {
            // dwData carries the function id and lpData holds cbData bytes of code page 936 JSON,
            // copied out because the buffer is only valid while the message is handled.
            var functionID = (int)data.dwData;

            byte[] message = new byte[data.cbData];
            Marshal.Copy(data.lpData, message, 0, message.Length);
            // A missing key below yields null and ToString throws, and int.Parse throws on a
            // non-numeric handle, so a malformed message escapes this method.
            JObject jsonMessage = JsonConvert.DeserializeObject<JObject>(Encoding.GetEncoding(936).GetString(message));

            switch (functionID)
            {
                // Handshake: stores the helper's message window that SendData targets, releases
                // the launch wait and counts as a heartbeat.
                case 1:
                    {
                        _embedMarketHandle = (IntPtr)int.Parse(jsonMessage["hhwnd"].ToString());
                        _waitSignalProcess.Set();
                        _isNotifyAlive = true;
                        break;
                    }
                // Embed reply: records the helper's root window and tag, sizes the root window to
                // the host window given to EmbedMarket, then starts the watchdogs.
                case 1001:
                    {
                        _rootHandle = _rootHandle = (IntPtr)int.Parse(jsonMessage["whwnd"].ToString());
                        RemoteWindowTag = jsonMessage["tag"].ToString();
                        RECT rect = new RECT();
                        Win32.GetWindowRect(_processHandle, ref rect);
                        UpdateMarketSize(rect.Width, rect.Height);
                        StartNotify();
                        break;
                    }
                // Builds an EmbedStockInfo from the code and market fields and maps it to a quote
                // code through MarketExchangeTypeHelper.
                case 10002:
                    {
                        EmbedStockInfo embedStockInfo = new EmbedStockInfo()
                        {
                            StockCode = jsonMessage["code"].ToString(),
                            MarketType = (int)jsonMessage["market"]
                        };
                        jsonMessage["altCode"].ToString();

                        var quoteCode = MarketExchangeTypeHelper.EmbedStockInfoToQuoteCode(embedStockInfo);
                        break;
                    }
                // Heartbeat that keeps the watchdog in StartNotify from killing the helper.
                case 3:
                    _isNotifyAlive = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 嵌入父窗口
        /// </summary>
        /// <param name="handle"></param>
        public void EmbedMarket(IntPtr handle)
        {
            // The host window is kept so a restarted helper can be re-embedded and so message 1001
            // can read its size.
            _processHandle = handle;
            JObject message = new JObject();
            message.Add(new JProperty("phwnd", (int)handle));
            message.Add(new JProperty("type", "pbox"));
            // Function 1000 with the host window as a 32-bit int in phwnd and the type pbox.
            SendData(1000, message.ToString());
        }

        /// <summary>
        /// 更新MarketSize 如果没有嵌入也没有关系
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void UpdateMarketSize(int width, int height)
        {
            // Zero until message 1001 arrives, so resizes before embedding are ignored; the root
            // window is placed at 0,0 in the host.
            if (_rootHandle != IntPtr.Zero)
            {
                Win32.MoveWindow(_rootHandle, 0, 0, width, height, true);
            }
        }

        /// <summary>
        /// Passed to the helper on its command line and as wParam of every WM_COPYDATA sent;
        /// LaunchSelf opens the notify screen only while this is zero.
        /// </summary>
        public IntPtr NotifyHandle { get; set; }

        public string RemoteWindowTag { get; set; }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="functionId"></param>
        /// <param name="body"></param>
        public void SendData(int functionId, string body)
        {
            // Runs on a thread-pool thread because SendMessage blocks until the helper has handled
            // the message.
            Task.Run(() =>
            {
                COPYDATASTRUCT cData = new COPYDATASTRUCT();
                byte[] encodingBytes = Encoding.GetEncoding(936).GetBytes(body);
                cData.cbData = encodingBytes.Length;
                // The unmanaged copy is freed only after SendMessage returns, since the receiver
                // reads it during the call.
                cData.lpData = System.Runtime.InteropServices.Marshal.AllocHGlobal(encodingBytes.Length);
                cData.dwData = (IntPtr)functionId;
                System.Runtime.InteropServices.Marshal.Copy(encodingBytes, 0, cData.lpData, encodingBytes.Length);
                Win32.SendMessage(_embedMarketHandle, WM_COPYDATA, NotifyHandle, ref cData);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(cData.lpData);
            });
        }

        /// <summary>
        /// 启动自身
        /// </summary>
        private void LaunchSelf()
        {
            // Opens the PBOXFAST screen through the WindowManager and keeps it so TerminateSelf
            // can close it.
            if (NotifyHandle == IntPtr.Zero)
            {
                _notifyScreen = IoC.Get<IScreen>("PBOXFAST");
                IoC.Get<WindowManager>().ShowWindow(_notifyScreen, null, false, true);
            }
        }

        /// <summary>
        /// 终止自身
        /// </summary>
        private void TerminateSelf()
        {
            if (_notifyScreen != null)
            {
                _notifyScreen.TryClose();
                _notifyScreen = null;
            }
        }

        /// <summary>
        /// 重启通信进程
        /// </summary>
        private void RestartCTmqMonitorProcess()
        {
            // count++ tests before incrementing, so attempts are numbered 1 to 5 in the status
            // text; success on attempt 3 breaks with count 3, while five failures make the last
            // test 5 < 5 raise count to 6, which the check below treats as failure.
            int count = 0;
            while (count++ < 5)
            {
                PublishMarketDisconnected(string.Format("正在尝试第{0}次重启通信进程", count));
                if (TryLaunchCTmqMonitorProcess())
                {
                    if (_waitSignalProcess.WaitOne(30000))
                    {
                        break;
                    }

                    // A helper that never sends function 1 within 30 seconds is killed before the
                    // next attempt; a failed CreateProcess just retries.
                    KillProcess();
                }
            }

            if (count <= 5)
            {
                // Only on success: re-sends the embed request for the saved host window and
                // reports the connection as up.
                EmbedMarket(_processHandle);
                PublishMarketConnected();
                return;
            }

            PublishMarketDisconnected("重启通信进程失败");
        }

        private void NotifyKill()
        {
            SendData(2, string.Empty);
        }

        /// <summary>
        /// 启动进程监控和心跳检测
        /// </summary>
        private void StartNotify()
        {
            // Each call makes a new token; Kill cancels the latest one, and cancelling it ends
            // both loops below.
            var cts = new CancellationTokenSource();
            _notifyCts = cts;

            Task.Run(() =>
            {
                bool isRunning = true;
                while (isRunning)
                {
                    if (cts.IsCancellationRequested)
                    {
                        return;
                    }

                    // WaitForSingleObject returns 0 once the helper process has exited; otherwise
                    // it times out every 10000 ms and the loop rechecks cancellation.
                    if (Win32.WaitForSingleObject(_cTmqMonitorProcessHandle, 10000) == 0)
                    {
                        // An exit after cancellation was expected from Kill, so no restart
                        // follows.
                        if (cts.IsCancellationRequested)
                        {
                            return;
                        }

                        isRunning = false;
                        // Cancelling ends this round's heartbeat loop so it cannot kill the helper
                        // that the restart below launches.
                        cts.Cancel();
                        PublishMarketDisconnected("监控的进程挂了");
                    }
                }

                RestartCTmqMonitorProcess();
            });

            Task.Run(async () =>
            {
                // Each 10000 ms round clears the flag and messages 1 and 3 set it again; a round
                // with no heartbeat ends the loop and kills the helper, which the exit watchdog
                // then restarts. Task.Delay ignores the token, so cancellation is seen only after
                // the current delay.
                while (_isNotifyAlive && !cts.IsCancellationRequested)
                {
                    _isNotifyAlive = false;
                    await Task.Delay(10000);
                }

                if (!cts.IsCancellationRequested)
                {
                    KillProcess();
                }
            }, cts.Token);
        }

        /// <summary>
        /// 尝试启动通信进程
        /// </summary>
        private bool TryLaunchCTmqMonitorProcess()
        {
            STARTUPINFO si = new STARTUPINFO();
            PROCESS_INFORMATION pi = new PROCESS_INFORMATION();

            string commandLineArgs = string.Format("input {0}", NotifyHandle);
            // The path is resolved from the application folder. The notify handle lets
            // the helper reply.
            string path = string.Format(@"""{0}..\{1}\EmbeddingCTmq.exe"" {2}", AppDomain.CurrentDomain.BaseDirectory, "BribebexBinaries", commandLineArgs);

            // With a null application name, CreateProcess takes the executable from the quoted
            // first token of the command line.
            bool result = Win32.CreateProcess(null, path, null, null, false, 0, null, null, ref si, ref pi);
            if (result)
            {
                // The thread handle is not needed; the previous process handle is closed before
                // the new one replaces it, so only the latest helper is watched.
                CloseHandle(pi.hThread);
                if (_cTmqMonitorProcessHandle != IntPtr.Zero)
                {
                    CloseHandle(_cTmqMonitorProcessHandle);
                }

                _cTmqMonitorId = pi.dwProcessId;
                _cTmqMonitorProcessHandle = pi.hProcess;
            }

            return result;
        }

        /// <summary>
        /// 关闭通信进程
        /// </summary>
        private void KillProcess()
        {
            // Works from the stored pid; a pid with no live process yields null and nothing is
            // killed, and the pid is reset to 0 either way.
            var process = GetProcessByID(_cTmqMonitorId);
            process?.Kill();
            _cTmqMonitorId = 0;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// 根据 PID 获取进程
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        private Process GetProcessByID(int processId)
        {
            // Process.GetProcessById throws when no process has that id; any exception becomes
            // null.
            try
            {
                return Process.GetProcessById(processId);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 发布通信进程异常消息
        /// </summary>
        /// <param name="reason"></param>
        private void PublishMarketDisconnected(string reason)
        {
            // Publishes only when the container returns an event aggregator; otherwise the status
            // change is dropped.
            var eventAggregator = IoC.Get<IEventAggregator>();

            if (eventAggregator != null)
            {
                eventAggregator.GetEvent<PubSubEvent<MarketMessage>>().Publish(new MarketMessage
                {
                    IsProcessDown = true,
                    ErrorInfo = reason
                });
            }
        }

        /// <summary>
        /// Sent only after RestartCTmqMonitorProcess has brought a helper back.
        /// </summary>
        private void PublishMarketConnected()
        {
            var eventAggregator = IoC.Get<IEventAggregator>();

            if (eventAggregator != null)
            {
                eventAggregator.GetEvent<PubSubEvent<MarketMessage>>().Publish(new MarketMessage
                {
                    IsProcessDown = false,
                });
            }
        }

        private readonly object _syncLock;
        /// <summary>
        /// Set by handshake message 1 and awaited for 30 seconds after each launch.
        /// </summary>
        private AutoResetEvent _waitSignalProcess;
        /// <summary>
        /// Releases WaitOpenCompleted once a launch attempt has stored its Reply.
        /// </summary>
        private AutoResetEvent _waitOpenCompleteProcess;
        private IScreen _notifyScreen;
        private Reply _openCompleteReply;
        private CancellationTokenSource _notifyCts;

        /// <summary>
        /// Pid used by KillProcess; 0 after a kill.
        /// </summary>
        private int _cTmqMonitorId;
        /// <summary>
        /// Process handle watched by the exit watchdog in StartNotify.
        /// </summary>
        private IntPtr _cTmqMonitorProcessHandle;

        /// <summary>
        /// embed process root handle
        /// </summary>
        private IntPtr _rootHandle;

        /// <summary>
        /// Only Success makes ConnectProcess do nothing; Failed makes it kill the old helper first.
        /// </summary>
        private MarketStatus _processStatus;

        /// <summary>
        /// host window handle
        /// </summary>
        private IntPtr _processHandle;

        /// <summary>
        /// embed process handle
        /// </summary>
        private IntPtr _embedMarketHandle;
        /// <summary>
        /// Heartbeat flag set by messages 1 and 3 and cleared each round by the heartbeat loop.
        /// </summary>
        private bool _isNotifyAlive;
    }
}
