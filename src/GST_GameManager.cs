using UnityEngine;
using System.Collections;

// This class manage
// State of our game
// distance of the player
// number of coins the player takes
// number of nono's the player saves from the bottom
public class GST_GameManager : IgnoreTimeScale {
	
	delegate void FState();     // A method to look at current state
	                            
	// Game object
	public GameObject goPlayerToInstantiate = null;   // Current game object used to reinstantiate the player
	
	
	[HideInInspector]
	public AdditionnalCollection.eGameState state;

    public float fIntroDuration;

    public TWEAK_Sound scrptSound;
    public string[] sBonusSoundNames;

    public float fPreLoadingTimeBetweenSwitchPooledGroup;
	
	// Script Tutorial
	GST_Tutorial scrptTutorial = null;
	
	// the player
	GameObject goPlayer = null;
	AI_Player scrptPlayer = null;
	GST_VariableStore scrptVariableStore = null;
	GST_BlockPlacer scrptBlockPlacer = null;
	
	FState StateMethod = null; // store our methods
	float fIntroTimer; // A little timer for the introduction
    float fPreLoadingTimer; // Timer for the preloading
	
	// Script In game menu
	GST_InGameMenu scrptInGameMenu;

	// Script dataManager
	GST_DataManager scrptDataManager;
	
	
	float fTimerDelayedRestart = 0.0f;
	
	// values used for the menu
	int iNbCoins = 0;
	int iTotalDistance = 0;
	int iScore = 0;  // Keep count of the player score
	int iNbNonos = 0;                 // Keep count of the player Non
	int iNbUsedBoost = 0;
	
	
	
	// Pour la barre des pièces
	float fCoinsThird = 0.0f;
	float fCoinsTwoThirds = 0.0f;
	// Pour la barre des NO NOS
	float fNonosThird = 0.0f;
	float fNonosTwoThirds = 0.0f;

    int iCoinsBoostMultiplier = 1;
    int iNonosBoostMultiplier = 1;

    float fLastBonusTimeTaken = 0.0f;
    int iCurBonusSoundIndice = 0;

    GoogleAnalyticsV3 scrptGA = null;

    /// <summary>
    /// Gets the current score.
    /// </summary>
    public int GetScore()
    {
        return iScore;
    }

	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		
		scrptVariableStore = GST_StaticFunctions.GetVariableStore();
		scrptDataManager = GST_StaticFunctions.GetDataManager();
		
		scrptInGameMenu = scrptVariableStore.scrptInGameMenu; // To mute and stuff like this
        scrptGA = GST_StaticFunctions.GetGoogleAnalytics();

