/*
 * Drives a remote Python debugging session for a code editor through the PythonTools debugger.
 * Attach either builds a DebugSession relay on a free loopback port and attaches a
 * PythonRemoteProcess to it, or attaches straight to port 5678. After that, process events fill in
 * the owner editor's call stack, locals, current line and watch list. User commands and event
 * handlers all run under one shared lock. Initialize must supply the owner before any attach,
 * because most paths call into it.
 */
using QUABERIX.Tool.CodeEditor.Controls;
using QUABERIX.Tool.CodeEditor.Python.Debug;
using Microsoft.PythonTools.Debugger;
using Microsoft.PythonTools.Debugger.Remote;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using TORREBEX.Log;


namespace QUABERIX.Tool.CodeEditor.Python
{
    /// <summary>
    /// python远程调试服务
    /// </summary>
    public class PythonRemoteDebugService : IDebugService
    {
        #region Fields and Properties

        /// <summary>
        /// One monitor guards both user commands and debugger callbacks; it is re-entrant, so
        /// handlers can call SetBreakpoints or SetCurrentThreadCallStack while holding it.
        /// </summary>
        private object _sync = new object();

        /// <summary>
        /// Set by Initialize; until then, any path that updates the editor would dereference null.
        /// </summary>
        private CodeEditor _owner = null;

        /// <summary>
        /// 调试进程
        /// </summary>
        private PythonProcess _process;

        /// <summary>
        /// 当前调试线程
        /// </summary>
        private PythonThread _thread;

        /// <summary>
        /// 文件路径
        /// </summary>
        private string _filePath;

        /// <summary>
        /// 调试断点集合
        /// </summary>
        private List<PythonBreakpoint> _breakpoints = new List<PythonBreakpoint>();

        /// <summary>
        /// Only the Attach overload that takes a remote address creates a relay; it is disposed in
        /// Detach, or at once when attaching fails.
        /// </summary>
        private DebugSession _session;

        /// <summary>
        /// 启动调试地址
        /// </summary>
        public const string RemoteDebugConnectString = "tcp://quaberix@localhost:5678";

        /// <summary>
        /// 调试状态变更
        /// </summary>
        public override event EventHandler DebugStatusChanged;

