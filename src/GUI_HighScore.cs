/*
 * Shows the leaderboard. A popup chooses the category. Each selection turns on the wait state and
 * asks the data manager for scores, and the reply arrives by method name at OnHighScoreReceived on
 * this object. That handler destroys the old rows and builds new ones from the top entries, a
 * dotted separator row and, when the player is logged in, the entries listed under
 * highscore_others. The player's own row is highlighted, and its rank and value are stored. A
 * failed reply reinitializes the network on a SecurityError, and either way it raises
 * evtConnexionError. Escape acts like the back button.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUI_HighScore : GUI_Base
{
    #region Editor Variables
    //POUR L'AFICHAGE DU HIGHSCORE
    public UIGrid scrptGrid;
    public UIDraggablePanel scrptDragablePanel;
    public GameObject goHighScoreWindowPrefab;
    public Transform trsfLine0;
    public Transform trsfLine1;
    public UIPopupList scrptPopUp;


    private int iCurLevel;

    /// <summary>
    /// Last category string passed to SwitchHighScore; it is reused when the screen is shown again
    /// and is matched against unit keys in OnHighScoreReceived.
    /// </summary>
    private string sCurSelection;
    /// <summary>
    /// The player's rank and score from the latest reply that contained the player's pseudo; they
    /// keep their previous values when the player is absent.
    /// </summary>
    private string sCurRank;
    private string sCurValue;
    private string sCurType;

    /// <summary>
    /// Row objects keyed by the HighScore sId; replaced on every successful reply and emptied by
    /// ClearScrollView.
    /// </summary>
    private Dictionary<string, GUI_HighScoreWindow> dHighScoreWindows;


    #endregion

    #region Delegate And Events
    public event ButtonHandler evtBtnBackCliked;
    public event ButtonHandler evtBtnBillzCliked;
    public event ButtonHandler evtBtnConnectCliked;
    public event ButtonHandler evtConnexionError;
    #endregion

    #region NGUI Methods
    protected override void GuiShown()
    {
        base.GuiShown();
    }
    #endregion

    #region Public Methods Call By NGUI Buttons

    /// <summary>
    /// Receives the newly selected popup item as a string and loads that category.
    /// </summary>
    private void OnSelectionChange(string _sItem)
    {
        SwitchHighScore(_sItem);
    }



    private void SwitchHighScore(string _sItem)
    {
        // The wait state stays on until a response handler calls Wait(false).
        Wait(true);
        sCurSelection = _sItem;
        FillHighScore(_sItem);
    }
	
	
    /// <summary>
    /// On the first show the popup is empty, so only the three localized items and a selection are
    /// set here. On later shows the previously selected category is fetched again.
    /// </summary>
    protected override void TweenShownFinished() 
    {
        if (scrptPopUp.items.Count == 0)
        {
            scrptPopUp.items.Add(Language.Get("HIGHSCORE_SCORE"));
            scrptPopUp.items.Add(Language.Get("HIGHSCORE_DISTANCE"));
            scrptPopUp.items.Add(Language.Get("HIGHSCORE_BILLZ"));

            scrptPopUp.selection = scrptPopUp.items[0];
        }
        else
        {
            SwitchHighScore(sCurSelection);
        }
    }
    public void FillHighScore(string _sSort)
    {
        // The reply is delivered by method name, so renaming OnHighScoreReceived breaks the
        // callback without a compile error.
        GST_StaticFunctions.GetDataManager().GetHighScores(gameObject, "OnHighScoreReceived", _sSort);
    }

    public void FillTournamentData()
    {
        GST_StaticFunctions.GetDataManager().GetTournamentData(gameObject, "OnGetTournamentDataResponse");
    }


    private void OnHighScoreReceived(LitJson.JsonData _dataHighScore)
    {
        Wait(false);
        if (_dataHighScore["status"].ToString() == "success")
        {
            // Two alternating row backgrounds, plus a third colour reserved for the player's own
            // row.
            Color colBg1 = new Color(218.0f / 255.0f, 83.0f / 255.0f, 30.0f / 255.0f);
            Color colBg2 = new Color(243.0f / 255.0f, 138.0f / 255.0f, 39.0f / 255.0f);
            Color colBg3 = new Color(122.0f / 255.0f, 166.0f / 255.0f, 61.0f / 255.0f);

            Color colLabel1 = Color.white;
            Color colLabel2 = Color.white;

            // Old rows are removed before new ones are built so the grid holds only this reply.
            ClearScrollView();


            Dictionary<string, AdditionnalCollection.HighScore> dhsReceived = new Dictionary<string, AdditionnalCollection.HighScore>();
            AdditionnalCollection.HighScore scrptHighScore;
            string sScoreType = string.Empty;

            string sUserPseudo = GST_StaticFunctions.GetNetworkManager().GetUserPseudo();

            // The selection is compared with the literal keys score, billz and distance; any other
            // string leaves the unit empty.
            switch (sCurSelection)
            {

                case "score":
                    sScoreType = Language.Get("HIGHSCORE_UNIT_SCORE");
                    break;
                case "billz":
                    sScoreType = Language.Get("HIGHSCORE_UNIT_BILLZ");
                    break;
                case "distance":
                    sScoreType = Language.Get("HIGHSCORE_UNIT_DISTANCE");
                    break;
            }

            sCurType = sScoreType;

            int iIdxCreated = 0;
            for (int i = 0; i < _dataHighScore["data"]["highscore"].Count; i++)
            {
                LitJson.JsonData dataScores = _dataHighScore["data"]["highscore"][i];
                scrptHighScore = new AdditionnalCollection.HighScore();

                // The loop index becomes the key; Dictionary.Add throws on a duplicate key, so
                // keys across all three sections must differ.
                scrptHighScore.sId = i + string.Empty;
                scrptHighScore.sName = dataScores["pseudo"].ToString();
                scrptHighScore.sScore = dataScores["score"].ToString();
                scrptHighScore.sRank = dataScores["rank"].ToString();
                scrptHighScore.sScoreType = sScoreType;

                // Exact string match; the matched row gets the highlight colours instead of the
                // alternating ones.
                if (scrptHighScore.sName == sUserPseudo)
                {
                    scrptHighScore.bgColor = colBg3;
                    scrptHighScore.labelColor = colLabel2;
                    sCurRank = scrptHighScore.sRank;
                    sCurValue = scrptHighScore.sScore;
                }

                else
                {
                    // Even indices get colBg1 and odd ones colBg2; for example, rows 0, 1 and 2
                    // are dark, light, dark.
                    if (i % 2 == 0)
                    {
                        scrptHighScore.bgColor = colBg1;
                    }
                    else
                    {
                        scrptHighScore.bgColor = colBg2;
                    }

                    scrptHighScore.labelColor = colLabel1;
                }


                dhsReceived.Add(scrptHighScore.sId, scrptHighScore);
                iIdxCreated++;

            }

            // The separator takes the next free id. With 10 top entries it becomes id 10 and, 10
            // being even, it gets colBg1.
            scrptHighScore = new AdditionnalCollection.HighScore();
            scrptHighScore.sId = iIdxCreated + string.Empty;
            scrptHighScore.sName = ".........................";
            scrptHighScore.sScore = "...........";
            scrptHighScore.sRank = "......";
            scrptHighScore.sScoreType = string.Empty;


            if (iIdxCreated % 2 == 0)
            {
                scrptHighScore.bgColor = colBg1;
            }
            else
            {
                scrptHighScore.bgColor = colBg2;
            }

            scrptHighScore.labelColor = colLabel1;

            dhsReceived.Add(scrptHighScore.sId, scrptHighScore);
            iIdxCreated++;

			// The surrounding entries are read only for a logged-in player; otherwise the list
			// ends at the separator.
			if (GST_StaticFunctions.GetNetworkManager().GetIsLogged())
            {
	            for (int i = 0; i < _dataHighScore["data"]["highscore_others"].Count; i++)
	            {
	                LitJson.JsonData dataScores = _dataHighScore["data"]["highscore_others"][i];
	                scrptHighScore = new AdditionnalCollection.HighScore();
	
	                // iIdxCreated also grows inside this loop, so ids step by two. After 10
	                // entries and the separator, the ids are 11, 13, 15 and so on, which keeps
	                // them clear of earlier keys.
	                scrptHighScore.sId = (iIdxCreated + i) + string.Empty;
	                scrptHighScore.sName = dataScores["pseudo"].ToString();
	                scrptHighScore.sScore = dataScores["score"].ToString();
	                scrptHighScore.sRank = dataScores["rank"].ToString();
	                scrptHighScore.sScoreType = sScoreType;
	
	                if (scrptHighScore.sName == sUserPseudo)
	                {
	                    scrptHighScore.bgColor = colBg3;
	                    scrptHighScore.labelColor = colLabel2;
	                    sCurRank = scrptHighScore.sRank;
	                    sCurValue = scrptHighScore.sScore;
	                }
	
	                else
	                {
	                    // The colour parity restarts at 0 here, independent of the separator's
	                    // colour.
	                    if (i % 2 == 0)
	                    {
	                        scrptHighScore.bgColor = colBg1;
	                    }
	                    else
	                    {
	                        scrptHighScore.bgColor = colBg2;
	                    }
	
	                    scrptHighScore.labelColor = colLabel1;
	                }
	
	
	                dhsReceived.Add(scrptHighScore.sId, scrptHighScore);
	                iIdxCreated++;
	
	            }
			}

            // A fresh dictionary is filled by CreateHighScore for the rows created from this
            // reply.
            dHighScoreWindows = new Dictionary<string, GUI_HighScoreWindow>();
            foreach (AdditionnalCollection.HighScore scrptHighScoreTemp in dhsReceived.Values)
            {
                CreateHighScore(scrptHighScoreTemp);
            }

            // The grid is laid out before the panel bounds are read, so the two vertical lines
            // match the height of the new content.
            scrptGrid.Reposition();
            trsfLine0.localScale = new Vector3(2.0f, scrptDragablePanel.bounds.size.y, 0.0f);
            trsfLine1.localScale = new Vector3(2.0f, scrptDragablePanel.bounds.size.y, 0.0f);
        }
        else
        {
            Debug.Log("error : " + _dataHighScore.ToJson());

            // The network is reinitialized only for a SecurityError; the connection-error event is
            // raised for every failure.
            if (_dataHighScore["error"]["type"].ToString() == "SecurityError")
            {
                GST_StaticFunctions.GetNetworkManager().ReInitNetwork();
            }

            if (evtConnexionError != null) evtConnexionError(this);
        }
    }

    /// <summary>
    /// Instantiates one row, registers it under its sId, places it in the grid and hands it the
    /// drag panel and data.
    /// </summary>
    private void CreateHighScore(AdditionnalCollection.HighScore _scrptHighScore)
    {
        GameObject goHighScoreInst = Instantiate(goHighScoreWindowPrefab);
        GUI_HighScoreWindow scrptHighScoreWindow = goHighScoreInst.GetComponent<GUI_HighScoreWindow>();
        dHighScoreWindows.Add(_scrptHighScore.sId, scrptHighScoreWindow);

        goHighScoreInst.transform.parent = scrptGrid.transform;
        // Assigning parent keeps the world scale, so local scale is reset to one to match the
        // grid.
        goHighScoreInst.transform.localScale = Vector3.one;
        scrptHighScoreWindow.Init(scrptDragablePanel, _scrptHighScore);
    }



    private void ClearScrollView()
    {
        // Lines collapse to zero height while the list is empty or rebuilding.
        trsfLine0.localScale = new Vector3(2.0f, 0.0f, 0.0f);
        trsfLine1.localScale = new Vector3(2.0f, 0.0f, 0.0f);
        if (dHighScoreWindows != null)
        {

            foreach (GUI_HighScoreWindow scrptHighscoreWindow in dHighScoreWindows.Values)
            {
                // Destroy takes effect only at the end of the frame, so detaching first keeps the
                // row out of the grid's next Reposition in this frame.
                scrptHighscoreWindow.transform.parent = null;
                Destroy(scrptHighscoreWindow.gameObject);
            }

            dHighScoreWindows.Clear();
        }
    }



    private void OnGetTournamentDataResponse(LitJson.JsonData _data)
    {
        // Only releases the wait state and logs the tournament reply.
        Wait(false);
        Debug.Log("Response : " + _data.ToJson());
    }

    public void OnBtnBackClicked()
    {
        if (evtBtnBackCliked != null) evtBtnBackCliked(this);
    }
	
	void Update()
	{
		// Escape is ignored while bBlockedButton is set.
		if(!bBlockedButton && Input.GetKeyDown(KeyCode.Escape))
		{
			OnBtnBackClicked();
		}
	}
	
	
    public void OnBtnBillzClicked()
    {
        if (evtBtnBillzCliked != null) evtBtnBillzCliked(this);
    }

    public void OnBtnConnectClicked()
    {
        if (evtBtnConnectCliked != null) evtBtnConnectCliked(this);
    }
    #endregion
}
