// Plain stand-in for the Python Tools debugger: an attached process that keeps its breakpoints but, with no Python debug
// server behind it, never connects, stops or raises its events.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.PythonTools.Debugger
{
    public enum PythonBreakpointConditionKind
    {
        Always,
        WhenTrue,
        WhenChanged,
    }

    public enum PythonEvaluationResultReprKind
    {
        Normal,
        Raw,
        RawLen,
    }

    public class PythonProcess : IDisposable
    {
        private readonly List<PythonBreakpoint> breakpoints = new List<PythonBreakpoint>();

        public event EventHandler<EventArgs> Connected;
        public event EventHandler<ThreadEventArgs> ProcessLoaded;
        public event EventHandler<ModuleLoadedEventArgs> ModuleLoaded;
        public event EventHandler<ThreadEventArgs> ThreadCreated;
        public event EventHandler<ThreadEventArgs> ThreadExited;
        public event EventHandler<BreakpointEventArgs> BreakpointBindFailed;
        public event EventHandler<BreakpointEventArgs> BreakpointBindSucceeded;
        public event EventHandler<BreakpointHitEventArgs> BreakpointHit;
        public event EventHandler<ThreadEventArgs> EntryPointHit;
        public event EventHandler<ThreadEventArgs> AsyncBreakComplete;
        public event EventHandler<ThreadEventArgs> StepComplete;
        public event EventHandler<ExceptionRaisedEventArgs> ExceptionRaised;
        public event EventHandler<ProcessExitedEventArgs> ProcessExited;
        public event EventHandler<OutputEventArgs> DebuggerOutput;

        /// <summary>The breakpoints added and not removed.</summary>
        public IReadOnlyList<PythonBreakpoint> Breakpoints => breakpoints;

        public void StartListening()
        {
        }

        public void Break()
        {
        }

        public void Continue()
        {
        }

        public void Detach()
        {
        }

        public void Dispose()
        {
        }

        public PythonBreakpoint AddBreakPoint(string filename, int lineNo, PythonBreakpointConditionKind conditionKind) =>
            new PythonBreakpoint(this, filename, lineNo, conditionKind);

        internal void Bind(PythonBreakpoint breakpoint, bool add)
        {
            if (add)
                breakpoints.Add(breakpoint);
            else
                breakpoints.Remove(breakpoint);
        }
    }

    public class PythonBreakpoint
    {
        private readonly PythonProcess process;

        internal PythonBreakpoint(PythonProcess process, string filename, int lineNo, PythonBreakpointConditionKind conditionKind)
        {
            this.process = process;
            Filename = filename;
            LineNo = lineNo;
            ConditionKind = conditionKind;
        }

        public string Filename { get; }

        public int LineNo { get; }

        public PythonBreakpointConditionKind ConditionKind { get; }

        public void Add() => process.Bind(this, true);

        public void Remove() => process.Bind(this, false);
    }

    public class PythonThread
    {
        public string Name { get; set; }

        public long Id { get; set; }

        public IList<PythonStackFrame> Frames { get; } = new List<PythonStackFrame>();

        public void StepInto()
        {
        }

        public void StepOver()
        {
        }

        public void StepOut()
        {
        }

        public void Resume()
        {
        }
    }

    public class PythonStackFrame
    {
        public int FrameId { get; set; }

        public string FileName { get; set; }

        public int LineNo { get; set; }

        public string FunctionName { get; set; }

        public IList<PythonEvaluationResult> Locals { get; } = new List<PythonEvaluationResult>();

        /// <summary>No Python runs here to evaluate the text: the result says so.</summary>
        public Task<PythonEvaluationResult> ExecuteTextAsync(string text, PythonEvaluationResultReprKind reprKind) =>
            Task.FromResult(new PythonEvaluationResult { Expression = text, ExceptionText = "No Python debug session." });
    }

    public class PythonEvaluationResult
    {
        public string Expression { get; set; }

        public string ChildName { get; set; }

        public string StringRepr { get; set; }

        public string TypeName { get; set; }

        public string ExceptionText { get; set; }

        public bool IsExpandable { get; set; }

        public PythonEvaluationResult[] GetChildren(int timeout) => new PythonEvaluationResult[0];
    }

    public class PythonModule
    {
        public int ModuleId { get; set; }

        public string Name { get; set; }

        public string Filename { get; set; }
    }

    public class PythonException
    {
        public string TypeName { get; set; }

        public string Description { get; set; }
    }

    public class ThreadEventArgs : EventArgs
    {
        public PythonThread Thread { get; set; }
    }

    public class BreakpointEventArgs : EventArgs
    {
        public PythonBreakpoint Breakpoint { get; set; }
    }

    public class BreakpointHitEventArgs : EventArgs
    {
        public PythonBreakpoint Breakpoint { get; set; }

        public PythonThread Thread { get; set; }
    }

    public class ModuleLoadedEventArgs : EventArgs
    {
        public PythonModule Module { get; set; }
    }

    public class ExceptionRaisedEventArgs : EventArgs
    {
        public PythonException Exception { get; set; }

        public PythonThread Thread { get; set; }
    }

    public class ProcessExitedEventArgs : EventArgs
    {
        public int ExitCode { get; set; }
    }

    public class OutputEventArgs : EventArgs
    {
        public string Output { get; set; }

        public PythonThread Thread { get; set; }
    }
}

namespace Microsoft.PythonTools.Debugger.Remote
{
    public static class PythonRemoteProcess
    {
        /// <summary>Checks the address and returns a process that never connects: no debug server is here.</summary>
        public static PythonProcess Attach(Uri uri, bool warnAboutAuthenticationErrors)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            return new PythonProcess();
        }
    }
}
