// Stand-in for the Unity engine (UnityEngine): PlayerPrefs kept in a file, JsonUtility and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Kept in a JSON file, so that they last from run to run as on a phone.</summary>
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store = new Store();
        static string file;

        /// <summary>Reads the prefs kept in that file; null keeps them in memory only.</summary>
        public static void Open(string path)
        {
            file = path;
            store = path != null && File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return store.ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static string GetString(string key)
        {
            return store.strings.TryGetValue(key, out string value) ? value : string.Empty;
        }

        public static void SetInt(string key, int value) { store.ints[key] = value; Save(); }

        public static void SetString(string key, string value) { store.strings[key] = value; Save(); }

        static void Save()
        {
            if (file != null) File.WriteAllText(file, JsonSerializer.Serialize(store));
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>Fills the public fields named in the JSON; the others keep their defaults.</summary>
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    /// <summary>An HTTP GET; a coroutine that yields it resumes when the request ends.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task<string> request;

        public WWW(string url)
        {
            request = Task.Run(async () =>
            {
                HttpResponseMessage response = await client.GetAsync(url);
                response.EnsureSuccessStatusCode();
                return await response.Content.ReadAsStringAsync();
            });
        }

        public bool isDone { get { return request.IsCompleted; } }
        public string text { get { return request.IsCompletedSuccessfully ? request.Result : string.Empty; } }
        public string error { get { return request.IsFaulted ? request.Exception.InnerException.Message : null; } }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }
}
