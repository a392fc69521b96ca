/*
 * Starts the loading animation: StartLoading first runs Scale on every scale component, then
 * resets every tween activator.
 */
using UnityEngine;

public class GUI_Loading : GUI_Base
{
    public TWEAK_TweenActivator[] tTweenActivator;
    public TWEAK_Scale[] tTweakScale;

    public void StartLoading()
    {
        foreach (TWEAK_Scale scrptScale in tTweakScale)
            scrptScale.Scale();

        foreach (TWEAK_TweenActivator scrptTweenActivator in tTweenActivator)
        {
            scrptTweenActivator.ResetTweens();
        }

    }
}
