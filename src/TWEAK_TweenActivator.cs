using UnityEngine;

/// <summary>
/// Restarts the tweens of its object, which play when the object is enabled.
/// </summary>
public class TWEAK_TweenActivator : MonoBehaviour
{
    public void ResetTweens()
    {
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
}
