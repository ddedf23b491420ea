/*
 * These end-to-end tests run the game against the real server, with an Opponent as the other
 * player. HostAgainstTheGame and the friend test pair the two sides. SendCards, Pick, SendTile and
 * BothReady send the host's moves, then wait until the game's SocketClient has taken them in
 * before the test checks anything. Each step waits on game state through Until, so a move the game
 * rejects still returns once it has been received. The last test uses its own small websocket
 * server to control message order and timestamps exactly.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using SocketIO;
using UnityEngine;
using Xunit;
using static Game;

public class OnlineTests
{
    [Fact]
    public void NicknameIsCreatedAndKeptTakenNamesAndServerDownAreToldAndEmptySendsNothing()
    {
        // The same phone is reused, so the nickname created through the server must still be there
        // after a relaunch.
        string phone = Phone();
        Launch(phone, server: Server.Url);
        Run(1.5f);
        Do("type NicknameInput Ann");
        Do("press Canvas changeNickname");
        Until(() => Text("CurrentUser") == "User: Ann");
        Assert.Equal("Nickname Ann created", Text("ResponseText"));
        Launch(phone, server: Server.Url);
        Run(0.5f);
        Assert.Equal("User: Ann", Text("CurrentUser"));

        // A fresh phone asking for a nickname already taken gets a message and stores nothing.
        Launch(Phone(), server: Server.Url);
        Run(1.5f);
        Do("type NicknameInput Ann");
        Do("press Canvas changeNickname");
        Until(() => Text("ResponseText") != string.Empty);
        Assert.Equal("Nickname Ann is already taken", Text("ResponseText"));
        Assert.Equal(string.Empty, PlayerPrefs.GetString("nickname"));

        // Launched without a server. An empty input produces no response text at all, and a real
        // name then fails with the retry message.
        Launch();
        Run(1.5f);
        Do("press Canvas changeNickname", 1);
        Assert.Equal(string.Empty, Text("ResponseText"));
        Do("type NicknameInput Bob");
        Do("press Canvas changeNickname");
        Until(() => Text("ResponseText") != string.Empty);
        Assert.Equal("Please, try again later.", Text("ResponseText"));
    }

    /// <summary>The game waits for a quick match; the opponent joins it as the host.</summary>
    static Opponent HostAgainstTheGame()
    {
        // The game asks for a quick match first and reports that it is not the host. The opponent
        // pairs after it and is told it hosts.
        Launch(server: Server.Url);
        Run(0.5f);
        Do("press Canvas ShowAMenu quickMatchButton");
        Until(() => AdController.ISMALE == false);
        Opponent host = new Opponent(Server.Url);
        Assert.True((bool)host.Pair()["is_male"]);
        host.Send("{\"user_unique_id\": \"" + host.Id + "\", \"messageEvent\": \"getOpponent\"}");
        Assert.True((bool)host.Expect("pairedWithOpponent")["is_male"]);
        // The board has to exist and the game must be waiting for cards before SendCards can deal
        // to it.
        Until(() => Find("Floor") != null && Match.state == StatesEnum.online_waiting_cards);
        return host;
    }

    static void SendCards(Opponent host, string cards, string order)
    {
        host.Send("{\"chosen_cards\": \"" + cards + "\", \"shuffle_order\": \"" + order + "\",\"messageEvent\": \"getChosenCards\"}");
        // Waits until the game's SocketClient has stored this exact order, whether or not the game
        // accepts it, then runs a short time so the game can act on it.
        Until(() => string.Join(",", Find("AdController").GetComponent<SocketClient>().receivedorderCards) == order);
        Run(0.1f);
    }

    static void Pick(Opponent host, string field, string value, string messageEvent)
    {
        host.Send("{\"" + field + "\": \"" + value + "\",\"user_unique_id\": \"" + host.Id + "\",\"messageEvent\": \"" + messageEvent + "\"}");
        // Returns only once a message of the same event has reached the host.
        host.Expect(messageEvent);
    }

    static void SendTile(Opponent host, string x, string y)
    {
        host.Send("{\"tile_x\": \"" + x + "\",\"tile_y\": \"" + y + "\",\"user_unique_id\": \"" + host.Id + "\",\"messageEvent\": \"tilePicked\"}");
        host.Expect("tilePicked");
        // Waits on the tile x the client stored, which also happens for tiles the game then
        // ignores.
        Until(() => Find("AdController").GetComponent<SocketClient>().opponentTile_x == x);
        Run(0.1f);
    }

    static void AssertTile(System.Text.Json.Nodes.JsonObject message, string x, string y)
    {
        Assert.Equal(x, (string)message["tile_x"]);
        Assert.Equal(y, (string)message["tile_y"]);
    }

    static void BothReady(Opponent host)
    {
        // Pressing HideWhoStarts sends this side's ready flag. The host's reply then moves both
        // sides into play selection.
        Do("press Camera HideWhoStarts");
        Assert.True((bool)host.Expect("playerReady")["p2_ready"]);
        host.Send("{\"p1_ready\": true, \"messageEvent\": \"playerReady\"}");
        Until(() => Match.state == StatesEnum.play_selection);
    }

    [Fact]
    public void QuickMatchPairsPlaysMovesOnBothSidesAndShowsWhenTheOpponentLeaves()
    {
        using Opponent host = HostAgainstTheGame();
        // The host plays first, so this side is told to wait.
        Assert.Equal("Wait", Text("WhoStarts"));

        // The host's six cards, in the host's order.
        SendCards(host, "0,1,8,9,0,1", "0,1,2,0,0,0");
        string[] slots = { "P1_0", "P1_1", "P1_2", "P2_0", "P2_1", "P2_2" };
        // The first three cards go to P1 slots and the last three to P2, each slot named by its
        // side and index.
        Assert.Equal(new[] { "card[0,1]", "card[0,2]", "destroy[0,2][0,3]", "card[-1,1][1,1]", "card[-1,2][1,2]", "destroy[-1,2][1,2]" },
            slots.Select(s => CardAt(s.Substring(0, 2), s[3] - '0').name.Replace("(Clone)", string.Empty)));
        BothReady(host);
        // BigPanel is gone once play starts.
        Assert.Null(Find("BigPanel"));

        // The host's card, ship and tile happen here.
        Pick(host, "cardName", "card[0,1](Clone)", "cardPicked");
        Until(() => GameController.SELECTEDCARD != null);
        Pick(host, "pieceName", "p1_ship2", "piecePicked");
        Until(() => GameController.SELECTEDPIECE != null);
        SendTile(host, "2", "1");
        // After the host's tile, the turn passes to this side and the host's ship stands on tile
        // (2,1).
        Until(() => !GameController.ISP1TURN);
        Assert.Equal(new Vector2(2, 1), Ship("p1_ship2").pos);

        // This side's card, ship and tile go to the host.
        Do("tap card[-1,1][1,1](Clone)");
        Assert.Equal("card[-1,1][1,1](Clone)", (string)host.Expect("cardPicked")["cardName"]);
        Do("tap p2_ship2");
        Assert.Equal("p2_ship2", (string)host.Expect("piecePicked")["pieceName"]);
        TouchTile(1, 5);
        AssertTile(host.Expect("tilePicked"), "1", "5");
        Until(() => GameController.ISP1TURN);
        Assert.Equal(new Vector2(1, 5), Ship("p2_ship2").pos);

        // Closing the host's socket ends the game here with the opponent-left text.
        host.Dispose();
        Until(() => Match.state == StatesEnum.finished_game);
        Assert.Equal("Opponent left", Text("WinText"));
    }

    [Fact]
    public void BadCardsAndTilesFromTheHostAreIgnoredAndTheHostWinIsALossHere()
    {
        using Opponent host = HostAgainstTheGame();
        // Each pair is malformed, for example five cards, a non-numeric card or a five-entry
        // order, and each must leave the game waiting for cards.
        foreach (var (cards, order) in new[] { ("0,1,8,9,0", "0,1,2,0,0,0"), ("x,1,8,9,0,1", "0,1,2,0,0,0"), ("0,1,8,99,0,1", "0,1,2,0,0,0"),
            ("0,1,8,9,0,7", "0,1,2,0,0,0"), ("0,1,8,9,0,1", "0,1,2,0,0,9"), ("0,1,8,9,0,1", "0,1,2,0,0") })
        {
            SendCards(host, cards, order);
            Assert.Equal(StatesEnum.online_waiting_cards, Match.state);
        }
        // A destroy card first in the host's hand.
        SendCards(host, "0,1,8,9,0,1", "4,0,1,0,0,0");
        Assert.Equal("destroy[0,2][0,3](Clone)", CardAt("P1", 0).name);
        BothReady(host);

        Pick(host, "cardName", "destroy[0,2][0,3](Clone)", "cardPicked");
        Until(() => GameController.SELECTEDCARD != null);
        Pick(host, "pieceName", "p1_ship1", "piecePicked");
        Until(() => GameController.SELECTEDPIECE != null);
        // Tiles off the board or not numeric are stored but never marked ready, so the game stays
        // in selection.
        foreach (var (x, y) in new[] { ("7", "1"), ("x", "1"), ("1", "-1") })
        {
            SendTile(host, x, y);
            Assert.False(Find("AdController").GetComponent<SocketClient>().receivedTileReady);
            Assert.Equal(StatesEnum.play_selection, Match.state);
        }
        // This tile removes this side's boss, so the host wins and this side is shown the loss.
        SendTile(host, "3", "6");
        Until(() => Match.state == StatesEnum.finished_game);
        Assert.Null(Find("p2_boss"));
        Assert.Equal("You lose", Text("WinText"));
    }

    [Fact]
    public void AFriendJoinsARoomByNicknameAndAnUnknownNicknameIsWarned()
    {
        Launch(server: Server.Url);
        Run(1.5f);
        // Escape leaves the nickname panel opened for a player with no nickname. Creating a room
        // without one then sends them back to it.
        Do("key escape", 1);
        Do("press Canvas ShowAMenu playWithFriendMenu", 1);
        Do("press Canvas ShowAMenu createRoom", 1.5f);
        Assert.Equal(new[] { "ChangeUserName" }, OpenPanels());

        using (Opponent friend = new Opponent(Server.Url))
        {
            // Dana creates a room and is told it is not male. Eve, launched on a fresh phone, then
            // joins it by nickname.
            Assert.False((bool)friend.Pair("True", "False", "Dana")["is_male"]);
            Launch(Phone(() => PlayerPrefs.SetString("nickname", "Eve")), server: Server.Url);
            Run(0.5f);
            Do("type FriendNicknameInput Dana");
            Do("press Canvas ShowAMenu joinFriend");
            Assert.False((bool)friend.Expect("pairedWithOpponent")["is_male"]);
            Until(() => Find("Floor") != null);
            Assert.True(AdController.ISMALE);
            // The side that joins reports ISMALE and deals, sending all six chosen cards to the
            // room's creator.
            Assert.Equal(6, ((string)friend.Expect("getChosenCards")["chosen_cards"]).Split(',').Length);
        }

        Launch(server: Server.Url);
        Run(0.5f);
        Do("type FriendNicknameInput Nobody");
        Do("press Canvas ShowAMenu joinFriend");
        // A nickname with no room ends on the warning panel, with the name in its text.
        Until(() => OpenPanels().SequenceEqual(new[] { "WarningModal" }));
        Assert.Equal("No room was found under the nickname Nobody.", Text("WarningText"));
    }

    [Fact]
    public void SocketClientHandlesTheOldestMessageFirstAndIgnoresItsOwnMoves()
    {
        WebApplication app = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
        app.UseWebSockets();
        app.Run(async context =>
        {
            var socket = await context.WebSockets.AcceptWebSocketAsync();
            // The server waits a second, sends connectionOpened, and then waits for the client's
            // pairing request.
            Task Send(string json) => socket.SendAsync(Encoding.UTF8.GetBytes(json), System.Net.WebSockets.WebSocketMessageType.Text, true, CancellationToken.None);
            await Task.Delay(1000); // as the game server does, so that the client's Connect has ended
            await Send("{\"messageEvent\":\"connectionOpened\",\"user_unique_id\":\"me\",\"datetime\":1}");
            await socket.ReceiveAsync(new byte[4096], CancellationToken.None);
            // Newest first: the tile sent last by the opponent must win, and this client's own is dropped.
            await Send("{\"messageEvent\":\"tilePicked\",\"user_unique_id\":\"me\",\"tile_x\":\"1\",\"datetime\":5}");
            await Send("{\"messageEvent\":\"tilePicked\",\"user_unique_id\":\"rival\",\"tile_x\":\"3\",\"datetime\":4}");
            await Send("{\"messageEvent\":\"tilePicked\",\"user_unique_id\":\"rival\",\"tile_x\":\"2\",\"datetime\":3}");
            await Send("{\"messageEvent\":\"pairingInfo\",\"user_unique_id\":\"me\",\"is_male\":false,\"datetime\":2}");
            // Keeps the connection open while the client handles the messages.
            await socket.ReceiveAsync(new byte[4096], CancellationToken.None);
        });
        app.StartAsync().Wait();
        try
        {
            Launch(server: app.Urls.First());
            Run(0.5f);
            Do("press Canvas ShowAMenu quickMatchButton");
            Until(() => AdController.ONLINE_ID == "me");
            // Gives all four messages time to arrive before frames are run, so their order on the
            // wire does not decide the result.
            Thread.Sleep(500);
            Run(1.5f);
            Assert.False(AdController.ISMALE);
            Assert.Equal("3", Find("AdController").GetComponent<SocketClient>().opponentTile_x);
        }
        finally
        {
            // Relaunching without a server first lets the game stop using this app before the app
            // is stopped.
            Launch();
            app.StopAsync().Wait();
        }
    }
}
