/*
 * Drives the registration form. Every show clears the fields and selects male. Register turns on
 * the wait state and validates the fields in a fixed order. The first failure writes a localized
 * message and releases the wait state. Valid data is sent to the network manager with a callback
 * by name, and evtBtnRegisterCliked is raised at once. The reply either raises
 * evtOnRegisterSuccess or maps the server's first error code to a message. On mobile, the
 * scrolling panel is shifted to keep the active input visible and recentred on submit.
 */
using UnityEngine;

public class GUI_Inscription : GUI_Base
{
    #region Public Variables

    public UIPanel panScrolling;

    public UICheckbox chkMale;
    public UICheckbox chkFemale;

    public UIInput inputMail;
    public UIInput inputPseudo;
    public UIInput inputPass;
    public UIInput inputPass2;

    public UIInput inputDateDay;
    public UIInput inputDateMonth;
    public UIInput inputDateYear;
    public UIInput inputParrain;

    /// <summary>
    /// The value boy or girl is sent to the server as it stands.
    /// </summary>
    string sSex;
    #endregion

    #region Delegate and Events
    public event ButtonHandler evtBtnGoBackCliked;
    public event ButtonHandler evtBtnRegisterCliked;
    public event ButtonHandler evtOnRegisterSuccess;
    #endregion


    #region NGUI Events

    protected override void GuiShown()
    {
        base.GuiShown();

        ReInitFields();
    }

    private void ReInitFields()
    {
        inputMail.text = string.Empty;
        inputPass.text = string.Empty;
        inputPass2.text = string.Empty;
        inputPseudo.text = string.Empty;
        inputParrain.text = string.Empty;
        inputDateDay.text = string.Empty;
        inputDateMonth.text = string.Empty;
        inputDateYear.text = string.Empty;
        chkMale.isChecked = true;
        chkFemale.isChecked = false;
        // Matches the male checkbox checked just above.
        sSex = "boy";
        lblError.text = string.Empty;

    }
    #endregion

    #region Public Methods Call By NGUI Buttons

    #region Generic (back)
    public void OnBtnBackClicked()
    {
        if (evtBtnGoBackCliked != null)
            evtBtnGoBackCliked(this);
    }
	
	void Update()
	{
		if(!bBlockedButton && Input.GetKeyDown(KeyCode.Escape))
		{
			OnBtnBackClicked();
		}
	}
    #endregion

    public void OnBtnRegisterClicked()
    {
        // Set before validation; released below on failure or in OnResponseFromServer.
        Wait(true);
        
        lblError.text = string.Empty;

        if (DataVerify())
        {
            GST_StaticFunctions.GetNetworkManager().Register(inputMail.text, inputPseudo.text,
                inputPass.text, inputPass2.text, inputDateYear.text,
                inputDateMonth.text, inputDateDay.text, inputParrain.text, sSex,
                gameObject, "OnResponseFromServer");


            // Raised as soon as the request is sent, before the server replies.
            if (evtBtnRegisterCliked != null)
                evtBtnRegisterCliked(this);
        }
        else
        {
            Wait(false);
        }
    }
	
	
	/// <summary>
	/// Checks run in this order: mail missing, mail format, pseudo missing, pseudo too short, a
	/// password missing, a date part missing, password mismatch, password too short, then date
	/// parts that are not integers. Only the first failure is reported.
	/// </summary>
	private bool DataVerify()
	{
	    if(inputMail.text == string.Empty)
        {
            lblError.text = Language.Get("REGISTER_ERROR_MAIL_MISSING");
            return false;
        }
        
        string inputText = inputMail.text;
    
        // The top-level domain part must be 2 or more letters or digits.
        System.Text.RegularExpressions.Regex aRegex = new System.Text.RegularExpressions.Regex(@"^([0-9a-zA-Z]([\+\-_\.][0-9a-zA-Z]+)*)+@(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]*\.)+[a-zA-Z0-9]{2,})$");
    
	    System.Text.RegularExpressions.Match aMatch = aRegex.Match(inputText);
	    if(!aMatch.Success)
	    {
	        lblError.text = Language.Get("REGISTER_ERROR_MAIL_INVALID");
            return false;
        }
        
        if(inputPseudo.text == string.Empty)
        {
            lblError.text = Language.Get("REGISTER_ERROR_PSEUDO_MISSING");
            return false;
        }

        // A two-character pseudo such as ab is rejected; three characters pass.
        if (inputPseudo.text.Length < 3)
        {
            lblError.text = Language.Get("REGISTER_ERROR_LOGIN_TOOSHORT");
            return false;
        }
        
        
        
        
                
        if(inputPass.text == string.Empty || inputPass2.text == string.Empty)
        {
            lblError.text = Language.Get("REGISTER_ERROR_PASS_MISSING");
            return false;
        }

        if (inputDateDay.text == string.Empty || inputDateMonth.text == string.Empty || inputDateYear.text == string.Empty)
        {
            lblError.text = Language.Get("REGISTER_ERROR_DATE_MISSING");
            return false;
        }

        // Mismatch is checked before length, so abc and abd report a mismatch rather than too
        // short.
        if(inputPass.text != inputPass2.text)
        {
            lblError.text = Language.Get("REGISTER_ERROR_PASS_MISMATCH");
            return false;
        }
        
        // Both passwords are equal at this point, so the second length test matches the first.
        if(inputPass.text.Length < 6 || inputPass2.text.Length < 6)
        {
            lblError.text = Language.Get("REGISTER_ERROR_PASS_TOOSHORT");
            return false;
        }

        int iIgnoreTemp;
        // Only the integer form is checked: 31, 02 and 1990 pass, and so do values out of calendar
        // range such as 99. TryParse also accepts a leading sign and surrounding whitespace.
        if (!int.TryParse(inputDateDay.text, out iIgnoreTemp) ||
            !int.TryParse(inputDateMonth.text, out iIgnoreTemp) ||
            !int.TryParse(inputDateYear.text, out iIgnoreTemp))
        {
            lblError.text = Language.Get("REGISTER_ERROR_DATE_INVALID");
            return false;
        }
        
        return true;
	}


