/*
 * Animates sprtOverlay's alpha from the time elapsed since Fade: it rises over the in phase, stays
 * at 1, falls over the out phase, and then the object destroys itself. Fade must be called before
 * the first Update. Otherwise every duration is 0, the last branch runs, and the object is
 * destroyed at once.
 */
using UnityEngine;

/// <summary>
/// A black overlay whose alpha goes in, stays, then goes out over the given durations; it destroys
/// itself at the end.
/// </summary>
public class TWEAK_FadeToBlack : MonoBehaviour
{
    public UISprite sprtOverlay;

    private float fDurationIn;
    private float fDurationStay;
    private float fDurationOut;
    private float fElapsed;

    public void Fade(float _fDurationIn, float _fDurationStay, float _fDurationOut)
    {
        fDurationIn = _fDurationIn;
        fDurationStay = _fDurationStay;
        fDurationOut = _fDurationOut;
        fElapsed = 0;
        // With no fade-in the overlay starts fully black, which is how FadeOut begins.
        SetAlpha(fDurationIn > 0 ? 0 : 1);
    }

    public void FadeOut(float _fDurationStay, float _fDurationOut)
    {
        Fade(0, _fDurationStay, _fDurationOut);
    }

    void Update()
    {
        fElapsed += Time.deltaTime;
        if (fElapsed < fDurationIn)
        {
            // This branch runs only when fDurationIn exceeds fElapsed, which is never negative, so
            // the divisor is never zero.
            SetAlpha(fElapsed / fDurationIn);
        }
        else if (fElapsed < fDurationIn + fDurationStay)
        {
            SetAlpha(1);
        }
        else if (fElapsed < fDurationIn + fDurationStay + fDurationOut)
        {
            // Example with in 1, stay 2 and out 2: at 4 s, alpha = 1 - (4 - 1 - 2) / 2 = 0.5.
            SetAlpha(1 - (fElapsed - fDurationIn - fDurationStay) / fDurationOut);
        }
        else
        {
            SetAlpha(0);
            Destroy(gameObject);
        }
    }

    private void SetAlpha(float _fAlpha)
    {
        sprtOverlay.color = new Color(0, 0, 0, _fAlpha);
    }
}
