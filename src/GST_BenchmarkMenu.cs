/*
 * Shows a loading screen while the GST_Benchmark on the same GameObject measures performance with
 * the main camera, and hides it through the benchmark's callback. The root and camera must exist
 * before the atlases and GUI are built.
 */
using UnityEngine;

public class GST_BenchmarkMenu : GST_BaseMenu
{
    private GUI_Loading scrptGUILoading;
    public GUI_Loading scrptGUILoadingPrefab;

    public void Start()
    {
        CreateUICamera();
        CreateAtlases(scrptRoot);
        scrptGUILoading = scrptGUILoadingPrefab.CreateGUI(scrptGUILoading) as GUI_Loading;
        scrptGUILoading.InitGUI(camCameraGui, false, 0, scrptRoot);
        scrptGUILoading.ShowGUI();
        scrptGUILoading.StartLoading();
        GetComponent<GST_Benchmark>().StartBenchmark(BenchmarkEnded, Camera.main);
    }

    /// <summary>
    /// The loading screen hides once the quality level is known.
    /// </summary>
    private void BenchmarkEnded(bool _bSuccess)
    {
        scrptGUILoading.HideGUI();
    }
}
