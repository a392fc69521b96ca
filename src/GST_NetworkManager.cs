/*
 * Wraps a WebServiceExchange component on a persistent object that the game calls for sign-in,
 * registration, game start and end, boosts, packs, leaderboards and server checks. Each public
 * request stores a caller GameObject and method name, sends a named action with a JSON body, and
 * names one of this class's methods as the response handler. That handler relays the JsonData to
 * the caller through SendMessage. Callback slots are shared by purpose, so if two requests use the
 * same slot before the first answer arrives, both answers go to the later caller. PlayerLoggedIn,
 * SkipAuthentification and Awake keep the login state, offline mode and profile-change flag here.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using Webservice;

public class GST_NetworkManager : MonoBehaviour
{

    /// <summary>
    /// Static, so the component created by InitNetwork can be reached without a reference to this
    /// instance; each InitNetwork call adds another component and points this field at it.
    /// </summary>
    public static WebServiceExchange scrptWebService;

    /// <summary>
    /// Shared by SignIn, WebVersionAltSignIn and both outcomes of PlayerLoggedIn.
    /// </summary>
    GameObject goObjectCallBackInitialise;
    string sCallBackInitialise;

    /// <summary>
    /// Shared by StartGameDatas and EndGameDatas.
    /// </summary>
    GameObject goObjectCallEndGameDatas;
    string sCallBackEndGameDatas;

    /// <summary>
    /// Shared by the boost, pack price, high score and tournament requests; whichever of these ran
    /// last receives the next of their responses.
    /// </summary>
    GameObject goObjectCallGeneric;
    string sCallBackNameGeneric;

    GameObject goObjectCallIAP;
    string sCallBackNameIAP;

    GameObject goObjectCallFacebookShare;
    string sCallBackNameFacebookShare;

    GameObject goObjectCallRegister;
    string sCallBackNameRegister;

    GameObject goObjectCallBillzUpdate;
    string sCallBackNameBillzUpdate;

	GameObject goObjectCallTestConnexion;
	string sCallBackNameTestConnexion;

    /// <summary>
    /// Suffix appended to the base address whenever the service is initialised; it is empty unless
    /// a jsSignIn overload has set it.
    /// </summary>
    string sPort;
    string sUserId;
    string sUserPseudo;
    string sSecurityKey;

    bool bIsLogged;
    bool bOffLineMode;

    /// <summary>
    /// On a successful login the current name is compared with this one to detect a profile change.
    /// </summary>
    string sPrevLoggedName;
    string sCurLoggedName;

    bool bNewProfil;
    bool bIsInit;

    public bool GetOffLineMode()
    {
        return bOffLineMode;
    }

    public bool GetIsNewProfil()
    {
        return bNewProfil;
    }

    public bool GetIsLogged()
    {
        return bIsLogged;
    }

    public string GetUserPseudo()
    {
        return sUserPseudo;
    }

    public bool GetIsInit()
    {
        return bIsInit;
    }
    
    public void Awake()
    {
        dBillzDicoValues = new Dictionary<string, string>();
        // Keeps this object, and the service component added to it, alive across scene loads.
        DontDestroyOnLoad(gameObject);
        InitNetwork();

        // This check runs after InitNetwork, so that build still gets a service component but
        // starts offline and logged out.
        if (GST_StaticFunctions.GetIsGClusterVersion())
        {
            bOffLineMode = true;
            bIsLogged = false;
        }
    }

    public void SkipAuthentification()
    {
        // With the previous name empty, a later successful login with any non-empty name counts as
        // a new profile.
        sPrevLoggedName = string.Empty;
        bNewProfil = true;
        bOffLineMode = true;
        bIsLogged = false;
        // On charge les donnees ICI
        GST_StaticFunctions.GetDataManager().UpdateDataFromLocal(); 

    }

    public void InitNetwork()
    {
        bIsInit = true;

        // Adds a new component on every call, not just the first.
        scrptWebService = gameObject.AddComponent<WebServiceExchange>();

        // && binds tighter than ||, so the service is initialised on any platform other than the
        // two web players, or on a web player when the standalone flag is set; otherwise
        // initialisation happens in jsSignIn.
        if (Application.platform != RuntimePlatform.OSXWebPlayer &&
            Application.platform != RuntimePlatform.WindowsWebPlayer ||
            GST_StaticFunctions.GetIsStandAloneVersion())
        {
            //test without port
            sPort = string.Empty;
            scrptWebService.init("https://game-backend.example" + sPort + "/webservice", "YOUR_WEBSERVICE_KEY");
        }
    }

    public void ReInitNetwork()
    {
        bIsInit = true;
        // Reuses the existing component and the last stored sPort, unlike InitNetwork, which adds
        // a new component.
        scrptWebService.init("https://game-backend.example" + sPort + "/webservice", "YOUR_WEBSERVICE_KEY");
    }

    public void WebVersionAltSignIn(GameObject _objCallback, string _sCallbackName)
    {
        goObjectCallBackInitialise = _objCallback;
        sCallBackInitialise = _sCallbackName;
        // Asks the hosting page, through Application.ExternalCall, to run its UnityFinishLoading
        // function; whichever jsSignIn overload later runs sends its result through PlayerLoggedIn
        // to the callback stored here.
        Application.ExternalCall("UnityFinishLoading", string.Empty);
    }

    public void jsSignIn(string param)
    {
        // Reads "p" as the port suffix and "i" as the id passed to altSignIn.
        JsonData data = JsonMapper.ToObject(param);
        scrptWebService.init("https://game-backend.example" + data["p"].ToString() + "/webservice", "YOUR_WEBSERVICE_KEY");
        sPort = data["p"].ToString();
        scrptWebService.altSignIn(data["i"].ToString(), this, "PlayerLoggedIn");
    }

    public void jsSignIn(string _sId, string _sPort)
    {
        scrptWebService.init("https://game-backend.example" + _sPort + "/webservice", "YOUR_WEBSERVICE_KEY");
        sPort = _sPort;
        scrptWebService.altSignIn(_sId, this, "PlayerLoggedIn");
    }

    public void UpdateBillzAmount(GameObject _objCallback, string _sCallbackName)
    {
        goObjectCallBillzUpdate = _objCallback;
        sCallBackNameBillzUpdate = _sCallbackName;
        // Sends the current login name; the reply goes to OnBillzUpdatedResponse.
        scrptWebService.sendRequestCustom("GetBillzAction", BuildJson("username", sCurLoggedName), this, "OnBillzUpdatedResponse", 20.0f);
    }

    public void OnBillzUpdatedResponse(JsonData data)
    {
        int iBillz = 0;
        // The stored billz value changes only when the status is success and data.billz parses as
        // an int; the caller is notified either way.
        if (data["status"].ToString() == "success" && int.TryParse(data["data"]["billz"].ToString(), out iBillz))
        {
            GST_StaticFunctions.GetDataManager().SetBillz(iBillz);
        }

        // The implicit GameObject bool test skips the relay if the caller was never set or has
        // been destroyed.
        if (goObjectCallBillzUpdate)
        {
            goObjectCallBillzUpdate.SendMessage(sCallBackNameBillzUpdate, data, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void SignIn(string _sLogin, string _sPassword, GameObject _objCallback, string _sCallbackName)
    {
        sCurLoggedName = _sLogin;
        goObjectCallBackInitialise = _objCallback;
        // A provisional pseudo; PlayerLoggedIn replaces it with the server's name on success.
        sUserPseudo = sCurLoggedName;
        sCallBackInitialise = _sCallbackName;
        scrptWebService.signIn(_sLogin, _sPassword, this, "PlayerLoggedIn");
    }

    public void Register(string _sMail, string _sLogin, string _sPassword, string _sPassword2, string _sDateYear,
        string _sDateMonth, string _sDateDay, string _sParrain, string _sSex, GameObject _objCallback, string _sCallbackName)
    {
        goObjectCallRegister = _objCallback;
        sCallBackNameRegister = _sCallbackName;
        // Keys are the server's form field names; the date of birth goes as three separate parts.
        scrptWebService.sendRequestCustom("SignUpAction",
             BuildJson("name", _sLogin,
                       "email", _sMail,
                       "password", _sPassword,
                       "password_confirmation", _sPassword2,
                       "date_of_birth(1i)", _sDateYear,
                       "date_of_birth(2i)", _sDateMonth,
                       "date_of_birth(3i)", _sDateDay,
                       "civ", _sSex,
                       "sponsor", _sParrain),
             this, "RegisterResponseFromServer", 20f);
    }

    private static string BuildJson(params string[] _tKeyValues)
    {
        JsonData json = new JsonData();
        json.SetJsonType(JsonType.Object);
        // Reads the arguments as key/value pairs; a trailing unpaired key is dropped and null
        // values become empty strings, so ("a","1","b") yields {"a":"1"}.
        for (int i = 0; i + 1 < _tKeyValues.Length; i += 2)
        {
            json[_tKeyValues[i]] = _tKeyValues[i + 1] ?? string.Empty;
        }
        return json.ToJson();
    }

    public void RegisterResponseFromServer(JsonData data)
    {
        if (goObjectCallRegister)
        {
            goObjectCallRegister.SendMessage(sCallBackNameRegister, data, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void PlayerLoggedIn(JsonData data)
    {
        if (data["status"].ToString() == "success")
        {
            // Compares the typed login with the previous typed login, since sPrevLoggedName is
            // given sCurLoggedName before the server name overwrites it below.
            bNewProfil = sCurLoggedName != sPrevLoggedName;    
            if (bNewProfil)
            {
                GST_StaticFunctions.GetDataManager().NewProfil();
            }

            // Reads the nested keys data.game_achievements, data.user_data.user_achievements and
            // data.user_data.pack from the success payload.
            GST_StaticFunctions.GetDataManager().SetAchievements(data["data"]["game_achievements"], data["data"]["user_data"]["user_achievements"]);
            GST_StaticFunctions.GetDataManager().SetIAPItems(data["data"]["user_data"]["pack"]);

            sUserPseudo = data["data"]["user_data"]["name"].ToString();       
            sPrevLoggedName = sCurLoggedName;
            // From here on, the billz, share and high score requests send the server's name, not
            // the typed login.
            sCurLoggedName = sUserPseudo;
            
            bIsLogged = true;
            bOffLineMode = false;
            
            GST_StaticFunctions.GetDataManager().SetGameData(data);          

            if (goObjectCallBackInitialise)
            {
                goObjectCallBackInitialise.SendMessage(sCallBackInitialise, data, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            // On failure only bIsLogged changes; offline mode and the profile flag keep their
            // earlier values.
            bIsLogged = false;
            if (goObjectCallBackInitialise)
            {
                goObjectCallBackInitialise.SendMessage(sCallBackInitialise, data, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void StartGameDatas(GameObject _objCallback, string _sCallbackName)
    {
        goObjectCallEndGameDatas = _objCallback;
        sCallBackEndGameDatas = _sCallbackName;
        scrptWebService.sendRequestCustom("StartGameAction", "{}", this, "StartGameResponse", 20f);
    }

    public void StartGameResponse(JsonData data)
    {
        if (goObjectCallEndGameDatas)
        {
            goObjectCallEndGameDatas.SendMessage(sCallBackEndGameDatas, data, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void EndGameDatas(GameObject _objCallback, string _sCallbackName, int _iNbCoins, int _iTotalDistance, int _iNbNonos, int _iNbUsedBoost, int _iScore)
    {
        goObjectCallEndGameDatas = _objCallback;
        sCallBackEndGameDatas = _sCallbackName;
        // play_id comes from the data manager's current game id; all counts are sent as decimal
        // strings.
        scrptWebService.sendRequestCustom("EndGameAction", BuildJson("play_id", "" + GST_StaticFunctions.GetDataManager().sCurGameId,
                                                            "_iNbCoins", _iNbCoins.ToString(),
                                                            "_iTotalDistance", _iTotalDistance.ToString(),
                                                            "_iNbNonos", _iNbNonos.ToString(),
                                                            "_iScore", _iScore.ToString(),
                                                            "_iNbUsedBoost", _iNbUsedBoost.ToString()),
                                                            this, "EndGameResponse", 20f);
    }

    public void EndCleanResponse(JsonData data)
    {
    }

    public void EndGameResponse(JsonData data)
    {
        if (goObjectCallEndGameDatas)
        {
            goObjectCallEndGameDatas.SendMessage(sCallBackEndGameDatas, data, SendMessageOptions.DontRequireReceiver);
        }
    }

    public void BuyBoost(GameObject _objCallback, string _sCallbackName, AI_Boost _scrptBoost)
    {
        goObjectCallGeneric = _objCallback;
        sCallBackNameGeneric = _sCallbackName;
        // The reply goes to BoostBought, which relays it through the generic slot; PayBackBoost
        // uses the same slot.
        scrptWebService.sendRequestCustom("BuyBoostAction", BuildJson("item", "" + _scrptBoost.sId), this, "BoostBought", 20f);
    }

    public void BoostBought(JsonData data)
    {
        goObjectCallGeneric.SendMessage(sCallBackNameGeneric, data, SendMessageOptions.DontRequireReceiver);
    }

    public void PayBackBoost(GameObject _objCallback, string _sCallbackName, AI_Boost _scrptBoost)
    {
        goObjectCallGeneric = _objCallback;
        sCallBackNameGeneric = _sCallbackName;
        scrptWebService.sendRequestCustom("RemoveBoostAction", BuildJson("item", "" + _scrptBoost.sId), this, "BoostPayBackResponse", 20f);

    }

    public void BoostPayBackResponse(JsonData data)
    {
        goObjectCallGeneric.SendMessage(sCallBackNameGeneric, data, SendMessageOptions.DontRequireReceiver);
    }

    public void GetPacksPrices(GameObject _objCallback, string _sCallbackName)
    {
        goObjectCallGeneric = _objCallback;
        sCallBackNameGeneric = _sCallbackName;
        // Creates the service if InitNetwork has not marked it as initialised.
        if (!bIsInit)
        {
            InitNetwork();
        }
        scrptWebService.sendRequestCustom("GetPackAction", "{}", this, "PacksPricesResponse", 20f);
    }
    public void PacksPricesResponse(JsonData data)
    {
        if (data["status"].ToString() == "success")
        {
            GST_StaticFunctions.GetDataManager().SetIAPItems(data["data"]["pack"]);
            // Unlike the other relays, this sends the caller a bool instead of the JSON: false on
            // success and true on failure.
            goObjectCallGeneric.SendMessage(sCallBackNameGeneric, false, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            goObjectCallGeneric.SendMessage(sCallBackNameGeneric, true, SendMessageOptions.DontRequireReceiver);
        }
        
    }

    public void GameSharedOnFacebook(GameObject _objCallback, string _sCallbackName, string _sId)
    {
        goObjectCallFacebookShare = _objCallback;
        sCallBackNameFacebookShare = _sCallbackName;
        // Sends only the current username; the reply is relayed unchanged.
        scrptWebService.sendRequestCustom("HasAlreadyShareAction", BuildJson("username", sCurLoggedName), this, "ResponseGameSharedOnFacebook", 20f);
    }

    public void ResponseGameSharedOnFacebook(JsonData data)
    {
        if (goObjectCallFacebookShare)
        {
            goObjectCallFacebookShare.SendMessage(sCallBackNameFacebookShare, data, SendMessageOptions.DontRequireReceiver);
        }
    }

	public void TestConnexion(GameObject _objCallback, string _sCallbackName)
	{
		goObjectCallTestConnexion = _objCallback;
		sCallBackNameTestConnexion = _sCallbackName;
        // Sends an empty body; the server's reply is relayed unchanged.
        scrptWebService.sendRequestCustom("GetStateServerAction", "{}", this, "OnTestConnexionResponse", 20f);
	}

	public void OnTestConnexionResponse(JsonData data)
	{
		if (goObjectCallTestConnexion)
		{
            goObjectCallTestConnexion.SendMessage(sCallBackNameTestConnexion, data, SendMessageOptions.DontRequireReceiver);
		}
	}

    private Dictionary<string, string> dBillzDicoValues;

    public void FinishAllPendingTransactions(GameObject _objCallback, string _sCallbackName)
    {
        goObjectCallIAP = _objCallback;
        sCallBackNameIAP = _sCallbackName;
    }

    public void ResumeAllPendingTransactions(GameObject _goCallback, string _sCallBackName)
    {
        goObjectCallIAP = _goCallback;
        sCallBackNameIAP = _sCallBackName;
    }

    public void BuyProduct(GameObject _objCallback, string _sCallbackName, string _sProductIdentifier)
    {
        goObjectCallIAP = _objCallback;
        sCallBackNameIAP = _sCallbackName;
    }

    public void OnPurchaseResponseFromServer(JsonData data)
    {
        
    }

    private static Dictionary<string, int> dm;

    public void GetHighScores(GameObject _goCallBack, string _sCallBackName, string _sort)
    {
        goObjectCallGeneric = _goCallBack;
        sCallBackNameGeneric = _sCallBackName;

        // Logged-in players get a separate action for each sort type, and an unknown _sort sends
        // nothing, so the callback never fires; logged-out players always use HighscoreHsAction,
        // with the sort passed as "type".
        if (bIsLogged)
        {
            switch (_sort)
            {
                case "score":
                    scrptWebService.sendRequestCustom("HighscoreByScoreAction", BuildJson("username", sCurLoggedName, "type", _sort), this, "HighScoreReceived", 20f);
                    break;
                case "billz":
                    scrptWebService.sendRequestCustom("HighscoreByBillzAction", BuildJson("username", sCurLoggedName, "type", _sort), this, "HighScoreReceived", 20f);
                    break;
                case "distance":
                    scrptWebService.sendRequestCustom("HighscoreByDistanceAction", BuildJson("username", sCurLoggedName, "type", _sort), this, "HighScoreReceived", 20f);
                    break;
            }
        }
        else
        {
            scrptWebService.sendRequestCustom("HighscoreHsAction", BuildJson("username", sCurLoggedName, "type", _sort), this, "HighScoreReceived", 20f);
        }   
    }

    public void HighScoreReceived(JsonData data)
    {
        goObjectCallGeneric.SendMessage(sCallBackNameGeneric, data, SendMessageOptions.DontRequireReceiver);
    }

    public void GetTournamentData(GameObject _objCallBack, string _sCallBackName)
    {
        goObjectCallGeneric = _objCallBack;
        sCallBackNameGeneric = _sCallBackName;
        // Sends an empty body; the result reaches the caller through the generic slot.
        scrptWebService.sendRequestCustom("TournamentAction", "{}", this, "TournamentDataReceived", 20f);
    }

    public void TournamentDataReceived(JsonData data)
    {
        goObjectCallGeneric.SendMessage(sCallBackNameGeneric, data, SendMessageOptions.DontRequireReceiver);
    }
}
