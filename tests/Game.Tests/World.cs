/*
 * Test helpers that run the game scene frame by frame against a game server started in this
 * process. The static constructor starts the server on a loopback port and puts a TLS front before
 * it, then points the HTTPS proxy and the native certificate file at that front. Launch resets
 * shared state and builds a fresh scene, and Frames and Until then advance PlayerLoop one step at
 * a time. Api and NewAccount call the server directly over HttpClient to prepare accounts. All
 * state is static and shared, so test parallelization is turned off.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Facebook.Unity;
using GoogleMobileAds.Api;
using LitJson;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>The scene that stubs/Player builds, driven frame by frame, against the server stand-in on loopback.</summary>
    public static class World
    {
        /// <summary>
        /// This is the first URL the server bound; port 0 lets the OS pick a free one, and the
        /// value is set only once, in the static constructor.
        /// </summary>
        private static readonly string sServer;
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// These flags let the reflection helpers reach private and static members as well as
        /// public ones.
        /// </summary>
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// This runs once, before any World member is first used, and the server it starts stays up
        /// for the whole test process.
        /// </summary>
        static World()
        {
            WebApplication app = GameServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            app.Start();
            sServer = app.Urls.First();
            string sCertFile = Path.Combine(Directory.CreateTempSubdirectory().FullName, "game-backend.pem");
            // The TLS front also binds a free loopback port and writes its certificate to
            // sCertFile; its endpoint becomes the HTTPS proxy.
            Environment.SetEnvironmentVariable("HTTPS_PROXY", "http://" + GameServer.Program.StartTlsFront(app, "127.0.0.1:0", sCertFile).LocalEndpoint);
            setenv("SSL_CERT_FILE", sCertFile, 1);
        }

        /// <summary>The trusted certificates are read by native code, which doesn't see Environment.SetEnvironmentVariable.</summary>
        [DllImport("libc")]
        private static extern int setenv(string _sName, string _sValue, int _iOverwrite);

        /// <summary>A new launch; the saved prefs of the previous one are kept when asked.</summary>
        public static void Launch(bool _bKeepPrefs = false, int _iFps = 60)
        {
            // Loop, login, ad failures and the random seed are reset before the scene is built, so
            // the fixed seed 7 repeats the same random sequence on every launch.
            PlayerLoop.Reset();
            FB.LogOut();
            InterstitialAd.bFailLoads = false;
            UnityEngine.Random.InitState(7);
            // Static fields outlive the scene, so this counter is set back to zero on each launch.
            typeof(GUI_Home).GetField("m_DisplayCount", All).SetValue(null, 0);
            // A new temporary directory starts with empty prefs, and keeping prefs leaves the
            // previous directory in the variable.
            if (!_bKeepPrefs) Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
            Player.Scene.Build();
            // With captureFramerate set, each step advances game time by 1/fps whatever the wall
            // clock does.
            Time.captureFramerate = _iFps;
        }

        public static void Frames(float _fSeconds)
        {
            // The step count is round(seconds × fps), so 1.5 s at 60 fps gives 90 steps.
            for (int i = 0; i < Math.Round(_fSeconds * Time.captureFramerate); i++) PlayerLoop.Step();
        }

        /// <summary>Runs frames until the condition holds; a few milliseconds each while a reply is awaited.</summary>
        public static void Until(Func<bool> _condition, float _fMaxSeconds = 60, bool _bNetwork = false)
        {
            for (int i = 0; !_condition(); i++)
            {
                // The budget is counted in frames, so the defaults of 60 s at 60 fps allow 3600
                // steps; a condition that already holds runs no step.
                Assert.True(i < _fMaxSeconds * Time.captureFramerate, "condition not reached");
                PlayerLoop.Step();
                // Game time does not wait for HTTP, so this real-time pause gives replies a chance
                // to arrive.
                if (_bNetwork) Thread.Sleep(5);
            }
        }

        public static GameObject Named(string _sName)
        {
            return Player.Program.Named(_sName);
        }

        public static void Send(string _sName, string _sMethod, object _value = null)
        {
            Named(_sName).SendMessage(_sMethod, _value);
        }

        public static T Get<T>(string _sName) where T : Component
        {
            return Named(_sName).GetComponent<T>();
        }

        public static object Field(object _owner, string _sField)
        {
            // If the field does not exist, GetField returns null and this line throws.
            return _owner.GetType().GetField(_sField, All).GetValue(_owner);
        }

        public static void SetField(object _owner, string _sField, object _value)
        {
            _owner.GetType().GetField(_sField, All).SetValue(_owner, _value);
        }

        public static object Call(object _owner, string _sMethod, params object[] _tArgs)
        {
            // The overload is chosen from the runtime types of the arguments, so a null argument
            // throws here.
            return _owner.GetType().GetMethod(_sMethod, All, _tArgs.Select(a => a.GetType()).ToArray()).Invoke(_owner, _tArgs);
        }

        public static GST_GameManager GameManager { get { return GST_StaticFunctions.GetGameManager(); } }
        public static GST_NetworkManager Network { get { return GST_StaticFunctions.GetNetworkManager(); } }
        public static GST_DataManager Data { get { return GST_StaticFunctions.GetDataManager(); } }

        /// <summary>Launches and waits for Home, after the preloading.</summary>
        public static void ToHome(bool _bKeepPrefs = false)
        {
            Launch(_bKeepPrefs);
            Until(() => Named("Home") != null);
        }

        public static void StartRun()
        {
            Send("m_RunButton", "OnClick");
            Until(() => GameManager.state == AdditionnalCollection.eGameState.Play, 5, true);
        }

        /// <summary>A request to the server stand-in, as the game's client sends it.</summary>
        public static JsonData Api(string _sAction, string _sJson, string _sToken = "")
        {
            HttpRequestMessage request = new HttpRequestMessage(System.Net.Http.HttpMethod.Post, sServer + "/webservice/" + _sAction) { Content = new StringContent(_sJson, Encoding.UTF8) };
            request.Headers.Add("X-Webservice-Key", "YOUR_WEBSERVICE_KEY");
            request.Headers.Add("X-Session", _sToken);
            // The request is sent synchronously and the reply body is parsed as JSON.
            return JsonMapper.ToObject(client.Send(request).Content.ReadAsStringAsync().Result);
        }

        /// <summary>A new account on the server, with one game played when its results are given; returns its id and a session token.</summary>
        public static (string sId, string sToken, string sName) NewAccount(string _sResults = null)
        {
            // Eight hex characters from a new GUID keep account names distinct on the same server.
            string sName = "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string sId = Api("SignUpAction", "{\"name\":\"" + sName + "\",\"email\":\"" + sName + "@example.fr\",\"password\":\"secret1\",\"password_confirmation\":\"secret1\",\"date_of_birth(1i)\":\"1990\",\"date_of_birth(2i)\":\"5\",\"date_of_birth(3i)\":\"3\"}")["data"]["id"].ToString();
            string sToken = Api("SignInAction", "{\"login\":\"" + sName + "\",\"password\":\"secret1\"}")["data"]["token"].ToString();
            if (_sResults != null)
            {
                string sPlayId = Api("StartGameAction", "{}", sToken)["data"]["play_id"].ToString();
                // _sResults is spliced in raw after play_id, so it must be comma-separated JSON
                // members without braces.
                Api("EndGameAction", "{\"play_id\":\"" + sPlayId + "\"," + _sResults + "}", sToken);
            }
            return (sId, sToken, sName);
        }

        /// <summary>Signs the account in through the web page's call.</summary>
        public static void WebSignIn(string _sId)
        {
            // The account is signed in by id with an empty password, through the same message the
            // web page sends.
            Send("Managers", "jsSignIn", "{\"i\":\"" + _sId + "\",\"p\":\"\"}");
            Until(() => Network.GetIsLogged(), 10, true);
        }
    }

    /// <summary>Keeps what the network manager hands back.</summary>
    public class Receiver : MonoBehaviour
    {
        /// <summary>
        /// This keeps only the latest reply, since each call overwrites the one before.
        /// </summary>
        public object reply;

        void OnReply(object _reply)
        {
            reply = _reply;
        }
    }
}
