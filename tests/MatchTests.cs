/*
 * Plays local matches end to end through Game's helpers. Each case launches the app with a seed,
 * an optional prefs file and a language, then opens a match from the menu. It then taps cards and
 * ships and touches tiles a few frames at a time, checking texts, ship tiles, marked tiles and the
 * scripts' statics. LocalMatch must come first in every case, because Launch resets the engine and
 * those statics. Play then overwrites a hand card's moves and a ship's tile, so a position can be
 * set up without playing the turns before it.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class MatchTests
{
    /// <summary>A local match from the menu; with seed 3 player 1 starts.</summary>
    static void LocalMatch(int seed = 3, string phone = null, SystemLanguage language = SystemLanguage.English)
    {
        Launch(phone, language, seed: seed);
        // Lets the menu scene run half a second before the Play button is pressed.
        Run(0.5f);
        Do("press Canvas ShowAMenu PlayButton", 1);
    }

    /// <summary>The side to move plays its first hand card, given these moves, with that ship from that tile.</summary>
    static void Play(string ship, Vector2 from, Vector2[] moves, int column, int row, bool destroy = false)
    {
        // Reads ISP1TURN so the same helper serves whichever side the seed made start.
        Card card = CardAt(GameController.ISP1TURN ? "P1" : "P2", 0);
        // Overwriting the moves and the ship's tile lets a case stage a position without playing
        // the earlier turns.
        card.paths = moves;
        card.isDestroyCard = destroy;
        Ship(ship).pos = from;
        Do("tap " + card.name);
        Do("tap " + ship);
        // Four seconds of frames so the move and the turn change have settled before the caller
        // checks.
        TouchTile(column, row, 4);
    }

    [Fact]
    public void LocalMatchTakesTurnsWithCardShipAndTile()
    {
        LocalMatch();
        Assert.Equal("You start!", Text("WhoStarts"));
        Assert.True(Find("WhoStartsPanel").transform.localScale.y > 0);
        Do("press Camera HideWhoStarts");
        Assert.Null(Find("BigPanel"));
        Assert.Equal("Pick a card", Text("ActionText"));
        Assert.Equal("Wait", Text("ActionText_P2"));

        Do("tap card[-1,1][1,1](Clone)");
        Assert.Equal("Pick a ship", Text("ActionText"));
        Do("tap p1_ship2");
        Assert.Equal(new[] { "1_1", "3_1" }, MarkedTiles());
        Assert.Equal("Pick a tile", Text("ActionText"));
        TouchTile(3, 1, 3);
        Assert.Equal(new Vector2(3, 1), Ship("p1_ship2").pos);
        // TouchTile subtracts 3 from column and row, so tile (3,1) sits at world (0,-2).
        Assert.True(Vector2.Distance(Find("p1_ship2").transform.position, new Vector2(0, -2)) < 0.1f);
        Assert.Empty(MarkedTiles());

        // The played card goes to the rival's queue and the waiting card takes its place.
        Assert.Equal("card[-1,1][1,1](Clone)", CardAt("P2", 3).name);
        // The card now belongs to player 2, though player 1 played it.
        Assert.False(CardAt("P2", 3).onP1Side);
        Assert.Equal("destroy[-1,2][1,2](Clone)", CardAt("P1", 0).name);
        Assert.False(GameController.ISP1TURN);
        Assert.Equal("Pick a card", Text("ActionText_P2"));
        Assert.Equal("Wait", Text("ActionText"));

        // Player 2's moves are mirrored: three forward is three rows down.
        Do("tap card[0,3](Clone)");
        Do("tap p2_ship3");
        Assert.Equal(new[] { "4_3" }, MarkedTiles());
        TouchTile(4, 3, 3);
        Assert.Equal(new Vector2(4, 3), Ship("p2_ship3").pos);
        // After player 2's turn, the card player 1 played has moved from P2's arriving slot 3 to
        // waiting slot 2, and player 2's card now arrives in P1's slot 3.
        Assert.Equal("card[-1,1][1,1](Clone)", CardAt("P2", 2).name);
        Assert.Equal("card[0,3](Clone)", CardAt("P1", 3).name);

        // A destroy card sends a meteor that takes the enemy ship on its tile.
        Do("tap destroy[-1,2][1,2](Clone)");
        Do("tap p1_ship2");
        // From 3_1, both targets are two rows up and one column to either side; 4_3 is where
        // p2_ship3 was asserted to stand.
        Assert.Equal(new[] { "2_3", "4_3" }, MarkedTiles());
        Assert.Equal("target_red", Find("Floor").GetComponent<MeshRenderer>().materials.First(m => m.mainTexture != null).mainTexture.name);
        TouchTile(4, 3, 1);
        Assert.NotNull(Find("Meteor(Clone)"));
        Run(4);
        Assert.Null(Find("p2_ship3"));
        Assert.Null(Find("Meteor(Clone)"));
        // A destroy card leaves the ship that played it on its own tile, yet the turn still
        // passes.
        Assert.Equal(new Vector2(3, 1), Ship("p1_ship2").pos);
        Assert.False(GameController.ISP1TURN);
    }

    [Fact]
    public void TheMatchIsWonOnTheRivalHomeTileOrByTakingTheRivalFlagship()
    {
        Vector2[] forward = { new Vector2(0, 1) };

        // The flagship on the rival's home tile, once the rival flagship has left it.
        LocalMatch();
        Do("press Camera HideWhoStarts");
        // Moves the rival flagship off 3_6 so the home tile is empty for the landing.
        Ship("p2_boss").pos = new Vector2(0, 6);
        Play("p1_boss", new Vector2(3, 5), forward, 3, 6);
        Assert.Equal(StatesEnum.finished_game, Match.state);
        Assert.Equal("You win!", Text("WinText"));
        Assert.NotNull(Find("TapToQuit"));

        // Any other ship there wins nothing.
        LocalMatch();
        Do("press Camera HideWhoStarts");
        Ship("p2_boss").pos = new Vector2(0, 6);
        Play("p1_ship1", new Vector2(3, 5), forward, 3, 6);
        Assert.Equal(StatesEnum.play_selection, Match.state);
        // The match goes on and the turn passes, as for an ordinary move.
        Assert.False(GameController.ISP1TURN);

        // Any ship landing on the rival flagship shoots it down and wins; player 2's win reads as a loss
        // for player 1.
        LocalMatch(seed: 1);
        Do("press Camera HideWhoStarts");
        Play("p2_ship1", new Vector2(3, 1), forward, 3, 0);
        Assert.Null(Find("p1_boss"));
        Assert.Equal("You lose", Text("WinText"));

        // A meteor on the rival flagship wins at once.
        LocalMatch();
        Do("press Camera HideWhoStarts");
        // From 3_4 a meteor two rows up hits 3_6; the rival flagship stays there because this case
        // does not move it.
        Play("p1_ship1", new Vector2(3, 4), new[] { new Vector2(0, 2) }, 3, 6, destroy: true);
        Assert.Null(Find("p2_boss"));
        Assert.Equal("You win!", Text("WinText"));
    }

    [Fact]
    public void RestartGameUsesAFreeMatchOrShowsAnAdThenGoesBackToTheMenu()
    {
        (int freeAds, int interstitials, string ad, int freeAdsAfter, int interstitialsAfter)[] cases =
        {
            (2, 0, null, 1, 0), (0, 1, "interstitial shown", 0, 2), (0, 3, "Unity Ads: video shown", 0, 0),
        };
        foreach (var c in cases)
        {
            string phone = Phone(() =>
            {
                PlayerPrefs.SetInt("freeAds", c.freeAds);
                PlayerPrefs.SetInt("interstitialsWatched", c.interstitials);
            });
            LocalMatch(phone: phone);
            Do("press Camera HideWhoStarts");
            // p2_boss is left on 3_6 here, so this landing takes the flagship and ends the match,
            // which makes RestartGame available.
            Play("p1_ship1", new Vector2(3, 5), new[] { new Vector2(0, 1) }, 3, 6);
            string printed = Printed(() => Do("press Camera RestartGame"));
            if (c.ad != null) Assert.Contains(c.ad, printed);
            else Assert.DoesNotContain("shown", printed);
            Assert.Equal(c.freeAdsAfter, PlayerPrefs.GetInt("freeAds"));
            Assert.Equal(c.interstitialsAfter, PlayerPrefs.GetInt("interstitialsWatched"));
            Assert.NotNull(Find("Canvas"));
            // Back at the menu: the menu canvas exists and the board does not.
            Assert.Null(Find("Floor"));
        }
    }

    [Fact]
    public void ShowPathsKeepsToTheBoardSkipsOwnShipsAndMirrorsPlayerTwo()
    {
        LocalMatch();
        Do("press Camera HideWhoStarts");
        Card card = CardAt("P1", 0);
        card.paths = new[] { new Vector2(-2, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(0, -1), new Vector2(0, 6) };
        Do("tap " + card.name);
        Do("tap p1_ship1");
        // Five moves but only 1_1 and 1_6 are marked; the test expects the others to leave the
        // board or land on player 1's own ships.
        Assert.Equal(new[] { "1_1", "1_6" }, MarkedTiles());
        // A move card marks tiles with the green target, where a destroy card uses the red one.
        Assert.Equal("target_green", Find("Floor").GetComponent<MeshRenderer>().materials.First(m => m.mainTexture != null).mainTexture.name);

        LocalMatch(seed: 1);
        Do("press Camera HideWhoStarts");
        card = CardAt("P2", 0);
        card.paths = new[] { new Vector2(0, 1), new Vector2(-1, 0), new Vector2(0, -1) };
        Do("tap " + card.name);
        Do("tap p2_ship1");
        // Only one of player 2's three moves is marked, because player 2's moves are mirrored.
        Assert.Equal(new[] { "1_5" }, MarkedTiles());
    }

    [Fact]
    public void NothingIsPickedOutOfTurnBeforeTheStartOrWhilePaused()
    {
        LocalMatch();
        // Before the who-starts panel is dismissed, no card can be picked.
        Do("tap card[-1,1][1,1](Clone)");
        Assert.Null(GameController.SELECTEDCARD);

        Do("press Camera HideWhoStarts");
        // This card is in player 2's hand while it is player 1's turn.
        Do("tap card[0,3](Clone)");
        Assert.Null(GameController.SELECTEDCARD);
        // Tapping a ship with no card picked selects nothing.
        Do("tap p1_ship2");
        Assert.Null(GameController.SELECTEDPIECE);

        Do("key escape", 1);
        Do("tap card[-1,1][1,1](Clone)");
        Assert.Null(GameController.SELECTEDCARD);
        // After continue, the same tap picks the card; the rival's ship still cannot be picked.
        Do("press PauseMenu Quit continue", 1);
        Do("tap card[-1,1][1,1](Clone)");
        Assert.Equal("card[-1,1][1,1](Clone)", GameController.SELECTEDCARD.name);
        Do("tap p2_ship2");
        Assert.Null(GameController.SELECTEDPIECE);
    }

    [Fact]
    public void PauseHidesAndFreezesTheBoardUntilContinueAndQuitsOnYes()
    {
        LocalMatch(phone: Phone(() => PlayerPrefs.SetInt("freeAds", 5)));
        Do("press Camera HideWhoStarts");
        Do("tap card[-1,1][1,1](Clone)");
        Do("tap p1_ship2");

        Do("key escape", 1);
        Assert.True(GameController.ISPAUSED);
        Assert.False(Find("Floor").GetComponent<MeshRenderer>().enabled);
        Assert.False(Find("p1_ship2").GetComponent<SpriteRenderer>().enabled);
        Assert.False(Find("p2_boss").GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(0, Find("Shadows").transform.localScale.x);
        Assert.Equal(new[] { "PauseButtons" }, OpenPanels());
        // A second escape does not close the pause panel.
        Do("key escape", 1);
        Assert.Equal(new[] { "PauseButtons" }, OpenPanels());
        // A touch on the board while paused leaves the match in play_selection.
        TouchTile(3, 1, 2);
        Assert.Equal(StatesEnum.play_selection, Match.state);

        Do("press PauseMenu WatchAds");
        Assert.False(AdController.SHOWADS);
        // The five free matches stored at launch read 3 after WatchAds.
        Assert.Equal(3, PlayerPrefs.GetInt("freeAds"));

        Do("press PauseMenu Quit continue", 1);
        Assert.False(GameController.ISPAUSED);
        Assert.Null(Find("PausePanel"));
        Assert.True(Find("Floor").GetComponent<MeshRenderer>().enabled);
        Assert.True(Find("p2_boss").GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(1, Find("Shadows").transform.localScale.x);
        // The card and ship picked before the pause are still selected, so this touch moves the
        // ship.
        TouchTile(3, 1, 3);
        Assert.Equal(new Vector2(3, 1), Ship("p1_ship2").pos);

        Do("press PauseMenu Pause", 1);
        Do("press PauseMenu Quit openQuitMenu", 1);
        Assert.Equal(new[] { "QuitButtons" }, OpenPanels());
        // quitNo returns from the quit panel to the pause panel, and quitYes leaves the match for
        // the menu.
        Do("press PauseMenu Quit quitNo", 1);
        Assert.Equal(new[] { "PauseButtons" }, OpenPanels());
        Do("press PauseMenu Quit quitYes", 1);
        Assert.False(GameController.ISPAUSED);
        Assert.NotNull(Find("Canvas"));
        Assert.Null(Find("Floor"));
    }

    [Fact]
    public void TheMatchTextsComeInTheDeviceLanguage()
    {
        (SystemLanguage language, int entry)[] languages =
        {
            (SystemLanguage.Spanish, 0), (SystemLanguage.Russian, 1), (SystemLanguage.Japanese, 2), (SystemLanguage.Portuguese, 3),
            (SystemLanguage.ChineseSimplified, 4), (SystemLanguage.Arabic, 5), (SystemLanguage.Korean, 6), (SystemLanguage.French, 7),
        };
        foreach (var (language, entry) in languages)
        {
            LocalMatch(language: language);
            Assert.Equal(Scenes.StartWords[entry], Text("WhoStarts"));
        }
    }
}
