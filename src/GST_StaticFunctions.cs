using UnityEngine;

/// <summary>
/// Finders for the scene's managers and the build and platform checks.
/// </summary>
public static class GST_StaticFunctions
{
    #region Finders
    public static GST_VariableStore GetVariableStore()
    {
        return Object.FindObjectOfType<GST_VariableStore>();
    }

    public static GST_DataManager GetDataManager()
    {
        return Object.FindObjectOfType<GST_DataManager>();
    }

    public static GST_NetworkManager GetNetworkManager()
    {
        return Object.FindObjectOfType<GST_NetworkManager>();
    }

    public static GST_ShareManager GetShareManager()
    {
        return Object.FindObjectOfType<GST_ShareManager>();
    }

    public static GST_GameManager GetGameManager()
    {
        return Object.FindObjectOfType<GST_GameManager>();
    }

    public static GoogleAnalyticsV3 GetGoogleAnalytics()
    {
        return Object.FindObjectOfType<GoogleAnalyticsV3>();
    }
    #endregion

    #region Versions
    public static bool GetIsGClusterVersion()
    {
#if GCLUSTER
        return true;
#else
        return false;
#endif
    }

    public static bool GetIsStandAloneVersion()
    {
        return Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer ||
               Application.platform == RuntimePlatform.LinuxPlayer;
    }

    public static bool GetIsMobileDevice()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
    }
    #endregion
}
