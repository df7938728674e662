using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using Xunit;

namespace ZChat.Tests
{
    /// <summary>
    /// The SQL Server stand-in with the schema and the users file, and ZChatServer, as the README starts them.
    /// </summary>
    public class ChatServerFixture : IDisposable
    {
        readonly Process database;
        readonly Process server;

        public ChatServerFixture()
        {
            database = Repo.Start("dotnet", string.Join(" ", new[] {
                Repo.Built("stubs/SqlServer", "net10.0", "SqlServer.dll"),
                Repo.Path("ZChatServer", "schema.sql"),
                Repo.Path("stubs", "SqlServer", "users.sql") }.Select(p => "\"" + p + "\"")));
            database.StandardOutput.ReadLine();
            server = Repo.Start("mono", "\"" + Repo.Built("ZChatServer", "net48", "ZChatServer.exe") + "\"");
            // Polls port 9999 every 200 ms. Once waited reaches 30000 the filter stops matching,
            // so the next SocketException escapes and the fixture fails after about 150 tries.
            for (var waited = 0; ; waited += 200)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", 9999))
                    {
                        return;
                    }
                }
                catch (SocketException) when (waited < 30000)
                {
                    Thread.Sleep(200);
                }
            }
        }

        public void Dispose()
        {
            server.Kill();
            database.Kill();
        }
    }

    class ChatClient : IDisposable
    {
        readonly WebSocket socket = new WebSocket("ws://127.0.0.1:9999/");
        /// <summary>
        /// The socket's message handler adds to this collection and the test thread waits on it, so
        /// messages are taken in the order they arrived.
        /// </summary>
        readonly BlockingCollection<JObject> received = new BlockingCollection<JObject>();

        public ChatClient()
        {
            socket.OnMessage += (sender, e) => received.Add(JObject.Parse(e.Data));
            socket.Connect();
        }

        /// <summary>
        /// Counts without waiting, so a zero only means nothing has come yet; the tests read it
        /// after some other Next or NothingComes has already waited.
        /// </summary>
        public int Pending => received.Count;

        public void Send(object request)
        {
            socket.Send(JsonConvert.SerializeObject(request));
        }

        public JObject Next()
        {
            Assert.True(received.TryTake(out var message, TimeSpan.FromSeconds(15)), "no message came");
            return message;
        }

        public void NothingComes()
        {
            // Waits three seconds; any message in that time fails the test and is shown in the
            // assertion text.
            Assert.False(received.TryTake(out var message, TimeSpan.FromSeconds(3)), "a message came: " + message);
        }

        /// <summary>
        /// Joins and reads what a join sends: the user list, the history and the join itself.
        /// </summary>
        public JArray Join(string username)
        {
            // Every test user's password is taken to be the name followed by "123".
            Send(new { command = "join", username, password = username + "123" });
            Assert.Equal("join", (string)Next()["command"]);
            var history = Next();
            Assert.Equal("message", (string)history["command"]);
            // The third message is the join broadcast, which reaches the joining user as well as
            // the others.
            Assert.Equal(username, (string)Next()["user"]["UserName"]);
            return (JArray)history["history"];
        }

        public void Close()
        {
            socket.Close();
        }

        public void Dispose()
        {
            // A test may already have closed the socket, so quit is sent only while it is open.
            if (socket.ReadyState == WebSocketState.Open)
            {
                Send(new { command = "quit" });
            }
            socket.Close();
        }
    }

    public class ChatServerTests : IClassFixture<ChatServerFixture>
    {
        [Fact]
        public void JoinWithTheRightPasswordGetsTheUsersTheHistoryAndTheJoin()
        {
            using (var bob = new ChatClient())
            using (var alice = new ChatClient())
            {
                // Bob joins first, so Alice's user list must name him, and he in turn must get her
                // join broadcast.
                bob.Join("bob");
                alice.Send(new { command = "join", username = "alice", password = "alice123" });

                var users = alice.Next();
                Assert.Equal("join", (string)users["command"]);
                Assert.Contains("bob", users["users"].Select(u => (string)u["UserName"]));
                Assert.Equal("message", (string)alice.Next()["command"]);
                Assert.Equal("alice", (string)alice.Next()["user"]["UserName"]);
                Assert.Equal("alice", (string)bob.Next()["user"]["UserName"]);
            }
        }

        [Fact]
        public void JoinWithAWrongPasswordGetsNothing()
        {
            using (var bob = new ChatClient())
            using (var stranger = new ChatClient())
            {
                bob.Join("bob");
                stranger.Send(new { command = "join", username = "alice", password = "wrong" });

                // A failed join answers the stranger with nothing and broadcasts nothing to Bob.
                stranger.NothingComes();
                Assert.Equal(0, bob.Pending);
            }
        }

        [Fact]
        public void MessageReachesEveryJoinedUserAndLaterJoinersInTheHistory()
        {
            var text = "你好 " + Guid.NewGuid();
            using (var alice = new ChatClient())
            using (var bob = new ChatClient())
            using (var stranger = new ChatClient())
            {
                alice.Join("alice");
                bob.Join("bob");
                // Alice also gets Bob's join broadcast; taking it here keeps it from being read as
                // the chat message below.
                alice.Next();
                // A message from a client that has not joined must reach nobody and must stay out
                // of the history.
                stranger.Send(new { command = "message", content = "not joined" });
                alice.Send(new { command = "message", content = text });

                foreach (var client in new[] { alice, bob })
                {
                    var message = client.Next();
                    Assert.Equal("message", (string)message["command"]);
                    Assert.Equal(text, (string)message["message"]["content"]);
                    Assert.Equal("alice", (string)message["message"]["user"]["UserName"]);
                }
                Assert.Equal(0, stranger.Pending);
                using (var carol = new ChatClient())
                {
                    var history = carol.Join("carol");
                    // History entries name the user under the key "username", unlike the
                    // "UserName" of live messages.
                    Assert.Contains(history, h => (string)h["content"] == text && (string)h["user"]["username"] == "alice");
                    Assert.DoesNotContain(history, h => (string)h["content"] == "not joined");
                }
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void QuitOrADisconnectReachesTheOthers(bool sendsQuit)
        {
            using (var alice = new ChatClient())
            using (var bob = new ChatClient())
            {
                alice.Join("alice");
                bob.Join("bob");
                // Takes Bob's join broadcast from Alice's queue first, for the same reason as
                // above.
                alice.Next();
                if (sendsQuit)
                {
                    alice.Send(new { command = "quit" });
                }
                else
                {
                    alice.Close();
                }

                // Both an explicit quit and a dropped connection must reach Bob as the same quit
                // message.
                var quit = bob.Next();
                Assert.Equal("quit", (string)quit["command"]);
                Assert.Equal("alice", (string)quit["user"]["UserName"]);
                alice.NothingComes();
            }
        }

        [Fact]
        public void HistoryGoesToAJoinedUserOnly()
        {
            using (var alice = new ChatClient())
            using (var stranger = new ChatClient())
            {
                var joinHistory = alice.Join("alice");
                // The stranger asks first, yet only Alice, who joined, gets an answer, and it
                // equals the history she got when joining.
                stranger.Send(new { command = "history" });
                alice.Send(new { command = "history" });

                var history = alice.Next();
                Assert.Equal("message", (string)history["command"]);
                Assert.Equal(joinHistory, history["history"]);
                stranger.NothingComes();
            }
        }
    }
}
