// Stand-in for the Facebook SDK, a sign-in service: the account that signs in is the one named by the
// settings FB_NAME and FB_EMAIL; with none, a login answers cancelled.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        IDictionary<string, object> ResultDictionary { get; }
        string Error { get; }
        bool Cancelled { get; }
    }

    public enum HttpMethod { GET }

    public static class FB
    {
        class Result : IResult
        {
            public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
            public string Error { get; set; }
            public bool Cancelled { get; set; }
        }

        static bool loggedIn;

        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<IResult> callback)
        {
            loggedIn = Environment.GetEnvironmentVariable("FB_NAME") != null && Environment.GetEnvironmentVariable("FB_EMAIL") != null;
            callback(new Result { Cancelled = !loggedIn });
        }

        // Answers the signed-in account's fields that the query asks for ("/me?fields=name,email").
        public static void API(string query, HttpMethod method, Action<IResult> callback)
        {
            Result result = new Result();
            if (!loggedIn)
            {
                result.Error = "Not logged in";
            }
            else
            {
                foreach (string field in query.Substring(query.IndexOf("fields=") + 7).Split(','))
                {
                    result.ResultDictionary[field] = Environment.GetEnvironmentVariable("FB_" + field.ToUpperInvariant());
                }
            }
            callback(result);
        }
    }
}
