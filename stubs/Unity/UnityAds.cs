// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad service is reached; showing an ad
// prints its placement and reports the outcome at once.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>The outcome of the next Show only, then back to Finished (watched through); for a test's own call.</summary>
        public static ShowResult NextResult = ShowResult.Finished;

        public static void Show(string placementId, ShowOptions showOptions)
        {
            ShowResult result = NextResult;
            NextResult = ShowResult.Finished;
            Console.WriteLine("Unity Ads: " + placementId + " shown, " + result);
            showOptions.resultCallback?.Invoke(result);
        }
    }
}
