// Stand-in for the game's web service: POST /webservice/{action}, users, sessions, plays and scores kept in memory, and its TLS front.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public class User
    {
        public int iId;
        public string sName, sEmail, sPassword;
        public int iBillz, iNonos, iBestScore, iBestDistance, iBestBillz;
        public bool bShared;
        public List<string> lBoosts = new List<string>();
    }

    /// <summary>The service's state and its answer to each action.</summary>
    public class GameService
    {
        public const int iShareReward = 50;
        public static readonly Dictionary<string, int> dCatalogue = new Dictionary<string, int> { { "billz_x2", 50 }, { "nonos_x2", 60 } };
        private readonly string sKey;
        private readonly List<User> lUsers = new List<User>();
        private readonly Dictionary<string, User> dSessions = new Dictionary<string, User>();
        private readonly Dictionary<string, User> dPlays = new Dictionary<string, User>();

        public GameService(string _sKey)
        {
            sKey = _sKey;
        }

        public static JsonObject Error(string _sType, params string[] _tFields)
        {
            return new JsonObject { ["status"] = "error", ["error"] = new JsonObject { ["type"] = _sType, ["infos"] = new JsonObject { ["errors"] = new JsonArray(_tFields.Select(f => (JsonNode)f).ToArray()) } } };
        }

        private static JsonObject Success(JsonObject _data)
        {
            return new JsonObject { ["status"] = "success", ["data"] = _data };
        }

        private static string Field(JsonObject _body, string _sName)
        {
            return _body[_sName]?.ToString() ?? string.Empty;
        }

        private static int IntField(JsonObject _body, string _sName)
        {
            return int.TryParse(Field(_body, _sName), out int i) ? i : 0;
        }

        private static JsonArray Catalogue()
        {
            return new JsonArray(dCatalogue.Select(kv => (JsonNode)new JsonObject { ["id"] = kv.Key, ["price"] = kv.Value }).ToArray());
        }

        private static JsonObject UserData(User _user)
        {
            return new JsonObject
            {
                ["name"] = _user.sName, ["billz"] = _user.iBillz, ["nonos"] = _user.iNonos,
                ["boosts"] = new JsonArray(_user.lBoosts.Select(b => (JsonNode)b).ToArray()),
                ["user_achievements"] = new JsonArray(), ["pack"] = Catalogue()
            };
        }

        private JsonObject SignedIn(User _user)
        {
            string sToken = Guid.NewGuid().ToString("N");
            dSessions[sToken] = _user;
            return Success(new JsonObject { ["token"] = sToken, ["game_achievements"] = new JsonArray(), ["user_data"] = UserData(_user) });
        }

        /// <summary>Rows {pseudo, score, rank} of the players who have played, best first.</summary>
        private List<JsonObject> Ranking(string _sType)
        {
            Func<User, int> value = _sType == "distance" ? u => u.iBestDistance : _sType == "billz" ? u => u.iBestBillz : u => u.iBestScore;
            return lUsers.Where(u => value(u) > 0).OrderByDescending(value).ThenBy(u => u.sName)
                .Select((u, i) => new JsonObject { ["pseudo"] = u.sName, ["score"] = value(u), ["rank"] = i + 1 }).ToList();
        }

        private JsonObject Highscore(string _sType, User _user)
        {
            List<JsonObject> lRanking = Ranking(_sType);
            int iOwn = _user == null ? -1 : lRanking.FindIndex(r => r["pseudo"].ToString() == _user.sName);
            IEnumerable<JsonObject> others = iOwn < 0 ? Enumerable.Empty<JsonObject>() : lRanking.Skip(Math.Max(0, iOwn - 2)).Take(5);
            return Success(new JsonObject
            {
                ["highscore"] = new JsonArray(lRanking.Take(10).Select(r => (JsonNode)r.DeepClone()).ToArray()),
                ["highscore_others"] = new JsonArray(others.Select(r => (JsonNode)r.DeepClone()).ToArray())
            });
        }

        public JsonObject Handle(string _sAction, string _sKey, string _sSession, JsonObject _body)
        {
            lock (this)
            {
                if (_sKey != sKey) return Error("SecurityError", "key");
                switch (_sAction)
                {
                    case "SignUpAction": return SignUp(_body);
                    case "SignInAction":
                        User user = lUsers.Find(u => (u.sName == Field(_body, "login") || u.sEmail == Field(_body, "login")) && u.sPassword == Field(_body, "password"));
                        return user == null ? Error("AuthenticationError", "login") : SignedIn(user);
                    case "AltSignInAction":
                        User altUser = lUsers.Find(u => u.iId.ToString() == Field(_body, "id"));
                        return altUser == null ? Error("AuthenticationError", "id") : SignedIn(altUser);
                    case "HighscoreHsAction": return Highscore(Field(_body, "type"), null);
                    case "GetPackAction": return Success(new JsonObject { ["pack"] = Catalogue() });
                    case "GetStateServerAction": return Success(new JsonObject { ["state"] = "ok", ["players"] = lUsers.Count });
                    case "TournamentAction": return Success(new JsonObject { ["tournament"] = Highscore("score", null)["data"]["highscore"].DeepClone() });
                }
                if (!dSessions.TryGetValue(_sSession ?? string.Empty, out User player)) return Error("SecurityError", "session");
                return Session(_sAction, player, _body);
            }
        }

        private JsonObject SignUp(JsonObject _body)
        {
            List<string> lErrors = new List<string>();
            if (Field(_body, "name").Length < 3 || lUsers.Any(u => u.sName == Field(_body, "name"))) lErrors.Add("name");
            if (Field(_body, "email") == string.Empty || lUsers.Any(u => u.sEmail == Field(_body, "email"))) lErrors.Add("email");
            if (Field(_body, "password").Length < 6 || Field(_body, "password") != Field(_body, "password_confirmation")) lErrors.Add("password");
            if (!DateTime.TryParse(Field(_body, "date_of_birth(1i)") + "-" + Field(_body, "date_of_birth(2i)") + "-" + Field(_body, "date_of_birth(3i)"), out DateTime date) || date > DateTime.Now)
            {
                lErrors.Add("date_of_birth");
            }
            if (lErrors.Count > 0) return Error("ValidationError", lErrors.ToArray());
            User user = new User { iId = lUsers.Count + 1, sName = Field(_body, "name"), sEmail = Field(_body, "email"), sPassword = Field(_body, "password") };
            lUsers.Add(user);
            return Success(new JsonObject { ["id"] = user.iId, ["name"] = user.sName });
        }

        private JsonObject Session(string _sAction, User _user, JsonObject _body)
        {
            string sItem = Field(_body, "item");
            switch (_sAction)
            {
                case "StartGameAction":
                    string sPlayId = Guid.NewGuid().ToString("N");
                    dPlays[sPlayId] = _user;
                    return Success(new JsonObject { ["play_id"] = sPlayId });
                case "EndGameAction":
                    if (!dPlays.Remove(Field(_body, "play_id"), out User playUser) || playUser != _user) return Error("GameError", "play_id");
                    _user.iBillz += IntField(_body, "_iNbCoins");
                    _user.iNonos += IntField(_body, "_iNbNonos");
                    _user.iBestScore = Math.Max(_user.iBestScore, IntField(_body, "_iScore"));
                    _user.iBestDistance = Math.Max(_user.iBestDistance, IntField(_body, "_iTotalDistance"));
                    _user.iBestBillz = Math.Max(_user.iBestBillz, IntField(_body, "_iNbCoins"));
                    _user.lBoosts.Clear();
                    return Success(new JsonObject { ["user_data"] = UserData(_user) });
                case "HighscoreByScoreAction": return Highscore("score", _user);
                case "HighscoreByDistanceAction": return Highscore("distance", _user);
                case "HighscoreByBillzAction": return Highscore("billz", _user);
                case "GetBillzAction": return Success(new JsonObject { ["billz"] = _user.iBillz });
                case "BuyBoostAction":
                    if (!dCatalogue.ContainsKey(sItem) || _user.lBoosts.Contains(sItem)) return Error("BoostError", "item");
                    if (_user.iBillz < dCatalogue[sItem]) return Error("BoostError", "billz");
                    _user.iBillz -= dCatalogue[sItem];
                    _user.lBoosts.Add(sItem);
                    return Success(new JsonObject { ["billz"] = _user.iBillz, ["user_data"] = UserData(_user) });
                case "RemoveBoostAction":
                    if (!_user.lBoosts.Remove(sItem)) return Error("BoostError", "item");
                    _user.iBillz += dCatalogue[sItem];
                    return Success(new JsonObject { ["billz"] = _user.iBillz, ["user_data"] = UserData(_user) });
                case "HasAlreadyShareAction":
                    bool bAlreadyShared = _user.bShared;
                    if (!bAlreadyShared) _user.iBillz += iShareReward;
                    _user.bShared = true;
                    return Success(new JsonObject { ["billz"] = _user.iBillz, ["already_shared"] = bAlreadyShared });
            }
            return Error("ActionError", "action");
        }
    }

    public static class Program
    {
        /// <summary>Builds the app on the given address; the key is the one the game sends.</summary>
        public static WebApplication Build(string[] _tArgs)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(_tArgs);
            builder.Logging.ClearProviders();
            if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://127.0.0.1:8090");
            GameService service = new GameService(builder.Configuration["key"] ?? "YOUR_WEBSERVICE_KEY");
            WebApplication app = builder.Build();
            app.MapPost("/webservice/{action}", async (string action, HttpRequest request) =>
            {
                JsonObject body;
                try
                {
                    body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()) as JsonObject ?? new JsonObject();
                }
                catch (System.Text.Json.JsonException)
                {
                    return Results.Text(GameService.Error("RequestError", "json").ToJsonString(), "application/json");
                }
                JsonObject reply = service.Handle(action, request.Headers["X-Webservice-Key"], request.Headers["X-Session"], body);
                return Results.Text(reply.ToJsonString(), "application/json");
            });
            return app;
        }

        /// <summary>
        /// The TLS front of https://game-backend.example: a proxy's CONNECT tunnel ends here in TLS, with a
        /// certificate made for that host and written to the PEM file that clients trust; what comes
        /// through goes on to the service.
        /// </summary>
        public static TcpListener StartTlsFront(WebApplication _app, string _sAddress, string _sCertFile)
        {
            CertificateRequest request = new CertificateRequest("CN=game-backend.example", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("game-backend.example");
            request.CertificateExtensions.Add(names.Build());
            X509Certificate2 cert = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            File.WriteAllText(_sCertFile, cert.ExportCertificatePem());
            Uri service = new Uri(_app.Urls.First());
            TcpListener listener = new TcpListener(IPEndPoint.Parse(_sAddress));
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client = await listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Tunnel(client, cert, service));
                }
            });
            return listener;
        }

        private static async Task Tunnel(TcpClient _client, X509Certificate2 _cert, Uri _service)
        {
            using (_client)
            using (TcpClient back = new TcpClient())
            {
                NetworkStream stream = _client.GetStream();
                byte[] tByte = new byte[1];
                // The CONNECT request ends with an empty line.
                for (int iMatched = 0; iMatched < 4 && await stream.ReadAsync(tByte) == 1;)
                {
                    iMatched = tByte[0] == "\r\n\r\n"[iMatched] ? iMatched + 1 : tByte[0] == '\r' ? 1 : 0;
                }
                // A standard HTTP proxy opens the host named in the CONNECT line and answers with
                // that result, but this stub never reads the target: it always answers 200, ends
                // TLS itself and forwards to the local service.
                await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                SslStream ssl = new SslStream(stream);
                await ssl.AuthenticateAsServerAsync(_cert);
                await back.ConnectAsync(_service.Host, _service.Port);
                await Task.WhenAny(ssl.CopyToAsync(back.GetStream()), back.GetStream().CopyToAsync(ssl));
            }
        }

        public static void Main(string[] _tArgs)
        {
            WebApplication app = Build(_tArgs);
            app.Start();
            string sCertFile = app.Configuration["cert"] ?? Path.Combine(Path.GetTempPath(), "game-backend.pem");
            TcpListener front = StartTlsFront(app, app.Configuration["tls"] ?? "127.0.0.1:8091", sCertFile);
            Console.WriteLine("Game service stand-in listening on " + string.Join(", ", app.Urls));
            Console.WriteLine("TLS front of https://game-backend.example on " + front.LocalEndpoint + ", its certificate in " + sCertFile);
            app.WaitForShutdown();
        }
    }
}
