using UnityEngine;

/// <summary>
/// Scales its object with the screen height against the height it was made for.
/// </summary>
public class TWEAK_Scale : MonoBehaviour
{
    public float fReferenceHeight = 720f;
    public Vector3 vBaseScale = Vector3.one;

    public void Scale()
    {
        transform.localScale = vBaseScale * (Screen.height / fReferenceHeight);
    }
}
