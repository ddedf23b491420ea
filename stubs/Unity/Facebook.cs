// Stand-in for the Facebook SDK for Unity (Facebook.Unity, and ConsoleBase and LogView of
// Facebook.Unity.Example): no sign-in service is reached; each call succeeds at once and its
// result says what was asked.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    class Result : IResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
    }

    public static class FB
    {
        public static string AppId { get { return "stand-in"; } }
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init(Action onInitComplete, Action<bool> onHideUnity)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, Action<IResult> callback)
        {
            IsLoggedIn = true;
            callback(new Result { RawResult = "logged in with " + string.Join(",", permissions) });
        }

        public static void LogOut() { IsLoggedIn = false; }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, Action<IResult> callback)
        {
            // Only the link goes into the result; the title, description and photo are ignored.
            callback(new Result { RawResult = "shared " + contentURL });
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
            int? maxRecipients, string data, string title, Action<IResult> callback)
        {
            // Recipients, filters, exclusions, the recipient limit, data and title are all
            // ignored.
            callback(new Result { RawResult = "requested \"" + message + "\"" });
        }
    }
}

namespace Facebook.Unity.Example
{
    public class ConsoleBase : MonoBehaviour
    {
        public string Status { get; set; }
        public string LastResponse { get; set; }
        public Texture2D LastResponseTexture { get; set; }
    }

    public static class LogView
    {
        public static void AddLog(string log) { Console.WriteLine("Facebook: " + log); }
    }
}