        StateMethod = EnterPreLoading;
        // Called at once so the preloading timer and state are set before the first Update.
        StateMethod();

	}	
	
    /// <summary>
    /// Called when the pre loading ended.
    /// </summary>
    void PreLoadingEnded()
    {
        scrptInGameMenu.GameIsReady();
        scrptVariableStore.scrptCamera.PreLoadingEnded();
        // Idle waits until BoostSelected assigns a new state.
        StateMethod = EnterIdle;
        StateMethod();
    }
	
	/// <summary>
	/// Raises the boost selected event.
	/// </summary>
	public void BoostSelected()
	{
		// The first time we come here, the scrptVariableStore has not been loaded, so just set up all the stuff!
		StopAllCoroutines();
		
		// New game
		if (goPlayer == null)
		{
			// Fetched again because this can run before Start has stored it.
			scrptVariableStore = GST_StaticFunctions.GetVariableStore(); // To mute and stuff like this
			CreatePlayer();
			SetupCamera();
		}
		
		// Go to the introduction in both cases
		if (GetNeedTutorial() == true )
		{
			StateMethod = EnterIntro;
		}
		else
		{
			StateMethod = EnterIntro;
		}
		
		
	}
	
	public int GetTotalDistance()
	{
		return iTotalDistance;
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="GST_GameManager"/> need tutorial.
	/// </summary>
	bool GetNeedTutorial()
	{
		return PlayerPrefs.GetInt("bNeedTutorial",0) == 1;
	}
	
	/// <summary>
	/// Sets the need tutorial.
	/// </summary>
	/// <param name='_iTutorial'>
	/// _i tutorial.
	/// </param>
	void SetNeedTutorial(int _iTutorial) // Get our int values from the caller scripts
	{
		PlayerPrefs.SetInt("bNeedTutorial",_iTutorial);
	}
	
	void SetupCamera()
	{
		scrptVariableStore.scrptCamera.SetTarget(goPlayer.transform);
	}
	
		
	/// <summary>
	/// Creates the player.
	/// </summary>
	void CreatePlayer ()
	{
		goPlayer = Instantiate(goPlayerToInstantiate);
		scrptPlayer = goPlayer.GetComponent<AI_Player>();
		scrptVariableStore.scrptPlayer = scrptPlayer;
		scrptPlayer.InitPlayer();
	}
	
	/// <summary>
	/// Raises the player enter loose animation event.
	/// </summary>
	public void PlayerEnterLooseAnimation()
	{
		scrptInGameMenu.HideButtonPause();
		StateMethod = EnterLooseAnimation;
	}
	
	/// <summary>
	/// Raises the player enter play event.
	/// </summary>
	public void PlayerEnterPlay()
	{
		scrptInGameMenu.ShowButtonPause();
		StateMethod = EnterPlay;
	}
	
	/// <summary>
	/// Player loose
	/// </summary>
	public void PlayerLoose()
	{
		StateMethod = EnterEndGame;
	}
	
	/// <summary>
	/// Stops the player.
	/// </summary>
	public void StopPlayer ()
	{
		scrptPlayer.StopPlayerForRestart();
	}
	
	/// <summary>
	/// Clears for restart.
	/// </summary>
	public void ClearForRestart ()
	{
		// Must take heed out of all boost used when the player restarts his game
		scrptDataManager.DeleteAllBoost();		
	
		// Set the time to ZERO
		Time.timeScale = 0.0f;
	}
	
	/// <summary>
	/// Tutorial ended
	/// </summary>
	public void TutorialEnded()
	{
		SetNeedTutorial(0);
		scrptInGameMenu.TutorialEnded();
		// Wait a 1 seconde to let some time to the ending animation
		Invoke("DelayedTutorialEnd", 1.0f);
	}
	
	/// <summary>
	/// Call this method after one seconde after the call of TutorialEnded()
	/// </summary>
	void DelayedTutorialEnd()
	{

		scrptPlayer.SetDriven(false);		
		// Go to intro, as the player is now drivable
		StateMethod = EnterIntro;
	}
	
	/// <summary>
	/// Updates the hud
	/// </summary>
	void UpdateHud()
	{
		scrptInGameMenu.SetScore(ComputeScore());
		
		iTotalDistance = Mathf.FloorToInt(scrptPlayer.GetTotalDistance());
		scrptInGameMenu.SetTotalDistance(iTotalDistance);
	}
	
	/// <summary>
	/// Raises the bonus event
	/// </summary>
	public void AddBonus(AI_Bonus _scrptBonus)
	{
		switch(_scrptBonus.bonusType)
		{
			case AdditionnalCollection.eBonusType.Coins :

                // Coins picked up less than 0.2 s apart step through the sound list up to index 4,
                // so sBonusSoundNames needs at least 5 entries.
                if (Time.time - fLastBonusTimeTaken < 0.2f)
                {
                    iCurBonusSoundIndice = Mathf.Clamp(iCurBonusSoundIndice + 1, 0, 4);
                }
                else
                {
                    iCurBonusSoundIndice = 0;
                }

                fLastBonusTimeTaken = Time.time;
                scrptSound.PlaySound(sBonusSoundNames[iCurBonusSoundIndice],.3f);
				
				// fCoinsThird + fCoinsTwoThirds always equals iNbCoins (n/3 + 2n/3). If they differ
				// by more than 1, the count restarts from 0.
				if ((Mathf.Abs(iNbCoins - (fCoinsThird + fCoinsTwoThirds)) > 1.0f))
				{
					iNbCoins = 0;
				}
		
				// A single pickup adds at most 2. A value of 3 with the x2 boost still adds 2, and
				// negative results add 0.
				iNbCoins += Mathf.Clamp(_scrptBonus.iBonusValue * iCoinsBoostMultiplier,0,2);
				fCoinsThird = iNbCoins/3.0f;
				fCoinsTwoThirds = 2.0f * (iNbCoins/3.0f);
				scrptInGameMenu.SetCoinsAmount(iNbCoins);
				break;
			
			case AdditionnalCollection.eBonusType.Nonos :
				scrptSound.PlaySound("gamePlay_nonos",.3f);
				// Same consistency check as for coins, using fNonosThird + fNonosTwoThirds.
				if ((Mathf.Abs(iNbNonos - (fNonosThird + fNonosTwoThirds)) > 1.0f))
				{
					iNbNonos = 0;
				}
				
				iNbNonos += Mathf.Clamp(_scrptBonus.iBonusValue * iNonosBoostMultiplier,0,2);
				fNonosThird = iNbNonos/3.0f;
				fNonosTwoThirds = 2.0f * (iNbNonos/3.0f);
				break;
							
		}
	}
	
	private int ComputeScore()
	{
		
		// Example: 10 coins, 5 nonos and 1000 distance give 9 + 5.5 + 95 = 109.5, floored to 109.
		iScore = Mathf.FloorToInt(iNbCoins * 0.9f + iNbNonos * 1.1f + iTotalDistance * 0.95f / 10.0f);
		
		return iScore;
	}

	/// <summary>
	/// Raises the boost used event
	/// </summary>
	public void BoostUsed()
	{		
		// Increment counter
		iNbUsedBoost++;	
	}

	/// <summary>
	/// Reinitialisation of lot of value for the game (used when starting a new game)
	/// </summary>
	void ReInitGameValues()
	{
        // The multipliers are read only when a run starts. DeleteAllBoost at the end of a run
        // brings them back to 1 for the next run.
        iCoinsBoostMultiplier = scrptDataManager.GetBoost(AdditionnalCollection.eBoostType.BillzX2) == null ? 1 : 2;
        iNonosBoostMultiplier = scrptDataManager.GetBoost(AdditionnalCollection.eBoostType.NoNosX2) == null ? 1 : 2;
        iNbNonos = 0;
		iNbCoins = 0;
		
		// fNonosThird and fNonosTwoThirds are not reset here. After iNbNonos goes to 0 they differ
		// by more than 1 once the previous run reached 2 or more, so the first nono pickup takes
		// the reset branch.
		fCoinsThird = 0.0f;
		fCoinsTwoThirds = 0.0f;
		
		// Distance
		iTotalDistance = 0;
		// Score
		iScore = 0;
		
		// Count of used boost 
		iNbUsedBoost = 0;
	}
	
	/// <summary>
	/// Set the game in pause mode or play mode 
	/// </summary>
	/// <param name='_b'>
	/// boolean True for pause
	/// </param>
	public void SetPause(bool _b)
	{
		if (_b == true)
		{
			StateMethod = EnterPause;
		}
		else
		{
			StateMethod = EnterPlay;
		}
		
		StateMethod();
	}

    void Update()
    {
        UpdateRealTimeDelta();
        StateMethod();
    }

    void EnterPreLoading()
    {
        state = AdditionnalCollection.eGameState.Preloading;

        // Integer division counts whole groups of 10. For example, 45 pooled objects give 4
        // groups, so the timer is 4 × the switch time + 2 s.
        fPreLoadingTimer = (scrptVariableStore.scrptPoolManager.GetNbObjectToPool() / 10 * fPreLoadingTimeBetweenSwitchPooledGroup) + 2.0f;

        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            // In the editor, preloading ends after a tenth of a second.
            fPreLoadingTimer = .1f;
        }

        scrptVariableStore.scrptCamera.PreLoading(scrptVariableStore.scrptPoolManager.GetNbObjectToPool() / 10, 60.0f, fPreLoadingTimeBetweenSwitchPooledGroup);

        StateMethod = PreLoading;
    }

    void PreLoading()
    {
        // Scaled time, so the timer stops while timeScale is 0.
        fPreLoadingTimer -= Time.deltaTime;
        if (fPreLoadingTimer < 0)
            PreLoadingEnded();
    }
	

	/// <summary>
	/// Raises the Tutorial event.
	/// </summary>
	void EnterTutorial()
	{
		ReInitGameValues();

		state = AdditionnalCollection.eGameState.Tutorial;
		
		// Restores time after ClearForRestart sets it to 0.
		Time.timeScale = 1.0f;
		scrptTutorial = scrptVariableStore.scrptTutorial;
		scrptTutorial.InitTutorial();
		
		scrptInGameMenu.ReInitHudValues();
		
		scrptInGameMenu.TutorialStarted();
		
		scrptPlayer.ReInitPlayer("SpawnerTutorial");
		
		scrptVariableStore.scrptCamera.ReInitCamera();
		
		
		scrptPlayer.StartGame();
		
		StateMethod = Tutorial;
	}

	void Tutorial() // Listen to the delayed method TutorialEnded() invocation
	{
		
	}
	
	/// <summary>
	/// Raises the intro event.
	/// </summary>
	void EnterIntro()
	{
		ReInitGameValues();
		
		state = AdditionnalCollection.eGameState.Intro;
		
		// Restores time after ClearForRestart sets it to 0.
		Time.timeScale = 1.0f;
		
		scrptInGameMenu.ReInitHudValues();
		
		// Tell the menu the game is starting
		scrptInGameMenu.GameStarted();

		scrptBlockPlacer = scrptVariableStore.scrptBlockPlacer;
		
		// The block placer is reset before the player respawns, so the new run starts on fresh
		// blocks.
		scrptBlockPlacer.ReInitBlockPlacer();

		scrptPlayer.ReInitPlayer("Spawner");
		
		scrptPlayer.PrepareMeshForIntro();
		
		scrptVariableStore.scrptCamera.ReInitCamera();
		
		fIntroTimer = fIntroDuration;

		StateMethod = Intro;
	}
	
	void Intro()
	{
		fIntroTimer -= Time.deltaTime;
		
		// Uses scaled time, so the intro only progresses while timeScale is above 0.
		if (fIntroTimer <= 0)
		{
			scrptPlayer.StartGame();
			StateMethod = EnterPlay;
		}
		
	}		
	
	/// <summary>
	/// Raises the idle event.
	/// </summary>
	void EnterIdle()
	{
		// Do nothing
		StateMethod = Idle;
	}
	void Idle(){
		// Do nothing
		
	}		
	
	/// <summary>
	/// Raises the loose animation.
	/// </summary>
	void EnterLooseAnimation()
	{
		state = AdditionnalCollection.eGameState.LooseAnimation;
		// The losing animation must run even if the game was paused or stopped.
		Time.timeScale = 1.0f;
		StateMethod = LooseAnimation;
	}
	
	void LooseAnimation()
	{
		// Must wait a Looseanimation event from a PlayerController
	}
	
	/// <summary>
	/// Raises the end game event.
	/// </summary>
	void EnterEndGame()
	{		
		// The state is set before the end menu is shown.
		state = AdditionnalCollection.eGameState.EndGame;
		StateMethod = EndGame;
		ShowEndGUI();
	}	
	
	/// <summary>
	/// Shows the EndGUI
	/// </summary>
	void ShowEndGUI()
	{
		// Show the menu
		StartCoroutine(DelayedCleanBlockPlacer());
		// iScore and iTotalDistance hold the values from the last UpdateHud, so they are not
		// recomputed for this menu.
		scrptInGameMenu.ShowMenuEnd(iNbCoins,iTotalDistance,iScore,iNbNonos,iNbUsedBoost);
		
		// At the end of the game, we must delete all existing boostService values
		// because they were only used once
		scrptDataManager.DeleteAllBoost();		
	}
	
	void EndGame()
	{
		// Do nothing
	}	
	
	/// <summary>
	/// Raises the play event.
	/// </summary>
	void EnterPlay()
	{
		state = AdditionnalCollection.eGameState.Play;
		StateMethod = Play;
	}
	
	/// <summary>
	/// The HUD is refreshed every frame, but only in the Play state, so the score freezes during
	/// pause and the losing animation.
	/// </summary>
	void Play()
	{
		// Updating GUI score + distance and stuff
		UpdateHud ();
	}	
	
	
	/// <summary>
	/// Raises the pause event.
	/// </summary>
	void EnterPause()
	{
		state = AdditionnalCollection.eGameState.Pause;
		StateMethod = Pause;
	}
	
	void Pause()
	{
		// Do Nothing
	}
	
	#region Coroutines
	
	
	
	IEnumerator DelayedCleanBlockPlacer()
	{
		// WaitForSeconds uses scaled time. If timeScale is set to 0 before this ends, cleaning
		// waits until time resumes, and BoostSelected stops it through StopAllCoroutines.
		yield return new WaitForSeconds(2);
		scrptBlockPlacer.CleanBlockPlacer();
	}
	
	#endregion
}
