using UnityEngine;

/// <summary>
/// Picks the SD or the HD version of an atlas or font by the screen height.
/// </summary>
public class TWEAK_AtlasSwitcher : MonoBehaviour
{
    public string sAtlasSD;
    public string sAtlasHD;
    public int iHDMinScreenHeight = 1080;
    [HideInInspector]
    public string sCurAtlas;

    public void CreateAtlas()
    {
        sCurAtlas = Screen.height >= iHDMinScreenHeight ? sAtlasHD : sAtlasSD;
    }
}
