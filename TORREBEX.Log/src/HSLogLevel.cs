using System;

namespace TORREBEX.Log
{
    /// <summary>
    /// Log levels, lowest first; a logger writes the levels at or above its IoLogLevel. The callers
    /// name some levels under several spellings, kept as aliases.
    /// </summary>
    public enum HSLogLevel
    {
        Trace = 0,
        Debug = 1, DEBUG = Debug,
        Log = 2,
        Normal = 3,
        Info = 4, INFO = Info, Information = Info, Informational = Info,
        Notify = 5,
        Operation = 6,
        Trade = 7,
        Spec = 8,
        Success = 9,
        Important = 10,
        Warn = 11, WARN = Warn, Warning = Warn, WARNING = Warn,
        Fail = 12,
        Error = 13, ERROR = Error, Log_Error = Error,
        Exception = 14,
        Fatal = 15,
    }

    /// <summary>Where a logger writes: FILE for a component's own log, IO for a shared log directory; both write daily files.</summary>
    public enum HSLogType
    {
        FILE,
        IO,
    }

    /// <summary>Which parts of an exception LogException writes.</summary>
    [Flags]
    public enum HSLogFormat
    {
        Text = 1, TEXT = Text, PlainText = Text,
        Title = 2,
        Method = 4,
        Description = 8,
        Exception = 16,
        Detail = Title | Method | Description | Exception,
    }

    public static class AltaVelFormat
    {
        public const HSLogFormat Default = HSLogFormat.Title | HSLogFormat.Method | HSLogFormat.Description | HSLogFormat.Exception;
    }
}