        /// <summary>
        /// Raised by the Attached and Breaked setters.
        /// </summary>
        protected virtual void OnDebugStatusChanged()
        {
            DebugStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool _attached;
        /// <summary>
        /// 是否附加调试
        /// </summary>        
        public override bool Attached
        {
            get
            {
                return _attached;
            }
            set
            {
                // Events fire only on a real change, so setting the same value again raises
                // nothing.
                if (value == _attached)
                {
                    return;
                }
                _attached = value;
                OnDebugStatusChanged();
            }
        }

        private bool _breaked;
        /// <summary>
        /// 是否已断点
        /// </summary>
        public override bool Breaked
        {
            get
            {
                return _breaked;
            }
            set
            {
                if (value == _breaked)
                {
                    return;
                }
                _breaked = value;
                OnDebugStatusChanged();
            }
        }

        #endregion
        /// <summary>
        /// 1. 先启动一个python程序，python进入listening状态
        /// 2. 连接python
        /// </summary>
        /// <param name="connectString"></param>
        public void DoAttach(string connectString)
        {
            try
            {
                // On failure the error is logged and the method returns before any handler is
                // wired or Attached is set, which leaves _process null for the caller to check.
                _process = PythonRemoteProcess.Attach(new Uri(connectString), true);
            }
            catch (Exception ex)
            {
                HsLogger.Instance.LogInfo($"DoAttach failed: {connectString} {ex}");
                return;
            }

            // All handlers are subscribed before StartListening, so events raised once listening
            // begins reach them.
            _process.Connected += OnConnected;
            _process.ProcessLoaded += OnProcessLoaded;
            _process.ModuleLoaded += OnModuleLoaded;
            _process.ThreadCreated += OnThreadCreated;
            _process.BreakpointBindFailed += OnBreakpointBindFailed;
            _process.BreakpointBindSucceeded += OnBreakpointBindSucceeded;
            _process.BreakpointHit += OnBreakpointHit;
            _process.EntryPointHit += OnEntryPointHit;
            _process.AsyncBreakComplete += OnAsyncBreakComplete;
            _process.ExceptionRaised += OnExceptionRaised;
            _process.ProcessExited += OnProcessExited;
            _process.StepComplete += OnStepComplete;
            _process.ThreadExited += OnThreadExited;
            _process.DebuggerOutput += OnDebuggerOutput;
            _process.StartListening();
            // Attached turns true here, before OnConnected has pushed any breakpoints.
            Attached = true;
        }

        /// <summary>
        /// 传入
        /// executeId 用于激活WS
        /// remoteAddr 在已知远程主机地址的情况下可以加速地址获取
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="remoteAddr"></param>
        /// <param name="executeId"></param>
        public void Attach(string filePath, string remoteAddr, string executeId, string route = null)
        {
            // An existing session is detached first, so only one process and one relay are live at
            // a time.
            if (Attached)
            {
                Detach();
            }
            _filePath = filePath;

            _session = new DebugSession();
            var freePort = _session.Initialize(remoteAddr, executeId, route);
            var connectString = $"tcp://quaberix@localhost:{freePort}";
            DoAttach(connectString);
            // DoAttach leaves _process null when it fails, so a null here means the relay has no
            // debugger and is torn down.
            if (_process == null)
            {
                _session.Dispose();
                _session = null;
            }
        }

        /// <summary>
        /// FilePath, RemoteAddr and ExecuteId are required, and a missing one makes the call return
        /// silently. Route is optional and stays null when absent.
        /// </summary>
        public override void Attach(Dictionary<string, string> @params)
        {
            string filePath = null;
            if (!@params.TryGetValue("FilePath", out filePath))
            {
                return;
            }

            string remoteAddr = null;
            if (!@params.TryGetValue("RemoteAddr", out remoteAddr))
            {
                return;
            }

            string executeId = null;
            if (!@params.TryGetValue("ExecuteId", out executeId))
            {
                return;
            }

            string route = null;
            @params.TryGetValue("Route", out route);

            Attach(filePath, remoteAddr, executeId, route);
        }

        public override void Attach(string filePath)
        {
            if (Attached)
            {
                Detach();
            }
            _filePath = filePath;
            // This overload uses the fixed local address directly, with no DebugSession relay.
            DoAttach(RemoteDebugConnectString);
        }

        public override void Break()
        {
            lock (_sync)
            {
                _process.Break();
            }
        }

        public override void Continue()
        {
            lock (_sync)
            {
                _process.Continue();
                // Line -1 clears the current-line marker while the program runs.
                _owner.UpdateCurrentLine(-1);
                Breaked = false;
            }
        }

        public override void Detach()
        {
            lock (_sync)
            {
                // With no process this is a no-op; the early return also skips resetting Breaked
                // below.
                if (_process == null)
                {
                    return;
                }

                // The process is released before the editor state is cleared, and the relay is
                // disposed last, after the pause.
                _process.Detach();
                _process.Dispose();
                _process = null;

                Attached = false;
                _breakpoints.Clear();
                _owner.UpdateCallStack(Enumerable.Empty<string>());
                _owner.UpdateLocalVariable(Enumerable.Empty<KeyValuePair<string, string>>());
                _owner.UpdateCurrentLine(-1);

                //Remote端会收到SendAll Failed WSAECONNABORTED PythonRemoteProcess.SendAsync(Socket socket, byte[] buffer)，此时进程并且闪退
                Thread.Sleep(200);
                _session?.Dispose();
            }
            // Set outside the lock, so DebugStatusChanged listeners run after the lock is
            // released.
            Breaked = false;
        }

        public override void Stop()
        {
            Detach();
        }

        public override void StepOver()
        {
            lock (_sync)
            {
                // A step only happens when a break or step event has recorded a thread, but the
                // marker and Breaked are cleared either way.
                if (_thread != null)
                {
                    _thread.StepOver();
                }
                _owner.UpdateCurrentLine(-1);
                Breaked = false;
            }
        }

        public override void StepInto()
        {
            lock (_sync)
            {
                if (_thread != null)
                {
                    _thread.StepInto();
                }
                _owner.UpdateCurrentLine(-1);
                Breaked = false;
            }
        }

        public override void StepOut()
        {
            lock (_sync)
            {
                if (_thread != null)
                {
                    _thread.StepOut();
                }
                _owner.UpdateCurrentLine(-1);
                Breaked = false;
            }
        }

        private void OnDebuggerOutput(object sender, OutputEventArgs e)
        {
            lock (_sync)
            {
                _owner.DebuggerOutput(e.Output);

                HsLogger.Instance.LogInfo("OnDebuggerOutput");
                HsLogger.Instance.LogInfo(e.Output ?? "");
            }
        }

        private void OnThreadExited(object sender, ThreadEventArgs e)
        {
            lock (_sync)
            {
                HsLogger.Instance.LogInfo("OnThreadExited");
            }
        }

        private void OnStepComplete(object sender, ThreadEventArgs e)
        {
            lock (_sync)
            {
                _thread = e.Thread;
                // A step that lands outside the edited file is stepped out again, so the editor
                // only stops in its own file. A thread with no frames also gives null here and is
                // stepped out.
                if (_thread.Frames.FirstOrDefault()?.FileName != _filePath)
                {
                    _thread.StepOut();
                    return;
                }

                SetCurrentThreadCallStack(e.Thread);
                EvalWatch(e.Thread, _owner.OutputView.WatchList);
                Breaked = true;

                HsLogger.Instance.LogInfo("OnStepComplete");
            }
        }

        /// <summary>
        /// Frames[0] is the top frame, which supplies the locals and the current line. Each
        /// call-stack entry reads like "File:a.py Line:12 Function:f".
        /// </summary>
        private void SetCurrentThreadCallStack(PythonThread thread)
        {
            lock (_sync)
            {
                _owner.UpdateCallStack(thread.Frames.Select(b => $"File:{b.FileName} Line:{b.LineNo} Function:{b.FunctionName}"));
                _owner.UpdateLocalVariable(thread.Frames[0].Locals.Select(b => new KeyValuePair<string, string>(b.ChildName, b.StringRepr)));
                _owner.UpdateCurrentLine(thread.Frames[0].LineNo);
            }
        }

        private void OnProcessExited(object sender, ProcessExitedEventArgs e)
        {
            lock (_sync)
            {
                HsLogger.Instance.LogInfo("OnProcessExited");
                HsLogger.Instance.LogInfo($"{e.ExitCode} {e.ToString()}");
            }
        }

        private void OnExceptionRaised(object sender, ExceptionRaisedEventArgs e)
        {
            lock (_sync)
            {
                HsLogger.Instance.LogInfo("OnExceptionRaised");
                HsLogger.Instance.LogInfo(e.Exception.Description + " " + e.Exception.TypeName + " " + e.Exception.ToString());
                try
                {
                    // The raising thread is resumed, so exceptions are logged but never stop
                    // execution; any failure to resume is ignored.
                    e.Thread.Resume();
                }
                catch
                {

                }
            }
        }

        private void OnAsyncBreakComplete(object sender, ThreadEventArgs e)
        {
            lock (_sync)
            {
                HsLogger.Instance.LogInfo("OnAsyncBreakComplete");
            }
        }

        private void OnEntryPointHit(object sender, ThreadEventArgs e)
        {
            lock (_sync)
            {
                HsLogger.Instance.LogInfo("OnEntryPointHit");
            }
        }

        //IPython的远程调试都不是完美的调试，会忽略匹配不了的断点，手动作用域设定不符合预期的断点或者卡死，能畅行的时候是发送msg beforesend modules after
        private void OnBreakpointHit(object sender, BreakpointHitEventArgs e)
        {
            lock (_sync)
            {
                // The hit thread is recorded so that the step commands act on it.
                _thread = e.Thread;
                SetCurrentThreadCallStack(e.Thread);
                EvalWatch(e.Thread, _owner.OutputView.WatchList);
                Breaked = true;

                HsLogger.Instance.LogInfo("OnBreakpointHit");
                HsLogger.Instance.LogInfo($"{e.Breakpoint.Filename} {e.Breakpoint.LineNo}");
            }
        }

        private void OnBreakpointBindSucceeded(object sender, BreakpointEventArgs e)
        {
            lock (_sync)
            {
                Console.WriteLine("OnBreakpointBindSucceeded");

                HsLogger.Instance.LogInfo("OnBreakpointBindSucceeded");
                HsLogger.Instance.LogInfo($"{e.Breakpoint.Filename} {e.Breakpoint.LineNo}");
            }
        }

        private void OnBreakpointBindFailed(object sender, BreakpointEventArgs e)
        {
            lock (_sync)
            {
                Console.WriteLine("OnBreakpointBindFailed");

                HsLogger.Instance.LogInfo("OnBreakpointBindFailed");
            }
        }

        private void OnThreadCreated(object sender, ThreadEventArgs e)
        {
            lock (_sync)
            {
                Console.WriteLine("OnThreadCreated");
                
                HsLogger.Instance.LogInfo("OnThreadCreated");
            }
        }

        /// <summary>
        /// Because this is async void, only the part before the first await runs under the caller's
        /// lock. Later evaluations and value updates happen on continuations with no lock held.
        /// </summary>
        async private void EvalWatch(PythonThread thread, IEnumerable<WatchObject> items)
        {
            foreach (var item in items)
            {
                // Each watch is evaluated in the thread's top frame; with no frame, the remaining
                // watches are left unchanged.
                if (thread?.Frames?.FirstOrDefault() is PythonStackFrame frame)
                {
                    if (string.IsNullOrWhiteSpace(item.Key))
                    {
                        continue;
                    }

                    var result = await frame.ExecuteTextAsync(item.Key, PythonEvaluationResultReprKind.Normal);
                    // An evaluation error is shown as the watch's value instead of a result.
                    if (!string.IsNullOrWhiteSpace(result.ExceptionText))
                    {
                        item.Value = result.ExceptionText;
                        continue;
                    }

                    item.Value = result.StringRepr;
                    if (result.IsExpandable)
                    {
                        //lazy
                        item.Children = new Lazy<IEnumerable<WatchObject>>(() => item.Expandable && item.ChildrenFactory != null ? item.ChildrenFactory() : Enumerable.Empty<WatchObject>());
                        item.Expandable = result.IsExpandable;
                        item.ChildrenFactory = ()=>GetChildren(result);
                        continue;
                    }
                }
                else
                {
                    return;
                }
            }
        }

        private IEnumerable<WatchObject> GetChildren(PythonEvaluationResult result)
        {
            try
            {
                // GetChildren runs inside the try, but Select is deferred, so the WatchObjects are
                // only built when enumerated. Each child gets its own factory, so expansion
                // recurses one level per access.
                return result.GetChildren(5000).Select(async => new WatchObject
                {
                    Key = async.Expression,
                    Value = async.StringRepr,
                    Expandable = async.IsExpandable,
                    Type = async.TypeName,
                    ChildrenFactory = () => GetChildren(async)
                });
            }
            catch (Exception ex)
            {
                // If fetching children fails, the node shows no children.
                return new List<WatchObject>();
            }
        }

        /// <summary>
        /// 设置断点
        /// </summary>
        public override void SetBreakpoints()
        {
            lock (_sync)
            {
                try
                {
                    // Before attaching there is nothing to bind to, so the editor's breakpoints
                    // are sent later by OnConnected.
                    if (_process == null)
                    {
                        return;
                    }

                    // Every earlier breakpoint is removed and the full editor list is re-added to
                    // _filePath, so the process always matches the editor rather than receiving
                    // changes piecemeal.
                    foreach (var item in _breakpoints)
                    {
                        item.Remove();
                    }
                    _breakpoints.Clear();

                    foreach (var item in _owner.GetBreakpoints())
                    {
                        var python_breakpoint = _process.AddBreakPoint(_filePath, item.LineNumber, PythonBreakpointConditionKind.Always);
                        python_breakpoint.Add();
                        _breakpoints.Add(python_breakpoint);
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and also shown in the editor's debugger output.
                    HsLogger.Instance.LogInfo($"SetBreakpoints failed: {ex}");
                    _owner.DebuggerOutput($"SetBreakpoints failed: {ex.Message}");
                }
            }
        }

        private void OnModuleLoaded(object sender, ModuleLoadedEventArgs e)
        {
            lock (_sync)
            {
                HsLogger.Instance.LogInfo("ModuleLoaded");
                HsLogger.Instance.LogInfo($"{e.Module.ModuleId} {e.Module.Name} {e.Module.Filename}");
            }
        }

        private void OnProcessLoaded(object sender, ThreadEventArgs e)
        {
            lock (_sync)
            {
                // The process is resumed as soon as it loads, so it runs on until a breakpoint.
                _process.Continue();
                HsLogger.Instance.LogInfo("OnProcessLoaded");
            }
        }

        private void OnConnected(object sender, EventArgs e)
        {
            lock (_sync)
            {
                // This is called under _sync; SetBreakpoints takes the same re-entrant lock.
                SetBreakpoints();
                Console.WriteLine("OnConnected");
            }
        }

        /// <summary>
        /// 光标所在行是否合法
        /// </summary>
        /// <param name="source"></param>
        /// <param name="lineNumber"></param>
        /// <returns></returns>        
        public override bool CanSetBreakpoints(string source, int lineNumber)
        {
            int triple_quote_ctn = 0;
            string triple_quote = "'''";

            string[] lines = Regex.Split(source, "\n");
            string linetext = lines[lineNumber - 1].TrimStart();
            if (linetext.Length == 0 || '#' == linetext[0] || 3 <= linetext.Length && triple_quote == linetext.Substring(0, 3))
            {
                return false;
            }

            for (int i = 0; i < lineNumber; i++)
            {
                var temp_line = lines[i].TrimStart();
                if (3 <= temp_line.Length)
                {
                    // Lines shorter than three characters after trimming cannot hold ''' and are
                    // skipped.
                    triple_quote_ctn += Regex.Matches(temp_line, triple_quote).Count;
                }
            }

            if (triple_quote_ctn % 2 != 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否支持语言
        /// </summary>
        /// <param name="language"></param>
        /// <returns></returns>
        public override bool Supportlanguage(string language)
        {
            // The match is exact and case-sensitive.
            return language == "Python";
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="owner"></param>
        public override void Initialize(CodeEditor owner)
        {
            IsEnabled = true;
            // The owner is kept after UnInitialize, which only clears IsEnabled.
            _owner = owner;
        }

        /// <summary>
        /// 反初始化
        /// </summary>
        public override void UnInitialize()
        {
            IsEnabled = false;
        }

        /// <summary>
        /// Builds a text dump of each frame and its locals. An exception stops it and returns
        /// whatever was written so far.
        /// </summary>
        private StringBuilder DumpThread(PythonThread thread)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                sb.AppendLine($"Thread name:{thread.Name} id:{thread.Id}");
                foreach (var frame in thread.Frames)
                {
                    sb.AppendLine($"Thread {frame.FrameId} frame: File:{frame.FileName} Line:{frame.LineNo} Function:{frame.FunctionName}");
                    sb.AppendLine($"Thread {frame.FrameId} local: {string.Join(",\r\n", frame.Locals.Select(b => "name:" + b.ChildName + " val:" + b.StringRepr))}");
                }
            }
            catch (Exception ex)
            {

            }
            return sb;
        }
    }
}
