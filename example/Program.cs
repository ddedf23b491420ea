/*
 * Reads option pairs from the command line, registers the scenes and loads scene 0, then drives
 * the engine one frame at a time. A background thread queues standard-input lines. The main loop
 * takes at most one line per frame, and only once Time.time has reached Commands.ResumeAt. It then
 * sleeps so that frame n ends no earlier than n engine steps of wall-clock time.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// dotnet run --project example -- [--prefs FILE] [--language NAME] [--server http://127.0.0.1:8000]
/// Builds scene 0 and runs frames paced to the clock, one typed command between frames.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string server = "http://127.0.0.1:8000", prefs = null;
        SystemLanguage language = SystemLanguage.English;
        // Options are read in pairs, so a trailing option with no value is ignored. An unknown
        // language name makes Enum.Parse throw.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--prefs": prefs = args[i + 1]; break;
                case "--language": language = Enum.Parse<SystemLanguage>(args[i + 1], true); break;
                case "--server": server = args[i + 1]; break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }

        Scenes.Register(server, prefs, language);
        Engine.LoadScene(0);

        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            // Completing the queue at end of input lets the main loop stop once every queued line
            // has been taken.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        for (int n = 1; !Engine.QuitRequested; n++)
        {
            if (Time.time >= Commands.ResumeAt)
            {
                if (lines.TryTake(out string line))
                {
                    try
                    {
                        if (!Commands.Run(line)) break;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine((e.InnerException ?? e).Message);
                    }
                }
                else if (lines.IsCompleted) break;
            }
            Engine.Frame();
            // Frame n is due n × Step seconds after start. With a step of 0.02, frame 50 is due at
            // 1000 ms, so at 990 ms elapsed the loop sleeps 10 ms. When the loop is behind, it
            // does not sleep and frames run back to back.
            int ahead = (int)(n * Engine.Step * 1000 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
        Engine.Quit();
    }
}
