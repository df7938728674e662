/*
 * Runs a WebSocket chat server whose clients send JSON frames carrying a command field of join,
 * quit, message or history. The shared users dictionary holds only connections that passed a login
 * check, and every broadcast goes to its entries. Logins are checked against a users table, chat
 * messages are saved to and replayed from a messages table, and each event is sent out as JSON.
 * Loading the form starts the server and closing it stops the server.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Alchemy;
using Alchemy.Classes;
using Newtonsoft.Json;
using GroupChat2013.Entity;

namespace ZChatServer
{
    public partial class MainForm : Form
    {
        public WebSocketServer server;
        /// <summary>
        /// Maps each logged-in connection to its user; entries are added only by a successful join
        /// and removed on quit or disconnect, from concurrent socket callbacks.
        /// </summary>
        public ConcurrentDictionary<UserContext, UserInfo> users;
        private string connectionStr = Properties.Settings.Default.ConnectionString;

        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            users = new ConcurrentDictionary<UserContext, UserInfo>();

            // Listens on every local interface on port 9999, with a five-minute timeout.
            server = new WebSocketServer(9999, IPAddress.Any);
            server.TimeOut = new TimeSpan(0, 5, 0);
            server.OnReceive = context =>
            {
                try
                {
                    // The frame must be a JSON object with a command field; an unknown command
                    // matches no case and gets no reply.
                    dynamic request = JsonConvert.DeserializeObject(context.DataFrame.ToString());
                    string command = request.command;

                    switch (command)
                    {
                        case "join":
                            UserJoin(context, request);
                            break;
                        case "quit":
                            UserQuit(context);
                            break;
                        case "message":
                            Message(context, request);
                            break;
                        case "history":
                            // History is served only to joined connections, while Message checks
                            // membership itself and join needs none.
                            if (users.ContainsKey(context))
                            {
                                History(context);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Parse and database errors are appended to the log; BeginInvoke moves the
                    // append onto the form's UI thread.
                    logRichTextBox.BeginInvoke(new Action(() => logRichTextBox.AppendText(ex.Message + Environment.NewLine)));
                }
            };
            // A dropped connection goes through the same path as an explicit quit; after a quit,
            // TryRemove finds nothing, so no second quit is broadcast.
            server.OnDisconnect = context => UserQuit(context);
            server.Start();
        }

        /// <summary>
        /// Joins only when count(1) finds a row with this username and password; otherwise nothing
        /// is sent. The order matters: the user list is sent first and excludes the newcomer, then
        /// the history, then the newcomer is added and announced.
        /// </summary>
        private void UserJoin(UserContext context, dynamic msg)
        {
            using(SqlConnection cn = new SqlConnection(connectionStr))
            {
                cn.Open();
                string sql = "select count(1) from users where username=@username and password=@password";
                using(SqlCommand cmd = new SqlCommand(sql, cn))
                {
                    cmd.Parameters.Add("@username", SqlDbType.VarChar, 255).Value = msg.username;
                    cmd.Parameters.Add("@password", SqlDbType.VarChar, 255).Value = msg.password;
                    int rc = (int)cmd.ExecuteScalar();

                    if (rc > 0)
                    {
                        var resp = new
                        {
                            command = "join",
                            users = users.Values
                        };
                        context.Send(JsonConvert.SerializeObject(resp));

                        // Reads and sends the full stored history.
                        History(context);

                        var user = new UserInfo
                        {
                            UserName = msg.username
                        };

                        var joinResp = new
                        {
                            command = "join",
                            user = user
                        };

                        Thread.Sleep(2000);
                        // A second join on an already-joined connection fails TryAdd, so it is not
                        // announced again, though the list and history are still resent.
                        if(users.TryAdd(context, user))
                        {
                            // The newcomer is already in the dictionary, so it also receives its
                            // own join announcement.
                            Parallel.ForEach(users, pair =>
                            {
                                pair.Key.Send(JsonConvert.SerializeObject(joinResp));
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends every stored message, oldest first, as one frame whose history array holds items
        /// of content plus user.username; an empty table gives an empty array.
        /// </summary>
        private void History(UserContext context)
        {
            using(SqlConnection cn = new SqlConnection(connectionStr))
            {
                cn.Open();
                // 读取历史消息记录
                string sql = "select * from messages order by date";
                using(SqlCommand cmd = new SqlCommand(sql, cn))
                using(SqlDataReader dr = cmd.ExecuteReader())
                {
                    var history = new
                    {
                        command = "message",
                        history = new List<object>()
                    };

                    while(dr.Read())
                    {
                        history.history.Add(new
                        {
                            content = dr["content"],
                            user = new
                            {
                                username = dr["username"]
                            }
                        });
                    }

                    context.Send(JsonConvert.SerializeObject(history));
                }
            }
        }

        private void UserQuit(UserContext context)
        {
            UserInfo user;
            // Removing first keeps the leaver out of the quit broadcast, and a connection that
            // never joined makes no broadcast.
            if (users.TryRemove(context, out user))
            {
                var resp = new
                {
                    command = "quit",
                    user = user
                };

                Parallel.ForEach(users, pair => {
                    pair.Key.Send(JsonConvert.SerializeObject(resp));
                });
            }
        }

        private void Message(UserContext context, dynamic msg)
        {
            UserInfo user;
            // The author name comes from the server's record for this connection, not from the
            // client frame.
            if(users.TryGetValue(context, out user))
            {
                using(SqlConnection cn = new SqlConnection(connectionStr))
                {
                    cn.Open();
                    string sql = "insert into messages(username, content) values(@username, @content)";
                    using(SqlCommand cmd = new SqlCommand(sql, cn))
                    {
                        cmd.Parameters.Add("@username", SqlDbType.VarChar, 255).Value = user.UserName;
                        cmd.Parameters.Add("@content", SqlDbType.VarChar, 4096).Value = msg.content;
                        // The message is stored before it is broadcast, so a failed insert throws
                        // and nothing is sent.
                        cmd.ExecuteNonQuery();
                    }
                }

                // The sender is in the dictionary too and receives its own message back.
                Parallel.ForEach(users, pair =>
                {
                    pair.Key.Send(JsonConvert.SerializeObject(new { command = "message", message = new { content = msg.content, user = user } }));
                });
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops the server when the window closes.
            server.Stop();
        }
    }
}