    private void OnResponseFromServer(LitJson.JsonData data)
    {
        Wait(false);

        if (data["status"].ToString() == "success")
        {
            lblError.text = string.Empty;
            if (evtOnRegisterSuccess != null)
                evtOnRegisterSuccess(this);
        }
        else
        {
            // A SecurityError reinitializes the network, but a message is still chosen from the
            // error list below.
            if (data["error"]["type"].ToString() == "SecurityError")
            {
                GST_StaticFunctions.GetNetworkManager().ReInitNetwork();
            }


            // Only the first code in the errors array is shown. For example, email followed by
            // name shows the mail-in-use message.
            switch (data["error"]["infos"]["errors"][0].ToString())
            {
                case "name":
                    lblError.text = Language.Get("REGISTER_PSEUDO_ALREADY_USED");
                    break;
                case "email":
                    lblError.text = Language.Get("REGISTER_MAIL_ALREADY_USED");
                    break;
                case "date_of_birth":
                    lblError.text = Language.Get("REGISTER_DATE_OF_BIRTH_INVALID");
                    break;

                default:
                    lblError.text = Language.Get("REGISTER_GENERIC_ERROR");
                    break;

            }
        }
    }

    public void OnBtnCheckBoxMaleCliked(bool _bCheck)
    {
        // The two boxes stay mutually exclusive. sSex changes only when a box reports being
        // checked, so unchecking one leaves it to the other box's handler.
        chkFemale.isChecked = !_bCheck;

        if (_bCheck)
            sSex = "boy";
    }

    public void OnBtnCheckBoxFemaleCliked(bool _bCheck)
    {
        chkMale.isChecked = !_bCheck;

        if (_bCheck)
            sSex = "girl";
    }

    //Centre panel
    public void OnSubmitMail(string _sMail)
    {
        // Submitting any field puts the panel back at y 0.
        OffSetPanelPosition(0f);
    }

    public void OnSubmitPass(string _sText)
    {
        OffSetPanelPosition(0f);
    }

    public void OnSubmitPass2(string _sText)
    {
        OffSetPanelPosition(0f);
    }

    public void OnSubmitPseudo(string _sText)
    {
        OffSetPanelPosition(0f);
    }
    public void OnSubmitParrain(string _sText)
    {
        OffSetPanelPosition(0f);
    }
    public void OnSubmitDay(string _sText)
    {
        OffSetPanelPosition(0f);
    }
    public void OnSubmitMonth(string _sText)
    {
        OffSetPanelPosition(0f);
    }
    public void OnSubmitYear(string _sText)
    {
        OffSetPanelPosition(0f);
    }

    //Bottom panel
    public void OnInputClicked(GameObject go)
    {
        // The offset moves the clicked input to just above the panel's origin. With the panel at 0
        // and the input at -0.8, the panel moves to 0.9 and the input ends at 0.1.
        OffSetPanelPosition(panScrolling.transform.position.y - go.transform.position.y + 0.1f);
    }

    private void OffSetPanelPosition(float _fY)
    {
        // The panel is moved only on mobile devices; elsewhere every offset request is ignored.
        if (GST_StaticFunctions.GetIsMobileDevice())
            panScrolling.transform.position = new Vector3(0f, _fY, 0f);
    }


    #endregion

    #region private UI Objects

    public UILabel lblError;
    #endregion
}
