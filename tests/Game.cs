using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// The engine and the scripts keep their state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the game as the example does: its scenes, typed commands, one frame at a time.</summary>
static class Game
{
    /// <summary>Nothing listens there.</summary>
    public const string NoServer = "http://127.0.0.1:9";

    /// <summary>The app starts as on a phone: engine and the scripts' statics anew, then scene 0.</summary>
    public static void Launch(string prefs = null, SystemLanguage language = SystemLanguage.English, string server = NoServer, int seed = 1)
    {
        Engine.Reset(seed);
        AdController.SHOWADS = true;
        AdController.ISQUICKMATCH = AdController.WITHFRIEND = AdController.WITHFRIEND_ISMALE = false;
        AdController.ISMALE = true;
        AdController.FRIENDNICKNAME = AdController.ONLINE_ID = MainMenu.lastFriendPlayed = string.Empty;
        GameController.ISP1TURN = true;
        GameController.ISPAUSED = GameController.CANPAUSE = GameController.ISMENUPAUSE = false;
        GameController.SELECTEDCARD = GameController.SELECTEDPIECE = null;
        GameController.PATHS = null;
        Advertisement.NextResult = ShowResult.Finished;
        Commands.ResumeAt = 0;
        Scenes.Register(server, prefs, language);
        Engine.LoadScene(0);
    }

    /// <summary>A prefs file holding what the phone kept from earlier runs.</summary>
    public static string Phone(Action keep = null)
    {
        string file = Path.GetTempFileName();
        File.Delete(file);
        PlayerPrefs.Open(file);
        keep?.Invoke();
        return file;
    }

    public static void Run(float seconds)
    {
        for (float end = Time.time + seconds; Time.time < end - 1e-4f;) Engine.Frame();
    }

    /// <summary>Types one command, then lets the frames run.</summary>
    public static void Do(string command, float seconds = 0.2f)
    {
        Commands.Run(command);
        Run(seconds);
    }

    /// <summary>Frames until what comes over the network has come (at most 15 s of real time).</summary>
    public static void Until(Func<bool> condition)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed > TimeSpan.FromSeconds(15)) throw new TimeoutException();
            Engine.Frame();
            Thread.Sleep(2);
        }
    }

    /// <summary>What the game printed while the action ran.</summary>
    public static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(printed);
        try { action(); }
        finally { Console.SetOut(console); }
        return printed.ToString();
    }

    public static GameObject Find(string name) { return GameObject.Find(name); }

    public static string Text(string name) { return Find(name).GetComponent<Text>().text; }

    /// <summary>The menu panels whose grow animation has opened them.</summary>
    public static string[] OpenPanels()
    {
        return Engine.objects.Where(g => g.GetComponent<MenuShowHide>() != null && g.activeInHierarchy && g.transform.localScale.x == 1)
            .Select(g => g.name).ToArray();
    }

    public static GameController Match { get { return Camera.main.GetComponent<GameController>(); } }

    public static Pieces Ship(string name) { return Find(name).GetComponent<Pieces>(); }

    /// <summary>The tiles ShowPaths marked, as "c_r".</summary>
    public static string[] MarkedTiles()
    {
        return Find("Floor").GetComponent<MeshRenderer>().materials.Where(m => m.mainTexture != null).Select(m => m.name.Split(' ')[0]).OrderBy(n => n).ToArray();
    }

    /// <summary>The card lying in that side's slot (0 and 1 in hand, 2 waiting, 3 arriving).</summary>
    public static Card CardAt(string side, int slot)
    {
        Vector2 at = Find(side + "_Slot" + slot).transform.position;
        return GameObject.FindGameObjectsWithTag("Card").Select(g => g.GetComponent<Card>()).Single(c => Vector2.Distance(c.transform.position, at) < 0.01f);
    }

    /// <summary>A touch on the centre of tile (c,r).</summary>
    public static void TouchTile(int column, int row, float seconds = 0.2f) { Do("touch " + (column - 3) + " " + (row - 3), seconds); }
}
