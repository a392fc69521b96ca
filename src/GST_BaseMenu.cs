/*
 * Shared menu setup: finds or creates a GUI root that persists across scene loads, locates the GUI
 * camera, and builds the atlas and two font switchers. CreateUICamera must run before
 * CreateAtlases or ResolutionChanged, since both read scrptRoot. FadeToBlack spawns a new fade
 * overlay on each call.
 */
using UnityEngine;


public class GST_BaseMenu : IgnoreTimeScale
{
    public TWEAK_FadeToBlack scrptFadeToBlackPrefab;
    public GameObject goRoot;
    protected Camera camCameraGui;
    protected UIRoot scrptRoot;

    protected TWEAK_AtlasSwitcher scrptAtlasSwitcher;
    protected TWEAK_AtlasSwitcher scrptFontSwitcher;
    protected TWEAK_AtlasSwitcher scrptFont2Switcher;

    protected void CreateUICamera()
    {
        // Creates the root only when none is tagged yet; if one exists, goRoot becomes that root.
        if(GameObject.FindGameObjectWithTag("GUIRoot") == null)
        {
            // Instantiating replaces the prefab reference in goRoot with the new instance, so
            // later code on this object sees the live root.
            goRoot = Instantiate(goRoot);
        }
        else
        {
            goRoot = GameObject.FindGameObjectWithTag("GUIRoot");
        }

        // Keeping the root across scene loads lets later menus find it by tag instead of creating
        // another.
        DontDestroyOnLoad(goRoot);

        camCameraGui = GameObject.FindGameObjectWithTag("GUICamera").GetComponent<Camera>();
        scrptRoot = goRoot.GetComponent<UIRoot>();
    }
    protected void CreateAtlases(UIRoot scrptRoot)
    {
        scrptAtlasSwitcher = scrptRoot.scrptAtlas.GetComponent<TWEAK_AtlasSwitcher>();
        scrptAtlasSwitcher.CreateAtlas();
        scrptFontSwitcher = scrptRoot.scrptFont.GetComponent<TWEAK_AtlasSwitcher>();
        scrptFontSwitcher.CreateAtlas();
        scrptFont2Switcher = scrptRoot.scrptFont2.GetComponent<TWEAK_AtlasSwitcher>();
        scrptFont2Switcher.CreateAtlas();
    }
    public virtual void ResolutionChanged()
    {
        // Switchers are looked up on first use in case CreateAtlases never ran on this menu; all
        // three are rebuilt for the new resolution.
        if (scrptAtlasSwitcher == null)
        {
            scrptAtlasSwitcher = scrptRoot.scrptAtlas.GetComponent<TWEAK_AtlasSwitcher>();
        }
        scrptAtlasSwitcher.CreateAtlas();

        if (scrptFontSwitcher == null)
        {
            scrptFontSwitcher = scrptRoot.scrptFont.GetComponent<TWEAK_AtlasSwitcher>();
        }
        scrptFontSwitcher.CreateAtlas();

        if (scrptFont2Switcher == null)
        {
            scrptFont2Switcher = scrptRoot.scrptFont2.GetComponent<TWEAK_AtlasSwitcher>();
        }
        scrptFont2Switcher.CreateAtlas();
    }

    public void FadeToBlack(float _fDurationStay, float _fDurationOut)
    {
        // This overload passes only stay and out durations; the other adds a fade-in duration.
        TWEAK_FadeToBlack scrptFade = Instantiate(scrptFadeToBlackPrefab);
        scrptFade.FadeOut(_fDurationStay, _fDurationOut);
    }

    public void FadeToBlack(float _fDurationIn, float _fDurationStay, float _fDurationOut)
    {
        TWEAK_FadeToBlack scrptFade = Instantiate(scrptFadeToBlackPrefab);
        scrptFade.Fade(_fDurationIn, _fDurationStay, _fDurationOut);
    }
}
