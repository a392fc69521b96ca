using UnityEngine;

/// <summary>
/// Holds a tween played on demand (the HUD's coin shake); nothing is drawn here.
/// </summary>
public class TWEAK_TweenPlayer : MonoBehaviour
{
}
