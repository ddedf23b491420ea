// Stand-in for the game's server, which can't be had: the websocket at / that pairs players and
// relays their moves, and GET /create_nickname. In memory; one port for both, 127.0.0.1:8000
// unless --urls says otherwise. Its messages are derived from what SocketClient and MainMenu send
// and expect.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class GameServer
{
    public static void Main(string[] args) { Build(args).Run(); }

    class Player
    {
        public string id = Guid.NewGuid().ToString("N");
        public WebSocket socket;
        public Player matched;
        public readonly SemaphoreSlim sending = new SemaphoreSlim(1);
    }

    /// <summary>The server, not yet started; --urls sets where it listens.</summary>
    public static WebApplication Build(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        builder.Logging.ClearProviders();
        if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://127.0.0.1:8000");
        WebApplication app = builder.Build();

        object gate = new object();
        HashSet<string> nicknames = new HashSet<string>();
        Player quickWaiting = null;
        Dictionary<string, Player> rooms = new Dictionary<string, Player>();
        int datetime = 0;

        // Every message sent carries datetime, one higher than the last message sent.
        async Task Send(Player to, JsonObject message)
        {
            byte[] bytes;
            lock (gate)
            {
                message["datetime"] = ++datetime;
                bytes = Encoding.UTF8.GetBytes(message.ToJsonString());
            }
            await to.sending.WaitAsync();
            try { await to.socket.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None); }
            catch (Exception) { }
            finally { to.sending.Release(); }
        }

        app.MapGet("/create_nickname", (string nickname) =>
        {
            lock (gate)
            {
                bool success = nicknames.Add(nickname);
                string message = success ? "Nickname " + nickname + " created" : "Nickname " + nickname + " is already taken";
                return Results.Json(new { success, message, nickname });
            }
        });

        app.UseWebSockets();
        app.Use(async (context, next) =>
        {
            if (!context.WebSockets.IsWebSocketRequest) { await next(context); return; }
            Player me = new Player { socket = await context.WebSockets.AcceptWebSocketAsync() };

            // The client fails when a message arrives before its Connect has ended, which takes
            // up to about 150 ms the first time in a process, so this waits well beyond that.
            _ = Task.Delay(1000).ContinueWith(_ => Send(me, new JsonObject { ["messageEvent"] = "connectionOpened", ["user_unique_id"] = me.id }));

            byte[] buffer = new byte[16384];
            while (me.socket.State == WebSocketState.Open)
            {
                StringBuilder text = new StringBuilder();
                WebSocketReceiveResult received;
                try
                {
                    do
                    {
                        received = await me.socket.ReceiveAsync(buffer, CancellationToken.None);
                        text.Append(Encoding.UTF8.GetString(buffer, 0, received.Count));
                    } while (!received.EndOfMessage);
                }
                catch (WebSocketException) { break; }
                if (received.MessageType == WebSocketMessageType.Close) break;

                JsonObject message;
                try { message = JsonNode.Parse(text.ToString()) as JsonObject; }
                catch (Exception) { continue; }
                if (message == null) continue;

                List<(Player to, JsonObject message)> replies = new List<(Player, JsonObject)>();
                lock (gate)
                {
                    switch ((string)message["messageEvent"])
                    {
                        case "getPairingInfo":
                            bool withFriend = (string)message["with_friend"] == "True";
                            bool joining = (string)message["with_friend_ismale"] == "True";
                            string friend = (string)message["friend_nickname"] ?? string.Empty;
                            Player other = null;
                            if (!withFriend)
                            {
                                if (quickWaiting != null && quickWaiting != me) { other = quickWaiting; quickWaiting = null; }
                                else quickWaiting = me;
                            }
                            else if (!joining) rooms[(string)message["my_nickname"] ?? string.Empty] = me;
                            else if (!rooms.Remove(friend, out other))
                            {
                                replies.Add((me, new JsonObject { ["messageEvent"] = "friendNotFound", ["message"] = "No room was found under the nickname " + friend + "." }));
                                break;
                            }
                            if (other != null) { me.matched = other; other.matched = me; }
                            replies.Add((me, new JsonObject { ["messageEvent"] = "pairingInfo", ["user_unique_id"] = me.id, ["is_male"] = other != null }));
                            break;
                        case "getOpponent":
                            if (me.matched == null) break;
                            string group = Guid.NewGuid().ToString("N");
                            replies.Add((me, new JsonObject { ["messageEvent"] = "pairedWithOpponent", ["user_unique_id"] = me.id, ["group_id"] = group, ["is_male"] = true }));
                            replies.Add((me.matched, new JsonObject { ["messageEvent"] = "pairedWithOpponent", ["user_unique_id"] = me.matched.id, ["group_id"] = group, ["is_male"] = false }));
                            break;
                        case "getChosenCards":
                        case "playerReady":
                        case "cardPicked":
                        case "piecePicked":
                        case "tilePicked":
                            // Sent on to both players of the sender's pair.
                            replies.Add((me, message));
                            if (me.matched != null) replies.Add((me.matched, (JsonObject)message.DeepClone()));
                            break;
                    }
                }
                foreach (var reply in replies) await Send(reply.to, reply.message);
            }

            Player partner;
            lock (gate)
            {
                if (quickWaiting == me) quickWaiting = null;
                foreach (string room in rooms.Where(r => r.Value == me).Select(r => r.Key).ToList()) rooms.Remove(room);
                partner = me.matched;
                if (partner != null) partner.matched = null;
            }
            if (partner != null) await Send(partner, new JsonObject { ["messageEvent"] = "userDisconnected" });
            try { await me.socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None); }
            catch (Exception) { }
        });
        return app;
    }
}
