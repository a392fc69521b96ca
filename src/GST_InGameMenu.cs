/*
 * Builds every screen once in Start, then moves between them only by hiding one and showing the
 * next in response to their events. The game manager calls in with GameIsReady, the HUD setters,
 * the pause-button methods and ShowMenuEnd. The menu calls back into the manager for restart,
 * boost choice and pause. For a signed-in player, a run's start and end are sent through the
 * network manager, and the replies come back by method name. The start reply stores the play id,
 * and the end reply reloads the player's data.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// The scene's menu: makes each screen once, moves between them on their events, forwards the
/// game's figures to the HUD and sends the start and end of a run to the server for a signed-in
/// player.
/// </summary>
public class GST_InGameMenu : GST_BaseMenu
{
    #region Editor Variables
    public GUI_HUD scrptHUDPrefab;
    public GUI_Home scrptHomePrefab;
    public GUI_Home2 scrptHome2Prefab;
    public GUI_HighScore scrptHighScorePrefab;
    public GUI_Inscription scrptInscriptionPrefab;
    #endregion

    #region Private Variables
    private GUI_HUD scrptHUD;
    private GUI_Home scrptHome;
    private GUI_Home2 scrptHome2;
    private GUI_HighScore scrptHighScore;
    private GUI_Inscription scrptInscription;
    private GST_GameManager scrptGameManager;
    private GST_NetworkManager scrptNetworkManager;
    #endregion

    #region Unity Methods
    void Start()
    {
        // The UI camera and atlases are made before the screens, since each InitGUI below is given
        // camCameraGui and scrptRoot.
        CreateUICamera();
        CreateAtlases(scrptRoot);
        scrptGameManager = GST_StaticFunctions.GetGameManager();
        scrptNetworkManager = GST_StaticFunctions.GetNetworkManager();

        // The HUD gets 1 as its third InitGUI argument and every menu screen gets 2.
        scrptHUD = scrptHUDPrefab.CreateGUI(scrptHUD) as GUI_HUD;
        scrptHUD.InitGUI(camCameraGui, false, 1, scrptRoot);
        scrptHome = scrptHomePrefab.CreateGUI(scrptHome) as GUI_Home;
        scrptHome.InitGUI(camCameraGui, false, 2, scrptRoot);
        scrptHome2 = scrptHome2Prefab.CreateGUI(scrptHome2) as GUI_Home2;
        scrptHome2.InitGUI(camCameraGui, false, 2, scrptRoot);
        scrptHighScore = scrptHighScorePrefab.CreateGUI(scrptHighScore) as GUI_HighScore;
        scrptHighScore.InitGUI(camCameraGui, false, 2, scrptRoot);
        scrptInscription = scrptInscriptionPrefab.CreateGUI(scrptInscription) as GUI_Inscription;
        scrptInscription.InitGUI(camCameraGui, false, 2, scrptRoot);

        scrptHUD.evtBtnPauseCliked += OnHUDPause;
        scrptHome.evtBtnPlayCliked += OnHomePlay;
        // Each lambda ignores its sender and hides a fixed source screen. The screen graph is
        // therefore defined entirely by these lines.
        scrptHome.evtBtnNextPageCliked += (scrptSender) => Switch(scrptHome, scrptHome2);
        scrptHome.evtBtnConnectCliked += (scrptSender) => Switch(scrptHome, scrptInscription);
        // Back on the first Home page quits the application instead of navigating.
        scrptHome.evtBtnBackClicked += (scrptSender) => Application.Quit();
        scrptHome2.evtBtnBackCliked += (scrptSender) => Switch(scrptHome2, scrptHome);
        scrptHome2.evtBtnHighScoreCliked += (scrptSender) => Switch(scrptHome2, scrptHighScore);
        scrptHome2.evtBtnConnectCliked += (scrptSender) => Switch(scrptHome2, scrptInscription);
        scrptHighScore.evtBtnBackCliked += (scrptSender) => Switch(scrptHighScore, scrptHome2);
        scrptHighScore.evtBtnConnectCliked += (scrptSender) => Switch(scrptHighScore, scrptInscription);
        // A connection error on the high scores returns to Home2, the page the high scores are
        // opened from.
        scrptHighScore.evtConnexionError += (scrptSender) => Switch(scrptHighScore, scrptHome2);
        scrptInscription.evtBtnGoBackCliked += (scrptSender) => Switch(scrptInscription, scrptHome);
        scrptInscription.evtOnRegisterSuccess += OnRegisterSuccess;

        // Runs only when nobody is signed in at scene start.
        if (!scrptNetworkManager.GetIsLogged())
        {
            scrptNetworkManager.SkipAuthentification();
        }
    }
    #endregion

    #region Screens
    private void Switch(GUI_Base _scrptFrom, GUI_Base _scrptTo)
    {
        // Hides before showing, and nothing checks that _scrptFrom is the screen actually on view.
        _scrptFrom.HideGUI();
        _scrptTo.ShowGUI();
    }

    public void GameIsReady()
    {
        scrptHome.ShowGUI();
    }

    /// <summary>
    /// After an ended run the game is cleared first; a signed-in player's run is announced to the
    /// server.
    /// </summary>
    private void OnHomePlay(GUI_Base _scrptSender)
    {
        // ClearForRestart runs only after an ended run, so the first play of a session skips it.
        if (scrptGameManager.state == AdditionnalCollection.eGameState.EndGame)
        {
            scrptGameManager.ClearForRestart();
        }
        scrptHome.HideGUI();
        scrptHUD.ShowGUI();
        // The boost icons are built once the HUD is visible, before the manager is told through
        // BoostSelected.
        scrptHUD.CreateBoostIcons();
        scrptGameManager.BoostSelected();
        if (scrptNetworkManager.GetIsLogged())
        {
            // The callback is named here as a string on this GameObject, so renaming
            // OnStartGameResponse means changing this argument.
            scrptNetworkManager.StartGameDatas(gameObject, "OnStartGameResponse");
        }
    }

    private void OnStartGameResponse(JsonData _data)
    {
        // Any other status leaves sCurGameId unchanged: the previous run's id, or empty after
        // NewProfil.
        if (_data["status"].ToString() == "success")
        {
            GST_StaticFunctions.GetDataManager().sCurGameId = _data["data"]["play_id"].ToString();
        }
    }

    private void OnHUDPause(GUI_Base _scrptSender)
    {
        // Time.timeScale doubles as the pause flag. Any nonzero scale counts as running, so
        // pressing pauses (0.5 → 0, bPause true), and the next press resumes at exactly 1, not the
        // earlier 0.5.
        bool bPause = Time.timeScale != 0;
        Time.timeScale = bPause ? 0 : 1;
        scrptGameManager.SetPause(bPause);
    }

    /// <summary>
    /// Signs the new player in with the form's pseudo and password, then goes back Home.
    /// </summary>
    private void OnRegisterSuccess(GUI_Base _scrptSender)
    {
        // The pseudo and password are read from the form when the register event fires.
        scrptNetworkManager.SignIn(scrptInscription.inputPseudo.text, scrptInscription.inputPass.text, gameObject, "OnSignIn");
    }

    private void OnSignIn(JsonData _data)
    {
        // The reply is not inspected, so Home shows again whether or not the sign-in succeeded.
        Switch(scrptInscription, scrptHome);
    }

    /// <summary>
    /// The HUD keeps the run's final figures and Home shows again; a signed-in player's results go
    /// to the server.
    /// </summary>
    public void ShowMenuEnd(int _iNbCoins, int _iTotalDistance, int _iScore, int _iNbNonos, int _iNbUsedBoost)
    {
        scrptHUD.SetCoins(_iNbCoins);
        scrptHUD.SetDistance(_iTotalDistance);
        scrptHUD.SetScore(_iScore);
        if (scrptNetworkManager.GetIsLogged())
        {
            scrptNetworkManager.EndGameDatas(gameObject, "OnEndGameResponse", _iNbCoins, _iTotalDistance, _iNbNonos, _iNbUsedBoost, _iScore);
        }
        // Home appears on top of the HUD, which keeps the final figures until OnHomePlay hides
        // Home and starts the next run.
        scrptHome.ShowGUI();
    }

    private void OnEndGameResponse(JsonData _data)
    {
        if (_data["status"].ToString() == "success")
        {
            // Replaces billz, nonos and the bought-boost list with the server's values after the
            // run.
            GST_StaticFunctions.GetDataManager().SetGameData(_data);
        }
    }
    #endregion

    #region HUD
    public void SetScore(int _iScore)
    {
        scrptHUD.SetScore(_iScore);
    }

    public void SetTotalDistance(int _iDistance)
    {
        scrptHUD.SetDistance(_iDistance);
    }

    public void SetCoinsAmount(int _iNbCoins)
    {
        scrptHUD.SetCoins(_iNbCoins);
    }

    public void ReInitHudValues()
    {
        // Zeroes only what the HUD shows; the game manager's own counters are not touched here.
        scrptHUD.SetScore(0);
        scrptHUD.SetCoins(0);
        scrptHUD.SetDistance(0);
    }

    public void HideButtonPause()
    {
        scrptHUD.HideButtonPause();
    }

    public void ShowButtonPause()
    {
        scrptHUD.ShowButtonPause();
    }

    /// <summary>
    /// The pause button shows once the player runs (ShowButtonPause), not during the intro.
    /// </summary>
    public void GameStarted()
    {
        scrptHUD.HideButtonPause();
    }

    public void TutorialStarted()
    {
        // The tutorial hides the pause button and TutorialEnded shows it again, whatever its state
        // before.
        scrptHUD.HideButtonPause();
    }

    public void TutorialEnded()
    {
        scrptHUD.ShowButtonPause();
    }
    #endregion
}
