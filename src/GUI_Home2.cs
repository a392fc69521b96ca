/*
 * Runs a secondary menu screen whose buttons mostly raise events for a controller to handle. The
 * full-game button instead opens an external web page. On each show the screen displays the
 * current nonos count. Escape acts as back unless buttons are blocked.
 */
using UnityEngine;
public class GUI_Home2 : GUI_Base
{
    #region Unity Event Functions
    #endregion

    #region Public Methods Call By NGUI Buttons
    public void OnBtnBackClicked()
    {
       if(evtBtnBackCliked != null) evtBtnBackCliked(this);
    }

    public void OnBtnPlayFullGame()
    {
        // Opens the page through the platform browser instead of raising an event.
        Application.OpenURL("http://www.fullgame.example/play");
    }

    public void OnBtnConnectClicked()
    {
        if(evtBtnConnectCliked != null) evtBtnConnectCliked(this);
    }

    public void OnBtnHighScoreClicked()
    {
        if(evtBtnHighScoreCliked != null) evtBtnHighScoreCliked(this);
    }
    
    public void OnBtnNonosClicked()
    {
		if(evtBtnNonosClicked != null) evtBtnNonosClicked(this);
	}
	
	public void OnBtnBillzClicked()
    {
        if(evtBtnBillzCliked != null) evtBtnBillzCliked(this);
    }
	
	public void OnBtnOptionsClicked()
    {
        if(evtBtnOptionsCliked != null) evtBtnOptionsCliked(this);
    }
	
	public void OnBtnAchievementsClicked()
    {
        if(evtBtnAchievementsCliked != null) evtBtnAchievementsCliked(this);
    }
	
	void Update()
	{
		if(!bBlockedButton && Input.GetKeyDown(KeyCode.Escape))
		{
			OnBtnBackClicked();
		}
	}
    #endregion

    #region NGUI Events
    protected override void GuiShown()
    {
        base.GuiShown();
        scrptNetworkManager = GST_StaticFunctions.GetNetworkManager();
        // Adding string.Empty turns the integer count into label text.
        lblNonosAmount.text = GST_StaticFunctions.GetDataManager().GetNbNonos() + string.Empty;
    }
    #endregion

    #region Delegate And Events
    public event ButtonHandler evtBtnOptionsCliked;
	public event ButtonHandler evtBtnAchievementsCliked;
	public event ButtonHandler evtBtnBackCliked;
    public event ButtonHandler evtBtnBillzCliked;
    public event ButtonHandler evtBtnHighScoreCliked;
    public event ButtonHandler evtBtnNonosClicked;
    public event ButtonHandler evtBtnConnectCliked;
    #endregion

    #region Private Var
    public UILabel lblNonosAmount;
    public UILabel lblBtnConnect;
    private GST_NetworkManager scrptNetworkManager;
    #endregion
}
