/*
 * Connects the spline follower on the same object to the game manager: it turns the lane keys into
 * lane switches and its triggers into bonuses or a loss. InitPlayer must run first, because it
 * caches the manager and the follower that every later call and Unity callback uses. ReInitPlayer,
 * StartGame and StopPlayerForRestart mostly forward to the follower, and StartGame also reports
 * entry into play. A malus stops the follower at once, while PlayerLoose comes only after
 * fLooseDelay.
 */
using UnityEngine;

/// <summary>
/// The runner: drives its AI_SplineFollower, takes the lane keys, and reports bonuses, obstacles
/// and the loss to the game manager.
/// </summary>
public class AI_Player : MonoBehaviour
{
    #region Editor Variables
    /// <summary>
    /// Seconds between touching a malus and PlayerLoose. Invoke measures them in scaled game time,
    /// so a zero time scale holds the loss back.
    /// </summary>
    public float fLooseDelay = 1.0f;
    #endregion

    #region Private Variables
    private AI_SplineFollower scrptFollower;
    private GST_GameManager scrptGameManager;
    private bool bDriven;
    #endregion

    #region Public Methods
    public void InitPlayer()
    {
        scrptGameManager = GST_StaticFunctions.GetGameManager();
        scrptFollower = GetComponent<AI_SplineFollower>();
        scrptFollower.SetParent(this);
    }

    public void ReInitPlayer(string _sSpawnerTag)
    {
        scrptFollower.Init(_sSpawnerTag);
    }

    public void PrepareMeshForIntro()
    {
        gameObject.SetActive(true);
    }

    public void StartGame()
    {
        scrptFollower.StartSpline(true);
        scrptGameManager.PlayerEnterPlay();
    }

    public void StopPlayerForRestart()
    {
        scrptFollower.StopSpline();
    }

    public float GetTotalDistance()
    {
        return scrptFollower.GetTotalDistance();
    }

    /// <summary>
    /// While driven, the lane keys are ignored.
    /// </summary>
    public void SetDriven(bool _bDriven)
    {
        bDriven = _bDriven;
    }

    public void SetCurBlock(AI_Block _scrptBlock)
    {
        GST_StaticFunctions.GetVariableStore().scrptBlockPlacer.PlayerReachedBlock(_scrptBlock);
    }

    /// <summary>
    /// Nothing here depends on the speed.
    /// </summary>
    public void SpeedChanged(float _fSpeed)
    {
    }
    #endregion

    #region Unity Methods
    void Update()
    {
        // Both guards matter: bDriven blocks the keys while something else steers, and the state
        // check blocks them in Pause, LooseAnimation and every other state but Play.
        if (bDriven || scrptGameManager.state != AdditionnalCollection.eGameState.Play)
        {
            return;
        }
        // The two keys are not exclusive, so if both go down in one frame the follower gets Left
        // and then Right.
        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            scrptFollower.SwitchSpline(AdditionnalCollection.eGesture.Left);
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            scrptFollower.SwitchSpline(AdditionnalCollection.eGesture.Right);
        }
    }

    void OnTriggerEnter(Collider _other)
    {
        if (scrptGameManager.state != AdditionnalCollection.eGameState.Play)
        {
            return;
        }
        // The bonus test comes first, so an object carrying both AI_Bonus and AI_Malus counts only
        // as a bonus.
        AI_Bonus scrptBonus = _other.gameObject.GetComponent<AI_Bonus>();
        if (scrptBonus != null)
        {
            scrptGameManager.AddBonus(scrptBonus);
            // AddBonus runs before the block placer gets the bonus back through FreeElement, so
            // the manager sees it before it is freed.
            GST_StaticFunctions.GetVariableStore().scrptBlockPlacer.FreeElement(scrptBonus);
        }
        else if (_other.gameObject.GetComponent<AI_Malus>() != null)
        {
            scrptFollower.StopSpline();
            scrptGameManager.PlayerEnterLooseAnimation();
            // Invoke finds Loose by this string, so renaming the method means changing it here
            // too.
            Invoke("Loose", fLooseDelay);
        }
    }
    #endregion

    #region Private Methods
    void Loose()
    {
        scrptGameManager.PlayerLoose();
    }
    #endregion
}
