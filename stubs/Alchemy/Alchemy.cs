// Stand-in for the Alchemy WebSocket server that ZChatServer uses: only the members that
// MainForm calls, with the WebSocket work handed on to websocket-sharp.
using System;
using System.Net;
using System.Threading;
using Alchemy.Classes;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace Alchemy
{
    public class WebSocketServer
    {
        private readonly WebSocketSharp.Server.WebSocketServer server;

        public WebSocketServer(int port, IPAddress address)
        {
            server = new WebSocketSharp.Server.WebSocketServer(address, port);
            server.AddWebSocketService<Connection>("/", connection => connection.Owner = this);
        }

        /// <summary>
        /// A connection that receives nothing for this long is closed.
        /// </summary>
        public TimeSpan TimeOut { get; set; } = Timeout.InfiniteTimeSpan;

        /// <summary>
        /// Called with the connection's context each time a text arrives on it.
        /// </summary>
        public Action<UserContext> OnReceive { get; set; }

        /// <summary>
        /// Called with the connection's context once it has closed, whoever closed it.
        /// </summary>
        public Action<UserContext> OnDisconnect { get; set; }

        public void Start()
        {
            server.Start();
        }

        public void Stop()
        {
            server.Stop();
        }

        private class Connection : WebSocketBehavior
        {
            private readonly UserContext context;
            private Timer idle;

            public Connection()
            {
                context = new UserContext(Send);
            }

            public WebSocketServer Owner { private get; set; }

            protected override void OnOpen()
            {
                idle = new Timer(state => Sessions.CloseSession(ID), null, Owner.TimeOut, Timeout.InfiniteTimeSpan);
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                idle.Change(Owner.TimeOut, Timeout.InfiniteTimeSpan);
                context.DataFrame = e.Data;
                Owner.OnReceive?.Invoke(context);
            }

            protected override void OnClose(CloseEventArgs e)
            {
                idle.Dispose();
                Owner.OnDisconnect?.Invoke(context);
            }
        }
    }
}

namespace Alchemy.Classes
{
    /// <summary>
    /// One connection, the same object for its whole life.
    /// </summary>
    public class UserContext
    {
        private readonly Action<string> send;

        internal UserContext(Action<string> send)
        {
            this.send = send;
        }

        /// <summary>
        /// The text last received on this connection.
        /// </summary>
        public string DataFrame { get; internal set; }

        /// <summary>
        /// Sends a text; a connection that has closed is sent nothing.
        /// </summary>
        public void Send(string data)
        {
            send(data);
        }
    }
}
