/*
 * Initialises the Facebook SDK on start. FacebookShare logs in with publish permission when needed
 * and then both submits the player's total distance to a score service and posts a travel action
 * to the Graph API. The Graph result is reported to subscribers of evtFacebookShare. OnHideUnity
 * stops game time while the SDK hides the game and restarts it when the game is shown again.
 */
using UnityEngine;
using System.Collections;
using Facebook.Unity;
using System.Collections.Generic;

public class GST_ShareManager : MonoBehaviour {

    string sShareText;
    public event AdditionnalCollection.EventHandlerString evtFacebookShare;

	// Use this for initialization
	void Start () {
        // Init runs only once per session; a later instance only logs an app activation.
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(FacebookInitCallback, OnHideUnity, null);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }

    }

    void FacebookInitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else {
            
            // If initialisation fails, the failure is only logged; no event is raised.
            Debug.Log("Failed to initialise FB SDK");
        }
    }

    void OnDisable()
    {

    }

    void OnHideUnity(bool _bGameShown)
    {
        // A timeScale of 0 freezes time-scaled updates until the game is shown again.
        if (!_bGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    public bool IsConnectedToFacebook()
    {
        return FB.IsLoggedIn;
    }

    public void FacebookConnect()
    {
        var perms = new List<string>() { "publish_actions" };
        // The result goes to OnFacebookLogin, which shares right away on success, so a
        // FacebookShare call that first needs a login still completes the share.
        FB.LogInWithPublishPermissions(perms, OnFacebookLogin);
    }

    /// <summary>
    /// The argument is never read.
    /// </summary>
    public void FacebookShare(string _ignored)
    {
        if (!FB.IsLoggedIn)
        {
            FacebookConnect();
        }
        else {
            FacebookShareImpl();
        }
    }

    void OnFacebookLogin(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            Debug.Log("Logged in Facebook");
            FacebookShareImpl();
        }
        else {
            Debug.Log("Facebook login cancelled");
        }
    }

    void FacebookShareImpl()
    {
        // Score
        StartCoroutine("SendScore");

        // OpenGraph
        SendFBGraph();
    }

    IEnumerator SendScore()
    {
        // Uses the current access token's user id and the total distance truncated to an int, so
        // it needs a logged-in session.
        WWW wwwScoreRequest = new WWW("https://scores.example/jeux-template/m/submitscore_encrypted.php?uid=" + AccessToken.CurrentAccessToken.UserId + "&eog=1&sco=tlx_" + ((int)GST_StaticFunctions.GetVariableStore().scrptPlayer.GetTotalDistance()).ToString());
        Debug.Log("Sending "+wwwScoreRequest.url);
        yield return wwwScoreRequest;
        // A null or empty error counts as success, and the response body is logged.
        if ((wwwScoreRequest.error != null) && (wwwScoreRequest.error != string.Empty)) {
            Debug.Log(wwwScoreRequest.error);
        }else {
          Debug.Log(wwwScoreRequest.text);
        }
    }

    void SendFBGraph()
    {
        Debug.Log("Sending FB Graph");

        var param = new Dictionary<string, string>()
        {
            { "distance", "https://scores.example/jeux-template/og/meta_distance/fr_FR/1/"+((int)GST_StaticFunctions.GetVariableStore().scrptPlayer.GetTotalDistance()).ToString() }
        };
        FB.API("/me/YOUR_FB_APP_NAMESPACE:travel", HttpMethod.POST, OnFBGraphSent, param);
    }

    void OnFBGraphSent(IGraphResult _result)
    {
        if (_result.Error != null && _result.Error != string.Empty) {
            Debug.Log("Error on FB OpenGraph : " + _result.Error);
            // Subscribers receive the literal "error" on failure, otherwise the id from the result
            // dictionary.
            evtFacebookShare("error");
        }
        else {
            Debug.Log("FBGraphSent");
            evtFacebookShare(_result.ResultDictionary["id"].ToString());
        }
    }

    public void OnEventFacebookLoginFailed(string error)
    {
    }

    void OnEventFacebookLogin()
    {
    }

    void OnPostCompleted()
    {
    }

    void OnPostCompletedWithUrl(string url)
    {
    }

    void OnDialogFailed(string error)
    {
    }

    void OnDialogDidNotComplete()
    {
    }
}
