/*
 * Drives the in-game HUD. It writes the score, coins and distance labels from localized strings
 * that InitTexts caches once at Start. It switches the currency icon when the BillzX2 boost is
 * active and raises evtBtnPauseCliked when pause is pressed. CreateBoostIcons rebuilds a row of
 * icons, one per bought boost, under an anchor and tracks them in lBoostIcone so the next call can
 * destroy them first. The Set methods read the cached strings, so InitTexts must run before they
 * are called.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUI_HUD : GUI_Base
{
    #region Editor Variable
    public GameObject goBtnPause;

    //BOOST
    public GameObject goBtnIconeBoostPrefab;
    public GameObject goAnchorIconBoost;

    public UILabel lblScore;
    public UILabel lblCoins;
    public UILabel lblDistance;

    public UILabel lblScoreText;
    public UILabel lblDistanceText;

    public UISprite sprtBillz;
    public TWEAK_TweenPlayer scrptTweenShakeCoins;
    #endregion

    #region Delegate and events
    public event ButtonHandler evtBtnPauseCliked;
    #endregion

    #region Private Variables
    /// <summary>
    /// Cached text around each number, built in InitTexts so the frequent Set calls only
    /// concatenate.
    /// </summary>
    private string sScoreText;
    private string sCoinsText;
    private string sDistanceText;

    /// <summary>
    /// Icons made by the latest CreateBoostIcons call; null until the first call, then destroyed
    /// and replaced on each call.
    /// </summary>
    private List<TWEAK_BoostIcone> lBoostIcone;
    #endregion

    #region Unity Methods
    void Start()
    {
        InitTexts();
    }
    #endregion

    #region NGUI Methods
    protected override void GuiShown()
    {
        base.GuiShown();
        scrptPanel.widgetsAreStatic = true;
        UpdateBillzIcone();
    }
    #endregion

    #region public method

    public void UpdateBillzIcone()
    {
        // The boost counts as active whenever the data manager returns a non-null entry for
        // BillzX2; GuiShown re-checks this on every show.
        bool bBoostBillz = GST_StaticFunctions.GetDataManager().GetBoost(AdditionnalCollection.eBoostType.BillzX2) != null;
        if (bBoostBillz)
        {
            sprtBillz.spriteName = "boost_billz";
        }
        else
        {
            sprtBillz.spriteName = "billz";
        }
    }

    #region Public Method call by NGUI Buttons
    public void OnBtnPauseClicked()
    {
        if (evtBtnPauseCliked != null) evtBtnPauseCliked(this);
    }
    #endregion

    #region Public Setter
    public void InitTexts()
    {
        lblScoreText.text = Language.Get("INGAME_SCORE");

        // The leading space separates number and unit, so SetScore(120) shows 120, a space, then
        // the localized points unit.
        this.sScoreText = " " +Language.Get("RESULTS_PTS");
        this.sDistanceText = " " + Language.Get("RESULTS_DISTANCEUNIT");
		this.sCoinsText = "X";
    }

    public void SetScore(int _iScore)
    {
		this.lblScore.text = _iScore + this.sScoreText;
    }

    public void SetCoins(int _iCoins)
    {
		// The coin text is a prefix rather than a suffix: SetCoins(15) shows X15.
		this.lblCoins.text = this.sCoinsText  + _iCoins;
    }

    public void SetDistance(int _iDistance)
    {
        this.lblDistance.text = _iDistance + this.sDistanceText;
    }
    #endregion

    #region Public Getter

    #endregion

    /// <summary>
    /// Both the hide and the show toggle goBtnPause.
    /// </summary>
    public void HideButtonPause()
    {
        NGUITools.SetActive(goBtnPause, false);
    }

    public void ShowButtonPause()
    {
        NGUITools.SetActive(goBtnPause, true);
    }

    public void CreateBoostIcons()
    {
        //Detruis les boosts actuels
        if (lBoostIcone != null)
        {
            foreach (TWEAK_BoostIcone scrptBoostIcone in lBoostIcone)
            {
                if (scrptBoostIcone != null)
                {
                    scrptBoostIcone.DestroyIcone();
                }
            }

            lBoostIcone.Clear();
        }



        List<AI_Boost> lBoosts = GST_StaticFunctions.GetDataManager().GetAllBoughtBoost();
        lBoostIcone = new List<TWEAK_BoostIcone>();

        GameObject goBtnInst;
        TWEAK_BoostIcone scrptBoostIconeCreated;
        int iIdx = 0;

        foreach (AI_Boost scrptBoostTemp in lBoosts)
        {
            goBtnInst = GameObject.Instantiate(goBtnIconeBoostPrefab);
            scrptBoostIconeCreated = goBtnInst.GetComponent<TWEAK_BoostIcone>();
            // The icon is given its boost before Unused and SetupButton, so both can read it.
            scrptBoostIconeCreated.scrptBoost = scrptBoostTemp;
            scrptBoostIconeCreated.Unused();
            lBoostIcone.Add(scrptBoostIconeCreated);

            // The x position steps leftwards from the anchor: index 0 gives -40, index 1 gives
            // -120 and index 2 gives -200, so icons are 80 units apart.
            SetupButton(scrptBoostIconeCreated, iIdx * -80f - 40);

            iIdx++;
        }
    }

    private void SetupButton(TWEAK_BoostIcone _scrptButton, float _fX)
    {
        // Parenting to the anchor first makes the localPosition below relative to that anchor.
        _scrptButton.transform.parent = goAnchorIconBoost.transform;
        _scrptButton.transform.localPosition = new Vector3(_fX, 35f, 0f);

        UIButtonMessage scrptButtonMessage = _scrptButton.GetComponent<UIButtonMessage>();
        // The button's click message is routed to the icon's own object, so each icon handles its
        // own click.
        scrptButtonMessage.target = _scrptButton.gameObject;

        // Setup runs last, after the icon has its parent, position, boost and click target.
        _scrptButton.Setup();
    }

    #endregion
}
