// Replacement for the game service's client (Webservice.WebServiceExchange): JSON POSTs over HttpClient, replies handed back in Update.
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

namespace Webservice
{
    /// <summary>
    /// Sends each request on a background task as a JSON POST to init's url plus the action, with
    /// the key and current session token as headers. An exception or timeout becomes the
    /// network-error JSON. Update drains the reply queue on the game's thread, storing any
    /// data.token from a success before the callback gets the parsed JsonData.
    /// </summary>
    public class WebServiceExchange : MonoBehaviour
    {
        public const string sNetworkError = "{\"status\":\"error\",\"error\":{\"type\":\"NetworkError\",\"infos\":{\"errors\":[\"network\"]}}}";
        private static readonly HttpClient client = new HttpClient();
        private readonly ConcurrentQueue<Action> qReplies = new ConcurrentQueue<Action>();
        private string sUrl;
        private string sKey;
        private string sToken = string.Empty;

        public void init(string _sUrl, string _sKey)
        {
            sUrl = _sUrl;
            sKey = _sKey;
        }

        public void signIn(string _sLogin, string _sPassword, MonoBehaviour _target, string _sCallbackName)
        {
            JsonData json = new JsonData();
            json["login"] = _sLogin;
            json["password"] = _sPassword;
            sendRequestCustom("SignInAction", json.ToJson(), _target, _sCallbackName, 20f);
        }

        public void altSignIn(string _sId, MonoBehaviour _target, string _sCallbackName)
        {
            JsonData json = new JsonData();
            json["id"] = _sId;
            sendRequestCustom("AltSignInAction", json.ToJson(), _target, _sCallbackName, 20f);
        }

        /// <summary>POSTs the JSON to url/action; the reply reaches _target's callback on the game's thread.</summary>
        public void sendRequestCustom(string _sAction, string _sJson, MonoBehaviour _target, string _sCallbackName, float _fTimeoutSeconds)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, sUrl + "/" + _sAction)
            {
                Content = new StringContent(_sJson, Encoding.UTF8, "application/json")
            };
            request.Headers.Add("X-Webservice-Key", sKey);
            request.Headers.Add("X-Session", sToken);
            Task.Run(async () =>
            {
                string sBody;
                try
                {
                    using (CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(_fTimeoutSeconds)))
                    {
                        HttpResponseMessage response = await client.SendAsync(request, cts.Token);
                        sBody = await response.Content.ReadAsStringAsync(cts.Token);
                    }
                }
                catch (Exception)
                {
                    sBody = sNetworkError;
                }
                qReplies.Enqueue(() => Answer(sBody, _target, _sCallbackName));
            });
        }

        private void Answer(string _sBody, MonoBehaviour _target, string _sCallbackName)
        {
            JsonData data;
            try
            {
                data = JsonMapper.ToObject(_sBody);
                data["status"].ToString();
            }
            catch (Exception)
            {
                data = JsonMapper.ToObject(sNetworkError);
            }
            if (data["status"].ToString() == "success" && data.ContainsKey("data") && data["data"].IsObject && data["data"].ContainsKey("token"))
            {
                sToken = data["data"]["token"].ToString();
            }
            if (_target) _target.SendMessage(_sCallbackName, data, SendMessageOptions.DontRequireReceiver);
        }

        void Update()
        {
            while (qReplies.TryDequeue(out Action answer)) answer();
        }
    }
}
