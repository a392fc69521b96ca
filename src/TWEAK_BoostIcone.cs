using UnityEngine;

/// <summary>
/// A HUD icon for one bought boost; a click uses it, once.
/// </summary>
public class TWEAK_BoostIcone : MonoBehaviour
{
    public UISprite sprtIcone;
    [HideInInspector]
    public AI_Boost scrptBoost;
    private bool bUsed;

    public void Setup()
    {
        sprtIcone.spriteName = "boost_" + scrptBoost.sId;
    }

    public void Unused()
    {
        bUsed = false;
        sprtIcone.color = Color.white;
    }

    /// <summary>
    /// Sent by the icon's UIButtonMessage.
    /// </summary>
    void OnBoostClicked()
    {
        if (!bUsed)
        {
            bUsed = true;
            sprtIcone.color = new Color(0.5f, 0.5f, 0.5f);
            GST_StaticFunctions.GetGameManager().BoostUsed();
        }
    }

    public void DestroyIcone()
    {
        Destroy(gameObject);
    }
}
