/*
 * These helpers let tests play against the real game server. Server starts the server lazily on
 * first use and hands out its address. Opponent connects to it as a second player over a raw
 * websocket. A background thread queues incoming JSON, and Expect drains that queue on the test
 * thread while game frames run. Messages Expect does not ask for stay in an inbox for later calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.AspNetCore.Builder;

/// <summary>The game server stand-in, started once for the test run on a free port.</summary>
static class Server
{
    /// <summary>
    /// Null until Url is first read. Every later read reuses the same running app.
    /// </summary>
    static WebApplication app;

    public static string Url
    {
        get
        {
            if (app == null)
            {
                // Port 0 lets the operating system pick a free port, so the real address is read
                // back from Urls.
                app = GameServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
                app.StartAsync().Wait();
            }
            return app.Urls.First();
        }
    }
}

/// <summary>The other player, as a plain websocket client of the server.</summary>
sealed class Opponent : IDisposable
{
    /// <summary>
    /// Written only by Send and the constructor on the test thread. Read only by the Receive
    /// thread.
    /// </summary>
    readonly ClientWebSocket socket = new ClientWebSocket();
    /// <summary>
    /// Hands parsed messages from the Receive thread to the test thread.
    /// </summary>
    readonly ConcurrentQueue<JsonObject> arrived = new ConcurrentQueue<JsonObject>();
    /// <summary>
    /// Messages already taken from the queue but not yet claimed by Expect, in arrival order.
    /// </summary>
    readonly List<JsonObject> inbox = new List<JsonObject>();
    public readonly string Id;

    public Opponent(string server)
    {
        socket.ConnectAsync(new Uri("ws" + server.Substring(server.IndexOf(':')) + "/"), CancellationToken.None).Wait();
        new Thread(Receive) { IsBackground = true }.Start();
        // Receiving must already be running here, because the id comes from the server's first
        // connectionOpened message.
        Id = (string)Expect("connectionOpened")["user_unique_id"];
    }

    void Receive()
    {
        byte[] buffer = new byte[16384];
        try
        {
            while (true)
            {
                // Each receive is taken as one whole JSON message of at most 16384 bytes.
                WebSocketReceiveResult result = socket.ReceiveAsync(buffer, CancellationToken.None).Result;
                if (result.MessageType == WebSocketMessageType.Close) return;
                arrived.Enqueue(JsonNode.Parse(Encoding.UTF8.GetString(buffer, 0, result.Count)).AsObject());
            }
        }
        catch (Exception) { }
    }

    public void Send(string json)
    {
        socket.SendAsync(Encoding.UTF8.GetBytes(json), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
    }

    /// <summary>Asks the server to pair it: a quick match, a room under its nickname, or a join.</summary>
    public JsonObject Pair(string withFriend = "False", string joining = "False", string nickname = "", string friend = "")
    {
        // The joining flag travels in with_friend_ismale. The flags are sent as the strings "True"
        // or "False".
        Send("{\"user_unique_id\": \"" + Id + "\", \"with_friend\": \"" + withFriend + "\", \"with_friend_ismale\": \"" + joining +
            "\", \"friend_nickname\": \"" + friend + "\", \"my_nickname\": \"" + nickname + "\", \"current_version\": \"1.0\", \"messageEvent\": \"getPairingInfo\"}");
        return Expect("pairingInfo");
    }

    /// <summary>The next message of that kind, while the game's frames run.</summary>
    public JsonObject Expect(string messageEvent)
    {
        JsonObject found = null;
        // Runs game frames until a message with that messageEvent has arrived. Messages of other
        // events stay in the inbox.
        Game.Until(() =>
        {
            while (arrived.TryDequeue(out JsonObject m)) inbox.Add(m);
            found = inbox.FirstOrDefault(m => (string)m["messageEvent"] == messageEvent);
            return found != null;
        });
        inbox.Remove(found);
        return found;
    }

    public void Dispose()
    {
        // Closing only an open socket lets Dispose run again after a test has already disposed it.
        if (socket.State == WebSocketState.Open) socket.CloseAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).Wait();
    }
}
