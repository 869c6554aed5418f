namespace WebSocketSharp
{
  /// <summary>
  /// Contains the values of the byte order.
  /// </summary>
  public enum ByteOrder {
    /// <summary>
    /// Indicates the byte order is little endian.
    /// </summary>
    Little,
    /// <summary>
    /// Indicates the byte order is big endian.
    /// </summary>
    Big
  }

  /// <summary>
  /// Contains the values of the status code for the WebSocket close.
  /// </summary>
  public enum CloseStatusCode : ushort
  {
    /// <summary>
    /// Equivalent to numeric value 1000.
    /// Indicates normal close.
    /// </summary>
    Normal = 1000,
    /// <summary>
    /// Equivalent to numeric value 1001.
    /// Indicates that an endpoint is going away.
    /// </summary>
    Away = 1001,
    /// <summary>
    /// Equivalent to numeric value 1002.
    /// Indicates that an endpoint is terminating the connection due to
    /// a protocol error.
    /// </summary>
    ProtocolError = 1002,
    /// <summary>
    /// Equivalent to numeric value 1003.
    /// Indicates that an endpoint is terminating the connection because
    /// it has received a type of data it cannot accept.
    /// </summary>
    UnsupportedData = 1003,
    /// <summary>
    /// Equivalent to numeric value 1004.
    /// Still undefined. A Reserved value.
    /// </summary>
    Undefined = 1004,
    /// <summary>
    /// Equivalent to numeric value 1005.
    /// Indicates that no status code was actually present.
    /// </summary>
    NoStatus = 1005,
    /// <summary>
    /// Equivalent to numeric value 1006.
    /// Indicates that the WebSocket connection has been closed abnormally.
    /// </summary>
    Abnormal = 1006,
    /// <summary>
    /// Equivalent to numeric value 1007.
    /// Indicates that an endpoint is terminating the connection because
    /// it has received data within a message that was not consistent with
    /// the type of the message.
    /// </summary>
    InvalidData = 1007,
    /// <summary>
    /// Equivalent to numeric value 1008.
    /// Indicates that an endpoint is terminating the connection because
    /// it has received a message that violates its policy.
    /// </summary>
    PolicyViolation = 1008,
    /// <summary>
    /// Equivalent to numeric value 1009.
    /// Indicates that an endpoint is terminating the connection because
    /// it has received a message that is too big to process.
    /// </summary>
    TooBig = 1009,
    /// <summary>
    /// Equivalent to numeric value 1010.
    /// Indicates that a client is terminating the connection because
    /// it has expected the server to negotiate one or more extension.
    /// </summary>
    MandatoryExtension = 1010,
    /// <summary>
    /// Equivalent to numeric value 1011.
    /// Indicates that a server is terminating the connection because
    /// it has encountered an unexpected condition.
    /// </summary>
    ServerError = 1011,
    /// <summary>
    /// Equivalent to numeric value 1015.
    /// Indicates that the connection has been closed due to a failure
    /// to perform a TLS handshake.
    /// </summary>
    TlsHandshakeFailure = 1015
  }

  /// <summary>
  /// Contains the values of the compression method.
  /// </summary>
  public enum CompressionMethod : byte {
    /// <summary>
    /// Indicates non compression.
    /// </summary>
    None,
    /// <summary>
    /// Indicates compression using DEFLATE.
    /// </summary>
    Deflate
  }

  /// <summary>
  /// These are the values of the FIN bit in a WebSocket frame header. More (0) means further
  /// fragments follow, and Final (1) marks the last frame of a message.
  /// </summary>
  internal enum Fin : byte {
    More,
    Final
  }

  /// <summary>
  /// Contains the values of the logging level.
  /// </summary>
  public enum LogLevel {
    /// <summary>
    /// Indicates the bottom logging level.
    /// </summary>
    Trace,
    /// <summary>
    /// Indicates the 2nd logging level from the bottom.
    /// </summary>
    Debug,
    /// <summary>
    /// Indicates the 3rd logging level from the bottom.
    /// </summary>
    Info,
    /// <summary>
    /// Indicates the 3rd logging level from the top.
    /// </summary>
    Warn,
    /// <summary>
    /// Indicates the 2nd logging level from the top.
    /// </summary>
    Error,
    /// <summary>
    /// Indicates the top logging level.
    /// </summary>
    Fatal
  }

  /// <summary>
  /// These are the values of the MASK bit. Frames sent from a client to a server must be masked,
  /// and frames sent from a server must not be.
  /// </summary>
  internal enum Mask : byte {
    Off,
    On
  }

  /// <summary>
  /// These are the 4-bit WebSocket frame opcodes. Cont carries a further fragment of a Text or
  /// Binary message. Close, Ping and Pong are control frames, which are never fragmented and carry
  /// at most 125 payload bytes. Values 0x3 to 0x7 and 0xB to 0xF are reserved and do not appear
  /// here.
  /// </summary>
  internal enum Opcode : byte {
    Cont   = 0x0,
    Text   = 0x1,
    Binary = 0x2,
    Close  = 0x8,
    Ping   = 0x9,
    Pong   = 0xa
  }

  /// <summary>
  /// These are the values of each of the three RSV bits. They must be Off unless a negotiated
  /// extension gives them a meaning. Under per-message DEFLATE, RSV1 On on the first frame marks a
  /// compressed message.
  /// </summary>
  internal enum Rsv : byte {
    Off,
    On
  }

  /// <summary>
  /// Contains the values of the state of a WebSocket connection.
  /// </summary>
  public enum WebSocketState : ushort
  {
    /// <summary>
    /// Equivalent to numeric value 0.
    /// Indicates that the connection has not yet been established.
    /// </summary>
    Connecting = 0,
    /// <summary>
    /// Equivalent to numeric value 1.
    /// Indicates that the connection has been established,
    /// and the communication is possible.
    /// </summary>
    Open = 1,
    /// <summary>
    /// Equivalent to numeric value 2.
    /// Indicates that the connection is going through the close process.
    /// </summary>
    Closing = 2,
    /// <summary>
    /// Equivalent to numeric value 3.
    /// Indicates that the connection has been closed or could not be opened.
    /// </summary>
    Closed = 3
  }
}
