/*
 * Relays a Python debugger's TCP traffic to a remote server over a WebSocket. Initialize opens a
 * loopback listener on a free port and returns that port, and a separate thread waits for one
 * debugger connection. After the connection arrives, that thread opens the WebSocket and starts a
 * background relay thread. The relay thread sends bytes read from the local socket to the server,
 * and the WebSocket message event writes each server message back to the local socket. Dispose
 * closes both sides and sets _isDisposed, which ends the relay loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TORREBEX.Log;
using WebSocketSharp;


namespace QUABERIX.Tool.CodeEditor.Python
{

    /// <summary>
    /// 调试会话
    /// </summary>
    public class DebugSession : IDisposable
    {
        /// <summary>
        /// Set by Initialize and read later on the accept thread to build the WebSocket URL; _route
        /// and _shard stay null when no route is given.
        /// </summary>
        private string _remoteAddr;
        private string _executeId;
        private string _route;
        private string _shard;

        /// <summary>
        /// _localListener accepts the single debugger connection, _clientSocket is that connection,
        /// and _serverSocket is the WebSocket to the remote host.
        /// </summary>
        private Socket _localListener;
        private Socket _clientSocket;
        private WebSocketSharp.WebSocket _serverSocket;
        /// <summary>
        /// Set true by Dispose and reset to false once the WebSocket connects; the receive loop
        /// checks it after an unexpected error to decide whether to stop retrying.
        /// </summary>
        private bool _isDisposed;
        private Thread _receiveThread;


        /// <summary>
        /// remoteAddr以http开头
        /// </summary>
        /// <param name="remoteAddr"></param>
        /// <param name="executeId"></param>
        /// <param name="route"></param>
        /// <returns></returns>
        public int Initialize(string remoteAddr, string executeId, string route)
        {
            _remoteAddr = remoteAddr;
            _executeId = executeId;

            if (route != null)
            {
                // The route is split at the first '/': "r1/s2" gives route "r1" and shard "s2",
                // and "/s2" gives an empty route with shard "s2". With no '/', IndexOf returns -1
                // and Substring throws, so the combined form is required.
                var index = route.IndexOf('/');
                _route = route.Substring(0, index);
                _shard = route.Substring(index + 1);
            }

            // 在本机监听
            IPAddress ipaAddress = IPAddress.Loopback;
            _localListener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // The chosen port is returned so the caller can point the debugger at it; the backlog
            // is 1 because only one connection is accepted.
            var freePort = GetFreeTcpPort();
            _localListener.Bind(new IPEndPoint(ipaAddress, freePort));
            _localListener.Listen(1);

            // Accept blocks, so waiting for the debugger runs on its own thread and Initialize
            // returns at once.
            Thread thread = new System.Threading.Thread(ListenClientConnect);
            thread.Start(_localListener);

            return freePort;
        }

        private static int GetFreeTcpPort()
        {
            // Binding port 0 lets the OS pick an unused loopback port; the listener is stopped
            // straight away so the session's own socket can bind that port.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private void ListenClientConnect(object param)
        {
            try
            {
                Socket listener = param as Socket;
                // Blocks until the debugger connects; the WebSocket opens only after that, so no
                // server message arrives before there is a socket to forward it to.
                _clientSocket = listener.Accept();

                Uri uri = new Uri(_remoteAddr);
                if (string.IsNullOrEmpty(_route))
                {
                    _serverSocket = string.IsNullOrEmpty(_shard)
                        ? new WebSocketSharp.WebSocket(string.Format("ws://{0}:{1}{2}/{3}/debug/", uri.Host, uri.Port, uri.PathAndQuery, _executeId))
                        : new WebSocketSharp.WebSocket(string.Format("ws://{0}:{1}{2}/{3}/debug/?shard={4}", uri.Host, uri.Port, uri.PathAndQuery, _executeId, _shard));
                }
                else
                {
                    _serverSocket = string.IsNullOrEmpty(_shard)
                        ? new WebSocketSharp.WebSocket(string.Format("ws://{0}:{1}{2}/{3}/debug/?route={4}", uri.Host, uri.Port, uri.PathAndQuery, _executeId, _route))
                        : new WebSocketSharp.WebSocket(string.Format("ws://{0}:{1}{2}/{3}/debug/?route={4}&shard={5}", uri.Host, uri.Port, uri.PathAndQuery, _executeId, _route, _shard));
                }
                // The handler is attached before Connect, so messages arriving right after the
                // handshake are delivered.
                _serverSocket.OnMessage += _serverSocket_OnMessage;
                _serverSocket.Connect();
                _isDisposed = false;

                _receiveThread = new Thread(ProcessReceiveMessage);
                _receiveThread.IsBackground = true;
                _receiveThread.Start();
            }
            catch (Exception ex)
            {
                // A failure to accept or connect is only logged, and the session is left without a
                // relay thread.
                TORREBEX.Log.HsLogger.Instance.LogException(ex);
            }
        }

        private void _serverSocket_OnMessage(object sender, WebSocketSharp.MessageEventArgs e)
        {
            // Empty messages are dropped; any other message is written to the debugger socket byte
            // for byte.
            if (e.RawData.Length == 0)
            {
                return;
            }

            Console.WriteLine("recv: " + System.Text.Encoding.UTF8.GetString(e.RawData));
            _clientSocket.Send(e.RawData, SocketFlags.None);
        }

        /// <summary>
        /// 处理收到的消息
        /// </summary>
        private void ProcessReceiveMessage()
        {
            while (true)
            {
                try
                {
                    // Each read of up to 10 KB is forwarded as one WebSocket message, so message
                    // boundaries follow the TCP reads rather than the debugger's packets.
                    var receiveBuffer = new byte[1024 * 10];
                    var len = _clientSocket.Receive(receiveBuffer);
                    // A zero-byte read means the debugger closed its connection, so the server
                    // link is closed and the relay ends.
                    if (len == 0)
                    {
                        _serverSocket.Close();
                        break;
                    }
                    var cmd = receiveBuffer.SubArray(0, len);
                    Console.WriteLine("send: " + System.Text.Encoding.UTF8.GetString(cmd));

                    _serverSocket.Send(cmd);
                }
                catch (ObjectDisposedException ex)
                {
                    // When Dispose closes the socket or aborts this thread, the loop ends here.
                    HsLogger.Instance.LogException(ex);
                    break;
                }
                catch (ThreadAbortException ex)
                {
                    HsLogger.Instance.LogException(ex);
                    break;
                }
                catch (Exception ex)
                {
                    // Other errors are logged and the read is retried after 100 ms, until Dispose
                    // has set _isDisposed.
                    HsLogger.Instance.LogException(ex);
                    Thread.Sleep(100);
                    if (_isDisposed)
                    {
                        break;
                    }
                    continue;
                }
            }
        }

        public void Dispose()
        {
            try
            {
                // The listener and the WebSocket close before the client socket. Closing the
                // client socket makes a pending Receive fail, and then the flag and Abort make the
                // relay thread exit.
                _localListener?.Close();
                _localListener?.Dispose();

                _serverSocket?.Close();
                _clientSocket?.Close();
                _clientSocket?.Dispose();

                _isDisposed = true;
                _receiveThread?.Abort();                
            }
            catch (Exception ex)
            {
                HsLogger.Instance.LogException(ex);
            }
        }
    }
}
