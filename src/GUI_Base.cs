using UnityEngine;

public delegate void ButtonHandler(GUI_Base _scrptSender);

/// <summary>
/// The shared base for screens: made from a prefab once, parented under the NGUI root, shown or
/// hidden, and blocked while a request is pending.
/// </summary>
public class GUI_Base : MonoBehaviour
{
    #region Editor Variables
    public UIPanel scrptPanel;
    #endregion

    #region Protected Variables
    protected GoogleAnalyticsV3 scrptGA;
    protected bool bBlockedButton;
    #endregion

    #region Public Methods
    /// <summary>
    /// Returns the existing screen, or a new instance of this prefab when there is none yet.
    /// </summary>
    public GUI_Base CreateGUI(GUI_Base _scrptExisting)
    {
        if (_scrptExisting != null)
        {
            return _scrptExisting;
        }
        return Instantiate(this);
    }

    public void InitGUI(Camera _camCamera, bool _bShow, int _iDepth, UIRoot _scrptRoot)
    {
        transform.parent = _scrptRoot.transform;
        if (scrptPanel != null)
        {
            scrptPanel.depth = _iDepth;
        }
        if (_bShow)
        {
            ShowGUI();
        }
        else
        {
            HideGUI();
        }
    }

    public void ShowGUI()
    {
        gameObject.SetActive(true);
        GuiShown();
        TweenShownFinished();
    }

    /// <summary>
    /// A hidden screen is inactive, so its Update (and Escape handler) stops.
    /// </summary>
    public void HideGUI()
    {
        gameObject.SetActive(false);
    }

    public void Wait(bool _bWait)
    {
        bBlockedButton = _bWait;
    }
    #endregion

    #region NGUI Methods
    protected virtual void GuiShown()
    {
        scrptGA = GST_StaticFunctions.GetGoogleAnalytics();
    }

    protected virtual void TweenShownFinished()
    {
    }
    #endregion
}
