/*
 * These tests drive the main menu scene through the shared Game helpers and check what it shows,
 * prints and stores. Each test launches a phone, runs frames, presses or types through Do, and
 * then reads panels, texts, printed output and PlayerPrefs. The ad tests reuse one phone across
 * launches, so counters kept in PlayerPrefs carry from one launch to the next. The online flows
 * are covered elsewhere, so these launches pass no server.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Facebook.Unity.Example;
using Xunit;
using static Game;

public class MenuTests
{
    /// <summary>
    /// Passes Phone a setup step that stores the nickname, so a launch with the result starts as a
    /// player who already has one.
    /// </summary>
    static string Named(string nickname) { return Phone(() => PlayerPrefs.SetString("nickname", nickname)); }

    [Fact]
    public void MenuStartAsksForANicknameOrGreetsTheKeptOne()
    {
        // With no stored nickname, the start screen opens only the nickname panel. With a kept
        // one, it greets that name and opens only the main menu.
        Launch();
        Run(1.5f);
        Assert.Equal("Choose nickname", Text("CurrentUser"));
        Assert.Equal(new[] { "ChangeUserName" }, OpenPanels());

        Launch(Named("Ann"));
        Run(1.5f);
        Assert.Equal("User: Ann", Text("CurrentUser"));
        Assert.Equal(new[] { "MainMenuPanel" }, OpenPanels());
    }

    [Fact]
    public void PendingAdShowsNothingOnTheFirstLaunchEverThenOneInterstitialPerFlag()
    {
        // One phone is launched three times, so the ad flags each launch leaves in PlayerPrefs
        // decide what the next launch shows.
        string phone = Phone();
        Launch(phone);
        Assert.DoesNotContain("interstitial shown", Printed(() => Run(1.5f)));
        // The first launch only marks that the first launch has happened and leaves adWatched at
        // 0, so no interstitial is due yet.
        Assert.Equal(1, PlayerPrefs.GetInt("isFirstTimeEver"));
        Assert.Equal(0, PlayerPrefs.GetInt("adWatched"));

        Launch(phone);
        // On the second launch adWatched goes 0 to 1 and the interstitial count 0 to 1. A third
        // launch then finds adWatched at 1 and shows nothing.
        Assert.Contains("interstitial shown", Printed(() => Run(1.5f)));
        Assert.Equal(1, PlayerPrefs.GetInt("adWatched"));
        Assert.Equal(1, PlayerPrefs.GetInt("interstitialsWatched"));

        Launch(phone);
        Assert.DoesNotContain("interstitial shown", Printed(() => Run(1.5f)));
        Assert.Equal(1, PlayerPrefs.GetInt("interstitialsWatched"));
    }

    [Fact]
    public void PendingAdMakesEveryFourthAVideoAndCountsFreeAdsDownToZero()
    {
        // Three interstitials already counted makes this launch the fourth ad, so a video is shown
        // instead and the counter goes back to 0. The single free ad is used up at the same time,
        // 1 to 0.
        string phone = Phone(() =>
        {
            PlayerPrefs.SetInt("isFirstTimeEver", 1);
            PlayerPrefs.SetInt("interstitialsWatched", 3);
            PlayerPrefs.SetInt("freeAds", 1);
        });
        Launch(phone);
        string printed = Printed(() => Run(1.5f));
        Assert.Contains("Unity Ads: video shown", printed);
        Assert.DoesNotContain("interstitial shown", printed);
        Assert.Equal(0, PlayerPrefs.GetInt("interstitialsWatched"));
        Assert.Equal(0, PlayerPrefs.GetInt("freeAds"));

        // Clearing adWatched makes an ad due again. The counter now starts from 0, so it is an
        // interstitial, and freeAds stays at 0 rather than going below it.
        PlayerPrefs.SetInt("adWatched", 0);
        Launch(phone);
        Assert.Contains("interstitial shown", Printed(() => Run(1.5f)));
        Assert.Equal(0, PlayerPrefs.GetInt("freeAds"));
    }

    [Fact]
    public void EachMenuOpensItsPanelAndClosesTheOthers()
    {
        Launch(Named("Ann"));
        Run(1.5f);
        (string menu, string panel)[] menus =
        {
            ("removeAdsMenu", "WatchAdMenu"), ("instructionsMenu", "InstructionModal"), ("playWithFriendMenu", "WithFriendModal"),
            ("nickNameMenu", "ChangeUserName"), ("showWarningModal", "WarningModal"), ("mainManu", "MainMenuPanel"),
            ("PlayMenu", "PlayMenu"), ("quickMatchButton", "WaitingModal"), ("closeQuickMatchModal", "PlayMenu"),
            ("returnToMainFromPlay", "MainMenuPanel"),
        };
        // Each press must leave exactly its own panel open, so a panel left over from the previous
        // menu fails the equality.
        foreach (var (menu, panel) in menus)
        {
            Do("press Canvas ShowAMenu " + menu, 1);
            Assert.Equal(new[] { panel }, OpenPanels());
        }

        // Rate opens the store page through OpenURL and does not change panels, so the main menu
        // stays the only one open.
        string printed = Printed(() => Do("press Canvas ShowAMenu rate", 1));
        Assert.Contains("OpenURL market://details?id=", printed);
        Assert.Equal(new[] { "MainMenuPanel" }, OpenPanels());

        Do("press Canvas ShowAMenu instructionsMenu", 1);
        // Five pages share three titles, two pages each for the first two, which is why titles
        // repeat in the expected list.
        string[] titles = Enumerable.Range(0, 5).Select(page =>
        {
            Do("press Canvas PageChanged " + page, 0);
            return Text("InstructionsTitle");
        }).ToArray();
        Assert.Equal(new[] { "How to win!", "How to win!", "The Cards", "The Cards", "Cards rotation" }, titles);

        // A room left from the main menu goes back there, and its play button still works.
        Do("press Canvas ShowAMenu playWithFriendMenu", 1);
        Do("press Canvas ShowAMenu createRoom", 1);
        Do("press Canvas ShowAMenu closeQuickMatchModal", 1);
        Do("press Canvas ShowAMenu PlayMenu", 1);
        Assert.Equal(new[] { "PlayMenu" }, OpenPanels());
    }

    [Fact]
    public void EscapeGoesBackFromEachMenuAndQuitsFromTheMainMenu()
    {
        Launch(Named("Ann"));
        Run(1.5f);
        // Every menu here goes back to the main menu on escape, and none of them asks to quit.
        foreach (string menu in new[] { "instructionsMenu", "removeAdsMenu", "nickNameMenu", "playWithFriendMenu", "showWarningModal", "PlayMenu" })
        {
            Do("press Canvas ShowAMenu " + menu, 1);
            Do("key escape", 1);
            Assert.Equal(new[] { "MainMenuPanel" }, OpenPanels());
        }
        Assert.False(Engine.QuitRequested);

        // Leaving the waiting modal goes back as if from the play menu.
        Do("press Canvas ShowAMenu PlayMenu", 1);
        Do("press Canvas ShowAMenu quickMatchButton", 1);
        Do("key escape", 1);
        Assert.Equal(new[] { "PlayMenu" }, OpenPanels());
        Do("key escape", 1);
        Assert.Equal(new[] { "MainMenuPanel" }, OpenPanels());

        // Only escape on the main menu itself requests a quit.
        Do("key escape", 1);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void RewardedVideoGivesThreeFreeMatchesOnlyWhenWatchedThrough()
    {
        Launch(Named("Ann"));
        Run(1.5f);
        // Finished comes last because it is the only result that changes state: 3 free matches and
        // ads turned off. The two results before it must leave freeAds at 0 and ads on.
        foreach (ShowResult result in new[] { ShowResult.Skipped, ShowResult.Failed, ShowResult.Finished })
        {
            // The watch menu keeps its state after the video: the way back to it is through another menu.
            Do("press Canvas ShowAMenu mainManu", 1);
            Do("press Canvas ShowAMenu removeAdsMenu", 1);
            Advertisement.NextResult = result;
            Do("press Canvas WatchVideoAd", 1);
            // Whatever the result, the menus end on the main menu, which is why each pass first
            // goes through mainManu to reach the watch menu again.
            Assert.Equal(result == ShowResult.Finished ? 3 : 0, PlayerPrefs.GetInt("freeAds"));
            Assert.Equal(result != ShowResult.Finished, AdController.SHOWADS);
            Assert.Equal(new[] { "MainMenuPanel" }, OpenPanels());
        }
    }

    [Fact]
    public void FacebookLoginSwitchesTheButtonsAndShareAndInviteReachFacebook()
    {
        Launch(Named("Ann"));
        Run(0.5f);
        FacebookIntegration facebook = Find("Facebook").GetComponent<FacebookIntegration>();

        // Logging in swaps the login button for share and invite, and the response is expected to
        // carry the requested publish permission.
        Do("press Facebook facebookLogin");
        Assert.Null(Find("FbLogin"));
        Assert.NotNull(Find("FbShare"));
        Assert.NotNull(Find("FbInvite"));
        Assert.Contains("publish_actions", facebook.LastResponse);

        Do("press Facebook facebookShare");
        Assert.Contains("https://play.google.com/store/apps/details?id=", facebook.LastResponse);
        Do("press Facebook facebookInvite");
        Assert.Contains("Dude, you must play this!", facebook.LastResponse);

        // Logging out restores the login button and removes share and invite.
        Do("press Facebook facebookLogOut");
        Assert.NotNull(Find("FbLogin"));
        Assert.Null(Find("FbShare"));
        Assert.Null(Find("FbInvite"));
    }
}
