using UnityEngine;

/// <summary>
/// Plays the clip of a given name on the object's AudioSource.
/// </summary>
public class TWEAK_Sound : MonoBehaviour
{
    public AudioClip[] tClips;

    public void PlaySound(string _sName, float _fVolume)
    {
        foreach (AudioClip clip in tClips)
        {
            if (clip.name == _sName)
            {
                GetComponent<AudioSource>().PlayOneShot(clip, _fVolume);
                return;
            }
        }
        Debug.LogError("Son introuvable : " + _sName);
    }
}
