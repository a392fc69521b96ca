/*
 * Runs the home screen. On every show it fetches the share and network managers and asks for an
 * interstitial: the launch-page location on the first show of the session and the play-again
 * location after that. While an interstitial is displayed, the run and Facebook buttons are hidden
 * until OnEndInterstitial restores them. A Facebook connect subscribes to the share response. A
 * valid response from a logged-in player is sent to the server, and the billz it returns are
 * stored. Other buttons only raise events, and Escape acts as back.
 */
using UnityEngine;
public class GUI_Home : GUI_Base
{
    #region MonoBehaviour callbacks

    protected override void GuiShown()
    {
        base.GuiShown();

        m_ShareManager = GST_StaticFunctions.GetShareManager();
        m_NetworkManager = GST_StaticFunctions.GetNetworkManager();

		bool interstitialDisplay = false;
		// m_DisplayCount is static, so the count is shared by every instance and survives this
		// screen being recreated.
		if(m_DisplayCount ==0)
		{
			interstitialDisplay = InterstitialManager.Instance.ShowInterstitial(InterstitialManager.Location.LaunchPage, OnEndInterstitial);
		}
		else
		{
			interstitialDisplay =InterstitialManager.Instance.ShowInterstitial(InterstitialManager.Location.PlayAgain, OnEndInterstitial);
		}
		
		// ShowInterstitial returns whether an ad is displayed; the buttons are hidden only when
		// one is.
		m_RunButton.SetActive(!interstitialDisplay);
		// The Facebook button appears only when no ad is showing and the player is not yet
		// connected.
		m_FacebookConnectButton.SetActive(!interstitialDisplay && !m_ShareManager.IsConnectedToFacebook());
		
		m_DisplayCount++;
    }

    #endregion

	#region private method
	
	private void OnEndInterstitial()
	{
		m_RunButton.SetActive(true);
		m_FacebookConnectButton.SetActive(!m_ShareManager.IsConnectedToFacebook());
	}
	
	
	
	private void OnBtnFBConnectCliked()
	{
	    if( !m_ShareManager.IsConnectedToFacebook())
	    {
	        // The handler is subscribed before connecting and removes itself in OnShareResponse,
	        // so each click handles one response.
	        m_ShareManager.evtFacebookShare += OnShareResponse;
	        m_ShareManager.FacebookConnect();
	        m_FacebookConnectButton.SetActive(false);
	    }
	}
	#endregion


    #region Public Methods Call By NGUI Buttons
    public void OnBtnConnectClicked()
    {
        if(evtBtnConnectCliked != null) evtBtnConnectCliked(this);
    }

	public void OnBtnNonosClicked()
	{
		if(evtBtnNonosClicked != null) evtBtnNonosClicked(this);
	}
	
	public void OnBtnBillzClicked()
    {
        if(evtBtnBillzCliked != null) evtBtnBillzCliked(this);
    }

    private void OnShareResponse(string _sResponse)
    {
        m_ShareManager.evtFacebookShare -= OnShareResponse;
		
        // The share is forwarded only when the response is not error, uncomplete or empty and the
        // player is logged in; otherwise no wait state is started.
        if( _sResponse != "error" &&
			_sResponse != "uncomplete" &&
			_sResponse != string.Empty && 
			GST_StaticFunctions.GetNetworkManager().GetIsLogged())
        {
        	Wait(true);
            GST_StaticFunctions.GetNetworkManager().GameSharedOnFacebook(gameObject, "OnReponseFromServerFacebook", _sResponse);
        }
    }

    private void OnReponseFromServerFacebook(LitJson.JsonData data)
    {
        if(data["status"].ToString() == "success")
        {
            int iBillzEarned;
            // If the server value does not parse as an integer, the stored billz are left
            // untouched.
            if(int.TryParse(data["data"]["billz"].ToString(), out iBillzEarned))
            {
                GST_StaticFunctions.GetDataManager().SetBillz(iBillzEarned);
            }
        }
        
        // The wait state is released whether the reply succeeded or not.
        Wait(false);
    }

    public void OnBtnPlayClicked()
    {
		// The analytics event is logged and dispatched before listeners react to the play click.
		scrptGA.LogEvent("BouleDeboule", "Start Game", "Start Game", 0);
		scrptGA.DispatchHits();
        if(evtBtnPlayCliked != null) evtBtnPlayCliked(this);
    }

    public void OnBtnMarketClicked()
    {
        if(evtBtnMarketCliked != null) evtBtnMarketCliked(this);
    }

    public void OnBtnNextPageClicked()
    {
        if(evtBtnNextPageCliked != null) evtBtnNextPageCliked(this);
    }

    public void OnBtnBackClicked()
    {
       if(evtBtnBackClicked != null) evtBtnBackClicked(this);
    }
	
	
	void Update()
	{
		if(!bBlockedButton && Input.GetKeyDown(KeyCode.Escape))
		{
			OnBtnBackClicked();
		}
	}
    #endregion

    public event ButtonHandler evtBtnBackClicked;
    public event ButtonHandler evtBtnPlayCliked;
    public event ButtonHandler evtBtnMarketCliked;
    public event ButtonHandler evtBtnNextPageCliked;
    public event ButtonHandler evtBtnBillzCliked;
    public event ButtonHandler evtBtnConnectCliked;
	public event ButtonHandler evtBtnNonosClicked;

    private GST_ShareManager m_ShareManager;
    public UILabel lblNonosAmount;
    private GST_NetworkManager m_NetworkManager;

	[SerializeField]
	private GameObject m_RunButton;
	
	[SerializeField]
	private GameObject m_FacebookConnectButton;
	
	private static int m_DisplayCount = 0;
}
