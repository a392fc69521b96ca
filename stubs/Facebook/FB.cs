// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service: a local test user, calls printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool _bIsGameShown);
    public delegate void FacebookDelegate<T>(T _result) where T : IResult;
    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
        IDictionary<string, object> ResultDictionary { get; }
    }

    internal class Result : ILoginResult, IGraphResult
    {
        /// <summary>
        /// Error is always null, so every login and API call succeeds, whereas the real SDK reports
        /// failures and cancelled logins through this property.
        /// </summary>
        public string Error { get { return null; } }
        public IDictionary<string, object> ResultDictionary { get; set; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken;
        public string UserId;
    }

    public static class FB
    {
        private static int iLastPostId;
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        public static void Init(InitDelegate _onInit, HideUnityDelegate _onHide = null, string _sAuthResponse = null)
        {
            IsInitialized = true;
            if (_onInit != null) _onInit();
        }

        public static void ActivateApp()
        {
            Console.WriteLine("FB.ActivateApp");
        }

        /// <summary>Logs the local test user in and calls back on the next frame.</summary>
        public static void LogInWithPublishPermissions(IEnumerable<string> _permissions, FacebookDelegate<ILoginResult> _callback)
        {
            Console.WriteLine("FB.LogInWithPublishPermissions " + string.Join(",", _permissions));
            PlayerLoop.Later(() =>
            {
                AccessToken.CurrentAccessToken = new AccessToken { UserId = "local-test-user" };
                _callback(new Result());
            });
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>Prints the call and its parameters; answers on the next frame with no error and the new post's id.</summary>
        public static void API(string _sQuery, HttpMethod _method, FacebookDelegate<IGraphResult> _callback, IDictionary<string, string> _dFormData = null)
        {
            // Nothing is sent to the Graph API; the only answer is an "id" counted up from 1.
            Console.WriteLine("FB.API " + _method + " " + _sQuery + " " + string.Join(" ", (_dFormData ?? new Dictionary<string, string>()).Select(kv => kv.Key + "=" + kv.Value)));
            int iPostId = ++iLastPostId;
            PlayerLoop.Later(() => _callback(new Result { ResultDictionary = new Dictionary<string, object> { { "id", iPostId.ToString() } } }));
        }
    }
}
