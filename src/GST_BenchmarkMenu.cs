using UnityEngine;

public class GST_BenchmarkMenu : GST_BaseMenu
{
    private GUI_Loading scrptGUILoading;
    public GUI_Loading scrptGUILoadingPrefab;

    /// <summary>
    /// The camera and root must exist before the atlases and loading GUI use them.
    /// </summary>
    public void Start()
    {
        CreateUICamera();
        CreateAtlases(scrptRoot);
        scrptGUILoading = scrptGUILoadingPrefab.CreateGUI(scrptGUILoading) as GUI_Loading;
        scrptGUILoading.InitGUI(camCameraGui, false, 0, scrptRoot);
    }
}
